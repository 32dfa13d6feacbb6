/*
 * A user control that lists sites in a grid, with an editor for the current site and a help pane
 * beside it. The grid and the editor are given the same SiteBindingSource, so they share one
 * current row. AddSite creates a site row, links it to a server, refreshes the grid and selects
 * the new row by its ID. An edition change can hide the grid, filter system sites and is passed on
 * to the editor. Help requests from the editor set the help pane's topic.
 */
#region using

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Util.License;

#endregion

namespace EnterpriseDT.Net.FtpServer.Manager.View.Configuration
{
	public class SiteManView : ViewBase
	{
		private System.ComponentModel.IContainer components;
        /// <summary>
        /// Bound to the "Site" table. It starts with an empty ConfigDataSet, and AddSite casts
        /// DataSource back to ConfigDataSet, so any replacement must be that type.
        /// </summary>
        private System.Windows.Forms.BindingSource SiteBindingSource;
        /// <summary>
        /// Bound to the "User" table; here it is only handed to the site editor.
        /// </summary>
        private System.Windows.Forms.BindingSource UserBindingSource;
        /// <summary>
        /// The left panel holds the site grid and the right panel holds the editor and help;
        /// collapsing Panel1 hides the site list.
        /// </summary>
        private System.Windows.Forms.SplitContainer splitContainer1;
        private DevExpress.XtraGrid.GridControl siteGrid;
        private DevExpress.XtraGrid.Views.Grid.GridView siteView;
        private DevExpress.XtraGrid.Columns.GridColumn colSiteID;
        private DevExpress.XtraGrid.Columns.GridColumn colName;
        private DevExpress.XtraGrid.Columns.GridColumn colCreatedTime;
        private DevExpress.XtraGrid.Columns.GridColumn colModifiedTime;
        private DevExpress.XtraGrid.Columns.GridColumn colEnabled;
        private DevExpress.XtraGrid.Columns.GridColumn colPortFTP;
        private DevExpress.XtraGrid.Columns.GridColumn colPortFTPSImplicit;
        private DevExpress.XtraGrid.Columns.GridColumn colWelcomeMessage;
        private DevExpress.XtraGrid.Columns.GridColumn colMaxConnections;
        private DevExpress.XtraGrid.Columns.GridColumn colMaxLoginAttempts;
        private DevExpress.XtraGrid.Columns.GridColumn colTimeoutStalled;
        private DevExpress.XtraGrid.Columns.GridColumn colTimeoutIdle;
        private DevExpress.XtraGrid.Columns.GridColumn colTimeoutLogin;
        private DevExpress.XtraGrid.Columns.GridColumn colTimeoutResourceLock;
        private DevExpress.XtraGrid.Columns.GridColumn colTimeoutPassiveWait;
        private DevExpress.XtraGrid.Columns.GridColumn colFTPSRequired;
        private DevExpress.XtraGrid.Columns.GridColumn colFTPSVerifyClient;
        private DevExpress.XtraGrid.Columns.GridColumn colAnonymousMaxConnections;
        private DevExpress.XtraGrid.Columns.GridColumn colDefaultCulture;
        private DevExpress.XtraGrid.Columns.GridColumn colFTPEnabled;
        private DevExpress.XtraGrid.Columns.GridColumn colFTPSEnabled;
        private DevExpress.XtraGrid.Columns.GridColumn colSFTPEnabled;
        private DevExpress.XtraGrid.Columns.GridColumn colPortSFTP;
        private DevExpress.XtraGrid.Columns.GridColumn colSSLCertificate;
        private DevExpress.XtraGrid.Columns.GridColumn colSSLCertificatePassword;
        private DevExpress.XtraGrid.Columns.GridColumn colAnonymousUserID;
        private DevExpress.XtraGrid.Columns.GridColumn colPortFTPS;
        private DevExpress.XtraGrid.Columns.GridColumn colFTPSImplicitEnabled;
        private DevExpress.XtraGrid.Columns.GridColumn colAnonymousEnabled;
        private SiteConfigControl siteConfig;
        private System.Windows.Forms.SplitContainer splitContainer2;
        /// <summary>
        /// Also assigned to the view's HelpBrowser property during initialisation.
        /// </summary>
        private EnterpriseDT.Net.FtpServer.Manager.View.Help.HelpBrowser helpBrowser1;

