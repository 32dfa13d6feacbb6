using System;
using System.Windows.Forms;
using EnterpriseDT.Net.FtpServer.Config;

namespace EnterpriseDT.Net.FtpServer.Manager {
	public partial class MainForm {
		/// <summary>Saves the configuration's changes on the server (run in the background).</summary>
		private delegate void SaveConfigDelegate();

		/// <summary>Shows a message or an error on the GUI thread.</summary>
		private delegate void ShowMessageDelegate(string message, string title, Exception ex, MessageBoxIcon icon);

		/// <summary>Updates the Apply button from the configuration on the GUI thread.</summary>
		private delegate void ConfigRefreshDelegate(ConfigDataSet ds);
	}
}
