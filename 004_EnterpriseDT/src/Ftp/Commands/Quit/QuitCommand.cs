using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Util.Debug;
namespace Ftp.Commands.Quit
{
	/// <summary>
	/// QUIT command.
	/// </summary>
	internal class QuitCommand : FtpServer.Commands.FtpCommandBase
	{
		internal QuitCommand(Site site)
			: base(site, false, CommandState.AwaitUser, CommandState.AwaitAuth, CommandState.PromptForSecureConnection, CommandState.AwaitPassword, CommandState.AwaitCommand, CommandState.AwaitPassiveTransfer, CommandState.AwaitActiveTransfer, CommandState.AwaitAccount, CommandState.Rename, CommandState.Transferring)
		{
		}

		/// <summary>Logger.</summary>
		private static Logger log = 
			Logger.GetLogger("QuitCommand");

		/// <summary>QUIT command.</summary>
		private static readonly string verb = "QUIT";

		/// <summary>Command array.</summary>
		internal static string[] SupportedVerbs = 
			new string[] { verb };

		/// <summary>
		/// Execute a command.
		/// </summary>
		/// <param name="ftpSession">ftp state.</param>
		/// <param name="command">command.</param>
		/// <param name="argument">argument.</param>
		/// <returns>command results.</returns>
		internal override FtpReplies.FtpReply Process(FtpSessions.FtpSession ftpSession, string command, string argument)
		{		 
			// User might be null at this point if they have Disconnected (e.g. CTRL + C via Telnet)
			if(ftpSession.User != null)
			{
				// The user name is logged only when a user is still attached to the session.
				log.Info("User {0} logged out", ftpSession.User.UserName);
			}
			else
			{
				log.Info("QUIT sent by unknown user");
			}

			// The state moves to Closed, and true is passed here in the same way as the 421 reply
			// in PORT.
			return CreateResponse(EnterpriseDT.Net.FtpServer.Ftp.CommandState.Closed,
				EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_221_ClosingControlConnection,
				true, EnterpriseDT.Net.FtpServer.Core.MessageID.Goodbye);
		}
	}
}
