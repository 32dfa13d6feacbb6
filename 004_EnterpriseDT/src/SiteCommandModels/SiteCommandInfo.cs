/*
 * Holds one plug-in command's names and help text, which GetSiteCommands fills from method
 * attributes to list available commands.
 */
using EnterpriseDT.Net.FtpServer.Core;
using SoapMessages;

namespace SiteCommandModels {
	class SiteCommandInfo {
		string[] names;
		string helpText;

		internal string GetHelpText() {
			return helpText;
		}
		internal void SetHelpText(string returnName) {
			helpText = returnName;
		}
		internal string[] GetNames() {
			return names;
		}
		internal void SetNames(string[] returnName) {
			names = returnName;
		}
	}
}
