// Stand-in for the DevExpress bars and ribbon (XtraBars, not served), built on Windows Forms: a
// ribbon form is a Form; the ribbon (top) and its status bar (bottom) are strips showing their
// item links: a static item as a label, an edit item as its caption and a link whose click raises
// the item's ItemClick. Written from the manager's calls.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
  public enum BarItemVisibility { Always, Never }
  public enum BarItemLinkAlignment { Default, Right }

  public class ItemClickEventArgs : EventArgs
  {
    public ItemClickEventArgs(BarItem item)
    {
      Item = item;
    }

    public BarItem Item { get; }
  }

  public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

  public class BarItem : Component
  {
    private string caption = "";
    private BarItemVisibility visibility;

    public string Name { get; set; }
    public int Id { get; set; }
    public string Hint { get; set; }
    public int Width { get; set; }
    public BarItemLinkAlignment Alignment { get; set; }
    public StringAlignment TextAlignment { get; set; }
    public bool ShowImageInToolbar { get; set; } = true;

    public string Caption
    {
      get { return caption; }
      set
      {
        caption = value;
        OnChanged();
      }
    }

    public BarItemVisibility Visibility
    {
      get { return visibility; }
      set
      {
        visibility = value;
        OnChanged();
      }
    }

    public event ItemClickEventHandler ItemClick;

    internal event EventHandler Changed;

    protected void OnChanged()
    {
      Changed?.Invoke(this, EventArgs.Empty);
    }

    internal void RaiseItemClick()
    {
      ItemClick?.Invoke(this, new ItemClickEventArgs(this));
    }
  }

  public class BarStaticItem : BarItem { }

  /// <summary>An item showing EditValue in its Edit repository item (a link for a hyperlink item).</summary>
  public class BarEditItem : BarItem
  {
    private object editValue;
    private RepositoryItem edit;

    public RepositoryItem Edit
    {
      get { return edit; }
      set
      {
        edit = value;
        if (value != null)
          value.Changed += delegate { OnChanged(); };
      }
    }

    public bool CanOpenEdit { get; set; } = true;

    public object EditValue
    {
      get { return editValue; }
      set
      {
        editValue = value;
        OnChanged();
      }
    }
  }
}

namespace DevExpress.XtraBars.Ribbon
{
  public enum RibbonQuickAccessToolbarLocation { Default, Hidden }

  public class RibbonForm : Form
  {
    public RibbonControl Ribbon { get; set; }
    public RibbonStatusBar StatusBar { get; set; }
  }

  /// <summary>A strip of item links, rebuilt when an item's caption or visibility changes.</summary>
  public class ItemLinksBar : FlowLayoutPanel
  {
    internal ItemLinksBar(DockStyle dock)
    {
      Dock = dock;
      Height = 24;
      WrapContents = false;
      Links.Added = item => item.Changed += delegate { Rebuild(); };
    }

    internal ItemCollection<BarItem> Links { get; } = new ItemCollection<BarItem>();

    private void Rebuild()
    {
      while (Controls.Count > 0)
        Controls[0].Dispose();
      foreach (BarItem item in Links)
      {
        if (item.Visibility == BarItemVisibility.Never)
          continue;
        BarEditItem editItem = item as BarEditItem;
        if (!string.IsNullOrEmpty(item.Caption))
          Controls.Add(new Label { Text = item.Caption, AutoSize = true, Margin = new Padding(3, 5, 3, 3) });
        if (editItem == null)
          continue;
        RepositoryItemHyperLinkEdit link = editItem.Edit as RepositoryItemHyperLinkEdit;
        LinkLabel label = new LinkLabel();
        label.Text = editItem.Edit != null ? editItem.Edit.GetDisplayText(editItem.EditValue) : Convert.ToString(editItem.EditValue);
        label.LinkColor = link != null ? link.LinkColor : label.LinkColor;
        label.AutoSize = true;
        label.Margin = new Padding(3, 5, 3, 3);
        label.LinkClicked += delegate { item.RaiseItemClick(); };
        Controls.Add(label);
      }
    }

    protected override void OnCreateControl()
    {
      base.OnCreateControl();
      Rebuild();
    }
  }

  public class RibbonControl : ItemLinksBar, ISupportInitialize
  {
    public RibbonControl() : base(DockStyle.Top) { }

    public ItemCollection<BarItem> Items { get; } = new ItemCollection<BarItem>();
    public ItemCollection<BarItem> PageHeaderItemLinks
    {
      get { return Links; }
    }
    public ItemCollection<RepositoryItem> RepositoryItems { get; } = new ItemCollection<RepositoryItem>();
    public string ApplicationButtonKeyTip { get; set; }
    public Bitmap ApplicationIcon { get; set; }
    public int MaxItemId { get; set; }
    public RibbonStatusBar StatusBar { get; set; }
    public RibbonQuickAccessToolbarLocation ToolbarLocation { get; set; }

    void ISupportInitialize.BeginInit() { }
    void ISupportInitialize.EndInit() { }
  }

  public class RibbonStatusBar : ItemLinksBar
  {
    public RibbonStatusBar() : base(DockStyle.Bottom) { }

    public ItemCollection<BarItem> ItemLinks
    {
      get { return Links; }
    }
    public RibbonControl Ribbon { get; set; }
  }
}
