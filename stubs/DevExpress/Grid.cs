// Stand-in for the DevExpress grid (XtraGrid, not served), built on Windows Forms: GridControl is
// a DataGridView bound to the DataSource the code sets; its GridView makes the DataGridView's
// columns from its own (check boxes, drop-down lists for look-ups and radio groups, links, and a
// button column for each button of a button edit) and raises its events from the DataGridView's.
// Detail levels are kept but not shown. Written from the manager's calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
  public class GridControl : DataGridView
  {
    private readonly LinkLabel newItemLink = new LinkLabel();
    private BaseView mainView;

    public GridControl()
    {
      AutoGenerateColumns = false;
      AllowUserToAddRows = false;
      AllowUserToDeleteRows = false;
      SelectionMode = DataGridViewSelectionMode.FullRowSelect;
      MultiSelect = false;
      BackgroundColor = SystemColors.Window;
      ViewCollection.Added = view => view.GridControl = this;
      newItemLink.Visible = false;
      newItemLink.BackColor = SystemColors.Info;
      newItemLink.LinkClicked += delegate { AddNewRow(); };
      Controls.Add(newItemLink);
    }

    /// <summary>Shows or hides the link that adds a row, at the bottom (in place of DataGridView's new row).</summary>
    internal void ShowNewItemLink(bool visible, string text)
    {
      newItemLink.Text = string.IsNullOrEmpty(text) ? "Click here to add a new row" : text;
      newItemLink.Visible = visible;
    }

    protected override void OnLayout(LayoutEventArgs e)
    {
      base.OnLayout(e);
      // above the horizontal scroll bar when that shows, as the bar is drawn over the link
      newItemLink.SetBounds(1, (HorizontalScrollBar.Visible ? HorizontalScrollBar.Top : ClientSize.Height) - 19, ClientSize.Width - 2, 18);
    }

    /// <summary>The rows of the data source, in the order shown.</summary>
    internal CurrencyManager DataRows()
    {
      return (CurrencyManager)BindingContext[DataSource, DataMember];
    }

    /// <summary>Adds a row to the data source and starts editing it.</summary>
    private void AddNewRow()
    {
      if (DataSource == null)
        return;
      CurrencyManager rows = DataRows();
      rows.AddNew();
      if (rows.Position >= 0 && rows.Position < RowCount && ColumnCount > 0)
      {
        CurrentCell = Rows[rows.Position].Cells[0];
        Focus();
      }
    }

    public BaseView MainView
    {
      get { return mainView; }
      set
      {
        mainView = value;
        if (value != null)
        {
          value.GridControl = this;
          value.Attach();
        }
      }
    }

    public ItemCollection<BaseView> ViewCollection { get; } = new ItemCollection<BaseView>();
    public GridLevelNode LevelTree { get; } = new GridLevelNode();
    public ItemCollection<RepositoryItem> RepositoryItems { get; } = new ItemCollection<RepositoryItem>();
    public GridEmbeddedNavigator EmbeddedNavigator { get; } = new GridEmbeddedNavigator();
    public bool UseEmbeddedNavigator { get; set; }

    /// <summary>Shows the data source's rows again.</summary>
    public void RefreshDataSource()
    {
      BindingSource source = DataSource as BindingSource;
      if (source != null)
        source.ResetBindings(false);
      Invalidate();
    }

    protected override void OnCreateControl()
    {
      base.OnCreateControl();
      if (mainView != null)
        mainView.Apply();
    }
  }

  /// <summary>A detail level: the view shown for the rows of a relation (kept, not shown).</summary>
  public class GridLevelNode
  {
    public ItemCollection<GridLevelNode> Nodes { get; } = new ItemCollection<GridLevelNode>();
    public string RelationName { get; set; }
    public BaseView LevelTemplate { get; set; }
  }

  public class GridEmbeddedNavigator
  {
    public string Name { get; set; }
    public string TextStringFormat { get; set; }
    public NavigatorButtons Buttons { get; } = new NavigatorButtons();
  }

  /// <summary>The navigator's buttons: Append lets the grid add rows.</summary>
  public class NavigatorButtons
  {
    public NavigatorButton First { get; } = new NavigatorButton();
    public NavigatorButton Prev { get; } = new NavigatorButton();
    public NavigatorButton Next { get; } = new NavigatorButton();
    public NavigatorButton Last { get; } = new NavigatorButton();
    public NavigatorButton PrevPage { get; } = new NavigatorButton();
    public NavigatorButton NextPage { get; } = new NavigatorButton();
    public NavigatorButton Append { get; } = new NavigatorButton();
    public NavigatorButton Edit { get; } = new NavigatorButton();
    public NavigatorButton EndEdit { get; } = new NavigatorButton();
    public NavigatorButton CancelEdit { get; } = new NavigatorButton();
  }

  public class NavigatorButton
  {
    public bool Visible { get; set; } = true;
  }
}

