/*
 * A WinForms user control that shows one site from a ConfigDataSet: its name, protocol check boxes
 * and a grid of the users linked to it. The parent sets the data set with SetConfigData and picks
 * the site with SetPosition. siteBindingSource follows the Site table sorted by Name, and
 * siteUserBindingSource follows the FK_Site_SiteUser relation of the current site, so the grid and
 * menus always show that site's links. Users are linked by dropping "User:" text on the control or
 * through the context menu, and the site icon starts a "Site:" drag of its own.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Manager;
using DevExpress.XtraEditors;
using log4net;
using MessageBoxes;
using CursorResources;

namespace SiteManager
{
	internal partial class SiteControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Shared with the binding sources. Every add, lookup or delete of Site, User and SiteUser
		/// rows goes through this set.
		/// </summary>
		private EnterpriseDT.Net.FtpServer.Config.ConfigDataSet configDataSet;
		/// <summary>
		/// Created on the first SetConfigData call and reused afterwards, so the same delegate
		/// instance can be removed with -=.
		/// </summary>
		private EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.UserRowChangeEventHandler userEventHandler;
		/// <summary>
		/// True only between a left-button press on the site icon and the next MouseUp or
		/// MouseLeave. While it is true, each MouseMove starts a drag.
		/// </summary>
		private bool dragging = false;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.BindingSource siteBindingSource;
		private System.Windows.Forms.PictureBox siteIcon;
		private DevExpress.XtraEditors.TextEdit machineName;
		private DevExpress.XtraEditors.PanelControl panelControl1;
		private DevExpress.XtraEditors.CheckEdit checkEdit3;
		private DevExpress.XtraEditors.CheckEdit checkEdit2;
		private DevExpress.XtraEditors.CheckEdit checkEdit1;
		private DevExpress.XtraEditors.SimpleButton menuButton;
		private System.Windows.Forms.ImageList imageList1;
		private DevExpress.XtraGrid.GridControl gridControl1;
		private DevExpress.XtraGrid.Views.Grid.GridView userView;
		private DevExpress.XtraGrid.Views.Grid.GridView gridView2;
		private DevExpress.XtraEditors.Repository.RepositoryItemHyperLinkEdit userEdit;
		private System.Windows.Forms.BindingSource siteUserBindingSource;
		private DevExpress.XtraGrid.Columns.GridColumn colName;
		private DevExpress.XtraEditors.LabelControl labelControl2;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem deleteMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem editUserMenuItem;
		private System.Windows.Forms.ToolStripMenuItem dummyToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem addUserMenuItem;
		private System.Windows.Forms.ToolStripMenuItem newSiteMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
		private System.Windows.Forms.ToolStripMenuItem removeUserMenuItem;
		private System.Windows.Forms.ToolStripMenuItem dummyToolStripMenuItem2;
		private System.Windows.Forms.BindingSource userBindingSource;
		private DevExpress.XtraGrid.Columns.GridColumn colUserID;
		private System.Windows.Forms.ToolStripMenuItem editSiteToolStripMenuItem;

		public SiteControl()
		{
			InitializeComponent();

			// The site icon is both the drag source and the double-click target for site settings.
			this.siteIcon.Cursor = Cursors2.HandCursor;
		}

		/// <summary>
		/// Rebinds both data-backed binding sources to the given set. This replaces the empty
		/// ConfigDataSets the designer assigns, and it must run before any menu or drag handler
		/// reads CurrentSite.
		/// </summary>
		public void SetConfigData(EnterpriseDT.Net.FtpServer.Config.ConfigDataSet value)
		{
			configDataSet = value;
			this.siteBindingSource.DataSource = value;
			this.userBindingSource.DataSource = value;
			if (userEventHandler != null)
				this.configDataSet.User.UserRowChanged
				-= userEventHandler;
			else 
				userEventHandler
					= new EnterpriseDT.Net.FtpServer.Config.ConfigDataSet
						.UserRowChangeEventHandler(UserChangedHandler);
			this.configDataSet.User.UserRowChanged += userEventHandler;
		}

		/// <summary>
		/// The name column is unbound and built from each link's UserRow, so the grid cannot see a
		/// change to a user row on its own. It refreshes only when the changed user is linked to
		/// the current site, because Find returns -1 otherwise.
		/// </summary>
		private void UserChangedHandler(
			object sender,
			EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.UserRowChangeEvent
				e)
		{
			if (this.siteUserBindingSource.Find("UserID",
				e.Row.UserID) >= 0) 
				this.gridControl1.RefreshDataSource();
		}

		/// <summary>
		/// An index into the Name-sorted site list. For example, position 0 is the alphabetically
		/// first site.
		/// </summary>
		public int GetPosition()
		{
			return this.siteBindingSource.Position;
		}

		public void SetPosition(int value)
		{
			this.siteBindingSource.Position = value;
		}


		/// <summary>
		/// The Site row the binding source is positioned on. It throws if the source is empty,
		/// because Current is then null.
		/// </summary>
		private EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.SiteRow
			CurrentSite
		{
			get
			{
				return (EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.SiteRow)
					((DataRowView)this.siteBindingSource.Current).Row;
			}
		}

		private void siteIcon_MouseDown(
			object sender, MouseEventArgs e)
		{
			dragging = (e.Button == MouseButtons.Left);
		}

		private void siteIcon_MouseMove(
			object sender, MouseEventArgs e)
		{
			// DoDragDrop blocks until the drop ends. The payload is plain text "Site:" followed by
			// the SiteID.
			if (dragging)
			{
				EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.SiteRow
					sr = (EnterpriseDT.Net.FtpServer.Config.ConfigDataSet
						.SiteRow)((DataRowView)
							this.siteBindingSource[this.GetPosition()]).Row;
				DoDragDrop("Site:" + sr.SiteID, DragDropEffects.Link);
			}
		}

		private void siteIcon_MouseLeave(object sender, EventArgs e)
		{
			dragging = false;
		}

		private void siteIcon_MouseUp(object sender, MouseEventArgs e)
		{
			dragging = false;
		}

		private void SiteControl_DragEnter(
			object sender, DragEventArgs e)
		{
			// Only text payloads with the "User:" prefix are accepted, so a "Site:" drag from
			// another SiteControl shows the no-drop cursor.
			e.Effect = GetDraggedUser(e.Data) == null ?
				DragDropEffects.None : DragDropEffects.Link;
		}

		/// <summary>
		/// Returns the text after the prefix, or null if the payload has no text or another prefix.
		/// For example, "User:abc" gives "abc".
		/// </summary>
		private string GetDraggedUser(IDataObject data)
		{
			string s = (string)data.GetData(DataFormats.Text);
			if (s != null && s.StartsWith("User:"))
				return s.Substring("User:".Length);
			else
				return null;
		}

		private void userView_CustomUnboundColumnData(
			object sender, 
				DevExpress.XtraGrid.Views.Base
					.CustomColumnDataEventArgs e)
		{
			EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.SiteUserRow ssr
				= (EnterpriseDT.Net.FtpServer.Config.ConfigDataSet
					.SiteUserRow)
						this.userView.GetDataRow(e.RowHandle);
			// For example, a disabled user named "bob" is shown as "bob (disabled)", and an
			// enabled user as just "bob".
			e.Value = ssr.UserRow.UserName 
				+ (ssr.UserRow.Enabled ? "" : " (disabled)");
		}

		private void menuButton_Click(object sender, EventArgs e)
		{
			// Places the menu at the button's top-right corner, converted from this control's
			// coordinates to screen coordinates.
			contextMenuStrip1.Show(this.PointToScreen(new Point(
				menuButton.Right, menuButton.Top)));
		}

		private void deleteMenuItem_Click(object sender, EventArgs e)
		{
			MessageDialog msg = new MessageDialog();
			msg.Title = "Deleting Site";
			msg.Text = "Are you sure you want to delete this site?\nWARNING: All site settings will be lost.";
			msg.Icon = MessageBoxIcon.Question;
			msg.Buttons = MessageBoxButtons.YesNo;
			// RemoveCurrent deletes the Site row the control is showing. The binding source then
			// moves to another site.
			if (msg.Show(this) == DialogResult.Yes)
				this.siteBindingSource.RemoveCurrent();
		}

		/// <summary>
		/// The submenu is rebuilt on every opening, which also drops the designer's "Dummy"
		/// placeholder. Each item carries its UserRow in Tag for tsmi_Click to read.
		/// </summary>
		private void editUserMenuItem_DropDownOpening(object sender, EventArgs e)
		{
			editUserMenuItem.DropDownItems.Clear();
			foreach (DataRowView drv in this.siteUserBindingSource)
			{	
				EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.SiteUserRow
					sur = (EnterpriseDT.Net.FtpServer.Config.ConfigDataSet
						.SiteUserRow)drv.Row;
				ToolStripMenuItem tsmi = new ToolStripMenuItem(
					sur.UserRow.UserName);
				tsmi.Tag = sur.UserRow;
				tsmi.Click += new EventHandler(tsmi_Click);
				editUserMenuItem.DropDownItems.Add(tsmi);
			}
			if (editUserMenuItem.DropDownItems.Count == 0)
				editUserMenuItem.DropDownItems.Add("None");
		}

		private void tsmi_Click(object sender, EventArgs e)
		{
			ToolStripMenuItem tsmi = (ToolStripMenuItem)sender;
			EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.UserRow
				ur = (EnterpriseDT.Net.FtpServer.Config.ConfigDataSet
					.UserRow)tsmi.Tag;
			((EnterpriseDT.Net.FtpServer.Manager.MainForm)this.ParentForm)
				.ShowUserConfig(ur.UserID);
		}

		/// <summary>
		/// Items 0 and 1 ("New user..." and its separator) are kept. Every older user entry after
		/// them is removed before the list is rebuilt.
		/// </summary>
		private void addUserMenuItem_DropDownOpening(object sender, EventArgs e)
		{
			while (this.addUserMenuItem.DropDownItems.Count > 2)
				this.addUserMenuItem.DropDownItems.RemoveAt(2);
			foreach (DataRowView drv in this.userBindingSource)
			{	
				EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.UserRow
					ur = (EnterpriseDT.Net.FtpServer.Config.ConfigDataSet
						.UserRow)drv.Row;
				bool found = false;
				// A linear scan of the site's links, comparing UserRow references, so only users
				// not yet linked to this site are offered.
				foreach (DataRowView drv2 in this.siteUserBindingSource) 
				{
					EnterpriseDT
						.Net
						.FtpServer
						.Config.ConfigDataSet.SiteUserRow sur 
						= (EnterpriseDT.Net.FtpServer.Config.ConfigDataSet
							.SiteUserRow)drv2.Row;
					if (sur.UserRow == ur)
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					ToolStripMenuItem tsmi 
						= new ToolStripMenuItem(ur.UserName);
					tsmi.Tag = ur;
					tsmi.Click += new EventHandler(addTSMI_Click);
					addUserMenuItem.DropDownItems.Add(tsmi);
				}
			}
			if (addUserMenuItem.DropDownItems.Count == 0)
				addUserMenuItem.DropDownItems.Add("None");
		}

		/// <summary>
		/// Each item carries its SiteUserRow rather than the user, so removeTSMI_Click deletes only
		/// the link.
		/// </summary>
		private void removeUserMenuItem_DropDownOpening(object sender, EventArgs e)
		{
			removeUserMenuItem.DropDownItems.Clear();
			foreach (DataRowView drv in this.siteUserBindingSource)
			{	
				EnterpriseDT
					.Net
					.FtpServer
					.Config
					.ConfigDataSet
					.SiteUserRow sur = (EnterpriseDT.Net.FtpServer.Config
						.ConfigDataSet.SiteUserRow)drv.Row;
				ToolStripMenuItem tsmi 
					= new ToolStripMenuItem(sur.UserRow.UserName);
				tsmi.Tag = sur;
				tsmi.Click += new EventHandler(removeTSMI_Click);
				removeUserMenuItem.DropDownItems.Add(tsmi);
			}
			if (removeUserMenuItem.DropDownItems.Count == 0)
				removeUserMenuItem.DropDownItems.Add("None");
		}

		/// <summary>
		/// Adds the user of the clicked item to this site.
		/// </summary>
		private void addTSMI_Click(object sender, EventArgs e)
		{
			AddSiteUser((EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.UserRow)((ToolStripMenuItem)sender).Tag);
		}

		/// <summary>
		/// Adds the user dragged onto the control ("User:" and its ID) to this site.
		/// </summary>
		private void SiteControl_DragDrop(object sender, DragEventArgs e)
		{
			// The text after "User:" is parsed as a Guid. FindByUserID gives null when no user has
			// that ID, and AddSiteUser then does nothing.
			string userID = GetDraggedUser(e.Data);
			if (userID != null)
				AddSiteUser(this.configDataSet.User.FindByUserID(new Guid(userID)));
		}

		/// <summary>
		/// Ignores a null user and any user already linked. The FindBySiteIDUserID check keeps one
		/// link per site and user pair, so repeated drops of the same user add nothing.
		/// </summary>
		private void AddSiteUser(EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.UserRow user)
		{
			if (user != null && this.configDataSet.SiteUser.FindBySiteIDUserID(this.CurrentSite.SiteID, user.UserID) == null)
				this.configDataSet.SiteUser.AddSiteUserRow(this.CurrentSite, user, DateTime.Now, DateTime.Now, null);
		}

		private void removeTSMI_Click(object sender, EventArgs e)
		{
			ToolStripMenuItem tsmi = (ToolStripMenuItem)sender;
			EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.SiteUserRow
				sur = (EnterpriseDT.Net.FtpServer.Config.ConfigDataSet
					.SiteUserRow)tsmi.Tag;
			// Marks the link row deleted. The User row itself and that user's links to other sites
			// stay.
			sur.Delete();
		}

		/// <summary>
		/// Hands the current SiteID to the parent MainForm's AddUser. It assumes the control is
		/// hosted on a MainForm, as do the other ParentForm casts.
		/// </summary>
		private void newSiteMenuItem_Click(object sender, EventArgs e)
		{
			((EnterpriseDT.Net.FtpServer.Manager.MainForm)this.ParentForm)
				.AddUser(this.CurrentSite.SiteID);
		}

		/// <summary>
		/// colUserID has a field name but is never made visible. It stays a hidden carrier of the
		/// focused link's UserID for the click on the name link.
		/// </summary>
		private void userEdit_MouseDown(object sender, MouseEventArgs e)
		{
			((EnterpriseDT.Net.FtpServer.Manager.MainForm)this.ParentForm)
				.ShowUserConfig((Guid)this.userView.GetFocusedRowCellValue(
				this.colUserID));
		}

		/// <summary>
		/// Both this handler and the "Edit site" menu item open the same site settings through the
		/// parent form.
		/// </summary>
		private void siteNameLabel_DoubleClick(object sender, EventArgs e)
		{
			((EnterpriseDT.Net.FtpServer.Manager.MainForm)this.ParentForm)
				.ShowSiteConfig(this.CurrentSite.SiteID);
		}

		private void editSiteToolStripMenuItem_Click(object sender, EventArgs e)
		{
			((EnterpriseDT.Net.FtpServer.Manager.MainForm)this.ParentForm)
				.ShowSiteConfig(this.CurrentSite.SiteID);
		}

		/// <summary>
		/// components holds the binding sources, image list and context menu created with it in
		/// InitializeComponent.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the layout. It chains siteUserBindingSource onto siteBindingSource, binds the
		/// FTP, FTPS and SFTP check boxes to the site's enabled flags (SFTP stays hidden), and sets
		/// AllowDrop so the drag handlers receive user drops.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SiteControl));
			this.siteIcon = new System.Windows.Forms.PictureBox();
			this.machineName = new DevExpress.XtraEditors.TextEdit();
			this.siteBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
			this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
			this.gridControl1 = new DevExpress.XtraGrid.GridControl();
			this.siteUserBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.userView = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.colName = new DevExpress.XtraGrid.Columns.GridColumn();
			this.userEdit = new DevExpress.XtraEditors.Repository.RepositoryItemHyperLinkEdit();
			this.colUserID = new DevExpress.XtraGrid.Columns.GridColumn();
			this.gridView2 = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.menuButton = new DevExpress.XtraEditors.SimpleButton();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.checkEdit3 = new DevExpress.XtraEditors.CheckEdit();
			this.checkEdit2 = new DevExpress.XtraEditors.CheckEdit();
			this.checkEdit1 = new DevExpress.XtraEditors.CheckEdit();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.deleteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.editSiteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.editUserMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.dummyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addUserMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.newSiteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
			this.removeUserMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.dummyToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
			this.userBindingSource = new System.Windows.Forms.BindingSource(this.components);
			((System.ComponentModel.ISupportInitialize)(this.siteIcon)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.machineName.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
			this.panelControl1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.siteUserBindingSource)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.userView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.userEdit)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.checkEdit3.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.checkEdit2.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.checkEdit1.Properties)).BeginInit();
			this.contextMenuStrip1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.userBindingSource)).BeginInit();
			this.SuspendLayout();
			// 
			// siteIcon
			// 
			this.siteIcon.Image = ((System.Drawing.Image)(resources.GetObject("siteIcon.Image")));
			this.siteIcon.Location = new System.Drawing.Point(5, 5);
			this.siteIcon.Name = "siteIcon";
			this.siteIcon.Size = new System.Drawing.Size(41, 39);
			this.siteIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.siteIcon.TabIndex = 9;
			this.siteIcon.TabStop = false;
			this.siteIcon.DoubleClick += new System.EventHandler(this.siteNameLabel_DoubleClick);
			this.siteIcon.MouseLeave += new System.EventHandler(this.siteIcon_MouseLeave);
			this.siteIcon.MouseMove += new System.Windows.Forms.MouseEventHandler(this.siteIcon_MouseMove);
			this.siteIcon.MouseDown += new System.Windows.Forms.MouseEventHandler(this.siteIcon_MouseDown);
			this.siteIcon.MouseUp += new System.Windows.Forms.MouseEventHandler(this.siteIcon_MouseUp);
			// 
			// machineName
			// 
			this.machineName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.machineName.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.siteBindingSource, "Name", true));
			this.machineName.Location = new System.Drawing.Point(52, 5);
			this.machineName.Name = "machineName";
			this.machineName.Size = new System.Drawing.Size(75, 20);
			this.machineName.TabIndex = 15;
			// 
			// siteBindingSource
			// 
			this.siteBindingSource.DataMember = "Site";
			this.siteBindingSource.DataSource = new EnterpriseDT.Net.FtpServer.Config.ConfigDataSet();
			this.siteBindingSource.Sort = "Name";
			// 
			// panelControl1
			// 
			this.panelControl1.Appearance.BackColor = System.Drawing.Color.LightGray;
			this.panelControl1.Appearance.BackColor2 = System.Drawing.Color.Gray;
			this.panelControl1.Appearance.Options.UseBackColor = true;
			this.panelControl1.Controls.Add(this.labelControl2);
			this.panelControl1.Controls.Add(this.gridControl1);
			this.panelControl1.Controls.Add(this.menuButton);
			this.panelControl1.Controls.Add(this.checkEdit3);
			this.panelControl1.Controls.Add(this.checkEdit2);
			this.panelControl1.Controls.Add(this.checkEdit1);
			this.panelControl1.Controls.Add(this.siteIcon);
			this.panelControl1.Controls.Add(this.machineName);
			this.panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelControl1.Location = new System.Drawing.Point(0, 0);
			this.panelControl1.LookAndFeel.UseDefaultLookAndFeel = false;
			this.panelControl1.Name = "panelControl1";
			this.panelControl1.Size = new System.Drawing.Size(160, 104);
			this.panelControl1.TabIndex = 16;
			// 
			// labelControl2
			// 
			this.labelControl2.Location = new System.Drawing.Point(53, 26);
			this.labelControl2.Name = "labelControl2";
			this.labelControl2.Size = new System.Drawing.Size(31, 13);
			this.labelControl2.TabIndex = 20;
			this.labelControl2.Text = "Users:";
			// 
			// gridControl1
			// 
			this.gridControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.gridControl1.DataSource = this.siteUserBindingSource;
			this.gridControl1.EmbeddedNavigator.Name = "";
			this.gridControl1.Location = new System.Drawing.Point(52, 39);
			this.gridControl1.MainView = this.userView;
			this.gridControl1.Name = "gridControl1";
			this.gridControl1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
				this.userEdit});
			this.gridControl1.Size = new System.Drawing.Size(103, 60);
			this.gridControl1.TabIndex = 19;
			this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
				this.userView,
				this.gridView2});
			// 
			// siteUserBindingSource
			// 
			this.siteUserBindingSource.DataMember = "FK_Site_SiteUser";
			this.siteUserBindingSource.DataSource = this.siteBindingSource;
			// 
			// userView
			// 
			this.userView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
				this.colName,
				this.colUserID});
			this.userView.GridControl = this.gridControl1;
			this.userView.Name = "userView";
			this.userView.OptionsView.ShowColumnHeaders = false;
			this.userView.OptionsView.ShowDetailButtons = false;
			this.userView.OptionsView.ShowGroupPanel = false;
			this.userView.OptionsView.ShowHorzLines = false;
			this.userView.OptionsView.ShowIndicator = false;
			this.userView.OptionsView.ShowVertLines = false;
			this.userView.CustomUnboundColumnData += new DevExpress.XtraGrid.Views.Base.CustomColumnDataEventHandler(this.userView_CustomUnboundColumnData);
			// 
			// colName
			// 
			this.colName.Caption = "colName";
			this.colName.ColumnEdit = this.userEdit;
			this.colName.FieldName = "gridColumn1";
			this.colName.Name = "colName";
			this.colName.UnboundType = DevExpress.Data.UnboundColumnType.String;
			this.colName.Visible = true;
			this.colName.VisibleIndex = 0;
			// 
			// userEdit
			// 
			this.userEdit.AutoHeight = false;
			this.userEdit.Name = "userEdit";
			this.userEdit.MouseDown += new System.Windows.Forms.MouseEventHandler(this.userEdit_MouseDown);
			// 
			// colUserID
			// 
			this.colUserID.Caption = "gridColumn1";
			this.colUserID.FieldName = "UserID";
			this.colUserID.Name = "colUserID";
			// 
			// gridView2
			// 
			this.gridView2.GridControl = this.gridControl1;
			this.gridView2.Name = "gridView2";
			// 
			// menuButton
			// 
			this.menuButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.menuButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.menuButton.ImageAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.menuButton.ImageIndex = 0;
			this.menuButton.ImageList = this.imageList1;
			this.menuButton.Location = new System.Drawing.Point(133, 4);
			this.menuButton.Name = "menuButton";
			this.menuButton.Size = new System.Drawing.Size(22, 22);
			this.menuButton.TabIndex = 17;
			this.menuButton.Click += new System.EventHandler(this.menuButton_Click);
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.White;
			this.imageList1.Images.SetKeyName(0, "menu.gif");
			// 
			// checkEdit3
			// 
			this.checkEdit3.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.siteBindingSource, "SFTPEnabled", true));
			this.checkEdit3.Location = new System.Drawing.Point(3, 80);
			this.checkEdit3.Name = "checkEdit3";
			this.checkEdit3.Properties.Caption = "SFTP";
			this.checkEdit3.Size = new System.Drawing.Size(47, 19);
			this.checkEdit3.TabIndex = 18;
			this.checkEdit3.Visible = false;
			// 
			// checkEdit2
			// 
			this.checkEdit2.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.siteBindingSource, "FTPSEnabled", true));
			this.checkEdit2.Location = new System.Drawing.Point(3, 64);
			this.checkEdit2.Name = "checkEdit2";
			this.checkEdit2.Properties.Caption = "FTPS";
			this.checkEdit2.Size = new System.Drawing.Size(47, 19);
			this.checkEdit2.TabIndex = 17;
			// 
			// checkEdit1
			// 
			this.checkEdit1.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.siteBindingSource, "FTPEnabled", true));
			this.checkEdit1.Location = new System.Drawing.Point(3, 48);
			this.checkEdit1.Name = "checkEdit1";
			this.checkEdit1.Properties.Caption = "FTP";
			this.checkEdit1.Size = new System.Drawing.Size(47, 19);
			this.checkEdit1.TabIndex = 16;
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.deleteMenuItem,
				this.editSiteToolStripMenuItem,
				this.toolStripMenuItem1,
				this.editUserMenuItem,
				this.addUserMenuItem,
				this.removeUserMenuItem});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(138, 120);
			// 
			// deleteMenuItem
			// 
			this.deleteMenuItem.Name = "deleteMenuItem";
			this.deleteMenuItem.Size = new System.Drawing.Size(137, 22);
			this.deleteMenuItem.Text = "Delete site";
			this.deleteMenuItem.Click += new System.EventHandler(this.deleteMenuItem_Click);
			// 
			// editSiteToolStripMenuItem
			// 
			this.editSiteToolStripMenuItem.Name = "editSiteToolStripMenuItem";
			this.editSiteToolStripMenuItem.Size = new System.Drawing.Size(137, 22);
			this.editSiteToolStripMenuItem.Text = "Edit site";
			this.editSiteToolStripMenuItem.Click += new System.EventHandler(this.editSiteToolStripMenuItem_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(134, 6);
			// 
			// editUserMenuItem
			// 
			this.editUserMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.dummyToolStripMenuItem});
			this.editUserMenuItem.Name = "editUserMenuItem";
			this.editUserMenuItem.Size = new System.Drawing.Size(137, 22);
			this.editUserMenuItem.Text = "Edit user";
			this.editUserMenuItem.DropDownOpening += new System.EventHandler(this.editUserMenuItem_DropDownOpening);
			// 
			// dummyToolStripMenuItem
			// 
			this.dummyToolStripMenuItem.Name = "dummyToolStripMenuItem";
			this.dummyToolStripMenuItem.Size = new System.Drawing.Size(109, 22);
			this.dummyToolStripMenuItem.Text = "Dummy";
			// 
			// addUserMenuItem
			// 
			this.addUserMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.newSiteMenuItem,
				this.toolStripMenuItem3});
			this.addUserMenuItem.Name = "addUserMenuItem";
			this.addUserMenuItem.Size = new System.Drawing.Size(137, 22);
			this.addUserMenuItem.Text = "Add user";
			this.addUserMenuItem.DropDownOpening += new System.EventHandler(this.addUserMenuItem_DropDownOpening);
			// 
			// newSiteMenuItem
			// 
			this.newSiteMenuItem.Name = "newSiteMenuItem";
			this.newSiteMenuItem.Size = new System.Drawing.Size(131, 22);
			this.newSiteMenuItem.Text = "New user...";
			this.newSiteMenuItem.Click += new System.EventHandler(this.newSiteMenuItem_Click);
			// 
			// toolStripMenuItem3
			// 
			this.toolStripMenuItem3.Name = "toolStripMenuItem3";
			this.toolStripMenuItem3.Size = new System.Drawing.Size(128, 6);
			// 
			// removeUserMenuItem
			// 
			this.removeUserMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.dummyToolStripMenuItem2});
			this.removeUserMenuItem.Name = "removeUserMenuItem";
			this.removeUserMenuItem.Size = new System.Drawing.Size(137, 22);
			this.removeUserMenuItem.Text = "Remove user";
			this.removeUserMenuItem.DropDownOpening += new System.EventHandler(this.removeUserMenuItem_DropDownOpening);
			// 
			// dummyToolStripMenuItem2
			// 
			this.dummyToolStripMenuItem2.Name = "dummyToolStripMenuItem2";
			this.dummyToolStripMenuItem2.Size = new System.Drawing.Size(109, 22);
			this.dummyToolStripMenuItem2.Text = "Dummy";
			// 
			// userBindingSource
			// 
			this.userBindingSource.DataMember = "User";
			this.userBindingSource.DataSource = new EnterpriseDT.Net.FtpServer.Config.ConfigDataSet();
			// 
			// SiteControl
			// 
			this.AllowDrop = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.panelControl1);
			this.Name = "SiteControl";
			this.Size = new System.Drawing.Size(160, 104);
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.SiteControl_DragDrop);
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this.SiteControl_DragEnter);
			((System.ComponentModel.ISupportInitialize)(this.siteIcon)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.machineName.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.siteBindingSource)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
			this.panelControl1.ResumeLayout(false);
			this.panelControl1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.siteUserBindingSource)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.userView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.userEdit)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.checkEdit3.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.checkEdit2.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.checkEdit1.Properties)).EndInit();
			this.contextMenuStrip1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.userBindingSource)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
