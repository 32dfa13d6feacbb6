/*
 * Starts a console FTP server by configuring log4net, choosing a config file, initializing and
 * starting a Server, then waiting in Join. The config file is taken from the first command-line
 * argument, else config.sdf in the current directory, else config.sdf under the common application
 * data folder. If none of these applies, startup fails. Exit code is 0 after Join returns and 1 on
 * any exception.
 */
using System;
using System.IO;
using log4net;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Core;

namespace EnterpriseDT.Net.FtpServer
{
	class Program
	{
		private const string APPDATA_SUB_DIR = @"Sample Vendor\Complete FTP";
		private const string CONFIG_FILE_NAME = @"config.sdf";

		private static readonly ILog log = LogManager.GetLogger("Server");

		static void Main(string[] args)
		{       
            try 
            {
			    log4net.Config.XmlConfigurator.Configure();
                string commonAppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                string appDataPath = Path.Combine(commonAppDataFolder,
                    Program.APPDATA_SUB_DIR);
                // Only args[0] is used, and its existence is not checked here; any further
                // arguments are ignored.
                if (args.Length > 0)
                { 
                    Server.Initialize(args[0]);
                }
                else if (File.Exists(Path.Combine(Directory.GetCurrentDirectory(), CONFIG_FILE_NAME)))
                {
                    Server.Initialize(Path.Combine(Directory.GetCurrentDirectory(), CONFIG_FILE_NAME));
                }
                else if (File.Exists(Path.Combine(appDataPath, CONFIG_FILE_NAME)))
                { 
                    Server.Initialize(Path.Combine(appDataPath, CONFIG_FILE_NAME));
                }
                else 
                {
                    throw new ConfigException("Cannot find config file.");
                }
			    // The static Server.Initialize call above runs before this instance is created.
			    Server server = new Server();      
                server.Start();        
                // Gracefully quit on Ctrl+C
                Console.CancelKeyPress += delegate( object sender , ConsoleCancelEventArgs e) 
                {
                    // Cancelling the event keeps the process from terminating at once, so Stop can
                    // run and Main can go on to set the exit code.
                    e.Cancel = true;
                    if (server != null) 
                    {
                        server.Stop();
                    }                    
                };
                
                server.Join("Press Ctrl+C to stop");               
                Environment.ExitCode = 0;
            } 
            catch (Exception exc) 
            {        
                // Missing config, initialization and start failures all end up here.
                log.Error("Error while starting server", exc);
                Environment.ExitCode = 1;
            }
            
		}
	}
}