namespace DevExpress.XtraGrid.Columns
{
  public class OptionsColumn
  {
    public bool AllowEdit { get; set; } = true;
    public bool ReadOnly { get; set; }
    public DefaultBoolean AllowSort { get; set; } = DefaultBoolean.Default;
    public bool AllowSize { get; set; } = true;
  }

  public class GridColumn : Component
  {
    private bool visible;

    public string Name { get; set; }
    public string Caption { get; set; }
    public string FieldName { get; set; } = "";
    public RepositoryItem ColumnEdit { get; set; }
    public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
    public AppearanceObject AppearanceHeader { get; } = new AppearanceObject();
    public FormatInfo DisplayFormat { get; } = new FormatInfo();
    public string ToolTip { get; set; }
    public UnboundColumnType UnboundType { get; set; }
    public int VisibleIndex { get; set; } = -1;
    public int Width { get; set; } = 75;
    internal GridView View;

    public bool Visible
    {
      get { return visible; }
      set
      {
        visible = value;
        if (View != null)
          View.Apply();
      }
    }
  }
}

namespace DevExpress.XtraGrid.Views.Base
{
  public class BaseView : Component, ISupportInitialize
  {
    public string Name { get; set; }
    public string ViewCaption { get; set; }
    public GridControl GridControl { get; set; }

    /// <summary>Called when the view becomes its grid's main view.</summary>
    internal virtual void Attach() { }

    internal virtual void Apply() { }

    void ISupportInitialize.BeginInit() { }

    void ISupportInitialize.EndInit()
    {
      Apply();
    }
  }

  public class CustomColumnDataEventArgs : EventArgs
  {
    public CustomColumnDataEventArgs(int rowHandle, GridColumn column)
    {
      RowHandle = rowHandle;
      Column = column;
    }

    public int RowHandle { get; }
    public GridColumn Column { get; }
    public bool IsGetData { get; } = true;
    public object Value { get; set; }
  }

  public delegate void CustomColumnDataEventHandler(object sender, CustomColumnDataEventArgs e);

  public class ValidateRowEventArgs : EventArgs
  {
    public ValidateRowEventArgs(int rowHandle, object row)
    {
      RowHandle = rowHandle;
      Row = row;
    }

    public int RowHandle { get; }
    public object Row { get; }
    public bool Valid { get; set; } = true;
    public string ErrorText { get; set; } = "";
  }

  public delegate void ValidateRowEventHandler(object sender, ValidateRowEventArgs e);
}

namespace DevExpress.XtraGrid.Views.Grid
{
  public enum NewItemRowPosition { None, Top, Bottom }

  public class GridOptionsView
  {
    public bool ShowGroupPanel { get; set; } = true;
    public bool ShowDetailButtons { get; set; } = true;
    public bool ShowIndicator { get; set; } = true;
    public bool ShowColumnHeaders { get; set; } = true;
    public bool ShowHorzLines { get; set; } = true;
    public bool ShowVertLines { get; set; } = true;
    public NewItemRowPosition NewItemRowPosition { get; set; }
  }

  public class GridOptionsBehavior
  {
    public bool Editable { get; set; } = true;
  }

  public class GridOptionsSelection
  {
    public bool MultiSelect { get; set; }
    public bool EnableAppearanceFocusedCell { get; set; } = true;
  }

  public class GridOptionsNavigation
  {
    public bool EnterMoveNextColumn { get; set; }
  }

  /// <summary>A button column standing for one button of a button edit column.</summary>
  internal class EditorButtonColumn : DataGridViewButtonColumn
  {
    internal RepositoryItemButtonEdit Item;
    internal EditorButton Button;
  }

  /// <summary>
  /// The rows of the grid's data source in columns: a row handle is the DataGridView's row index.
  /// </summary>
  public class GridView : BaseView
  {
    public GridView()
    {
      Columns.Added = column => column.View = this;
    }

    public ItemCollection<GridColumn> Columns { get; } = new ItemCollection<GridColumn>();
    public GridOptionsView OptionsView { get; } = new GridOptionsView();
    public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
    public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();
    public GridOptionsNavigation OptionsNavigation { get; } = new GridOptionsNavigation();
    public string NewItemRowText { get; set; } = "";

    public event SelectionChangedEventHandler SelectionChanged;
    public event CustomColumnDataEventHandler CustomUnboundColumnData;
    public event ValidateRowEventHandler ValidateRow;

    private bool attached;

