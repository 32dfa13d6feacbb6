using EnterpriseDT.Net.FtpServer.Properties;
using EnterpriseDT.Net.Ftp.Forms;

namespace FtpServerConnect
{
    partial class ConnectForm
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectForm));
            this.mainPanel = new DevExpress.XtraEditors.PanelControl();
            this.autoConnect = new System.Windows.Forms.LinkLabel();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.serverPort = new DevExpress.XtraEditors.SpinEdit();
            this.savePasswordCheckBox = new DevExpress.XtraEditors.CheckEdit();
            this.showMessagesCheckBox = new DevExpress.XtraEditors.CheckEdit();
            this.quit = new DevExpress.XtraEditors.SimpleButton();
            this.connect = new DevExpress.XtraEditors.SimpleButton();
            this.adminPassword = new DevExpress.XtraEditors.TextEdit();
            this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
            this.adminUsername = new DevExpress.XtraEditors.TextEdit();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.serverAddress = new DevExpress.XtraEditors.TextEdit();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.messagePanel = new DevExpress.XtraEditors.PanelControl();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.commandTab = new System.Windows.Forms.TabPage();
            this.logTab = new System.Windows.Forms.TabPage();
            this.defaultLookAndFeel1 = new DevExpress.LookAndFeel.DefaultLookAndFeel(this.components);
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.ftpCommandView1 = new EnterpriseDT.Net.Ftp.Forms.FTPCommandView();
            this.ftpLogView1 = new EnterpriseDT.Net.Ftp.Forms.FTPLogView();
            this.ftpStatusBar1 = new EnterpriseDT.Net.Ftp.Forms.FTPStatusBar();
            ((System.ComponentModel.ISupportInitialize)(this.mainPanel)).BeginInit();
            this.mainPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.serverPort.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.savePasswordCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.showMessagesCheckBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.adminPassword.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.adminUsername.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.serverAddress.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.messagePanel)).BeginInit();
            this.messagePanel.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.commandTab.SuspendLayout();
            this.logTab.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.autoConnect);
            this.mainPanel.Controls.Add(this.linkLabel1);
            this.mainPanel.Controls.Add(this.serverPort);
            this.mainPanel.Controls.Add(this.savePasswordCheckBox);
            this.mainPanel.Controls.Add(this.showMessagesCheckBox);
            this.mainPanel.Controls.Add(this.quit);
            this.mainPanel.Controls.Add(this.connect);
            this.mainPanel.Controls.Add(this.adminPassword);
            this.mainPanel.Controls.Add(this.labelControl4);
            this.mainPanel.Controls.Add(this.adminUsername);
            this.mainPanel.Controls.Add(this.labelControl3);
            this.mainPanel.Controls.Add(this.labelControl2);
            this.mainPanel.Controls.Add(this.serverAddress);
            this.mainPanel.Controls.Add(this.labelControl1);
            this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainPanel.Location = new System.Drawing.Point(3, 3);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new System.Drawing.Size(544, 172);
            this.mainPanel.TabIndex = 0;
            // 
            // autoConnect
            // 
            this.autoConnect.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.autoConnect.Location = new System.Drawing.Point(351, 61);
            this.autoConnect.Name = "autoConnect";
            this.autoConnect.Size = new System.Drawing.Size(121, 13);
            this.autoConnect.TabIndex = 11;
            this.autoConnect.TabStop = true;
            this.autoConnect.Text = "Auto-connecting in {0}s";
            this.autoConnect.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.autoConnect.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.autoConnect_LinkClicked_1);
            // 
            // linkLabel1
            // 
            this.linkLabel1.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.linkLabel1.Location = new System.Drawing.Point(76, 109);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(117, 17);
            this.linkLabel1.TabIndex = 10;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "Other settings...";
            this.linkLabel1.Click += new System.EventHandler(this.editHosts);
            // 
            // serverPort
            // 
            this.serverPort.Anchor = (System.Windows.Forms.AnchorStyles.Top);
            this.serverPort.EditValue = ((decimal) (1));
            this.serverPort.Location = new System.Drawing.Point(224, 38);
            this.serverPort.Name = "serverPort";
            this.serverPort.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.serverPort.Properties.IsFloatValue = false;
            this.serverPort.Properties.Mask.EditMask = "N00";
            this.serverPort.Properties.MaxValue = new decimal(new int[] {
            65535,
            0,
            0,
            0});
            this.serverPort.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.serverPort.Size = new System.Drawing.Size(86, 20);
            this.serverPort.TabIndex = 2;
            this.serverPort.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MessageKeyUp);
            // 
            // savePasswordCheckBox
            // 
            this.savePasswordCheckBox.Anchor = (System.Windows.Forms.AnchorStyles.Top);
            this.savePasswordCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", Settings.Default, "SaveAdminPassword", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.savePasswordCheckBox.EditValue = Settings.Default.SaveAdminPassword;
            this.savePasswordCheckBox.Location = new System.Drawing.Point(222, 106);
            this.savePasswordCheckBox.Name = "savePasswordCheckBox";
            this.savePasswordCheckBox.Properties.Caption = "Save password";
            this.savePasswordCheckBox.Size = new System.Drawing.Size(99, 18);
            this.savePasswordCheckBox.TabIndex = 5;
            this.savePasswordCheckBox.TabStop = false;
            this.savePasswordCheckBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MessageKeyUp);
            // 
            // showMessagesCheckBox
            // 
            this.showMessagesCheckBox.Anchor = (System.Windows.Forms.AnchorStyles.Top);
            this.showMessagesCheckBox.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", Settings.Default, "ShowConnectionMessages", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.showMessagesCheckBox.EditValue = Settings.Default.ShowConnectionMessages;
            this.showMessagesCheckBox.Location = new System.Drawing.Point(222, 130);
            this.showMessagesCheckBox.Name = "showMessagesCheckBox";
            this.showMessagesCheckBox.Properties.Caption = "Show connection log";
            this.showMessagesCheckBox.Size = new System.Drawing.Size(126, 18);
            this.showMessagesCheckBox.TabIndex = 6;
            this.showMessagesCheckBox.TabStop = false;
            this.showMessagesCheckBox.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MessageKeyUp);
            // 
            // quit
            // 
            this.quit.Anchor = (System.Windows.Forms.AnchorStyles.Top);
            this.quit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.quit.Location = new System.Drawing.Point(351, 77);
            this.quit.Name = "quit";
            this.quit.Size = new System.Drawing.Size(121, 23);
            this.quit.TabIndex = 9;
            this.quit.Text = "Cancel";
            // 
            // connect
            // 
            this.connect.Anchor = (System.Windows.Forms.AnchorStyles.Top);
            this.connect.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.connect.Appearance.Options.UseFont = true;
            this.connect.Location = new System.Drawing.Point(351, 36);
            this.connect.Name = "connect";
            this.connect.Size = new System.Drawing.Size(121, 23);
            this.connect.TabIndex = 7;
            this.connect.Text = "Connect to server";
            this.connect.Click += new System.EventHandler(this.showHideMessages);
            // 
            // adminPassword
            // 
            this.adminPassword.Anchor = (System.Windows.Forms.AnchorStyles.Top);
            this.adminPassword.Location = new System.Drawing.Point(224, 80);
            this.adminPassword.Name = "adminPassword";
            this.adminPassword.Properties.PasswordChar = '*';
            this.adminPassword.Size = new System.Drawing.Size(113, 20);
            this.adminPassword.TabIndex = 4;
            this.adminPassword.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MessageKeyUp);
            // 
            // labelControl4
            // 
            this.labelControl4.Anchor = (System.Windows.Forms.AnchorStyles.Top);
            this.labelControl4.Location = new System.Drawing.Point(224, 65);
            this.labelControl4.Name = "labelControl4";
            this.labelControl4.Size = new System.Drawing.Size(113, 13);
            this.labelControl4.TabIndex = 6;
            this.labelControl4.Text = "Administrator password";
            // 
            // adminUsername
            // 
            this.adminUsername.Anchor = (System.Windows.Forms.AnchorStyles.Top);
            this.adminUsername.Location = new System.Drawing.Point(79, 80);
            this.adminUsername.Name = "adminUsername";
            this.adminUsername.Size = new System.Drawing.Size(128, 20);
            this.adminUsername.TabIndex = 3;
            this.adminUsername.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MessageKeyUp);
            // 
            // labelControl3
            // 
            this.labelControl3.Anchor = (System.Windows.Forms.AnchorStyles.Top);
            this.labelControl3.Location = new System.Drawing.Point(79, 65);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new System.Drawing.Size(114, 13);
            this.labelControl3.TabIndex = 4;
            this.labelControl3.Text = "Administrator username";
            // 
            // labelControl2
            // 
            this.labelControl2.Anchor = (System.Windows.Forms.AnchorStyles.Top);
            this.labelControl2.Location = new System.Drawing.Point(224, 24);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(86, 13);
            this.labelControl2.TabIndex = 2;
            this.labelControl2.Text = "Server admin port";
            // 
            // serverAddress
            // 
            this.serverAddress.Anchor = (System.Windows.Forms.AnchorStyles.Top);
            this.serverAddress.Location = new System.Drawing.Point(79, 39);
            this.serverAddress.Name = "serverAddress";
            this.serverAddress.Size = new System.Drawing.Size(128, 20);
            this.serverAddress.TabIndex = 1;
            this.serverAddress.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MessageKeyUp);
            // 
            // labelControl1
            // 
            this.labelControl1.Anchor = (System.Windows.Forms.AnchorStyles.Top);
            this.labelControl1.Location = new System.Drawing.Point(79, 24);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(128, 13);
            this.labelControl1.TabIndex = 0;
            this.labelControl1.Text = "Server name or IP address";
            // 
            // messagePanel
            // 
            this.messagePanel.Controls.Add(this.tabControl1);
            this.messagePanel.Controls.Add(this.ftpStatusBar1);
            this.messagePanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.messagePanel.Location = new System.Drawing.Point(3, 175);
            this.messagePanel.Name = "messagePanel";
            this.messagePanel.Size = new System.Drawing.Size(544, 235);
            this.messagePanel.TabIndex = 13;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.commandTab);
            this.tabControl1.Controls.Add(this.logTab);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(3, 3);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(538, 213);
            this.tabControl1.TabIndex = 12;
            // 
            // commandTab
            // 
            this.commandTab.Controls.Add(this.ftpCommandView1);
            this.commandTab.Location = new System.Drawing.Point(4, 22);
            this.commandTab.Name = "commandTab";
            this.commandTab.Padding = new System.Windows.Forms.Padding(3);
            this.commandTab.Size = new System.Drawing.Size(530, 187);
            this.commandTab.TabIndex = 0;
            this.commandTab.Text = "Commands";
            this.commandTab.UseVisualStyleBackColor = true;
            // 
            // logTab
            // 
            this.logTab.Controls.Add(this.ftpLogView1);
            this.logTab.Location = new System.Drawing.Point(4, 22);
            this.logTab.Name = "logTab";
            this.logTab.Padding = new System.Windows.Forms.Padding(3);
            this.logTab.Size = new System.Drawing.Size(530, 187);
            this.logTab.TabIndex = 1;
            this.logTab.Text = "Log Messages";
            this.logTab.UseVisualStyleBackColor = true;
            // 
            // defaultLookAndFeel1
            // 
            this.defaultLookAndFeel1.LookAndFeel.SkinName = "Money Twins";
            // 
            // panelControl1
            // 
            this.panelControl1.Controls.Add(this.mainPanel);
            this.panelControl1.Controls.Add(this.messagePanel);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControl1.Location = new System.Drawing.Point(0, 0);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(550, 413);
            this.panelControl1.TabIndex = 15;
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // ftpCommandView1
            // 
            this.ftpCommandView1.Connection = null;
            this.ftpCommandView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ftpCommandView1.HorizontalScrollbar = true;
            this.ftpCommandView1.ItemHeight = 14;
            this.ftpCommandView1.Location = new System.Drawing.Point(3, 3);
            this.ftpCommandView1.MaxLineLength = 120;
            this.ftpCommandView1.MenuItemClearSelection.Index = 4;
            this.ftpCommandView1.MenuItemClearSelection.Text = "Clear &Selection";
            this.ftpCommandView1.MenuItemDownload.Index = 1;
            this.ftpCommandView1.MenuItemDownload.Text = "&Copy";
            this.ftpCommandView1.MenuItemFreeze.Index = 2;
            this.ftpCommandView1.MenuItemFreeze.Text = "&Freeze";
            this.ftpCommandView1.MenuItemSelectAll.Index = 3;
            this.ftpCommandView1.MenuItemSelectAll.Text = "Select &All";
            this.ftpCommandView1.MenuItemUpload.Index = 0;
            this.ftpCommandView1.MenuItemUpload.Text = "C&lear";
            this.ftpCommandView1.Name = "ftpCommandView1";
            this.ftpCommandView1.Size = new System.Drawing.Size(524, 181);
            this.ftpCommandView1.TabIndex = 10;
            // 
            // ftpLogView1
            // 
            this.ftpLogView1.Connection = null;
            this.ftpLogView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ftpLogView1.HorizontalScrollbar = true;
            this.ftpLogView1.ItemHeight = 14;
            this.ftpLogView1.Location = new System.Drawing.Point(3, 3);
            this.ftpLogView1.MenuItemClearSelection.Index = 4;
            this.ftpLogView1.MenuItemClearSelection.Text = "Clear &Selection";
            this.ftpLogView1.MenuItemDownload.Index = 1;
            this.ftpLogView1.MenuItemDownload.Text = "&Copy";
            this.ftpLogView1.MenuItemFreeze.Index = 2;
            this.ftpLogView1.MenuItemFreeze.Text = "&Freeze";
            this.ftpLogView1.MenuItemSelectAll.Index = 3;
            this.ftpLogView1.MenuItemSelectAll.Text = "Select &All";
            this.ftpLogView1.MenuItemUpload.Index = 0;
            this.ftpLogView1.MenuItemUpload.Text = "C&lear";
            this.ftpLogView1.Name = "ftpLogView1";
            this.ftpLogView1.Size = new System.Drawing.Size(524, 181);
            this.ftpLogView1.TabIndex = 12;
            // 
            // ftpStatusBar1
            // 
            this.ftpStatusBar1.Connection = null;
            this.ftpStatusBar1.FileSizeLabel.BackColor = System.Drawing.SystemColors.Control;
            this.ftpStatusBar1.FileSizeLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.ftpStatusBar1.FileSizeLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.ftpStatusBar1.FileSizeLabel.Location = new System.Drawing.Point(0, 0);
            this.ftpStatusBar1.FileSizeLabel.Name = "sizeLabel";
            this.ftpStatusBar1.FileSizeLabel.Size = new System.Drawing.Size(56, 16);
            this.ftpStatusBar1.FileSizeLabel.TabIndex = 18;
            this.ftpStatusBar1.FileSizeLabel.Text = "12 KB";
            this.ftpStatusBar1.FileSizeLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.ftpStatusBar1.Location = new System.Drawing.Point(3, 216);
            this.ftpStatusBar1.Name = "ftpStatusBar1";
            this.ftpStatusBar1.PercentageLabel.BackColor = System.Drawing.SystemColors.Control;
            this.ftpStatusBar1.PercentageLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.ftpStatusBar1.PercentageLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.ftpStatusBar1.PercentageLabel.Location = new System.Drawing.Point(122, 0);
            this.ftpStatusBar1.PercentageLabel.Name = "percentageLabel";
            this.ftpStatusBar1.PercentageLabel.Size = new System.Drawing.Size(35, 16);
            this.ftpStatusBar1.PercentageLabel.TabIndex = 21;
            this.ftpStatusBar1.PercentageLabel.Text = "28%";
            this.ftpStatusBar1.PercentageLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.ftpStatusBar1.ProgressBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ftpStatusBar1.ProgressBar.Location = new System.Drawing.Point(233, 0);
            this.ftpStatusBar1.ProgressBar.Name = "progressBar";
            this.ftpStatusBar1.ProgressBar.Size = new System.Drawing.Size(99, 16);
            this.ftpStatusBar1.ProgressBar.TabIndex = 24;
            this.ftpStatusBar1.ProgressBar.Value = 28;
            this.ftpStatusBar1.Size = new System.Drawing.Size(538, 16);
            this.ftpStatusBar1.SpeedLabel.BackColor = System.Drawing.SystemColors.Control;
            this.ftpStatusBar1.SpeedLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.ftpStatusBar1.SpeedLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.ftpStatusBar1.SpeedLabel.Location = new System.Drawing.Point(56, 0);
            this.ftpStatusBar1.SpeedLabel.Name = "speedLabel";
            this.ftpStatusBar1.SpeedLabel.Size = new System.Drawing.Size(66, 16);
            this.ftpStatusBar1.SpeedLabel.TabIndex = 20;
            this.ftpStatusBar1.SpeedLabel.Text = "3 KB/s";
            this.ftpStatusBar1.SpeedLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.ftpStatusBar1.StatusLabel.AutoEllipsis = true;
            this.ftpStatusBar1.StatusLabel.BackColor = System.Drawing.SystemColors.Control;
            this.ftpStatusBar1.StatusLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.ftpStatusBar1.StatusLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ftpStatusBar1.StatusLabel.Location = new System.Drawing.Point(0, 0);
            this.ftpStatusBar1.StatusLabel.Name = "statusLabel";
            this.ftpStatusBar1.StatusLabel.Size = new System.Drawing.Size(206, 16);
            this.ftpStatusBar1.StatusLabel.TabIndex = 19;
            this.ftpStatusBar1.StatusLabel.Text = "Downloading filename";
            this.ftpStatusBar1.StopButton.Dock = System.Windows.Forms.DockStyle.Left;
            this.ftpStatusBar1.StopButton.Location = new System.Drawing.Point(216, 0);
            this.ftpStatusBar1.StopButton.Name = "stopButton";
            this.ftpStatusBar1.StopButton.Size = new System.Drawing.Size(17, 16);
            this.ftpStatusBar1.StopButton.TabIndex = 23;
            this.ftpStatusBar1.TabIndex = 11;
            this.ftpStatusBar1.TabStop = true;
            this.ftpStatusBar1.TimeLeftLabel.BackColor = System.Drawing.SystemColors.Control;
            this.ftpStatusBar1.TimeLeftLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.ftpStatusBar1.TimeLeftLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.ftpStatusBar1.TimeLeftLabel.Location = new System.Drawing.Point(157, 0);
            this.ftpStatusBar1.TimeLeftLabel.Name = "timeLeftLabel";
            this.ftpStatusBar1.TimeLeftLabel.Size = new System.Drawing.Size(59, 16);
            this.ftpStatusBar1.TimeLeftLabel.TabIndex = 22;
            this.ftpStatusBar1.TimeLeftLabel.Text = "00:03:45";
            this.ftpStatusBar1.TimeLeftLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.ftpStatusBar1.TransferPanel.Controls.Add(this.ftpStatusBar1.ProgressBar);
            this.ftpStatusBar1.TransferPanel.Controls.Add(this.ftpStatusBar1.StopButton);
            this.ftpStatusBar1.TransferPanel.Controls.Add(this.ftpStatusBar1.TimeLeftLabel);
            this.ftpStatusBar1.TransferPanel.Controls.Add(this.ftpStatusBar1.PercentageLabel);
            this.ftpStatusBar1.TransferPanel.Controls.Add(this.ftpStatusBar1.SpeedLabel);
            this.ftpStatusBar1.TransferPanel.Controls.Add(this.ftpStatusBar1.FileSizeLabel);
            this.ftpStatusBar1.TransferPanel.Dock = System.Windows.Forms.DockStyle.Right;
            this.ftpStatusBar1.TransferPanel.Location = new System.Drawing.Point(206, 0);
            this.ftpStatusBar1.TransferPanel.Name = "transferPanel";
            this.ftpStatusBar1.TransferPanel.Size = new System.Drawing.Size(332, 16);
            this.ftpStatusBar1.TransferPanel.TabIndex = 17;
            // 
            // ConnectForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.quit;
            this.ClientSize = new System.Drawing.Size(550, 413);
            this.Controls.Add(this.panelControl1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(508, 192);
            this.Name = "ConnectForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Connect to Complete FTP Server";
            this.Shown += new System.EventHandler(this.f_ConnectForm_Shown);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ConnectCancelled);
            ((System.ComponentModel.ISupportInitialize)(this.mainPanel)).EndInit();
            this.mainPanel.ResumeLayout(false);
            this.mainPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.serverPort.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.savePasswordCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.showMessagesCheckBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.adminPassword.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.adminUsername.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.serverAddress.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.messagePanel)).EndInit();
            this.messagePanel.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.commandTab.ResumeLayout(false);
            this.logTab.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
