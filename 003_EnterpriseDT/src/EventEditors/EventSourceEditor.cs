using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace EventEditors
{
    /// <summary>
    /// Drop-down editor for choosing a component with a plain Click event from the designer's
    /// container, or "(none)".
    /// </summary>
    class EventSourceEditor : UITypeEditor
    {
        private const string  sw = "(none)";
        /// <summary>
        /// Static, so it is shared by every instance. It holds the node selected when the drop-down
        /// opened.
        /// </summary>
        private static TreeNode selectedNode;

        public EventSourceEditor()
        {

        }
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        private void OnAfterSelect(object sender, TreeViewEventArgs e)
        {
            if (!(sender is TreeView)) { return; }

            TreeView tr = (TreeView) sender;
            // Only a change away from the initial node closes the drop-down, so clicking the
            // preselected node keeps it open.
            if (tr.SelectedNode != selectedNode)
            {
                // The Tag holds the editor service, assigned in EditValue before the drop-down is
                // shown.
                IWindowsFormsEditorService editorService =
                    (IWindowsFormsEditorService)tr.Tag;
                editorService.CloseDropDown();
            }
        }

        // Groups the components that have a Click event by class name
        public Hashtable CollectClickableComponents(Object ohost)
        {
            IDesignerHost host =
                (IDesignerHost)ohost;

            ComponentCollection components =
                ((System.ComponentModel.IContainer)host.Container).Components;

            Hashtable table = new Hashtable();

            foreach (object C in components)
            {
                EventInfo ev = C.GetType().GetEvent("Click");
                // The handler type must be exactly EventHandler. Click events with other handler
                // types are left out.
                if (null != ev && ev.EventHandlerType == typeof(EventHandler)) 
                {
                   string className = C.GetType().Name;
                   // The key is the short type name, so same-named types from different namespaces
                   // share one group.
                   if (!table.ContainsKey(className)) 
                   { table[className] = new ArrayList(); }
                   ((ArrayList)(table[className])).Add(C);
                }
            }
            return table;
        }

        public override object EditValue(ITypeDescriptorContext context,
            System.IServiceProvider provider, object value)
        {
            try
            {
                TreeView tr = new TreeView();
                tr.Sorted = true;
                tr.BorderStyle = System.Windows.Forms.BorderStyle.None;

                // context.Instance must be a Component whose Container is also an IDesignerHost.
                // Otherwise the casts throw.
                Hashtable count =
                    CollectClickableComponents(((System.ComponentModel.Component)context.
                        Instance).Container);

                // The "(none)" node has no Tag, so choosing it yields null.
                tr.SelectedNode = tr.Nodes.Add(sw);

                foreach (object N in count.Keys)
                {
                    // Group label is the class name plus "s", e.g. "Button" becomes "Buttons".
                    // Group nodes have no Tag either.
                    TreeNode root = new TreeNode(N.ToString() + "s");

                    foreach (Component node in
                        (ArrayList)count[N])
                    {
                        TreeNode sub = new TreeNode(((Component)node).
                            Site.Name);

                        if (node is Control)
                            if (((Control)node).Text != null && 
                                ((Control)node).Text != "") 
                            {
                                sub.Text += ": " + ((Control)node).Text; 
                            }

                        sub.Tag = node;
                        root.Nodes.Add(sub);

                        // Reference comparison preselects the component that is currently
                        // assigned.
                        if (value == node) tr.SelectedNode = sub;
                    }

                    tr.Nodes.Add(root);
                }

                // Recorded before AfterSelect is attached, so the initial selection never counts
                // as a choice.
                selectedNode = tr.SelectedNode;
                tr.ExpandAll();
                tr.AfterSelect += new TreeViewEventHandler(OnAfterSelect);
                tr.Height = 200;

                IWindowsFormsEditorService editorService =
                    (IWindowsFormsEditorService)
                    provider.GetService(typeof(IWindowsFormsEditorService));

                tr.Tag = editorService;

                // Blocks until the drop-down closes.
                editorService.DropDownControl(tr);

                if (tr.SelectedNode != null)
                {
                    if (tr.SelectedNode.Tag == null)
                        value = null;
                    else
                        value = (Component)tr.SelectedNode.Tag;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return value;
        }
    }
}