    internal override void Attach()
    {
      GridControl grid = GridControl;
      if (attached)
        return;
      attached = true;
      grid.SelectionChanged += delegate { SelectionChanged?.Invoke(this, new SelectionChangedEventArgs()); };
      grid.CellFormatting += OnCellFormatting;
      grid.CellEndEdit += OnCellEndEdit;
      grid.CellContentClick += OnCellContentClick;
      grid.RowValidating += OnRowValidating;
      grid.DataError += (sender, e) =>
      {
        e.ThrowException = false;
        grid.Rows[e.RowIndex].ErrorText = e.Exception.Message;
      };
      Apply();
    }

    /// <summary>Makes the DataGridView's columns and settings from this view's.</summary>
    internal override void Apply()
    {
      GridControl grid = GridControl;
      if (grid == null || grid.MainView != this)
        return;
      grid.Columns.Clear();
      foreach (GridColumn column in Columns.Where(c => c.Visible || c.VisibleIndex >= 0).OrderBy(c => c.VisibleIndex))
        AddColumn(grid, column);
      grid.RowHeadersVisible = OptionsView.ShowIndicator;
      grid.ColumnHeadersVisible = OptionsView.ShowColumnHeaders;
      grid.CellBorderStyle = OptionsView.ShowHorzLines
        ? (OptionsView.ShowVertLines ? DataGridViewCellBorderStyle.Single : DataGridViewCellBorderStyle.SingleHorizontal)
        : (OptionsView.ShowVertLines ? DataGridViewCellBorderStyle.SingleVertical : DataGridViewCellBorderStyle.None);
      grid.MultiSelect = OptionsSelection.MultiSelect;
      grid.ReadOnly = !OptionsBehavior.Editable;
      grid.ShowNewItemLink(OptionsBehavior.Editable
        && (OptionsView.NewItemRowPosition != NewItemRowPosition.None || grid.UseEmbeddedNavigator && grid.EmbeddedNavigator.Buttons.Append.Visible),
        NewItemRowText);
      grid.AllowUserToDeleteRows = OptionsBehavior.Editable && grid.UseEmbeddedNavigator;
    }

    private void AddColumn(GridControl grid, GridColumn column)
    {
      RepositoryItem item = column.ColumnEdit;
      RepositoryItemLookUpEdit lookUp = item as RepositoryItemLookUpEdit;
      RepositoryItemRadioGroup radio = item as RepositoryItemRadioGroup;
      RepositoryItemButtonEdit buttons = item != null && item.GetType() == typeof(RepositoryItemButtonEdit) ? (RepositoryItemButtonEdit)item : null;
      bool readOnly = !column.OptionsColumn.AllowEdit || column.OptionsColumn.ReadOnly || item != null && item.ReadOnly
        || column.UnboundType != UnboundColumnType.Bound || buttons != null && buttons.TextEditStyle == TextEditStyles.HideTextEditor;
      DataGridViewColumn shown;
      if (item is RepositoryItemCheckEdit)
        shown = new DataGridViewCheckBoxColumn();
      else if (radio != null || lookUp != null && !readOnly)
      {
        DataGridViewComboBoxColumn combo = new DataGridViewComboBoxColumn();
        combo.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
        combo.DataSource = radio != null ? radio.Items.ToList() : lookUp.DataSource;
        combo.DisplayMember = radio != null ? "Description" : lookUp.DisplayMember;
        combo.ValueMember = radio != null ? "Value" : lookUp.ValueMember;
        shown = combo;
      }
      else if (item is RepositoryItemHyperLinkEdit)
        shown = new DataGridViewLinkColumn();
      else
        shown = new DataGridViewTextBoxColumn();
      shown.Tag = column;
      shown.Name = column.Name;
      shown.HeaderText = column.Caption ?? column.FieldName;
      shown.ToolTipText = column.ToolTip;
      shown.Width = column.Width;
      shown.Resizable = column.OptionsColumn.AllowSize ? DataGridViewTriState.True : DataGridViewTriState.False;
      shown.SortMode = column.OptionsColumn.AllowSort != DefaultBoolean.False && !(shown is DataGridViewCheckBoxColumn) ? DataGridViewColumnSortMode.Automatic : DataGridViewColumnSortMode.NotSortable;
      shown.ReadOnly = readOnly;
      if (column.UnboundType == UnboundColumnType.Bound)
        shown.DataPropertyName = column.FieldName;
      grid.Columns.Add(shown);
      if (buttons != null)
        AddButtons(grid, buttons, column);
    }

    private static void AddButtons(GridControl grid, RepositoryItemButtonEdit item, GridColumn column)
    {
      foreach (EditorButton button in item.Buttons.Where(b => b.Visible))
      {
        EditorButtonColumn buttonColumn = new EditorButtonColumn();
        buttonColumn.Item = item;
        buttonColumn.Button = button;
        buttonColumn.Tag = column;
        buttonColumn.HeaderText = "";
        buttonColumn.Text = button.Symbol;
        buttonColumn.UseColumnTextForButtonValue = true;
        buttonColumn.Width = 24;
        grid.Columns.Add(buttonColumn);
      }
    }

