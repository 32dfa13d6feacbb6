/*
 * Console host for the FTP server. It sets up log4net from a watched XML file in the shared
 * application data folder, falling back to default configuration, and then works out which
 * configuration database to use. It builds and starts the server list and blocks in Join until
 * each server returns. Ctrl+C stops the servers instead of ending the process. A separate
 * key-driven loop can toggle servers by digit key.
 */
using System;
using System.IO;
using System.Collections.Generic;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Util.Debug;
using Environment = System.Environment;
using log4net;
using log4net.Config;

namespace EnterpriseDT.Net.FtpServer.Console
{
	internal class Program
	{
		/// <summary>
		/// File name searched for in the current directory and then the shared data folder when no
		/// path is supplied.
		/// </summary>
		private const string CONFIG_FILE_NAME = "config.db";

		private static readonly Logger log = Logger.GetLogger("Console");
		private static ILogTag logTag = new LogTag("Console");

		private static void Main(string[] args)
		{
			try
			{
				Logger.SetTag(logTag);

				var localAppData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Contoso Software\Complete FTP");
				var logConfigPath = Path.Combine(localAppData, @"Logs\LogConfig.xml");

				if (File.Exists(logConfigPath))
				{
					// If the logging file is malformed, the error is logged and basic
					// configuration is used so startup continues.
					try
					{
						XmlConfigurator.ConfigureAndWatch(new System.IO.FileInfo(logConfigPath));
					}
					catch (Exception ex)
					{
						log.Error("Error reading logging config ({0})", ex, logConfigPath);
						XmlConfigurator.Configure();
					}
				}
				else
				{
					XmlConfigurator.Configure();
				}

				log.Info("ConfigPath = " + Settings.Default.ConfigPath);
				log.Info("User = " + Environment.UserName);


				// The command-line argument wins, then the ConfigPath setting unless it equals
				// "Default" in any case, then the file search; a setting of "default" with no
				// argument falls through to the search.
				string configPath;
				if (args.Length > 0)
				{
					configPath = args[0];
				}
				else if (Settings.Default.ConfigPath.ToUpper() != "DEFAULT")
				{
					configPath = Settings.Default.ConfigPath;
				}
				else
				{
					if (File.Exists(Path.Combine(Directory.GetCurrentDirectory(), CONFIG_FILE_NAME)))
					{
						configPath = Path.Combine(Directory.GetCurrentDirectory(), CONFIG_FILE_NAME);
					}
					else if (File.Exists(Path.Combine(localAppData, CONFIG_FILE_NAME)))
					{
						configPath = Path.Combine(localAppData, CONFIG_FILE_NAME);
					}
					else
					{
						throw new ConfigException("Cannot find config file.");
					}
				}

				string schemaPath = null;
				List<Server> servers = new List<Server>();
				servers.Add(new Server(configPath, schemaPath));
				foreach (var server in servers)
				{
					server.Start();
				}
				System.Console.CancelKeyPress += (object sender, ConsoleCancelEventArgs e) =>
				{
					// Cancelling the event keeps the process alive so the Join loop below can
					// return once the servers stop.
					e.Cancel = true;
					foreach (var server in servers)
					{
						server.Stop();
					}
				};

				// Only the first Join shows the prompt; msg is cleared after it.
				string msg = "Press Ctrl+C to stop";
				foreach (var server in servers)
				{
					server.Join(msg);
					msg = null;
				}

				Environment.ExitCode = 0;
			}
			catch (Exception ex)
			{
				log.Error("Error while starting server", ex);
				// Any failure, including a missing config file, ends with exit code 1.
				Environment.ExitCode = 1;
			}

			Logger.ClearTag();

		}

		private static void RunDebug(List<Server> servers)
		{
			log.Warn("Q=quit, 1-9=toggle server 1-9");
			// Keyed by zero-based server index; every entry starts as running.
			var serverRunning = new Dictionary<int, bool>();
			for (int i = 0; i < servers.Count; i++)
			{
				serverRunning[i] = true;
			}

			bool doLoop = true;
			do
			{
				var keyInfo = System.Console.ReadKey();

				var key = keyInfo.Key;
				if (key >= ConsoleKey.D1 && key <= ConsoleKey.D9)
				{
					// Keys 1 to 9 map to indices 0 to 8, so pressing 3 toggles index 2.
					TogglerServer(servers, serverRunning, key - ConsoleKey.D1);
				}
				else if (key == ConsoleKey.Q)
				{
					doLoop = false;
				}
			} while (doLoop);

			log.Warn("Quitting...");
			// Every server is stopped before any Join, so no Join waits on a server that is still
			// running.
			foreach (var server in servers)
			{
				server.Stop();
			}
			foreach (var server in servers)
			{
				server.Join("");
			}
		}

		private static void TogglerServer(List<Server> servers, Dictionary<int, bool> serverRunning, int index)
		{
			if (index < servers.Count)
			{
				var server = servers[index];
				if (serverRunning[index])
				{
					log.Warn("Stopping " + server);
					server.Stop();
					log.Warn("Stopped " + server);
					serverRunning[index] = false;
				}
				else
				{
					log.Warn("Starting " + server);
					server.Start();
					log.Warn("Started " + server);
					serverRunning[index] = true;
				}
			}
			else
			{
				// Reported one-based to match the key that was pressed.
				log.Warn("No such server: " + (index + 1));
			}
		}
	}
}
