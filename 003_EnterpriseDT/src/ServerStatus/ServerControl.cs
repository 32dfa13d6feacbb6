/*
 * A WinForms user control that shows one Server row of a config dataset: its name, its machine
 * name, a running/stopped icon, a start/stop button and the sites linked to that server. A
 * BackgroundWorker checks the service status. It is started when the current row changes, when
 * Enter or Tab is pressed in the machine name box, and on each timer tick; its completion handler
 * then sets the icon, status text, button state and timer interval. While the InstanceHolder
 * singleton reports embedded, no service checks run and the control shows "Embedded". The context
 * menu's site drop-downs are rebuilt from the binding sources each time they open, and sites can
 * also be linked by dropping text of the form "Site:<id>".
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using System.ServiceProcess;


namespace ServerStatus
{
	/// <summary>
	/// Control to show server details
	/// </summary>
	internal class ServerControl : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Written by bwInstalled_DoWork on the worker thread and read by
		/// bwInstalled_RunWorkerCompleted on the UI thread; together they describe the last machine
		/// checked.
		/// </summary>
		private System.ServiceProcess.ServiceControllerStatus serviceStatus;
		private bool bIsInstalled = false;

		/// <summary>
		/// Kept by SetDataSet so new ServerSite rows can be added to the same dataset the binding
		/// sources show.
		/// </summary>
		private EnterpriseDT.Net.FtpServer.Config.ConfigDataSet dataSet;
		/// <summary>
		/// Designer positions captured in the constructor, so SetDetailsVisible can restore the
		/// expanded layout after collapsing it.
		/// </summary>
		private System.Drawing.Point startStopLoc;
		private System.Drawing.Point menuLoc;
		private int bottomGap;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.PictureBox serverOnIcon;
		private DevExpress.XtraEditors.SimpleButton startStop;
		private DevExpress.XtraEditors.PanelControl panelControl1;
		private DevExpress.XtraGrid.GridControl siteGrid;
		private DevExpress.XtraGrid.Views.Grid.GridView dataView;
		private DevExpress.XtraEditors.LabelControl siteLabel;
		private System.Windows.Forms.BindingSource dataSetBindingSource;
		private System.Windows.Forms.BindingSource serverSiteBindingSource;
		private DevExpress.XtraGrid.Columns.GridColumn colSiteName;
		private DevExpress.XtraEditors.LabelControl labelControl1;
		private DevExpress.XtraEditors.LabelControl status;
		private DevExpress.XtraGrid.Columns.GridColumn colSiteID;
		private System.Windows.Forms.PictureBox serverOffIcon;
		/// <summary>
		/// Its MachineName is the machine a status check should target; completed checks for any
		/// other name are discarded and rerun.
		/// </summary>
		private System.ServiceProcess.ServiceController serviceController;
		private System.Windows.Forms.Timer refreshTimer;
		private System.ComponentModel.BackgroundWorker bwInstalled;
		private DevExpress.XtraEditors.Repository.RepositoryItemHyperLinkEdit siteEdit;
		private DevExpress.XtraEditors.TextEdit nameEdit;
		private DevExpress.XtraEditors.LabelControl machineNameLabel;
		private DevExpress.XtraEditors.SimpleButton menuButton;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem startStopMenuItem;
		private System.Windows.Forms.ToolStripMenuItem deleteMenuItem;
		private System.Windows.Forms.ToolStripMenuItem addSiteMenuItem;
		private System.Windows.Forms.ToolStripMenuItem editSiteMenuItem;
		private System.Windows.Forms.BindingSource bindingSourceSite;
		private System.Windows.Forms.ToolStripMenuItem newSiteMenuItem;
		private System.Windows.Forms.ToolStripMenuItem dummyToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem removeSiteMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem dummyToolStripMenuItem2;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
		private DevExpress.XtraEditors.TextEdit machineNameEdit;
		private System.Windows.Forms.ToolStripMenuItem startEmbeddedToolStripMenuItem;
		
		/// <summary>
		/// Create the server control
		/// </summary>
		public ServerControl()
		{
			InitializeComponent();
			
			// ensure the correct cursor is displayed
			serverOffIcon.Cursor = CursorResources.Cursors2.HandCursor;
			// Captured before SetDetailsVisible can move anything; with the designer sizes,
			// bottomGap = 160 - (127 + 22) = 11.
			startStopLoc = startStop.Location;
			menuLoc = menuButton.Location;
			bottomGap = Height - startStop.Bottom;
		}
		
		#region Properties
		/// <summary>
		/// Set the dataset
		/// </summary>
		public void SetDataSet(EnterpriseDT.Net.FtpServer.Config.ConfigDataSet value)
		{
			// Both binding sources now use the given dataset, replacing the empty ones made by the
			// designer; the change can raise CurrentChanged, which starts a status check.
			dataSetBindingSource.DataSource = dataSet = value;
			bindingSourceSite.DataSource = value;
		}
		
		/// <summary>
		/// The current position in the dataset.
		/// </summary>
		public int GetCurrentPosition()
		{
			return dataSetBindingSource.Position;
		}

		/// <summary>
		/// Set the current position in the dataset.
		/// </summary>
		public void SetCurrentPosition(int value)
		{
			if (GetCurrentPosition() >= 0)
			{
				dataSetBindingSource.Position = value; 

				startEmbeddedToolStripMenuItem.Visible = 
					GetCurrentServer().MachineName.Trim().ToLower() == Environment.MachineName.ToLower() ||
					GetCurrentServer().MachineName.Trim() == "127.0.0.1" ||
					GetCurrentServer().MachineName.Trim().ToLower() == "localhost";
			}
		}
		
		/// <summary>
		/// True iff sites list visible
		/// </summary>
		public bool IsSiteGridVisible()
		{
			return siteGrid.Visible;
		}

		/// <summary>
		/// Show or hide the sites list
		/// </summary>
		public void SetDetailsVisible(bool value)
		{
			// Expanded: restore the captured positions, giving Height 149 + 11 = 160 with the
			// designer values.
			if (value)
			{
				siteLabel.Visible = siteGrid.Visible = true;
				startStop.Location = startStopLoc;
				menuButton.Location = menuLoc;
				Height = startStop.Bottom + bottomGap;

			}
			else 
			{
				// Collapsed: the buttons move to where the site label was. Example:
				// menuButton.Left goes from 63 to 63 + (91 - 5) = 149, startStop.Left to 91, both
				// tops to 70, and Height = (21 + 100) + 11 = 132. A second call with false shifts
				// by zero, so it leaves the layout as it is.
				siteLabel.Visible = siteGrid.Visible = false;
				menuButton.Left += siteLabel.Left - startStop.Left;
				startStop.Left = siteLabel.Left;
				menuButton.Top = startStop.Top = siteLabel.Top;
				Height = serverOffIcon.Bottom + bottomGap;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Save any changes to machine name or name from refresh or view change,
		/// </summary>
		public void CommitEdit()
		{
			// Pushes pending text edits from the bound name and machine name boxes into the
			// current Server row.
			this.dataSetBindingSource.EndEdit();
		}

		/// <summary>
		/// Get the current server object.
		/// </summary>
		public EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.ServerRow GetCurrentServer()
		{
			// Needs a position of 0 or more; the callers check GetCurrentPosition first, because
			// index -1 is out of range for the binding source.
			DataRowView view = (DataRowView) this.dataSetBindingSource[this.GetCurrentPosition()];
			return (EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.ServerRow) view.Row;
		}
		
		/// <summary>
		/// Refresh this control - check if server is installed and if so get  
		/// its state.
		/// </summary>
		public void RefreshServiceStatus()
		{
			// The "(not set)" placeholder skips the status check entirely.
			if (GetCurrentServer().MachineName != "(not set)")
			{
				string  machineName = null;
		
				// Example: "  LocalHost " trims and lowercases to "localhost", so the local
				// machine name is used, as it is for an empty or blank entry.
				if (GetCurrentServer().MachineName.Trim().Length == 0 ||
					GetCurrentServer().MachineName.ToLower().Trim() == "localhost")
				{
					// Get the machine name from the .NET framework. If this is not 
					// specified the getter for MachineName returns ".".
					machineName = Environment.MachineName;
				}
				else
				{
					machineName = GetCurrentServer().MachineName;
				}
        
				// Machine name will be matched case sensitive which causes an error 
				// if "." or "localhost" is specified
				serviceController.MachineName = machineName;

				// The embedded state overrides the service: no worker is started and the button
				// offers Stop.
				if (Singletons.InstanceHolder.GetInstance().IsEmbedded())
				{
					SetStartStopEnabled(true, "Stop");
					serverOnIcon.BringToFront();
					status.Text = "Embedded";
				}
				else if (!bwInstalled.IsBusy)
				{
					machineNameEdit.Enabled = false;
					status.Text = "Checking...";
					bwInstalled.RunWorkerAsync(machineName);
				}
			}
		}

		/// <summary>
		/// Start/stop button event handler.
		/// </summary>
		private void startStop_Click(object sender, System.EventArgs e)
		{
			// Closes the embedded instance and shows it as stopped; the embedded item is enabled
			// again so it can be restarted.
			if (Singletons.InstanceHolder.GetInstance().IsEmbedded())
			{
				Singletons.InstanceHolder.GetInstance().Close();
				SetStartStopEnabled(true, "Start");
				serverOffIcon.BringToFront();
				status.Text = "Stopped";
				startEmbeddedToolStripMenuItem.Enabled = true;
			}
			else
			{
				// Refresh is needed so Status reflects the service now rather than a cached value.
				serviceController.Refresh();
				ServiceControllerStatus s = serviceController.Status;
				
				// Only the Stopped and Running states act; a click in any pending state does
				// nothing.
				if (s == ServiceControllerStatus.Stopped) 
				{
					// Pending configuration changes are saved before the service starts.
					ServerHost.AdminServerLink.GetInstance().SaveChanges();

					serviceController.Start();
					// The button stays disabled and the timer polls every 500 ms until the
					// completion handler sees Running or Stopped and re-enables it.
					SetStartStopEnabled(false, "Starting");
					refreshTimer.Interval = 500;
					startEmbeddedToolStripMenuItem.Enabled = false;
				}
				else if (s == ServiceControllerStatus.Running)
				{
					serviceController.Stop();
					SetStartStopEnabled(false, "Stopping");
					refreshTimer.Interval = 500;
					startEmbeddedToolStripMenuItem.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Fills the unbound site name column by following the ServerSite row to its parent Site
		/// row.
		/// </summary>
		private void dataGrid_CustomUnboundColumnData(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnDataEventArgs e)
		{
			EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.ServerSiteRow serverSiteRow 
				= (EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.ServerSiteRow) dataView.GetDataRow(e.RowHandle);
			e.Value = serverSiteRow.SiteRow.Name;
		}

		private void dataSetBindingSource_CurrentChanged(object sender, System.EventArgs e)
		{
			// CurrentChanged also fires when the list becomes empty, where GetCurrentServer would
			// fail.
			if (GetCurrentPosition() >= 0)
			{
				RefreshServiceStatus();
			}
		}

		/// <summary>
		/// Refresh - either to update icon, or to determine if server is installed.
		/// </summary>
		private void refreshTimer_Tick(object sender, System.EventArgs e)
		{
			// The interval changes with state: 1000 ms at start, 500 ms during a start or stop,
			// 5000 ms once settled, and 60000 ms when the service is not installed.
			if (Visible && !Singletons.InstanceHolder.GetInstance().IsEmbedded() && !bwInstalled.IsBusy)
			{
				bwInstalled.RunWorkerAsync(serviceController.MachineName);
			}
		}
		
		/// <summary>
		/// Called when this control needs to check the service status
		/// </summary>
		private void bwInstalled_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			// The checked machine name is returned so the completion handler can tell a stale
			// result from a current one.
			e.Result = e.Argument;
			try
			{
				// A separate controller is used per check, with the same service name and the
				// machine passed in. If reading Status throws for any reason (service missing,
				// machine unreachable), the catch reports the service as not installed.
				using (ServiceController controller = new ServiceController(serviceController.ServiceName, (string) e.Argument))
				{
					controller.Refresh();
					serviceStatus = controller.Status;
				}
				bIsInstalled = true;
			}
			catch
			{
				bIsInstalled = false;
			}
		}

		/// <summary>
		/// Called on the main thread when this control has determined the service 
		/// status.  Update the GUI appropriately.
		/// </summary>
		private void bwInstalled_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			// The machine name changed while this check ran, so the result is dropped and the
			// check is repeated for the new name without touching the UI.
			if ((string) e.Result != serviceController.MachineName)
			{
				bwInstalled.RunWorkerAsync(serviceController.MachineName);
				return;
			}

			machineNameEdit.Enabled = true;

			if (bIsInstalled)
			{
				status.Text = Util.InputFilter.GetFormattedEnumName(serviceStatus.ToString());

				if (serviceStatus == ServiceControllerStatus.Running)
				{
					serverOnIcon.BringToFront();
				}
				else
				{
					serverOffIcon.BringToFront();
				}

				// Re-enabling happens only while the button is disabled: after the designer
				// default, a start/stop click or a not-installed result. That restores the 5000 ms
				// interval once a transition settles.
				if (serviceStatus == ServiceControllerStatus.Running && !startStop.Enabled) 
				{
					SetStartStopEnabled(true, "Stop");
					refreshTimer.Interval = 5000;
				}
				
				if (serviceStatus == ServiceControllerStatus.Stopped && !startStop.Enabled) 
				{
					SetStartStopEnabled(true, "Start");
					refreshTimer.Interval = 5000;
				}
			}
			else
			{
				// A missing service disables starting and slows polling to once a minute.
				status.Text = "Not installed";
				SetStartStopEnabled(false, "Start");
				serverOffIcon.BringToFront();
				refreshTimer.Interval = 60000;
			}
		}

		/// <summary>
		/// Keeps the button and its menu item in step; the same string is used as the text of both.
		/// </summary>
		private void SetStartStopEnabled(bool bEnabled, string tooltip)
		{
			startStop.Enabled = startStopMenuItem.Enabled = bEnabled;
			startStop.Text = startStopMenuItem.Text = tooltip;
		}
		
		/// <summary>
		/// ParentForm must be a MainForm; the site is identified by the SiteID column of the
		/// focused grid row.
		/// </summary>
		private void siteGrid_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			((EnterpriseDT.Net.FtpServer.Manager.MainForm)ParentForm).ShowSiteConfig((System.Guid) dataView.GetFocusedRowCellValue(colSiteID));
		}

		private void nameEdit_Enter(object sender, System.EventArgs e)
		{
			nameEdit.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
			nameEdit.BackColor = Color.White;
		}

		private void nameEdit_Leave(object sender, System.EventArgs e)
		{
			// An empty name keeps the edit border, so the blank field stays visibly editable.
			if (nameEdit.Text.Trim() != "")
			{
				nameEdit.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
				nameEdit.BackColor = Color.Transparent;
			}
		}

		private void startStopMenuItem_Click(object sender, System.EventArgs e)
		{
			startStop_Click(sender, e);
		}

		private void startEmbeddedToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// Reset on the singleton switches to embedded mode; the UI is set as if a running
			// embedded server was confirmed.
			Singletons.InstanceHolder.GetInstance().Reset();
			SetStartStopEnabled(true, "Stop");
			serverOnIcon.BringToFront();
			status.Text = "Embedded";
			startEmbeddedToolStripMenuItem.Enabled = false;
		}

		private void menuButton_Click(object sender, System.EventArgs e)
		{
			// Menu button coordinates are panel-relative, and the panel fills this control at
			// (0,0), so PointToScreen on this control gives the button's top-right corner on
			// screen.
			contextMenuStrip.Show(PointToScreen(new Point(menuButton.Right, menuButton.Top)));
		}

		private void deleteMenuItem_Click(object sender, System.EventArgs e)
		{
			MessageBoxes.MessageDialog dialog = new MessageBoxes.MessageDialog();
			dialog.SetCaption("Deleting Server");
			dialog.SetText("Are you sure you want to delete this server?\nNote that site settings will not be lost.");
			dialog.SetIcon(System.Windows.Forms.MessageBoxIcon.Question);
			dialog.SetButtons(System.Windows.Forms.MessageBoxButtons.YesNo);
			if (dialog.Show(this) == DialogResult.Yes)
			{
				// Only the current Server row is removed, along with this control's view of its
				// site links.
				dataSetBindingSource.RemoveCurrent();
			}
		}

		private void removeSiteMenuItem_DropDownOpening(object sender, System.EventArgs e)
		{
			// The list is rebuilt on every opening so it matches the current server's links. Each
			// item carries its ServerSite row in Tag, and the "None" placeholder has no click
			// handler.
			removeSiteMenuItem.DropDownItems.Clear();
			foreach (DataRowView siteView in serverSiteBindingSource)
			{
				EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.ServerSiteRow serverSiteRow = (EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.ServerSiteRow) siteView.Row;
				ToolStripMenuItem menuItem = new ToolStripMenuItem(serverSiteRow.SiteRow.Name);
				menuItem.Tag = serverSiteRow;
				menuItem.Click += new EventHandler(RemoveSite);
				removeSiteMenuItem.DropDownItems.Add(menuItem);
			}

			if (removeSiteMenuItem.DropDownItems.Count == 0)
			{
				removeSiteMenuItem.DropDownItems.Add("None");
			}
		}

		private void RemoveSite(object sender, EventArgs e)
		{
			ToolStripMenuItem menuItem = (ToolStripMenuItem) sender;
			EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.ServerSiteRow serverSiteRow = (EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.ServerSiteRow) menuItem.Tag;
			// Marks only the link row deleted; the Site row itself is left in the dataset.
			serverSiteRow.Delete();
		}

		private void addSiteMenuItem_DropDownOpening(object sender, EventArgs e)
		{
			// The first two items are the fixed "New site..." entry and the separator from the
			// designer.
			while (addSiteMenuItem.DropDownItems.Count > 2)
			{
				// Remove all but New site... and -
				addSiteMenuItem.DropDownItems.RemoveAt(2);
			}
			
			// Lists only sites not yet linked to the current server. The check compares every Site
			// row against every link row.
			foreach (DataRowView siteView in bindingSourceSite)
			{
				EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.SiteRow siteRow = (EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.SiteRow) siteView.Row;
				bool bExists = false;

				// Check if exists already
				foreach (DataRowView serverSiteView in serverSiteBindingSource)
				{
					EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.ServerSiteRow serverSiteRow = (EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.ServerSiteRow) serverSiteView.Row;
					if (serverSiteRow.SiteRow == siteRow)
					{
						bExists = true;
						break;
					}
				}

				if (!bExists)
				{
					ToolStripMenuItem menuItem = new ToolStripMenuItem(siteRow.Name);
					menuItem.Tag = siteRow;
					menuItem.Click += new EventHandler(MenuItem_Click);
					addSiteMenuItem.DropDownItems.Add(menuItem);
				}
			}

			if (addSiteMenuItem.DropDownItems.Count == 0)
			{
				addSiteMenuItem.DropDownItems.Add("None");
			}
		}

		private void MenuItem_Click(object sender, EventArgs e)
		{
			ToolStripMenuItem menuItem = (ToolStripMenuItem) sender;
			EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.SiteRow siteRow = (EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.SiteRow) menuItem.Tag;
			// Both timestamps are set to now and the last two fields to null; the drop-down offers
			// only unlinked sites, which prevents duplicate links.
			dataSet.ServerSite.AddServerSiteRow(GetCurrentServer(), siteRow, DateTime.Now, DateTime.Now, null, null);
		}

		private void editSiteMenuItem_DropDownOpening(object sender, EventArgs e)
		{
			editSiteMenuItem.DropDownItems.Clear();
			foreach (DataRowView siteView in serverSiteBindingSource)
			{
				EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.ServerSiteRow serverSiteRow = (EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.ServerSiteRow) siteView.Row;
				ToolStripMenuItem menuItem = new ToolStripMenuItem(serverSiteRow.SiteRow.Name);
				// Tag holds the Site row, not the link row, because EditSite needs the SiteID.
				menuItem.Tag = serverSiteRow.SiteRow;
				menuItem.Click += new EventHandler(EditSite);
				editSiteMenuItem.DropDownItems.Add(menuItem);
			}

			if (editSiteMenuItem.DropDownItems.Count == 0)
			{
				editSiteMenuItem.DropDownItems.Add("None");
			}
		}
		
		private void EditSite(object sender, EventArgs e)
		{
			ToolStripMenuItem menuItem = (ToolStripMenuItem) sender;
			EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.SiteRow siteRow = (EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.SiteRow) menuItem.Tag;
			((EnterpriseDT.Net.FtpServer.Manager.MainForm)ParentForm).ShowSiteConfig(siteRow.SiteID);
		}

		private void newSiteMenuItem_Click(object sender, EventArgs e)
		{
			((EnterpriseDT.Net.FtpServer.Manager.MainForm) ParentForm).AddSite(GetCurrentServer().ServerID);
		}

		private void ServerControl_DragEnter(object sender, DragEventArgs e)
		{
			// These handlers are wired to both the control and the site grid, and they accept only
			// text payloads that start with "Site:".
			e.Effect = GetSiteID(e.Data) != null ? DragDropEffects.Link : DragDropEffects.None;
		}

		private void ServerControl_DragDrop(object sender, DragEventArgs e)
		{
			string siteID = GetSiteID(e.Data);
			if (siteID != null)
			{
				// The drop is ignored when the link already exists. new Guid throws if the text
				// after "Site:" is not in a GUID format.
				string filter = string.Format("ServerID='{0}' AND SiteID='{1}'", GetCurrentServer().ServerID, siteID);
				if (dataSet.ServerSite.Select(filter).Length == 0)
				{
					EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.SiteRow siteRow = dataSet.Site.FindBySiteID(new Guid(siteID));
					dataSet.ServerSite.AddServerSiteRow(GetCurrentServer(), siteRow, DateTime.Now, DateTime.Now, null, null);
				}
			}
		}

		private string GetSiteID(IDataObject data)
		{
			// Example: "Site:X" returns "X"; non-text data or other text returns null.
			string text = (string) data.GetData(DataFormats.Text);
			if (text != null && text.StartsWith("Site:"))
			{
				return text.Substring("Site:".Length);
			}

			return null;
		}

		private void machineNameEdit_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Tab)
			{
				// Commits the typed machine name first, so RefreshServiceStatus reads and checks
				// the new value.
				dataSetBindingSource.EndEdit();
				RefreshServiceStatus();
				// Focus on something else, to avoid "Collection was modified exception"
				menuButton.Focus();
			}
		}

		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The container owns the refresh timer, image list, context menu and the three binding
			// sources created with it.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Designer setup. The Server binding source is sorted by Name, and the ServerSite source
		/// is chained through the FK_Server_ServerSite relation so it follows the current server.
		/// The refresh timer starts enabled at 1000 ms.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServerControl));
			this.serverOnIcon = new System.Windows.Forms.PictureBox();
			this.startStop = new DevExpress.XtraEditors.SimpleButton();
			this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
			this.machineNameEdit = new DevExpress.XtraEditors.TextEdit();
			this.dataSetBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.menuButton = new DevExpress.XtraEditors.SimpleButton();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.machineNameLabel = new DevExpress.XtraEditors.LabelControl();
			this.nameEdit = new DevExpress.XtraEditors.TextEdit();
			this.serverOffIcon = new System.Windows.Forms.PictureBox();
			this.status = new DevExpress.XtraEditors.LabelControl();
			this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
			this.siteGrid = new DevExpress.XtraGrid.GridControl();
			this.serverSiteBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.dataView = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.colSiteName = new DevExpress.XtraGrid.Columns.GridColumn();
			this.siteEdit = new DevExpress.XtraEditors.Repository.RepositoryItemHyperLinkEdit();
			this.colSiteID = new DevExpress.XtraGrid.Columns.GridColumn();
			this.siteLabel = new DevExpress.XtraEditors.LabelControl();
			this.serviceController = new System.ServiceProcess.ServiceController();
			this.refreshTimer = new System.Windows.Forms.Timer(this.components);
			this.bwInstalled = new System.ComponentModel.BackgroundWorker();
			this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.startStopMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.startEmbeddedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.editSiteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.dummyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addSiteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.newSiteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
			this.removeSiteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.dummyToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
			this.bindingSourceSite = new System.Windows.Forms.BindingSource(this.components);
			((System.ComponentModel.ISupportInitialize)(this.serverOnIcon)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
			this.panelControl1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.machineNameEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.nameEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.serverOffIcon)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.siteGrid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.serverSiteBindingSource)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.siteEdit)).BeginInit();
			this.contextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// serverOnIcon
			// 
			this.serverOnIcon.Image = ((System.Drawing.Image)(resources.GetObject("serverOnIcon.Image")));
			this.serverOnIcon.Location = new System.Drawing.Point(5, 21);
			this.serverOnIcon.Name = "serverOnIcon";
			this.serverOnIcon.Size = new System.Drawing.Size(80, 100);
			this.serverOnIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.serverOnIcon.TabIndex = 0;
			this.serverOnIcon.TabStop = false;
			// 
			// startStop
			// 
			this.startStop.Enabled = false;
			this.startStop.Location = new System.Drawing.Point(5, 127);
			this.startStop.Name = "startStop";
			this.startStop.Size = new System.Drawing.Size(55, 22);
			this.startStop.TabIndex = 2;
			this.startStop.Text = "Start";
			this.startStop.Click += new System.EventHandler(this.startStop_Click);
			// 
			// panelControl1
			// 
			this.panelControl1.Controls.Add(this.machineNameEdit);
			this.panelControl1.Controls.Add(this.menuButton);
			this.panelControl1.Controls.Add(this.machineNameLabel);
			this.panelControl1.Controls.Add(this.nameEdit);
			this.panelControl1.Controls.Add(this.serverOffIcon);
			this.panelControl1.Controls.Add(this.status);
			this.panelControl1.Controls.Add(this.labelControl1);
			this.panelControl1.Controls.Add(this.siteGrid);
			this.panelControl1.Controls.Add(this.siteLabel);
			this.panelControl1.Controls.Add(this.serverOnIcon);
			this.panelControl1.Controls.Add(this.startStop);
			this.panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelControl1.Location = new System.Drawing.Point(0, 0);
			this.panelControl1.Name = "panelControl1";
			this.panelControl1.Size = new System.Drawing.Size(175, 160);
			this.panelControl1.TabIndex = 3;
			// 
			// machineNameEdit
			// 
			this.machineNameEdit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.machineNameEdit.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.dataSetBindingSource, "MachineName", true));
			this.machineNameEdit.Location = new System.Drawing.Point(91, 16);
			this.machineNameEdit.Name = "machineName";
			this.machineNameEdit.Size = new System.Drawing.Size(79, 20);
			this.machineNameEdit.TabIndex = 13;
			this.machineNameEdit.KeyUp += new System.Windows.Forms.KeyEventHandler(this.machineNameEdit_KeyUp);
			// 
			// dataSetBindingSource
			// 
			this.dataSetBindingSource.DataMember = "Server";
			this.dataSetBindingSource.DataSource = new EnterpriseDT.Net.FtpServer.Config.ConfigDataSet();
			this.dataSetBindingSource.Sort = "Name";
			this.dataSetBindingSource.CurrentChanged += new System.EventHandler(this.dataSetBindingSource_CurrentChanged);
			// 
			// menuButton
			// 
			this.menuButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.menuButton.ImageAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.menuButton.ImageIndex = 0;
			this.menuButton.ImageList = this.imageList1;
			this.menuButton.Location = new System.Drawing.Point(63, 127);
			this.menuButton.Name = "menuButton";
			this.menuButton.Size = new System.Drawing.Size(22, 22);
			this.menuButton.TabIndex = 3;
			this.menuButton.Click += new System.EventHandler(this.menuButton_Click);
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.White;
			this.imageList1.Images.SetKeyName(0, "menu.gif");
			// 
			// machineNameLabel
			// 
			this.machineNameLabel.Location = new System.Drawing.Point(91, 3);
			this.machineNameLabel.Name = "machineNameLabel";
			this.machineNameLabel.Size = new System.Drawing.Size(43, 13);
			this.machineNameLabel.TabIndex = 4;
			this.machineNameLabel.Text = "Machine:";
			// 
			// nameEdit
			// 
			this.nameEdit.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.dataSetBindingSource, "Name", true));
			this.nameEdit.Location = new System.Drawing.Point(0, 1);
			this.nameEdit.Name = "name";
			this.nameEdit.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.nameEdit.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
			this.nameEdit.Properties.Appearance.Options.UseBackColor = true;
			this.nameEdit.Properties.Appearance.Options.UseFont = true;
			this.nameEdit.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.nameEdit.Size = new System.Drawing.Size(85, 18);
			this.nameEdit.TabIndex = 1;
			this.nameEdit.TabStop = false;
			this.nameEdit.Leave += new System.EventHandler(this.nameEdit_Leave);
			this.nameEdit.Enter += new System.EventHandler(this.nameEdit_Enter);
			// 
			// serverOffIcon
			// 
			this.serverOffIcon.Image = ((System.Drawing.Image)(resources.GetObject("serverOffIcon.Image")));
			this.serverOffIcon.Location = new System.Drawing.Point(5, 21);
			this.serverOffIcon.Name = "serverOffIcon";
			this.serverOffIcon.Size = new System.Drawing.Size(80, 100);
			this.serverOffIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.serverOffIcon.TabIndex = 8;
			this.serverOffIcon.TabStop = false;
			// 
			// status
			// 
			this.status.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.status.Appearance.BackColor = System.Drawing.Color.White;
			this.status.Appearance.Options.UseBackColor = true;
			this.status.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.status.Enabled = false;
			this.status.Location = new System.Drawing.Point(91, 51);
			this.status.Name = "status";
			this.status.Padding = new System.Windows.Forms.Padding(2, 0, 0, 0);
			this.status.Size = new System.Drawing.Size(79, 16);
			this.status.TabIndex = 5;
			this.status.Text = "Checking..";
			// 
			// labelControl1
			// 
			this.labelControl1.Location = new System.Drawing.Point(91, 39);
			this.labelControl1.Name = "labelControl1";
			this.labelControl1.Size = new System.Drawing.Size(35, 13);
			this.labelControl1.TabIndex = 6;
			this.labelControl1.Text = "Status:";
			// 
			// siteGrid
			// 
			this.siteGrid.AllowDrop = true;
			this.siteGrid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.siteGrid.DataSource = this.serverSiteBindingSource;
			this.siteGrid.EmbeddedNavigator.Name = "";
			this.siteGrid.Location = new System.Drawing.Point(91, 83);
			this.siteGrid.MainView = this.dataView;
			this.siteGrid.Name = "siteGrid";
			this.siteGrid.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
				this.siteEdit});
			this.siteGrid.Size = new System.Drawing.Size(79, 67);
			this.siteGrid.TabIndex = 6;
			this.siteGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
				this.dataView});
			this.siteGrid.DragDrop += new System.Windows.Forms.DragEventHandler(this.ServerControl_DragDrop);
			this.siteGrid.DragEnter += new System.Windows.Forms.DragEventHandler(this.ServerControl_DragEnter);
			// 
			// serverSiteBindingSource
			// 
			this.serverSiteBindingSource.DataMember = "FK_Server_ServerSite";
			this.serverSiteBindingSource.DataSource = this.dataSetBindingSource;
			// 
			// dataView
			// 
			this.dataView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
				this.colSiteName,
				this.colSiteID});
			this.dataView.GridControl = this.siteGrid;
			this.dataView.Name = "gridView1";
			this.dataView.OptionsView.ShowColumnHeaders = false;
			this.dataView.OptionsView.ShowGroupPanel = false;
			this.dataView.OptionsView.ShowHorzLines = false;
			this.dataView.OptionsView.ShowIndicator = false;
			this.dataView.OptionsView.ShowVertLines = false;
			this.dataView.CustomUnboundColumnData += new DevExpress.XtraGrid.Views.Base.CustomColumnDataEventHandler(this.dataGrid_CustomUnboundColumnData);
			// 
			// colSiteName
			// 
			this.colSiteName.Caption = "SiteName";
			this.colSiteName.ColumnEdit = this.siteEdit;
			this.colSiteName.FieldName = "colSiteName";
			this.colSiteName.Name = "colSiteName";
			this.colSiteName.UnboundType = DevExpress.Data.UnboundColumnType.String;
			this.colSiteName.Visible = true;
			this.colSiteName.VisibleIndex = 0;
			this.colSiteName.Width = 24;
			// 
			// siteEdit
			// 
			this.siteEdit.AutoHeight = false;
			this.siteEdit.Name = "siteEdit";
			this.siteEdit.MouseDown += new System.Windows.Forms.MouseEventHandler(this.siteGrid_MouseDown);
			// 
			// colSiteID
			// 
			this.colSiteID.Caption = "siteID";
			this.colSiteID.FieldName = "SiteID";
			this.colSiteID.Name = "colSiteID";
			// 
			// siteLabel
			// 
			this.siteLabel.Location = new System.Drawing.Point(91, 70);
			this.siteLabel.Name = "siteLabel";
			this.siteLabel.Size = new System.Drawing.Size(27, 13);
			this.siteLabel.TabIndex = 3;
			this.siteLabel.Text = "Sites:";
			// 
			// serviceController
			// 
			this.serviceController.ServiceName = "CompleteFTP";
			// 
			// refreshTimer
			// 
			this.refreshTimer.Enabled = true;
			this.refreshTimer.Interval = 1000;
			this.refreshTimer.Tick += new System.EventHandler(this.refreshTimer_Tick);
			// 
			// bwInstalled
			// 
			this.bwInstalled.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwInstalled_DoWork);
			this.bwInstalled.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwInstalled_RunWorkerCompleted);
			// 
			// contextMenuStrip
			// 
			this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.startStopMenuItem,
				this.startEmbeddedToolStripMenuItem,
				this.deleteMenuItem,
				this.toolStripMenuItem1,
				this.editSiteMenuItem,
				this.addSiteMenuItem,
				this.removeSiteMenuItem});
			this.contextMenuStrip.Name = "contextMenuStrip1";
			this.contextMenuStrip.Size = new System.Drawing.Size(152, 142);
			// 
			// startStopMenuItem
			// 
			this.startStopMenuItem.Name = "startStopMenuItem";
			this.startStopMenuItem.Size = new System.Drawing.Size(151, 22);
			this.startStopMenuItem.Text = "Start Service";
			this.startStopMenuItem.Click += new System.EventHandler(this.startStopMenuItem_Click);
			// 
			// startEmbeddedToolStripMenuItem
			// 
			this.startEmbeddedToolStripMenuItem.Name = "startEmbeddedToolStripMenuItem";
			this.startEmbeddedToolStripMenuItem.Size = new System.Drawing.Size(151, 22);
			this.startEmbeddedToolStripMenuItem.Text = "Start Embedded";
			this.startEmbeddedToolStripMenuItem.Click += new System.EventHandler(this.startEmbeddedToolStripMenuItem_Click);
			// 
			// deleteMenuItem
			// 
			this.deleteMenuItem.Name = "deleteMenuItem";
			this.deleteMenuItem.Size = new System.Drawing.Size(151, 22);
			this.deleteMenuItem.Text = "Delete server";
			this.deleteMenuItem.Click += new System.EventHandler(this.deleteMenuItem_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(148, 6);
			// 
			// editSiteMenuItem
			// 
			this.editSiteMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.dummyToolStripMenuItem});
			this.editSiteMenuItem.Name = "editSiteMenuItem";
			this.editSiteMenuItem.Size = new System.Drawing.Size(151, 22);
			this.editSiteMenuItem.Text = "Edit site";
			this.editSiteMenuItem.DropDownOpening += new System.EventHandler(this.editSiteMenuItem_DropDownOpening);
			// 
			// dummyToolStripMenuItem
			// 
			this.dummyToolStripMenuItem.Name = "dummyToolStripMenuItem";
			this.dummyToolStripMenuItem.Size = new System.Drawing.Size(109, 22);
			this.dummyToolStripMenuItem.Text = "Dummy";
			// 
			// addSiteMenuItem
			// 
			this.addSiteMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.newSiteMenuItem,
				this.toolStripMenuItem3});
			this.addSiteMenuItem.Name = "addSiteMenuItem";
			this.addSiteMenuItem.Size = new System.Drawing.Size(151, 22);
			this.addSiteMenuItem.Text = "Add site";
			this.addSiteMenuItem.DropDownOpening += new System.EventHandler(this.addSiteMenuItem_DropDownOpening);
			// 
			// newSiteMenuItem
			// 
			this.newSiteMenuItem.Name = "newSiteMenuItem";
			this.newSiteMenuItem.Size = new System.Drawing.Size(127, 22);
			this.newSiteMenuItem.Text = "New site...";
			this.newSiteMenuItem.Click += new System.EventHandler(this.newSiteMenuItem_Click);
			// 
			// toolStripMenuItem3
			// 
			this.toolStripMenuItem3.Name = "toolStripMenuItem3";
			this.toolStripMenuItem3.Size = new System.Drawing.Size(124, 6);
			// 
			// removeSiteMenuItem
			// 
			this.removeSiteMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.dummyToolStripMenuItem2});
			this.removeSiteMenuItem.Name = "removeSiteMenuItem";
			this.removeSiteMenuItem.Size = new System.Drawing.Size(151, 22);
			this.removeSiteMenuItem.Text = "Remove site";
			this.removeSiteMenuItem.DropDownOpening += new System.EventHandler(this.removeSiteMenuItem_DropDownOpening);
			// 
			// dummyToolStripMenuItem2
			// 
			this.dummyToolStripMenuItem2.Name = "dummyToolStripMenuItem2";
			this.dummyToolStripMenuItem2.Size = new System.Drawing.Size(109, 22);
			this.dummyToolStripMenuItem2.Text = "Dummy";
			// 
			// bindingSourceSite
			// 
			this.bindingSourceSite.DataMember = "Site";
			this.bindingSourceSite.DataSource = new EnterpriseDT.Net.FtpServer.Config.ConfigDataSet();
			this.bindingSourceSite.Sort = "Name";
			// 
			// ServerControl
			// 
			this.AllowDrop = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.panelControl1);
			this.Name = "ServerControl";
			this.Size = new System.Drawing.Size(175, 160);
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.ServerControl_DragDrop);
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this.ServerControl_DragEnter);
			((System.ComponentModel.ISupportInitialize)(this.serverOnIcon)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
			this.panelControl1.ResumeLayout(false);
			this.panelControl1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.machineNameEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataSetBindingSource)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.nameEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.serverOffIcon)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.siteGrid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.serverSiteBindingSource)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.siteEdit)).EndInit();
			this.contextMenuStrip.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.bindingSourceSite)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
