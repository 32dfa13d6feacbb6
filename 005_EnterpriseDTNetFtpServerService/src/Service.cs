using System;
using System.Configuration.Install;
using System.ServiceProcess;
using System.ComponentModel;
using System.IO;

using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Util;
using EnterpriseDT.Net.FtpServer;

namespace EnterpriseDT.Net.FtpServer.Service
{
	/// <summary>
	/// The service. This is the starting point for the standalone, 
	/// non-API mode.
	/// </summary>
	public class Service : System.ServiceProcess.ServiceBase
	{
		private static readonly Logger log = Logger.GetLogger("Service");

		/// <summary>
		/// The NT service name
		/// </summary>
		public const string NAME = "CompleteFTP";

		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The server instance.
		/// </summary>
		private Core.Server server;

		/// <summary>
		/// Constructor for Service.
		/// </summary>
		public Service()
		{
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            string commonApplicationDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string NORREMEXDataFolder = Path.Combine(commonApplicationDataFolder, @"Bluefield Systems\Complete FTP");

            string logConfigPath = Path.Combine(NORREMEXDataFolder, @"Logs\LogConfig.xml");
            if (File.Exists(logConfigPath))
            {
                try
                {
                    // Runs in the constructor, before OnStart, so logging is ready for start-up
                    // messages.
                    log4net.Config.XmlConfigurator.Configure(new FileInfo(logConfigPath));
                }
                catch (System.Exception e)
                {
                    log.Error("Error reading logging config ({0})", e, logConfigPath);

                    // Fall back onto built in one
                    log4net.Config.XmlConfigurator.Configure();
                }
            }
            else
            {
                log4net.Config.XmlConfigurator.Configure();
            }

        }

		/// <summary>
		/// String identifier for logging
		/// </summary>
		private static ILogTag logTag = new LogTag("Service");

		/// <summary>
		/// The main entry point for the process
		/// </summary>
		static void Main()
		{
			ServiceBase[] ServicesToRun;
		
			ServicesToRun = new System.ServiceProcess.ServiceBase[] { new Service() };

			System.ServiceProcess.ServiceBase.Run(ServicesToRun);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.ServiceName = NAME;
		}

 		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
	
		/// <summary>
		/// Handles the service starting event
		/// </summary>
		/// <param name="args">Startup arguments</param>
		protected override void OnStart(string[] args)
		{
			Logger.SetTag(logTag);
			try
			{
                string commonApplicationDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                // Must match the data folder used for the logging config in the constructor.
                commonApplicationDataFolder = Path.Combine(commonApplicationDataFolder, @"Bluefield Systems\Complete FTP");
                
                log.Info("ConfigPath = " + Settings.Default.ConfigPath);

                // Under the installer's settings this is the LocalSystem account, which decides
                // file access to the config database.
                log.Info("User = " + Environment.UserName);

                string path = "";

                // Any value other than "Default" (compared case-insensitively) is used verbatim as
                // the database path. A null setting throws here and fails the start.
                if (Settings.Default.ConfigPath.ToUpper() != "DEFAULT")
                {
                    path = Settings.Default.ConfigPath;
                }
                else if (File.Exists(Path.Combine(commonApplicationDataFolder, "config.db")))
                {
                    path = Path.Combine(commonApplicationDataFolder, "config.db");
                }
                else
                {
                    // Relative path, resolved against the process's current directory. Used only
                    // when neither a configured path nor a shared-folder database exists.
                    path = @"..\..\..\server\src\config\config.db";
                }
			
    			server = new EnterpriseDT.Net.FtpServer.Core.Server(path);
				server.Start();
			}
			catch (System.Exception e)
			{
				log.Error("Error while starting server", e);
				// Rethrown so the service fails to start rather than running without a server.
				throw;
			}
			finally
			{
				// Cleared in finally so the tag never stays set after a failed start.
				Logger.ClearTag();
			}
		}
	
		/// <summary>
		/// Handles the service stopping event
		/// </summary>
		protected override void OnStop()
		{
			Logger.SetTag(logTag);
			try
			{
				if (server != null)
				{
					server.Stop();
				
					// Cleared so a repeated stop, or a stop after a failed start, does nothing.
					server = null;
				}
			}
			finally
			{
				Logger.ClearTag();
			}
		}
	}

	/// <summary>
	/// Installer class for Complete FTP Service
	/// </summary>
	[RunInstaller(true)] 
	public class FTPServiceInstaller : Installer 
	{ 
		/// <summary>
		/// Constructor for FTP Service Installer
		/// </summary>
		public FTPServiceInstaller() 
		{ 
			ServiceProcessInstaller serviceProcessInstaller =  new ServiceProcessInstaller();
			ServiceInstaller serviceInstaller =  new ServiceInstaller();
    
			//You can change the account type 
			serviceProcessInstaller.Account = ServiceAccount.LocalSystem; 
			//You can set the username 
			serviceProcessInstaller.Username = null;
			//You can set the password 
			serviceProcessInstaller.Password = null; 
    
			//You should give it some meaningful name here 
			serviceInstaller.DisplayName = "Complete FTP Server"; 
			serviceInstaller.Description = "Provides file-transfer services.";
			// Manual start: the service does not run at boot unless an operator changes this.
			serviceInstaller.StartType = System.ServiceProcess.ServiceStartMode.Manual; 
			//Should be the same as in the service you created 
			serviceInstaller.ServiceName = Service.NAME; 

			//Add the installers to the Installers collection 
			Installers.Add(serviceProcessInstaller); 
			Installers.Add(serviceInstaller); 
		} 
	} 
}
