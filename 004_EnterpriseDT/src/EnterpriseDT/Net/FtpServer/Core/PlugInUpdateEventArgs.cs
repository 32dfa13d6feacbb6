/*
 * Wraps one plug-in configuration row as event arguments, exposing its identifier, name, system
 * flag, configuration text and configuration path as read-only properties that read the row on
 * each access.
 */
namespace EnterpriseDT.Net.FtpServer.Core
{
	using System;
	using EnterpriseDT.Net.FtpServer.Config;

	public class PlugInUpdateEventArgs : EventArgs
	{
		public PlugInUpdateEventArgs(ConfigDataSet.PlugInRow plugInRow)
		{
			this.plugInRow = plugInRow;
		}

		public Guid PlugInIdentifier
		{
			get { return plugInRow.PlugInID; }
		}

		public string PlugInName
		{
			get { return plugInRow.Name; }
		}

		public bool IsSystemPlugIn
		{
			get { return plugInRow.System; }
		}

		public string PlugInConfiguration
		{
			get
			{
				// Checking for a database null first lets callers receive null instead of reading
				// the typed column directly.
				if (plugInRow.IsConfigurationNull())
				{
					return null;
				}

				return plugInRow.Configuration;
			}
		}

		public string PlugInConfigurationPath
		{
			get
			{
				if (plugInRow.IsConfigurationPathNull())
				{
					return null;
				}

				return plugInRow.ConfigurationPath;
			}
			
		}


		/// <summary>
		/// Kept by reference, so properties report the row's values when read, not when
		/// constructed.
		/// </summary>
		private ConfigDataSet.PlugInRow plugInRow;
	}
}
