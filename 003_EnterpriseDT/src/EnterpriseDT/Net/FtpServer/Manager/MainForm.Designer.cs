using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization.Formatters.Soap;
using System.IO;
using System.Reflection;
using System.Data;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Util.License;
using EnterpriseDT.Util;
using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Manager.View;
using EnterpriseDT.Net.FtpServer.Manager.View.Configuration;
using EnterpriseDT.Net.FtpServer.Manager.View.ControlPanel;
using EnterpriseDT.Net.FtpServer.Manager.View.Help;
using EnterpriseDT.Net.FtpServer.Properties;
using System.Text;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using System.ComponentModel.Design.Serialization;
using EnterpriseDT.Net.Ftp;
using System.ServiceProcess;
using DevExpress.XtraNavBar;
using DevExpress.Utils;
using DevExpress.Utils.Serializing;
using System.Collections.Generic;
using DevExpress.Utils.Menu;
using System.Text.RegularExpressions;
using Licensing;

namespace EnterpriseDT.Net.FtpServer.Manager {
	/// <summary>
	/// Main manager window hosting the navigation bar and the views.
	/// </summary>
	public partial class MainForm : DevExpress.XtraBars.Ribbon.RibbonForm {

		private FormWindowState prevState = FormWindowState.Normal;
		private bool serviceRunning = false;
		private string helpfile;
		private string ribbonOkInterfaceLabelMask;
		private bool isAvailable = false;
		private Edition edition;
		private bool checkForUpdate = false;

		private IContainer components;
		private NavBarControl mainNavBar;
		private NavBarGroup configGroup;
		private Panel viewContainer;
		private NavBarItem systemControlPanel;
		private NavBarItem siteManagement;
		private NavBarItem userManagement;
		private NavBarItem groupManagement;
		private NavBarItem fileManagement;
		private NavBarItem plugInManagement;
		private NavBarItem logMonitoring;
		private NavBarGroup reportGroup;
		private NavBarItem serverReporting;
		private NavBarItem siteReporting;
		private NavBarItem userReporting;
		private NavBarItem fileReporting;
		private NavBarItem plugInReporting;
		private NavBarItem generalReporting;
		private NavBarItem embed;
		private NavBarItem client;
		private PanelControl titlePanel;
		private DevExpress.XtraEditors.LabelControl titleLabel;
		private NotifyIcon trayIcon;
		private NavBarItem navBarItem1;
		private NavBarItem siteControlPanel;
		private NavBarItem switchInterface;
		private NavBarGroup debugGroup;
		private DevExpress.LookAndFeel.DefaultLookAndFeel defaultLookAndFeel1;
		private NavBarItem nodeTypeManagement;
		private System.Windows.Forms.Timer serviceTimer;
		private NavBarItem adminSettings;
		private DevExpress.XtraBars.Ribbon.RibbonControl ribbonControl1;
		private PanelControl menuPanel;
		private PanelControl controlPanel;
		private DevExpress.XtraEditors.SimpleButton saveConfig;
		private ImageList linkImages;
		private ImageList buttonImages;
		private ImageList categoryImages;
		private NavBarItem helpEditor;
		private HelpDataSet helpDataSet;
		private NavBarItem configScript;
		private NavBarItem connections;
		private DevExpress.XtraBars.Ribbon.RibbonStatusBar statusBar;
		private BarStaticItem connectionLabel;
		private NavBarItem licensing;
		private DevExpress.XtraEditors.PanelControl wait;
		private DevExpress.XtraEditors.LabelControl labelControl2;
		private ProgressBar progressBar1;
		private System.Windows.Forms.Timer launchTimeout;
		private NavBarItem security;
		private NavBarItem trigger;
		private Panel restrictedModePanel;
		private Label licenseWarning;
		private LinkLabel purchase;
		private BarEditItem contactSupportLink;
		private DevExpress.XtraEditors.Repository.RepositoryItemHyperLinkEdit contactSupport;
		private BarStaticItem trialDaysLeft;
		private LinkLabel statusControl;
		private Label statusLabel;
		private System.Windows.Forms.ToolTip toolTip;
		private BackgroundWorker updateChecker;
		private DevExpress.XtraEditors.Repository.RepositoryItemHyperLinkEdit updateCheck;
		private BarEditItem updateCheckLink;

		private Logger logger = Logger.GetLogger("MainForm");
		private Dictionary<Type, ViewBase> viewsLoaded = new Dictionary<Type, ViewBase>();
		private List<ViewBase> viewHistory = new List<ViewBase>();
		private int baseIndex = -1;
		private Dictionary<Type, string> viewTitles = new Dictionary<Type, string>();

		public MainForm() {

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			foreach (NavBarItem item in mainNavBar.Items) {
				if (item.Tag != null) {
					item.LinkClicked += new NavBarLinkEventHandler(NavBarClicked);
				}
			}

			string dir = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
			if (File.Exists(Path.Combine(dir, "help.xml"))) {
				helpfile = Path.Combine(dir, "help.xml");
			} else {
				helpfile = @"..\..\..\cftp\manager\src\View\Help\help.xml";
			}

			if (File.Exists(helpfile)) {
				try {
					helpDataSet.ReadXml(helpfile);
					helpDataSet.AcceptChanges();
				} catch (Exception ex) {
					MessageBoxes.MessageDialog.ShowError(this, "Help-file is corrupt", ex, logger);
				}
			}

			debugGroup.Visible = false;
			ApplyEdition(ServerHost.AdminServerLink.GetInstance().GetConfigData().ConfigEdition);

			foreach(NavBarItem item in mainNavBar.Items) {
				if (item.Tag != null) {
					Type t = Type.GetType(GetType().Namespace + ".View." + item.Tag);
					if (t == null) {
						throw new ApplicationException("Could not find view-class: " + GetType().Namespace + ".View." + item.Tag);
					}
					viewTitles[t] = item.Links[0].Group.Caption + " > " + item.Caption;
				}
			}
			ribbonOkInterfaceLabelMask = connectionLabel.Caption;
			ServerHost.AdminServerLink.GetInstance().ConfigRowChanged += new DataRowChangeEventHandler(ConfigDirty);
			wait.Visible = false;
			wait.SendToBack();
		}

		public HelpDataSet HelpData {
			get {
				return helpDataSet;
			}
		}

		public LabelControl TitleLabel {
			get {
				return titleLabel;
			}
		}

		internal Edition GetCurrentEdition() {
			return edition;
		}

		internal void ApplyEdition(Edition edition) {
			this.edition = edition;
			if (ActiveView != null) {
				ActiveView.SetEdition(edition);
			}

			trigger.Visible = edition >= Edition.Professional;
			groupManagement.Visible = edition >= Edition.Professional;
			switchInterface.Caption = "Edition: " + (edition == Edition.Professional ? "PRO" : "STD");

			DetectRestrictedMode();
			try {
				ActivationKeys.ActivationKeyReader license = ServerHost.AdminServerLink.GetInstance().GetConfigData().MachineServerRow.CreateLicenseValidator(ServerHost.AdminServerLink.GetInstance().GetConfigData().MachineID);
				if (license != null && license.IsTrial()) {
					DateTime expiry = license.ExpiryDate();
					TimeSpan diff = expiry.Date - DateTime.Today;
					int daysLeft = diff.Days;
					if (daysLeft < 0)
						daysLeft = 0;
					trialDaysLeft.Caption = daysLeft + " " + (daysLeft == 1 ? "day" : "days") + " left in trial";
					trialDaysLeft.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
				} else {
					trialDaysLeft.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
				}
			} catch {
			}
		}

