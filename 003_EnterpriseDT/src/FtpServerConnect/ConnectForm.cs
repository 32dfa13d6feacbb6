/*
 * A Windows Forms dialog that collects the admin server address, port, username and password,
 * pre-fills them from the connection held by ServerHost.AdminServerLink, and opens that connection
 * asynchronously. The constructor binds the command view, log view and status bar to the
 * connection, collapses the message panel and may start a one-second countdown. The countdown, the
 * Connect button and the Enter key all end in showHideMessages, which checks the fields, copies
 * them into the connection and calls BeginConnect. connectCallback then loads the configuration,
 * checks the license and closes with OK. On failure it either offers to start the local service
 * and retry, or shows the error and re-enables the inputs. Closing the form any other way closes
 * the connection.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.ServiceProcess;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.FtpServer.Utility;
using EnterpriseDT.Net.FtpServer.Properties;
using EnterpriseDT.Util.Debug;

namespace FtpServerConnect
{
	/// <summary>
	/// Summary description for ConnectForm.
	/// </summary>
	internal partial class ConnectForm : System.Windows.Forms.Form
	{
        /// <summary>
        /// Length of the countdown in seconds; EXPIRE_SECONDS is reset to this after each automatic
        /// connect and each toggle of the auto-connect link.
        /// </summary>
        private const int AUTO_CONNECT_SECONDS = 5;

        /// <summary>
        /// Created only when a connect fails with something other than a 530 reply, then reused
        /// with Refresh on later failures.
        /// </summary>
        private ServiceController service;
        /// <summary>
        /// Shared connection object: the typed fields are written into it before connecting, and
        /// the three FTP views display its activity.
        /// </summary>
        private SecureFTPConnection m_oConnection;

        /// <summary>
        /// Captured in the constructor before the form is shrunk, so showing messagePanel can
        /// return the form to its full designer height.
        /// </summary>
        private int m_iStartingHeight; //used to store height for the sake of restoring after a collapse

        /// <summary>
        /// Save-password checkbox state when the form is shown and after each connect; the
        /// confirmation prompt appears only when the box is checked now but this is false.
        /// </summary>
        private bool bConnectPasswordShowChange;
        /// <summary>
        /// The designer text of autoConnect with its {0} placeholder, kept because
        /// UpdateAutoConnect overwrites autoConnect.Text.
        /// </summary>
        private string m_sAutoConnectFormat;

        /// <summary>
        /// Appended to the confirmation question shown when the user connects with Save password
        /// newly checked.
        /// </summary>
        public static string SavePasswordWarning = "An encoded copy will be saved on your computer.\nAlthough it is difficult to decode the password,\nit is not impossible, so this does represent a\nsecurity risk.";

        private Logger m_logger = Logger.GetLogger("ConnectForm");

        private DevExpress.XtraEditors.PanelControl mainPanel;
        private DevExpress.XtraEditors.TextEdit serverAddress;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.TextEdit adminPassword;
        private DevExpress.XtraEditors.LabelControl labelControl4;
        private DevExpress.XtraEditors.TextEdit adminUsername;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.SimpleButton quit;
        private DevExpress.XtraEditors.SimpleButton connect;
        private EnterpriseDT.Net.Ftp.Forms.FTPStatusBar ftpStatusBar1;
        private EnterpriseDT.Net.Ftp.Forms.FTPCommandView ftpCommandView1;
        private DevExpress.XtraEditors.PanelControl messagePanel;
        private EnterpriseDT.Net.Ftp.Forms.FTPLogView ftpLogView1;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage commandTab;
        private System.Windows.Forms.TabPage logTab;

        /// <summary>
        /// Seconds left in the countdown. Starting at 5, the label reads 5s; each 1000 ms tick
        /// subtracts one, so the fifth tick reaches 0 and triggers the connect.
        /// </summary>
        int EXPIRE_SECONDS = 5;
        private DevExpress.XtraEditors.CheckEdit showMessagesCheckBox;
        private DevExpress.XtraEditors.CheckEdit savePasswordCheckBox;
        private DevExpress.LookAndFeel.DefaultLookAndFeel defaultLookAndFeel1;
        private DevExpress.XtraEditors.PanelControl panelControl1;
        private DevExpress.XtraEditors.SpinEdit serverPort;
        private LinkLabel linkLabel1;
        private LinkLabel autoConnect;
        private System.Windows.Forms.Timer timer1;


		/// <summary>
		/// Order matters: controls must exist before the connection is attached and before their
		/// values and heights are read.
		/// </summary>
		public ConnectForm()
		{
            InitializeComponent();

            m_oConnection = ServerHost.AdminServerLink.GetInstance().GetConnection();
            ftpCommandView1.Connection = m_oConnection;
            ftpLogView1.Connection = m_oConnection;
            ftpStatusBar1.Connection = m_oConnection;

            //remember the current height, so that the hiding in the collapsed view doesn't change the location of the button next to the collapser (where the mouse will be)
            m_iStartingHeight = Height;

            this.SuspendLayout();
            // Removes the client height not used by mainPanel, leaving only the input area. With
            // the designer sizes, a client height of 413 and a mainPanel of 172 take 241 pixels
            // off Height.
            Height -= (ClientSize.Height - mainPanel.Height);
            messagePanel.Visible = false;
            this.ResumeLayout();

            // Fields start from the connection's current values; the spin edit needs a decimal, so
            // the int port is cast.
            serverAddress.EditValue = m_oConnection.ServerAddress;
            this.serverPort.EditValue = (decimal) m_oConnection.ServerPort;
            adminUsername.EditValue = m_oConnection.UserName;
            // Only a non-null stored password goes through the Decode call. If it throws, the
            // error is logged and the stored value is kept and shown in the password field.
            if (m_oConnection.Password != null)
            {
                try
                {
                    m_oConnection.Password = ba.PasswordCipher.Decode(m_oConnection.Password);
                }
                catch (Exception e)
                {
                    m_logger.Error(e);
                }
            }
            adminPassword.EditValue = m_oConnection.Password;

            // Must run before the first UpdateAutoConnect, which replaces the text containing the
            // placeholder.
            m_sAutoConnectFormat = autoConnect.Text;
            UpdateAutoConnect();

            // The countdown starts only when auto-connect is on and address, username and password
            // are all non-empty; the port is not checked. If the setting is on but a field is
            // empty, the link is hidden; if the setting is off, the link stays and offers to
            // enable it.
            if (Settings.Default.AutoConnect)
            {
                if (serverAddress.Text != "" && adminUsername.Text != "" && adminPassword.Text != "")
                {
                    timer1.Start();
                }
                else
                {
                    autoConnect.Visible = false;
                }
            }

            UpdateAutoConnect();
		}


		/// <summary>
		/// Focuses the first field whose EditValue is null, in the order address, port, username,
		/// password, falling back to the Connect button.
		/// </summary>
		private void f_ConnectForm_Shown(object sender, System.EventArgs e)
		{
            // Set control focus appropriately
            if (serverAddress.EditValue == null)
            {
                serverAddress.Focus();
            }
            else if (serverPort.EditValue == null)
            {
                serverPort.Focus();
            }
            else if (adminUsername.EditValue == null)
            {
                adminUsername.Focus();
            }
            else if (adminPassword.EditValue == null)
            {
                adminPassword.Focus();
            }
            else
            {
                connect.Focus();
            }

            // Records the save-password state so that a password already set to be saved is not
            // confirmed again on the first connect.
            bConnectPasswordShowChange = savePasswordCheckBox.Checked;
		}


		/// <summary>
		/// The connect routine, shared by the Connect button, the Enter key and the countdown.
		/// </summary>
		private void showHideMessages(object sender, System.EventArgs e)
		{
            // Only a null EditValue counts as missing, and only the first in form order is
            // reported, using its lower-cased label, e.g. "Please enter the server admin port".
            String sFieldName = null;
            if (serverAddress.EditValue == null)
            {
                sFieldName = labelControl1.Text.ToLower();
            }
            else if (serverPort.EditValue == null)
            {
                sFieldName = labelControl2.Text.ToLower();
            }
            else if (adminUsername.EditValue == null)
            {
                sFieldName = labelControl3.Text.ToLower();
            }
            else if (adminPassword.EditValue == null)
            {
                sFieldName = labelControl4.Text.ToLower();
            }
            
            if (sFieldName != null)
            {
                MessageBox.Show(this, "Please enter the " + sFieldName, "Cannot Connect",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;	
            }

            // Expands to m_iStartingHeight when the log box is checked and the panel is hidden;
            // collapses with the constructor's subtraction when the panel is visible and the box
            // is unchecked or null; otherwise leaves the layout alone.
            if (!messagePanel.Visible && showMessagesCheckBox.EditValue != null && (bool) showMessagesCheckBox.EditValue)
            {
                SuspendLayout();
                Height = m_iStartingHeight;
                messagePanel.Visible = true;
                ResumeLayout();
            }
            else if (messagePanel.Visible)
            {
                if (showMessagesCheckBox.EditValue == null || !(bool) showMessagesCheckBox.EditValue)
                {
                    SuspendLayout();
                    Height -= (ClientSize.Height - mainPanel.Height);
                    messagePanel.Visible = false;
                    ResumeLayout();
                }
            }

            var address = (string) serverAddress.EditValue;
            // Decimal.ToInt32 truncates toward zero; the designer limits the spin edit to 1
            // through 65535.
            var port = Decimal.ToInt32((decimal) serverPort.EditValue);
            String sname = (string) adminUsername.EditValue;
            String spassword = (string) adminPassword.EditValue;

            // Declining the prompt only unchecks the box; the connect still goes ahead.
            if (savePasswordCheckBox.Checked)
            {
                if (!bConnectPasswordShowChange)
                {
                    String text = "Are you sure you want to save the password?\n\n" + SavePasswordWarning;

                    if (MessageBox.Show(this, text, "Saving Password", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                    {
                        savePasswordCheckBox.Checked = false;
                    }
                }
            }

            // Any ManagerLoggingLevel starting with E in any case, e.g. "error", selects ERROR;
            // every other value selects ALL.
            if (Settings.Default.ManagerLoggingLevel.ToUpper().StartsWith("E"))
            {
                Logger.CurrentLevel = Level.ERROR;
            }
            else
            {
                Logger.CurrentLevel = Level.ALL;
            }

            m_oConnection.ServerAddress = address;
            m_oConnection.ServerPort = port;
            m_oConnection.UserName = sname;
            m_oConnection.Password = spassword;
            // The Admin directory is set on every attempt, before BeginConnect.
            m_oConnection.ServerDirectory = "/Admin";

            // Now connect

            m_oConnection.BeginConnect(connectCallback, null);

            // Inputs stay disabled until a failure path re-enables them. Stopping the timer stops
            // the countdown from starting a second attempt.
            mainPanel.Enabled = false;
            bConnectPasswordShowChange = savePasswordCheckBox.Checked;
            timer1.Stop();
            autoConnect.Visible = false;
		}

        /// <summary>
        /// EndConnect rethrows any connect failure. Errors while loading configuration are reported
        /// separately from connect errors.
        /// </summary>
        private void connectCallback(IAsyncResult asyncResult)
        {
            try
            {
                // Reaching the next step means the login succeeded.
                m_oConnection.EndConnect(asyncResult);

                try
                {
                    m_logger.Debug("Connected successfuly.  Downloading configuration.");
                    getConfigAndClose();
                }
                catch (Exception e)
                {
                    while (e.InnerException != null) e = e.InnerException;
                    // The message uses the innermost exception, reached by following
                    // InnerException to the end.
                    MessageBoxes.MessageDialog.ErrorMessageBox(this, "Configuration error: " + e.Message, e, m_logger);
                    mainPanel.Enabled = true;
                }

            }
            catch (Exception e)
            {
                // A 530 reply skips the service check and goes straight to the error message.
                if ((e is FTPException) && (((FTPException)e).ReplyCode == 530)) // 530 = login incorrect
                {
                    // login incorrect - no point in continuing - let exception drop out to below block
                }
                else
                {
                    try
                    {
                        m_logger.Warn("Connection failed.  Testing if service is running.", e);

                        if (service == null)
                        {
                            service = new ServiceController();
                            service.ServiceName = "CompleteFTP";
                        }

                        service.Refresh();

                        // The start offer appears only when the address is local and the
                        // CompleteFTP service is not Running; otherwise the original error is
                        // shown below.
                        if (serviceRunningLocally() && service.Status != ServiceControllerStatus.Running)
                        {
                            String sMessage = "The Complete FTP service is not currently running on this machine." +
                                              "\nWould you like to start it?";

                            if (MessageBox.Show(this, sMessage, "Could not connect to server",
                                                MessageBoxButtons.YesNo, MessageBoxIcon.Question) ==
                                DialogResult.Yes)
                            {
                                // A true result means a new BeginConnect is under way, so the
                                // inputs stay disabled.
                                if (startService()) return;
                            }

                            // Declining or a failed start re-enables the inputs without showing
                            // the original connect error.
                            mainPanel.Enabled = true;
                            return;
                        }

                        // Otherwise let exception fall through to below
                    }
                    catch (Exception e2)
                    {
                        // A failure while querying the service is logged, and the original connect
                        // error is still shown below.
                        m_logger.Error("Error while accessing service", e2);
                    }
                }

                while (e.InnerException != null) e = e.InnerException;
                MessageBoxes.MessageDialog.ErrorMessageBox(this, "Cannot connect to server: " + e.Message, e, m_logger);
                mainPanel.Enabled = true;
            }
        }


		/// <summary>
		/// Runs only after a successful login. The form closes with OK even when the license check
		/// fails, after the license dialog has been shown.
		/// </summary>
		private void getConfigAndClose()
		{
			// Load the server and user configuration
			ServerHost.AdminServerLink.GetInstance().InitializeConfig();

            string sverdata1 = "";

            bool isValidLicense = false;

            try
            {
                String hostIP = ServerHost.AdminServerLink.GetInstance().GetConfigData().MachineID;
                ActivationKeys.ActivationKeyReader msrow =
						ServerHost.AdminServerLink.GetInstance().GetConfigData().MachineServerRow.CreateLicenseValidator(hostIP);

                // No validator means no license; a valid machine passes; a trial whose expiry is
                // at or before now is reported as expired; anything else uses the validator's
                // LastError text.
                if (msrow == null)
                {
                    sverdata1 = "No license installed for this server";
                }
                else if (msrow.IsMachineValid())
                {
                    isValidLicense = true;
                }
                else if (msrow.IsTrial() && msrow.ExpiryDate().CompareTo(DateTime.Now) <= 0)
                {
                    sverdata1 = "Your trial license has expired";
                }
                else
                {
                    sverdata1 = msrow.LastError();
                }
            }
            catch (Exception ex)
            {
                m_logger.Error(ex);
                // Any exception while reading the license gives the generic reason "License
                // error".
                sverdata1 = "License error";
            }

            if (!isValidLicense)
            {
                ShowLicenceDialog(sverdata1);
            }

            // A non-empty server message is shown as a warning before the form closes.
            string message = ServerHost.AdminServerLink.GetInstance().GetConfigData().ServerMessage;
            if(message != null && message.Length > 0)
            {
                MessageBoxes.MessageDialog.ShowMessageBox(this, message, "Server Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
			
			// Connection went OK, so close form
            DialogResult = DialogResult.OK;
			// DialogResult is set to OK before Close, so ConnectCancelled leaves the connection
			// open.
			Close();
		}

        /// <summary>
        /// Returns true only when the service left StartPending in a state other than Stopped and a
        /// new connect was begun; every failure shows or logs the error and returns false.
        /// </summary>
        private bool startService()
        {
            string message1, message2;
            try
            {
                service.Start();
                do
                {
                    // Polls every 200 ms while the service reports StartPending, blocking the
                    // calling thread meanwhile.
                    System.Threading.Thread.Sleep(200);
                    service.Refresh();
                } while (service.Status == ServiceControllerStatus.StartPending);

                if (service.Status == ServiceControllerStatus.Stopped)
                {
                    // A service that stops again during startup is routed to the
                    // ApplicationException handler and its message.
                    throw new ApplicationException();
                }

                // Wait another second
                System.Threading.Thread.Sleep(1000);

                // Try to connect again
                m_oConnection.BeginConnect(connectCallback, null);

                return true;
            }
            catch (ApplicationException)
            {
                m_logger.Error("Unspecified error while starting service");
                message1 =
                    "An error occurred while starting the Complete FTP service.\n\nPlease check the service's log file and contact support if problem persists.";
                MessageBoxes.MessageDialog.ShowMessageBox(this, message1, "Error Starting Service", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (InvalidOperationException e)
            {
                // ServiceController.Start throws InvalidOperationException when the service cannot
                // be started, which the message attributes to permissions.
                m_logger.Error("Could not start Complete FTP service", e);
                message2 =
                    "This application does not have permission to start the service.\n\nPlease close the application and run as administrator OR simply start the service manually.";
                MessageBoxes.MessageDialog.ShowMessageBox(this, message2, "Error Starting Service", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception e)
            {
                // Any other exception is only logged, with no message box.
                m_logger.Error("Could not start Complete FTP service", e);
            }

            return false;
        }

        /// <summary>
        /// Any exception from the address check counts as not local, so no service start is
        /// offered.
        /// </summary>
        private bool serviceRunningLocally()
        {
            try
            {
                return LocalAddress.IsAddressLocal(m_oConnection.ServerAddress);
            }
            catch
            {
                return false;
            }
        }

		/// <summary>
		/// Shows the reason modally, then disables the whole form.
		/// </summary>
		private void ShowLicenceDialog(string licinfo)
		{
			cg.LicenseReminderForm li = new cg.LicenseReminderForm();
			li.SetReason(licinfo);
			li.ShowDialog(this);
			this.Enabled = false ;
		}


        /// <summary>
        /// Runs on FormClosed. Any close without an OK result, such as Cancel or the window's close
        /// box, closes the connection; errors are only logged.
        /// </summary>
        private void ConnectCancelled(object sender, FormClosedEventArgs e)
        {
            if (DialogResult != DialogResult.OK)
            {
                try
                {
                    m_oConnection.Close(true);
                }
                catch (Exception ex)
                {
                    m_logger.Error(ex);
                }
            }			
		}

        /// <summary>
        /// Typed values are copied into the connection before the settings form opens and stay
        /// there even if it is cancelled. On OK the edited settings are copied back and the fields
        /// refreshed from the connection.
        /// </summary>
        private void editHosts(object sender, System.EventArgs e)
        {
            String saddress = (string)serverAddress.EditValue;
            int port = Decimal.ToInt32((decimal)serverPort.EditValue);
            String sname = (string)adminUsername.EditValue;
            String spassword = (string)adminPassword.EditValue;		

            // Save changes to the connection
            ServerHost.AdminServerLink.GetInstance().GetConnection().ServerAddress = saddress;
            ServerHost.AdminServerLink.GetInstance().GetConnection().ServerPort = port;
            ServerHost.AdminServerLink.GetInstance().GetConnection().UserName = sname;
            ServerHost.AdminServerLink.GetInstance().GetConnection().Password = spassword;

            SettingsUi.SettingsForm managerForm = new SettingsUi.SettingsForm();
            managerForm.CopyConnectionIn(ServerHost.AdminServerLink.GetInstance().GetConnection());

            if (managerForm.ShowDialog(this) == DialogResult.OK)
            {
                managerForm.CopyConnectionOut(ServerHost.AdminServerLink.GetInstance().GetConnection());

                serverAddress.EditValue = ServerHost.AdminServerLink.GetInstance().GetConnection().ServerAddress;
                serverPort.EditValue = (decimal) ServerHost.AdminServerLink.GetInstance().GetConnection().ServerPort;
                adminUsername.EditValue = ServerHost.AdminServerLink.GetInstance().GetConnection().UserName;
                adminPassword.EditValue = ServerHost.AdminServerLink.GetInstance().GetConnection().Password;
            }
        }

        /// <summary>
        /// Attached to each input and checkbox, so pressing Enter in any of them starts a connect.
        /// </summary>
        private void MessageKeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return) // same as pushing the connect button
            {
                showHideMessages(sender, e);
            }
        }

        /// <summary>
        /// When the count reaches 0 the timer stops, a connect begins and the count is reset for a
        /// later restart.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            EXPIRE_SECONDS--;
            UpdateAutoConnect();
            if (EXPIRE_SECONDS == 0)
            {
                timer1.Stop();
                showHideMessages(sender, e);
                EXPIRE_SECONDS = AUTO_CONNECT_SECONDS;
            }
        }

        /// <summary>
        /// Flips the persisted AutoConnect setting, starting or stopping the timer to match, and
        /// restarts the count from AUTO_CONNECT_SECONDS.
        /// </summary>
        private void autoConnect_LinkClicked_1(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (Settings.Default.AutoConnect)
            {
                timer1.Stop();
                Settings.Default.AutoConnect = false;
            }
            else
            {
                Settings.Default.AutoConnect = true;
                timer1.Start();
            }

            EXPIRE_SECONDS = AUTO_CONNECT_SECONDS;
            UpdateAutoConnect();
        }

        /// <summary>
        /// With auto-connect on, fills the placeholder with the seconds left, e.g. "Auto-connecting
        /// in 3s"; otherwise offers to enable it.
        /// </summary>
        void UpdateAutoConnect()
        {
            if (Settings.Default.AutoConnect)
            {
                autoConnect.Text = String.Format(m_sAutoConnectFormat, EXPIRE_SECONDS);
            }
            else
            {
                autoConnect.Text = "Enable auto-connect";
            }
        }
    }
}
