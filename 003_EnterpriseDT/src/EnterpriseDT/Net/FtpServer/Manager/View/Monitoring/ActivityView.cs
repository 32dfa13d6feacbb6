/*
 * Shows live client sessions and current auto-bans fetched from the admin server link, in two tabs
 * of one control. Every refresh path (view opening, the Refresh link, the 3000 ms timer, a tab
 * switch, and the end of each kill or unban action) goes through DisplaySessionData, which reloads
 * only the tab that is selected. The timer runs only while the view is shown and the auto-refresh
 * box is checked. Selection events on each grid enable or disable the matching action links. The
 * permanent-ban action turns selected auto-bans into deny rules in the shared configuration data
 * after the user confirms.
 */
using EnterpriseDT.Net.FtpServer.Admin;
using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Util.License;
using System.Windows.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.Data;

namespace EnterpriseDT.Net.FtpServer.Manager.View.Monitoring
{
    /// <summary>
    /// Provides an interface for viewing current client connection activity.
    /// </summary>
    public class ActivityView : ViewBase
    {
        /// <summary>
        /// Container that owns the binding sources, timer and tooltip, so that Dispose releases
        /// them together.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.PanelControl panelControl1;
        private DevExpress.XtraGrid.GridControl connectionGrid;
        private DevExpress.XtraGrid.Views.Grid.GridView connectionGridView;
        private System.Windows.Forms.BindingSource sessionInfoBindingSource;
        private DevExpress.XtraEditors.Repository.RepositoryItemTimeEdit timeEdit;
        private System.Windows.Forms.LinkLabel refreshLink;
        private System.Windows.Forms.LinkLabel killLink;
        private DevExpress.XtraGrid.Columns.GridColumn colConnectTime;
        private DevExpress.XtraGrid.Columns.GridColumn colLoginTime;
        private DevExpress.XtraGrid.Columns.GridColumn colSiteName;
        private DevExpress.XtraGrid.Columns.GridColumn colUserName;
        private DevExpress.XtraGrid.Columns.GridColumn colRemoteAddress;
        private DevExpress.XtraGrid.Columns.GridColumn colRemotePort;
        private DevExpress.XtraGrid.Columns.GridColumn colLocalPort;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1;
        private DevExpress.XtraGrid.Columns.GridColumn colProtocol;
        private System.Windows.Forms.LinkLabel killAll;
        private System.Windows.Forms.CheckBox autoRefreshCheckBox;
        /// <summary>
        /// Fires every 3000 ms, as set in InitializeComponent, and is enabled only while
        /// auto-refresh is checked and the view is showing.
        /// </summary>
        private System.Windows.Forms.Timer timer;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabConnection;
        private System.Windows.Forms.TabPage tabBan;
        private DevExpress.XtraGrid.GridControl banGrid;
        private DevExpress.XtraGrid.Views.Grid.GridView banGridView;
        private System.Windows.Forms.LinkLabel unbanAll;
        private System.Windows.Forms.LinkLabel unbanLink;
        private System.Windows.Forms.BindingSource banInfoBindingSource;
        private DevExpress.XtraGrid.Columns.GridColumn colSite;
        private DevExpress.XtraGrid.Columns.GridColumn colIPAddress;
        private DevExpress.XtraGrid.Columns.GridColumn colBanStartTime;
        private DevExpress.XtraGrid.Columns.GridColumn colBanEndTime;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit2;
        private System.Windows.Forms.LinkLabel banPermanentlyLink;
        private System.Windows.Forms.ToolTip toolTip;
        private DevExpress.XtraGrid.Columns.GridColumn colRejectCount;

        /// <summary>
        /// Passed to the error dialog so that failures in the handlers are logged as well as shown.
        /// </summary>
        private EnterpriseDT.Util.Debug.Logger log = EnterpriseDT.Util.Debug.Logger.GetLogger("ActivityView");

        /// <summary>
        /// Initializes a new instance of ActivityView
        /// </summary>
        public ActivityView()
        {
            InitializeComponent();
        }

        #region Private Methods

        /// <summary>
        /// Loads the selected tab before the timer is started. The selection-driven links start
        /// disabled because a fresh data source has no user selection yet.
        /// </summary>
        private void ActivityView_ViewOpening(object sender, CancelEventArgs e)
        {
            try
            {
                DisplaySessionData();
                // The timer follows the persisted auto-refresh setting, so an unchecked box leaves
                // the view static until Refresh is clicked.
                timer.Enabled = autoRefreshCheckBox.Checked;
                killLink.Enabled = false;
                unbanLink.Enabled = false;
                banPermanentlyLink.Enabled = false;
            }
            catch (Exception ex)
            {
                MessageBoxes.MessageDialog.ShowError(this, ex, log);
            }
        }
        /// <summary>
        /// Stops polling while the view is hidden, so the server is not queried for a view nobody
        /// sees.
        /// </summary>
        private void ActivityView_ViewHiding(object sender, CancelEventArgs e)
        {
            timer.Enabled = false;
        }