		/// <summary>
		/// Upgrade from standard to professional edition or vice versa
		/// </summary>
		private void SwitchEdition(object sender, NavBarLinkEventArgs e) {
			edition = edition == Edition.Standard ? Edition.Professional : Edition.Standard;
			ApplyEdition(edition);
		}

		private void NavBarClicked(object sender, NavBarLinkEventArgs e) {
			if (e.Link.Item.Tag == null) {
				MessageBoxes.MessageDialog.ShowMessage(this, "No view defined for link " + e.Link.Caption, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			string viewClass = GetType().Namespace + ".View." + e.Link.Item.Tag;
			SetView(Type.GetType(viewClass));
		}

		private string SelectedView {
			get {
				if (viewContainer.Controls.Count > 0) {
					return viewContainer.Controls[0].GetType().FullName;
				} else {
					return null;
				}
			}
		}

		private void GoBack(int idx) {
			baseIndex = idx;
			ShowView(viewHistory[idx].GetType().FullName);
		}

		private void SetView(Type t) {

			string previousSelected = SelectedView;
			ShowView(t.FullName);
			baseIndex = baseIndex + 1;
			if (baseIndex < viewHistory.Count && SelectedView != previousSelected) {
				while (viewHistory.Count > baseIndex) {
					viewHistory.RemoveAt(viewHistory.Count - 1);
				}
			}
			if (baseIndex >= viewHistory.Count) {
				viewHistory.Add(ActiveView);
			}
		}

		private void ShowView(string tName) {
			if (tName == SelectedView) {
				return;
			}

			try {
				Type t = Type.GetType(tName);
				if (t == null) {
					MessageBoxes.MessageDialog.ShowMessage(this, "View not implemented: " + tName, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

				if (ActiveView != null && !ActiveView.HideView()) {
					return;
				}

				if (!viewsLoaded.ContainsKey(t)) {
					ViewBase newView = (ViewBase)Activator.CreateInstance(t);
					viewsLoaded[t] = newView;
					newView.OwnerForm = this;
					newView.SetDataSources();
				}

				ViewBase view = viewsLoaded[t];
				try {
					view.Busy = true;

					if (view.OpenView()) {
						view.SetEdition(edition);
						view.Dock = DockStyle.Fill;

						viewContainer.Controls.Clear();
						viewContainer.Controls.Add(view);

						titleLabel.Text = viewTitles[t];
						NavBringsTypeForward(t);
					}
				} finally {
					view.Busy = false;
				}
			} catch (Exception ex) {
				MessageBoxes.MessageDialog.ShowException(this, ex, logger);
			}
		}

		private void NavBringsTypeForward(Type t) {
			try {
				foreach (NavBarItem item in mainNavBar.Items) {
					if (item.Tag != null) {
						string tname = GetType().Namespace + ".View." + item.Tag;
						if (t.FullName == tname) {
							if (mainNavBar.SelectedLink == item.Links[0])
								break;
							mainNavBar.SelectedLink = item.Links[0];
							break;
						}
					}
				}
			} catch {
			}
		}

		private ViewBase ActiveView {
			get {
				if (SelectedView == null) {
					return null;
				}

				Type t = Type.GetType(SelectedView);

				if (!viewsLoaded.ContainsKey(t)) {
					return null;
				}

				return viewsLoaded[t];
			}
		}

		private void MainForm_Load(object sender, System.EventArgs e) {

			System.Threading.Thread.CurrentThread.Name="CompleteFTP_GUI";
			// set parent data dir
			string path=System.IO.Path.Combine(Environment.CurrentDirectory, @"..\..\..\");
			AppDomain.CurrentDomain.SetData("DataDirectory", path);
			
			this.RefreshInfo();
			if (WindowState != FormWindowState.Minimized) {
				prevState = WindowState;
			} else {
				trayIcon.Visible = true;
			}

			// poll service for status
			serviceTimer.Start();
			SetConnectionStatus();

			this.updateCheckLink.Caption = string.Format("Version {0}.{1}.{2} ", ServerHost.AdminServerLink.GetInstance().GetConfigData().VersionMajor,
				ServerHost.AdminServerLink.GetInstance().GetConfigData().VersionMiddle, ServerHost.AdminServerLink.GetInstance().GetConfigData().VersionMinor);

			if (Settings.Default.AutoUpdateCheck) {
				LaunchUpdateCheck(5000);
			}
		}

		private void SetConnectionStatus() {
			connectionLabel.Caption = String.Format(ribbonOkInterfaceLabelMask, 
				ServerHost.AdminServerLink.GetInstance().GetConnection().ServerAddress, ServerHost.AdminServerLink.GetInstance().GetConnection().ServerPort, 
				ServerHost.AdminServerLink.GetInstance().GetConnection().UserName);
		}

		private void MainForm_Closing(object sender, FormClosingEventArgs e) {
			foreach (ViewBase view in viewsLoaded.Values) {
				if (!view.CloseView()) {
					e.Cancel = true;
					return;
				}
			}

			if (ServerHost.AdminServerLink.GetInstance().GetConfigData().HasChanges()) {
				MessageBoxes.MessageDialog dialog = new MessageBoxes.MessageDialog();
				dialog.Title = "Application Closing";
				dialog.Message = "There are unapplied changes.  Would you like to apply them before exiting?";
				dialog.YesText = "Apply";
				dialog.NoText = "Discard";
				dialog.Detail = GetConfigChanges(ServerHost.AdminServerLink.GetInstance().GetConfigData());
				dialog.Button = MessageBoxButtons.YesNoCancel;
				dialog.MessageIcon = MessageBoxIcon.Warning;
				dialog.DefaultButton = MessageBoxDefaultButton.Button1;
				DialogResult result = dialog.Prompt(this);

				if (result == DialogResult.Cancel) {
					e.Cancel = true;
					return;
				} else if (result == DialogResult.Yes) {
					try {
						ServerHost.AdminServerLink.GetInstance().SaveChanges();
					} catch (Exception ex) {
						MessageBoxes.MessageDialog.ShowError(this, "Could not save settings", ex, logger);
						e.Cancel = true;
						return;
					}
				} else if (result == DialogResult.No) {
					// continue
				}
			}	// end if there are unsaved changes

			// close the connection to the server
			try {
				ServerHost.AdminServerLink.GetInstance().GetConnection().Close();
			} catch (Exception ex) {
				logger.Error(ex);
			}

			try {
				if (helpDataSet.HasChanges()) {
					helpDataSet.WriteXml(helpfile);
				}
			} catch (Exception ex) {
				logger.Error(ex);
			}

			if (SelectedView != null) {
				Settings.Default.CurrentView = SelectedView;
			}

			Singletons.InstanceHolder.GetInstance().Close();
		}

		/// <summary>
		/// Save configuration to the server asynchronously.
		/// </summary>
		public void BeginSaveConfig() {
			SaveConfigDelegate saver = new SaveConfigDelegate(ServerHost.AdminServerLink.GetInstance().SaveChanges);
			saver.BeginInvoke(new AsyncCallback(LoadCompletion), saver);
		}

		private void LoadCompletion(IAsyncResult ar) {
			try {
				((SaveConfigDelegate)ar.AsyncState).EndInvoke(ar);
			} catch (Exception e) {
				ShowMessageDelegate mdel = new ShowMessageDelegate(ShowMessage);
				object[] paramList = new object[] { "An internal error occurred while applying your changes.", "Error", e, MessageBoxIcon.Error };
				this.BeginInvoke(mdel, paramList);
			}
		}

		public void BeginShowMessage(string message, Exception ex) {
			ShowMessageDelegate mdel = new ShowMessageDelegate(ShowMessage);
			object[] paramList = new object[] { message, "Error", ex, MessageBoxIcon.Error };
			this.BeginInvoke(mdel, paramList);
		}

		public void BeginShowMessage(string message, string title, MessageBoxIcon icon) {
			ShowMessageDelegate mdel = new ShowMessageDelegate(ShowMessage);
			object[] paramList = new object[] { message, title, null, icon };
			this.BeginInvoke(mdel, paramList);
		}

		private void ShowMessage(string message, string title, Exception ex, MessageBoxIcon icon) {
			if (ex != null) {
				MessageBoxes.MessageDialog.ShowException(this, ex, logger);
				return;
			}
			MessageBoxes.MessageDialog.ShowMessage(this, message, title, MessageBoxButtons.OK, icon);
		}

		private string GetConfigChanges(ConfigDataSet ds) {
			StringBuilder sb = new StringBuilder();
			System.Data.DataSet changes = ds.GetChanges();
			foreach (DataTable dt in changes.Tables) {
				if (dt.GetChanges() == null) {
					continue;
				}
				DataRowCollection changed = dt.GetChanges().Rows;
				if (changed == null || changed.Count == 0) {
					continue;
				}
				sb.AppendFormat("{0} ({1} change{2})\n", dt.TableName, changed.Count, (changed.Count > 1 ? "s" : ""));
			}
			return sb.ToString();
		}

		private void MainForm_Activated(object sender, System.EventArgs e) {
			if (!isAvailable) {
				isAvailable = true;

				if (SelectedView == null) {
					try {
						string view = Settings.Default.CurrentView;
						if (view != null) {
							SetView(Type.GetType(view));
						}
					} catch(Exception) {
						// Settings not able to load - continue with default view
					}
				}
			}
		}

		/// <summary>
		/// Navigate to the site configuration view, and show the site
		/// specified by the given id
		/// </summary>
		/// <param name="siteID"></param>
		public void ShowSiteConfig(Guid siteID) {
			ShowSiteView();
			SiteManView siteView = ActiveView as SiteManView;
			if (siteView != null) {
				siteView.SelectSite(siteID);
			}
		}
		/// <summary>
		/// Shows the site configuration view
		/// </summary>
		public void ShowSiteView() {
			SetView(typeof(SiteManView));
		}
		/// <summary>
		/// Navigate to the site configuration veiw and add a new site
		/// to the specified server
		/// </summary>
		/// <param name="serverID">The server to which the new site should be added</param>
		public void AddSite(Guid serverID) {
			SetView(typeof(SiteManView));
			SiteManView siteView = ActiveView as SiteManView;
			if (siteView != null) {
				siteView.AddSite(serverID);
			}
		}

		/// <summary>
		/// Navigate to the user configuration view, and show the user
		/// specified by the given id
		/// </summary>
		/// <param name="userID"></param>
		public void ShowUserConfig(Guid userID) {
			SetView(typeof(UserManView));
			UserManView userView = ActiveView as UserManView;
			if (userView != null) {
				userView.SelectUser(userID);
			}
		}

		/// <summary>
		/// Navigate to the user configuration view, and add a new user
		/// to the given site.
		/// </summary>
		/// <param name="siteID"></param>
		public void AddUser(Guid siteID) {
			SetView(typeof(UserManView));
			UserManView userView = ActiveView as UserManView;
			if (userView != null) {
				userView.AddUser(siteID);
			}
		}

		private void MainForm_SizeChanged(object sender, System.EventArgs e) {
		}

		private void trayDoubleClick(object sender, EventArgs e) {
			WindowState = prevState;
		}

		private void back(object sender, ItemClickEventArgs e) {
			GoBack(baseIndex - 1);
		}

		private void ahead(object sender, ItemClickEventArgs e) {
			GoBack(baseIndex + 1);
		}

		private void DelayedRefresh(object sender, ItemClickEventArgs e) {
			ActiveView.CloseView();
			ActiveView.OpenView();
		}

		private void RefreshInfo() {
			try {
				SetServiceStatus(ServerHost.AdminServerLink.GetInstance().AreSitesRunning());
			} catch(Exception) {
				// connection problem: disable save functionality
				if (!ServerHost.AdminServerLink.GetInstance().GetConnection().IsConnected) {
					this.connectionLabel.Caption = "Connection to server lost";
					this.controlPanel.Enabled = false;
				}
			}
		}

		private bool ServiceRunning {
			get {
				return serviceRunning;
			}
		}

		private void SetServiceStatus(bool value) {
			serviceRunning = value;
			statusControl.Text = serviceRunning ? "Online" : "Offline";
		}

		private void ToggleServiceStatus(object sender, EventArgs e) {
			serviceTimer.Stop();
			try {
				if (!ServiceRunning) {
					ServerHost.AdminServerLink.GetInstance().StartSites();
				} else {
					ServerHost.AdminServerLink.GetInstance().StopSites();
				}
			} finally {
				RefreshInfo();
				serviceTimer.Start();
			}
		}

		private void SaveConfiguration(object sender, EventArgs e) {
			try {
				this.Enabled = false;
				BeginSaveConfig();
			} catch {
				RefreshInfo();
			} finally {
				this.Enabled = true;
			}
		}

		private void ConfigDirty(object sender, DataRowChangeEventArgs e) {
			ConfigRefreshDelegate del = new ConfigRefreshDelegate(SaveButtonSetEnabled);
			this.BeginInvoke(del, new object[] {(DataSet)sender});
		}

		private void SaveButtonSetEnabled(ConfigDataSet ds) {
			this.saveConfig.Enabled = ds.HasChanges();
		}

		private void OnRequestStarted(object sender, EventArgs e) {
			SetFormEnabled(false);
		}

		private void OnRequestFinished(object sender, EventArgs e) {
			SetFormEnabled(true);
		}

		private void SetFormEnabled(bool enabled) {
			if (this.Enabled != enabled) {
				this.Enabled = enabled;
				if (enabled) {
					wait.Visible = false;
					wait.SendToBack();
					launchTimeout.Stop();
					return;
				}
				launchTimeout.Start();
			}
		}

		private void ShowWaitPanel(object sender, EventArgs e) {
			launchTimeout.Stop();
			wait.Visible = true;
			wait.BringToFront();
		}

		private void CheckConnection(object sender, EventArgs e) {
			if (ServerHost.AdminServerLink.GetInstance().GetConnection().IsConnected) {
				RefreshInfo();
				return;
			}
			try {
				ServerHost.AdminServerLink.GetInstance().GetConnection().Connect();
				controlPanel.Enabled = true;
				SetConnectionStatus();
			} catch {
			}
		}

		private void PurchaseLinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			System.Diagnostics.Process.Start("http://www.vendor.example/products/completeftp/purchase.html");
		}

		/// <summary>
		/// Shows the restricted mode warning if no valid license is installed.
		/// </summary>
		internal void DetectRestrictedMode() {
			string machineId = ServerHost.AdminServerLink.GetInstance().GetConfigData().MachineID;
			ActivationKeys.ActivationKeyReader license = ServerHost.AdminServerLink.GetInstance().GetConfigData().MachineServerRow.CreateLicenseValidator(machineId);
			licenseWarning.Text = license == null ? "WARNING: No license has been installed" :
				"WARNING: Your trial period has expired";

			this.restrictedModePanel.Visible = (license == null) || !license.IsMachineValid();
		}

		private void contactSupportLinkClick(object sender, ItemClickEventArgs e) {
			MessageBoxes.MessageDialog dlg = new MessageBoxes.MessageDialog();
			dlg.MessageIcon = MessageBoxIcon.Information;
			dlg.Title = "CompleteFTP Support";
			// get label text
			dlg.Message = "";
			try {
				ActivationKeys.ActivationKeyReader license = ServerHost.AdminServerLink.GetInstance().GetConfigData().MachineServerRow.CreateLicenseValidator(ServerHost.AdminServerLink.GetInstance().GetConfigData().MachineID);
				if (license != null && license.IsTrial()) {
					dlg.Message = "EnterpriseDT offers free support for the CompleteFTP trial.\n\n";
				}
			} catch {
			}

			dlg.Message = dlg.Message + 
				"To contact support, please press one of the buttons below.";
			dlg.Button = MessageBoxButtons.YesNoCancel;
			dlg.YesText = "Open ticket";
			dlg.NoText = "Send e-mail";
			dlg.CancelText = "Cancel";
			DialogResult result = dlg.Prompt(this);
			switch (result) {

				case DialogResult.Yes:
					System.Diagnostics.Process.Start(@"http://www.vendor.example/support/open.php");
					break;
				case DialogResult.No:
					ActivationKeys.ActivationKeyReader licenseRow = ServerHost.AdminServerLink.GetInstance().GetConfigData().MachineServerRow.CreateLicenseValidator(ServerHost.AdminServerLink.GetInstance().GetConfigData().MachineID);
					string msgId = licenseRow != null ? licenseRow.OwnerName() : "NoLicense";
					string email = string.Format("mailto:support@vendor.example?body=ENTER%20MESSAGE%20HERE%0D%0A%0D%0A%0D%0A" +
						"(Reference={0})", msgId);
					System.Diagnostics.Process.Start(email);
					break;
			}

		}

		private void CheckForUpdate_Click(object sender, ItemClickEventArgs e) {
			if (updateChecker.IsBusy) {
				return;
			}

			MessageBoxes.MessageDialog dlg = new MessageBoxes.MessageDialog();
			dlg.Title = "Update Checking";
			dlg.MessageIcon = MessageBoxIcon.Question;
			dlg.Button = MessageBoxButtons.YesNoCancel;
			dlg.YesText = "Check now";
			dlg.CancelText = "Cancel";
			dlg.FormatMessage("Press '{0}' to check for updates.  ", new object[] { dlg.YesText });

			if (Settings.Default.AutoUpdateCheck) {
				dlg.NoText = "Disable auto";
				dlg.Message = dlg.Message + "Press '" + dlg.NoText + "' to stop CompleteFTP Manager automatically checking for updates each time it starts.";
			}
			else {
				dlg.NoText = "Enable auto";
				dlg.Message = dlg.Message + "Press '" + dlg.NoText + "' to have CompleteFTP Manager automatically check for updates each time it starts.";
			}

			DialogResult result = dlg.Prompt(this);
			switch (result) {

				case DialogResult.Yes:
					checkForUpdate = true;
					LaunchUpdateCheck(0);
					break;

				case DialogResult.No:
					Settings.Default.AutoUpdateCheck = !Settings.Default.AutoUpdateCheck;
					break;
			}
		}

		private void LaunchUpdateCheck(int delay) {
			updateChecker.RunWorkerAsync(delay);
		}

		private void DownloadVersion(object sender, DoWorkEventArgs e) {
			// sleep on device if start-up
			if (e.Argument is int) {
				System.Threading.Thread.Sleep((int)e.Argument);
			}

			ExFTPConnection ftp = new ExFTPConnection();
			ftp.Protocol = FileTransferProtocol.HTTP;
			ftp.ServerAddress = @"www.vendor.example";
			e.Result = Encoding.ASCII.GetString(ftp.DownloadByteArray(@"products/completeftp/version.php"));
		}

		private void CheckComplete(object sender, RunWorkerCompletedEventArgs e) {
			
			try {
				if (e.Error != null) {
					throw e.Error;
				}

				string versionString = (string)e.Result;
				Regex regex = new Regex(@"(?<major>\d+)\.(?<middle>\d+)\.(?<minor>\d+)");
				Match match = regex.Match(versionString);

				if (match.Success) {
					try {
						int majorRemote = int.Parse(match.Groups["major"].Value);
						int middleRemote = int.Parse(match.Groups["middle"].Value);
						int minorRemote = int.Parse(match.Groups["minor"].Value);
						int remoteVersion = majorRemote * 10000 + middleRemote * 100 + minorRemote;
						int localVersion = ServerHost.AdminServerLink.GetInstance().GetConfigData().VersionMajor * 10000 + ServerHost.AdminServerLink.GetInstance().GetConfigData().VersionMiddle * 100 + ServerHost.AdminServerLink.GetInstance().GetConfigData().VersionMinor;
					
						if (remoteVersion > localVersion) {
							MessageBoxes.MessageDialog result = new MessageBoxes.MessageDialog();
							if (checkForUpdate == false) {
								result.FetchState("newVersionAvailable");
							}
							result.Title = "New Version Available";
							result.Message = String.Format("A new version of CompleteFTP is available.\n\nThe new version is {0}.{1}.{2}.\nYour version is {3}.{4}.{5}.", majorRemote, middleRemote, minorRemote, ServerHost.AdminServerLink.GetInstance().GetConfigData().VersionMajor, ServerHost.AdminServerLink.GetInstance().GetConfigData().VersionMiddle, ServerHost.AdminServerLink.GetInstance().GetConfigData().VersionMinor);
							result.MessageIcon = MessageBoxIcon.Information;
							result.YesText = "Read More";
							result.NoText = "Download";
							result.CancelText = "Close";
							result.Button = MessageBoxButtons.YesNoCancel;
							updateCheck.Caption = "New update available";
							updateCheck.LinkColor = Color.Red;
							updateCheckLink.Width = 115;
							DialogResult dr = result.Prompt(this);
							switch (dr) {
								case DialogResult.Yes:
									System.Diagnostics.Process.Start("http://www.vendor.example/products/completeftp/history.html");
									break;
								case DialogResult.No:
									ActivationKeys.ActivationKeyReader license = ServerHost.AdminServerLink.GetInstance().GetConfigData().MachineServerRow.CreateLicenseValidator(ServerHost.AdminServerLink.GetInstance().GetConfigData().MachineID);
									bool isTrial = license != null && license.IsTrial();
									string url = isTrial ? "http://www.vendor.example/products/completeftp/downloadlink.html" : 
										"http://www.vendor.example/products/completeftp/customer/CompleteFTPSetup.exe";
									System.Diagnostics.Process.Start(url);
									break;
							}
						} else {
							if (checkForUpdate) {
								MessageBoxes.MessageDialog.ShowMessage(this, "You are running the latest version of CompleteFTP.", "CompleteFTP Up-to-Date", MessageBoxIcon.Information);
							}
						}
					} catch (FormatException) {
						throw new FormatException("Invalid version number: " + versionString);
					}
				} else {
					throw new FormatException("Invalid version number: " + versionString);
				}
			} catch (Exception ex) {
				if (checkForUpdate) {
					MessageBoxes.MessageDialog.ShowError(this, "Could not retrieve version number from EnterpriseDT server.", ex, logger);
				}
			} finally {
				checkForUpdate = false;
			}
		}

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.titlePanel = new DevExpress.XtraEditors.PanelControl();
			this.titleLabel = new DevExpress.XtraEditors.LabelControl();
			this.viewContainer = new System.Windows.Forms.Panel();
			this.mainNavBar = new DevExpress.XtraNavBar.NavBarControl();
			this.configGroup = new DevExpress.XtraNavBar.NavBarGroup();
			this.siteManagement = new DevExpress.XtraNavBar.NavBarItem();
			this.fileManagement = new DevExpress.XtraNavBar.NavBarItem();
			this.userManagement = new DevExpress.XtraNavBar.NavBarItem();
			this.groupManagement = new DevExpress.XtraNavBar.NavBarItem();
			this.security = new DevExpress.XtraNavBar.NavBarItem();
			this.trigger = new DevExpress.XtraNavBar.NavBarItem();
			this.logMonitoring = new DevExpress.XtraNavBar.NavBarItem();
			this.connections = new DevExpress.XtraNavBar.NavBarItem();
			this.adminSettings = new DevExpress.XtraNavBar.NavBarItem();
			this.licensing = new DevExpress.XtraNavBar.NavBarItem();
			this.reportGroup = new DevExpress.XtraNavBar.NavBarGroup();
			this.generalReporting = new DevExpress.XtraNavBar.NavBarItem();
			this.serverReporting = new DevExpress.XtraNavBar.NavBarItem();
			this.siteReporting = new DevExpress.XtraNavBar.NavBarItem();
			this.userReporting = new DevExpress.XtraNavBar.NavBarItem();
			this.fileReporting = new DevExpress.XtraNavBar.NavBarItem();
			this.plugInReporting = new DevExpress.XtraNavBar.NavBarItem();
			this.debugGroup = new DevExpress.XtraNavBar.NavBarGroup();
			this.switchInterface = new DevExpress.XtraNavBar.NavBarItem();
			this.helpEditor = new DevExpress.XtraNavBar.NavBarItem();
			this.nodeTypeManagement = new DevExpress.XtraNavBar.NavBarItem();
			this.plugInManagement = new DevExpress.XtraNavBar.NavBarItem();
			this.client = new DevExpress.XtraNavBar.NavBarItem();
			this.embed = new DevExpress.XtraNavBar.NavBarItem();
			this.systemControlPanel = new DevExpress.XtraNavBar.NavBarItem();
			this.siteControlPanel = new DevExpress.XtraNavBar.NavBarItem();
			this.configScript = new DevExpress.XtraNavBar.NavBarItem();
			this.navBarItem1 = new DevExpress.XtraNavBar.NavBarItem();
			this.categoryImages = new System.Windows.Forms.ImageList(this.components);
			this.linkImages = new System.Windows.Forms.ImageList(this.components);
			this.trayIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.defaultLookAndFeel1 = new DevExpress.LookAndFeel.DefaultLookAndFeel(this.components);
			this.serviceTimer = new System.Windows.Forms.Timer(this.components);
			this.ribbonControl1 = new DevExpress.XtraBars.Ribbon.RibbonControl();
			this.connectionLabel = new DevExpress.XtraBars.BarStaticItem();
			this.contactSupportLink = new DevExpress.XtraBars.BarEditItem();
			this.contactSupport = new DevExpress.XtraEditors.Repository.RepositoryItemHyperLinkEdit();
			this.trialDaysLeft = new DevExpress.XtraBars.BarStaticItem();
			this.updateCheckLink = new DevExpress.XtraBars.BarEditItem();
			this.updateCheck = new DevExpress.XtraEditors.Repository.RepositoryItemHyperLinkEdit();
			this.statusBar = new DevExpress.XtraBars.Ribbon.RibbonStatusBar();
			this.menuPanel = new DevExpress.XtraEditors.PanelControl();
			this.controlPanel = new DevExpress.XtraEditors.PanelControl();
			this.statusControl = new System.Windows.Forms.LinkLabel();
			this.saveConfig = new DevExpress.XtraEditors.SimpleButton();
			this.buttonImages = new System.Windows.Forms.ImageList(this.components);
			this.statusLabel = new System.Windows.Forms.Label();
			this.helpDataSet = new EnterpriseDT.Net.FtpServer.Manager.View.Help.HelpDataSet();
			this.wait = new DevExpress.XtraEditors.PanelControl();
			this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.launchTimeout = new System.Windows.Forms.Timer(this.components);
			this.restrictedModePanel = new System.Windows.Forms.Panel();
			this.purchase = new System.Windows.Forms.LinkLabel();
			this.licenseWarning = new System.Windows.Forms.Label();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.updateChecker = new System.ComponentModel.BackgroundWorker();
			((System.ComponentModel.ISupportInitialize)(this.titlePanel)).BeginInit();
			this.titlePanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.mainNavBar)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.contactSupport)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.updateCheck)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.menuPanel)).BeginInit();
			this.menuPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.controlPanel)).BeginInit();
			this.controlPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.helpDataSet)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.wait)).BeginInit();
			this.wait.SuspendLayout();
			this.restrictedModePanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// titlePanel
			// 
			this.titlePanel.Appearance.Options.UseTextOptions = true;
			this.titlePanel.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.titlePanel.Controls.Add(this.titleLabel);
			this.titlePanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.titlePanel.Location = new System.Drawing.Point(146, 131);
			this.titlePanel.Name = "titlePanel";
			this.titlePanel.Size = new System.Drawing.Size(709, 23);
			this.titlePanel.TabIndex = 0;
			// 
			// titleLabel
			// 
			this.titleLabel.Appearance.BorderColor = System.Drawing.Color.FromArgb(224, 224, 224);
			this.titleLabel.Appearance.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.titleLabel.Appearance.Options.UseBorderColor = true;
			this.titleLabel.Appearance.Options.UseFont = true;
			this.titleLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
			this.titleLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.titleLabel.Location = new System.Drawing.Point(3, 3);
			this.titleLabel.Name = "titleLabel";
			this.titleLabel.Size = new System.Drawing.Size(703, 17);
			this.titleLabel.TabIndex = 0;
			this.titleLabel.Text = "Configuration > Servers";
			// 
			// viewContainer
			// 
			this.viewContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.viewContainer.Location = new System.Drawing.Point(146, 154);
			this.viewContainer.Name = "viewContainer";
			this.viewContainer.Size = new System.Drawing.Size(709, 423);
			this.viewContainer.TabIndex = 5;
			// 
			// mainNavBar
			// 
			this.mainNavBar.ActiveGroup = this.configGroup;
			this.mainNavBar.AllowSelectedLink = true;
			this.mainNavBar.ContentButtonHint = null;
			this.mainNavBar.Dock = System.Windows.Forms.DockStyle.Fill;
			this.mainNavBar.Groups.AddRange(new DevExpress.XtraNavBar.NavBarGroup[] {
				this.configGroup,
				this.reportGroup,
				this.debugGroup});
			this.mainNavBar.Items.AddRange(new DevExpress.XtraNavBar.NavBarItem[] {
				this.systemControlPanel,
				this.siteManagement,
				this.userManagement,
				this.groupManagement,
				this.fileManagement,
				this.plugInManagement,
				this.logMonitoring,
				this.generalReporting,
				this.serverReporting,
				this.siteReporting,
				this.userReporting,
				this.fileReporting,
				this.plugInReporting,
				this.embed,
				this.client,
				this.navBarItem1,
				this.siteControlPanel,
				this.switchInterface,
				this.nodeTypeManagement,
				this.adminSettings,
				this.helpEditor,
				this.configScript,
				this.connections,
				this.licensing,
				this.security,
				this.trigger});
			this.mainNavBar.LargeImages = this.categoryImages;
			this.mainNavBar.Location = new System.Drawing.Point(3, 51);
			this.mainNavBar.Name = "navBar";
			this.mainNavBar.OptionsNavPane.ExpandedWidth = 140;
			this.mainNavBar.Size = new System.Drawing.Size(140, 470);
			this.mainNavBar.SmallImages = this.linkImages;
			this.mainNavBar.TabIndex = 4;
			this.mainNavBar.Text = "navBarControl1";
			// 
			// configGroup
			// 
			this.configGroup.Caption = "Server";
			this.configGroup.Expanded = true;
			this.configGroup.ItemLinks.AddRange(new DevExpress.XtraNavBar.NavBarItemLink[] {
				new DevExpress.XtraNavBar.NavBarItemLink(this.siteManagement),
				new DevExpress.XtraNavBar.NavBarItemLink(this.fileManagement),
				new DevExpress.XtraNavBar.NavBarItemLink(this.userManagement),
				new DevExpress.XtraNavBar.NavBarItemLink(this.groupManagement),
				new DevExpress.XtraNavBar.NavBarItemLink(this.security),
				new DevExpress.XtraNavBar.NavBarItemLink(this.trigger),
				new DevExpress.XtraNavBar.NavBarItemLink(this.logMonitoring),
				new DevExpress.XtraNavBar.NavBarItemLink(this.connections),
				new DevExpress.XtraNavBar.NavBarItemLink(this.adminSettings),
				new DevExpress.XtraNavBar.NavBarItemLink(this.licensing)});
			this.configGroup.LargeImageIndex = 1;
			this.configGroup.Name = "configGroup";
			// 
			// siteManagement
			// 
			this.siteManagement.Caption = "Settings";
			this.siteManagement.Hint = "View and modify server settings";
			this.siteManagement.Name = "siteManagement";
			this.siteManagement.SmallImageIndex = 0;
			this.siteManagement.Tag = "Configuration.SiteManView";
			// 
			// fileManagement
			// 
			this.fileManagement.Caption = "File System";
			this.fileManagement.Hint = "Manage the virtual file system";
			this.fileManagement.Name = "fileManagement";
			this.fileManagement.SmallImageIndex = 2;
			this.fileManagement.Tag = "Configuration.FileSysManView";
			// 
			// userManagement
			// 
			this.userManagement.Caption = "Users";
			this.userManagement.Hint = "Control user access";
			this.userManagement.Name = "userManagement";
			this.userManagement.SmallImageIndex = 1;
			this.userManagement.Tag = "Configuration.UserManView";
			// 
			// groupManagement
			// 
			this.groupManagement.Caption = "Groups";
			this.groupManagement.Hint = "Manage permission groups and membership.";
			this.groupManagement.Name = "groupManagement";
			this.groupManagement.SmallImageIndex = 8;
			this.groupManagement.Tag = "Configuration.GroupManView";
			// 
			// security
			// 
			this.security.Caption = "Security";
			this.security.Hint = "Modify global security settings";
			this.security.Name = "security";
			this.security.SmallImageIndex = 6;
			this.security.Tag = "Configuration.SecurityView";
			// 
			// trigger
			// 
			this.trigger.Caption = "Events";
			this.trigger.Hint = "Manage e-mail events and auditing";
			this.trigger.Name = "trigger";
			this.trigger.SmallImageIndex = 9;
			this.trigger.Tag = "Trigger.TriggerView";
			// 
			// logMonitoring
			// 
			this.logMonitoring.Caption = "Logs";
			this.logMonitoring.Hint = "View diagnostic and audit logs";
			this.logMonitoring.Name = "logMonitoring";
			this.logMonitoring.SmallImageIndex = 3;
			this.logMonitoring.Tag = "Monitoring.LogView";
			// 
			// connections
			// 
			this.connections.Caption = "Monitoring";
			this.connections.Hint = "Monitor server activity";
			this.connections.Name = "connections";
			this.connections.SmallImageIndex = 5;
			this.connections.Tag = "Monitoring.ActivityView";
			// 
			// adminSettings
			// 
			this.adminSettings.Caption = "Admin Access";
			this.adminSettings.Hint = "Control administrator access to the server.";
			this.adminSettings.Name = "adminSettings";
			this.adminSettings.SmallImageIndex = 4;
			this.adminSettings.Tag = "Configuration.AdminView";
			// 
			// licensing
			// 
			this.licensing.Caption = "Licensing";
			this.licensing.Hint = "View and update license information.";
			this.licensing.Name = "licensing";
			this.licensing.SmallImageIndex = 7;
			this.licensing.Tag = "Licensing.ServerLicenseView";
			// 
			// reportGroup
			// 
			this.reportGroup.Caption = "Reports";
			this.reportGroup.Expanded = true;
			this.reportGroup.ItemLinks.AddRange(new DevExpress.XtraNavBar.NavBarItemLink[] {
				new DevExpress.XtraNavBar.NavBarItemLink(this.generalReporting),
				new DevExpress.XtraNavBar.NavBarItemLink(this.serverReporting),
				new DevExpress.XtraNavBar.NavBarItemLink(this.siteReporting),
				new DevExpress.XtraNavBar.NavBarItemLink(this.userReporting),
				new DevExpress.XtraNavBar.NavBarItemLink(this.fileReporting),
				new DevExpress.XtraNavBar.NavBarItemLink(this.plugInReporting)});
			this.reportGroup.Name = "reportGroup";
			this.reportGroup.Visible = false;
			// 
			// generalReporting
			// 
			this.generalReporting.Caption = "General";
			this.generalReporting.Name = "generalReporting";
			// 
			// serverReporting
			// 
			this.serverReporting.Caption = "Servers";
			this.serverReporting.Name = "serverReporting";
			// 
			// siteReporting
			// 
			this.siteReporting.Caption = "Sites";
			this.siteReporting.Name = "siteReporting";
			// 
			// userReporting
			// 
			this.userReporting.Caption = "Users";
			this.userReporting.Name = "userReporting";
			// 
			// fileReporting
			// 
			this.fileReporting.Caption = "File System";
			this.fileReporting.Name = "fileReporting";
			// 
			// plugInReporting
			// 
			this.plugInReporting.Caption = "Plug-Ins";
			this.plugInReporting.Name = "plugInReporting";
			// 
			// debugGroup
			// 
			this.debugGroup.Caption = "Debug";
			this.debugGroup.ItemLinks.AddRange(new DevExpress.XtraNavBar.NavBarItemLink[] {
				new DevExpress.XtraNavBar.NavBarItemLink(this.switchInterface),
				new DevExpress.XtraNavBar.NavBarItemLink(this.helpEditor),
				new DevExpress.XtraNavBar.NavBarItemLink(this.nodeTypeManagement),
				new DevExpress.XtraNavBar.NavBarItemLink(this.plugInManagement),
				new DevExpress.XtraNavBar.NavBarItemLink(this.client),
				new DevExpress.XtraNavBar.NavBarItemLink(this.embed),
				new DevExpress.XtraNavBar.NavBarItemLink(this.systemControlPanel),
				new DevExpress.XtraNavBar.NavBarItemLink(this.siteControlPanel),
				new DevExpress.XtraNavBar.NavBarItemLink(this.configScript)});
			this.debugGroup.Name = "debugGroup";
			this.debugGroup.SelectedLinkIndex = 7;
			// 
			// switchInterface
			// 
			this.switchInterface.Caption = "Switch Interface";
			this.switchInterface.Name = "switchInterface";
			this.switchInterface.LinkClicked += new DevExpress.XtraNavBar.NavBarLinkEventHandler(this.SwitchEdition);
			// 
			// helpEditor
			// 
			this.helpEditor.Caption = "Help Editor";
			this.helpEditor.Name = "helpEditor";
			this.helpEditor.Tag = "Debug.HelpEditView";
			// 
			// nodeTypeManagement
			// 
			this.nodeTypeManagement.Caption = "Folder Types";
			this.nodeTypeManagement.Name = "nodeTypeManagement";
			this.nodeTypeManagement.Tag = "Configuration.NodeTypeView";
			// 
			// plugInManagement
			// 
			this.plugInManagement.Caption = "Plug-Ins";
			this.plugInManagement.Name = "plugInManagement";
			this.plugInManagement.Tag = "Configuration.PlugInManView";
			// 
			// client
			// 
			this.client.Caption = "Test Client";
			this.client.Name = "client";
			this.client.Tag = "Monitoring.ClientView";
			// 
			// embed
			// 
			this.embed.Caption = "Embedded Server";
			this.embed.Name = "embed";
			this.embed.Tag = "Monitoring.EmbedView";
			// 
			// systemControlPanel
			// 
			this.systemControlPanel.Caption = "System Control Panel";
			this.systemControlPanel.Name = "systemControlPanel";
			this.systemControlPanel.Tag = "ControlPanel.SystemControlPanel";
			// 
			// siteControlPanel
			// 
			this.siteControlPanel.Caption = "Server Control Panel";
			this.siteControlPanel.Name = "siteControlPanel";
			this.siteControlPanel.Tag = "ControlPanel.SiteControlPanel";
			// 
			// configScript
			// 
			this.configScript.Caption = "Config Script";
			this.configScript.Name = "configScript";
			this.configScript.Tag = "Debug.CreateScriptView";
			// 
			// navBarItem1
			// 
			this.navBarItem1.Caption = "Configuration";
			this.navBarItem1.Name = "navBarItem1";
			// 
			// categoryImages
			// 
			this.categoryImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("categoryImages.ImageStream")));
			this.categoryImages.TransparentColor = System.Drawing.Color.Transparent;
			this.categoryImages.Images.SetKeyName(0, "network-server.png");
			this.categoryImages.Images.SetKeyName(1, "server32x32.png");
			// 
			// linkImages
			// 
			this.linkImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("linkImages.ImageStream")));
			this.linkImages.TransparentColor = System.Drawing.Color.White;
			this.linkImages.Images.SetKeyName(0, "bullet_wrench.png");
			this.linkImages.Images.SetKeyName(1, "user.png");
			this.linkImages.Images.SetKeyName(2, "folder.gif");
			this.linkImages.Images.SetKeyName(3, "log.gif");
			this.linkImages.Images.SetKeyName(4, "bullet_key.png");
			this.linkImages.Images.SetKeyName(5, "connect.png");
			this.linkImages.Images.SetKeyName(6, "shield.gif");
			this.linkImages.Images.SetKeyName(7, "license.gif");
			this.linkImages.Images.SetKeyName(8, "group.png");
			this.linkImages.Images.SetKeyName(9, "lightning.png");
			// 
			// trayIcon
			// 
			this.trayIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("systemTaskBar.Icon")));
			this.trayIcon.Text = "Complete FTP Server Manager";
			this.trayIcon.DoubleClick += new System.EventHandler(this.trayDoubleClick);
			// 
			// defaultLookAndFeel1
			// 
			this.defaultLookAndFeel1.LookAndFeel.SkinName = "Money Twins";
			// 
			// serviceTimer
			// 
			this.serviceTimer.Enabled = true;
			this.serviceTimer.Interval = 5000;
			this.serviceTimer.Tick += new System.EventHandler(this.CheckConnection);
			// 
			// ribbonControl1
			// 
			this.ribbonControl1.ApplicationButtonKeyTip = "";
			this.ribbonControl1.ApplicationIcon = ((System.Drawing.Bitmap)(resources.GetObject("ribbonControl1.ApplicationIcon")));
			this.ribbonControl1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
				this.connectionLabel,
				this.contactSupportLink,
				this.trialDaysLeft,
				this.updateCheckLink});
			this.ribbonControl1.Location = new System.Drawing.Point(0, 0);
			this.ribbonControl1.MaxItemId = 13;
			this.ribbonControl1.Name = "ribbonControl1";
			this.ribbonControl1.PageHeaderItemLinks.Add(this.trialDaysLeft);
			this.ribbonControl1.PageHeaderItemLinks.Add(this.contactSupportLink);
			this.ribbonControl1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
				this.contactSupport,
				this.updateCheck});
			this.ribbonControl1.Size = new System.Drawing.Size(855, 53);
			this.ribbonControl1.StatusBar = this.statusBar;
			this.ribbonControl1.ToolbarLocation = DevExpress.XtraBars.Ribbon.RibbonQuickAccessToolbarLocation.Hidden;
			// 
			// connectionLabel
			// 
			this.connectionLabel.Caption = "Connected to {0}:{1} as {2}";
			this.connectionLabel.Id = 1;
			this.connectionLabel.Name = "connectionLabel";
			this.connectionLabel.TextAlignment = System.Drawing.StringAlignment.Near;
			// 
			// contactSupportLink
			// 
			this.contactSupportLink.CanOpenEdit = false;
			this.contactSupportLink.Edit = this.contactSupport;
			this.contactSupportLink.EditValue = "Contact support";
			this.contactSupportLink.Hint = "Contact EnterpriseDT support";
			this.contactSupportLink.Id = 8;
			this.contactSupportLink.Name = "contactSupportLink";
			this.contactSupportLink.Width = 100;
			this.contactSupportLink.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.contactSupportLinkClick);
			// 
			// contactSupport
			// 
			this.contactSupport.Appearance.Options.UseTextOptions = true;
			this.contactSupport.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.contactSupport.AutoHeight = false;
			this.contactSupport.Name = "contactSupport";
			// 
			// trialDaysLeft
			// 
			this.trialDaysLeft.Caption = "30 days left in trial";
			this.trialDaysLeft.Id = 9;
			this.trialDaysLeft.Name = "trialDaysLeft";
			this.trialDaysLeft.ShowImageInToolbar = false;
			this.trialDaysLeft.TextAlignment = System.Drawing.StringAlignment.Near;
			// 
			// updateCheckLink
			// 
			this.updateCheckLink.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
			this.updateCheckLink.CanOpenEdit = false;
			this.updateCheckLink.Caption = "Version 0.0.0 ";
			this.updateCheckLink.Edit = this.updateCheck;
			this.updateCheckLink.EditValue = "Check for updates";
			this.updateCheckLink.Id = 12;
			this.updateCheckLink.Name = "updateCheckLink";
			this.updateCheckLink.Width = 100;
			this.updateCheckLink.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.CheckForUpdate_Click);
			// 
			// updateCheck
			// 
			this.updateCheck.AutoHeight = false;
			this.updateCheck.Name = "updateCheck";
			// 
			// statusBar
			// 
			this.statusBar.ItemLinks.Add(this.connectionLabel);
			this.statusBar.ItemLinks.Add(this.updateCheckLink);
			this.statusBar.Location = new System.Drawing.Point(0, 577);
			this.statusBar.Name = "statusBar";
			this.statusBar.Ribbon = this.ribbonControl1;
			this.statusBar.Size = new System.Drawing.Size(855, 23);
			// 
			// menuPanel
			// 
			this.menuPanel.Controls.Add(this.mainNavBar);
			this.menuPanel.Controls.Add(this.controlPanel);
			this.menuPanel.Dock = System.Windows.Forms.DockStyle.Left;
			this.menuPanel.Location = new System.Drawing.Point(0, 53);
			this.menuPanel.Name = "menuPanel";
			this.menuPanel.Size = new System.Drawing.Size(146, 524);
			this.menuPanel.TabIndex = 0;
			// 
			// controlPanel
			// 
			this.controlPanel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.controlPanel.Controls.Add(this.statusControl);
			this.controlPanel.Controls.Add(this.saveConfig);
			this.controlPanel.Controls.Add(this.statusLabel);
			this.controlPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.controlPanel.Location = new System.Drawing.Point(3, 3);
			this.controlPanel.Name = "controlPanel";
			this.controlPanel.Padding = new System.Windows.Forms.Padding(3);
			this.controlPanel.Size = new System.Drawing.Size(140, 48);
			this.controlPanel.TabIndex = 5;
			// 
			// statusControl
			// 
			this.statusControl.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.statusControl.AutoSize = true;
			this.statusControl.Location = new System.Drawing.Point(85, 3);
			this.statusControl.Name = "statusControl";
			this.statusControl.Size = new System.Drawing.Size(37, 13);
			this.statusControl.TabIndex = 1;
			this.statusControl.TabStop = true;
			this.statusControl.Text = "Online";
			this.toolTip.SetToolTip(this.statusControl, "Click to toggle status");
			this.statusControl.Click += new System.EventHandler(this.ToggleServiceStatus);
			// 
			// saveConfig
			// 
			this.saveConfig.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
			this.saveConfig.Appearance.Options.UseFont = true;
			this.saveConfig.Enabled = false;
			this.saveConfig.ImageIndex = 2;
			this.saveConfig.ImageList = this.buttonImages;
			this.saveConfig.Location = new System.Drawing.Point(3, 19);
			this.saveConfig.Name = "saveConfig";
			this.saveConfig.Size = new System.Drawing.Size(134, 26);
			this.saveConfig.TabIndex = 2;
			this.saveConfig.Text = "Apply Changes";
			this.saveConfig.ToolTip = "Saves any changes made to the server.";
			this.saveConfig.Click += new System.EventHandler(this.SaveConfiguration);
			// 
			// buttonImages
			// 
			this.buttonImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("buttonImages.ImageStream")));
			this.buttonImages.TransparentColor = System.Drawing.Color.Transparent;
			this.buttonImages.Images.SetKeyName(0, "server_lightning.png");
			this.buttonImages.Images.SetKeyName(1, "server_delete.png");
			this.buttonImages.Images.SetKeyName(2, "disk.png");
			// 
			// statusLabel
			// 
			this.statusLabel.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.statusLabel.AutoSize = true;
			this.statusLabel.ForeColor = System.Drawing.Color.FromArgb(0, 36, 153);
			this.statusLabel.Location = new System.Drawing.Point(12, 3);
			this.statusLabel.Name = "statusLabel";
			this.statusLabel.Size = new System.Drawing.Size(76, 13);
			this.statusLabel.TabIndex = 0;
			this.statusLabel.Text = "Server status:";
			// 
			// helpDataSet
			// 
			this.helpDataSet.DataSetName = "HelpDataSet";
			this.helpDataSet.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
			// 
			// wait
			// 
			this.wait.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.wait.Controls.Add(this.labelControl2);
			this.wait.Controls.Add(this.progressBar1);
			this.wait.Location = new System.Drawing.Point(187, 254);
			this.wait.Name = "wait";
			this.wait.Size = new System.Drawing.Size(480, 93);
			this.wait.TabIndex = 8;
			// 
			// labelControl2
			// 
			this.labelControl2.Location = new System.Drawing.Point(34, 25);
			this.labelControl2.Name = "labelControl2";
			this.labelControl2.Size = new System.Drawing.Size(145, 13);
			this.labelControl2.TabIndex = 0;
			this.labelControl2.Text = "Accessing server - please wait";
			// 
			// progressBar1
			// 
			this.progressBar1.Location = new System.Drawing.Point(34, 42);
			this.progressBar1.Name = "progressBar1";
			this.progressBar1.Size = new System.Drawing.Size(412, 23);
			this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			this.progressBar1.TabIndex = 4;
			// 
			// launchTimeout
			// 
			this.launchTimeout.Interval = 1000;
			this.launchTimeout.Tick += new System.EventHandler(this.ShowWaitPanel);
			// 
			// restrictedModePanel
			// 
			this.restrictedModePanel.BackColor = System.Drawing.Color.FromArgb(255, 208, 208);
			this.restrictedModePanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.restrictedModePanel.Controls.Add(this.purchase);
			this.restrictedModePanel.Controls.Add(this.licenseWarning);
			this.restrictedModePanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.restrictedModePanel.Location = new System.Drawing.Point(146, 53);
			this.restrictedModePanel.Name = "restrictedModePanel";
			this.restrictedModePanel.Size = new System.Drawing.Size(709, 78);
			this.restrictedModePanel.TabIndex = 0;
			this.restrictedModePanel.Visible = false;
			// 
			// purchase
			// 
			this.purchase.AutoSize = true;
			this.purchase.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.purchase.LinkArea = new System.Windows.Forms.LinkArea(105, 4);
			this.purchase.Location = new System.Drawing.Point(14, 22);
			this.purchase.Name = "purchase";
			this.purchase.Size = new System.Drawing.Size(352, 48);
			this.purchase.TabIndex = 2;
			this.purchase.TabStop = true;
			this.purchase.Text = "CompleteFTP is running in restricted mode.\r\nOnly connections from the local machine are accepted.\r\nClick here to purchase a license.";
			this.toolTip.SetToolTip(this.purchase, "Click to visit the EnterpriseDT online store.");
			this.purchase.UseCompatibleTextRendering = true;
			this.purchase.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.PurchaseLinkClicked);
			// 
			// licenseWarning
			// 
			this.licenseWarning.AutoSize = true;
			this.licenseWarning.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
			this.licenseWarning.ForeColor = System.Drawing.Color.Red;
			this.licenseWarning.Location = new System.Drawing.Point(11, 5);
			this.licenseWarning.Name = "licenseWarning";
			this.licenseWarning.Size = new System.Drawing.Size(284, 17);
			this.licenseWarning.TabIndex = 0;
			this.licenseWarning.Text = "WARNING: Your trial period has expired";
			// 
			// updateChecker
			// 
			this.updateChecker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.DownloadVersion);
			this.updateChecker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.CheckComplete);
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(855, 600);
			this.Controls.Add(this.viewContainer);
			this.Controls.Add(this.titlePanel);
			this.Controls.Add(this.wait);
			this.Controls.Add(this.restrictedModePanel);
			this.Controls.Add(this.menuPanel);
			this.Controls.Add(this.ribbonControl1);
			this.Controls.Add(this.statusBar);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(708, 472);
			this.Name = "MainForm";
			this.Ribbon = this.ribbonControl1;
			this.StatusBar = this.statusBar;
			this.Text = "Complete FTP Manager";
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.SizeChanged += new System.EventHandler(this.MainForm_SizeChanged);
			this.Activated += new System.EventHandler(this.MainForm_Activated);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_Closing);
			((System.ComponentModel.ISupportInitialize)(this.titlePanel)).EndInit();
			this.titlePanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.mainNavBar)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.contactSupport)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.updateCheck)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.menuPanel)).EndInit();
			this.menuPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.controlPanel)).EndInit();
			this.controlPanel.ResumeLayout(false);
			this.controlPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.helpDataSet)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.wait)).EndInit();
			this.wait.ResumeLayout(false);
			this.wait.PerformLayout();
			this.restrictedModePanel.ResumeLayout(false);
			this.restrictedModePanel.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