		public SiteManView()
		{
			InitializeComponent();
		}

        private void SiteManView_ViewOpening(object sender, CancelEventArgs e)
        {
            // The editor receives both binding sources when the view opens, so it edits the row
            // that is current in the grid.
            siteConfig.LoadView(this.SiteBindingSource, this.UserBindingSource, false);
        }

        public void SelectSite(Guid siteID)
        {
            // Find searches the filtered, sorted list and returns that row's index, or -1 when no
            // row has this SiteID.
            this.SiteBindingSource.Position = this.SiteBindingSource.Find("SiteID", siteID);
        }

        /// <summary>
        /// Adds a new site to the data set and sets it as current
        /// </summary>
        /// <param name="serverID"></param>
        public void AddSite(Guid serverID)
        {
            // Get configuration
            ConfigDataSet configDS = (ConfigDataSet)SiteBindingSource.DataSource;

            // Create new site data object
            ConfigDataSet.SiteRow siteRow = configDS.Site.NewSiteRow();
            siteRow.SiteID = Guid.NewGuid();
            // A new site starts with a placeholder name and disabled, and its created and modified
            // times are the same instant.
            siteRow.Name = "New Site";
            siteRow.Enabled = false;
            siteRow.CreatedTime = siteRow.ModifiedTime = DateTime.Now;
            // The site row is added before the link row because the link row refers to it.
            configDS.Site.AddSiteRow(siteRow);

            // Add new site
            ConfigDataSet.ServerRow serverRow = configDS.Server.FindByServerID(serverID);
            // Links the site to the server; both link times are now and the last two values are
            // null.
            configDS.ServerSite.AddServerSiteRow(serverRow, siteRow, DateTime.Now, DateTime.Now, null, null);
            this.siteGrid.RefreshDataSource();
            // Lets pending window messages run after the refresh, before the new row is searched
            // for.
            Application.DoEvents();

            // Selecting by ID, not by index, still works when the list is sorted or filtered.
            SelectSite(siteRow.SiteID);
        }

        /// <summary>
        /// For example, Enterprise shows the grid with no filter; Professional collapses the grid
        /// and hides rows whose System is true; any lower edition collapses the grid and clears the
        /// filter.
        /// </summary>
        private void SiteManView_EditionChanged(object sender, EditionChangedEventArgs e)
        {
            // Professional does not support sites yet
            this.splitContainer1.Panel1Collapsed = e.Edition < Edition.Enterprise;

            // Hide system sites in professional edition
            this.SiteBindingSource.Filter = e.Edition == Edition.Professional ? "NOT System" : "";

            // Forward on edition changed
            this.siteConfig.OnEditionChanged(e.Edition);
        }

