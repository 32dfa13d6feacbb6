/*
 * A monitoring view that lets the user edit, load, save and open an FTP client connection. File
 * lists, a status bar, a command view and a log view are all bound to one SecureFTPConnection. The
 * path of the last settings file is kept under the per-user application registry key; the
 * constructor loads the connection from it and forgets the path if the file is gone or fails to
 * load. Loading or saving through the FTPController records the new path and clears
 * connectionChanged, while edits made while disconnected set it, and closing the view then asks
 * whether to save. Connection events switch the connect button between Connect and Disconnect and
 * enable the load button only while disconnected.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml.Xsl;
using DevExpress.XtraEditors;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.Ftp.Forms;

namespace EnterpriseDT.Net.FtpServer.Manager.View.Monitoring
{
    /// <summary>
    /// A client view that uses the FTP controls to access the server
    /// </summary>
    public class ClientView : ViewBase
    {
        /// <summary>
        /// Registry value name under Application.UserAppDataRegistry that holds the remembered
        /// settings path; it is read and written only through the TestClientSettingsFile property.
        /// </summary>
        const string TestClientSettingsKey = "TestClientSettingsFile";

        /// <summary>
        /// True when connection properties were edited while disconnected and not since loaded or
        /// saved through the controller. The constructor clears it after its own Load so that load
        /// does not count as an edit, and ClientView_ViewClosing checks it.
        /// </summary>
        private bool connectionChanged;

        /// <summary>
        /// ftpConnection1 and ftpConnectionController1 are both constructed with this container,
        /// and Dispose releases the container.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Outer splitter of the first editor and file-list set; its Panel1 holds
        /// ftpConnectionEditor1 and is the panel the connection events collapse and restore.
        /// </summary>
        private System.Windows.Forms.SplitContainer splitContainer1;
        private FTPConnectionEditor ftpConnectionEditor1;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.SplitContainer splitContainer3;
        private FTPLocalFileList ftpLocalFileList1;
        private System.Windows.Forms.Panel panel1;
        private FTPRemoteFileList ftpRemoteFileList1;
        private FTPStatusBar ftpStatusBar1;
        private System.Windows.Forms.TabControl clientMessageTabControl;
        private System.Windows.Forms.TabPage commandTab;
        private FTPCommandView ftpCommandView1;
        private System.Windows.Forms.TabPage clientLogTab;
        private FTPLogView ftpLogView1;
        /// <summary>
        /// Outer splitter of the second set and the one added to this view's Controls, with
        /// ftpConnectionEditor2 on the left and the file lists and message tabs on the right.
        /// </summary>
        private System.Windows.Forms.SplitContainer splitContainer4;
        /// <summary>
        /// Second editor on the same connection; AddEditorProperties gives it the same property
        /// layout as ftpConnectionEditor1.
        /// </summary>
        private FTPConnectionEditor ftpConnectionEditor2;
        private System.Windows.Forms.SplitContainer splitContainer5;
        private System.Windows.Forms.SplitContainer splitContainer6;
        private FTPLocalFileList ftpLocalFileList2;
        private System.Windows.Forms.Panel panel2;
        private FTPRemoteFileList ftpRemoteFileList2;
        private FTPStatusBar ftpStatusBar2;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private FTPCommandView ftpCommandView2;
        private System.Windows.Forms.TabPage tabPage2;
        private FTPLogView ftpLogView2;
        private DevExpress.XtraEditors.SimpleButton saveSettings;
        private DevExpress.XtraEditors.SimpleButton loadSettings;
        private DevExpress.XtraEditors.SimpleButton connect;
        /// <summary>
        /// The single connection that every editor, file list, status bar, command view and log
        /// view here is bound to; its Connected, Closed and PropertyChanged events drive the
        /// handlers below.
        /// </summary>
        private SecureFTPConnection ftpConnection1;
        /// <summary>
        /// Owns the load and save file dialogs and is given the connect button as both its connect
        /// and close event source; its Loaded and Saved events update the remembered path.
        /// </summary>
        private FTPController ftpConnectionController1;
        private DevExpress.XtraEditors.SimpleButton simpleButton1;
        private DevExpress.XtraEditors.SimpleButton simpleButton2;
        private DevExpress.XtraEditors.SimpleButton simpleButton3;

		//=====================================================================
        public ClientView()
        {
            // Has to run first, because the TestClientSettingsFile setter touches the controller's
            // dialogs and Load needs ftpConnection1, both of which are created here.
            InitializeComponent();

            // load settings from the file used last time
            string settingsFile = TestClientSettingsFile;
            // A null path means nothing is remembered, so the connection keeps the values set in
            // InitializeComponent.
            if (settingsFile != null)
            {
                if (File.Exists(settingsFile))
                {
                    try
                    {
                        // Any exception from Load is swallowed and the path is dropped from the
                        // registry, so an unreadable file is not tried again on the next start.
                        this.ftpConnection1.Load(settingsFile);
                    }
                    catch
                    {
                        // ignore errors
                        this.TestClientSettingsFile = null;
                    }
                }
                else
                {
                    // The remembered file no longer exists, so its registry value is deleted. This
                    // runs only after a non-null value was read, so DeleteValue always finds the
                    // name.
                    this.TestClientSettingsFile = null;
                }
            }

            // reset changed flag
            this.connectionChanged = false;
        }

        /// <summary>
        /// Handles ViewClosing, where setting e.Cancel keeps the view open. The user sees the
        /// Yes/No/Cancel prompt only when connectionChanged is set, and answering No closes the
        /// view without saving.
        /// </summary>
        private void ClientView_ViewClosing(object sender, CancelEventArgs e)
        {
            // ask to save connection details if changed
            if ( this.connectionChanged )
            {
                DialogResult dr = MessageBox.Show(this, 
                    "Connection properties have been changed.  " +
                    "Would you like to save them?",
                    "Closing", MessageBoxButtons.YesNoCancel, 
                    MessageBoxIcon.Question );

                // The save goes straight to the remembered path without showing a dialog, or
                // through the Save dialog when no path is remembered.
                if ( dr == DialogResult.Yes )
                {
                    if (TestClientSettingsFile != null)
                        this.ftpConnection1.Save(TestClientSettingsFile);
                    else
                        this.ftpConnectionController1.Save();
                }
                else if ( dr == DialogResult.Cancel )
                {
                    // Stop the application closing and return back to edit the file.
                    e.Cancel = true;
                }
            }
        }

		//=====================================================================
        private void ftpConnection1_Connected(
            object sender, FTPConnectionEventArgs e)
        {
            // Only a successful connection changes the UI. It collapses the panel holding
            // ftpConnectionEditor1, relabels the shared connect button and blocks loading another
            // settings file until Closed fires.
            if (e.IsConnected)
            {
                this.splitContainer1.Panel1Collapsed = true;

                this.connect.Text = "Disconnect";
                this.loadSettings.Enabled = false;
            }
        }

        /// <summary>
        /// Handles the connection's Closed event and undoes the three changes made on connect,
        /// whatever the event arguments say.
        /// </summary>
        private void ftpConnection1_Disconnected(
            object sender, FTPConnectionEventArgs e)
        {
            this.splitContainer1.Panel1Collapsed = false;
            this.connect.Text = "Connect";
            this.loadSettings.Enabled = true;
        }

		//=====================================================================
        private string TestClientSettingsFile
        {
            // GetValue yields null for a missing name, so an absent value reads as null; the cast
            // throws if something other than a string was stored under the key.
            get
            {
                // return location from the registry
                return (string) 
                    Application.UserAppDataRegistry.GetValue(
                    ClientView.TestClientSettingsKey);
            }
            set
            {
                // RegistryKey.DeleteValue(string) throws when the name is absent, so null should
                // only be assigned while a path is stored.
                if (value == null)
                {
                    // delete location from the registry
                    Application.UserAppDataRegistry.DeleteValue(
                        ClientView.TestClientSettingsKey);
                }
                else
                {
                    // save location to the registry
                    Application.UserAppDataRegistry.SetValue(
                        ClientView.TestClientSettingsKey, value);

                    // A non-null path also preselects the file in both controller dialogs, so Load
                    // and Save open on the last-used file.
                    this.ftpConnectionController1.LoadDialog.FileName = value;
                    this.ftpConnectionController1.SaveDialog.FileName = value;
                }
            }
        }
		//=====================================================================
        private void loadSettings_Click(object sender, EventArgs e)
        {
                // Shows the controller's load dialog; its Loaded event, handled by
                // ftpConnectionController1_Loaded, records the chosen path and clears
                // connectionChanged.
                this.ftpConnectionController1.Load();
        }

        private void saveSettings_Click(object sender, EventArgs e)
        {
            // Overwrites the remembered file without a dialog only when a path is stored and that
            // file still exists on disk. The closing prompt checks only that a path is stored.
            if (TestClientSettingsFile != null &&
                File.Exists(TestClientSettingsFile))
            {
                try
                {
                    this.ftpConnection1.Save( TestClientSettingsFile );
                }
                catch
                {
                    // On failure the user is told first and then gets the Save dialog, so the
                    // settings can still be written to another file.
                    MessageBox.Show(this, "Error while saving file to " + 
                        TestClientSettingsFile, "Cannot Save File", 
                        MessageBoxButtons.OK, MessageBoxIcon.Hand);

                    this.ftpConnectionController1.Save();
                }
            }
            else
            {
                // Covers both a missing path and a deleted file; the dialog chooses the target,
                // and the Saved handler then records that choice.
                this.ftpConnectionController1.Save();
            }
        }
		//=====================================================================
        private void ftpConnectionController1_Loaded(object sender, 
            FTPLoadSaveEventArgs e)
        {
            // Record location of file so gets loaded next time
            this.TestClientSettingsFile = e.FileName;

            // Flag as unchanged, since new connection 
            this.connectionChanged = false;
        }

        /// <summary>
        /// Remembering e.FileName makes the constructor reload this file on the next start and
        /// preselects it in both dialogs. A null file name here would go down the setter's delete
        /// branch.
        /// </summary>
        private void ftpConnectorController1_Saved(object sender, 
            FTPLoadSaveEventArgs e)
        {
            // Record location of file so gets loaded next time
            this.TestClientSettingsFile = e.FileName;

            // now saved, so reset changed flag
            this.connectionChanged = false;
        }

        /// <summary>
        /// Edits count only while disconnected, so property changes raised during a session do not
        /// mark the settings as unsaved.
        /// </summary>
        private void ftpConnection1_PropertyChanged(object sender, 
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!ftpConnection1.IsConnected)
            {
                // Changed so save before next connect
                this.connectionChanged = true;
            }
        }

        /// <summary>
        /// Resets the shared Singletons.InstanceHolder instance only when it reports not Connected,
        /// and otherwise does nothing. The same button is also given to the controller as
        /// ConnectEventSource and CloseEventSource in InitializeComponent, apart from this handler.
        /// </summary>
        private void connect_Click( object sender, System.EventArgs e )
        {
            if (!Singletons.InstanceHolder.GetInstance().Connected )
            {
                Singletons.InstanceHolder.GetInstance().Reset();
            }

        }

        private void simpleButton2_Click(object sender, EventArgs e)
        {
        }

        private void simpleButton3_Click( object sender, System.EventArgs e )
        {
        }

        private void simpleButton1_Click(object sender, EventArgs e)
        {
        }

		//=====================================================================
        protected override void Dispose(bool disposing)
        {
            // components is set at the start of InitializeComponent, so it is null only if that
            // never ran. Disposing it releases the container that the connection and controller
            // were constructed with.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Replaces the editor's property set with a fresh FTPConnectionProperties(false) and
        /// rebuilds it category by category, so the set InitializeComponent assigned just before
        /// the call is discarded. Each AddProperty passes the category, the connection property
        /// name, its display label and its help text. The Connection category passes explicit
        /// positions 0 to 6 and 9 to 12, and every later property passes -1.
        /// </summary>
        private static void AddEditorProperties(FTPConnectionEditor editor)
        {
            // Has to come before the AddCategory and AddProperty calls, since they all go to this
            // new editor.Properties object.
            editor.Properties = new FTPConnectionProperties(false);
            editor.Properties.AddCategory("Connection", "Connection", true);
            editor.Properties.AddProperty("Connection", "Protocol", "Protocol", "File transfer protocol to use.", true, 0);
            editor.Properties.AddProperty("Connection", "ServerAddress", "Server Address", "The domain-name or IP address of the FTP server.", true, 1);
            editor.Properties.AddProperty("Connection", "ServerPort", "Server Port", "Port on the server to which to connect the control-channel.", true, 2);
            editor.Properties.AddProperty("Connection", "UserName", "User Name", "User-name of account on the server.", true, 3);
            editor.Properties.AddProperty("Connection", "Password", "Password", "Password of account on the server.", true, 4);
            editor.Properties.AddProperty("Connection", "ServerDirectory", "Server Directory", "Current/initial working directory on server.", true, 5);
            editor.Properties.AddProperty("Connection", "LocalDirectory", "Local Directory", "Working directory on the local file-system into which files are downloaded.", true, 6);
            editor.Properties.AddProperty("Connection", "ProxySettings", "Proxy Settings", "Settings for HTTP and SOCKS proxies.", true, 9);
            editor.Properties.AddProperty("Connection", "KeepAliveIdle", "Keep Alive Idle", "If KeepAliveIdle is set then the client will periodically contact the server in idle time so that the connection doesn't time out.", true, 10);
            editor.Properties.AddProperty("Connection", "KeepAliveTransfer", "Keep Alive Transfer", "If KeepAliveTransfer is set then the client will periodically contact the server during large transfers so that the connection doesn't time out.", true, 11);
            editor.Properties.AddProperty("Connection", "KeepAlivePeriodSecs", "Keep Alive Period Secs", "KeepAlivePeriodSecs is the period (in seconds) at which the client contacts the server so that the connection doesn't time out.", true, 12);
            // Every later category is added before the properties that name it, following the same
            // pattern as Connection.
            editor.Properties.AddCategory("FTP/FTPS", "FTP/FTPS", true);
            editor.Properties.AddProperty("FTP/FTPS", "ActivePortRange", "Active Port Range", "Specifies the range of ports to be used for data-channels in active mode.", true, -1);
            editor.Properties.AddProperty("FTP/FTPS", "AutoLogin", "Auto Login", "Determines if the component will automatically log in upon connection.", true, -1);
            editor.Properties.AddProperty("FTP/FTPS", "AutoPassiveIPSubstitution", "Auto Passive IP Substitution", "Ensures that data-socket connections are made to the same IP address that the control socket is connected to.", true, -1);
            editor.Properties.AddProperty("FTP/FTPS", "AutoSecure", "Auto Secure", " Determines if the component will automatically switch to SSL/TLS in upon connection.", true, -1);
            editor.Properties.AddProperty("FTP/FTPS", "CipherSuites", "Cipher Suites", " Get/sets the cipher-suites permissible during establishment of a secure connection.", true, -1);
            editor.Properties.AddProperty("FTP/FTPS", "ClientCertificate", "Client Certificate", " The certificate to be presented to the server.", true, -1);
            editor.Properties.AddProperty("FTP/FTPS", "CommandEncoding", "Command Encoding", "The character-encoding to use for FTP control commands.", true, -1);
            editor.Properties.AddProperty("FTP/FTPS", "ConnectMode", "Connect Mode", "The connection-mode of data-channels.  Usually passive when FTP client is behind a firewall.", true, -1);
            editor.Properties.AddProperty("FTP/FTPS", "DirectoryEmptyMessages", "Directory Empty Messages", "Holds fragments of server messages that indicate a directory is empty.", true, -1);
            editor.Properties.AddProperty("FTP/FTPS", "FileNotFoundMessages", "File Not Found Messages", "Holds fragments of server messages that indicate a file was not found.", true, -1);
            editor.Properties.AddProperty("FTP/FTPS", "MultiTransferCountBeforeSleep", "Multi Transfer Count Before Sleep", "Number of transfers before \"sleeping\" during multiple FTP/FTPS data transfers.", true, -1);
            editor.Properties.AddProperty("FTP/FTPS", "MultiTransferSleepEnabled", "Multi Transfer Sleep Enabled", "Determines whether or not \"sleeping\" is enabled during multiple FTP/FTPS data transfers.", true, -1);
            editor.Properties.AddProperty("FTP/FTPS", "MultiTransferSleepTime", "Multi Transfer Sleep Time", "Number of seconds spent \"sleeping\" during multiple FTP/FTPS data transfers.", true, -1);
            editor.Properties.AddProperty("FTP/FTPS", "ParsingCulture", "Parsing Culture", "The culture for parsing file listings.", true, -1);
            editor.Properties.AddProperty("FTP/FTPS", "PublicIPAddress", "Public IP Address", "IP address of the client as the server sees it.", true, -1);
            editor.Properties.AddProperty("FTP/FTPS", "ServerCommonName", "Server Common Name", " The name to be used when performing a name-check during the validation of the server certificate.", true, -1);
            editor.Properties.AddProperty("FTP/FTPS", "ShowHiddenFiles", "Show Hidden Files", "Include hidden files in operations that involve directory listings.", true, -1);
            editor.Properties.AddProperty("FTP/FTPS", "SSLVersion", "SSL Version", " SSL/TLS version to use.", true, -1);
            editor.Properties.AddProperty("FTP/FTPS", "StrictReturnCodes", "Strict Return Codes", "Controls whether or not checking of return codes is strict.", true, -1);
            editor.Properties.AddProperty("FTP/FTPS", "TimeDifference", "Time Difference", "Time difference between server and client (relative to client).", true, -1);
            editor.Properties.AddProperty("FTP/FTPS", "TransferCompleteMessages", "Transfer Complete Messages", "Holds fragments of server messages that indicate a transfer completed.", true, -1);
            editor.Properties.AddProperty("FTP/FTPS", "UseUnencryptedCommands", "Use Unencrypted Commands", " Switches to an unencrypted command channel", true, -1);
            editor.Properties.AddCategory("FTP/FTPS/HTTP", "FTP/FTPS/HTTP", true);
            editor.Properties.AddProperty("FTP/FTPS/HTTP", "DataEncoding", "Data Encoding", "The character-encoding to use for data transfers in ASCII mode only.", true, -1);
            editor.Properties.AddCategory("FTPS/SFTP", "FTPS/SFTP", true);
            editor.Properties.AddProperty("FTPS/SFTP", "ServerCompatibility", "Server Compatibility", " Controls various server security compatibility features.", true, -1);
            editor.Properties.AddProperty("FTPS/SFTP", "ServerValidation", "Server Validation", "Method by which the server's certificate is validated.", true, -1);
            editor.Properties.AddCategory("Licensing", "Licensing", true);
            editor.Properties.AddProperty("Licensing", "LicenseKey", "License Key", "License key.", true, -1);
            editor.Properties.AddProperty("Licensing", "LicenseOwner", "License Owner", "License owner.", true, -1);
            editor.Properties.AddCategory("SFTP", "SFTP", true);
            editor.Properties.AddProperty("SFTP", "AuthenticationMethod", "Authentication Method", "Current authentication type being used", true, -1);
            editor.Properties.AddProperty("SFTP", "ClientPrivateKeyFile", "Client Private Key File", "Path of the private key file used to authenticate the client.", true, -1);
            editor.Properties.AddProperty("SFTP", "DefaultPermissions", "Default Permissions", "Default file creation mode permissions.", true, -1);
            editor.Properties.AddProperty("SFTP", "KBIPrompts", "KBI Prompts", "List of prompts used for keyboard interactive authentication", true, -1);
            editor.Properties.AddProperty("SFTP", "KnownHosts", "Known Hosts", "Manager of the list of known hosts used to authenticate the server.", true, -1);
            editor.Properties.AddProperty("SFTP", "PreferredCipherAlgorithms", "Preferred Cipher Algorithms", "Preferred algorithms to use for encryption", true, -1);
            editor.Properties.AddProperty("SFTP", "PreferredCompressionAlgorithms", "Preferred Compression Algorithms", "Preferred algorithms to use for compression", true, -1);
            editor.Properties.AddProperty("SFTP", "PreferredHostKeyAlgorithms", "Preferred Host Key Algorithms", "Preferred algorithms to use for server authentication via public key", true, -1);
            editor.Properties.AddProperty("SFTP", "PreferredMACAlgorithms", "Preferred MAC Algorithms", "Preferred MAC algorithms to use", true, -1);
            editor.Properties.AddProperty("SFTP", "SSHMaxPacketSize", "SSH Max Packet Size", "SSH maximum packet size.", true, -1);
            editor.Properties.AddProperty("SFTP", "SSHWindowSize", "SSH Window Size", "SSH window size", true, -1);
            editor.Properties.AddProperty("SFTP", "UMask", "U Mask", "File creation mode mask applied to the default permissions to create the final permission set.", true, -1);
            editor.Properties.AddCategory("Transfer", "Transfer", true);
            editor.Properties.AddProperty("Transfer", "CloseStreamsAfterTransfer", "Close Streams After Transfer", "Determines if stream-based transfer-methods should close the stream once the transfer is completed.", true, -1);
            editor.Properties.AddProperty("Transfer", "DefaultSyncRules", "Default Sync Rules", "Rules that are used during synchronization operations when no other rules are specified.", true, -1);
            editor.Properties.AddProperty("Transfer", "DeleteOnFailure", "Delete On Failure", "Controls whether or not a file is deleted when a failure occurs while it is transferred.", true, -1);
            editor.Properties.AddProperty("Transfer", "DetectTransferMode", "Detect Transfer Mode", "Determines whether the transfer mode in operations involving multiple files is automatically changed between ASCII and binary as appropriate.", true, -1);
            editor.Properties.AddProperty("Transfer", "Timeout", "Timeout", "TCP timeout (in milliseconds) on the underlying sockets (0 means none).", true, -1);
            editor.Properties.AddProperty("Transfer", "TransferBufferSize", "Transfer Buffer Size", "The size of the buffers used in writing to and reading from the data sockets.", true, -1);
            editor.Properties.AddProperty("Transfer", "TransferNotifyInterval", "Transfer Notify Interval", "The number of bytes transferred between each notification of the BytesTransferred event.", true, -1);
            editor.Properties.AddProperty("Transfer", "TransferType", "Transfer Type", "The type of file transfer to use, i.e. BINARY or ASCII.", true, -1);
            editor.Properties.AddCategory("Version", "Version", true);
            editor.Properties.AddProperty("Version", "BuildTimestamp", "Build Timestamp", "The build timestamp of the assembly.", true, -1);
            editor.Properties.AddProperty("Version", "Version", "Version", "The assembly's version string.", true, -1);
        }

        /// <summary>
        /// Builds two identical control sets, each with an editor, local and remote file lists, a
        /// status bar and command and log tabs, and binds all of them to ftpConnection1. Only
        /// splitContainer4, which holds the second set, and the six buttons are added to this
        /// view's Controls. Layout is suspended on every container first and resumed with
        /// ResumeLayout(false) at the end, so the nested docking is applied once. It also wires the
        /// connection, controller, button and ViewClosing events the handlers above depend on, and
        /// sets ftpRemoteFileList2 as the connection's ParentControl.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            FTPConnectionProperties ftpConnectionProperties1 = new FTPConnectionProperties();
            FTPConnectionProperties ftpConnectionProperties2 = new FTPConnectionProperties();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.ftpConnectionEditor1 = new FTPConnectionEditor();
            this.ftpConnection1 = new SecureFTPConnection(this.components);
            this.ftpLocalFileList2 = new FTPLocalFileList();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.splitContainer3 = new System.Windows.Forms.SplitContainer();
            this.ftpLocalFileList1 = new FTPLocalFileList();
            this.panel1 = new System.Windows.Forms.Panel();
            this.ftpRemoteFileList1 = new FTPRemoteFileList();
            this.ftpStatusBar1 = new FTPStatusBar();
            this.clientMessageTabControl = new System.Windows.Forms.TabControl();
            this.commandTab = new System.Windows.Forms.TabPage();
            this.ftpCommandView1 = new FTPCommandView();
            this.clientLogTab = new System.Windows.Forms.TabPage();
            this.ftpLogView1 = new FTPLogView();
            this.ftpRemoteFileList2 = new FTPRemoteFileList();
            this.splitContainer4 = new System.Windows.Forms.SplitContainer();
            this.ftpConnectionEditor2 = new FTPConnectionEditor();
            this.splitContainer5 = new System.Windows.Forms.SplitContainer();
            this.splitContainer6 = new System.Windows.Forms.SplitContainer();
            this.panel2 = new System.Windows.Forms.Panel();
            this.ftpStatusBar2 = new FTPStatusBar();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.ftpCommandView2 = new FTPCommandView();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.ftpLogView2 = new FTPLogView();
            this.saveSettings = new DevExpress.XtraEditors.SimpleButton();
            this.loadSettings = new DevExpress.XtraEditors.SimpleButton();
            this.connect = new DevExpress.XtraEditors.SimpleButton();
            this.ftpConnectionController1 = new FTPController(this.components);
            this.simpleButton1 = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton2 = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton3 = new DevExpress.XtraEditors.SimpleButton();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.splitContainer3.Panel1.SuspendLayout();
            this.splitContainer3.Panel2.SuspendLayout();
            this.splitContainer3.SuspendLayout();
            this.panel1.SuspendLayout();
            this.clientMessageTabControl.SuspendLayout();
            this.commandTab.SuspendLayout();
            this.clientLogTab.SuspendLayout();
            this.splitContainer4.Panel1.SuspendLayout();
            this.splitContainer4.Panel2.SuspendLayout();
            this.splitContainer4.SuspendLayout();
            this.splitContainer5.Panel1.SuspendLayout();
            this.splitContainer5.Panel2.SuspendLayout();
            this.splitContainer5.SuspendLayout();
            this.splitContainer6.Panel1.SuspendLayout();
            this.splitContainer6.Panel2.SuspendLayout();
            this.splitContainer6.SuspendLayout();
            this.panel2.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
                | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.splitContainer1.Location = new System.Drawing.Point(6, 35);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.ftpConnectionEditor1);
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            this.splitContainer1.Size = new System.Drawing.Size(744, 508);
            this.splitContainer1.SplitterDistance = 317;
            this.splitContainer1.TabIndex = 10;
            // 
            // ftpConnectionEditor1
            // 
            this.ftpConnectionEditor1.Connection = this.ftpConnection1;
            this.ftpConnectionEditor1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ftpConnectionEditor1.HelpBackColor = System.Drawing.SystemColors.Control;
            this.ftpConnectionEditor1.HelpForeColor = System.Drawing.SystemColors.ControlText;
            this.ftpConnectionEditor1.LineColor = System.Drawing.SystemColors.ScrollBar;
            this.ftpConnectionEditor1.Location = new System.Drawing.Point(0, 0);
            this.ftpConnectionEditor1.Name = "ftpConnectionEditor1";
            this.ftpConnectionEditor1.Properties = ftpConnectionProperties1;
            this.ftpConnectionEditor1.Size = new System.Drawing.Size(317, 508);
            this.ftpConnectionEditor1.TabIndex = 9;
            this.ftpConnectionEditor1.ViewBackColor = System.Drawing.SystemColors.Window;
            this.ftpConnectionEditor1.ViewForeColor = System.Drawing.SystemColors.WindowText;
            AddEditorProperties(this.ftpConnectionEditor1);
            // 
            // ftpConnection1
            // 
            this.ftpConnection1.ClientPrivateKeyPassphrase = "";
            this.ftpConnection1.EventsEnabled = true;
            this.ftpConnection1.LocalDirectory = "C:\\Program Files\\Microsoft Visual Studio 9.0\\Common7\\IDE";
            this.ftpConnection1.ParentControl = this.ftpRemoteFileList2;
            this.ftpConnection1.ServerCommonName = "localhost";
            this.ftpConnection1.UseGuiThreadIfAvailable = true;
            this.ftpConnection1.Connected += this.ftpConnection1_Connected;
            this.ftpConnection1.Closed += this.ftpConnection1_Disconnected;
            this.ftpConnection1.PropertyChanged += this.ftpConnection1_PropertyChanged;
            // 
            // ftpLocalFileList2
            // 
            this.ftpLocalFileList2.AllowDrop = true;
            this.ftpLocalFileList2.ColumnDate.Text = "Date";
            this.ftpLocalFileList2.ColumnDate.Width = 120;
            this.ftpLocalFileList2.ColumnName.Text = "Name";
            this.ftpLocalFileList2.ColumnName.Width = 267;
            this.ftpLocalFileList2.ColumnSize.Text = "Size";
            this.ftpLocalFileList2.ColumnSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.ftpLocalFileList2.Connection = this.ftpConnection1;
            this.ftpLocalFileList2.DirectoryButton.Dock = System.Windows.Forms.DockStyle.Right;
            this.ftpLocalFileList2.DirectoryButton.Location = new System.Drawing.Point(412, 0);
            this.ftpLocalFileList2.DirectoryButton.Name = "DirectoryButton";
            this.ftpLocalFileList2.DirectoryButton.Size = new System.Drawing.Size(56, 20);
            this.ftpLocalFileList2.DirectoryButton.TabIndex = 1;
            this.ftpLocalFileList2.DirectoryButton.Text = "Browse";
            this.ftpLocalFileList2.DirectoryLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.ftpLocalFileList2.DirectoryLabel.Location = new System.Drawing.Point(0, 0);
            this.ftpLocalFileList2.DirectoryLabel.Name = "DirectoryLabel";
            this.ftpLocalFileList2.DirectoryLabel.Size = new System.Drawing.Size(85, 20);
            this.ftpLocalFileList2.DirectoryLabel.TabIndex = 0;
            this.ftpLocalFileList2.DirectoryLabel.Text = "Local Directory:";
            this.ftpLocalFileList2.DirectoryLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ftpLocalFileList2.DirectoryPanel.Controls.Add(this.ftpLocalFileList2.DirectoryTextBox);
            this.ftpLocalFileList2.DirectoryPanel.Controls.Add(this.ftpLocalFileList2.DirectoryButton);
            this.ftpLocalFileList2.DirectoryPanel.Controls.Add(this.ftpLocalFileList2.DirectoryLabel);
            this.ftpLocalFileList2.DirectoryPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.ftpLocalFileList2.DirectoryPanel.Location = new System.Drawing.Point(0, 0);
            this.ftpLocalFileList2.DirectoryPanel.Name = "DirectoryPanel";
            this.ftpLocalFileList2.DirectoryPanel.Size = new System.Drawing.Size(468, 20);
            this.ftpLocalFileList2.DirectoryPanel.TabIndex = 7;
            this.ftpLocalFileList2.DirectoryPanelVisible = true;
            this.ftpLocalFileList2.DirectoryTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ftpLocalFileList2.DirectoryTextBox.Location = new System.Drawing.Point(85, 0);
            this.ftpLocalFileList2.DirectoryTextBox.Name = "DirectoryTextBox";
            this.ftpLocalFileList2.DirectoryTextBox.Size = new System.Drawing.Size(327, 20);
            this.ftpLocalFileList2.DirectoryTextBox.TabIndex = 2;
            this.ftpLocalFileList2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ftpLocalFileList2.ListBackColor = System.Drawing.SystemColors.Window;
            this.ftpLocalFileList2.Location = new System.Drawing.Point(0, 0);
            this.ftpLocalFileList2.MenuItemCreateDirectory.Index = 3;
            this.ftpLocalFileList2.MenuItemCreateDirectory.Text = "New Folder";
            this.ftpLocalFileList2.MenuItemDelete.Index = 2;
            this.ftpLocalFileList2.MenuItemDelete.Text = "Delete";
            this.ftpLocalFileList2.MenuItemDownload.Index = -1;
            this.ftpLocalFileList2.MenuItemDownload.Text = "Download";
            this.ftpLocalFileList2.MenuItemRename.Index = 1;
            this.ftpLocalFileList2.MenuItemRename.Text = "Rename";
            this.ftpLocalFileList2.MenuItemUpload.Index = 0;
            this.ftpLocalFileList2.MenuItemUpload.Text = "Upload";
            this.ftpLocalFileList2.Name = "ftpLocalFileList2";
            this.ftpLocalFileList2.PromptOnDelete = true;
            this.ftpLocalFileList2.Size = new System.Drawing.Size(468, 160);
            this.ftpLocalFileList2.Sorting = System.Windows.Forms.SortOrder.None;
            this.ftpLocalFileList2.TabIndex = 4;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer2.Panel1.Controls.Add(this.splitContainer3);
            this.splitContainer2.Panel2.Controls.Add(this.clientMessageTabControl);
            this.splitContainer2.Size = new System.Drawing.Size(423, 508);
            this.splitContainer2.SplitterDistance = 287;
            this.splitContainer2.TabIndex = 0;
            // 
            // splitContainer3
            // 
            this.splitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer3.Location = new System.Drawing.Point(0, 0);
            this.splitContainer3.Name = "splitContainer3";
            this.splitContainer3.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer3.Panel1.Controls.Add(this.ftpLocalFileList1);
            this.splitContainer3.Panel2.Controls.Add(this.panel1);
            this.splitContainer3.Size = new System.Drawing.Size(423, 287);
            this.splitContainer3.SplitterDistance = 134;
            this.splitContainer3.TabIndex = 0;
            // 
            // ftpLocalFileList1
            // 
            this.ftpLocalFileList1.AllowDrop = true;
            this.ftpLocalFileList1.ColumnDate.Text = "Date";
            this.ftpLocalFileList1.ColumnDate.Width = 120;
            this.ftpLocalFileList1.ColumnName.Text = "Name";
            this.ftpLocalFileList1.ColumnName.Width = 222;
            this.ftpLocalFileList1.ColumnSize.Text = "Size";
            this.ftpLocalFileList1.ColumnSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.ftpLocalFileList1.Connection = this.ftpConnection1;
            this.ftpLocalFileList1.DirectoryButton.Dock = System.Windows.Forms.DockStyle.Right;
            this.ftpLocalFileList1.DirectoryButton.Location = new System.Drawing.Point(367, 0);
            this.ftpLocalFileList1.DirectoryButton.Name = "DirectoryButton";
            this.ftpLocalFileList1.DirectoryButton.Size = new System.Drawing.Size(56, 20);
            this.ftpLocalFileList1.DirectoryButton.TabIndex = 1;
            this.ftpLocalFileList1.DirectoryButton.Text = "Browse";
            this.ftpLocalFileList1.DirectoryLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.ftpLocalFileList1.DirectoryLabel.Location = new System.Drawing.Point(0, 0);
            this.ftpLocalFileList1.DirectoryLabel.Name = "DirectoryLabel";
            this.ftpLocalFileList1.DirectoryLabel.Size = new System.Drawing.Size(85, 20);
            this.ftpLocalFileList1.DirectoryLabel.TabIndex = 0;
            this.ftpLocalFileList1.DirectoryLabel.Text = "Local Directory:";
            this.ftpLocalFileList1.DirectoryLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ftpLocalFileList1.DirectoryPanel.Controls.Add(this.ftpLocalFileList1.DirectoryTextBox);
            this.ftpLocalFileList1.DirectoryPanel.Controls.Add(this.ftpLocalFileList1.DirectoryButton);
            this.ftpLocalFileList1.DirectoryPanel.Controls.Add(this.ftpLocalFileList1.DirectoryLabel);
            this.ftpLocalFileList1.DirectoryPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.ftpLocalFileList1.DirectoryPanel.Location = new System.Drawing.Point(0, 0);
            this.ftpLocalFileList1.DirectoryPanel.Name = "DirectoryPanel";
            this.ftpLocalFileList1.DirectoryPanel.Size = new System.Drawing.Size(423, 20);
            this.ftpLocalFileList1.DirectoryPanel.TabIndex = 7;
            this.ftpLocalFileList1.DirectoryPanelVisible = true;
            this.ftpLocalFileList1.DirectoryTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ftpLocalFileList1.DirectoryTextBox.Location = new System.Drawing.Point(85, 0);
            this.ftpLocalFileList1.DirectoryTextBox.Name = "DirectoryTextBox";
            this.ftpLocalFileList1.DirectoryTextBox.Size = new System.Drawing.Size(282, 20);
            this.ftpLocalFileList1.DirectoryTextBox.TabIndex = 2;
            this.ftpLocalFileList1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ftpLocalFileList1.ListBackColor = System.Drawing.SystemColors.Window;
            this.ftpLocalFileList1.Location = new System.Drawing.Point(0, 0);
            this.ftpLocalFileList1.MenuItemCreateDirectory.Index = 3;
            this.ftpLocalFileList1.MenuItemCreateDirectory.Text = "New Folder";
            this.ftpLocalFileList1.MenuItemDelete.Index = 2;
            this.ftpLocalFileList1.MenuItemDelete.Text = "Delete";
            this.ftpLocalFileList1.MenuItemDownload.Index = -1;
            this.ftpLocalFileList1.MenuItemDownload.Text = "Download";
            this.ftpLocalFileList1.MenuItemRename.Index = 1;
            this.ftpLocalFileList1.MenuItemRename.Text = "Rename";
            this.ftpLocalFileList1.MenuItemUpload.Index = 0;
            this.ftpLocalFileList1.MenuItemUpload.Text = "Upload";
            this.ftpLocalFileList1.Name = "ftpLocalFileList1";
            this.ftpLocalFileList1.PromptOnDelete = true;
            this.ftpLocalFileList1.Size = new System.Drawing.Size(423, 134);
            this.ftpLocalFileList1.Sorting = System.Windows.Forms.SortOrder.None;
            this.ftpLocalFileList1.TabIndex = 4;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.ftpRemoteFileList1);
            this.panel1.Controls.Add(this.ftpStatusBar1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(423, 149);
            this.panel1.TabIndex = 0;
            // 
            // ftpRemoteFileList1
            // 
            this.ftpRemoteFileList1.AllowDrop = true;
            this.ftpRemoteFileList1.ColumnDate.Text = "Date";
            this.ftpRemoteFileList1.ColumnDate.Width = 120;
            this.ftpRemoteFileList1.ColumnName.Text = "Name";
            this.ftpRemoteFileList1.ColumnName.Width = 222;
            this.ftpRemoteFileList1.ColumnSize.Text = "Size";
            this.ftpRemoteFileList1.ColumnSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.ftpRemoteFileList1.Connection = this.ftpConnection1;
            this.ftpRemoteFileList1.DirectoryLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.ftpRemoteFileList1.DirectoryLabel.Location = new System.Drawing.Point(0, 0);
            this.ftpRemoteFileList1.DirectoryLabel.Name = "DirectoryLabel";
            this.ftpRemoteFileList1.DirectoryLabel.Size = new System.Drawing.Size(97, 20);
            this.ftpRemoteFileList1.DirectoryLabel.TabIndex = 0;
            this.ftpRemoteFileList1.DirectoryLabel.Text = "Remote Directory:";
            this.ftpRemoteFileList1.DirectoryLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ftpRemoteFileList1.DirectoryPanel.Controls.Add(this.ftpRemoteFileList1.DirectoryTextBox);
            this.ftpRemoteFileList1.DirectoryPanel.Controls.Add(this.ftpRemoteFileList1.DirectoryLabel);
            this.ftpRemoteFileList1.DirectoryPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.ftpRemoteFileList1.DirectoryPanel.Location = new System.Drawing.Point(0, 0);
            this.ftpRemoteFileList1.DirectoryPanel.Name = "DirectoryPanel";
            this.ftpRemoteFileList1.DirectoryPanel.Size = new System.Drawing.Size(423, 20);
            this.ftpRemoteFileList1.DirectoryPanel.TabIndex = 7;
            this.ftpRemoteFileList1.DirectoryPanelVisible = true;
            this.ftpRemoteFileList1.DirectoryTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ftpRemoteFileList1.DirectoryTextBox.Location = new System.Drawing.Point(97, 0);
            this.ftpRemoteFileList1.DirectoryTextBox.Name = "DirectoryTextBox";
            this.ftpRemoteFileList1.DirectoryTextBox.Size = new System.Drawing.Size(326, 20);
            this.ftpRemoteFileList1.DirectoryTextBox.TabIndex = 2;
            this.ftpRemoteFileList1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ftpRemoteFileList1.ListBackColor = System.Drawing.SystemColors.Window;
            this.ftpRemoteFileList1.Location = new System.Drawing.Point(0, 0);
            this.ftpRemoteFileList1.MenuItemCreateDirectory.Index = 3;
            this.ftpRemoteFileList1.MenuItemCreateDirectory.Text = "New Folder";
            this.ftpRemoteFileList1.MenuItemDelete.Index = 2;
            this.ftpRemoteFileList1.MenuItemDelete.Text = "Delete";
            this.ftpRemoteFileList1.MenuItemDownload.Index = 0;
            this.ftpRemoteFileList1.MenuItemDownload.Text = "Download";
            this.ftpRemoteFileList1.MenuItemRename.Index = 1;
            this.ftpRemoteFileList1.MenuItemRename.Text = "Rename";
            this.ftpRemoteFileList1.MenuItemUpload.Index = -1;
            this.ftpRemoteFileList1.MenuItemUpload.Text = "Upload";
            this.ftpRemoteFileList1.Name = "ftpRemoteFileList1";
            this.ftpRemoteFileList1.PromptOnDelete = true;
            this.ftpRemoteFileList1.Size = new System.Drawing.Size(423, 133);
            this.ftpRemoteFileList1.Sorting = System.Windows.Forms.SortOrder.None;
            this.ftpRemoteFileList1.TabIndex = 5;
            // 
            // ftpStatusBar1
            // 
            this.ftpStatusBar1.Connection = this.ftpConnection1;
            this.ftpStatusBar1.FileSizeLabel.BackColor = System.Drawing.SystemColors.Control;
            this.ftpStatusBar1.FileSizeLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.ftpStatusBar1.FileSizeLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.ftpStatusBar1.FileSizeLabel.Location = new System.Drawing.Point(0, 0);
            this.ftpStatusBar1.FileSizeLabel.Name = "sizeLabel";
            this.ftpStatusBar1.FileSizeLabel.Size = new System.Drawing.Size(56, 16);
            this.ftpStatusBar1.FileSizeLabel.TabIndex = 18;
            this.ftpStatusBar1.FileSizeLabel.Text = "12 KB";
            this.ftpStatusBar1.FileSizeLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.ftpStatusBar1.Location = new System.Drawing.Point(0, 133);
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
            this.ftpStatusBar1.Size = new System.Drawing.Size(423, 16);
            this.ftpStatusBar1.SpeedLabel.BackColor = System.Drawing.SystemColors.Control;
            this.ftpStatusBar1.SpeedLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.ftpStatusBar1.SpeedLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.ftpStatusBar1.SpeedLabel.Location = new System.Drawing.Point(56, 0);
            this.ftpStatusBar1.SpeedLabel.Name = "speedLabel";
            this.ftpStatusBar1.SpeedLabel.Size = new System.Drawing.Size(66, 16);
            this.ftpStatusBar1.SpeedLabel.TabIndex = 20;
            this.ftpStatusBar1.SpeedLabel.Text = "3,456 B/s";
            this.ftpStatusBar1.SpeedLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.ftpStatusBar1.StatusLabel.BackColor = System.Drawing.SystemColors.Control;
            this.ftpStatusBar1.StatusLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.ftpStatusBar1.StatusLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ftpStatusBar1.StatusLabel.Location = new System.Drawing.Point(0, 0);
            this.ftpStatusBar1.StatusLabel.Name = "statusLabel";
            this.ftpStatusBar1.StatusLabel.Size = new System.Drawing.Size(91, 16);
            this.ftpStatusBar1.StatusLabel.TabIndex = 19;
            this.ftpStatusBar1.StatusLabel.Text = "Downloading filename";
            this.ftpStatusBar1.StopButton.Dock = System.Windows.Forms.DockStyle.Left;
            this.ftpStatusBar1.StopButton.Location = new System.Drawing.Point(216, 0);
            this.ftpStatusBar1.StopButton.Name = "stopButton";
            this.ftpStatusBar1.StopButton.Size = new System.Drawing.Size(17, 16);
            this.ftpStatusBar1.StopButton.TabIndex = 23;
            this.ftpStatusBar1.TabIndex = 0;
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
            this.ftpStatusBar1.TransferPanel.Location = new System.Drawing.Point(91, 0);
            this.ftpStatusBar1.TransferPanel.Name = "transferPanel";
            this.ftpStatusBar1.TransferPanel.Size = new System.Drawing.Size(332, 16);
            this.ftpStatusBar1.TransferPanel.TabIndex = 17;
            // 
            // clientMessageTabControl
            // 
            this.clientMessageTabControl.Controls.Add(this.commandTab);
            this.clientMessageTabControl.Controls.Add(this.clientLogTab);
            this.clientMessageTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.clientMessageTabControl.Location = new System.Drawing.Point(0, 0);
            this.clientMessageTabControl.Name = "clientMessageTabControl";
            this.clientMessageTabControl.SelectedIndex = 0;
            this.clientMessageTabControl.Size = new System.Drawing.Size(423, 217);
            this.clientMessageTabControl.TabIndex = 6;
            // 
            // commandTab
            // 
            this.commandTab.Controls.Add(this.ftpCommandView1);
            this.commandTab.Location = new System.Drawing.Point(4, 22);
            this.commandTab.Name = "commandTab";
            this.commandTab.Padding = new System.Windows.Forms.Padding(3);
            this.commandTab.Size = new System.Drawing.Size(415, 191);
            this.commandTab.TabIndex = 0;
            this.commandTab.Text = "FTP Commands";
            this.commandTab.UseVisualStyleBackColor = true;
            // 
            // ftpCommandView1
            // 
            this.ftpCommandView1.Connection = this.ftpConnection1;
            this.ftpCommandView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ftpCommandView1.HorizontalScrollbar = true;
            this.ftpCommandView1.ItemHeight = 14;
            this.ftpCommandView1.Location = new System.Drawing.Point(3, 3);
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
            this.ftpCommandView1.Size = new System.Drawing.Size(409, 185);
            this.ftpCommandView1.TabIndex = 0;
            // 
            // clientLogTab
            // 
            this.clientLogTab.Controls.Add(this.ftpLogView1);
            this.clientLogTab.Location = new System.Drawing.Point(4, 22);
            this.clientLogTab.Name = "clientLogTab";
            this.clientLogTab.Padding = new System.Windows.Forms.Padding(3);
            this.clientLogTab.Size = new System.Drawing.Size(415, 191);
            this.clientLogTab.TabIndex = 1;
            this.clientLogTab.Text = "Logging";
            this.clientLogTab.UseVisualStyleBackColor = true;
            // 
            // ftpLogView1
            // 
            this.ftpLogView1.Connection = this.ftpConnection1;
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
            this.ftpLogView1.Size = new System.Drawing.Size(409, 185);
            this.ftpLogView1.TabIndex = 0;
            // 
            // ftpRemoteFileList2
            // 
            this.ftpRemoteFileList2.AllowDrop = true;
            this.ftpRemoteFileList2.ColumnDate.Text = "Date";
            this.ftpRemoteFileList2.ColumnDate.Width = 120;
            this.ftpRemoteFileList2.ColumnName.Text = "Name";
            this.ftpRemoteFileList2.ColumnName.Width = 267;
            this.ftpRemoteFileList2.ColumnSize.Text = "Size";
            this.ftpRemoteFileList2.ColumnSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.ftpRemoteFileList2.Connection = this.ftpConnection1;
            this.ftpRemoteFileList2.DirectoryLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.ftpRemoteFileList2.DirectoryLabel.Location = new System.Drawing.Point(0, 0);
            this.ftpRemoteFileList2.DirectoryLabel.Name = "DirectoryLabel";
            this.ftpRemoteFileList2.DirectoryLabel.Size = new System.Drawing.Size(97, 20);
            this.ftpRemoteFileList2.DirectoryLabel.TabIndex = 0;
            this.ftpRemoteFileList2.DirectoryLabel.Text = "Remote Directory:";
            this.ftpRemoteFileList2.DirectoryLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ftpRemoteFileList2.DirectoryPanel.Controls.Add(this.ftpRemoteFileList2.DirectoryTextBox);
            this.ftpRemoteFileList2.DirectoryPanel.Controls.Add(this.ftpRemoteFileList2.DirectoryLabel);
            this.ftpRemoteFileList2.DirectoryPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.ftpRemoteFileList2.DirectoryPanel.Location = new System.Drawing.Point(0, 0);
            this.ftpRemoteFileList2.DirectoryPanel.Name = "DirectoryPanel";
            this.ftpRemoteFileList2.DirectoryPanel.Size = new System.Drawing.Size(468, 20);
            this.ftpRemoteFileList2.DirectoryPanel.TabIndex = 7;
            this.ftpRemoteFileList2.DirectoryPanelVisible = true;
            this.ftpRemoteFileList2.DirectoryTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ftpRemoteFileList2.DirectoryTextBox.Location = new System.Drawing.Point(97, 0);
            this.ftpRemoteFileList2.DirectoryTextBox.Name = "DirectoryTextBox";
            this.ftpRemoteFileList2.DirectoryTextBox.Size = new System.Drawing.Size(371, 20);
            this.ftpRemoteFileList2.DirectoryTextBox.TabIndex = 2;
            this.ftpRemoteFileList2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ftpRemoteFileList2.ListBackColor = System.Drawing.SystemColors.Window;
            this.ftpRemoteFileList2.Location = new System.Drawing.Point(0, 0);
            this.ftpRemoteFileList2.MenuItemCreateDirectory.Index = 3;
            this.ftpRemoteFileList2.MenuItemCreateDirectory.Text = "New Folder";
            this.ftpRemoteFileList2.MenuItemDelete.Index = 2;
            this.ftpRemoteFileList2.MenuItemDelete.Text = "Delete";
            this.ftpRemoteFileList2.MenuItemDownload.Index = 0;
            this.ftpRemoteFileList2.MenuItemDownload.Text = "Download";
            this.ftpRemoteFileList2.MenuItemRename.Index = 1;
            this.ftpRemoteFileList2.MenuItemRename.Text = "Rename";
            this.ftpRemoteFileList2.MenuItemUpload.Index = -1;
            this.ftpRemoteFileList2.MenuItemUpload.Text = "Upload";
            this.ftpRemoteFileList2.Name = "ftpRemoteFileList2";
            this.ftpRemoteFileList2.PromptOnDelete = true;
            this.ftpRemoteFileList2.Size = new System.Drawing.Size(468, 163);
            this.ftpRemoteFileList2.Sorting = System.Windows.Forms.SortOrder.None;
            this.ftpRemoteFileList2.TabIndex = 5;
            // 
            // splitContainer4
            // 
            this.splitContainer4.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
                | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.splitContainer4.Location = new System.Drawing.Point(3, 32);
            this.splitContainer4.Name = "splitContainer4";
            this.splitContainer4.Panel1.Controls.Add(this.ftpConnectionEditor2);
            this.splitContainer4.Panel2.Controls.Add(this.splitContainer5);
            this.splitContainer4.Size = new System.Drawing.Size(822, 608);
            this.splitContainer4.SplitterDistance = 350;
            this.splitContainer4.TabIndex = 11;
            // 
            // ftpConnectionEditor2
            // 
            this.ftpConnectionEditor2.Connection = this.ftpConnection1;
            this.ftpConnectionEditor2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ftpConnectionEditor2.HelpBackColor = System.Drawing.SystemColors.Control;
            this.ftpConnectionEditor2.HelpForeColor = System.Drawing.SystemColors.ControlText;
            this.ftpConnectionEditor2.LineColor = System.Drawing.SystemColors.ScrollBar;
            this.ftpConnectionEditor2.Location = new System.Drawing.Point(0, 0);
            this.ftpConnectionEditor2.Name = "ftpConnectionEditor2";
            this.ftpConnectionEditor2.Properties = ftpConnectionProperties2;
            this.ftpConnectionEditor2.Size = new System.Drawing.Size(350, 608);
            this.ftpConnectionEditor2.TabIndex = 9;
            this.ftpConnectionEditor2.ViewBackColor = System.Drawing.SystemColors.Window;
            this.ftpConnectionEditor2.ViewForeColor = System.Drawing.SystemColors.WindowText;
            AddEditorProperties(this.ftpConnectionEditor2);
            // 
            // splitContainer5
            // 
            this.splitContainer5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer5.Location = new System.Drawing.Point(0, 0);
            this.splitContainer5.Name = "splitContainer5";
            this.splitContainer5.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer5.Panel1.Controls.Add(this.splitContainer6);
            this.splitContainer5.Panel2.Controls.Add(this.tabControl1);
            this.splitContainer5.Size = new System.Drawing.Size(468, 608);
            this.splitContainer5.SplitterDistance = 343;
            this.splitContainer5.TabIndex = 0;
            // 
            // splitContainer6
            // 
            this.splitContainer6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer6.Location = new System.Drawing.Point(0, 0);
            this.splitContainer6.Name = "splitContainer6";
            this.splitContainer6.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer6.Panel1.Controls.Add(this.ftpLocalFileList2);
            this.splitContainer6.Panel2.Controls.Add(this.panel2);
            this.splitContainer6.Size = new System.Drawing.Size(468, 343);
            this.splitContainer6.SplitterDistance = 160;
            this.splitContainer6.TabIndex = 0;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.ftpRemoteFileList2);
            this.panel2.Controls.Add(this.ftpStatusBar2);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(468, 179);
            this.panel2.TabIndex = 0;
            // 
            // ftpStatusBar2
            // 
            this.ftpStatusBar2.Connection = this.ftpConnection1;
            this.ftpStatusBar2.FileSizeLabel.BackColor = System.Drawing.SystemColors.Control;
            this.ftpStatusBar2.FileSizeLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.ftpStatusBar2.FileSizeLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.ftpStatusBar2.FileSizeLabel.Location = new System.Drawing.Point(0, 0);
            this.ftpStatusBar2.FileSizeLabel.Name = "sizeLabel";
            this.ftpStatusBar2.FileSizeLabel.Size = new System.Drawing.Size(56, 16);
            this.ftpStatusBar2.FileSizeLabel.TabIndex = 18;
            this.ftpStatusBar2.FileSizeLabel.Text = "12 KB";
            this.ftpStatusBar2.FileSizeLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.ftpStatusBar2.Location = new System.Drawing.Point(0, 163);
            this.ftpStatusBar2.Name = "ftpStatusBar2";
            this.ftpStatusBar2.PercentageLabel.BackColor = System.Drawing.SystemColors.Control;
            this.ftpStatusBar2.PercentageLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.ftpStatusBar2.PercentageLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.ftpStatusBar2.PercentageLabel.Location = new System.Drawing.Point(122, 0);
            this.ftpStatusBar2.PercentageLabel.Name = "percentageLabel";
            this.ftpStatusBar2.PercentageLabel.Size = new System.Drawing.Size(35, 16);
            this.ftpStatusBar2.PercentageLabel.TabIndex = 21;
            this.ftpStatusBar2.PercentageLabel.Text = "28%";
            this.ftpStatusBar2.PercentageLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.ftpStatusBar2.ProgressBar.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ftpStatusBar2.ProgressBar.Location = new System.Drawing.Point(233, 0);
            this.ftpStatusBar2.ProgressBar.Name = "progressBar";
            this.ftpStatusBar2.ProgressBar.Size = new System.Drawing.Size(99, 16);
            this.ftpStatusBar2.ProgressBar.TabIndex = 24;
            this.ftpStatusBar2.ProgressBar.Value = 28;
            this.ftpStatusBar2.Size = new System.Drawing.Size(468, 16);
            this.ftpStatusBar2.SpeedLabel.BackColor = System.Drawing.SystemColors.Control;
            this.ftpStatusBar2.SpeedLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.ftpStatusBar2.SpeedLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.ftpStatusBar2.SpeedLabel.Location = new System.Drawing.Point(56, 0);
            this.ftpStatusBar2.SpeedLabel.Name = "speedLabel";
            this.ftpStatusBar2.SpeedLabel.Size = new System.Drawing.Size(66, 16);
            this.ftpStatusBar2.SpeedLabel.TabIndex = 20;
            this.ftpStatusBar2.SpeedLabel.Text = "3,456 B/s";
            this.ftpStatusBar2.SpeedLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.ftpStatusBar2.StatusLabel.BackColor = System.Drawing.SystemColors.Control;
            this.ftpStatusBar2.StatusLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.ftpStatusBar2.StatusLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ftpStatusBar2.StatusLabel.Location = new System.Drawing.Point(0, 0);
            this.ftpStatusBar2.StatusLabel.Name = "statusLabel";
            this.ftpStatusBar2.StatusLabel.Size = new System.Drawing.Size(136, 16);
            this.ftpStatusBar2.StatusLabel.TabIndex = 19;
            this.ftpStatusBar2.StatusLabel.Text = "Downloading filename";
            this.ftpStatusBar2.StopButton.Dock = System.Windows.Forms.DockStyle.Left;
            this.ftpStatusBar2.StopButton.Location = new System.Drawing.Point(216, 0);
            this.ftpStatusBar2.StopButton.Name = "stopButton";
            this.ftpStatusBar2.StopButton.Size = new System.Drawing.Size(17, 16);
            this.ftpStatusBar2.StopButton.TabIndex = 23;
            this.ftpStatusBar2.TabIndex = 0;
            this.ftpStatusBar2.TabStop = true;
            this.ftpStatusBar2.TimeLeftLabel.BackColor = System.Drawing.SystemColors.Control;
            this.ftpStatusBar2.TimeLeftLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.ftpStatusBar2.TimeLeftLabel.Dock = System.Windows.Forms.DockStyle.Left;
            this.ftpStatusBar2.TimeLeftLabel.Location = new System.Drawing.Point(157, 0);
            this.ftpStatusBar2.TimeLeftLabel.Name = "timeLeftLabel";
            this.ftpStatusBar2.TimeLeftLabel.Size = new System.Drawing.Size(59, 16);
            this.ftpStatusBar2.TimeLeftLabel.TabIndex = 22;
            this.ftpStatusBar2.TimeLeftLabel.Text = "00:03:45";
            this.ftpStatusBar2.TimeLeftLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            this.ftpStatusBar2.TransferPanel.Controls.Add(this.ftpStatusBar2.ProgressBar);
            this.ftpStatusBar2.TransferPanel.Controls.Add(this.ftpStatusBar2.StopButton);
            this.ftpStatusBar2.TransferPanel.Controls.Add(this.ftpStatusBar2.TimeLeftLabel);
            this.ftpStatusBar2.TransferPanel.Controls.Add(this.ftpStatusBar2.PercentageLabel);
            this.ftpStatusBar2.TransferPanel.Controls.Add(this.ftpStatusBar2.SpeedLabel);
            this.ftpStatusBar2.TransferPanel.Controls.Add(this.ftpStatusBar2.FileSizeLabel);
            this.ftpStatusBar2.TransferPanel.Dock = System.Windows.Forms.DockStyle.Right;
            this.ftpStatusBar2.TransferPanel.Location = new System.Drawing.Point(136, 0);
            this.ftpStatusBar2.TransferPanel.Name = "transferPanel";
            this.ftpStatusBar2.TransferPanel.Size = new System.Drawing.Size(332, 16);
            this.ftpStatusBar2.TransferPanel.TabIndex = 17;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(468, 261);
            this.tabControl1.TabIndex = 6;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.ftpCommandView2);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(460, 235);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "FTP Commands";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // ftpCommandView2
            // 
            this.ftpCommandView2.Connection = this.ftpConnection1;
            this.ftpCommandView2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ftpCommandView2.HorizontalScrollbar = true;
            this.ftpCommandView2.ItemHeight = 14;
            this.ftpCommandView2.Location = new System.Drawing.Point(3, 3);
            this.ftpCommandView2.MenuItemClearSelection.Index = 4;
            this.ftpCommandView2.MenuItemClearSelection.Text = "Clear &Selection";
            this.ftpCommandView2.MenuItemDownload.Index = 1;
            this.ftpCommandView2.MenuItemDownload.Text = "&Copy";
            this.ftpCommandView2.MenuItemFreeze.Index = 2;
            this.ftpCommandView2.MenuItemFreeze.Text = "&Freeze";
            this.ftpCommandView2.MenuItemSelectAll.Index = 3;
            this.ftpCommandView2.MenuItemSelectAll.Text = "Select &All";
            this.ftpCommandView2.MenuItemUpload.Index = 0;
            this.ftpCommandView2.MenuItemUpload.Text = "C&lear";
            this.ftpCommandView2.Name = "ftpCommandView2";
            this.ftpCommandView2.Size = new System.Drawing.Size(454, 229);
            this.ftpCommandView2.TabIndex = 0;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.ftpLogView2);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(460, 235);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Logging";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // ftpLogView2
            // 
            this.ftpLogView2.Connection = this.ftpConnection1;
            this.ftpLogView2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ftpLogView2.HorizontalScrollbar = true;
            this.ftpLogView2.ItemHeight = 14;
            this.ftpLogView2.Location = new System.Drawing.Point(3, 3);
            this.ftpLogView2.MenuItemClearSelection.Index = 4;
            this.ftpLogView2.MenuItemClearSelection.Text = "Clear &Selection";
            this.ftpLogView2.MenuItemDownload.Index = 1;
            this.ftpLogView2.MenuItemDownload.Text = "&Copy";
            this.ftpLogView2.MenuItemFreeze.Index = 2;
            this.ftpLogView2.MenuItemFreeze.Text = "&Freeze";
            this.ftpLogView2.MenuItemSelectAll.Index = 3;
            this.ftpLogView2.MenuItemSelectAll.Text = "Select &All";
            this.ftpLogView2.MenuItemUpload.Index = 0;
            this.ftpLogView2.MenuItemUpload.Text = "C&lear";
            this.ftpLogView2.Name = "ftpLogView2";
            this.ftpLogView2.Size = new System.Drawing.Size(454, 229);
            this.ftpLogView2.TabIndex = 0;
            // 
            // saveSettings
            // 
            this.saveSettings.Location = new System.Drawing.Point(211, 3);
            this.saveSettings.Name = "saveSettings";
            this.saveSettings.Size = new System.Drawing.Size(98, 23);
            this.saveSettings.TabIndex = 15;
            this.saveSettings.Text = "Save settings";
            this.saveSettings.Click += new System.EventHandler(this.saveSettings_Click);
            // 
            // loadSettings
            // 
            this.loadSettings.Location = new System.Drawing.Point(107, 3);
            this.loadSettings.Name = "loadSettings";
            this.loadSettings.Size = new System.Drawing.Size(98, 23);
            this.loadSettings.TabIndex = 14;
            this.loadSettings.Text = "Load settings";
            this.loadSettings.Click += new System.EventHandler(this.loadSettings_Click);
            // 
            // connect
            // 
            this.connect.Location = new System.Drawing.Point(3, 3);
            this.connect.Name = "connect";
            this.connect.Size = new System.Drawing.Size(98, 23);
            this.connect.TabIndex = 13;
            this.connect.Text = "Connect";
            this.connect.Click += new System.EventHandler(this.connect_Click);
            // 
            // ftpConnectionController1
            // 
            this.ftpConnectionController1.CloseEventSource = this.connect;
            this.ftpConnectionController1.ConnectEventSource = this.connect;
            this.ftpConnectionController1.Connection = this.ftpConnection1;
            this.ftpConnectionController1.LoadDialog.DefaultExt = "ftp";
            this.ftpConnectionController1.LoadDialog.Filter = "FTP Files (*.ftp)|*.ftp|All Files (*.*)|*.*";
            this.ftpConnectionController1.LoadDialog.Title = "Load FTP Server Details";
            this.ftpConnectionController1.ParentForm = null;
            this.ftpConnectionController1.SaveDialog.DefaultExt = "ftp";
            this.ftpConnectionController1.SaveDialog.Filter = "FTP Files (*.ftp)|*.ftp|All Files (*.*)|*.*";
            this.ftpConnectionController1.SaveDialog.Title = "Save FTP Server Details";
            this.ftpConnectionController1.Loaded += this.ftpConnectionController1_Loaded;
            this.ftpConnectionController1.Saved += this.ftpConnectorController1_Saved;
            // 
            // simpleButton1
            // 
            this.simpleButton1.Location = new System.Drawing.Point(394, 3);
            this.simpleButton1.Name = "simpleButton1";
            this.simpleButton1.Size = new System.Drawing.Size(98, 23);
            this.simpleButton1.TabIndex = 16;
            this.simpleButton1.Text = "Test RPC";
            this.simpleButton1.Click += new System.EventHandler(this.simpleButton1_Click);
            // 
            // simpleButton2
            // 
            this.simpleButton2.Location = new System.Drawing.Point(602, 3);
            this.simpleButton2.Name = "simpleButton2";
            this.simpleButton2.Size = new System.Drawing.Size(98, 23);
            this.simpleButton2.TabIndex = 17;
            this.simpleButton2.Text = "Test RPC";
            this.simpleButton2.Click += new System.EventHandler(this.simpleButton2_Click);
            // 
            // simpleButton3
            // 
            this.simpleButton3.Location = new System.Drawing.Point(498, 3);
            this.simpleButton3.Name = "simpleButton3";
            this.simpleButton3.Size = new System.Drawing.Size(98, 23);
            this.simpleButton3.TabIndex = 18;
            this.simpleButton3.Text = "Test RPC";
            this.simpleButton3.Click += new System.EventHandler(this.simpleButton3_Click);
            // 
            // ClientView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.simpleButton3);
            this.Controls.Add(this.simpleButton2);
            this.Controls.Add(this.simpleButton1);
            this.Controls.Add(this.saveSettings);
            this.Controls.Add(this.loadSettings);
            this.Controls.Add(this.connect);
            this.Controls.Add(this.splitContainer4);
            this.Name = "ClientView";
            this.Size = new System.Drawing.Size(828, 643);
            this.ViewClosing += new System.ComponentModel.CancelEventHandler(this.ClientView_ViewClosing);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.splitContainer3.Panel1.ResumeLayout(false);
            this.splitContainer3.Panel2.ResumeLayout(false);
            this.splitContainer3.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.clientMessageTabControl.ResumeLayout(false);
            this.commandTab.ResumeLayout(false);
            this.clientLogTab.ResumeLayout(false);
            this.splitContainer4.Panel1.ResumeLayout(false);
            this.splitContainer4.Panel2.ResumeLayout(false);
            this.splitContainer4.ResumeLayout(false);
            this.splitContainer5.Panel1.ResumeLayout(false);
            this.splitContainer5.Panel2.ResumeLayout(false);
            this.splitContainer5.ResumeLayout(false);
            this.splitContainer6.Panel1.ResumeLayout(false);
            this.splitContainer6.Panel2.ResumeLayout(false);
            this.splitContainer6.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
