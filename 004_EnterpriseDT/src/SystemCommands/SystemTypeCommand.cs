/*
 * Answers SYST with a 215 reply carrying the code of the site's configured listing format, with
 * AwaitCommand as the next state. The constructor hands the base class a false flag and seven
 * command states, which run from before login through pending passive and active transfers.
 */
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Ftp;
using FtpServer.Commands;
using FtpSessions;
using FtpReplies;

namespace SystemCommands
{
	/// <summary>
	/// Handler for the SYST command.
	/// </summary>
	internal class SystemTypeCommand : FtpCommandBase
	{
		internal SystemTypeCommand(Site site)
			: base(site, false, CommandState.AwaitUser, CommandState.AwaitAuth, CommandState.PromptForSecureConnection, CommandState.AwaitPassword, CommandState.AwaitCommand, CommandState.AwaitPassiveTransfer, CommandState.AwaitActiveTransfer)
		{
		}

		static internal readonly string SystVerb = "SYST";
		static internal string[] SystVerbs = new string[]
			{SystVerb};

		internal override FtpReply Process(
			FtpSession connection,
			string command,
			string parameter)
		{
			return CreateResponse(
				CommandState.AwaitCommand,
				FTPResponseCode.C_215_SystemType,
				MessageID.System,
				connection.Site.FTPConfiguration.GetListingFormat().Code);
		}
	}
}
