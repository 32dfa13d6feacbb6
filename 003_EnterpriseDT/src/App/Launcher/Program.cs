/*
 * Starts the desktop client: configures log4net logging and global exception handlers, then checks
 * that user settings can be read. It then either stores connection settings taken from the command
 * line or shows a connect dialog followed by the main window. On the interactive path, the
 * connection in use is written back to settings when the windows close, with its password
 * transformed or cleared according to SaveAdminPassword. A startup failure that reaches the outer
 * catch is reduced to its innermost exception and shown in a dialog.
 */
namespace App.Launcher
{
    using System;
    using System.Security.Principal;
    using System.Windows.Forms;
    using EnterpriseDT.Net.Ftp;
    using log4net.Config;
    using EnterpriseDT.Net.FtpServer.Properties;
    using EnterpriseDT.Util.Debug;
    using EnterpriseDT.Net.FtpServer.Manager;
    using FtpServerConnect;

    /// <summary>
    /// Holds the process-wide logger and the main window. mainForm stays null until the connect
    /// dialog returns OK.
    /// </summary>
    internal static class AsyncMessageService
    {
        private static Logger log = Logger.GetLogger("Program");
        private static MainForm mainForm;

        /// <summary>
        /// Main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                XmlConfigurator.Configure();
                // Both handlers are registered before any form is created, so exceptions on the UI
                // thread and elsewhere are reported through the same dialog.
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
                Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);                

                //  Try to access a config setting at the beginning to detect any permission issues.
                //  If we are not able to properly load the config, show the error message.
                try
                {
                    // Reading any setting forces the user configuration to load. A corrupt or
                    // inaccessible file throws here, and Main returns before anything else runs.
                    log.Debug("Testing settings: {0}", Settings.Default.ShowConnectionMessages);
                }
                catch (Exception ex)
                {
                    MessageBoxes.MessageDialog.Show(null, "Error while loading configuration settings.  Please delete your user config file and try again.", ex, log);
                    return;
                }                

                // GetCommandLineArgs puts the executable path at index 0, so a length above 1
                // means at least the server address was supplied.
                string[] args = Environment.GetCommandLineArgs();
                
                // preset configuration
                if (args != null && args.Length > 1)                
                {
                    // On this path no form is shown and SaveConfiguration is not called; Main
                    // returns once the arguments are stored.
                    PresetConfiguration(args);                    
                }
                else
                {
                    // Show connect form                
                    try
                    {
                        log.Debug("Showing ConnectForm");
                        ConnectForm form = new ConnectForm();
                        DialogResult result = form.ShowDialog();
                        form.Dispose();
                        form = null;
                        log.Debug("ConnectForm completed: {0}", result);

                        // Cancelling the connect dialog skips the main window, but the finally
                        // block still saves whatever connection the admin link holds.
                        if (result == DialogResult.OK)
                        {
                            log.Debug("Showing MainForm");
                            mainForm = new MainForm();
                            Application.Run(mainForm);
                            log.Debug("MainForm completed");
                        }
                    }
                    finally
                    {
                        SaveConfiguration();
                    }
                }
            }
            catch (Exception e)
            {
                // Unwraps to the innermost exception, so the dialog shows the root cause rather
                // than a wrapping exception.
                while (e.InnerException != null)
                {
                    e = e.InnerException;
                }

                MessageBoxes.MessageDialog msg = new MessageBoxes.MessageDialog();
                msg.SetIcon(MessageBoxIcon.Error);
                msg.SetMessage("Cannot start Complete FTP Manager.\n\nError: " + e.Message);
                msg.SetException(e);
                msg.Show();
            }
        }

        #region preset configuration

        /// <summary>
        /// Presets the connection settings from the command-line arguments.
        /// </summary>
        /// <param name="args"></param>
        private static void PresetConfiguration(string[] args)
        {
            log.Debug("Presetting configuration.");

            try
            {
                // Positions are fixed: address, then port, user name and password. Each later
                // value is read only if all earlier ones are present.
                if (args.Length >= 2)
                {
                    Settings.Default.ConnectionSettings = new SecureFTPConnection();                    

                    //1.) the host header should be specified i.e. http://FSNAME
                    Settings.Default.ConnectionSettings.ServerAddress = args[1];                    
                    // Defaults to not saving the password; only a fifth argument turns it on. For
                    // example, "prog host 2000 admin" leaves the password unset and
                    // SaveAdminPassword false.
                    Settings.Default.SaveAdminPassword = false; // don't save it in the configuration file
                    log.Debug("ServerAddress set to " + args[1]);

                    //2.) the port number is the admin port number (where Complete Admin is listening at)
                    if (args.Length >= 3)
                    {
                        int port = 14982;
                        // A non-numeric port argument leaves ServerPort unchanged, though the log
                        // line below still reports the raw text.
                        if (Int32.TryParse(args[2], out port))
                        {
                            Settings.Default.ConnectionSettings.ServerPort = port;
                        }                        
                        log.Debug("ServerPort set to " + args[2]);

                        //3.) the username is the Complete Admin username
                        if (args.Length >= 4)
                        {
                            Settings.Default.ConnectionSettings.UserName = args[3];                            
                            log.Debug("UserName set to " + args[3]);

                            //4.) the password is the Complete Admin password (if not denoted, the assumed password is empty string)
                            if (args.Length >= 5)
                            {
                                Settings.Default.ConnectionSettings.Password = args[4];
                                Settings.Default.SaveAdminPassword = true;
                                log.Debug("Password set");
                            }
                        }
                    }                    

                    // Saved only after every supplied value is applied. An exception before this
                    // point is logged and nothing is saved.
                    Settings.Default.Save();
                }
                
                log.Debug("Configuration preset successfully.");
            }
            catch (Exception e)
            {
                log.Error("Error while presetting configuration", e);
            }
            
        }

        #endregion

        private static void SaveConfiguration()
        {
            try
            {
                log.Debug("Saving configuration");
                if (Settings.Default.SaveAdminPassword)
                {
                    // In either branch, the Password of the connection returned by the admin link
                    // is rewritten, and then that connection is stored in settings. XorString's
                    // result is kept when saving is enabled; otherwise Password is null, so no
                    // password is written.
                    ServerHost.AdminServerLink.GetInstance().GetConnection().Password = ba.PasswordCipher.XorString(ServerHost.AdminServerLink.GetInstance().GetConnection().Password);
                }
                else
                {
                    ServerHost.AdminServerLink.GetInstance().GetConnection().Password = null;
                }

                Settings.Default.ConnectionSettings = ServerHost.AdminServerLink.GetInstance().GetConnection();
                Settings.Default.Save();
            }
            catch (Exception e)
            {
                // Save failures are only logged, so a settings file that cannot be written does
                // not stop the app from closing.
                log.Error(e);
            }
        }
                
        private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            MessageBoxes.MessageDialog.Show(null, e.Exception, log);
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            MessageBoxes.MessageDialog.Show(null, (Exception)e.ExceptionObject, log);
        }

        /// <summary>
        /// Returns null until the main window has been created, and always returns null if the
        /// connect dialog was cancelled.
        /// </summary>
        internal static MainForm GetMainForm()
        {
            return mainForm;
        }
    }
}