        /// <summary>
        /// Reloads only the grid on the selected tab. Any exception is swallowed here, so a failed
        /// fetch leaves the previous rows on screen and never reaches the callers' error dialogs.
        /// </summary>
        private void DisplaySessionData()
        {
            try
            {
                if (tabControl.SelectedTab == tabConnection)
                {
                    // Replacing DataSource rebinds the grid to a fresh list each time, which drops
                    // the current multi-row selection.
                    sessionInfoBindingSource.DataSource = ServerHost.AdminServerLink.GetInstance().GetAllActiveSessions();
                    // Kill-all is offered only when at least one session is listed, admin sessions
                    // included.
                    killAll.Enabled = sessionInfoBindingSource.Count > 0;
                }
                else if (tabControl.SelectedTab == tabBan)
                {
                    // Builds display rows across every configured site, querying each site's
                    // auto-bans separately.
                    List<AutoBanRow> autoBans = new List<AutoBanRow>();
                    DateTime banEndTime;
                    foreach (ConfigDataSet.SiteRow site in ServerHost.AdminServerLink.GetInstance().GetConfigData().Site)
                    {
                        foreach (TemporaryBan ban in ServerHost.AdminServerLink.GetInstance().GetCurrentAutoBans(site.SiteID))
                        {
                            // AutoBanDuration is in milliseconds. A ban recorded at time T with a
                            // duration of 60000 ends at T plus one minute.
                            banEndTime = ban.Time.AddMilliseconds(site.AutoBanDuration);
                            // Bans whose end time has already passed are left out, even if the
                            // server still reports them.
                            if (DateTime.Now < banEndTime)
                            {
                                autoBans.Add(new AutoBanRow(site.SiteID, site.Name, ban.IPAddress, ban.Time, banEndTime, ban.RejectCount));
                            }
                        }
                    }
                    this.banInfoBindingSource.DataSource = autoBans;
                    // Remove-all is enabled only when a ban that is still active is listed.
                    unbanAll.Enabled = banInfoBindingSource.Count > 0;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Pauses the timer during a manual reload so that a tick cannot overlap it, then restores
        /// the timer to the checkbox state rather than to its prior state.
        /// </summary>
        private void refreshLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                bool timerState = autoRefreshCheckBox.Checked;
                timer.Enabled = false;
                DisplaySessionData();
                timer.Enabled = timerState;
            }
            catch (Exception ex)
            {
                MessageBoxes.MessageDialog.ShowError(this, ex, log);
            }
        }
        /// <summary>
        /// Because the checkbox is bound to the settings value with OnPropertyChanged, this toggle
        /// also updates the stored preference.
        /// </summary>
        private void autoRefreshCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            timer.Enabled = autoRefreshCheckBox.Checked;
        }

