/*
 * Dialog for editing the admin connection settings and the manager logging level. The caller
 * copies a connection in with CopyConnectionIn, the embedded editor changes the form's own copy,
 * and CopyConnectionOut copies it back out. The logging choice is read from application settings
 * in the constructor and written back only when the dialog closes with OK.
 */
namespace SettingsUi
{
    internal class SettingsForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;

        private DevExpress.XtraEditors.PanelControl panelControl;

        private System.Windows.Forms.Label titleLabel;

        private DevExpress.XtraEditors.SimpleButton cancelButton;

        private DevExpress.XtraEditors.SimpleButton okButton;

        /// <summary>
        /// The form's working copy, owned by components and bound to connectionEditor, so edits
        /// never reach the caller's connection directly.
        /// </summary>
        private EnterpriseDT.Net.Ftp.SecureFTPConnection connection;

        private System.Windows.Forms.LinkLabel certManagerLink;

        private System.Windows.Forms.ToolTip toolTip;

        private EnterpriseDT.Net.Ftp.Forms.FTPConnectionEditor connectionEditor;

        private System.Windows.Forms.GroupBox loggingGroupBox;

        private System.Windows.Forms.RadioButton logAllButton;

        private System.Windows.Forms.RadioButton logErrorsButton;

        public SettingsForm()
        {
            InitializeComponent();
            // Any stored level starting with E or e selects errors only; every other value, ALL
            // for example, selects full logging.
            if (EnterpriseDT.Net.FtpServer.Properties.Settings.Default.ManagerLoggingLevel.ToUpper().StartsWith("E"))
            {
                logErrorsButton.Checked = true;
                return;
            }
            logAllButton.Checked = true;
        }

        /// <summary>
        /// Clones source by saving it to a memory stream and loading that into the form's
        /// connection; the stream must be rewound so that Load reads from the start.
        /// </summary>
        public void CopyConnectionIn(EnterpriseDT.Net.Ftp.SecureFTPConnection source)
        {
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            source.Save(stream);
            stream.Seek(0L, System.IO.SeekOrigin.Begin);
            connection.Load(stream);
            stream.Close();
        }

        /// <summary>
        /// The reverse of CopyConnectionIn; the dialog's edits reach target only when this is
        /// called.
        /// </summary>
        public void CopyConnectionOut(EnterpriseDT.Net.Ftp.SecureFTPConnection target)
        {
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            connection.Save(stream);
            stream.Seek(0L, System.IO.SeekOrigin.Begin);
            target.Load(stream);
            stream.Close();
        }

