namespace Singletons
{
	using System;
	using System.Text.RegularExpressions;
	using EnterpriseDT.Net.FtpServer.Core;
	using EnterpriseDT.Net.FtpServer.Properties;

	/// <summary>
	/// The server the manager can run inside its own process (the debug screens' embedded
	/// server), on the configuration that the configConnectionString setting names.
	/// </summary>
	internal class InstanceHolder
	{
		private static readonly InstanceHolder instance = new InstanceHolder();
		private Server server;

		internal static InstanceHolder GetInstance()
		{
			return instance;
		}

		/// <summary>
		/// Whether an embedded server is running.
		/// </summary>
		internal bool Connected
		{
			get { return server != null; }
		}

		internal bool IsEmbedded()
		{
			return server != null;
		}

		/// <summary>
		/// Stops any embedded server and starts a new one.
		/// </summary>
		internal void Reset()
		{
			Close();
			Server s = new Server(GetConfigPath());
			s.Start();
			server = s;
		}

		/// <summary>
		/// Stops the embedded server, if one runs.
		/// </summary>
		internal void Close()
		{
			if (server != null)
			{
				Server s = server;
				server = null;
				s.Stop();
			}
		}

		/// <summary>
		/// The Data Source of the connection string, with |DataDirectory| replaced by the
		/// application domain's DataDirectory (which the main window sets).
		/// </summary>
		private static string GetConfigPath()
		{
			Match m = Regex.Match(Settings.Default.configConnectionString, "Data Source=([^;]*)", RegexOptions.IgnoreCase);
			string path = m.Success ? m.Groups[1].Value.Trim() : Settings.Default.configConnectionString;
			string dataDir = AppDomain.CurrentDomain.GetData("DataDirectory") as string;
			return path.Replace("|DataDirectory|", dataDir ?? AppDomain.CurrentDomain.BaseDirectory);
		}
	}
}
