using System;
using System.ComponentModel;
using System.Data;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using EnterpriseDT.Net.FtpServer.Config;
namespace EnterpriseDT.Net.FtpServer.Manager.View.Configuration.IPFilter {
	/// <summary>
	/// Summary description for IPFilterControl.
	/// </summary>
	public class IPFilterControl : UserControl {
		/// <summary>	
		/// Required designer variable.
		/// </summary>
		private IContainer components;
		private DevExpress.XtraGrid.GridControl ruleGrid;
		private DevExpress.XtraGrid.Views.Grid.GridView ruleView;
		private BindingSource bindingSource1;
		private BindingSource ipFilterBindingSource;
		private DevExpress.XtraGrid.Columns.GridColumn colIPFilterRuleID;
		private DevExpress.XtraGrid.Columns.GridColumn colIPFilterID;
		private DevExpress.XtraGrid.Columns.GridColumn colMask;
		private DevExpress.XtraGrid.Columns.GridColumn colIsDeny;
		private DevExpress.XtraEditors.Repository.RepositoryItemRadioGroup allowDenyEditor;
		private DevExpress.XtraGrid.Columns.GridColumn colCreatedTime;
		private DevExpress.XtraGrid.Columns.GridColumn colModifiedTime;
		private SplitContainer splitContainer1;
		private DevExpress.XtraGrid.GridControl filterGrid;
		private DevExpress.XtraGrid.Views.Grid.GridView filterView;
		private DevExpress.XtraGrid.Columns.GridColumn colIPFilterID1;
		private DevExpress.XtraGrid.Columns.GridColumn colName;
		private DevExpress.XtraGrid.Columns.GridColumn colIsDenyBeforeAllow;
		private DevExpress.XtraGrid.Columns.GridColumn colCreatedTime1;
		private DevExpress.XtraGrid.Columns.GridColumn colModifiedTime1;
		private DevExpress.XtraEditors.PanelControl orderPanel;
		private RadioButton allowBeforeDeny;
		private RadioButton denyBeforeAllow;
		private Label orderLabel;
		private DevExpress.XtraEditors.PanelControl namePanel;
		private TextBox name;
		private Label nameLabel;
		private DevExpress.XtraEditors.PanelControl panelControl1;
		private readonly Regex ipRegex;
		private ConfigDataSet.SiteRow selectedRow;
		// flag to disable event handlers
		private bool disableEventHandlers;
		private DevExpress.XtraEditors.PanelControl panelControl2;
		private Label ruleLabel;
	    private LinkLabel testFilter;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit ruleEditor;
        private EnterpriseDT.Net.FtpServer.Manager.View.Help.HelpBrowser helpBrowser1;
	    private Label systemSiteMessage;
	    private LinkLabel delete;

		public IPFilterControl() {
			InitializeComponent();

			// initialise regular expression for checking IP address or subnet mask
			// eg 255.255.255.255 or 255.255.255 or 143.123 or 74
			const string expr = @"^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])"
				+ @"(\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){0,3}$";
			ipRegex = new Regex(expr, RegexOptions.Compiled);
		}

        /// <summary>
        /// Marks the current edit as completed and updates the backing DataTable if neccesary
        /// </summary>
	    public void Close()
        {
            bindingSource1.EndEdit();
        }

	    public ConfigDataSet ConfigDataSet {
			set {
				bindingSource1.DataSource = value;
			    value.IPFilterRule.TableNewRow += FilterRuleTableNewRow;
			}
		}

        private void FilterRuleTableNewRow(object sender, System.Data.DataTableNewRowEventArgs e)
        {
            var row = (ConfigDataSet.IPFilterRuleRow) e.Row;
            row.Mask = "";
            row.IsDeny = true;
        }

	    public bool ShowSingleFilter {
			get {return splitContainer1.Panel1Collapsed;}
			set {
				splitContainer1.Panel1Collapsed = value;
				namePanel.Visible = !value;
			}
		}

        public bool ShowHelpBrowser
		{
            get { return helpBrowser1.Visible; }
            set { helpBrowser1.Visible = value; }
		}

		public int NamePanelWidth {
			get {return splitContainer1.Panel1.Width;}
		}

