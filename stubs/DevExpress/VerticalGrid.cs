// Stand-in for the DevExpress vertical grid (XtraVerticalGrid, not served), built on Windows
// Forms: a scrolling panel showing the current record of its binding source, one row a caption
// and the editor of the row's repository item (a text box when it has none), with category rows
// as bold headings over their child rows. What the user enters is written to the record.
// Written from the manager's calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraVerticalGrid.Events;
using DevExpress.XtraVerticalGrid.Rows;

namespace DevExpress.XtraVerticalGrid
{
  public enum LayoutViewStyle { BandsView, SingleRecordView }
  public enum ScrollVisibility { Never, Auto }

  public class VGridControl : Panel, ISupportInitialize
  {
    private readonly Dictionary<BaseRow, Control> editors = new Dictionary<BaseRow, Control>();
    private BindingSource source;
    private BaseRow focusedRow;
    private bool initializing;
    private bool loading;

    public VGridControl()
    {
      AutoScroll = true;
      BackColor = SystemColors.Window;
      Rows.Added = row => row.Grid = this;
    }

    public ItemCollection<BaseRow> Rows { get; } = new ItemCollection<BaseRow>();
    public ItemCollection<RepositoryItem> RepositoryItems { get; } = new ItemCollection<RepositoryItem>();
    public LayoutViewStyle LayoutStyle { get; set; }
    public int RecordWidth { get; set; }
    public int RowHeaderWidth { get; set; } = 100;

    public ScrollVisibility ScrollVisibility
    {
      get { return AutoScroll ? ScrollVisibility.Auto : ScrollVisibility.Never; }
      set { AutoScroll = value != ScrollVisibility.Never; }
    }

    public event FocusedRowChangedEventHandler FocusedRowChanged;

    public object DataSource
    {
      get { return source; }
      set
      {
        if (source != null)
        {
          source.CurrentChanged -= OnRecordChanged;
          source.ListChanged -= OnRecordChanged;
        }
        source = value == null ? null : value as BindingSource ?? new BindingSource(value, "");
        if (source != null)
        {
          source.CurrentChanged += OnRecordChanged;
          source.ListChanged += OnRecordChanged;
        }
        ShowValues();
      }
    }

    public BaseRow FocusedRow
    {
      get { return focusedRow; }
      set
      {
        Control editor;
        if (value != null && editors.TryGetValue(value, out editor))
          editor.Focus();
        else
          Focused(value);
      }
    }

    private void Focused(BaseRow row)
    {
      if (row == focusedRow)
        return;
      BaseRow old = focusedRow;
      focusedRow = row;
      FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(row, old));
    }

    /// <summary>Lays out the visible rows again: a caption and an editor for each.</summary>
    internal void Rebuild()
    {
      if (initializing)
        return;
      SuspendLayout();
      while (Controls.Count > 0)
        Controls[0].Dispose();
      editors.Clear();
      int top = 0;
      foreach (BaseRow row in Rows)
      {
        Adopt(row);
        top = AddRow(row, top);
      }
      ResumeLayout();
      ShowValues();
    }

    private void Adopt(BaseRow row)
    {
      row.Grid = this;
      foreach (BaseRow child in row.ChildRows)
        Adopt(child);
    }

    private int AddRow(BaseRow row, int top)
    {
      if (!row.Visible)
        return top;
      Label caption = new Label();
      caption.Text = row.Properties.Caption;
      caption.Location = new Point(0, top);
      caption.AutoEllipsis = true;
      EditorRow editorRow = row as EditorRow;
      if (editorRow == null)
      {
        caption.Font = new Font(Font, FontStyle.Bold);
        caption.BackColor = SystemColors.Control;
        caption.Size = new Size(ClientSize.Width, 20);
        caption.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
        Controls.Add(caption);
        top += caption.Height;
      }
      else
      {
        RepositoryItem item = row.Properties.RowEdit;
        if (item == null)
        {
          item = new RepositoryItemTextEdit();
          item.DisplayFormat.FormatString = row.Properties.Format.FormatString;
        }
        Control editor = item.CreateEditor();
        editor.Location = new Point(RowHeaderWidth, top);
        editor.Width = Math.Max(40, ClientSize.Width - RowHeaderWidth);
        editor.Height = Math.Max(editor.Height, row.Height);
        editor.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
        editor.Enabled = row.Enabled && !row.Properties.ReadOnly;
        editor.Enter += delegate { Focused(row); };
        ((IEditValue)editor).EditValueChanged += delegate { Store(editorRow, ((IEditValue)editor).EditValue); };
        caption.Size = new Size(RowHeaderWidth, editor.Height);
        caption.Click += delegate { editor.Focus(); };
        Controls.Add(caption);
        Controls.Add(editor);
        editors[row] = editor;
        top += editor.Height + 1;
      }
      foreach (BaseRow child in row.ChildRows)
        top = AddRow(child, top);
      return top;
    }

