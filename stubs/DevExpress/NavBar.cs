// Stand-in for the DevExpress navigation bar (XtraNavBar, not served), built on Windows Forms: a
// panel listing each visible group's caption (a click folds the group) and, under an expanded
// group, a link for each visible item; clicking a link raises the item's LinkClicked. Written from
// the manager's calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraNavBar
{
  public class NavBarLinkEventArgs : EventArgs
  {
    public NavBarLinkEventArgs(NavBarItemLink link)
    {
      Link = link;
    }

    public NavBarItemLink Link { get; }
  }

  public delegate void NavBarLinkEventHandler(object sender, NavBarLinkEventArgs e);

  public class OptionsNavPane
  {
    public int ExpandedWidth { get; set; }
  }

  public class NavBarControl : FlowLayoutPanel, ISupportInitialize
  {
    private readonly Dictionary<NavBarItemLink, LinkLabel> labels = new Dictionary<NavBarItemLink, LinkLabel>();
    private readonly ToolTip hints = new ToolTip();
    private NavBarItemLink selectedLink;
    private bool initializing;

    public NavBarControl()
    {
      FlowDirection = FlowDirection.TopDown;
      WrapContents = false;
      AutoScroll = true;
      BackColor = SystemColors.Window;
      Groups.Added = group => group.NavBar = this;
      Items.Added = item => item.NavBar = this;
    }

    public ItemCollection<NavBarGroup> Groups { get; } = new ItemCollection<NavBarGroup>();
    public ItemCollection<NavBarItem> Items { get; } = new ItemCollection<NavBarItem>();
    public NavBarGroup ActiveGroup { get; set; }
    public bool AllowSelectedLink { get; set; }
    public string ContentButtonHint { get; set; }
    public ImageList LargeImages { get; set; }
    public ImageList SmallImages { get; set; }
    public OptionsNavPane OptionsNavPane { get; } = new OptionsNavPane();

    /// <summary>The highlighted link.</summary>
    public NavBarItemLink SelectedLink
    {
      get { return selectedLink; }
      set
      {
        selectedLink = value;
        foreach (KeyValuePair<NavBarItemLink, LinkLabel> pair in labels)
          pair.Value.BackColor = pair.Key == value ? SystemColors.Highlight : BackColor;
      }
    }

    /// <summary>Lists the groups and links again.</summary>
    internal void Rebuild()
    {
      if (initializing)
        return;
      SuspendLayout();
      while (Controls.Count > 0)
        Controls[0].Dispose();
      labels.Clear();
      foreach (NavBarGroup group in Groups)
      {
        if (!group.Visible)
          continue;
        Label caption = new Label();
        caption.Text = group.Caption;
        caption.Font = new Font(Font, FontStyle.Bold);
        caption.BackColor = SystemColors.Control;
        caption.Width = ClientSize.Width - 4;
        NavBarGroup folded = group;
        caption.Click += delegate { folded.Expanded = !folded.Expanded; };
        Controls.Add(caption);
        if (!group.Expanded)
          continue;
        foreach (NavBarItemLink link in group.ItemLinks)
        {
          if (!link.Item.Visible)
            continue;
          LinkLabel label = new LinkLabel();
          label.Text = link.Caption;
          label.AutoSize = true;
          label.Margin = new Padding(12, 3, 3, 3);
          NavBarItemLink clicked = link;
          label.LinkClicked += delegate
          {
            if (AllowSelectedLink)
              SelectedLink = clicked;
            clicked.Item.RaiseLinkClicked(clicked);
          };
          hints.SetToolTip(label, link.Item.Hint);
          Controls.Add(label);
          labels[link] = label;
        }
      }
      SelectedLink = selectedLink;
      ResumeLayout();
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

  /// <summary>Base of groups and items: a caption and visibility that the bar shows.</summary>
  public class NavElement : Component
  {
    private string caption = "";
    private bool visible = true;
    internal NavBarControl NavBar;

    public string Name { get; set; }

    public string Caption
    {
      get { return caption; }
      set
      {
        caption = value;
        Changed();
      }
    }

    public bool Visible
    {
      get { return visible; }
      set
      {
        visible = value;
        Changed();
      }
    }

    internal void Changed()
    {
      if (NavBar != null)
        NavBar.Rebuild();
    }
  }

  public class NavBarGroup : NavElement
  {
    private bool expanded;

    public NavBarGroup()
    {
      ItemLinks.Added = link => link.Group = this;
    }

    public ItemCollection<NavBarItemLink> ItemLinks { get; } = new ItemCollection<NavBarItemLink>();
    public int LargeImageIndex { get; set; } = -1;
    public int SelectedLinkIndex { get; set; } = -1;

    public bool Expanded
    {
      get { return expanded; }
      set
      {
        expanded = value;
        Changed();
      }
    }
  }

  public class NavBarItem : NavElement
  {
    public string Hint { get; set; }
    public int SmallImageIndex { get; set; } = -1;
    public object Tag { get; set; }
    public List<NavBarItemLink> Links { get; } = new List<NavBarItemLink>();

    public event NavBarLinkEventHandler LinkClicked;

    internal void RaiseLinkClicked(NavBarItemLink link)
    {
      LinkClicked?.Invoke(this, new NavBarLinkEventArgs(link));
    }
  }

  /// <summary>An item's place in a group.</summary>
  public class NavBarItemLink
  {
    public NavBarItemLink(NavBarItem item)
    {
      Item = item;
      item.Links.Add(this);
    }

    public NavBarItem Item { get; }
    public NavBarGroup Group { get; internal set; }

    public string Caption
    {
      get { return Item.Caption; }
    }
  }
}
