// Stand-in for DevExpress (not served), built on Windows Forms: the shared appearance, format,
// look-and-feel and data types that the manager's screens set. Written from those callers.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
  public enum HorzAlignment { Default, Near, Center, Far }
  public enum WordWrap { Default, NoWrap, Wrap }
  public enum Trimming { Default, None }
  public enum FormatType { None, DateTime }
  public enum DefaultBoolean { True, False, Default }

  public class AppearanceOptions
  {
    public bool UseFont { get; set; }
    public bool UseBackColor { get; set; }
    public bool UseBorderColor { get; set; }
    public bool UseTextOptions { get; set; }
  }

  public class TextOptions
  {
    public HorzAlignment HAlignment { get; set; }
    public WordWrap WordWrap { get; set; }
    public Trimming Trimming { get; set; }
  }

  /// <summary>Colours, font and text options of a control; ApplyTo sets them on the control.</summary>
  public class AppearanceObject
  {
    public Font Font { get; set; }
    public Color BackColor { get; set; }
    public Color BackColor2 { get; set; }
    public Color BorderColor { get; set; }
    public AppearanceOptions Options { get; } = new AppearanceOptions();
    public TextOptions TextOptions { get; } = new TextOptions();

    internal void ApplyTo(Control control)
    {
      if (Font != null)
        control.Font = Font;
      if (!BackColor.IsEmpty)
        control.BackColor = BackColor;
    }

    internal ContentAlignment Alignment(ContentAlignment fallback)
    {
      switch (TextOptions.HAlignment)
      {
        case HorzAlignment.Near: return ContentAlignment.MiddleLeft;
        case HorzAlignment.Center: return ContentAlignment.MiddleCenter;
        case HorzAlignment.Far: return ContentAlignment.MiddleRight;
        default: return fallback;
      }
    }
  }

  /// <summary>How a value is turned into text: the format string is used for values that take one.</summary>
  public class FormatInfo
  {
    public FormatType FormatType { get; set; }
    public string FormatString { get; set; } = "";

    internal string Format(object value)
    {
      if (value == null || value is DBNull)
        return "";
      IFormattable formattable = value as IFormattable;
      if (formattable != null && !string.IsNullOrEmpty(FormatString))
        return formattable.ToString(FormatString, null);
      return value.ToString();
    }
  }
}

namespace DevExpress.Utils.Menu
{
  // MainForm imports this namespace and uses none of its types.
  internal static class NamespaceHolder { }
}

namespace DevExpress.Utils.Serializing
{
  // MainForm imports this namespace and uses none of its types.
  internal static class NamespaceHolder { }
}

namespace DevExpress.LookAndFeel
{
  /// <summary>Skin settings: plain Windows Forms has no skins, so they are only kept.</summary>
  public class UserLookAndFeel
  {
    public string SkinName { get; set; }
    public bool UseDefaultLookAndFeel { get; set; } = true;
  }

  public class DefaultLookAndFeel : Component
  {
    public DefaultLookAndFeel() { }

    public DefaultLookAndFeel(IContainer container)
    {
      container.Add(this);
    }

    public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
  }
}

namespace DevExpress.Data
{
  public enum ColumnSortOrder { None, Ascending }
  public enum UnboundColumnType { Bound, String }

  public class SelectionChangedEventArgs : EventArgs { }
  public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
}