        private void siteConfig_HelpRequired(object sender, EnterpriseDT.Net.FtpServer.Manager.View.Help.HelpRequiredEventArgs e)
        {
            // Shows the topic that the editor asked for in the help pane below it.
            this.helpBrowser1.Topic = e.Topic;
        }

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.SiteBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.UserBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.siteGrid = new DevExpress.XtraGrid.GridControl();
            this.siteView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colSiteID = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colCreatedTime = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colModifiedTime = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colEnabled = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colPortFTP = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colPortFTPSImplicit = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colWelcomeMessage = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colMaxConnections = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colMaxLoginAttempts = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colTimeoutStalled = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colTimeoutIdle = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colTimeoutLogin = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colTimeoutResourceLock = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colTimeoutPassiveWait = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colFTPSRequired = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colFTPSVerifyClient = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colAnonymousMaxConnections = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colDefaultCulture = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colFTPEnabled = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colFTPSEnabled = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colSFTPEnabled = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colPortSFTP = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colSSLCertificate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colSSLCertificatePassword = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colAnonymousUserID = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colPortFTPS = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colFTPSImplicitEnabled = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colAnonymousEnabled = new DevExpress.XtraGrid.Columns.GridColumn();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.siteConfig = new SiteConfigControl();
            this.helpBrowser1 = new EnterpriseDT.Net.FtpServer.Manager.View.Help.HelpBrowser();
            ((System.ComponentModel.ISupportInitialize)(this.SiteBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.UserBindingSource)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.siteGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.siteView)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.SuspendLayout();
            // 
            // SiteBindingSource
            // 
            this.SiteBindingSource.DataMember = "Site";
            this.SiteBindingSource.DataSource = new EnterpriseDT.Net.FtpServer.Config.ConfigDataSet();
            this.SiteBindingSource.Sort = "";
            // 
            // UserBindingSource
            // 
            this.UserBindingSource.DataMember = "User";
            this.UserBindingSource.DataSource = new EnterpriseDT.Net.FtpServer.Config.ConfigDataSet();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Left;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.siteGrid);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            this.splitContainer1.Size = new System.Drawing.Size(504, 376);
            this.splitContainer1.SplitterDistance = 180;
            this.splitContainer1.TabIndex = 0;
            // 
            // siteGrid
            // 
            this.siteGrid.DataSource = this.SiteBindingSource;
            this.siteGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.siteGrid.EmbeddedNavigator.Name = "";
            this.siteGrid.Location = new System.Drawing.Point(0, 0);
            this.siteGrid.MainView = this.siteView;
            this.siteGrid.Name = "siteGrid";
            this.siteGrid.Size = new System.Drawing.Size(180, 376);
            this.siteGrid.TabIndex = 0;
            this.siteGrid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.siteView});
            // 
            // siteView
            // 
            this.siteView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colSiteID,
            this.colName,
            this.colCreatedTime,
            this.colModifiedTime,
            this.colEnabled,
            this.colPortFTP,
            this.colPortFTPSImplicit,
            this.colWelcomeMessage,
            this.colMaxConnections,
            this.colMaxLoginAttempts,
            this.colTimeoutStalled,
            this.colTimeoutIdle,
            this.colTimeoutLogin,
            this.colTimeoutResourceLock,
            this.colTimeoutPassiveWait,
            this.colFTPSRequired,
            this.colFTPSVerifyClient,
            this.colAnonymousMaxConnections,
            this.colDefaultCulture,
            this.colFTPEnabled,
            this.colFTPSEnabled,
            this.colSFTPEnabled,
            this.colPortSFTP,
            this.colSSLCertificate,
            this.colSSLCertificatePassword,
            this.colAnonymousUserID,
            this.colPortFTPS,
            this.colFTPSImplicitEnabled,
            this.colAnonymousEnabled});
            this.siteView.GridControl = this.siteGrid;
            this.siteView.Name = "siteView";
            this.siteView.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Bottom;
            this.siteView.OptionsView.ShowDetailButtons = false;
            // 
            // colSiteID
            // 
            this.colSiteID.Caption = "SiteID";
            this.colSiteID.FieldName = "SiteID";
            this.colSiteID.Name = "colSiteID";
            // 
            // colName
            // 
            this.colName.Caption = "Name";
            this.colName.FieldName = "Name";
            this.colName.Name = "colName";
            this.colName.Visible = true;
            this.colName.VisibleIndex = 0;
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
            // colEnabled
            // 
            this.colEnabled.Caption = "Enabled";
            this.colEnabled.FieldName = "Enabled";
            this.colEnabled.Name = "colEnabled";
            // 
            // colPortFTP
            // 
            this.colPortFTP.Caption = "PortFTP";
            this.colPortFTP.FieldName = "PortFTP";
            this.colPortFTP.Name = "colPortFTP";
            // 
            // colPortFTPSImplicit
            // 
            this.colPortFTPSImplicit.Caption = "PortFTPSImplicit";
            this.colPortFTPSImplicit.FieldName = "PortFTPSImplicit";
            this.colPortFTPSImplicit.Name = "colPortFTPSImplicit";
            // 
            // colWelcomeMessage
            // 
            this.colWelcomeMessage.Caption = "WelcomeMessage";
            this.colWelcomeMessage.FieldName = "WelcomeMessage";
            this.colWelcomeMessage.Name = "colWelcomeMessage";
            // 
            // colMaxConnections
            // 
            this.colMaxConnections.Caption = "MaxConnections";
            this.colMaxConnections.FieldName = "MaxConnections";
            this.colMaxConnections.Name = "colMaxConnections";
            // 
            // colMaxLoginAttempts
            // 
            this.colMaxLoginAttempts.Caption = "MaxLoginAttempts";
            this.colMaxLoginAttempts.FieldName = "MaxLoginAttempts";
            this.colMaxLoginAttempts.Name = "colMaxLoginAttempts";
            // 
            // colTimeoutStalled
            // 
            this.colTimeoutStalled.Caption = "TimeoutStalled";
            this.colTimeoutStalled.FieldName = "TimeoutStalled";
            this.colTimeoutStalled.Name = "colTimeoutStalled";
            // 
            // colTimeoutIdle
            // 
            this.colTimeoutIdle.Caption = "TimeoutIdle";
            this.colTimeoutIdle.FieldName = "TimeoutIdle";
            this.colTimeoutIdle.Name = "colTimeoutIdle";
            // 
            // colTimeoutLogin
            // 
            this.colTimeoutLogin.Caption = "TimeoutLogin";
            this.colTimeoutLogin.FieldName = "TimeoutLogin";
            this.colTimeoutLogin.Name = "colTimeoutLogin";
            // 
            // colTimeoutResourceLock
            // 
            this.colTimeoutResourceLock.Caption = "TimeoutResourceLock";
            this.colTimeoutResourceLock.FieldName = "TimeoutResourceLock";
            this.colTimeoutResourceLock.Name = "colTimeoutResourceLock";
            // 
            // colTimeoutPassiveWait
            // 
            this.colTimeoutPassiveWait.Caption = "TimeoutPassiveWait";
            this.colTimeoutPassiveWait.FieldName = "TimeoutPassiveWait";
            this.colTimeoutPassiveWait.Name = "colTimeoutPassiveWait";
            // 
            // colFTPSRequired
            // 
            this.colFTPSRequired.Caption = "FTPSRequired";
            this.colFTPSRequired.FieldName = "FTPSRequired";
            this.colFTPSRequired.Name = "colFTPSRequired";
            // 
            // colFTPSVerifyClient
            // 
            this.colFTPSVerifyClient.Caption = "FTPSVerifyClient";
            this.colFTPSVerifyClient.FieldName = "FTPSVerifyClient";
            this.colFTPSVerifyClient.Name = "colFTPSVerifyClient";
            // 
            // colAnonymousMaxConnections
            // 
            this.colAnonymousMaxConnections.Caption = "AnonymousMaxConnections";
            this.colAnonymousMaxConnections.FieldName = "AnonymousMaxConnections";
            this.colAnonymousMaxConnections.Name = "colAnonymousMaxConnections";
            // 
            // colDefaultCulture
            // 
            this.colDefaultCulture.Caption = "DefaultCulture";
            this.colDefaultCulture.FieldName = "DefaultCulture";
            this.colDefaultCulture.Name = "colDefaultCulture";
            // 
            // colFTPEnabled
            // 
            this.colFTPEnabled.Caption = "FTPEnabled";
            this.colFTPEnabled.FieldName = "FTPEnabled";
            this.colFTPEnabled.Name = "colFTPEnabled";
            // 
            // colFTPSEnabled
            // 
            this.colFTPSEnabled.Caption = "FTPSEnabled";
            this.colFTPSEnabled.FieldName = "FTPSEnabled";
            this.colFTPSEnabled.Name = "colFTPSEnabled";
            // 
            // colSFTPEnabled
            // 
            this.colSFTPEnabled.Caption = "SFTPEnabled";
            this.colSFTPEnabled.FieldName = "SFTPEnabled";
            this.colSFTPEnabled.Name = "colSFTPEnabled";
            // 
            // colPortSFTP
            // 
            this.colPortSFTP.Caption = "PortSFTP";
            this.colPortSFTP.FieldName = "PortSFTP";
            this.colPortSFTP.Name = "colPortSFTP";
            // 
            // colSSLCertificate
            // 
            this.colSSLCertificate.Caption = "SSLCertificate";
            this.colSSLCertificate.FieldName = "SSLCertificate";
            this.colSSLCertificate.Name = "colSSLCertificate";
            // 
            // colSSLCertificatePassword
            // 
            this.colSSLCertificatePassword.Caption = "SSLCertificatePassword";
            this.colSSLCertificatePassword.FieldName = "SSLCertificatePassword";
            this.colSSLCertificatePassword.Name = "colSSLCertificatePassword";
            // 
            // colAnonymousUserID
            // 
            this.colAnonymousUserID.Caption = "AnonymousUserID";
            this.colAnonymousUserID.FieldName = "AnonymousUserID";
            this.colAnonymousUserID.Name = "colAnonymousUserID";
            // 
            // colPortFTPS
            // 
            this.colPortFTPS.Caption = "PortFTPS";
            this.colPortFTPS.FieldName = "PortFTPS";
            this.colPortFTPS.Name = "colPortFTPS";
            // 
            // colFTPSImplicitEnabled
            // 
            this.colFTPSImplicitEnabled.Caption = "FTPSImplicitEnabled";
            this.colFTPSImplicitEnabled.FieldName = "FTPSImplicitEnabled";
            this.colFTPSImplicitEnabled.Name = "colFTPSImplicitEnabled";
            // 
            // colAnonymousEnabled
            // 
            this.colAnonymousEnabled.Caption = "AnonymousEnabled";
            this.colAnonymousEnabled.FieldName = "AnonymousEnabled";
            this.colAnonymousEnabled.Name = "colAnonymousEnabled";
            this.colAnonymousEnabled.OptionsColumn.ReadOnly = true;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.siteConfig);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.helpBrowser1);
            this.splitContainer2.Size = new System.Drawing.Size(320, 376);
            this.splitContainer2.SplitterDistance = 294;
            this.splitContainer2.TabIndex = 0;
            // 
            // siteConfig
            // 
            this.siteConfig.Dock = System.Windows.Forms.DockStyle.Fill;
            this.siteConfig.Location = new System.Drawing.Point(0, 0);
            this.siteConfig.Name = "siteConfig";
            this.siteConfig.Size = new System.Drawing.Size(320, 294);
            this.siteConfig.TabIndex = 0;
            this.siteConfig.HelpRequired += new EnterpriseDT.Net.FtpServer.Manager.View.Help.HelpRequiredEventDelegate(this.siteConfig_HelpRequired);
            // 
            // helpBrowser1
            // 
            this.helpBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.helpBrowser1.Location = new System.Drawing.Point(0, 0);
            this.helpBrowser1.Name = "helpBrowser1";
            this.helpBrowser1.Size = new System.Drawing.Size(320, 78);
            this.helpBrowser1.TabIndex = 0;
            this.helpBrowser1.Topic = null;
            this.helpBrowser1.View = this;
            // 
            // SiteManView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.HelpBrowser = this.helpBrowser1;
            this.Name = "SiteManView";
            this.Size = new System.Drawing.Size(701, 376);
            this.ViewOpening += new System.ComponentModel.CancelEventHandler(this.SiteManView_ViewOpening);
            this.EditionChanged += new EnterpriseDT.Net.FtpServer.Manager.View.EditionChangedEventHandler(this.SiteManView_EditionChanged);
            ((System.ComponentModel.ISupportInitialize)(this.SiteBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.UserBindingSource)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.siteGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.siteView)).EndInit();
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
	}
}
