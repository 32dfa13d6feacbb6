// Stand-in for the DevExpress editors (XtraEditors, not served), built on Windows Forms: each
// editor is the matching Windows Forms control (TextEdit a TextBox, CheckEdit a CheckBox, SpinEdit
// a NumericUpDown, SimpleButton a Button, LabelControl a Label, PanelControl a Panel); ButtonEdit
// is a text box with its buttons, and opens the drop-down list of a look-up or the popup control
// of a popup edit. Written from the manager's calls.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
  public enum LabelAutoSizeMode { Default, None }

  /// <summary>An editor that a vertical grid row shows: the value it edits and its change event.</summary>
  internal interface IEditValue
  {
    object EditValue { get; set; }
    event EventHandler EditValueChanged;
  }

  public class PanelControl : Panel, ISupportInitialize
  {
    public PanelControl()
    {
      base.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
    }

    public AppearanceObject Appearance { get; } = new AppearanceObject();
    public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();

    public new BorderStyles BorderStyle
    {
      get { return base.BorderStyle == System.Windows.Forms.BorderStyle.None ? BorderStyles.NoBorder : BorderStyles.Default; }
      set { base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }
    }

    protected override void OnCreateControl()
    {
      base.OnCreateControl();
      Appearance.ApplyTo(this);
    }

    void ISupportInitialize.BeginInit() { }
    void ISupportInitialize.EndInit() { }
  }

  /// <summary>The panel that a popup edit shows below itself; hidden until it pops up.</summary>
  public class PopupContainerControl : PanelControl
  {
    public PopupContainerControl()
    {
      Visible = false;
    }

    public PopupContainerEdit OwnerEdit { get; internal set; }
  }

  public class LabelControl : Label
  {
    public LabelControl()
    {
      AutoSize = true;
    }

    public AppearanceObject Appearance { get; } = new AppearanceObject();

    public LabelAutoSizeMode AutoSizeMode
    {
      get { return AutoSize ? LabelAutoSizeMode.Default : LabelAutoSizeMode.None; }
      set { AutoSize = value != LabelAutoSizeMode.None; }
    }

    protected override void OnCreateControl()
    {
      base.OnCreateControl();
      Appearance.ApplyTo(this);
      TextAlign = Appearance.Alignment(TextAlign);
    }
  }

  public class SimpleButton : Button
  {
    private readonly ToolTip toolTip = new ToolTip();

    public AppearanceObject Appearance { get; } = new AppearanceObject();
    public HorzAlignment ImageAlignment { get; set; }

    public string ToolTip
    {
      get { return toolTip.GetToolTip(this); }
      set { toolTip.SetToolTip(this, value); }
    }

    protected override void OnCreateControl()
    {
      base.OnCreateControl();
      Appearance.ApplyTo(this);
    }
  }

  public class TextEdit : TextBox
  {
    private object editValue;
    private bool setting;

    public TextEdit()
    {
      Properties.Changed += delegate
      {
        PasswordChar = Properties.PasswordChar;
        ReadOnly = Properties.ReadOnly;
        BorderStyle = Properties.BorderStyle;
        Properties.Appearance.ApplyTo(this);
      };
    }

    public RepositoryItemTextEdit Properties { get; } = new RepositoryItemTextEdit();

    public event EventHandler EditValueChanged;

    /// <summary>The value shown; what the user types replaces it as a string.</summary>
    public object EditValue
    {
      get { return editValue; }
      set
      {
        editValue = value;
        setting = true;
        Text = value == null ? "" : value.ToString();
        setting = false;
        EditValueChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    public new BorderStyles BorderStyle
    {
      get { return base.BorderStyle == System.Windows.Forms.BorderStyle.None ? BorderStyles.NoBorder : BorderStyles.Default; }
      set { base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.Fixed3D; }
    }

    protected override void OnTextChanged(EventArgs e)
    {
      base.OnTextChanged(e);
      if (!setting)
      {
        editValue = Text;
        EditValueChanged?.Invoke(this, EventArgs.Empty);
      }
    }
  }

  public class CheckEdit : CheckBox, IEditValue
  {
    public CheckEdit() : this(new RepositoryItemCheckEdit()) { }

    internal CheckEdit(RepositoryItemCheckEdit properties)
    {
      Properties = properties;
      Text = properties.Caption;
      EventHandler changed = delegate { Text = Properties.Caption; AutoCheck = !Properties.ReadOnly; };
      properties.Changed += changed;
      Disposed += delegate { properties.Changed -= changed; };
    }

    public RepositoryItemCheckEdit Properties { get; }

    public event EventHandler EditValueChanged;

    public object EditValue
    {
      get { return Checked; }
      set { Checked = value is bool && (bool)value; }
    }

    protected override void OnCheckedChanged(EventArgs e)
    {
      base.OnCheckedChanged(e);
      EditValueChanged?.Invoke(this, e);
    }
  }

  public class SpinEdit : NumericUpDown
  {
    public SpinEdit()
    {
      Minimum = decimal.MinValue;
      Maximum = decimal.MaxValue;
      Properties.Changed += delegate
      {
        if (Properties.MinValue != Properties.MaxValue)
        {
          Minimum = Properties.MinValue;
          Maximum = Properties.MaxValue;
        }
        DecimalPlaces = Properties.IsFloatValue ? 2 : 0;
      };
    }

    public RepositoryItemSpinEdit Properties { get; } = new RepositoryItemSpinEdit();

    public event EventHandler EditValueChanged;

    /// <summary>The number shown, a decimal kept between MinValue and MaxValue.</summary>
    public object EditValue
    {
      get { return Value; }
      set
      {
        decimal number = value == null || value is DBNull ? Minimum : Convert.ToDecimal(value);
        Value = Math.Max(Minimum, Math.Min(Maximum, number));
      }
    }

    protected override void OnValueChanged(EventArgs e)
    {
      base.OnValueChanged(e);
      EditValueChanged?.Invoke(this, e);
    }

    // Mono leaves the focus elsewhere when the arrows are clicked, so the value would never be
    // validated into its binding.
    public override void UpButton()
    {
      Focus();
      base.UpButton();
    }

    public override void DownButton()
    {
      Focus();
      base.DownButton();
    }
  }

  /// <summary>
  /// A text box with the buttons of its repository item. The text is the item's display text of
  /// the value; a combo button drops down the rows of a look-up or the popup of a popup edit, the
  /// other buttons raise the item's ButtonClick.
  /// </summary>
  public class ButtonEdit : Panel, IEditValue
  {
    private readonly TextBox text = new TextBox();
    private object editValue;
    private bool setting;
    private bool typed;

    public ButtonEdit(RepositoryItem properties)
    {
      Properties = properties;
      RepositoryItemButtonEdit buttonItem = properties as RepositoryItemButtonEdit;
      RepositoryItemTextEdit textItem = properties as RepositoryItemTextEdit;
      text.Dock = DockStyle.Fill;
      text.Multiline = properties is RepositoryItemMemoEdit;
      text.ReadOnly = textItem == null || properties.ReadOnly || properties is RepositoryItemLookUpEdit || properties is RepositoryItemPopupContainerEdit
        || buttonItem != null && buttonItem.TextEditStyle == TextEditStyles.HideTextEditor;
      text.TextChanged += delegate { typed |= !setting; };
      text.Validated += delegate { ParseTyped(); };
      text.MouseDown += (sender, e) => Properties.RaiseClick(this, e);
      Controls.Add(text);
      if (buttonItem != null)
      {
        foreach (EditorButton button in buttonItem.Buttons)
        {
          if (!button.Visible)
            continue;
          EditorButton pressed = button;
          Button control = new Button();
          control.Text = button.Symbol;
          control.Width = button.Width > 0 ? button.Width : 22;
          control.Dock = button.IsLeft ? DockStyle.Left : DockStyle.Right;
          control.Enabled = button.Enabled;
          control.Click += delegate { Press(pressed); };
          Controls.Add(control);
        }
      }
      // Mono draws no text on a button lower than 24 pixels.
      Height = text.Multiline ? 60 : Math.Max(24, text.PreferredHeight);
      EventHandler changed = delegate { ShowText(); };
      properties.Changed += changed;
      Disposed += delegate { properties.Changed -= changed; };
    }

    public RepositoryItem Properties { get; }

    public event EventHandler EditValueChanged;

    public object EditValue
    {
      get { return editValue; }
      set
      {
        editValue = value;
        ShowText();
      }
    }

    private void ShowText()
    {
      setting = true;
      RepositoryItemTextEdit textItem = Properties as RepositoryItemTextEdit;
      bool hidden = textItem != null && textItem.PasswordChar != '\0' && editValue != null && !(editValue is DBNull);
      text.PasswordChar = hidden ? textItem.PasswordChar : '\0';
      text.Text = Properties.GetDisplayText(editValue);
      setting = false;
      typed = false;
    }

    private void ParseTyped()
    {
      if (!typed)
        return;
      object value = text.Text;
      RepositoryItemTextEdit textItem = Properties as RepositoryItemTextEdit;
      if (textItem != null)
        value = textItem.Parse(value);
      SetValueByUser(value);
    }

    /// <summary>Takes a value the user chose, unless the item's EditValueChanging cancels it.</summary>
    internal void SetValueByUser(object value)
    {
      if (!Properties.RaiseChanging(editValue, value))
      {
        ShowText();
        return;
      }
      editValue = value;
      ShowText();
      EditValueChanged?.Invoke(this, EventArgs.Empty);
    }

    private void Press(EditorButton button)
    {
      RepositoryItemLookUpEdit lookUp = Properties as RepositoryItemLookUpEdit;
      if (button.Kind == ButtonPredefines.Combo && lookUp != null && !lookUp.ReadOnly)
      {
        ContextMenuStrip menu = new ContextMenuStrip();
        foreach (object row in lookUp.Rows())
        {
          object value = lookUp.ValueOf(row);
          menu.Items.Add(lookUp.RowText(row)).Click += delegate { SetValueByUser(value); };
        }
        menu.Show(this, 0, Height);
        return;
      }
      if (button.Kind == ButtonPredefines.Combo && this is PopupContainerEdit)
      {
        ((PopupContainerEdit)this).ShowPopup();
        return;
      }
      Properties.RaiseClick(this, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
      ((RepositoryItemButtonEdit)Properties).RaiseButtonClick(this, button);
    }
  }

  /// <summary>A button edit whose combo button shows its item's PopupControl below it.</summary>
  public class PopupContainerEdit : ButtonEdit
  {
    private ToolStripDropDown dropDown;

    public PopupContainerEdit(RepositoryItemPopupContainerEdit properties) : base(properties) { }

    public new RepositoryItemPopupContainerEdit Properties
    {
      get { return (RepositoryItemPopupContainerEdit)base.Properties; }
    }

    internal void ShowPopup()
    {
      PopupContainerControl popup = Properties.PopupControl;
      if (popup == null || !Properties.RaiseQueryPopUp(this))
        return;
      popup.OwnerEdit = this;
      popup.Visible = true;
      dropDown = new ToolStripDropDown();
      // Mono sizes a hosted panel to its preferred size (none): the host keeps the popup's size.
      ToolStripControlHost host = new ToolStripControlHost(popup);
      host.AutoSize = false;
      host.Size = popup.Size;
      dropDown.Items.Add(host);
      dropDown.Closed += delegate
      {
        object value = Properties.RaiseQueryResultValue(this, EditValue);
        if (Properties.RaiseCloseUp(this, value) && !Equals(value, EditValue))
          SetValueByUser(value);
      };
      Properties.RaisePopup(this);
      dropDown.Show(this, 0, Height);
    }

    public void ClosePopup()
    {
      if (dropDown != null)
        dropDown.Close();
    }
  }

  /// <summary>The radio buttons of a radio group item, one for each of its items.</summary>
  internal class RadioGroup : FlowLayoutPanel, IEditValue
  {
    private readonly RepositoryItemRadioGroup properties;
    private object editValue;

    public RadioGroup(RepositoryItemRadioGroup properties)
    {
      this.properties = properties;
      FlowDirection = properties.Columns == 1 ? FlowDirection.TopDown : FlowDirection.LeftToRight;
      foreach (RadioGroupItem item in properties.Items)
      {
        RadioButton button = new RadioButton();
        button.Text = item.Description;
        button.AutoSize = true;
        button.Tag = item;
        button.Click += delegate
        {
          editValue = ((RadioGroupItem)button.Tag).Value;
          EditValueChanged?.Invoke(this, EventArgs.Empty);
        };
        Controls.Add(button);
      }
      Height = properties.Columns == 1 ? properties.Items.Count * 22 : 24;
    }

    public event EventHandler EditValueChanged;

    public object EditValue
    {
      get { return editValue; }
      set
      {
        editValue = value;
        foreach (RadioButton button in Controls)
          button.Checked = Equals(((RadioGroupItem)button.Tag).Value, value);
      }
    }
  }
}

namespace DevExpress.XtraEditors.Controls
{
  public enum BorderStyles { Default, NoBorder, Flat }
  public enum ButtonPredefines { Ellipsis, Combo, Close, Delete, Plus }
  public enum TextEditStyles { Standard, HideTextEditor }
  public enum ShowDropDown { Never }

  public class EditorButton
  {
    public EditorButton() : this(ButtonPredefines.Ellipsis) { }

    public EditorButton(ButtonPredefines kind)
    {
      Kind = kind;
    }

    public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft, HorzAlignment imageAlignment, Image image)
    {
      Kind = kind;
      Caption = caption;
      Width = width;
      Enabled = enabled;
      Visible = visible;
      IsLeft = isLeft;
    }

    public ButtonPredefines Kind { get; }
    public string Caption { get; } = "";
    public int Width { get; } = -1;
    public bool Enabled { get; } = true;
    public bool Visible { get; } = true;
    public bool IsLeft { get; }

    internal string Symbol
    {
      get
      {
        switch (Kind)
        {
          case ButtonPredefines.Combo: return "v";
          case ButtonPredefines.Close: return "x";
          case ButtonPredefines.Delete: return "X";
          case ButtonPredefines.Plus: return "+";
          default: return "...";
        }
      }
    }
  }

  public class LookUpColumnInfo
  {
    public LookUpColumnInfo(string fieldName, string caption, int width, FormatType formatType, string formatString, bool visible, HorzAlignment alignment)
    {
      FieldName = fieldName;
      Visible = visible;
    }

    public LookUpColumnInfo(string fieldName, string caption, int width, FormatType formatType, string formatString, bool visible, HorzAlignment alignment, DevExpress.Data.ColumnSortOrder sortOrder)
      : this(fieldName, caption, width, formatType, formatString, visible, alignment) { }

    public string FieldName { get; }
    public bool Visible { get; }
  }

  public class RadioGroupItem
  {
    public RadioGroupItem(object value, string description)
    {
      Value = value;
      Description = description;
    }

    public object Value { get; }
    public string Description { get; }
  }

  public class ButtonPressedEventArgs : EventArgs
  {
    public ButtonPressedEventArgs(EditorButton button)
    {
      Button = button;
    }

    public EditorButton Button { get; }
  }

  public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

  public class ChangingEventArgs : CancelEventArgs
  {
    public ChangingEventArgs(object oldValue, object newValue)
    {
      OldValue = oldValue;
      NewValue = newValue;
    }

    public object OldValue { get; }
    public object NewValue { get; set; }
  }

  public delegate void ChangingEventHandler(object sender, ChangingEventArgs e);

  public class CustomDisplayTextEventArgs : EventArgs
  {
    public CustomDisplayTextEventArgs(object value, string displayText)
    {
      Value = value;
      DisplayText = displayText;
    }

    public object Value { get; }
    public string DisplayText { get; set; }
  }

  public delegate void CustomDisplayTextEventHandler(object sender, CustomDisplayTextEventArgs e);

  public class QueryDisplayTextEventArgs : EventArgs
  {
    public QueryDisplayTextEventArgs(object editValue, string displayText)
    {
      EditValue = editValue;
      DisplayText = displayText;
    }

    public object EditValue { get; }
    public string DisplayText { get; set; }
  }

  public delegate void QueryDisplayTextEventHandler(object sender, QueryDisplayTextEventArgs e);

  public class QueryResultValueEventArgs : EventArgs
  {
    public object Value { get; set; }
  }

  public delegate void QueryResultValueEventHandler(object sender, QueryResultValueEventArgs e);

  public class CloseUpEventArgs : EventArgs
  {
    public CloseUpEventArgs(object value)
    {
      Value = value;
    }

    public object Value { get; set; }
    public bool AcceptValue { get; set; } = true;
  }

  public delegate void CloseUpEventHandler(object sender, CloseUpEventArgs e);

  public class ConvertEditValueEventArgs : EventArgs
  {
    public ConvertEditValueEventArgs(object value)
    {
      Value = value;
    }

    public object Value { get; set; }
    public bool Handled { get; set; }
  }

  public delegate void ConvertEditValueEventHandler(object sender, ConvertEditValueEventArgs e);
}

namespace DevExpress.XtraEditors.Repository
{
  /// <summary>
  /// The settings of an editor, shared by the cells of a grid column or a vertical grid row: it
  /// turns a value into the text shown (NullText, display format, CustomDisplayText) and makes
  /// the editor control that a vertical grid row shows.
  /// </summary>
  public class RepositoryItem : Component, ISupportInitialize
  {
    private bool readOnly;

    public AppearanceObject Appearance { get; } = new AppearanceObject();
    public bool AutoHeight { get; set; } = true;
    public string Name { get; set; }
    public string NullText { get; set; } = "";
    public FormatInfo DisplayFormat { get; } = new FormatInfo();

    public bool ReadOnly
    {
      get { return readOnly; }
      set { readOnly = value; OnChanged(); }
    }

    public event CustomDisplayTextEventHandler CustomDisplayText;
    public event ChangingEventHandler EditValueChanging;
    public event EventHandler Click;
    public event MouseEventHandler MouseDown;

    internal event EventHandler Changed;

    protected void OnChanged()
    {
      Changed?.Invoke(this, EventArgs.Empty);
    }

    public void BeginUpdate() { }

    public void EndUpdate()
    {
      OnChanged();
    }

    internal virtual string GetDisplayText(object value)
    {
      string text = value == null || value is DBNull ? NullText : FormatValue(value);
      CustomDisplayTextEventArgs e = new CustomDisplayTextEventArgs(value, text);
      CustomDisplayText?.Invoke(this, e);
      return e.DisplayText;
    }

    internal virtual string FormatValue(object value)
    {
      return DisplayFormat.Format(value);
    }

    internal bool RaiseChanging(object oldValue, object newValue)
    {
      ChangingEventArgs e = new ChangingEventArgs(oldValue, newValue);
      EditValueChanging?.Invoke(this, e);
      return !e.Cancel;
    }

    internal void RaiseClick(object sender, MouseEventArgs e)
    {
      MouseDown?.Invoke(sender, e);
      Click?.Invoke(sender, e);
    }

    /// <summary>The control that edits a value with these settings.</summary>
    internal virtual Control CreateEditor()
    {
      return new ButtonEdit(this);
    }

    void ISupportInitialize.BeginInit() { }
    void ISupportInitialize.EndInit() { }
  }

  public class RepositoryItemTextEdit : RepositoryItem
  {
    private char passwordChar;
    private BorderStyles borderStyle;

    public char PasswordChar
    {
      get { return passwordChar; }
      set { passwordChar = value; OnChanged(); }
    }

    public MaskProperties Mask { get; } = new MaskProperties();

    public BorderStyles BorderStyle
    {
      get { return borderStyle; }
      set { borderStyle = value; OnChanged(); }
    }

    public event ConvertEditValueEventHandler ParseEditValue;

    /// <summary>The value for typed text, as the ParseEditValue handlers turn it.</summary>
    internal object Parse(object value)
    {
      ConvertEditValueEventArgs e = new ConvertEditValueEventArgs(value);
      ParseEditValue?.Invoke(this, e);
      return e.Value;
    }
  }

  public class MaskProperties
  {
    public string EditMask { get; set; }
  }

  public class RepositoryItemMemoEdit : RepositoryItemTextEdit { }

  public class RepositoryItemButtonEdit : RepositoryItemTextEdit
  {
    public ItemCollection<EditorButton> Buttons { get; } = new ItemCollection<EditorButton>();
    public TextEditStyles TextEditStyle { get; set; }

    public event ButtonPressedEventHandler ButtonClick;

    internal void RaiseButtonClick(object sender, EditorButton button)
    {
      ButtonClick?.Invoke(sender, new ButtonPressedEventArgs(button));
    }
  }

  public class RepositoryItemTimeEdit : RepositoryItemButtonEdit { }

  public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
  {
    private decimal minValue;
    private decimal maxValue;
    private bool isFloatValue = true;

    public decimal MinValue
    {
      get { return minValue; }
      set { minValue = value; OnChanged(); }
    }

    public decimal MaxValue
    {
      get { return maxValue; }
      set { maxValue = value; OnChanged(); }
    }

    public bool IsFloatValue
    {
      get { return isFloatValue; }
      set { isFloatValue = value; OnChanged(); }
    }
  }

  public class RepositoryItemHyperLinkEdit : RepositoryItemTextEdit
  {
    private string caption;
    private Color linkColor = Color.Blue;

    /// <summary>The link text shown instead of the value, when set.</summary>
    public string Caption
    {
      get { return caption; }
      set { caption = value; OnChanged(); }
    }

    public Color LinkColor
    {
      get { return linkColor; }
      set { linkColor = value; OnChanged(); }
    }

    internal override string FormatValue(object value)
    {
      return string.IsNullOrEmpty(Caption) ? base.FormatValue(value) : Caption;
    }
  }

  public class RepositoryItemCheckEdit : RepositoryItem
  {
    private string caption = "";

    public string Caption
    {
      get { return caption; }
      set { caption = value; OnChanged(); }
    }

    internal override Control CreateEditor()
    {
      return new CheckEdit(this);
    }
  }

  public class RepositoryItemRadioGroup : RepositoryItem
  {
    public ItemCollection<RadioGroupItem> Items { get; } = new ItemCollection<RadioGroupItem>();
    public int Columns { get; set; }

    internal override string FormatValue(object value)
    {
      foreach (RadioGroupItem item in Items)
        if (Equals(item.Value, value))
          return item.Description;
      return base.FormatValue(value);
    }

    internal override Control CreateEditor()
    {
      return new RadioGroup(this);
    }
  }

  /// <summary>A look-up: the value is the ValueMember of a row of DataSource, shown by its DisplayMember.</summary>
  public class RepositoryItemLookUpEdit : RepositoryItemButtonEdit
  {
    public object DataSource { get; set; }
    public string DisplayMember { get; set; } = "";
    public string ValueMember { get; set; } = "";
    public ItemCollection<LookUpColumnInfo> Columns { get; } = new ItemCollection<LookUpColumnInfo>();
    public ShowDropDown ShowDropDown { get; set; }

    internal IEnumerable Rows()
    {
      return DataSource == null ? new object[0] : ListBindingHelper.GetList(DataSource) as IEnumerable ?? new object[0];
    }

    internal static object Field(object row, string name)
    {
      PropertyDescriptor property = string.IsNullOrEmpty(name) ? null : TypeDescriptor.GetProperties(row)[name];
      return property == null ? row : property.GetValue(row);
    }

    internal object ValueOf(object row)
    {
      return Field(row, ValueMember);
    }

    /// <summary>The row's visible look-up columns, or its DisplayMember when none is set.</summary>
    internal string RowText(object row)
    {
      string text = "";
      foreach (LookUpColumnInfo column in Columns)
        if (column.Visible)
          text += (text.Length > 0 ? "  " : "") + Convert.ToString(Field(row, column.FieldName));
      return text.Length > 0 ? text : Convert.ToString(Field(row, DisplayMember));
    }

    internal override string FormatValue(object value)
    {
      foreach (object row in Rows())
        if (Equals(ValueOf(row), value))
          return Convert.ToString(Field(row, DisplayMember));
      return NullText;
    }
  }

  /// <summary>A button edit whose combo button shows PopupControl; the handlers give the value back.</summary>
  public class RepositoryItemPopupContainerEdit : RepositoryItemButtonEdit
  {
    public PopupContainerControl PopupControl { get; set; }
    public bool PopupSizeable { get; set; } = true;
    public bool ShowPopupCloseButton { get; set; } = true;

    public event EventHandler Popup;
    public event CancelEventHandler QueryPopUp;
    public event QueryResultValueEventHandler QueryResultValue;
    public event QueryDisplayTextEventHandler QueryDisplayText;
    public event CloseUpEventHandler CloseUp;

    internal override string GetDisplayText(object value)
    {
      QueryDisplayTextEventArgs e = new QueryDisplayTextEventArgs(value, base.GetDisplayText(value));
      QueryDisplayText?.Invoke(this, e);
      return e.DisplayText;
    }

    internal bool RaiseQueryPopUp(object sender)
    {
      CancelEventArgs e = new CancelEventArgs();
      QueryPopUp?.Invoke(sender, e);
      return !e.Cancel;
    }

    internal void RaisePopup(object sender)
    {
      Popup?.Invoke(sender, EventArgs.Empty);
    }

    internal object RaiseQueryResultValue(object sender, object value)
    {
      QueryResultValueEventArgs e = new QueryResultValueEventArgs();
      e.Value = value;
      QueryResultValue?.Invoke(sender, e);
      return e.Value;
    }

    internal bool RaiseCloseUp(object sender, object value)
    {
      CloseUpEventArgs e = new CloseUpEventArgs(value);
      CloseUp?.Invoke(sender, e);
      return e.AcceptValue;
    }

    internal override Control CreateEditor()
    {
      return new PopupContainerEdit(this);
    }
  }
}