		public void SelectSiteRow(ConfigDataSet.SiteRow siteRow) {
			selectedRow = siteRow;
			bindingSource1.Position = bindingSource1.Find("IPFilterID", siteRow.IPFilterID);
            try
            {
                disableEventHandlers = true;
                denyBeforeAllow.Checked = IPFilterRow.IsDenyBeforeAllow;
                allowBeforeDeny.Checked = !IPFilterRow.IsDenyBeforeAllow;
            }
            finally
            {
                disableEventHandlers = false;
            }
		    systemSiteMessage.Visible = siteRow.System;
		}

		private void filterView_CustomDisplayText(object sender, CustomDisplayTextEventArgs e) {
			if (e.Value is DBNull || ((string)e.Value == "")) {
				e.DisplayText = "All";
			}
		}

		private void filterView_ParseEditValue(object sender, ConvertEditValueEventArgs e) {
			if (e.Value == null || e.Value is DBNull) return;
			string val = (string) e.Value;
			if ((val.Trim() == "") || (val.Trim().ToUpper() == "ALL")) {
				e.Value = "";
				e.Handled = true;
			} else if (val.IndexOf(' ') > 0) {
				e.Value = val.Replace(" ","");
				e.Handled = true;
			}
		}

	    private void filterView_ButtonClick(object sender, ButtonPressedEventArgs e)
	    {
	        var msgBox = new MessageBoxes.MessageDialog
	                         {
	                             Caption = "Deleting Rule",
	                             Text = "Are you sure you want to delete this rule?",
	                             Icon = MessageBoxIcon.Question,
	                             Buttons = MessageBoxButtons.YesNo
	                         };
	        if (msgBox.Show(this) == DialogResult.Yes)
	        {
	            ipFilterBindingSource.RemoveCurrent();
	        }
	    }

	    private void ruleView_ValidateRow(object sender, ValidateRowEventArgs e) {
			ConfigDataSet.IPFilterRuleRow row = (ConfigDataSet.IPFilterRuleRow) (((DataRowView) e.Row).Row);
	        if ((row.Mask.Trim() != "")  && !ipRegex.IsMatch(row.Mask)) {
	            e.Valid = false;
	            e.ErrorText = "Invalid IP address (full or partial).  ";
	        }
		}

		private ConfigDataSet.IPFilterRow IPFilterRow {
			get {return (ConfigDataSet.IPFilterRow) (((DataRowView) bindingSource1.Current).Row);}
		}

       private void LinkLabelLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
	    {
		    var testF = new IPFilterTestForm {SiteRow = selectedRow};
	        Form.ActiveForm.AddOwnedForm(testF);
			testF.Location = PointToScreen(new System.Drawing.Point(Right, Top));
	        testF.Show(this);
        }

	    private void denyBeforeAllow_CheckedChanged(Object sender, EventArgs e) {
			if (disableEventHandlers || (IPFilterRow.IsDenyBeforeAllow == denyBeforeAllow.Checked)) return;
			IPFilterRow.IsDenyBeforeAllow = denyBeforeAllow.Checked;
			bindingSource1.EndEdit();
		}

		private void allowBeforeDeny_CheckedChanged(Object sender, EventArgs e) {
			if (disableEventHandlers || (IPFilterRow.IsDenyBeforeAllow != allowBeforeDeny.Checked))  return;
			IPFilterRow.IsDenyBeforeAllow = !allowBeforeDeny.Checked;
			bindingSource1.EndEdit();
		}

	    private void delete_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
	    {
	        ruleView.DeleteSelectedRows();
	    }

	    private void ruleView_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
	    {
	        delete.Enabled = ruleView.SelectedRowsCount > 0;
	    }

