/*
 * Shows three lists of tiles for the servers, FTP sites and users in a configuration dataset, each
 * list ending in an add button. PopulateControlPanel brings each panel into line with its binding
 * source. It reuses tiles by index, creates the missing ones bound to the dataset, drops extras
 * from the end and puts the add button back last. It runs when the view opens, after an add button
 * inserts a blank row, and whenever a binding source raises ListChanged. Each binding source holds
 * its own dataset set up in InitializeComponent, and the add handlers write into the dataset of
 * the matching source.
 */
namespace EnterpriseDT.Net.FtpServer.Manager.View.ControlPanel
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    /// <summary>
    /// The three sections are docked inside panel1 and separated by splitters so the user can
    /// resize them.
    /// </summary>
    public class SystemControlPanel : ViewBase
    {
        

        #region Private variables
        /// <summary>
        /// Container that owns the three binding sources, so they are released through Dispose.
        /// </summary>
        private IContainer components;
        private FlowLayoutPanel serverPanel;
        private BindingSource serverBindingSource;
        private DevExpress.XtraEditors.SimpleButton addServer;
        private FlowLayoutPanel sitePanel;
        private DevExpress.XtraEditors.SimpleButton addSite;
        private BindingSource siteBindingSource;
        private DevExpress.XtraEditors.LabelControl serverLabel;
        private DevExpress.XtraEditors.LabelControl siteLabel;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private BindingSource userBindingSource;
        private FlowLayoutPanel userPanel;
        private DevExpress.XtraEditors.SimpleButton addUser;
        private ServerStatus.ServerControl serverControl1;
        private SiteManager.SiteControl siteControl1;
        private UserManagement.UserControl2 systemUserControl1;
        private Panel panel1;
        private Splitter splitter2;
        private Splitter splitter1;
        #endregion

        #region Constructor

        public SystemControlPanel()
        {
            this.InitializeComponent();
        }

        #endregion

       

        #region Private Methods

        /// <summary>
        /// The tiles are rebuilt before the view is shown; the CancelEventArgs is left untouched,
        /// so this handler never cancels the opening.
        /// </summary>
        private void ControlPanel_ViewOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.PopulateControlPanel();
        }

        private void PopulateControlPanel()
        {
            // Taking the add button out first leaves only tiles in the panel, so control index i
            // matches binding index i; the button is added back afterwards so it always ends up
            // last.
            this.serverPanel.Controls.Remove(this.addServer);

            for (int i = 0; i < this.serverBindingSource.Count; i++)
            {
                ServerStatus.ServerControl ctrl;
                // With fewer tiles than rows a new tile is created and given the same dataset the
                // binding source reads; otherwise the tile at i is reused. For example, 3 rows and
                // 1 existing tile reuse index 0 and create tiles for 1 and 2.
                if (i >= this.serverPanel.Controls.Count)
                {
                    ctrl = new ServerStatus.ServerControl();
                    ctrl.SetDataSet((Config.ConfigDataSet)this.serverBindingSource.DataSource);
                    this.serverPanel.Controls.Add(ctrl);
                }
                else
                {
                    ctrl = (ServerStatus.ServerControl)this.serverPanel.Controls[i];
                }

                // Every tile, reused or new, is set to index i on each pass, since a reused tile
                // may have held another index before; the index follows the source's order, which
                // is sorted by Name.
                ctrl.SetCurrentPosition(i);
                ctrl.RefreshServiceStatus();
            }

            // Removing at index Count trims surplus tiles from the end; 2 rows and 4 tiles removes
            // index 2 twice. With zero rows every tile goes and only the add button remains.
            while (this.serverPanel.Controls.Count > this.serverBindingSource.Count)
            {
                this.serverPanel.Controls.RemoveAt(this.serverBindingSource.Count);
            }

            this.serverPanel.Controls.Add(this.addServer);

            // sites
            this.sitePanel.Controls.Remove(this.addSite);
            // Sites go through the same reconcile steps as servers, without a status refresh.
            for (int i = 0; i < this.siteBindingSource.Count; i++)
            {
                SiteManager.SiteControl ctrl;
                if (i >= this.sitePanel.Controls.Count)
                {
                    ctrl = new SiteManager.SiteControl();
                    ctrl.SetConfigData((Config.ConfigDataSet)this.siteBindingSource.DataSource);
                    this.sitePanel.Controls.Add(ctrl);
                }
                else
                {
                    ctrl = (SiteManager.SiteControl)this.sitePanel.Controls[i];
                }

                ctrl.SetPosition(i);
            }

            while (this.sitePanel.Controls.Count > this.siteBindingSource.Count)
            {
                this.sitePanel.Controls.RemoveAt(this.siteBindingSource.Count);
            }

            this.sitePanel.Controls.Add(this.addSite);

            // users
            this.userPanel.Controls.Remove(this.addUser);
            // Users follow the same steps; this source sets no Sort, so tiles follow the
            // underlying row order.
            for (int i = 0; i < this.userBindingSource.Count; i++)
            {
                UserManagement.UserControl2 ctrl;
                if (i >= this.userPanel.Controls.Count)
                {
                    ctrl = new UserManagement.UserControl2();
                    ctrl.SetDataSet((Config.ConfigDataSet)this.userBindingSource.DataSource);
                    this.userPanel.Controls.Add(ctrl);
                }
                else
                {
                    ctrl = (UserManagement.UserControl2)this.userPanel.Controls[i];
                }

                ctrl.SetPosition(i);
            }

            while (this.userPanel.Controls.Count > this.userBindingSource.Count)
            {
                this.userPanel.Controls.RemoveAt(this.userBindingSource.Count);
            }

            this.userPanel.Controls.Add(this.addUser);
        }

        /// <summary>
        /// The blank row goes into the dataset held by serverBindingSource, and the panels are
        /// rebuilt so a tile appears for it.
        /// </summary>
        private void addServer_Click(object sender, EventArgs e)
        {
            Config.ConfigDataSet configDataSet = (Config.ConfigDataSet)this.serverBindingSource.DataSource;
            configDataSet.Server.AddServerRow(configDataSet.Server.NewServerRow());
            this.PopulateControlPanel();
        }

        private void addSite_Click(object sender, EventArgs e)
        {
            Config.ConfigDataSet configDataSet = (Config.ConfigDataSet)this.siteBindingSource.DataSource;
            configDataSet.Site.AddSiteRow(configDataSet.Site.NewSiteRow());
            this.PopulateControlPanel();
        }

        private void addUser_Click(object sender, EventArgs e)
        {
            Config.ConfigDataSet configDataSet = (Config.ConfigDataSet)this.userBindingSource.DataSource;
            configDataSet.User.AddUserRow(configDataSet.User.NewUserRow());
            this.PopulateControlPanel();
        }

        /// <summary>
        /// Any list change, including a reset or a sort, rebuilds all three panels, not only the
        /// one whose source changed.
        /// </summary>
        private void serverBindingSource_ListChanged(object sender, ListChangedEventArgs e)
        {
            this.PopulateControlPanel();
        }

        private void siteBindingSource_ListChanged(object sender, ListChangedEventArgs e)
        {
            this.PopulateControlPanel();
        }

        private void userBindingSource_ListChanged(object sender, ListChangedEventArgs e)
        {
            this.PopulateControlPanel();
        }

        #endregion


        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.serverPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.serverControl1 = new ServerStatus.ServerControl();
            this.addServer = new DevExpress.XtraEditors.SimpleButton();
            this.serverBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.sitePanel = new System.Windows.Forms.FlowLayoutPanel();
            this.siteControl1 = new SiteManager.SiteControl();
            this.addSite = new DevExpress.XtraEditors.SimpleButton();
            this.serverLabel = new DevExpress.XtraEditors.LabelControl();
            this.siteLabel = new DevExpress.XtraEditors.LabelControl();
            this.siteBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.userPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.systemUserControl1 = new UserManagement.UserControl2();
            this.addUser = new DevExpress.XtraEditors.SimpleButton();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            this.userBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.panel1 = new System.Windows.Forms.Panel();
            this.splitter2 = new System.Windows.Forms.Splitter();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.serverPanel.SuspendLayout();
            this.sitePanel.SuspendLayout();
            this.userPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.userBindingSource)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // serverPanel
            // 
            this.serverPanel.AllowDrop = true;
            this.serverPanel.AutoScroll = true;
            this.serverPanel.BackColor = System.Drawing.Color.White;
            this.serverPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.serverPanel.Controls.Add(this.serverControl1);
            this.serverPanel.Controls.Add(this.addServer);
            this.serverPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.serverPanel.Location = new System.Drawing.Point(0, 13);
            this.serverPanel.Name = "serverPanel";
            this.serverPanel.Size = new System.Drawing.Size(695, 171);
            this.serverPanel.TabIndex = 0;
            // 
            // serverControl1
            // 
            this.serverControl1.AllowDrop = true;
            this.serverControl1.BackColor = System.Drawing.Color.White;
            this.serverControl1.Location = new System.Drawing.Point(3, 3);
            this.serverControl1.Name = "serverControl1";
            this.serverControl1.SetCurrentPosition(-1);
            this.serverControl1.Size = new System.Drawing.Size(175, 160);
            this.serverControl1.TabIndex = 2;
            // 
            // addServer
            // 
            this.addServer.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.addServer.Location = new System.Drawing.Point(184, 140);
            this.addServer.Name = "addServer";
            this.addServer.Size = new System.Drawing.Size(75, 23);
            this.addServer.TabIndex = 1;
            this.addServer.Text = "Add server";
            this.addServer.Click += new System.EventHandler(this.addServer_Click);
            // 
            // serverBindingSource
            // 
            this.serverBindingSource.DataMember = "Server";
            this.serverBindingSource.DataSource = new EnterpriseDT.Net.FtpServer.Config.ConfigDataSet();
            this.serverBindingSource.Sort = "Name";
            this.serverBindingSource.ListChanged += new System.ComponentModel.ListChangedEventHandler(this.serverBindingSource_ListChanged);
            // 
            // sitePanel
            // 
            this.sitePanel.AllowDrop = true;
            this.sitePanel.AutoScroll = true;
            this.sitePanel.BackColor = System.Drawing.Color.White;
            this.sitePanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.sitePanel.Controls.Add(this.siteControl1);
            this.sitePanel.Controls.Add(this.addSite);
            this.sitePanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.sitePanel.Location = new System.Drawing.Point(0, 203);
            this.sitePanel.Name = "sitePanel";
            this.sitePanel.Size = new System.Drawing.Size(695, 114);
            this.sitePanel.TabIndex = 1;
            // 
            // siteControl1
            // 
            this.siteControl1.AllowDrop = true;
            this.siteControl1.BackColor = System.Drawing.Color.Transparent;
            this.siteControl1.Location = new System.Drawing.Point(3, 3);
            this.siteControl1.Name = "siteControl1";
            this.siteControl1.SetPosition(-1);
            this.siteControl1.Size = new System.Drawing.Size(175, 96);
            this.siteControl1.TabIndex = 2;
            // 
            // addSite
            // 
            this.addSite.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.addSite.Location = new System.Drawing.Point(184, 76);
            this.addSite.Name = "addSite";
            this.addSite.Size = new System.Drawing.Size(75, 23);
            this.addSite.TabIndex = 1;
            this.addSite.Text = "Add site";
            this.addSite.Click += new System.EventHandler(this.addSite_Click);
            // 
            // serverLabel
            // 
            this.serverLabel.Appearance.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.serverLabel.Appearance.Options.UseFont = true;
            this.serverLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.serverLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.serverLabel.Location = new System.Drawing.Point(0, 0);
            this.serverLabel.Name = "serverLabel";
            this.serverLabel.Size = new System.Drawing.Size(695, 13);
            this.serverLabel.TabIndex = 2;
            this.serverLabel.Text = "Machines:";
            // 
            // siteLabel
            // 
            this.siteLabel.Appearance.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.siteLabel.Appearance.Options.UseFont = true;
            this.siteLabel.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.siteLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.siteLabel.Location = new System.Drawing.Point(0, 190);
            this.siteLabel.Name = "siteLabel";
            this.siteLabel.Size = new System.Drawing.Size(695, 13);
            this.siteLabel.TabIndex = 3;
            this.siteLabel.Text = "FTP Sites:";
            // 
            // siteBindingSource
            // 
            this.siteBindingSource.DataMember = "Site";
            this.siteBindingSource.DataSource = new EnterpriseDT.Net.FtpServer.Config.ConfigDataSet();
            this.siteBindingSource.Sort = "Name";
            this.siteBindingSource.ListChanged += new System.ComponentModel.ListChangedEventHandler(this.siteBindingSource_ListChanged);
            // 
            // userPanel
            // 
            this.userPanel.AllowDrop = true;
            this.userPanel.AutoScroll = true;
            this.userPanel.BackColor = System.Drawing.Color.White;
            this.userPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.userPanel.Controls.Add(this.systemUserControl1);
            this.userPanel.Controls.Add(this.addUser);
            this.userPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.userPanel.Location = new System.Drawing.Point(0, 336);
            this.userPanel.Name = "userPanel";
            this.userPanel.Size = new System.Drawing.Size(695, 121);
            this.userPanel.TabIndex = 5;
            // 
            // systemUserControl1
            // 
            this.systemUserControl1.BackColor = System.Drawing.Color.Transparent;
            this.systemUserControl1.Location = new System.Drawing.Point(3, 3);
            this.systemUserControl1.Name = "systemUserControl1";
            this.systemUserControl1.Size = new System.Drawing.Size(89, 35);
            this.systemUserControl1.TabIndex = 2;
            this.systemUserControl1.SetPosition(-1);
            // 
            // addUser
            // 
            this.addUser.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.addUser.Location = new System.Drawing.Point(98, 15);
            this.addUser.Name = "addUser";
            this.addUser.Size = new System.Drawing.Size(75, 23);
            this.addUser.TabIndex = 1;
            this.addUser.Text = "Add user";
            this.addUser.Click += new System.EventHandler(this.addUser_Click);
            // 
            // labelControl3
            // 
            this.labelControl3.Appearance.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelControl3.Appearance.Options.UseFont = true;
            this.labelControl3.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labelControl3.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelControl3.Location = new System.Drawing.Point(0, 323);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new System.Drawing.Size(695, 13);
            this.labelControl3.TabIndex = 4;
            this.labelControl3.Text = "Users:";
            // 
            // userBindingSource
            // 
            this.userBindingSource.DataMember = "User";
            this.userBindingSource.DataSource = new EnterpriseDT.Net.FtpServer.Config.ConfigDataSet();
            this.userBindingSource.ListChanged += new System.ComponentModel.ListChangedEventHandler(this.userBindingSource_ListChanged);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.userPanel);
            this.panel1.Controls.Add(this.labelControl3);
            this.panel1.Controls.Add(this.splitter2);
            this.panel1.Controls.Add(this.sitePanel);
            this.panel1.Controls.Add(this.siteLabel);
            this.panel1.Controls.Add(this.splitter1);
            this.panel1.Controls.Add(this.serverPanel);
            this.panel1.Controls.Add(this.serverLabel);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(695, 457);
            this.panel1.TabIndex = 4;
            // 
            // splitter2
            // 
            this.splitter2.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitter2.Location = new System.Drawing.Point(0, 317);
            this.splitter2.Name = "splitter2";
            this.splitter2.Size = new System.Drawing.Size(695, 6);
            this.splitter2.TabIndex = 4;
            this.splitter2.TabStop = false;
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitter1.Location = new System.Drawing.Point(0, 184);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(695, 6);
            this.splitter1.TabIndex = 3;
            this.splitter1.TabStop = false;
            // 
            // SystemControlPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Name = "ControlPanel";
            this.Size = new System.Drawing.Size(695, 457);
            this.ViewOpening += new System.ComponentModel.CancelEventHandler(this.ControlPanel_ViewOpening);
            this.serverPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.serverBindingSource)).EndInit();
            this.sitePanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.siteBindingSource)).EndInit();
            this.userPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.userBindingSource)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
