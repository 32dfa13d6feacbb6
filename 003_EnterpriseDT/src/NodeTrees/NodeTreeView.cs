/*
 * Shows the server's file-system nodes in a DevExpress tree bound to the admin server's config
 * data set, with parent/child links taken from NodeID and ParentNodeID. When the control loads,
 * the node binding source is pointed at the live config data. Its Filter string always excludes
 * system rows, and ShowHiddenNodes adds or removes the hidden-row clause. The Owner column shows
 * each OwnerID as a user name looked up in the same config data's User table. GetFocusedNode maps
 * the focused row back to a FileSystemNode through the admin server link and its session.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

using EnterpriseDT.Util;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Net.FtpServer.Config;

namespace NodeTrees {
    /// <summary>
    /// Tree of the server's file-system nodes and their owners.
    /// </summary>
    internal class NodeTreeView : System.Windows.Forms.UserControl {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.BindingSource nodeBindingSource;
        private DevExpress.XtraTreeList.TreeList nodeTree;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colName;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colConfiguration;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colCreatedTime;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colModifiedTime;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colOwner;
        private DevExpress.XtraTreeList.Columns.TreeListColumn colNodeTypeID;
        private System.Windows.Forms.BindingSource userBindingSource;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit ownerEdit;
        private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit ownerLookup;

        public NodeTreeView() {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the TreeList with nodes from the underlying data source
        /// </summary>
        private void NodeTree_Load(object sender, System.EventArgs e) {
            // Skips the server link while hosted in the designer, so the empty design-time
            // ConfigDataSet stays bound.
            if (!this.DesignMode) {
                nodeBindingSource.DataSource = ServerHost.AdminServerLink.GetInstance().GetConfigData();
            }
        }

        /// <summary>
        /// The node that is currently selected. If no node is selected then
        /// this method will return null.
        /// </summary>
        public FileSystemNode GetFocusedNode() {
            // A binding source over a DataTable yields DataRowView records. The null check covers
            // a tree with no focused node.
            DataRowView rowview = (DataRowView) nodeTree.GetDataRecordByNode(nodeTree.FocusedNode);
            if (rowview == null)
                return null;
            ConfigDataSet.NodeRow nodeRow = (ConfigDataSet.NodeRow) rowview.Row;

            // The row only supplies NodeID. The node object itself is fetched from the file system
            // with the current session.
            return ServerHost.AdminServerLink.GetInstance().GetFileSystem().GetNode(ServerHost.AdminServerLink.GetInstance().GetSession(), nodeRow.NodeID);
        }

        /// <summary>
        /// Whether folders marked hidden are listed (system folders never are).
        /// </summary>
        public bool ShowHiddenNodes {
            // Reads true only when the filter is exactly "NOT System", so any other filter string
            // reads as false.
            get { return nodeBindingSource.Filter == "NOT System"; }
            // For example, false adds "AND NOT Hidden" to the system exclusion, and true leaves
            // only "NOT System".
            set { nodeBindingSource.Filter = value ? "NOT System" : "NOT System AND NOT Hidden"; }
        }

        /// <summary>
        /// Gets whether or not the Owner column is visible
        /// </summary>
        public bool IsOwnerColumnVisible() {
            return colOwner.Visible;
        }

        /// <summary>
        /// Sets whether or not the Owner column is visible
        /// </summary>
        public void SetOwnerColumnVisible(bool value) {
            colOwner.Visible = value;
        }

        /// <summary>
        /// Gets the user name string corresponding to the ownerID
        /// </summary>
        private void ownerEdit_CustomDisplayText(object sender, DevExpress.XtraEditors.Controls.CustomDisplayTextEventArgs e) {
            // Any value that is not a Guid, such as a database null for an unowned node, is
            // displayed as "(none)".
            e.DisplayText = (e.Value is Guid) ? GetOwnerName((Guid)e.Value) : "(none)";
        }

        /// <summary>
        /// Retrieves the user name string corresponding to a user ID 
        /// </summary>
        private string GetOwnerName(Guid ownerID) {
            // Looked up in the config data on every display, so an ID with no matching user row
            // also shows "(none)".
            ConfigDataSet.UserRow user = ServerHost.AdminServerLink.GetInstance().GetConfigData().User.FindByUserID(ownerID);
            return (user != null) ? user.UserName : "(none)";
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            // Owned components are released only on an explicit Dispose, not on the finalizer
            // path.
            if( disposing ) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.ownerLookup = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
            this.userBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.nodeBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.nodeTree = new DevExpress.XtraTreeList.TreeList();
            this.colName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colOwner = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.ownerEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.colNodeTypeID = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colConfiguration = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colCreatedTime = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colModifiedTime = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            ((System.ComponentModel.ISupportInitialize)(this.ownerLookup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nodeTree)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ownerEdit)).BeginInit();
            this.SuspendLayout();
            // 
            // ownerLookup
            // 
            this.ownerLookup.AutoHeight = false;
            this.ownerLookup.DataSource = this.userBindingSource;
            this.ownerLookup.DisplayMember = "UserName";
            this.ownerLookup.Name = "ownerLookup";
            this.ownerLookup.NullText = "(none)";
            this.ownerLookup.ValueMember = "UserID";
            // 
            // userBindingSource
            // 
            this.userBindingSource.DataMember = "User";
            this.userBindingSource.DataSource = new EnterpriseDT.Net.FtpServer.Config.ConfigDataSet();
            this.userBindingSource.Sort = "UserName";
            // 
            // nodeBindingSource
            // 
            this.nodeBindingSource.DataMember = "Node";
            this.nodeBindingSource.DataSource = new EnterpriseDT.Net.FtpServer.Config.ConfigDataSet();
            this.nodeBindingSource.Filter = "NOT System";
            this.nodeBindingSource.Sort = "Name";
            // 
            // nodeTree
            // 
            this.nodeTree.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.colName,
            this.colOwner,
            this.colNodeTypeID,
            this.colConfiguration,
            this.colCreatedTime,
            this.colModifiedTime});
            this.nodeTree.DataSource = this.nodeBindingSource;
            this.nodeTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.nodeTree.KeyFieldName = "NodeID";
            this.nodeTree.Location = new System.Drawing.Point(0, 0);
            this.nodeTree.Name = "homeDir";
            this.nodeTree.OptionsBehavior.Editable = false;
            this.nodeTree.ParentFieldName = "ParentNodeID";
            this.nodeTree.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.ownerEdit});
            this.nodeTree.Size = new System.Drawing.Size(373, 292);
            this.nodeTree.TabIndex = 1;
            // 
            // colName
            // 
            this.colName.Caption = "Name";
            this.colName.FieldName = "Name";
            this.colName.Name = "colName";
            this.colName.Visible = true;
            this.colName.VisibleIndex = 0;
            this.colName.Width = 261;
            // 
            // colOwner
            // 
            this.colOwner.Caption = "Owner";
            this.colOwner.ColumnEdit = this.ownerEdit;
            this.colOwner.FieldName = "OwnerID";
            this.colOwner.Name = "colOwner";
            this.colOwner.OptionsColumn.ReadOnly = true;
            this.colOwner.Width = 91;
            // 
            // ownerEdit
            // 
            this.ownerEdit.AutoHeight = false;
            this.ownerEdit.Name = "ownerEdit";
            this.ownerEdit.CustomDisplayText += new DevExpress.XtraEditors.Controls.CustomDisplayTextEventHandler(this.ownerEdit_CustomDisplayText);
            // 
            // colNodeTypeID
            // 
            this.colNodeTypeID.Caption = "NodeTypeID";
            this.colNodeTypeID.FieldName = "NodeTypeID";
            this.colNodeTypeID.Name = "colNodeTypeID";
            this.colNodeTypeID.Width = 38;
            // 
            // colConfiguration
            // 
            this.colConfiguration.Caption = "Configuration";
            this.colConfiguration.FieldName = "Configuration";
            this.colConfiguration.Name = "colConfiguration";
            this.colConfiguration.Width = 38;
            // 
            // colCreatedTime
            // 
            this.colCreatedTime.Caption = "CreatedTime";
            this.colCreatedTime.FieldName = "CreatedTime";
            this.colCreatedTime.Format.FormatString = "d";
            this.colCreatedTime.Format.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.colCreatedTime.Name = "colCreatedTime";
            this.colCreatedTime.Width = 38;
            // 
            // colModifiedTime
            // 
            this.colModifiedTime.Caption = "ModifiedTime";
            this.colModifiedTime.FieldName = "ModifiedTime";
            this.colModifiedTime.Format.FormatString = "d";
            this.colModifiedTime.Format.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.colModifiedTime.Name = "colModifiedTime";
            this.colModifiedTime.Width = 38;
            // 
            // NodeTree
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.nodeTree);
            this.Name = "NodeTree";
            this.Size = new System.Drawing.Size(373, 292);
            this.Load += new System.EventHandler(this.NodeTree_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ownerLookup)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.userBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nodeBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nodeTree)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ownerEdit)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion
    }
}