	    /// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing && (components != null) ) {
				components.Dispose();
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
            DevExpress.XtraEditors.Controls.RadioGroupItem radioGroupItem1 = new DevExpress.XtraEditors.Controls.RadioGroupItem(true, "Deny");
            DevExpress.XtraEditors.Controls.RadioGroupItem radioGroupItem2 = new DevExpress.XtraEditors.Controls.RadioGroupItem(false, "Allow");
            this.ruleGrid = new DevExpress.XtraGrid.GridControl();
            this.ipFilterBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.bindingSource1 = new System.Windows.Forms.BindingSource(this.components);
            this.ruleView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colIPFilterRuleID = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colIPFilterID = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colMask = new DevExpress.XtraGrid.Columns.GridColumn();
            this.ruleEditor = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.colIsDeny = new DevExpress.XtraGrid.Columns.GridColumn();
            this.allowDenyEditor = new DevExpress.XtraEditors.Repository.RepositoryItemRadioGroup();
            this.colCreatedTime = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colModifiedTime = new DevExpress.XtraGrid.Columns.GridColumn();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.filterGrid = new DevExpress.XtraGrid.GridControl();
            this.filterView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colIPFilterID1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colIsDenyBeforeAllow = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCreatedTime1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colModifiedTime1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.panelControl2 = new DevExpress.XtraEditors.PanelControl();
            this.delete = new System.Windows.Forms.LinkLabel();
            this.systemSiteMessage = new System.Windows.Forms.Label();
            this.testFilter = new System.Windows.Forms.LinkLabel();
            this.ruleLabel = new System.Windows.Forms.Label();
            this.helpBrowser1 = new EnterpriseDT.Net.FtpServer.Manager.View.Help.HelpBrowser();
            this.orderPanel = new DevExpress.XtraEditors.PanelControl();
            this.allowBeforeDeny = new System.Windows.Forms.RadioButton();
            this.denyBeforeAllow = new System.Windows.Forms.RadioButton();
            this.orderLabel = new System.Windows.Forms.Label();
            this.namePanel = new DevExpress.XtraEditors.PanelControl();
            this.name = new System.Windows.Forms.TextBox();
            this.nameLabel = new System.Windows.Forms.Label();
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            ((System.ComponentModel.ISupportInitialize)(this.ruleGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ipFilterBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ruleView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ruleEditor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.allowDenyEditor)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.filterGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.filterView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl2)).BeginInit();
            this.panelControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.orderPanel)).BeginInit();
            this.orderPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.namePanel)).BeginInit();
            this.namePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ruleGrid
            // 
            this.ruleGrid.Anchor = (System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.ruleGrid.DataSource = this.ipFilterBindingSource;
            this.ruleGrid.EmbeddedNavigator.Buttons.Append.Visible = false;
            this.ruleGrid.EmbeddedNavigator.Buttons.CancelEdit.Visible = false;
            this.ruleGrid.EmbeddedNavigator.Buttons.Edit.Visible = false;
            this.ruleGrid.EmbeddedNavigator.Buttons.EndEdit.Visible = false;
            this.ruleGrid.EmbeddedNavigator.Buttons.First.Visible = false;
            this.ruleGrid.EmbeddedNavigator.Buttons.Last.Visible = false;
            this.ruleGrid.EmbeddedNavigator.Buttons.Next.Visible = false;
            this.ruleGrid.EmbeddedNavigator.Buttons.NextPage.Visible = false;
            this.ruleGrid.EmbeddedNavigator.Buttons.Prev.Visible = false;
            this.ruleGrid.EmbeddedNavigator.Buttons.PrevPage.Visible = false;
            this.ruleGrid.EmbeddedNavigator.Name = "";
            this.ruleGrid.Location = new System.Drawing.Point(6, 17);
            this.ruleGrid.MainView = this.ruleView;
            this.ruleGrid.Name = "ruleGrid";
            this.ruleGrid.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.allowDenyEditor,
            this.ruleEditor});
            this.ruleGrid.Size = new System.Drawing.Size(358, 201);
            this.ruleGrid.TabIndex = 0;
            this.ruleGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.ruleView});
            // 
            // ipFilterBindingSource
            // 
            this.ipFilterBindingSource.DataMember = "IPFilter_IPFilterRule";
            this.ipFilterBindingSource.DataSource = this.bindingSource1;
            // 
            // bindingSource1
            // 
            this.bindingSource1.DataMember = "IPFilter";
            this.bindingSource1.DataSource = new EnterpriseDT.Net.FtpServer.Config.ConfigDataSet();
            // 
            // ruleView
            // 
            this.ruleView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colIPFilterRuleID,
            this.colIPFilterID,
            this.colMask,
            this.colIsDeny,
            this.colCreatedTime,
            this.colModifiedTime});
            this.ruleView.GridControl = this.ruleGrid;
            this.ruleView.Name = "ruleView";
            this.ruleView.NewItemRowText = "Click here to add a new rule";
            this.ruleView.OptionsSelection.MultiSelect = true;
            this.ruleView.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Top;
            this.ruleView.OptionsView.ShowGroupPanel = false;
            this.ruleView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.ruleView_SelectionChanged);
            this.ruleView.ValidateRow += new DevExpress.XtraGrid.Views.Base.ValidateRowEventHandler(this.ruleView_ValidateRow);
            // 
            // colIPFilterRuleID
            // 
            this.colIPFilterRuleID.Caption = "IPFilterRuleID";
            this.colIPFilterRuleID.FieldName = "IPFilterRuleID";
            this.colIPFilterRuleID.Name = "colIPFilterRuleID";
            // 
            // colIPFilterID
            // 
            this.colIPFilterID.Caption = "IPFilterID";
            this.colIPFilterID.FieldName = "IPFilterID";
            this.colIPFilterID.Name = "colIPFilterID";
            // 
            // colMask
            // 
            this.colMask.Caption = "IP Address (full or partial)";
            this.colMask.ColumnEdit = this.ruleEditor;
            this.colMask.FieldName = "Mask";
            this.colMask.Name = "colMask";
            this.colMask.Visible = true;
            this.colMask.VisibleIndex = 1;
            this.colMask.Width = 184;
            // 
            // ruleEditor
            // 
            this.ruleEditor.AutoHeight = false;
            this.ruleEditor.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Delete)});
            this.ruleEditor.Name = "ruleEditor";
            this.ruleEditor.CustomDisplayText += new DevExpress.XtraEditors.Controls.CustomDisplayTextEventHandler(this.filterView_CustomDisplayText);
            this.ruleEditor.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.filterView_ButtonClick);
            this.ruleEditor.ParseEditValue += new DevExpress.XtraEditors.Controls.ConvertEditValueEventHandler(this.filterView_ParseEditValue);
            // 
            // colIsDeny
            // 
            this.colIsDeny.Caption = "Deny or Allow";
            this.colIsDeny.ColumnEdit = this.allowDenyEditor;
            this.colIsDeny.FieldName = "IsDeny";
            this.colIsDeny.Name = "colIsDeny";
            this.colIsDeny.OptionsColumn.AllowSize = false;
            this.colIsDeny.Visible = true;
            this.colIsDeny.VisibleIndex = 0;
            this.colIsDeny.Width = 128;
            // 
            // allowDenyEditor
            // 
            this.allowDenyEditor.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            radioGroupItem1,
            radioGroupItem2});
            this.allowDenyEditor.Name = "allowDenyEditor";
            // 
            // colCreatedTime
            // 
            this.colCreatedTime.Caption = "CreatedTime";
            this.colCreatedTime.FieldName = "CreatedTime";
            this.colCreatedTime.Name = "colCreatedTime";
            // 
            // colModifiedTime
            // 
            this.colModifiedTime.Caption = "ModifiedTime";
            this.colModifiedTime.FieldName = "ModifiedTime";
            this.colModifiedTime.Name = "colModifiedTime";
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point(3, 3);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.filterGrid);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.panelControl2);
            this.splitContainer1.Panel2.Controls.Add(this.helpBrowser1);
            this.splitContainer1.Panel2.Controls.Add(this.orderPanel);
            this.splitContainer1.Panel2.Controls.Add(this.namePanel);
            this.splitContainer1.Size = new System.Drawing.Size(514, 360);
            this.splitContainer1.SplitterDistance = 141;
            this.splitContainer1.TabIndex = 1;
            // 
            // filterGrid
            // 
            this.filterGrid.DataSource = this.bindingSource1;
            this.filterGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.filterGrid.EmbeddedNavigator.Name = "";
            this.filterGrid.Location = new System.Drawing.Point(0, 0);
            this.filterGrid.MainView = this.filterView;
            this.filterGrid.Name = "filterGrid";
            this.filterGrid.Size = new System.Drawing.Size(141, 360);
            this.filterGrid.TabIndex = 0;
            this.filterGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.filterView});
            // 
            // filterView
            // 
            this.filterView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colIPFilterID1,
            this.colName,
            this.colIsDenyBeforeAllow,
            this.colCreatedTime1,
            this.colModifiedTime1});
            this.filterView.GridControl = this.filterGrid;
            this.filterView.Name = "filterView";
            this.filterView.OptionsView.ShowDetailButtons = false;
            this.filterView.OptionsView.ShowGroupPanel = false;
            // 
            // colIPFilterID1
            // 
            this.colIPFilterID1.Caption = "IPFilterID";
            this.colIPFilterID1.FieldName = "IPFilterID";
            this.colIPFilterID1.Name = "colIPFilterID1";
            // 
            // colName
            // 
            this.colName.Caption = "Name";
            this.colName.FieldName = "Name";
            this.colName.Name = "colName";
            this.colName.Visible = true;
            this.colName.VisibleIndex = 0;
            // 
            // colIsDenyBeforeAllow
            // 
            this.colIsDenyBeforeAllow.Caption = "IsDenyBeforeAllow";
            this.colIsDenyBeforeAllow.FieldName = "IsDenyBeforeAllow";
            this.colIsDenyBeforeAllow.Name = "colIsDenyBeforeAllow";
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
            // panelControl2
            // 
            this.panelControl2.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl2.Controls.Add(this.delete);
            this.panelControl2.Controls.Add(this.systemSiteMessage);
            this.panelControl2.Controls.Add(this.testFilter);
            this.panelControl2.Controls.Add(this.ruleLabel);
            this.panelControl2.Controls.Add(this.ruleGrid);
            this.panelControl2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControl2.Location = new System.Drawing.Point(0, 54);
            this.panelControl2.Name = "panelControl2";
            this.panelControl2.Size = new System.Drawing.Size(369, 237);
            this.panelControl2.TabIndex = 4;
            // 
            // delete
            // 
            this.delete.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.delete.AutoSize = true;
            this.delete.Enabled = false;
            this.delete.Location = new System.Drawing.Point(3, 221);
            this.delete.Name = "delete";
            this.delete.Size = new System.Drawing.Size(38, 13);
            this.delete.TabIndex = 5;
            this.delete.TabStop = true;
            this.delete.Text = "Delete";
            this.delete.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.delete_LinkClicked);
            // 
            // systemSiteMessage
            // 
            this.systemSiteMessage.AutoSize = true;
            this.systemSiteMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.systemSiteMessage.Location = new System.Drawing.Point(56, 4);
            this.systemSiteMessage.Name = "systemSiteMessage";
            this.systemSiteMessage.Size = new System.Drawing.Size(225, 13);
            this.systemSiteMessage.TabIndex = 4;
            this.systemSiteMessage.Text = "Admin connections from localhost are allowed.";
            // 
            // testFilter
            // 
            this.testFilter.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.testFilter.AutoSize = true;
            this.testFilter.Location = new System.Drawing.Point(314, 221);
            this.testFilter.Name = "testFilter";
            this.testFilter.Size = new System.Drawing.Size(50, 13);
            this.testFilter.TabIndex = 3;
            this.testFilter.TabStop = true;
            this.testFilter.Text = "Test filter";
            this.testFilter.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLabelLinkClicked);
            // 
            // ruleLabel
            // 
            this.ruleLabel.AutoSize = true;
            this.ruleLabel.Location = new System.Drawing.Point(3, 4);
            this.ruleLabel.Name = "ruleLabel";
            this.ruleLabel.Size = new System.Drawing.Size(37, 13);
            this.ruleLabel.TabIndex = 2;
            this.ruleLabel.Text = "Rules:";
            // 
            // helpBrowser1
            // 
            this.helpBrowser1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.helpBrowser1.Location = new System.Drawing.Point(0, 291);
            this.helpBrowser1.Name = "helpBrowser1";
            this.helpBrowser1.Size = new System.Drawing.Size(369, 69);
            this.helpBrowser1.TabIndex = 3;
            this.helpBrowser1.Topic = null;
            this.helpBrowser1.View = null;
            // 
            // orderPanel
            // 
            this.orderPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.orderPanel.Controls.Add(this.allowBeforeDeny);
            this.orderPanel.Controls.Add(this.denyBeforeAllow);
            this.orderPanel.Controls.Add(this.orderLabel);
            this.orderPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.orderPanel.Location = new System.Drawing.Point(0, 30);
            this.orderPanel.Name = "orderPanel";
            this.orderPanel.Size = new System.Drawing.Size(369, 24);
            this.orderPanel.TabIndex = 2;
            // 
            // allowBeforeDeny
            // 
            this.allowBeforeDeny.AutoSize = true;
            this.allowBeforeDeny.Location = new System.Drawing.Point(181, 4);
            this.allowBeforeDeny.Name = "allowBeforeDeny";
            this.allowBeforeDeny.Size = new System.Drawing.Size(100, 17);
            this.allowBeforeDeny.TabIndex = 2;
            this.allowBeforeDeny.TabStop = true;
            this.allowBeforeDeny.Text = "Allow over deny";
            this.allowBeforeDeny.UseVisualStyleBackColor = true;
            this.allowBeforeDeny.CheckedChanged += new System.EventHandler(this.allowBeforeDeny_CheckedChanged);
            // 
            // denyBeforeAllow
            // 
            this.denyBeforeAllow.AutoSize = true;
            this.denyBeforeAllow.Location = new System.Drawing.Point(74, 4);
            this.denyBeforeAllow.Name = "denyBeforeAllow";
            this.denyBeforeAllow.Size = new System.Drawing.Size(101, 17);
            this.denyBeforeAllow.TabIndex = 1;
            this.denyBeforeAllow.TabStop = true;
            this.denyBeforeAllow.Text = "Deny over allow";
            this.denyBeforeAllow.UseVisualStyleBackColor = true;
            this.denyBeforeAllow.CheckedChanged += new System.EventHandler(this.denyBeforeAllow_CheckedChanged);
            // 
            // orderLabel
            // 
            this.orderLabel.AutoSize = true;
            this.orderLabel.Location = new System.Drawing.Point(3, 6);
            this.orderLabel.Name = "orderLabel";
            this.orderLabel.Size = new System.Drawing.Size(65, 13);
            this.orderLabel.TabIndex = 0;
            this.orderLabel.Text = "Precedence";
            // 
            // namePanel
            // 
            this.namePanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.namePanel.Controls.Add(this.name);
            this.namePanel.Controls.Add(this.nameLabel);
            this.namePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.namePanel.Location = new System.Drawing.Point(0, 0);
            this.namePanel.Name = "namePanel";
            this.namePanel.Size = new System.Drawing.Size(369, 30);
            this.namePanel.TabIndex = 1;
            // 
            // name
            // 
            this.name.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource1, "Name", true));
            this.name.Location = new System.Drawing.Point(76, 5);
            this.name.Name = "name";
            this.name.Size = new System.Drawing.Size(205, 20);
            this.name.TabIndex = 1;
            // 
            // nameLabel
            // 
            this.nameLabel.AutoSize = true;
            this.nameLabel.Location = new System.Drawing.Point(3, 6);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(35, 13);
            this.nameLabel.TabIndex = 0;
            this.nameLabel.Text = "Name";
            // 
            // panelControl1
            // 
            this.panelControl1.Controls.Add(this.splitContainer1);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControl1.Location = new System.Drawing.Point(0, 0);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(520, 366);
            this.panelControl1.TabIndex = 2;
            // 
            // IPFilterControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelControl1);
            this.Name = "IPFilterControl";
            this.Size = new System.Drawing.Size(520, 366);
            ((System.ComponentModel.ISupportInitialize)(this.ruleGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ipFilterBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ruleView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ruleEditor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.allowDenyEditor)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.filterGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.filterView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl2)).EndInit();
            this.panelControl2.ResumeLayout(false);
            this.panelControl2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.orderPanel)).EndInit();
            this.orderPanel.ResumeLayout(false);
            this.orderPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.namePanel)).EndInit();
            this.namePanel.ResumeLayout(false);
            this.namePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
	}
}