        private void certManagerLink_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            EnterpriseDT.Net.Ftp.Ssl.SSLFTPCertificate.ShowCertificateManager("Manage SSL Certificates", this);
        }

        /// <summary>
        /// DialogResult is OK only after okButton or Enter, since okButton and AcceptButton carry
        /// OK. Cancel, Esc and the close box leave the stored level unchanged.
        /// </summary>
        private void SettingsForm_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            if (DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                EnterpriseDT.Net.FtpServer.Properties.Settings.Default.ManagerLoggingLevel = logErrorsButton.Checked ? "ERROR" : "ALL";
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The connection and the tool tip are created with components so that Dispose releases
        /// them. The editor shows the properties added here, grouped by category, and OK and Cancel
        /// set the DialogResult that SettingsForm_FormClosed reads.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            EnterpriseDT.Net.Ftp.Forms.FTPConnectionProperties connectionProperties = new EnterpriseDT.Net.Ftp.Forms.FTPConnectionProperties();
            panelControl = new DevExpress.XtraEditors.PanelControl();
            connectionEditor = new EnterpriseDT.Net.Ftp.Forms.FTPConnectionEditor();
            connection = new EnterpriseDT.Net.Ftp.SecureFTPConnection(components);
            certManagerLink = new System.Windows.Forms.LinkLabel();
            cancelButton = new DevExpress.XtraEditors.SimpleButton();
            okButton = new DevExpress.XtraEditors.SimpleButton();
            titleLabel = new System.Windows.Forms.Label();
            toolTip = new System.Windows.Forms.ToolTip(components);
            loggingGroupBox = new System.Windows.Forms.GroupBox();
            logErrorsButton = new System.Windows.Forms.RadioButton();
            logAllButton = new System.Windows.Forms.RadioButton();
            ((System.ComponentModel.ISupportInitialize)panelControl).BeginInit();
            panelControl.SuspendLayout();
            loggingGroupBox.SuspendLayout();
            SuspendLayout();
            panelControl.Controls.Add(loggingGroupBox);
            panelControl.Controls.Add(connectionEditor);
            panelControl.Controls.Add(certManagerLink);
            panelControl.Controls.Add(cancelButton);
            panelControl.Controls.Add(okButton);
            panelControl.Controls.Add(titleLabel);
            panelControl.Dock = System.Windows.Forms.DockStyle.Fill;
            panelControl.Location = new System.Drawing.Point(0, 0);
            panelControl.Name = "panelControl1";
            panelControl.Size = new System.Drawing.Size(367, 433);
            panelControl.TabIndex = 0;
            connectionEditor.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            connectionEditor.Connection = connection;
            connectionEditor.HelpBackColor = System.Drawing.SystemColors.Control;
            connectionEditor.HelpForeColor = System.Drawing.SystemColors.ControlText;
            connectionEditor.LineColor = System.Drawing.SystemColors.ScrollBar;
            connectionEditor.Location = new System.Drawing.Point(15, 26);
            connectionEditor.Name = "ftpConnectionEditor1";
            connectionEditor.Properties = connectionProperties;
            connectionEditor.Size = new System.Drawing.Size(340, 299);
            connectionEditor.TabIndex = 5;
            connectionEditor.ViewBackColor = System.Drawing.SystemColors.Window;
            connectionEditor.ViewForeColor = System.Drawing.SystemColors.WindowText;
            connectionEditor.Properties = new EnterpriseDT.Net.Ftp.Forms.FTPConnectionProperties(false);
            connectionEditor.Properties.AddCategory("Connection", "Connection", true);
            connectionEditor.Properties.AddProperty("Connection", "Protocol", "Protocol", "File transfer protocol to use.", true, 0);
            connectionEditor.Properties.AddProperty("Connection", "ServerAddress", "Server Address", "The domain-name or IP address of the FTP server.", true, 1);
            connectionEditor.Properties.AddProperty("Connection", "ServerPort", "Server Port", "Port on the server to which to connect the control-channel.", true, 2);
            connectionEditor.Properties.AddProperty("Connection", "UserName", "User Name", "User-name of account on the server.", true, 3);
            connectionEditor.Properties.AddProperty("Connection", "Password", "Password", "Password of account on the server.", true, 4);
            connectionEditor.Properties.AddProperty("Connection", "ProxySettings", "Proxy Settings", "Settings for HTTP and SOCKS proxies.", true, 9);
            connectionEditor.Properties.AddCategory("FTP/FTPS", "FTP/FTPS", true);
            connectionEditor.Properties.AddProperty("FTP/FTPS", "ActivePortRange", "Active Port Range", "Specifies the range of ports to be used for data-channels in active mode.", true, -1);
            connectionEditor.Properties.AddProperty("FTP/FTPS", "AutoPassiveIPSubstitution", "Auto Passive IP Substitution", "Ensures that data-socket connections are made to the same IP address that the control socket is connected to.", true, -1);
            connectionEditor.Properties.AddProperty("FTP/FTPS", "CipherSuites", "Cipher Suites", " Get/sets the cipher-suites permissible during establishment of a secure connection.", true, -1);
            connectionEditor.Properties.AddProperty("FTP/FTPS", "ClientCertificate", "Client Certificate", " The certificate to be presented to the server.", true, -1);
            connectionEditor.Properties.AddProperty("FTP/FTPS", "ConnectMode", "Connect Mode", "The connection-mode of data-channels.  Usually passive when FTP client is behind a firewall.", true, -1);
            connectionEditor.Properties.AddProperty("FTP/FTPS", "PublicIPAddress", "Public IP Address", "IP address of the client as the server sees it.", true, -1);
            connectionEditor.Properties.AddProperty("FTP/FTPS", "ServerCommonName", "Server Common Name", " The name to be used when performing a name-check during the validation of the server certificate.", true, -1);
            connectionEditor.Properties.AddProperty("FTP/FTPS", "ServerValidationCertificate", "Server Validation Certificate", "The certificate used to validate the server's certificate (only if it is self-signed).", true, -1);
            connectionEditor.Properties.AddProperty("FTP/FTPS", "TimeDifference", "Time Difference", "Time difference between server and client (relative to client).", true, -1);
            connectionEditor.Properties.AddCategory("FTPS/SFTP", "FTPS/SFTP", true);
            connectionEditor.Properties.AddProperty("FTPS/SFTP", "ServerValidation", "Server Validation", "Method by which the server's certificate (FTPS) or public key (SFTP) is validated.", true, -1);
            connectionEditor.Properties.AddCategory("SFTP", "SFTP", true);
            connectionEditor.Properties.AddProperty("SFTP", "AuthenticationMethod", "Authentication Method", "Current authentication type being used", true, -1);
            connectionEditor.Properties.AddProperty("SFTP", "ClientPrivateKeyFile", "Client Private Key File", "Path of the private key file used to authenticate the client.", true, -1);
            connectionEditor.Properties.AddProperty("SFTP", "ClientPrivateKeyPassphrase", "Client Private Key Passphrase", "Passphrase of the private key file used to authenticate the client.", true, -1);
            connectionEditor.Properties.AddProperty("SFTP", "KnownHosts", "Known Hosts", "Manager of the list of known hosts used to authenticate the server.", true, -1);
            connectionEditor.Properties.AddProperty("SFTP", "PreferredCipherAlgorithms", "Preferred Cipher Algorithms", "Preferred algorithms to use for encryption", true, -1);
            connectionEditor.Properties.AddProperty("SFTP", "PreferredCompressionAlgorithms", "Preferred Compression Algorithms", "Preferred algorithms to use for compression", true, -1);
            connectionEditor.Properties.AddProperty("SFTP", "PreferredHostKeyAlgorithms", "Preferred Host Key Algorithms", "Preferred algorithms to use for server authentication via public key", true, -1);
            connectionEditor.Properties.AddProperty("SFTP", "PreferredKeyExchangeMethods", "Preferred Key Exchange Methods", "Preferred key exchange methods to use", true, -1);
            connectionEditor.Properties.AddProperty("SFTP", "PreferredMACAlgorithms", "Preferred MAC Algorithms", "Preferred MAC algorithms to use", true, -1);
            connectionEditor.Properties.AddCategory("Transfer", "Transfer", true);
            connectionEditor.Properties.AddProperty("Transfer", "CompressionPreferred", "Compression Preferred", "Enable/disable compression for transfers.", true, -1);
            connectionEditor.Properties.AddProperty("Transfer", "RetryCount", "Retry Count", "Number of times to retry a failing file-transfer before giving up.", true, -1);
            connectionEditor.Properties.AddProperty("Transfer", "RetryDelay", "Retry Delay", "Milliseconds to wait for before retrying a failing file-transfer (if RetryCount>0).", true, -1);
            connectionEditor.Properties.AddProperty("Transfer", "Timeout", "Timeout", "TCP timeout (in milliseconds) on the underlying sockets (0 means none).", true, -1);
            connection.ClientPrivateKeyBytes = null;
            connection.DefaultSyncRules.FilterCallback = null;
            connection.DefaultSyncRules.IgnoreCase = false;
            connection.ParentControl = this;
            certManagerLink.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            certManagerLink.AutoSize = true;
            certManagerLink.Location = new System.Drawing.Point(12, 382);
            certManagerLink.Name = "certManager";
            certManagerLink.Size = new System.Drawing.Size(181, 13);
            certManagerLink.TabIndex = 4;
            certManagerLink.TabStop = true;
            certManagerLink.Text = "Manage SSL certificates (FTPS only)";
            toolTip.SetToolTip(certManagerLink, "Manage SSL certificates used for validating FTPS connections (only).");
            certManagerLink.LinkClicked += certManagerLink_LinkClicked;
            cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Location = new System.Drawing.Point(280, 398);
            cancelButton.Name = "cancel";
            cancelButton.Size = new System.Drawing.Size(75, 23);
            cancelButton.TabIndex = 3;
            cancelButton.Text = "Cancel";
            okButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            okButton.Location = new System.Drawing.Point(199, 398);
            okButton.Name = "ok";
            okButton.Size = new System.Drawing.Size(75, 23);
            okButton.TabIndex = 2;
            okButton.Text = "OK";
            titleLabel.AutoSize = true;
            titleLabel.Location = new System.Drawing.Point(12, 9);
            titleLabel.Name = "label1";
            titleLabel.Size = new System.Drawing.Size(137, 13);
            titleLabel.TabIndex = 0;
            titleLabel.Text = "Admin Connection Settings:";
            loggingGroupBox.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            loggingGroupBox.Controls.Add(logAllButton);
            loggingGroupBox.Controls.Add(logErrorsButton);
            loggingGroupBox.Location = new System.Drawing.Point(15, 331);
            loggingGroupBox.Name = "loggingGroupBox";
            loggingGroupBox.Size = new System.Drawing.Size(340, 48);
            loggingGroupBox.TabIndex = 6;
            loggingGroupBox.TabStop = false;
            loggingGroupBox.Text = "Manager logging level";
            logErrorsButton.Anchor = System.Windows.Forms.AnchorStyles.Top;
            logErrorsButton.AutoSize = true;
            logErrorsButton.Location = new System.Drawing.Point(46, 19);
            logErrorsButton.Name = "logErrors";
            logErrorsButton.Size = new System.Drawing.Size(100, 17);
            logErrorsButton.TabIndex = 1;
            logErrorsButton.TabStop = true;
            logErrorsButton.Text = "Errors only (fast)";
            logErrorsButton.UseVisualStyleBackColor = true;
            logAllButton.Anchor = System.Windows.Forms.AnchorStyles.Top;
            logAllButton.AutoSize = true;
            logAllButton.Location = new System.Drawing.Point(171, 19);
            logAllButton.Name = "logAll";
            logAllButton.Size = new System.Drawing.Size(122, 17);
            logAllButton.TabIndex = 2;
            logAllButton.TabStop = true;
            logAllButton.Text = "Full diagnostic (slow)";
            logAllButton.UseVisualStyleBackColor = true;
            AcceptButton = okButton;
            AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = cancelButton;
            ClientSize = new System.Drawing.Size(367, 433);
            Controls.Add(panelControl);
            MaximizeBox = false;
            MinimizeBox = false;
            MinimumSize = new System.Drawing.Size(310, 373);
            Name = "SettingsForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Connection Settings";
            FormClosed += SettingsForm_FormClosed;
            ((System.ComponentModel.ISupportInitialize)panelControl).EndInit();
            panelControl.ResumeLayout(false);
            panelControl.PerformLayout();
            loggingGroupBox.ResumeLayout(false);
            loggingGroupBox.PerformLayout();
            ResumeLayout(false);
        }
    }
}
