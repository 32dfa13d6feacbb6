namespace EnterpriseDT.Net.FtpServer.Manager.View.Configuration
{
	partial class FileSysManView
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private global::System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new global::System.ComponentModel.Container();
            global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(FileSysManView));
            this.fileTree = new DevExpress.XtraTreeList.TreeList();
            this.colName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.nameEdit = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.colNodeTypeID = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.typeLookUpEdit = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
            this.nodeTypeBindingSource = new global::System.Windows.Forms.BindingSource(this.components);
            this.colHidden = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colReadOnly = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colCreatedTime = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colModifiedTime = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.colPath = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.treeConfigEditor = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.NodeRowBindingSource = new global::System.Windows.Forms.BindingSource(this.components);
            this.contextMenu = new global::System.Windows.Forms.ContextMenuStrip(this.components);
            this.newToolStripMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
            this.deleteToolStripMenuItem = new global::System.Windows.Forms.ToolStripMenuItem();
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            this.verticalSplit = new global::System.Windows.Forms.SplitContainer();
            this.topSplit = new global::System.Windows.Forms.SplitContainer();
            this.debug = new global::System.Windows.Forms.LinkLabel();
            this.deleteFolder = new global::System.Windows.Forms.LinkLabel();
            this.newSubfolder = new global::System.Windows.Forms.LinkLabel();
            this.newRootFolder = new global::System.Windows.Forms.LinkLabel();
            this.leftSplit = new global::System.Windows.Forms.SplitContainer();
            this.folderProperties = new DevExpress.XtraVerticalGrid.VGridControl();
            this.typeLookup = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
            this.gridConfigEditor = new DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit();
            this.ownerEditor = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
            this.userUserBindingSource = new global::System.Windows.Forms.BindingSource(this.components);
            this.groupEditor = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
            this.groupGroupBindingSource = new global::System.Windows.Forms.BindingSource(this.components);
            this.permStdEditor = new DevExpress.XtraEditors.Repository.RepositoryItemRadioGroup();
            this.permProEditor = new DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit();
            this.permProPopUp = new DevExpress.XtraEditors.PopupContainerControl();
            this.tabControl1 = new global::System.Windows.Forms.TabControl();
            this.permTabOwner = new global::System.Windows.Forms.TabPage();
            this.label5 = new global::System.Windows.Forms.Label();
            this.permListOwner = new global::System.Windows.Forms.CheckedListBox();
            this.permTabGroup = new global::System.Windows.Forms.TabPage();
            this.permListGroup = new global::System.Windows.Forms.CheckedListBox();
            this.label6 = new global::System.Windows.Forms.Label();
            this.permTabAll = new global::System.Windows.Forms.TabPage();
            this.permListWorld = new global::System.Windows.Forms.CheckedListBox();
            this.label7 = new global::System.Windows.Forms.Label();
            this.winPermsEditor = new DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit();
            this.winPermPopup = new DevExpress.XtraEditors.PopupContainerControl();
            this.winPermPermList = new global::System.Windows.Forms.ListView();
            this.winPermPermCol = new global::System.Windows.Forms.ColumnHeader();
            this.winPermAllowCol = new global::System.Windows.Forms.ColumnHeader();
            this.winPermDenyCol = new global::System.Windows.Forms.ColumnHeader();
            this.winPermLabel2 = new global::System.Windows.Forms.Label();
            this.winPermUserList = new global::System.Windows.Forms.ListBox();
            this.winPermLabel1 = new global::System.Windows.Forms.Label();
            this.rowName = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowNodeTypeID = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowConfiguration = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.catAccessNonWin = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowOwner = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowGroup = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowPermStd = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowPermPro = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.catAccessWin = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowWinPerms = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowCreatedTime = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowModifiedTime = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.label4 = new global::System.Windows.Forms.Label();
            this.helpBrowser1 = new EnterpriseDT.Net.FtpServer.Manager.View.Help.HelpBrowser();
            this.bottomSplit = new global::System.Windows.Forms.SplitContainer();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.gridControl1 = new DevExpress.XtraGrid.GridControl();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colGroupID = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemLookUpEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
            this.colNodeID = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCanRead = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCanWrite = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCanDelete = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCanAppend = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCanRename = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCreatedTime1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colModifiedTime1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.gridControl2 = new DevExpress.XtraGrid.GridControl();
            this.gridView2 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemLookUpEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
            this.gridColumn2 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn3 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn4 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn5 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn6 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn7 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn8 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn9 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.nodeImageList = new System.Windows.Forms.ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.fileTree)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nameEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.typeLookUpEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nodeTypeBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.treeConfigEditor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.NodeRowBindingSource)).BeginInit();
            this.contextMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            ((System.Windows.Forms.Control)(this.panelControl1)).SuspendLayout();
            this.verticalSplit.Panel1.SuspendLayout();
            this.verticalSplit.Panel2.SuspendLayout();
            this.verticalSplit.SuspendLayout();
            this.topSplit.Panel1.SuspendLayout();
            this.topSplit.Panel2.SuspendLayout();
            this.topSplit.SuspendLayout();
            this.leftSplit.Panel1.SuspendLayout();
            this.leftSplit.Panel2.SuspendLayout();
            this.leftSplit.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.folderProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.typeLookup)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridConfigEditor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ownerEditor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.groupEditor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.permStdEditor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.permProEditor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.permProPopUp)).BeginInit();
            ((System.Windows.Forms.Control)(this.permProPopUp)).SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.permTabOwner.SuspendLayout();
            this.permTabGroup.SuspendLayout();
            this.permTabAll.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.winPermsEditor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.winPermPopup)).BeginInit();
            ((System.Windows.Forms.Control)(this.winPermPopup)).SuspendLayout();
            this.bottomSplit.Panel1.SuspendLayout();
            this.bottomSplit.Panel2.SuspendLayout();
            this.bottomSplit.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemLookUpEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemLookUpEdit2)).BeginInit();
            this.SuspendLayout();
            // 
            // fileTree
            // 
            this.fileTree.Anchor = ((global::System.Windows.Forms.AnchorStyles)((((global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Bottom) 
            | global::System.Windows.Forms.AnchorStyles.Left) 
            | global::System.Windows.Forms.AnchorStyles.Right)));
            this.fileTree.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.colName,
            this.colNodeTypeID,
            this.colHidden,
            this.colReadOnly,
            this.colCreatedTime,
            this.colModifiedTime,
            this.colPath});
            this.fileTree.DataSource = this.NodeRowBindingSource;
            this.fileTree.KeyFieldName = "NodeID";
            this.fileTree.Location = new global::System.Drawing.Point(0, 36);
            this.fileTree.Name = "fileTree";
            this.fileTree.OptionsBehavior.AutoFocusNewNode = true;
            this.fileTree.OptionsBehavior.DragNodes = true;
            this.fileTree.OptionsBehavior.ImmediateEditor = false;
            this.fileTree.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.fileTree.ParentFieldName = "ParentNodeID";
            this.fileTree.PreviewFieldName = "Name";
            this.fileTree.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.typeLookUpEdit,
            this.treeConfigEditor,
            this.nameEdit});
            this.fileTree.RootValue = null;
            this.fileTree.Size = new global::System.Drawing.Size(280, 517);
            this.fileTree.TabIndex = 0;
            this.fileTree.MouseUp += new global::System.Windows.Forms.MouseEventHandler(this.OnTreeMouseUp);
            this.fileTree.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(this.treeFocusChanged);
            this.fileTree.Enter += new global::System.EventHandler(this.OnControlEnter);
            this.fileTree.Leave += new global::System.EventHandler(this.OnControlLeave);
            this.fileTree.GetNodeDisplayValue += new DevExpress.XtraTreeList.GetNodeDisplayValueEventHandler(this.fileTree_GetNodeDisplayValue);
            // 
            // colName
            // 
            this.colName.Caption = "Name";
            this.colName.ColumnEdit = this.nameEdit;
            this.colName.FieldName = "Name";
            this.colName.MinWidth = 64;
            this.colName.Name = "colName";
            this.colName.Visible = true;
            this.colName.VisibleIndex = 0;
            this.colName.Width = 193;
            // 
            // nameEdit
            // 
            this.nameEdit.AutoHeight = false;
            this.nameEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(global::DevExpress.XtraEditors.Controls.ButtonPredefines.Close)});
            this.nameEdit.Name = "nameEdit";
            this.nameEdit.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.deleteClicked);
            // 
            // colNodeTypeID
            // 
            this.colNodeTypeID.Caption = "Type";
            this.colNodeTypeID.ColumnEdit = this.typeLookUpEdit;
            this.colNodeTypeID.FieldName = "NodeTypeID";
            this.colNodeTypeID.MinWidth = 28;
            this.colNodeTypeID.Name = "colNodeTypeID";
            this.colNodeTypeID.Visible = true;
            this.colNodeTypeID.VisibleIndex = 1;
            this.colNodeTypeID.Width = 119;
            // 
            // typeLookUpEdit
            // 
            this.typeLookUpEdit.AutoHeight = false;
            this.typeLookUpEdit.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name", "Name", 33, global::DevExpress.Utils.FormatType.None, "", true, global::DevExpress.Utils.HorzAlignment.Near)});
            this.typeLookUpEdit.DataSource = this.nodeTypeBindingSource;
            this.typeLookUpEdit.DisplayMember = "Name";
            this.typeLookUpEdit.Name = "typeLookUpEdit";
            this.typeLookUpEdit.ShowDropDown = global::DevExpress.XtraEditors.Controls.ShowDropDown.Never;
            this.typeLookUpEdit.ValueMember = "NodeTypeID";
            // 
            // nodeTypeBindingSource
            // 
            this.nodeTypeBindingSource.DataMember = "NodeType";
            this.nodeTypeBindingSource.DataSource = new EnterpriseDT.Net.FtpServer.Config.ConfigDataSet();
            this.nodeTypeBindingSource.Filter = "Visible";
            // 
            // colHidden
            // 
            this.colHidden.Caption = "Hidden";
            this.colHidden.FieldName = "Hidden";
            this.colHidden.Name = "colHidden";
            this.colHidden.Width = 77;
            // 
            // colReadOnly
            // 
            this.colReadOnly.Caption = "Read-Only";
            this.colReadOnly.FieldName = "ReadOnly";
            this.colReadOnly.Name = "colReadOnly";
            this.colReadOnly.Width = 90;
            // 
            // colCreatedTime
            // 
            this.colCreatedTime.Caption = "Created";
            this.colCreatedTime.FieldName = "CreatedTime";
            this.colCreatedTime.Format.FormatString = "d";
            this.colCreatedTime.Format.FormatType = global::DevExpress.Utils.FormatType.DateTime;
            this.colCreatedTime.Name = "colCreatedTime";
            this.colCreatedTime.Width = 89;
            // 
            // colModifiedTime
            // 
            this.colModifiedTime.Caption = "Modified";
            this.colModifiedTime.FieldName = "ModifiedTime";
            this.colModifiedTime.Format.FormatString = "g";
            this.colModifiedTime.Format.FormatType = global::DevExpress.Utils.FormatType.DateTime;
            this.colModifiedTime.Name = "colModifiedTime";
            this.colModifiedTime.Width = 116;
            // 
            // colPath
            // 
            this.colPath.Caption = "Path";
            this.colPath.ColumnEdit = this.treeConfigEditor;
            this.colPath.Name = "colPath";
            this.colPath.Width = 154;
            // 
            // treeConfigEditor
            // 
            this.treeConfigEditor.AutoHeight = false;
            this.treeConfigEditor.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.treeConfigEditor.Name = "treeConfigEditor";
            this.treeConfigEditor.ReadOnly = true;
            this.treeConfigEditor.TextEditStyle = global::DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.treeConfigEditor.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.btnConfigClicked);
            // 
            // NodeRowBindingSource
            // 
            this.NodeRowBindingSource.DataMember = "Node";
            this.NodeRowBindingSource.DataSource = new EnterpriseDT.Net.FtpServer.Config.ConfigDataSet();
            this.NodeRowBindingSource.Filter = "NOT System";
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new global::System.Windows.Forms.ToolStripItem[] {
            this.newToolStripMenuItem,
            this.deleteToolStripMenuItem});
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.Size = new global::System.Drawing.Size(117, 48);
            // 
            // newToolStripMenuItem
            // 
            this.newToolStripMenuItem.Image = (global::System.Drawing.Image)(resources.GetObject("newToolStripMenuItem.Image"));
            this.newToolStripMenuItem.Name = "newToolStripMenuItem";
            this.newToolStripMenuItem.Size = new global::System.Drawing.Size(116, 22);
            this.newToolStripMenuItem.Text = "Add";
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Image = (global::System.Drawing.Image)(resources.GetObject("deleteToolStripMenuItem.Image"));
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            this.deleteToolStripMenuItem.Size = new global::System.Drawing.Size(116, 22);
            this.deleteToolStripMenuItem.Text = "Delete...";
            this.deleteToolStripMenuItem.Click += new global::System.EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // panelControl1
            // 
            ((global::System.Windows.Forms.Control)(this.panelControl1)).Controls.Add(this.verticalSplit);
            ((global::System.Windows.Forms.Control)(this.panelControl1)).Location = new global::System.Drawing.Point(0, 0);
            ((global::System.Windows.Forms.Control)(this.panelControl1)).Name = "panelControl1";
            ((global::System.Windows.Forms.Control)(this.panelControl1)).Size = new global::System.Drawing.Size(480, 559);
            ((global::System.Windows.Forms.Control)(this.panelControl1)).TabIndex = 1;
            // 
            // verticalSplit
            // 
            this.verticalSplit.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.verticalSplit.Location = new global::System.Drawing.Point(3, 3);
            this.verticalSplit.Name = "verticalSplit";
            this.verticalSplit.Orientation = global::System.Windows.Forms.Orientation.Horizontal;
            // 
            // verticalSplit.Panel1
            // 
            this.verticalSplit.Panel1.Controls.Add(this.topSplit);
            // 
            // verticalSplit.Panel2
            // 
            this.verticalSplit.Panel2.Controls.Add(this.bottomSplit);
            this.verticalSplit.Panel2Collapsed = true;
            this.verticalSplit.Size = new global::System.Drawing.Size(474, 553);
            this.verticalSplit.SplitterDistance = 326;
            this.verticalSplit.TabIndex = 4;
            // 
            // topSplit
            // 
            this.topSplit.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.topSplit.Location = new global::System.Drawing.Point(0, 0);
            this.topSplit.Name = "topSplit";
            // 
            // topSplit.Panel1
            // 
            this.topSplit.Panel1.Controls.Add(this.debug);
            this.topSplit.Panel1.Controls.Add(this.deleteFolder);
            this.topSplit.Panel1.Controls.Add(this.newSubfolder);
            this.topSplit.Panel1.Controls.Add(this.newRootFolder);
            this.topSplit.Panel1.Controls.Add(this.fileTree);
            this.topSplit.Panel1MinSize = 281;
            // 
            // topSplit.Panel2
            // 
            this.topSplit.Panel2.Controls.Add(this.leftSplit);
            this.topSplit.Size = new global::System.Drawing.Size(474, 553);
            this.topSplit.SplitterDistance = 281;
            this.topSplit.TabIndex = 0;
            // 
            // debug
            // 
            this.debug.Anchor = ((global::System.Windows.Forms.AnchorStyles)((global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Right)));
            this.debug.AutoSize = true;
            this.debug.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 6F, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.debug.Location = new global::System.Drawing.Point(253, 1);
            this.debug.Name = "debug";
            this.debug.Size = new global::System.Drawing.Size(27, 9);
            this.debug.TabIndex = 4;
            this.debug.TabStop = true;
            this.debug.Text = "Debug";
            this.debug.Visible = false;
            this.debug.LinkClicked += new global::System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.onDebugClick);
            // 
            // deleteFolder
            // 
            this.deleteFolder.AutoSize = true;
            this.deleteFolder.Enabled = false;
            this.deleteFolder.Location = new global::System.Drawing.Point(201, 10);
            this.deleteFolder.Name = "deleteFolder";
            this.deleteFolder.Size = new global::System.Drawing.Size(67, 13);
            this.deleteFolder.TabIndex = 3;
            this.deleteFolder.TabStop = true;
            this.deleteFolder.Text = "Delete folder";
            this.deleteFolder.MouseLeave += new global::System.EventHandler(this.OnControlLeave);
            this.deleteFolder.LinkClicked += new global::System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.deleteFolder_LinkClicked);
            this.deleteFolder.MouseEnter += new global::System.EventHandler(this.OnControlEnter);
            // 
            // newSubfolder
            // 
            this.newSubfolder.AutoSize = true;
            this.newSubfolder.Enabled = false;
            this.newSubfolder.Location = new global::System.Drawing.Point(106, 10);
            this.newSubfolder.Name = "newSubfolder";
            this.newSubfolder.Size = new global::System.Drawing.Size(75, 13);
            this.newSubfolder.TabIndex = 2;
            this.newSubfolder.TabStop = true;
            this.newSubfolder.Text = "Add sub-folder";
            this.newSubfolder.MouseLeave += new global::System.EventHandler(this.OnControlLeave);
            this.newSubfolder.LinkClicked += new global::System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.addSubfolder_LinkClicked);
            this.newSubfolder.MouseEnter += new global::System.EventHandler(this.OnControlEnter);
            // 
            // newRootFolder
            // 
            this.newRootFolder.AutoSize = true;
            this.newRootFolder.Location = new global::System.Drawing.Point(10, 10);
            this.newRootFolder.Name = "newRootFolder";
            this.newRootFolder.Size = new global::System.Drawing.Size(76, 13);
            this.newRootFolder.TabIndex = 1;
            this.newRootFolder.TabStop = true;
            this.newRootFolder.Text = "Add root folder";
            this.newRootFolder.MouseLeave += new global::System.EventHandler(this.OnControlLeave);
            this.newRootFolder.LinkClicked += new global::System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.addRootFolder_LinkClicked);
            this.newRootFolder.MouseEnter += new global::System.EventHandler(this.OnControlEnter);
            // 
            // leftSplit
            // 
            this.leftSplit.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.leftSplit.Location = new global::System.Drawing.Point(0, 0);
            this.leftSplit.Name = "leftSplit";
            this.leftSplit.Orientation = global::System.Windows.Forms.Orientation.Horizontal;
            // 
            // leftSplit.Panel1
            // 
            this.leftSplit.Panel1.Controls.Add(this.folderProperties);
            this.leftSplit.Panel1.Controls.Add(this.label4);
            // 
            // leftSplit.Panel2
            // 
            this.leftSplit.Panel2.Controls.Add(this.helpBrowser1);
            this.leftSplit.Size = new global::System.Drawing.Size(189, 553);
            this.leftSplit.SplitterDistance = 353;
            this.leftSplit.TabIndex = 1;
            // 
            // folderProperties
            // 
            this.folderProperties.Anchor = ((global::System.Windows.Forms.AnchorStyles)((((global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Bottom) 
            | global::System.Windows.Forms.AnchorStyles.Left) 
            | global::System.Windows.Forms.AnchorStyles.Right)));
            this.folderProperties.DataSource = this.NodeRowBindingSource;
            this.folderProperties.LayoutStyle = DevExpress.XtraVerticalGrid.LayoutViewStyle.SingleRecordView;
            this.folderProperties.Location = new global::System.Drawing.Point(0, 56);
            this.folderProperties.Name = "folderProperties";
            this.folderProperties.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.typeLookup,
            this.gridConfigEditor,
            this.ownerEditor,
            this.groupEditor,
            this.permStdEditor,
            this.permProEditor,
            this.winPermsEditor});
            this.folderProperties.Rows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowName,
            this.rowNodeTypeID,
            this.rowConfiguration,
            this.catAccessNonWin,
            this.catAccessWin,
            this.rowCreatedTime,
            this.rowModifiedTime});
            this.folderProperties.ScrollVisibility = DevExpress.XtraVerticalGrid.ScrollVisibility.Never;
            this.folderProperties.Size = new global::System.Drawing.Size(189, 295);
            this.folderProperties.TabIndex = 0;
            this.folderProperties.FocusedRowChanged += new DevExpress.XtraVerticalGrid.Events.FocusedRowChangedEventHandler(this.folderProperties_FocusedRowChanged);
            // 
            // typeLookup
            // 
            this.typeLookup.AutoHeight = false;
            this.typeLookup.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(global::DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.typeLookup.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name", "Name", 33, global::DevExpress.Utils.FormatType.None, "", true, global::DevExpress.Utils.HorzAlignment.Near)});
            this.typeLookup.DataSource = this.nodeTypeBindingSource;
            this.typeLookup.DisplayMember = "Name";
            this.typeLookup.Name = "typeLookup";
            this.typeLookup.NullText = "[Not set]";
            this.typeLookup.ReadOnly = true;
            this.typeLookup.ValueMember = "NodeTypeID";
            // 
            // gridConfigEditor
            // 
            this.gridConfigEditor.AutoHeight = false;
            this.gridConfigEditor.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.gridConfigEditor.Name = "gridConfigEditor";
            this.gridConfigEditor.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.btnConfigClicked);
            // 
            // ownerEditor
            // 
            this.ownerEditor.AutoHeight = false;
            this.ownerEditor.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(global::DevExpress.XtraEditors.Controls.ButtonPredefines.Combo),
            new DevExpress.XtraEditors.Controls.EditorButton(global::DevExpress.XtraEditors.Controls.ButtonPredefines.Close)});
            this.ownerEditor.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("UserName", "Username", 30, global::DevExpress.Utils.FormatType.None, "", true, global::DevExpress.Utils.HorzAlignment.Near),
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("FullName", "Full Name", 49, global::DevExpress.Utils.FormatType.None, "", true, global::DevExpress.Utils.HorzAlignment.Near),
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Description", "Description", 59, global::DevExpress.Utils.FormatType.None, "", false, global::DevExpress.Utils.HorzAlignment.Near, global::DevExpress.Data.ColumnSortOrder.None),
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Enabled", "Enabled", 44, global::DevExpress.Utils.FormatType.None, "", false, global::DevExpress.Utils.HorzAlignment.Near, global::DevExpress.Data.ColumnSortOrder.None),
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("System", "System", 41, global::DevExpress.Utils.FormatType.None, "", false, global::DevExpress.Utils.HorzAlignment.Near, global::DevExpress.Data.ColumnSortOrder.None)});
            this.ownerEditor.DataSource = this.userUserBindingSource;
            this.ownerEditor.DisplayMember = "UserName";
            this.ownerEditor.Name = "ownerEditor";
            this.ownerEditor.NullText = "";
            this.ownerEditor.ValueMember = "UserID";
            this.ownerEditor.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.ownerClicked);
            this.ownerEditor.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.ownerEditor_EditValueChanging);
            this.ownerEditor.CustomDisplayText += new DevExpress.XtraEditors.Controls.CustomDisplayTextEventHandler(this.ownerEditor_CustomDisplayText);
            // 
            // userUserBindingSource
            // 
            this.userUserBindingSource.DataMember = "User";
            this.userUserBindingSource.DataSource = new EnterpriseDT.Net.FtpServer.Config.ConfigDataSet();
            this.userUserBindingSource.Sort = "UserName";
            // 
            // groupEditor
            // 
            this.groupEditor.AutoHeight = false;
            this.groupEditor.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(global::DevExpress.XtraEditors.Controls.ButtonPredefines.Combo),
            new DevExpress.XtraEditors.Controls.EditorButton(global::DevExpress.XtraEditors.Controls.ButtonPredefines.Close)});
            this.groupEditor.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name", "Name", 33, global::DevExpress.Utils.FormatType.None, "", true, global::DevExpress.Utils.HorzAlignment.Near)});
            this.groupEditor.DataSource = this.groupGroupBindingSource;
            this.groupEditor.DisplayMember = "Name";
            this.groupEditor.Name = "groupEditor";
            this.groupEditor.NullText = "";
            this.groupEditor.ValueMember = "GroupID";
            this.groupEditor.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.groupClicked);
            this.groupEditor.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.groupPermEditor_EditValueChanging);
            this.groupEditor.CustomDisplayText += new DevExpress.XtraEditors.Controls.CustomDisplayTextEventHandler(this.groupEditor_CustomDisplayText);
            // 
            // groupGroupBindingSource
            // 
            this.groupGroupBindingSource.DataMember = "Group";
            this.groupGroupBindingSource.DataSource = new EnterpriseDT.Net.FtpServer.Config.ConfigDataSet();
            this.groupGroupBindingSource.Sort = "Name";
            // 
            // permStdEditor
            // 
            this.permStdEditor.Columns = 1;
            this.permStdEditor.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem("700", "Owner (full)"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem("750", "All users (read)"),
            new DevExpress.XtraEditors.Controls.RadioGroupItem("770", "All users (full)")});
            this.permStdEditor.Name = "permStdEditor";
            // 
            // permProEditor
            // 
            this.permProEditor.AutoHeight = false;
            this.permProEditor.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(global::DevExpress.XtraEditors.Controls.ButtonPredefines.Combo),
            new DevExpress.XtraEditors.Controls.EditorButton(global::DevExpress.XtraEditors.Controls.ButtonPredefines.Close)});
            this.permProEditor.Name = "permProEditor";
            this.permProEditor.NullText = "(inherited)";
            this.permProEditor.PopupControl = this.permProPopUp;
            this.permProEditor.PopupSizeable = false;
            this.permProEditor.ShowPopupCloseButton = false;
            this.permProEditor.Popup += new global::System.EventHandler(this.permProPopup_Popup);
            this.permProEditor.QueryResultValue += new DevExpress.XtraEditors.Controls.QueryResultValueEventHandler(this.permProPopup_QueryResultValue);
            this.permProEditor.CustomDisplayText += new DevExpress.XtraEditors.Controls.CustomDisplayTextEventHandler(this.permProEditor_CustomDisplayText);
            this.permProEditor.CloseUp += new DevExpress.XtraEditors.Controls.CloseUpEventHandler(this.permProEditor_CloseUp);
            this.permProEditor.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.permProEditor_ButtonClick);
            // 
            // permProPopUp
            // 
            ((global::System.Windows.Forms.Control)(this.permProPopUp)).Controls.Add(this.tabControl1);
            ((global::System.Windows.Forms.Control)(this.permProPopUp)).Location = new global::System.Drawing.Point(486, 13);
            ((global::System.Windows.Forms.Control)(this.permProPopUp)).Name = "permProPopUp";
            ((global::System.Windows.Forms.Control)(this.permProPopUp)).Size = new global::System.Drawing.Size(173, 206);
            ((global::System.Windows.Forms.Control)(this.permProPopUp)).TabIndex = 3;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.permTabOwner);
            this.tabControl1.Controls.Add(this.permTabGroup);
            this.tabControl1.Controls.Add(this.permTabAll);
            this.tabControl1.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new global::System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new global::System.Drawing.Size(173, 206);
            this.tabControl1.TabIndex = 0;
            // 
            // permTabOwner
            // 
            this.permTabOwner.Controls.Add(this.label5);
            this.permTabOwner.Controls.Add(this.permListOwner);
            this.permTabOwner.Location = new global::System.Drawing.Point(4, 22);
            this.permTabOwner.Name = "permTabOwner";
            this.permTabOwner.Padding = new global::System.Windows.Forms.Padding(3);
            this.permTabOwner.Size = new global::System.Drawing.Size(165, 180);
            this.permTabOwner.TabIndex = 0;
            this.permTabOwner.Text = "Owner";
            this.permTabOwner.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new global::System.Drawing.Point(3, 3);
            this.label5.Name = "label5";
            this.label5.Size = new global::System.Drawing.Size(68, 13);
            this.label5.TabIndex = 2;
            this.label5.Text = "Owner can...";
            // 
            // permListOwner
            // 
            this.permListOwner.Anchor = ((global::System.Windows.Forms.AnchorStyles)((((global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Bottom) 
            | global::System.Windows.Forms.AnchorStyles.Left) 
            | global::System.Windows.Forms.AnchorStyles.Right)));
            this.permListOwner.CheckOnClick = true;
            this.permListOwner.FormattingEnabled = true;
            this.permListOwner.IntegralHeight = false;
            this.permListOwner.Location = new global::System.Drawing.Point(6, 17);
            this.permListOwner.Name = "permListOwner";
            this.permListOwner.Size = new global::System.Drawing.Size(153, 157);
            this.permListOwner.TabIndex = 0;
            // 
            // permTabGroup
            // 
            this.permTabGroup.Controls.Add(this.permListGroup);
            this.permTabGroup.Controls.Add(this.label6);
            this.permTabGroup.Location = new global::System.Drawing.Point(4, 22);
            this.permTabGroup.Name = "permTabGroup";
            this.permTabGroup.Padding = new global::System.Windows.Forms.Padding(3);
            this.permTabGroup.Size = new global::System.Drawing.Size(165, 180);
            this.permTabGroup.TabIndex = 1;
            this.permTabGroup.Text = "Group";
            this.permTabGroup.UseVisualStyleBackColor = true;
            // 
            // permListGroup
            // 
            this.permListGroup.Anchor = ((global::System.Windows.Forms.AnchorStyles)((((global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Bottom) 
            | global::System.Windows.Forms.AnchorStyles.Left) 
            | global::System.Windows.Forms.AnchorStyles.Right)));
            this.permListGroup.CheckOnClick = true;
            this.permListGroup.FormattingEnabled = true;
            this.permListGroup.IntegralHeight = false;
            this.permListGroup.Location = new global::System.Drawing.Point(6, 17);
            this.permListGroup.Name = "permListGroup";
            this.permListGroup.Size = new global::System.Drawing.Size(153, 157);
            this.permListGroup.TabIndex = 5;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new global::System.Drawing.Point(3, 3);
            this.label6.Name = "label6";
            this.label6.Size = new global::System.Drawing.Size(122, 13);
            this.label6.TabIndex = 4;
            this.label6.Text = "Members of group can...";
            // 
            // permTabAll
            // 
            this.permTabAll.Controls.Add(this.permListWorld);
            this.permTabAll.Controls.Add(this.label7);
            this.permTabAll.Location = new global::System.Drawing.Point(4, 22);
            this.permTabAll.Name = "permTabAll";
            this.permTabAll.Padding = new global::System.Windows.Forms.Padding(3);
            this.permTabAll.Size = new global::System.Drawing.Size(165, 180);
            this.permTabAll.TabIndex = 2;
            this.permTabAll.Text = "All users";
            this.permTabAll.UseVisualStyleBackColor = true;
            // 
            // permListWorld
            // 
            this.permListWorld.Anchor = ((global::System.Windows.Forms.AnchorStyles)((((global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Bottom) 
            | global::System.Windows.Forms.AnchorStyles.Left) 
            | global::System.Windows.Forms.AnchorStyles.Right)));
            this.permListWorld.CheckOnClick = true;
            this.permListWorld.FormattingEnabled = true;
            this.permListWorld.IntegralHeight = false;
            this.permListWorld.Location = new global::System.Drawing.Point(6, 17);
            this.permListWorld.Name = "permListWorld";
            this.permListWorld.Size = new global::System.Drawing.Size(153, 157);
            this.permListWorld.TabIndex = 7;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new global::System.Drawing.Point(3, 3);
            this.label7.Name = "label7";
            this.label7.Size = new global::System.Drawing.Size(76, 13);
            this.label7.TabIndex = 6;
            this.label7.Text = "All users can...";
            // 
            // winPermsEditor
            // 
            this.winPermsEditor.AutoHeight = false;
            this.winPermsEditor.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(global::DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.winPermsEditor.Name = "winPermsEditor";
            this.winPermsEditor.PopupControl = this.winPermPopup;
            this.winPermsEditor.Popup += new global::System.EventHandler(this.winPermsEditor_Popup);
            this.winPermsEditor.CustomDisplayText += new DevExpress.XtraEditors.Controls.CustomDisplayTextEventHandler(this.winPermEditor_CustomDisplayText);
            this.winPermsEditor.QueryPopUp += new global::System.ComponentModel.CancelEventHandler(this.winPermsEditor_QueryPopUp);
            // 
            // winPermPopup
            // 
            ((global::System.Windows.Forms.Control)(this.winPermPopup)).Controls.Add(this.winPermPermList);
            ((global::System.Windows.Forms.Control)(this.winPermPopup)).Controls.Add(this.winPermLabel2);
            ((global::System.Windows.Forms.Control)(this.winPermPopup)).Controls.Add(this.winPermUserList);
            ((global::System.Windows.Forms.Control)(this.winPermPopup)).Controls.Add(this.winPermLabel1);
            ((global::System.Windows.Forms.Control)(this.winPermPopup)).Location = new global::System.Drawing.Point(518, 240);
            ((global::System.Windows.Forms.Control)(this.winPermPopup)).Name = "winPermPopup";
            ((global::System.Windows.Forms.Control)(this.winPermPopup)).Size = new global::System.Drawing.Size(228, 252);
            ((global::System.Windows.Forms.Control)(this.winPermPopup)).TabIndex = 4;
            // 
            // winPermPermList
            // 
            this.winPermPermList.Anchor = ((global::System.Windows.Forms.AnchorStyles)(((global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Left) 
            | global::System.Windows.Forms.AnchorStyles.Right)));
            this.winPermPermList.Columns.AddRange(new global::System.Windows.Forms.ColumnHeader[] {
            this.winPermPermCol,
            this.winPermAllowCol,
            this.winPermDenyCol});
            this.winPermPermList.FullRowSelect = true;
            this.winPermPermList.Location = new global::System.Drawing.Point(7, 110);
            this.winPermPermList.MultiSelect = false;
            this.winPermPermList.Name = "winPermPermList";
            this.winPermPermList.Size = new global::System.Drawing.Size(214, 134);
            this.winPermPermList.TabIndex = 3;
            this.winPermPermList.UseCompatibleStateImageBehavior = false;
            this.winPermPermList.View = global::System.Windows.Forms.View.Details;
            this.winPermPermList.Click += new global::System.EventHandler(this.winPermPermList_Click);
            // 
            // winPermPermCol
            // 
            this.winPermPermCol.Text = "Permission";
            this.winPermPermCol.Width = 113;
            // 
            // winPermAllowCol
            // 
            this.winPermAllowCol.Text = "Allow";
            this.winPermAllowCol.TextAlign = global::System.Windows.Forms.HorizontalAlignment.Center;
            this.winPermAllowCol.Width = 48;
            // 
            // winPermDenyCol
            // 
            this.winPermDenyCol.Text = "Deny";
            this.winPermDenyCol.TextAlign = global::System.Windows.Forms.HorizontalAlignment.Center;
            this.winPermDenyCol.Width = 47;
            // 
            // winPermLabel2
            // 
            this.winPermLabel2.Anchor = ((global::System.Windows.Forms.AnchorStyles)((global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Left)));
            this.winPermLabel2.AutoSize = true;
            this.winPermLabel2.Location = new global::System.Drawing.Point(4, 96);
            this.winPermLabel2.Name = "winPermLabel2";
            this.winPermLabel2.Size = new global::System.Drawing.Size(143, 13);
            this.winPermLabel2.TabIndex = 2;
            this.winPermLabel2.Text = "Permissions for Administrator:";
            // 
            // winPermUserList
            // 
            this.winPermUserList.Anchor = ((global::System.Windows.Forms.AnchorStyles)((((global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Bottom) 
            | global::System.Windows.Forms.AnchorStyles.Left) 
            | global::System.Windows.Forms.AnchorStyles.Right)));
            this.winPermUserList.FormattingEnabled = true;
            this.winPermUserList.IntegralHeight = false;
            this.winPermUserList.Location = new global::System.Drawing.Point(7, 18);
            this.winPermUserList.Name = "winPermUserList";
            this.winPermUserList.Size = new global::System.Drawing.Size(214, 75);
            this.winPermUserList.Sorted = true;
            this.winPermUserList.TabIndex = 1;
            this.winPermUserList.SelectedIndexChanged += new global::System.EventHandler(this.winPermChecked);
            // 
            // winPermLabel1
            // 
            this.winPermLabel1.AutoSize = true;
            this.winPermLabel1.Location = new global::System.Drawing.Point(4, 4);
            this.winPermLabel1.Name = "winPermLabel1";
            this.winPermLabel1.Size = new global::System.Drawing.Size(108, 13);
            this.winPermLabel1.TabIndex = 0;
            this.winPermLabel1.Text = "Group or user names:";
            // 
            // rowName
            // 
            this.rowName.Name = "rowName";
            this.rowName.Properties.Caption = "Name";
            this.rowName.Properties.FieldName = "Name";
            // 
            // rowNodeTypeID
            // 
            this.rowNodeTypeID.Name = "rowNodeTypeID";
            this.rowNodeTypeID.Properties.Caption = "Type";
            this.rowNodeTypeID.Properties.FieldName = "NodeTypeID";
            this.rowNodeTypeID.Properties.RowEdit = this.typeLookup;
            // 
            // rowConfiguration
            // 
            this.rowConfiguration.Height = 19;
            this.rowConfiguration.Name = "rowConfiguration";
            this.rowConfiguration.Properties.Caption = "Path";
            this.rowConfiguration.Properties.FieldName = "Configuration";
            this.rowConfiguration.Properties.RowEdit = this.gridConfigEditor;
            // 
            // catAccessNonWin
            // 
            this.catAccessNonWin.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowOwner,
            this.rowGroup,
            this.rowPermStd,
            this.rowPermPro});
            this.catAccessNonWin.Name = "catAccessNonWin";
            this.catAccessNonWin.Properties.Caption = "Access (non-Windows users)";
            // 
            // rowOwner
            // 
            this.rowOwner.Name = "rowOwner";
            this.rowOwner.Properties.Caption = "Owner";
            this.rowOwner.Properties.FieldName = "OwnerID";
            this.rowOwner.Properties.RowEdit = this.ownerEditor;
            // 
            // rowGroup
            // 
            this.rowGroup.Name = "rowGroup";
            this.rowGroup.Properties.Caption = "Group";
            this.rowGroup.Properties.FieldName = "GroupID";
            this.rowGroup.Properties.RowEdit = this.groupEditor;
            // 
            // rowPermStd
            // 
            this.rowPermStd.Height = 50;
            this.rowPermStd.Name = "rowPermStd";
            this.rowPermStd.Properties.Caption = "Permissions";
            this.rowPermStd.Properties.FieldName = "Permissions";
            this.rowPermStd.Properties.RowEdit = this.permStdEditor;
            // 
            // rowPermPro
            // 
            this.rowPermPro.Name = "rowPermPro";
            this.rowPermPro.Properties.Caption = "Permissions";
            this.rowPermPro.Properties.FieldName = "Permissions";
            this.rowPermPro.Properties.RowEdit = this.permProEditor;
            // 
            // catAccessWin
            // 
            this.catAccessWin.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowWinPerms});
            this.catAccessWin.Name = "catAccessWin";
            this.catAccessWin.Properties.Caption = "Access (Windows users)";
            // 
            // rowWinPerms
            // 
            this.rowWinPerms.Name = "rowWinPerms";
            this.rowWinPerms.Properties.Caption = "Permissions";
            this.rowWinPerms.Properties.FieldName = "Name";
            this.rowWinPerms.Properties.RowEdit = this.winPermsEditor;
            // 
            // rowCreatedTime
            // 
            this.rowCreatedTime.Name = "rowCreatedTime";
            this.rowCreatedTime.Properties.Caption = "Created";
            this.rowCreatedTime.Properties.FieldName = "CreatedTime";
            this.rowCreatedTime.Properties.Format.FormatString = "G";
            this.rowCreatedTime.Properties.Format.FormatType = global::DevExpress.Utils.FormatType.DateTime;
            this.rowCreatedTime.Properties.ReadOnly = true;
            // 
            // rowModifiedTime
            // 
            this.rowModifiedTime.Name = "rowModifiedTime";
            this.rowModifiedTime.Properties.Caption = "Last modified";
            this.rowModifiedTime.Properties.FieldName = "ModifiedTime";
            this.rowModifiedTime.Properties.Format.FormatString = "G";
            this.rowModifiedTime.Properties.Format.FormatType = global::DevExpress.Utils.FormatType.DateTime;
            this.rowModifiedTime.Properties.ReadOnly = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new global::System.Drawing.Font("Microsoft Sans Serif", 8.25F, global::System.Drawing.FontStyle.Bold, global::System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new global::System.Drawing.Point(-3, 40);
            this.label4.Name = "label4";
            this.label4.Size = new global::System.Drawing.Size(107, 13);
            this.label4.TabIndex = 1;
            this.label4.Text = "Folder Properties:";
            // 
            // helpBrowser1
            // 
            this.helpBrowser1.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.helpBrowser1.Location = new global::System.Drawing.Point(0, 0);
            this.helpBrowser1.Name = "helpBrowser1";
            this.helpBrowser1.Size = new global::System.Drawing.Size(189, 196);
            this.helpBrowser1.TabIndex = 0;
            this.helpBrowser1.Topic = null;
            this.helpBrowser1.View = this;
            // 
            // bottomSplit
            // 
            this.bottomSplit.Dock = global::System.Windows.Forms.DockStyle.Fill;
            this.bottomSplit.Location = new global::System.Drawing.Point(0, 0);
            this.bottomSplit.Name = "bottomSplit";
            // 
            // bottomSplit.Panel1
            // 
            this.bottomSplit.Panel1.Controls.Add(this.labelControl1);
            this.bottomSplit.Panel1.Controls.Add(this.gridControl1);
            // 
            // bottomSplit.Panel2
            // 
            this.bottomSplit.Panel2.Controls.Add(this.labelControl2);
            this.bottomSplit.Panel2.Controls.Add(this.gridControl2);
            this.bottomSplit.Size = new global::System.Drawing.Size(150, 46);
            this.bottomSplit.SplitterDistance = 75;
            this.bottomSplit.TabIndex = 3;
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new global::System.Drawing.Point(1, 3);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new global::System.Drawing.Size(196, 13);
            this.labelControl1.TabIndex = 2;
            this.labelControl1.Text = "Group permissions for selected file/folder";
            // 
            // gridControl1
            // 
            this.gridControl1.Anchor = ((global::System.Windows.Forms.AnchorStyles)((((global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Bottom) 
            | global::System.Windows.Forms.AnchorStyles.Left) 
            | global::System.Windows.Forms.AnchorStyles.Right)));
            this.gridControl1.EmbeddedNavigator.Name = "";
            this.gridControl1.EmbeddedNavigator.TextStringFormat = "Group {0} of {1}";
            this.gridControl1.Location = new global::System.Drawing.Point(0, 15);
            this.gridControl1.MainView = this.gridView1;
            this.gridControl1.Name = "gridControl1";
            this.gridControl1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemLookUpEdit1});
            this.gridControl1.Size = new global::System.Drawing.Size(72, 31);
            this.gridControl1.TabIndex = 1;
            this.gridControl1.UseEmbeddedNavigator = true;
            this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            // 
            // gridView1
            // 
            this.gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colGroupID,
            this.colNodeID,
            this.colCanRead,
            this.colCanWrite,
            this.colCanDelete,
            this.colCanAppend,
            this.colCanRename,
            this.colCreatedTime1,
            this.colModifiedTime1});
            this.gridView1.GridControl = this.gridControl1;
            this.gridView1.Name = "gridView1";
            this.gridView1.NewItemRowText = "Click here to add a new group permission";
            this.gridView1.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Top;
            this.gridView1.OptionsView.ShowDetailButtons = false;
            this.gridView1.OptionsView.ShowGroupPanel = false;
            // 
            // colGroupID
            // 
            this.colGroupID.Caption = "Group";
            this.colGroupID.ColumnEdit = this.repositoryItemLookUpEdit1;
            this.colGroupID.FieldName = "GroupID";
            this.colGroupID.Name = "colGroupID";
            this.colGroupID.Visible = true;
            this.colGroupID.VisibleIndex = 0;
            this.colGroupID.Width = 72;
            // 
            // repositoryItemLookUpEdit1
            // 
            this.repositoryItemLookUpEdit1.AutoHeight = false;
            this.repositoryItemLookUpEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(global::DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemLookUpEdit1.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("GroupID", "GroupID", 59, global::DevExpress.Utils.FormatType.None, "", false, global::DevExpress.Utils.HorzAlignment.Near, global::DevExpress.Data.ColumnSortOrder.None),
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name", "Name", 33, global::DevExpress.Utils.FormatType.None, "", true, global::DevExpress.Utils.HorzAlignment.Near, global::DevExpress.Data.ColumnSortOrder.Ascending),
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("CreatedTime", "CreatedTime", 67, global::DevExpress.Utils.FormatType.DateTime, "d/MM/yyyy", false, global::DevExpress.Utils.HorzAlignment.Near, global::DevExpress.Data.ColumnSortOrder.None),
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("ModifiedTime", "ModifiedTime", 68, global::DevExpress.Utils.FormatType.DateTime, "d/MM/yyyy", false, global::DevExpress.Utils.HorzAlignment.Near, global::DevExpress.Data.ColumnSortOrder.None)});
            this.repositoryItemLookUpEdit1.DataSource = this.groupGroupBindingSource;
            this.repositoryItemLookUpEdit1.DisplayMember = "Name";
            this.repositoryItemLookUpEdit1.Name = "repositoryItemLookUpEdit1";
            this.repositoryItemLookUpEdit1.ValueMember = "GroupID";
            // 
            // colNodeID
            // 
            this.colNodeID.Caption = "NodeID";
            this.colNodeID.FieldName = "NodeID";
            this.colNodeID.Name = "colNodeID";
            // 
            // colCanRead
            // 
            this.colCanRead.AppearanceHeader.Options.UseTextOptions = true;
            this.colCanRead.AppearanceHeader.TextOptions.Trimming = global::DevExpress.Utils.Trimming.None;
            this.colCanRead.AppearanceHeader.TextOptions.WordWrap = global::DevExpress.Utils.WordWrap.Wrap;
            this.colCanRead.Caption = "Read";
            this.colCanRead.FieldName = "CanRead";
            this.colCanRead.Name = "colCanRead";
            this.colCanRead.OptionsColumn.AllowSort = global::DevExpress.Utils.DefaultBoolean.True;
            this.colCanRead.Visible = true;
            this.colCanRead.VisibleIndex = 1;
            this.colCanRead.Width = 53;
            // 
            // colCanWrite
            // 
            this.colCanWrite.AppearanceHeader.Options.UseTextOptions = true;
            this.colCanWrite.AppearanceHeader.TextOptions.Trimming = global::DevExpress.Utils.Trimming.None;
            this.colCanWrite.AppearanceHeader.TextOptions.WordWrap = global::DevExpress.Utils.WordWrap.Wrap;
            this.colCanWrite.Caption = "Write";
            this.colCanWrite.FieldName = "CanWrite";
            this.colCanWrite.Name = "colCanWrite";
            this.colCanWrite.OptionsColumn.AllowSort = global::DevExpress.Utils.DefaultBoolean.True;
            this.colCanWrite.Visible = true;
            this.colCanWrite.VisibleIndex = 2;
            this.colCanWrite.Width = 56;
            // 
            // colCanDelete
            // 
            this.colCanDelete.AppearanceHeader.Options.UseTextOptions = true;
            this.colCanDelete.AppearanceHeader.TextOptions.Trimming = global::DevExpress.Utils.Trimming.None;
            this.colCanDelete.AppearanceHeader.TextOptions.WordWrap = global::DevExpress.Utils.WordWrap.Wrap;
            this.colCanDelete.Caption = "Delete";
            this.colCanDelete.FieldName = "CanDelete";
            this.colCanDelete.Name = "colCanDelete";
            this.colCanDelete.OptionsColumn.AllowSort = global::DevExpress.Utils.DefaultBoolean.True;
            this.colCanDelete.Visible = true;
            this.colCanDelete.VisibleIndex = 3;
            this.colCanDelete.Width = 51;
            // 
            // colCanAppend
            // 
            this.colCanAppend.AppearanceHeader.Options.UseTextOptions = true;
            this.colCanAppend.AppearanceHeader.TextOptions.Trimming = global::DevExpress.Utils.Trimming.None;
            this.colCanAppend.AppearanceHeader.TextOptions.WordWrap = global::DevExpress.Utils.WordWrap.Wrap;
            this.colCanAppend.Caption = "Append";
            this.colCanAppend.FieldName = "CanAppend";
            this.colCanAppend.Name = "colCanAppend";
            this.colCanAppend.OptionsColumn.AllowSort = global::DevExpress.Utils.DefaultBoolean.True;
            this.colCanAppend.Visible = true;
            this.colCanAppend.VisibleIndex = 4;
            this.colCanAppend.Width = 57;
            // 
            // colCanRename
            // 
            this.colCanRename.AppearanceHeader.Options.UseTextOptions = true;
            this.colCanRename.AppearanceHeader.TextOptions.Trimming = global::DevExpress.Utils.Trimming.None;
            this.colCanRename.AppearanceHeader.TextOptions.WordWrap = global::DevExpress.Utils.WordWrap.Wrap;
            this.colCanRename.Caption = "Rename";
            this.colCanRename.FieldName = "CanRename";
            this.colCanRename.Name = "colCanRename";
            this.colCanRename.OptionsColumn.AllowSort = global::DevExpress.Utils.DefaultBoolean.True;
            this.colCanRename.Visible = true;
            this.colCanRename.VisibleIndex = 5;
            this.colCanRename.Width = 62;
            // 
            // colCreatedTime1
            // 
            this.colCreatedTime1.Caption = "CreatedTime";
            this.colCreatedTime1.FieldName = "CreatedTime";
            this.colCreatedTime1.Name = "colCreatedTime1";
            // 
            // colModifiedTime1
            // 
            this.colModifiedTime1.Caption = "ModifiedTime";
            this.colModifiedTime1.FieldName = "ModifiedTime";
            this.colModifiedTime1.Name = "colModifiedTime1";
            // 
            // labelControl2
            // 
            this.labelControl2.Location = new global::System.Drawing.Point(3, 3);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new global::System.Drawing.Size(189, 13);
            this.labelControl2.TabIndex = 3;
            this.labelControl2.Text = "User permissions for selected file/folder";
            // 
            // gridControl2
            // 
            this.gridControl2.Anchor = ((global::System.Windows.Forms.AnchorStyles)((((global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Bottom) 
            | global::System.Windows.Forms.AnchorStyles.Left) 
            | global::System.Windows.Forms.AnchorStyles.Right)));
            this.gridControl2.EmbeddedNavigator.Name = "";
            this.gridControl2.EmbeddedNavigator.TextStringFormat = "User {0} of {1}";
            this.gridControl2.Location = new global::System.Drawing.Point(3, 15);
            this.gridControl2.MainView = this.gridView2;
            this.gridControl2.Name = "gridControl2";
            this.gridControl2.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemLookUpEdit2});
            this.gridControl2.Size = new global::System.Drawing.Size(68, 31);
            this.gridControl2.TabIndex = 2;
            this.gridControl2.UseEmbeddedNavigator = true;
            this.gridControl2.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView2});
            // 
            // gridView2
            // 
            this.gridView2.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumn1,
            this.gridColumn2,
            this.gridColumn3,
            this.gridColumn4,
            this.gridColumn5,
            this.gridColumn6,
            this.gridColumn7,
            this.gridColumn8,
            this.gridColumn9});
            this.gridView2.GridControl = this.gridControl2;
            this.gridView2.Name = "gridView2";
            this.gridView2.NewItemRowText = "Click here to add a new user permission";
            this.gridView2.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Top;
            this.gridView2.OptionsView.ShowDetailButtons = false;
            this.gridView2.OptionsView.ShowGroupPanel = false;
            // 
            // gridColumn1
            // 
            this.gridColumn1.Caption = "User";
            this.gridColumn1.ColumnEdit = this.repositoryItemLookUpEdit2;
            this.gridColumn1.FieldName = "UserID";
            this.gridColumn1.Name = "gridColumn1";
            this.gridColumn1.Visible = true;
            this.gridColumn1.VisibleIndex = 0;
            this.gridColumn1.Width = 72;
            // 
            // repositoryItemLookUpEdit2
            // 
            this.repositoryItemLookUpEdit2.AutoHeight = false;
            this.repositoryItemLookUpEdit2.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(global::DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemLookUpEdit2.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("UserName", "Username", 55, global::DevExpress.Utils.FormatType.None, "", true, global::DevExpress.Utils.HorzAlignment.Near)});
            this.repositoryItemLookUpEdit2.DataSource = this.userUserBindingSource;
            this.repositoryItemLookUpEdit2.DisplayMember = "UserName";
            this.repositoryItemLookUpEdit2.Name = "repositoryItemLookUpEdit2";
            this.repositoryItemLookUpEdit2.ValueMember = "UserID";
            // 
            // gridColumn2
            // 
            this.gridColumn2.Caption = "NodeID";
            this.gridColumn2.FieldName = "NodeID";
            this.gridColumn2.Name = "gridColumn2";
            // 
            // gridColumn3
            // 
            this.gridColumn3.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumn3.AppearanceHeader.TextOptions.Trimming = global::DevExpress.Utils.Trimming.None;
            this.gridColumn3.AppearanceHeader.TextOptions.WordWrap = global::DevExpress.Utils.WordWrap.Wrap;
            this.gridColumn3.Caption = "Read";
            this.gridColumn3.FieldName = "CanRead";
            this.gridColumn3.Name = "gridColumn3";
            this.gridColumn3.OptionsColumn.AllowSort = global::DevExpress.Utils.DefaultBoolean.False;
            this.gridColumn3.Visible = true;
            this.gridColumn3.VisibleIndex = 1;
            this.gridColumn3.Width = 53;
            // 
            // gridColumn4
            // 
            this.gridColumn4.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumn4.AppearanceHeader.TextOptions.Trimming = global::DevExpress.Utils.Trimming.None;
            this.gridColumn4.AppearanceHeader.TextOptions.WordWrap = global::DevExpress.Utils.WordWrap.Wrap;
            this.gridColumn4.Caption = "Write";
            this.gridColumn4.FieldName = "CanWrite";
            this.gridColumn4.Name = "gridColumn4";
            this.gridColumn4.OptionsColumn.AllowSort = global::DevExpress.Utils.DefaultBoolean.False;
            this.gridColumn4.Visible = true;
            this.gridColumn4.VisibleIndex = 2;
            this.gridColumn4.Width = 56;
            // 
            // gridColumn5
            // 
            this.gridColumn5.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumn5.AppearanceHeader.TextOptions.Trimming = global::DevExpress.Utils.Trimming.None;
            this.gridColumn5.AppearanceHeader.TextOptions.WordWrap = global::DevExpress.Utils.WordWrap.Wrap;
            this.gridColumn5.Caption = "Delete";
            this.gridColumn5.FieldName = "CanDelete";
            this.gridColumn5.Name = "gridColumn5";
            this.gridColumn5.OptionsColumn.AllowSort = global::DevExpress.Utils.DefaultBoolean.False;
            this.gridColumn5.Visible = true;
            this.gridColumn5.VisibleIndex = 3;
            this.gridColumn5.Width = 51;
            // 
            // gridColumn6
            // 
            this.gridColumn6.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumn6.AppearanceHeader.TextOptions.Trimming = global::DevExpress.Utils.Trimming.None;
            this.gridColumn6.AppearanceHeader.TextOptions.WordWrap = global::DevExpress.Utils.WordWrap.Wrap;
            this.gridColumn6.Caption = "Append";
            this.gridColumn6.FieldName = "CanAppend";
            this.gridColumn6.Name = "gridColumn6";
            this.gridColumn6.OptionsColumn.AllowSort = global::DevExpress.Utils.DefaultBoolean.False;
            this.gridColumn6.Visible = true;
            this.gridColumn6.VisibleIndex = 4;
            this.gridColumn6.Width = 57;
            // 
            // gridColumn7
            // 
            this.gridColumn7.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumn7.AppearanceHeader.TextOptions.Trimming = global::DevExpress.Utils.Trimming.None;
            this.gridColumn7.AppearanceHeader.TextOptions.WordWrap = global::DevExpress.Utils.WordWrap.Wrap;
            this.gridColumn7.Caption = "Rename";
            this.gridColumn7.FieldName = "CanRename";
            this.gridColumn7.Name = "gridColumn7";
            this.gridColumn7.OptionsColumn.AllowSort = global::DevExpress.Utils.DefaultBoolean.False;
            this.gridColumn7.Visible = true;
            this.gridColumn7.VisibleIndex = 5;
            this.gridColumn7.Width = 62;
            // 
            // gridColumn8
            // 
            this.gridColumn8.Caption = "CreatedTime";
            this.gridColumn8.FieldName = "CreatedTime";
            this.gridColumn8.Name = "gridColumn8";
            // 
            // gridColumn9
            // 
            this.gridColumn9.Caption = "ModifiedTime";
            this.gridColumn9.FieldName = "ModifiedTime";
            this.gridColumn9.Name = "gridColumn9";
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Name = "newFolderMenu";
            this.contextMenuStrip1.Size = new global::System.Drawing.Size(61, 4);
            // 
            // nodeImageList
            // 
            this.nodeImageList.ImageStream = ((global::System.Windows.Forms.ImageListStreamer)(resources.GetObject("nodeImageList.ImageStream")));
            this.nodeImageList.TransparentColor = global::System.Drawing.Color.Transparent;
            this.nodeImageList.Images.SetKeyName(0, "folder.gif");
            // 
            // FileSysManView
            // 
            this.AutoScaleDimensions = new global::System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(panelControl1);
            this.Controls.Add(permProPopUp);
            this.Controls.Add(winPermPopup);
            this.HelpBrowser = helpBrowser1;
            this.Name = "FileSysManView";
            this.Size = new global::System.Drawing.Size(769, 562);
            this.ViewOpening += new global::System.ComponentModel.CancelEventHandler(this.FileSysEditView_ViewOpening);
            this.EditionChanged += new EnterpriseDT.Net.FtpServer.Manager.View.EditionChangedEventHandler(this.FileSysManView_EditionChanged);
            ((global::System.ComponentModel.ISupportInitialize)(this.fileTree)).EndInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.nameEdit)).EndInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.typeLookUpEdit)).EndInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.nodeTypeBindingSource)).EndInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.treeConfigEditor)).EndInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.NodeRowBindingSource)).EndInit();
            this.contextMenu.ResumeLayout(false);
            ((global::System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            ((global::System.Windows.Forms.Control)(this.panelControl1)).ResumeLayout(false);
            this.verticalSplit.Panel1.ResumeLayout(false);
            this.verticalSplit.Panel2.ResumeLayout(false);
            this.verticalSplit.ResumeLayout(false);
            this.topSplit.Panel1.ResumeLayout(false);
            this.topSplit.Panel1.PerformLayout();
            this.topSplit.Panel2.ResumeLayout(false);
            this.topSplit.ResumeLayout(false);
            this.leftSplit.Panel1.ResumeLayout(false);
            this.leftSplit.Panel1.PerformLayout();
            this.leftSplit.Panel2.ResumeLayout(false);
            this.leftSplit.ResumeLayout(false);
            ((global::System.ComponentModel.ISupportInitialize)(this.folderProperties)).EndInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.typeLookup)).EndInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.gridConfigEditor)).EndInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.ownerEditor)).EndInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.userUserBindingSource)).EndInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.groupEditor)).EndInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.groupGroupBindingSource)).EndInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.permStdEditor)).EndInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.permProEditor)).EndInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.permProPopUp)).EndInit();
            ((global::System.Windows.Forms.Control)(this.permProPopUp)).ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.permTabOwner.ResumeLayout(false);
            this.permTabOwner.PerformLayout();
            this.permTabGroup.ResumeLayout(false);
            this.permTabGroup.PerformLayout();
            this.permTabAll.ResumeLayout(false);
            this.permTabAll.PerformLayout();
            ((global::System.ComponentModel.ISupportInitialize)(this.winPermsEditor)).EndInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.winPermPopup)).EndInit();
            ((global::System.Windows.Forms.Control)(this.winPermPopup)).ResumeLayout(false);
            ((global::System.Windows.Forms.Control)(this.winPermPopup)).PerformLayout();
            this.bottomSplit.Panel1.ResumeLayout(false);
            this.bottomSplit.Panel1.PerformLayout();
            this.bottomSplit.Panel2.ResumeLayout(false);
            this.bottomSplit.Panel2.PerformLayout();
            this.bottomSplit.ResumeLayout(false);
            ((global::System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.repositoryItemLookUpEdit1)).EndInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.gridControl2)).EndInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.gridView2)).EndInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.repositoryItemLookUpEdit2)).EndInit();
            this.ResumeLayout(false);

		}

		#endregion

		private static global::System.Collections.Generic.Dictionary<global::EnterpriseDT.Net.FtpServer.FileSystem.PermissionBits, string> permCodes;
		private global::DevExpress.XtraTreeList.Nodes.TreeListNode contextMenuNode;

		private global::PlugIns.PlugInManager adapterManager;

		private global::DevExpress.XtraTreeList.TreeList fileTree;
		private global::DevExpress.XtraTreeList.Columns.TreeListColumn colName;
		private global::DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit nameEdit;
		private global::DevExpress.XtraTreeList.Columns.TreeListColumn colNodeTypeID;
		private global::DevExpress.XtraTreeList.Columns.TreeListColumn colHidden;
		private global::DevExpress.XtraTreeList.Columns.TreeListColumn colReadOnly;
		private global::DevExpress.XtraTreeList.Columns.TreeListColumn colCreatedTime;
		private global::DevExpress.XtraTreeList.Columns.TreeListColumn colModifiedTime;
		private global::DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit typeLookUpEdit;
		private global::System.Windows.Forms.BindingSource nodeTypeBindingSource;
		private global::System.Windows.Forms.BindingSource NodeRowBindingSource;
		private global::System.Windows.Forms.ContextMenuStrip contextMenu;
		private global::System.Windows.Forms.ToolStripMenuItem newToolStripMenuItem;
		private global::System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
		private global::DevExpress.XtraEditors.PanelControl panelControl1;
		private global::DevExpress.XtraTreeList.Columns.TreeListColumn colPath;
		private global::DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit treeConfigEditor;
		private global::DevExpress.XtraGrid.GridControl gridControl1;
		private global::DevExpress.XtraGrid.Views.Grid.GridView gridView1;
		private global::DevExpress.XtraGrid.Columns.GridColumn colNodeID;
		private global::DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit repositoryItemLookUpEdit1;
		private global::DevExpress.XtraGrid.Columns.GridColumn colGroupID;
		private global::DevExpress.XtraGrid.Columns.GridColumn colCanRead;
		private global::DevExpress.XtraGrid.Columns.GridColumn colCanWrite;
		private global::DevExpress.XtraGrid.Columns.GridColumn colCanDelete;
		private global::DevExpress.XtraGrid.Columns.GridColumn colCanAppend;
		private global::DevExpress.XtraGrid.Columns.GridColumn colCanRename;
		private global::DevExpress.XtraGrid.Columns.GridColumn colCreatedTime1;
		private global::DevExpress.XtraGrid.Columns.GridColumn colModifiedTime1;
		private global::System.Windows.Forms.BindingSource groupGroupBindingSource;
		private global::System.Windows.Forms.SplitContainer verticalSplit;
		private global::System.Windows.Forms.BindingSource userUserBindingSource;
		private global::System.Windows.Forms.SplitContainer topSplit;
		private global::System.Windows.Forms.SplitContainer leftSplit;
		private global::DevExpress.XtraVerticalGrid.VGridControl folderProperties;
		private global::DevExpress.XtraVerticalGrid.Rows.EditorRow rowName;
		private global::DevExpress.XtraVerticalGrid.Rows.EditorRow rowNodeTypeID;
		private global::DevExpress.XtraVerticalGrid.Rows.EditorRow rowConfiguration;
		private global::DevExpress.XtraVerticalGrid.Rows.CategoryRow catAccessNonWin;
		private global::DevExpress.XtraVerticalGrid.Rows.EditorRow rowOwner;
		private global::DevExpress.XtraVerticalGrid.Rows.EditorRow rowGroup;
		private global::DevExpress.XtraVerticalGrid.Rows.EditorRow rowPermStd;
		private global::DevExpress.XtraVerticalGrid.Rows.EditorRow rowPermPro;
		private global::DevExpress.XtraVerticalGrid.Rows.EditorRow rowCreatedTime;
		private global::DevExpress.XtraVerticalGrid.Rows.EditorRow rowModifiedTime;
		private global::DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit typeLookup;
		private global::DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit gridConfigEditor;
		private global::DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit permProEditor;
		private global::DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit winPermsEditor;
		private global::DevExpress.XtraEditors.LabelControl labelControl1;
		private global::DevExpress.XtraEditors.LabelControl labelControl2;
		private global::System.Windows.Forms.LinkLabel newRootFolder;
		private global::System.Windows.Forms.LinkLabel newSubfolder;
		private global::System.Windows.Forms.SplitContainer bottomSplit;
		private EnterpriseDT.Net.FtpServer.Manager.View.Help.HelpBrowser helpBrowser1;
		private global::System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private global::System.Windows.Forms.ImageList nodeImageList;
		private global::System.Windows.Forms.LinkLabel deleteFolder;
		private global::DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit ownerEditor;
		private global::DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit groupEditor;
		private global::DevExpress.XtraVerticalGrid.Rows.EditorRow rowWinPerms;
		private global::DevExpress.XtraVerticalGrid.Rows.CategoryRow catAccessWin;
		private global::System.Windows.Forms.LinkLabel debug;
		private global::DevExpress.XtraEditors.Repository.RepositoryItemRadioGroup permStdEditor;
		private global::DevExpress.XtraGrid.GridControl gridControl2;
		private global::DevExpress.XtraGrid.Views.Grid.GridView gridView2;
		private global::DevExpress.XtraGrid.Columns.GridColumn gridColumn1;
		private global::DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit repositoryItemLookUpEdit2;
		private global::DevExpress.XtraGrid.Columns.GridColumn gridColumn2;
		private global::DevExpress.XtraGrid.Columns.GridColumn gridColumn3;
		private global::DevExpress.XtraGrid.Columns.GridColumn gridColumn4;
		private global::DevExpress.XtraGrid.Columns.GridColumn gridColumn5;
		private global::DevExpress.XtraGrid.Columns.GridColumn gridColumn6;
		private global::DevExpress.XtraGrid.Columns.GridColumn gridColumn7;
		private global::DevExpress.XtraGrid.Columns.GridColumn gridColumn8;
		private global::DevExpress.XtraGrid.Columns.GridColumn gridColumn9;
        private global::DevExpress.XtraEditors.PopupContainerControl permProPopUp;
        private global::System.Windows.Forms.TabControl tabControl1;
        private global::System.Windows.Forms.TabPage permTabOwner;
        private global::System.Windows.Forms.Label label4;
        private global::System.Windows.Forms.Label label5;
        private global::System.Windows.Forms.CheckedListBox permListOwner;
        private global::System.Windows.Forms.TabPage permTabGroup;
        private global::System.Windows.Forms.Label label6;
        private global::System.Windows.Forms.TabPage permTabAll;
        private global::System.Windows.Forms.Label label7;
        private global::DevExpress.XtraEditors.PopupContainerControl winPermPopup;
        private global::System.Windows.Forms.ListView winPermPermList;
        private global::System.Windows.Forms.ColumnHeader winPermPermCol;
        private global::System.Windows.Forms.ColumnHeader winPermAllowCol;
        private global::System.Windows.Forms.ColumnHeader winPermDenyCol;
        private global::System.Windows.Forms.Label winPermLabel2;
        private global::System.Windows.Forms.ListBox winPermUserList;
        private global::System.Windows.Forms.Label winPermLabel1;
        private global::System.Windows.Forms.CheckedListBox permListGroup;
        private global::System.Windows.Forms.CheckedListBox permListWorld;
	}
}
