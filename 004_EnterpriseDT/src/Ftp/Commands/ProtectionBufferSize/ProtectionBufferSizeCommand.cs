using System;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Util.Debug;
namespace Ftp.Commands.ProtectionBufferSize
{
	/// <summary>
	/// PBSZ (Protection Buffer Size) command.  Corresponds to the
	/// PBSZ command in RFC2228.
	/// </summary>
	internal class ProtectionBufferSizeCommand : FtpServer.Commands.FtpCommandBase
	{
		internal ProtectionBufferSizeCommand(Site site)
			: base(site, false, CommandState.AwaitUser, CommandState.PromptForSecureConnection, CommandState.AwaitPassword, CommandState.AwaitCommand, CommandState.AwaitPassiveTransfer, CommandState.AwaitActiveTransfer)
		{
		}

		/// <summary>Logger.</summary>
		private Logger log = 
			Logger.GetLogger("PBSZCommand");

		/// <summary>PBSZ command.</summary>
		private static readonly string verb = "PBSZ";

		/// <summary>Command array.</summary>
		internal static string[] SupportedVerbs = new string[] {verb};

		/// <summary>
		/// Execute a command.
		/// </summary>
		/// <param name="ftpSession">ftp state.</param>
		/// <param name="command">command.</param>
		/// <param name="argument">argument.</param>
		/// <returns>command results.</returns>
		internal override FtpReplies.FtpReply Process(FtpSessions.FtpSession ftpSession, string command, string argument)
		{
			// allow PBSZ as long as the connection is secured
			if(!ftpSession.FTPConnection.IsSecured()) 
			{	
				// PBSZ is only accepted after the control connection is secured; the session state
				// is kept unchanged and a 503 tells the client to authenticate first.
				log.Error(
					"Connection must be secured " +
					"before sending PBSZ");
				return CreateResponse(ftpSession.GetState(),
					EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_503_BadSequenceOfCommands,
					EnterpriseDT.Net.FtpServer.Core.MessageID.AuthRequired);
			}			
			// Any argument is accepted and echoed back in the reply; no buffer size is parsed or
			// stored here, so a client sending PBSZ 0 simply receives 200.
			return CreateResponse(ftpSession.GetState(),
				EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_200_CommandOK,
				EnterpriseDT.Net.FtpServer.Core.MessageID.CommandSuccessful, command + " " + argument);
		}
	}
}