    internal void UpdateEnabled(BaseRow row)
    {
      Control editor;
      if (editors.TryGetValue(row, out editor))
        editor.Enabled = row.Enabled && !row.Properties.ReadOnly;
    }

    private PropertyDescriptor Field(object record, string name)
    {
      return record == null || string.IsNullOrEmpty(name) ? null : TypeDescriptor.GetProperties(record)[name];
    }

    private void OnRecordChanged(object sender, EventArgs e)
    {
      ShowValues();
    }

    /// <summary>Shows the current record's values in the editors.</summary>
    private void ShowValues()
    {
      object record = source == null ? null : source.Current;
      loading = true;
      foreach (KeyValuePair<BaseRow, Control> pair in editors)
      {
        PropertyDescriptor field = Field(record, pair.Key.Properties.FieldName);
        ((IEditValue)pair.Value).EditValue = field == null ? null : field.GetValue(record);
      }
      loading = false;
    }

    /// <summary>Writes a value the user entered to the current record's field.</summary>
    private void Store(EditorRow row, object value)
    {
      object record = source == null ? null : source.Current;
      PropertyDescriptor field = Field(record, row.Properties.FieldName);
      if (loading || field == null || field.IsReadOnly)
        return;
      try
      {
        string text = value as string;
        Type type = Nullable.GetUnderlyingType(field.PropertyType) ?? field.PropertyType;
        if (text != null && type != typeof(string))
          value = text.Length == 0 ? (object)DBNull.Value : TypeDescriptor.GetConverter(type).ConvertFromString(text);
        field.SetValue(record, value ?? DBNull.Value);
        source.EndEdit();
      }
      catch (Exception ex)
      {
        MessageBox.Show(this, ex.Message, row.Properties.Caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        ShowValues();
      }
    }

    protected override void OnCreateControl()
    {
      base.OnCreateControl();
      Rebuild();
    }

    void ISupportInitialize.BeginInit()
    {
      initializing = true;
    }

    void ISupportInitialize.EndInit()
    {
      initializing = false;
      Rebuild();
    }
  }
}

namespace DevExpress.XtraVerticalGrid.Rows
{
  public class RowProperties
  {
    private readonly BaseRow row;
    private string caption = "";
    private bool readOnly;

    internal RowProperties(BaseRow row)
    {
      this.row = row;
    }

    public string FieldName { get; set; } = "";
    public RepositoryItem RowEdit { get; set; }
    public FormatInfo Format { get; } = new FormatInfo();

    public string Caption
    {
      get { return caption; }
      set
      {
        caption = value;
        row.Changed();
      }
    }

    public bool ReadOnly
    {
      get { return readOnly; }
      set
      {
        readOnly = value;
        if (row.Grid != null)
          row.Grid.UpdateEnabled(row);
      }
    }
  }

  public class BaseRow
  {
    private bool visible = true;
    private bool enabled = true;
    internal VGridControl Grid;

    public BaseRow()
    {
      Properties = new RowProperties(this);
    }

    public string Name { get; set; }
    public int Height { get; set; }
    public RowProperties Properties { get; }
    public ItemCollection<BaseRow> ChildRows { get; } = new ItemCollection<BaseRow>();

    public bool Visible
    {
      get { return visible; }
      set
      {
        visible = value;
        Changed();
      }
    }

    public bool Enabled
    {
      get { return enabled; }
      set
      {
        enabled = value;
        if (Grid != null)
          Grid.UpdateEnabled(this);
      }
    }

    internal void Changed()
    {
      if (Grid != null)
        Grid.Rebuild();
    }
  }

  public class EditorRow : BaseRow { }

  public class CategoryRow : BaseRow { }
}

namespace DevExpress.XtraVerticalGrid.Events
{
  public class FocusedRowChangedEventArgs : EventArgs
  {
    public FocusedRowChangedEventArgs(BaseRow row, BaseRow oldRow)
    {
      Row = row;
      OldRow = oldRow;
    }

    public BaseRow Row { get; }
    public BaseRow OldRow { get; }
  }

  public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);
}
