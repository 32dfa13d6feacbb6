// Stand-in for the DevExpress tree list (XtraTreeList, not served), built on Windows Forms: a
// TreeView whose nodes are the records of the DataSource the code sets, each under the record
// whose KeyFieldName equals its ParentFieldName; a node's text is its visible columns' display
// text. The focused node follows the binding source's current record and moves it. Written from
// the manager's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
  public class TreeListOptionsBehavior
  {
    public bool AutoFocusNewNode { get; set; }
    public bool DragNodes { get; set; }
    public bool ImmediateEditor { get; set; }
    public bool Editable { get; set; } = true;
  }

  public class TreeListOptionsSelection
  {
    public bool EnableAppearanceFocusedCell { get; set; } = true;
  }

  public class TreeListHitInfo
  {
    internal TreeListHitInfo(TreeListNode node)
    {
      Node = node;
    }

    public TreeListNode Node { get; }
  }

  public class FocusedNodeChangedEventArgs : EventArgs
  {
    public FocusedNodeChangedEventArgs(TreeListNode oldNode, TreeListNode node)
    {
      OldNode = oldNode;
      Node = node;
    }

    public TreeListNode OldNode { get; }
    public TreeListNode Node { get; }
  }

  public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

  public class GetNodeDisplayValueEventArgs : EventArgs
  {
    public GetNodeDisplayValueEventArgs(TreeListColumn column, TreeListNode node, object value)
    {
      Column = column;
      Node = node;
      Value = value;
    }

    public TreeListColumn Column { get; }
    public TreeListNode Node { get; }
    public object Value { get; set; }
  }

  public delegate void GetNodeDisplayValueEventHandler(object sender, GetNodeDisplayValueEventArgs e);

  public class TreeList : TreeView, ISupportInitialize
  {
    private BindingSource source;
    private TreeListNode focused;
    private bool initializing;
    private bool syncing;

    public TreeList()
    {
      HideSelection = false;
    }

    public ItemCollection<TreeListColumn> Columns { get; } = new ItemCollection<TreeListColumn>();
    public ItemCollection<RepositoryItem> RepositoryItems { get; } = new ItemCollection<RepositoryItem>();
    public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
    public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();
    public string KeyFieldName { get; set; } = "ID";
    public string ParentFieldName { get; set; } = "ParentID";
    public string PreviewFieldName { get; set; }
    public object RootValue { get; set; }

    public event FocusedNodeChangedEventHandler FocusedNodeChanged;
    public event GetNodeDisplayValueEventHandler GetNodeDisplayValue;

    public object DataSource
    {
      get { return source; }
      set
      {
        if (source != null)
        {
          source.ListChanged -= OnListChanged;
          source.CurrentChanged -= OnCurrentChanged;
        }
        source = value == null ? null : value as BindingSource ?? new BindingSource(value, "");
        if (source != null)
        {
          source.ListChanged += OnListChanged;
          source.CurrentChanged += OnCurrentChanged;
        }
        Rebuild();
      }
    }

    public TreeListNode FocusedNode
    {
      get { return SelectedNode as TreeListNode; }
      set
      {
        SelectedNode = value;
        if (value == null)
          OnFocusMoved();
      }
    }

    public object GetDataRecordByNode(TreeListNode node)
    {
      return node == null ? null : node.Record;
    }

    public TreeListHitInfo CalcHitInfo(Point point)
    {
      return new TreeListHitInfo(GetNodeAt(point) as TreeListNode);
    }

    private static object Field(object record, string name)
    {
      PropertyDescriptor property = string.IsNullOrEmpty(name) ? null : TypeDescriptor.GetProperties(record)[name];
      object value = property == null ? null : property.GetValue(record);
      return value is DBNull ? null : value;
    }

    /// <summary>The node's visible columns' display text, in column order.</summary>
    private string NodeText(TreeListNode node)
    {
      List<string> texts = new List<string>();
      foreach (TreeListColumn column in Columns.Where(c => c.Visible || c.VisibleIndex >= 0).OrderBy(c => c.VisibleIndex))
      {
        GetNodeDisplayValueEventArgs e = new GetNodeDisplayValueEventArgs(column, node, Field(node.Record, column.FieldName));
        GetNodeDisplayValue?.Invoke(this, e);
        texts.Add(column.ColumnEdit != null ? column.ColumnEdit.GetDisplayText(e.Value) : column.Format.Format(e.Value));
      }
      return string.Join("   ", texts);
    }

    private IEnumerable<TreeListNode> AllNodes(TreeNodeCollection nodes)
    {
      foreach (TreeListNode node in nodes)
      {
        yield return node;
        foreach (TreeListNode child in AllNodes(node.Nodes))
          yield return child;
      }
    }

    private TreeListNode NodeOf(object record)
    {
      object key = record == null ? null : Field(record, KeyFieldName);
      return key == null ? null : AllNodes(Nodes).FirstOrDefault(n => key.Equals(n.Key));
    }

    /// <summary>Makes the nodes again from the data source, keeping the expanded and focused ones.</summary>
    private void Rebuild()
    {
      if (initializing)
        return;
      HashSet<object> expanded = new HashSet<object>(AllNodes(Nodes).Where(n => n.IsExpanded).Select(n => n.Key));
      object focusedKey = FocusedNode == null ? null : FocusedNode.Key;
      syncing = true;
      BeginUpdate();
      // With no selection, clearing the nodes selects none of them (Mono selects the neighbour
      // of a removed selected node, which may be the node of a deleted record).
      SelectedNode = null;
      Nodes.Clear();
      Dictionary<object, TreeListNode> byKey = new Dictionary<object, TreeListNode>();
      List<TreeListNode> all = new List<TreeListNode>();
      if (source != null)
      {
        foreach (object record in (IEnumerable)source.List)
        {
          TreeListNode node = new TreeListNode();
          node.Record = record;
          node.Key = Field(record, KeyFieldName);
          node.ParentKey = Field(record, ParentFieldName);
          if (node.Key != null)
            byKey[node.Key] = node;
          all.Add(node);
        }
      }
      foreach (TreeListNode node in all)
      {
        TreeListNode parent;
        if (node.ParentKey != null && !node.ParentKey.Equals(RootValue) && byKey.TryGetValue(node.ParentKey, out parent) && parent != node)
          parent.Nodes.Add(node);
        else
          Nodes.Add(node);
        node.Text = NodeText(node);
      }
      foreach (TreeListNode node in all.Where(n => n.Key != null && expanded.Contains(n.Key)))
        node.Expand();
      TreeListNode refocus;
      if (focusedKey == null || !byKey.TryGetValue(focusedKey, out refocus))
        refocus = source == null ? null : NodeOf(source.Current);
      focused = null;
      SelectedNode = refocus;
      EndUpdate();
      syncing = false;
    }

    private void OnListChanged(object sender, ListChangedEventArgs e)
    {
      if (e.ListChangedType == ListChangedType.ItemChanged && e.NewIndex >= 0 && e.NewIndex < source.Count)
      {
        object record = source.List[e.NewIndex];
        TreeListNode node = NodeOf(record);
        if (node != null && Equals(node.ParentKey, Field(record, ParentFieldName)))
        {
          node.Record = record;
          node.Text = NodeText(node);
          return;
        }
      }
      Rebuild();
      if (e.ListChangedType == ListChangedType.ItemAdded && OptionsBehavior.AutoFocusNewNode && e.NewIndex >= 0 && e.NewIndex < source.Count)
        FocusedNode = NodeOf(source.List[e.NewIndex]);
    }

    private void OnCurrentChanged(object sender, EventArgs e)
    {
      if (syncing)
        return;
      TreeListNode node = NodeOf(source.Current);
      if (node != null && node != FocusedNode)
        FocusedNode = node;
    }

    protected override void OnAfterSelect(TreeViewEventArgs e)
    {
      base.OnAfterSelect(e);
      OnFocusMoved();
    }

    private void OnFocusMoved()
    {
      TreeListNode old = focused;
      focused = FocusedNode;
      if (!syncing && focused != null && source != null)
      {
        syncing = true;
        int index = source.IndexOf(focused.Record);
        if (index >= 0)
          source.Position = index;
        syncing = false;
      }
      if (old != focused)
        FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(old, focused));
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

namespace DevExpress.XtraTreeList.Nodes
{
  public class TreeListNode : TreeNode
  {
    internal object Record;
    internal object Key;
    internal object ParentKey;

    public bool Expanded
    {
      get { return IsExpanded; }
      set
      {
        if (value)
          Expand();
        else
          Collapse();
      }
    }
  }
}

namespace DevExpress.XtraTreeList.Columns
{
  public class TreeListOptionsColumn
  {
    public bool AllowEdit { get; set; } = true;
    public bool ReadOnly { get; set; }
  }

  public class TreeListColumn : Component
  {
    public string Name { get; set; }
    public string Caption { get; set; }
    public string FieldName { get; set; } = "";
    public RepositoryItem ColumnEdit { get; set; }
    public FormatInfo Format { get; } = new FormatInfo();
    public TreeListOptionsColumn OptionsColumn { get; } = new TreeListOptionsColumn();
    public int MinWidth { get; set; }
    public int Width { get; set; }
    public bool Visible { get; set; }
    public int VisibleIndex { get; set; } = -1;
  }
}