    private GridColumn ColumnAt(int index)
    {
      return index < 0 ? null : GridControl.Columns[index].Tag as GridColumn;
    }

    private void OnCellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
    {
      GridColumn column = ColumnAt(e.ColumnIndex);
      DataGridViewColumn shown = GridControl.Columns[e.ColumnIndex];
      if (column == null || e.RowIndex < 0 || shown is EditorButtonColumn || shown is DataGridViewCheckBoxColumn)
        return;
      object value = column.UnboundType == UnboundColumnType.Bound ? e.Value : GetRowCellValue(e.RowIndex, column);
      e.Value = column.ColumnEdit != null ? column.ColumnEdit.GetDisplayText(value) : column.DisplayFormat.Format(value);
      e.FormattingApplied = true;
    }

    /// <summary>Gives an edited cell's value to the column's ParseEditValue handlers.</summary>
    private void OnCellEndEdit(object sender, DataGridViewCellEventArgs e)
    {
      RepositoryItemTextEdit item = ColumnAt(e.ColumnIndex)?.ColumnEdit as RepositoryItemTextEdit;
      if (item == null || e.RowIndex < 0)
        return;
      DataGridViewCell cell = GridControl.Rows[e.RowIndex].Cells[e.ColumnIndex];
      object parsed = item.Parse(cell.Value);
      if (!Equals(parsed, cell.Value))
        cell.Value = parsed;
    }

    private void OnCellContentClick(object sender, DataGridViewCellEventArgs e)
    {
      if (e.RowIndex < 0)
        return;
      EditorButtonColumn buttonColumn = GridControl.Columns[e.ColumnIndex] as EditorButtonColumn;
      if (buttonColumn != null)
        buttonColumn.Item.RaiseButtonClick(GridControl, buttonColumn.Button);
      else if (GridControl.Columns[e.ColumnIndex] is DataGridViewLinkColumn)
        ColumnAt(e.ColumnIndex).ColumnEdit.RaiseClick(GridControl, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
    }

    private void OnRowValidating(object sender, DataGridViewCellCancelEventArgs e)
    {
      if (ValidateRow == null || e.RowIndex >= GridControl.Rows.Count)
        return;
      object row = GetRow(e.RowIndex);
      if (row == null)
        return;
      ValidateRowEventArgs args = new ValidateRowEventArgs(e.RowIndex, row);
      ValidateRow(this, args);
      GridControl.Rows[e.RowIndex].ErrorText = args.Valid ? "" : args.ErrorText;
      e.Cancel = !args.Valid;
    }

    /// <summary>The data source's item shown in the row (a DataRowView for tables).</summary>
    public object GetRow(int rowHandle)
    {
      GridControl grid = GridControl;
      return grid == null || rowHandle < 0 || rowHandle >= grid.Rows.Count ? null : grid.Rows[rowHandle].DataBoundItem;
    }

    public DataRow GetDataRow(int rowHandle)
    {
      DataRowView view = GetRow(rowHandle) as DataRowView;
      return view == null ? null : view.Row;
    }

    public object GetRowCellValue(int rowHandle, GridColumn column)
    {
      if (column.UnboundType != UnboundColumnType.Bound)
      {
        CustomColumnDataEventArgs e = new CustomColumnDataEventArgs(rowHandle, column);
        CustomUnboundColumnData?.Invoke(this, e);
        return e.Value;
      }
      object row = GetRow(rowHandle);
      PropertyDescriptor property = row == null ? null : TypeDescriptor.GetProperties(row)[column.FieldName];
      return property == null ? null : property.GetValue(row);
    }

    public object GetFocusedRowCellValue(GridColumn column)
    {
      DataGridViewRow row = GridControl == null ? null : GridControl.CurrentRow;
      return row == null ? null : GetRowCellValue(row.Index, column);
    }

    /// <summary>The handles of the selected rows, or of the focused row when none is selected.</summary>
    public int[] GetSelectedRows()
    {
      if (GridControl == null)
        return new int[0];
      int[] rows = GridControl.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index).OrderBy(i => i).ToArray();
      return rows.Length > 0 || GridControl.CurrentRow == null ? rows : new[] { GridControl.CurrentRow.Index };
    }

    public int SelectedRowsCount
    {
      get { return GetSelectedRows().Length; }
    }

    /// <summary>Removes the selected rows from the data source.</summary>
    public void DeleteSelectedRows()
    {
      foreach (int rowHandle in GetSelectedRows().Reverse())
        GridControl.DataRows().RemoveAt(rowHandle);
    }
  }
}