        /// <summary>
        /// A periodic reload of the selected tab. Errors are handled inside DisplaySessionData, so
        /// this catch sees only exceptions raised outside that call.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                DisplaySessionData();
            }
            catch (Exception ex)
            {
                MessageBoxes.MessageDialog.ShowError(this, ex, log);
            }
        }
        /// <summary>
        /// Wired to the session binding source's CurrentChanged, so it tracks the current row
        /// rather than a column.
        /// </summary>
        private void colSessionID_ColumnChanged(object sender, EventArgs e)
        {
            killLink.Enabled = sessionInfoBindingSource.Current != null;
        }

        /// <summary>
        /// Kills each selected session through the admin link, one call per row, then reloads so
        /// that ended sessions disappear.
        /// </summary>
        private void killLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                SessionInfo item;
                foreach (Int32 rowHandle in connectionGridView.GetSelectedRows())
                {
                    // Kill selected item
                    item = (SessionInfo)connectionGridView.GetRow(rowHandle);
                    // Admin connections are skipped silently, so the connection the manager itself
                    // uses cannot be ended from here.
                    if (item != null && !item.IsAdminConnection)
                    {
                        ServerHost.AdminServerLink.GetInstance().KillSession(item.SiteID, item.SessionID);
                    }
                }
                DisplaySessionData();
            }
            catch (Exception ex)
            {
                MessageBoxes.MessageDialog.ShowError(this, ex, log);
            }
        }
        /// <summary>
        /// Multi-select is on, so the link is enabled whenever one or more rows are selected.
        /// </summary>
        private void connectionGridView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            killLink.Enabled = connectionGridView.GetSelectedRows().Length > 0;
        }
        /// <summary>
        /// Works on every row in the bound list, which is the snapshot from the last refresh, not a
        /// fresh server query.
        /// </summary>
        private void killAll_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                foreach (SessionInfo item in sessionInfoBindingSource)
                {
                    // Kill item
                    if (!item.IsAdminConnection)
                    {
                        ServerHost.AdminServerLink.GetInstance().KillSession(item.SiteID, item.SessionID);
                    }
                }
                DisplaySessionData();
            }
            catch (Exception ex)
            {
                MessageBoxes.MessageDialog.ShowError(this, ex, log);
            }
        }

        /// <summary>
        /// Unbans each selected IP for the site it was banned on. The same address banned on two
        /// sites appears as two rows, and each row is unbanned separately.
        /// </summary>
        private void unbanLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                AutoBanRow item;
                foreach (Int32 rowHandle in banGridView.GetSelectedRows())
                {
                    // Unban selected item
                    item = (AutoBanRow)banGridView.GetRow(rowHandle);
                    if (item != null)
                    {
                        ServerHost.AdminServerLink.GetInstance().UnbanAddress(item.SiteID, item.IPAddress);
                    }
                }
                DisplaySessionData();
            }
            catch (Exception ex)
            {
                MessageBoxes.MessageDialog.ShowError(this, ex, log);
            }
        }

        /// <summary>
        /// Clears bans for every configured site, including bans hidden from the grid because their
        /// end time had passed.
        /// </summary>
        private void unbanAll_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                foreach (ConfigDataSet.SiteRow site in ServerHost.AdminServerLink.GetInstance().GetConfigData().Site)
                {
                    ServerHost.AdminServerLink.GetInstance().UnbanAllAddresses(site.SiteID);
                }
                DisplaySessionData();
            }
            catch (Exception ex)
            {
                MessageBoxes.MessageDialog.ShowError(this, ex, log);
            }
        }

        /// <summary>
        /// Switching tabs reloads the newly shown tab, because the other tab is never refreshed
        /// while hidden.
        /// </summary>
        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                DisplaySessionData();
            }
            catch (Exception ex)
            {
                MessageBoxes.MessageDialog.ShowError(this, ex, log);
            }
        }

        /// <summary>
        /// The unban and permanent-ban links share one enabled state because both act on the
        /// selected ban rows.
        /// </summary>
        private void banGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            unbanLink.Enabled = banPermanentlyLink.Enabled = banGridView.GetSelectedRows().Length > 0;
        }

        /// <summary>
        /// Wired to the ban binding source's CurrentChanged, so it follows the current row rather
        /// than a column.
        /// </summary>
        private void banGridView_ColumnChanged(object sender, EventArgs e)
        {
            unbanLink.Enabled = banPermanentlyLink.Enabled = banInfoBindingSource.Current != null;
        }
        /// <summary>
        /// Turns each selected auto-banned IP into a deny rule for its site. Rows that already have
        /// an exact deny rule are skipped with a notice. If an existing rule already denies the
        /// address, the user is asked whether to add a specific rule anyway. All new rules are
        /// listed in one confirmation prompt and are added to the configuration data only if the
        /// user confirms with OK.
        /// </summary>
        private void banPermanentlyLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // One filter per site ID, built from the configuration before any new rules are added,
            // so the checks below see only the existing rules.
            Dictionary<Guid, SiteIPFilter> ipChecker = new Dictionary<Guid, SiteIPFilter>();
            foreach (ConfigDataSet.SiteRow site in ServerHost.AdminServerLink.GetInstance().GetConfigData().Site)
            {
                ipChecker[site.SiteID] = new SiteIPFilter(site);
            }
            MessageBoxes.MessageDialog dialog = new MessageBoxes.MessageDialog();
            dialog.SetCaption("Add IP Filter Rule");
            dialog.SetIcon(MessageBoxIcon.Asterisk);
            {
                List<ConfigDataSet.IPFilterRuleRow> newFilters = new List<ConfigDataSet.IPFilterRuleRow>();
                Int32 i;
                bool found;

                foreach (Int32 rowHandle in banGridView.GetSelectedRows())
                {
                    // Add address to IP filter rule list to ban address permanently
                    AutoBanRow banRow = (AutoBanRow)banGridView.GetRow(rowHandle);
                    // Looks up the site again by ID to reach its IP filter and its rule rows.
                    ConfigDataSet.SiteRow siteRow = ServerHost.AdminServerLink.GetInstance().GetConfigData().Site.FindBySiteID(banRow.SiteID);
                    found = false;
                    // An exact string comparison of the rule mask with the address. A wider mask
                    // that covers the address does not count here and is handled by the filter
                    // check below.
                    foreach (ConfigDataSet.IPFilterRuleRow ruleRow in siteRow.IPFilterRow.GetIPFilterRuleRows())
                    {
                        if (ruleRow.IsDeny && ruleRow.Mask == banRow.IPAddress)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (found)
                    {
                        dialog.FormatMessage("An IP filter rule for the IP address, {0}, already exists.\n\nIf you find that the IP address is still being allowed \n" +
                            "through then it may be because you have allow-over-deny \n" +
                            "set and another rule is overriding the specific rule.", banRow.IPAddress);
                        dialog.SetMessageButtons(MessageBoxButtons.OK);
                        dialog.ShowDialogAbove(this);
                        continue;
                    }
                    // When the existing rules already resolve the address to Deny, the filter's
                    // Reason is shown so that the user can see which rule blocks it.
                    if (ipChecker[banRow.SiteID].GetFilterAction(System.Net.IPAddress.Parse(banRow.IPAddress), null) == IPFilterAction.Deny)
                    {
                        // Address is already denied by another rule - ask
                        dialog.FormatMessage("The IP address, {0}, is already banned by the filter rule, {1}.\nDo you want add an rule for this specific IP address?",
                            banRow.IPAddress, ipChecker[banRow.SiteID].Reason);
                        dialog.SetMessageButtons(MessageBoxButtons.YesNo);
                        if (dialog.ShowDialogAbove(this) == DialogResult.No)
                        {
                            continue;
                        }
                    }
                    // NewIPFilterRuleRow creates a detached row, so nothing changes in the
                    // configuration until AddIPFilterRuleRow is called after confirmation.
                    ConfigDataSet.IPFilterRuleRow newRule = ServerHost.AdminServerLink.GetInstance().GetConfigData().IPFilterRule.NewIPFilterRuleRow();
                    newRule.IPFilterID = System.Guid.NewGuid();
                    newRule.IPFilterRow = siteRow.IPFilterRow;
                    newRule.Mask = banRow.IPAddress;
                    newRule.IsDeny = true;
                    // Created and modified times share one timestamp because the rule is brand
                    // new.
                    newRule.CreatedTime = newRule.ModifiedTime = DateTime.Now;
                    newFilters.Add(newRule);
                }
                // Reached when every selected row was skipped, or when no rows were selected.
                if (newFilters.Count == 0)
                {
                    dialog.SetMessage("No IP filter rules added.");
                    dialog.SetMessageButtons(MessageBoxButtons.OK);
                    dialog.ShowDialogAbove(this);
                    return;
                }
                // Two rules for A and B produce "Adding IP filter rules: deny A, deny B". A single
                // rule drops the "s" and the comma.
                dialog.FormatMessage("Adding IP filter rule{0}: ", newFilters.Count > 1 ? "s" : "");
                for (i = 0; i < newFilters.Count; i++)
                {
                    if (i > 0)
                    {
                        dialog.SetMessage(dialog.GetMessage() + ", ");
                    }
                    dialog.SetMessage(dialog.GetMessage() + "deny " + newFilters[i].Mask);
                }
                dialog.SetRememberKey("banIpPermanently");
                dialog.SetMessageButtons(MessageBoxButtons.OKCancel);
                if (dialog.ShowDialogAbove(this) == DialogResult.Cancel)
                {
                    return;
                }

                // All confirmed rules are added together. Cancel returns before this loop, so no
                // rule is added.
                foreach (ConfigDataSet.IPFilterRuleRow filter in newFilters)
                {
                    ServerHost.AdminServerLink.GetInstance().GetConfigData().IPFilterRule.AddIPFilterRuleRow(filter);
                }
            }
        }

        /// <summary>
        /// The permanent-ban link is shown only for the Professional edition and above, and is
        /// hidden for lower editions.
        /// </summary>
        private void ActivityView_EditionChanged(object sender, EditionChangedEventArgs e)
        {
            banPermanentlyLink.Visible = e.Edition >= Edition.Professional;
        }
        #endregion

        /// <summary>
        /// Disposing the container releases the binding sources, timer and tooltip that were
        /// created with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Builds both grids and their bindings and wires every handler above, including
        /// CurrentChanged on each binding source and the view's opening, hiding and edition events.
        /// The auto-refresh checkbox reads and writes the persisted ActivityViewAutoRefresh
        /// setting. Login time has no Visible flag set, so it stays hidden by default. Both grids
        /// allow multi-row selection.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabConnection = new System.Windows.Forms.TabPage();
            this.connectionGrid = new DevExpress.XtraGrid.GridControl();
            this.sessionInfoBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.connectionGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colConnectTime = new DevExpress.XtraGrid.Columns.GridColumn();
            this.timeEdit = new DevExpress.XtraEditors.Repository.RepositoryItemTimeEdit();
            this.colLoginTime = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colSiteName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colUserName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.colRemoteAddress = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colRemotePort = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colLocalPort = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colProtocol = new DevExpress.XtraGrid.Columns.GridColumn();
            this.killAll = new System.Windows.Forms.LinkLabel();
            this.killLink = new System.Windows.Forms.LinkLabel();
            this.tabBan = new System.Windows.Forms.TabPage();
            this.banPermanentlyLink = new System.Windows.Forms.LinkLabel();
            this.unbanAll = new System.Windows.Forms.LinkLabel();
            this.unbanLink = new System.Windows.Forms.LinkLabel();
            this.banGrid = new DevExpress.XtraGrid.GridControl();
            this.banInfoBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.banGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colSite = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colIPAddress = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colBanStartTime = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemTextEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.colBanEndTime = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colRejectCount = new DevExpress.XtraGrid.Columns.GridColumn();
            this.autoRefreshCheckBox = new System.Windows.Forms.CheckBox();
            this.refreshLink = new System.Windows.Forms.LinkLabel();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.tabConnection.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.connectionGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sessionInfoBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.connectionGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.timeEdit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
            this.tabBan.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.banGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.banInfoBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.banGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit2)).BeginInit();
            this.SuspendLayout();
            // 
            // panelControl1
            // 
            this.panelControl1.Controls.Add(this.tabControl);
            this.panelControl1.Controls.Add(this.autoRefreshCheckBox);
            this.panelControl1.Controls.Add(this.refreshLink);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControl1.Location = new System.Drawing.Point(0, 0);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(771, 420);
            this.panelControl1.TabIndex = 0;
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Controls.Add(this.tabConnection);
            this.tabControl.Controls.Add(this.tabBan);
            this.tabControl.Location = new System.Drawing.Point(10, 23);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(735, 391);
            this.tabControl.TabIndex = 5;
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
            // 
            // tabConnection
            // 
            this.tabConnection.Controls.Add(this.connectionGrid);
            this.tabConnection.Controls.Add(this.killAll);
            this.tabConnection.Controls.Add(this.killLink);
            this.tabConnection.Location = new System.Drawing.Point(4, 22);
            this.tabConnection.Name = "tabConnection";
            this.tabConnection.Padding = new System.Windows.Forms.Padding(3);
            this.tabConnection.Size = new System.Drawing.Size(727, 365);
            this.tabConnection.TabIndex = 0;
            this.tabConnection.Text = "Client Connections";
            this.tabConnection.UseVisualStyleBackColor = true;
            // 
            // connectionGrid
            // 
            this.connectionGrid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.connectionGrid.DataSource = this.sessionInfoBindingSource;
            this.connectionGrid.EmbeddedNavigator.Name = "";
            this.connectionGrid.Location = new System.Drawing.Point(6, 6);
            this.connectionGrid.MainView = this.connectionGridView;
            this.connectionGrid.Name = "connectionGrid";
            this.connectionGrid.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.timeEdit,
            this.repositoryItemTextEdit1});
            this.connectionGrid.Size = new System.Drawing.Size(656, 340);
            this.connectionGrid.TabIndex = 0;
            this.connectionGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.connectionGridView});
            // 
            // sessionInfoBindingSource
            // 
            this.sessionInfoBindingSource.DataSource = typeof(EnterpriseDT.Net.FtpServer.Admin.SessionInfo);
            this.sessionInfoBindingSource.CurrentChanged += new System.EventHandler(this.colSessionID_ColumnChanged);
            // 
            // connectionGridView
            // 
            this.connectionGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colConnectTime,
            this.colLoginTime,
            this.colSiteName,
            this.colUserName,
            this.colRemoteAddress,
            this.colRemotePort,
            this.colLocalPort,
            this.colProtocol});
            this.connectionGridView.GridControl = this.connectionGrid;
            this.connectionGridView.Name = "connectionGridView";
            this.connectionGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.connectionGridView.OptionsSelection.MultiSelect = true;
            this.connectionGridView.OptionsView.ShowGroupPanel = false;
            this.connectionGridView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.connectionGridView_SelectionChanged);
            // 
            // colConnectTime
            // 
            this.colConnectTime.Caption = "Connected";
            this.colConnectTime.ColumnEdit = this.timeEdit;
            this.colConnectTime.FieldName = "ConnectTime";
            this.colConnectTime.Name = "colConnectTime";
            this.colConnectTime.OptionsColumn.AllowEdit = false;
            this.colConnectTime.Visible = true;
            this.colConnectTime.VisibleIndex = 6;
            this.colConnectTime.Width = 152;
            // 
            // timeEdit
            // 
            this.timeEdit.AutoHeight = false;
            this.timeEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.timeEdit.DisplayFormat.FormatString = "G";
            this.timeEdit.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.timeEdit.Name = "timeEdit";
            // 
            // colLoginTime
            // 
            this.colLoginTime.Caption = "Logged In";
            this.colLoginTime.ColumnEdit = this.timeEdit;
            this.colLoginTime.FieldName = "LoginTime";
            this.colLoginTime.Name = "colLoginTime";
            this.colLoginTime.OptionsColumn.AllowEdit = false;
            this.colLoginTime.Width = 118;
            // 
            // colSiteName
            // 
            this.colSiteName.Caption = "Site";
            this.colSiteName.FieldName = "SiteName";
            this.colSiteName.Name = "colSiteName";
            this.colSiteName.OptionsColumn.AllowEdit = false;
            this.colSiteName.Visible = true;
            this.colSiteName.VisibleIndex = 0;
            this.colSiteName.Width = 74;
            // 
            // colUserName
            // 
            this.colUserName.Caption = "Username";
            this.colUserName.ColumnEdit = this.repositoryItemTextEdit1;
            this.colUserName.FieldName = "UserName";
            this.colUserName.Name = "colUserName";
            this.colUserName.OptionsColumn.AllowEdit = false;
            this.colUserName.Visible = true;
            this.colUserName.VisibleIndex = 1;
            this.colUserName.Width = 94;
            // 
            // repositoryItemTextEdit1
            // 
            this.repositoryItemTextEdit1.AutoHeight = false;
            this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
            this.repositoryItemTextEdit1.NullText = "<not logged in>";
            // 
            // colRemoteAddress
            // 
            this.colRemoteAddress.Caption = "Remote Address";
            this.colRemoteAddress.FieldName = "RemoteAddress";
            this.colRemoteAddress.Name = "colRemoteAddress";
            this.colRemoteAddress.OptionsColumn.AllowEdit = false;
            this.colRemoteAddress.Visible = true;
            this.colRemoteAddress.VisibleIndex = 3;
            this.colRemoteAddress.Width = 105;
            // 
            // colRemotePort
            // 
            this.colRemotePort.Caption = "Remote Port";
            this.colRemotePort.FieldName = "RemotePort";
            this.colRemotePort.Name = "colRemotePort";
            this.colRemotePort.OptionsColumn.AllowEdit = false;
            this.colRemotePort.Visible = true;
            this.colRemotePort.VisibleIndex = 4;
            this.colRemotePort.Width = 88;
            // 
            // colLocalPort
            // 
            this.colLocalPort.Caption = "Local Port";
            this.colLocalPort.FieldName = "LocalPort";
            this.colLocalPort.Name = "colLocalPort";
            this.colLocalPort.OptionsColumn.AllowEdit = false;
            this.colLocalPort.Visible = true;
            this.colLocalPort.VisibleIndex = 5;
            this.colLocalPort.Width = 77;
            // 
            // colProtocol
            // 
            this.colProtocol.Caption = "Protocol";
            this.colProtocol.FieldName = "Protocol";
            this.colProtocol.Name = "colProtocol";
            this.colProtocol.Visible = true;
            this.colProtocol.VisibleIndex = 2;
            this.colProtocol.Width = 61;
            // 
            // killAll
            // 
            this.killAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.killAll.AutoSize = true;
            this.killAll.Enabled = false;
            this.killAll.Location = new System.Drawing.Point(150, 349);
            this.killAll.Name = "killAll";
            this.killAll.Size = new System.Drawing.Size(94, 13);
            this.killAll.TabIndex = 3;
            this.killAll.TabStop = true;
            this.killAll.Text = "Kill all connections";
            this.killAll.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.killAll_LinkClicked);
            // 
            // killLink
            // 
            this.killLink.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.killLink.AutoSize = true;
            this.killLink.Enabled = false;
            this.killLink.Location = new System.Drawing.Point(3, 349);
            this.killLink.Name = "kill";
            this.killLink.Size = new System.Drawing.Size(130, 13);
            this.killLink.TabIndex = 2;
            this.killLink.TabStop = true;
            this.killLink.Text = "Kill selected connection(s)";
            this.killLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.killLink_LinkClicked);
            // 
            // tabBan
            // 
            this.tabBan.Controls.Add(this.banPermanentlyLink);
            this.tabBan.Controls.Add(this.unbanAll);
            this.tabBan.Controls.Add(this.unbanLink);
            this.tabBan.Controls.Add(this.banGrid);
            this.tabBan.Location = new System.Drawing.Point(4, 22);
            this.tabBan.Name = "tabBan";
            this.tabBan.Padding = new System.Windows.Forms.Padding(3);
            this.tabBan.Size = new System.Drawing.Size(727, 365);
            this.tabBan.TabIndex = 1;
            this.tabBan.Text = "Auto-Banned IP Addresses";
            this.tabBan.UseVisualStyleBackColor = true;
            // 
            // banPermanentlyLink
            // 
            this.banPermanentlyLink.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.banPermanentlyLink.AutoSize = true;
            this.banPermanentlyLink.Enabled = false;
            this.banPermanentlyLink.Location = new System.Drawing.Point(332, 349);
            this.banPermanentlyLink.Name = "banPermanently";
            this.banPermanentlyLink.Size = new System.Drawing.Size(199, 13);
            this.banPermanentlyLink.TabIndex = 6;
            this.banPermanentlyLink.TabStop = true;
            this.banPermanentlyLink.Text = "Permanently ban selected IP address(es)";
            this.banPermanentlyLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.banPermanentlyLink_LinkClicked);
            // 
            // unbanAll
            // 
            this.unbanAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.unbanAll.AutoSize = true;
            this.unbanAll.Enabled = false;
            this.unbanAll.Location = new System.Drawing.Point(133, 349);
            this.unbanAll.Name = "unbanAll";
            this.unbanAll.Size = new System.Drawing.Size(86, 13);
            this.unbanAll.TabIndex = 5;
            this.unbanAll.TabStop = true;
            this.unbanAll.Text = "Remove all bans";
            this.toolTip.SetToolTip(this.unbanAll, "Remove all bans.  Clients from these IP addresses will be able to connect again.");
            this.unbanAll.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.unbanAll_LinkClicked);
            // 
            // unbanLink
            // 
            this.unbanLink.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.unbanLink.AutoSize = true;
            this.unbanLink.Enabled = false;
            this.unbanLink.Location = new System.Drawing.Point(3, 349);
            this.unbanLink.Name = "unban";
            this.unbanLink.Size = new System.Drawing.Size(122, 13);
            this.unbanLink.TabIndex = 4;
            this.unbanLink.TabStop = true;
            this.unbanLink.Text = "Remove selected ban(s)";
            this.toolTip.SetToolTip(this.unbanLink, "Remove selected bans.  Clients from these IP addresses will be able to connect again.");
            this.unbanLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.unbanLink_LinkClicked);
            // 
            // banGrid
            // 
            this.banGrid.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.banGrid.DataSource = this.banInfoBindingSource;
            this.banGrid.EmbeddedNavigator.Name = "";
            this.banGrid.Location = new System.Drawing.Point(6, 6);
            this.banGrid.MainView = this.banGridView;
            this.banGrid.Name = "banGrid";
            this.banGrid.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemTextEdit2});
            this.banGrid.Size = new System.Drawing.Size(521, 340);
            this.banGrid.TabIndex = 0;
            this.banGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.banGridView});
            // 
            // banInfoBindingSource
            // 
            this.banInfoBindingSource.DataSource = typeof(AutoBanRow);
            this.banInfoBindingSource.CurrentChanged += new System.EventHandler(this.banGridView_ColumnChanged);
            // 
            // banGridView
            // 
            this.banGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colSite,
            this.colIPAddress,
            this.colBanStartTime,
            this.colBanEndTime,
            this.colRejectCount});
            this.banGridView.GridControl = this.banGrid;
            this.banGridView.Name = "banGridView";
            this.banGridView.OptionsBehavior.Editable = false;
            this.banGridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.banGridView.OptionsSelection.MultiSelect = true;
            this.banGridView.OptionsView.ShowGroupPanel = false;
            this.banGridView.SelectionChanged += new DevExpress.Data.SelectionChangedEventHandler(this.banGrid_SelectionChanged);
            // 
            // colSite
            // 
            this.colSite.Caption = "Site";
            this.colSite.FieldName = "Site";
            this.colSite.Name = "colSite";
            this.colSite.OptionsColumn.ReadOnly = true;
            this.colSite.ToolTip = "Site that the IP address is banned for.";
            this.colSite.Visible = true;
            this.colSite.VisibleIndex = 0;
            this.colSite.Width = 77;
            // 
            // colIPAddress
            // 
            this.colIPAddress.Caption = "IP Address";
            this.colIPAddress.FieldName = "IPAddress";
            this.colIPAddress.Name = "colIPAddress";
            this.colIPAddress.OptionsColumn.ReadOnly = true;
            this.colIPAddress.ToolTip = "Banned IP address.";
            this.colIPAddress.Visible = true;
            this.colIPAddress.VisibleIndex = 1;
            this.colIPAddress.Width = 78;
            // 
            // colBanStartTime
            // 
            this.colBanStartTime.Caption = "Begin Time";
            this.colBanStartTime.ColumnEdit = this.repositoryItemTextEdit2;
            this.colBanStartTime.FieldName = "BanStartTime";
            this.colBanStartTime.Name = "colBanStartTime";
            this.colBanStartTime.OptionsColumn.ReadOnly = true;
            this.colBanStartTime.ToolTip = "When the ban began";
            this.colBanStartTime.Visible = true;
            this.colBanStartTime.VisibleIndex = 2;
            this.colBanStartTime.Width = 138;
            // 
            // repositoryItemTextEdit2
            // 
            this.repositoryItemTextEdit2.AutoHeight = false;
            this.repositoryItemTextEdit2.DisplayFormat.FormatString = "G";
            this.repositoryItemTextEdit2.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.repositoryItemTextEdit2.Name = "repositoryItemTextEdit2";
            // 
            // colBanEndTime
            // 
            this.colBanEndTime.Caption = "End Time";
            this.colBanEndTime.ColumnEdit = this.repositoryItemTextEdit2;
            this.colBanEndTime.FieldName = "BanEndTime";
            this.colBanEndTime.Name = "colBanEndTime";
            this.colBanEndTime.OptionsColumn.ReadOnly = true;
            this.colBanEndTime.ToolTip = "When the ban expires.";
            this.colBanEndTime.Visible = true;
            this.colBanEndTime.VisibleIndex = 3;
            this.colBanEndTime.Width = 142;
            // 
            // colRejectCount
            // 
            this.colRejectCount.Caption = "No. of Blocks";
            this.colRejectCount.FieldName = "RejectCount";
            this.colRejectCount.Name = "colRejectCount";
            this.colRejectCount.OptionsColumn.ReadOnly = true;
            this.colRejectCount.ToolTip = "Number of times this ban has blocked a connection-attempt.";
            this.colRejectCount.Visible = true;
            this.colRejectCount.VisibleIndex = 4;
            this.colRejectCount.Width = 99;
            // 
            // autoRefreshCheckBox
            // 
            this.autoRefreshCheckBox.AutoSize = true;
            this.autoRefreshCheckBox.Checked = EnterpriseDT.Net.FtpServer.Properties.Settings.Default.ActivityViewAutoRefresh;
            this.autoRefreshCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.autoRefreshCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("Checked", EnterpriseDT.Net.FtpServer.Properties.Settings.Default, "ActivityViewAutoRefresh", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.autoRefreshCheckBox.Location = new System.Drawing.Point(57, 6);
            this.autoRefreshCheckBox.Name = "autoRefresh";
            this.autoRefreshCheckBox.Size = new System.Drawing.Size(127, 17);
            this.autoRefreshCheckBox.TabIndex = 4;
            this.autoRefreshCheckBox.Text = "Refresh automatically";
            this.autoRefreshCheckBox.UseVisualStyleBackColor = true;
            this.autoRefreshCheckBox.CheckedChanged += new System.EventHandler(this.autoRefreshCheckBox_CheckedChanged);
            // 
            // refreshLink
            // 
            this.refreshLink.AutoSize = true;
            this.refreshLink.Location = new System.Drawing.Point(7, 7);
            this.refreshLink.Name = "refresh";
            this.refreshLink.Size = new System.Drawing.Size(44, 13);
            this.refreshLink.TabIndex = 1;
            this.refreshLink.TabStop = true;
            this.refreshLink.Text = "Refresh";
            this.refreshLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.refreshLink_LinkClicked);
            // 
            // timer
            // 
            this.timer.Interval = 3000;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // ActivityView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelControl1);
            this.Name = "ActivityView";
            this.Size = new System.Drawing.Size(771, 420);
            this.ViewOpening += new System.ComponentModel.CancelEventHandler(this.ActivityView_ViewOpening);
            this.EditionChanged += new EditionChangedEventHandler(this.ActivityView_EditionChanged);
            this.ViewHiding += new System.ComponentModel.CancelEventHandler(this.ActivityView_ViewHiding);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.panelControl1.PerformLayout();
            this.tabControl.ResumeLayout(false);
            this.tabConnection.ResumeLayout(false);
            this.tabConnection.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.connectionGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sessionInfoBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.connectionGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.timeEdit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
            this.tabBan.ResumeLayout(false);
            this.tabBan.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.banGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.banInfoBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.banGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit2)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
