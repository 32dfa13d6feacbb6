using System;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Util.Debug;
namespace Ftp.Commands.Protection
{
	/// <summary>
	/// PROT (data channel PROTection level) command.  Corresponds to the
	/// PROT command in RFC2228.
	/// </summary>
	internal class ProtectionLevelCommand : FtpServer.Commands.FtpCommandBase
	{
		internal ProtectionLevelCommand(Site site)
			: base(site, false, CommandState.AwaitUser, CommandState.PromptForSecureConnection, CommandState.AwaitPassword, CommandState.AwaitCommand, CommandState.AwaitPassiveTransfer, CommandState.AwaitActiveTransfer)
		{
		}

		/// <summary>Logger.</summary>
		private Logger log = 
			Logger.GetLogger("PROTCommand");

		/// <summary>PROT command.</summary>
		private static readonly string verb = "PROT";

		/// <summary>Command array.</summary>
		internal static string[] SupportedVerbs = 
			new string[] {verb};

		/// <summary>The default protection level: "C"</summary>
		private static readonly string ClearLevel = "C";

		/// <summary>"S" shorthand for "Safe" protection level.</summary>
		private static readonly string SafeLevel = "S";

		/// <summary>"E" shorthand for "Confidential" protection level.</summary>
		private static readonly string ConfidentialLevel = "E";

		/// <summary>"P" shorthand for "Private" protection level.</summary>
		private static readonly string PrivateLevel = "P";

		/// <summary>
		/// Execute a command.
		/// </summary>
		/// <param name="ftpSession">ftp state.</param>
		/// <param name="command">command.</param>
		/// <param name="argument">argument.</param>
		/// <returns>command results.</returns>
		internal override FtpReplies.FtpReply Process(FtpSessions.FtpSession ftpSession, string command, string argument)
		{
			// PROT is refused on an unsecured connection, just like PBSZ, and the session state is
			// left as it is.
			if(!ftpSession.FTPConnection.IsSecured()) 
			{
				log.Error(
					"connection must be secured " +	"before sending PROT");
				return CreateResponse(ftpSession.GetState(), 
					EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_503_BadSequenceOfCommands,
					EnterpriseDT.Net.FtpServer.Core.MessageID.AuthRequired);
			}

			// parse the argument, which is one of:
			// C, S, E or P (see RFC2228 for details)
			string arg = 
				argument == null ? ClearLevel : argument.ToUpper();
			// A missing argument defaults to "C", and the input is upper-cased so that lowercase
			// letters are accepted.
			EnterpriseDT.Net.FtpServer.Ftp.ProtectionLevel level = 
				ParseLevel(arg);
			// Only an unrecognised letter gets 504; a recognised but unsupported level is answered
			// separately with 536.
			if (level == EnterpriseDT.Net.FtpServer.Ftp.ProtectionLevel.Undefined) 
			{
				return CreateResponse(ftpSession.GetState(),
					EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_504_CommandNotImplementedForParameter,
					EnterpriseDT.Net.FtpServer.Core.MessageID.NotImplementedForParameter, argument);
			} 			
			// we only support clear and private
			if (level == EnterpriseDT.Net.FtpServer.Ftp.ProtectionLevel.Clear || 
				level == EnterpriseDT.Net.FtpServer.Ftp.ProtectionLevel.Private) 
			{
				// The level is set on the connection itself; only Clear and Private ever reach
				// this call.
				ftpSession.FTPConnection.SetDataProtectionLevel(level);
				log.Debug("setting protection level to " + level);
				return CreateResponse(ftpSession.GetState(),
					EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_200_CommandOK,
					EnterpriseDT.Net.FtpServer.Core.MessageID.CommandSuccessful, command + " " + argument);
			}

			// if we've arrived here, we had a level we didn't support
			return CreateResponse(ftpSession.GetState(),
				EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_536_RequestedProtLevelNotSupported,
				EnterpriseDT.Net.FtpServer.Core.MessageID.RequestedProtLevelNotSupported);
		}

		/// <summary>
		/// Return a ProtectionLevel, given a level string.
		/// </summary>
		/// <param name="level">the level String</param>
		/// <returns><code>ProtectionLevel</code> corresponding to the parameter.
		/// </returns>
		private EnterpriseDT.Net.FtpServer.Ftp.ProtectionLevel ParseLevel(string level)
		{
			// Only the exact single letters match, so input like "P " or "PRIVATE" yields
			// Undefined.
			if (level == ClearLevel) 
			{
				return EnterpriseDT.Net.FtpServer.Ftp.ProtectionLevel.Clear;
			}
			if (level == SafeLevel) 
			{
				return EnterpriseDT.Net.FtpServer.Ftp.ProtectionLevel.Safe;
			}
			if (level == ConfidentialLevel) 
			{
				return EnterpriseDT.Net.FtpServer.Ftp.ProtectionLevel.Confidential;
			}
			if (level == PrivateLevel) 
			{
				return EnterpriseDT.Net.FtpServer.Ftp.ProtectionLevel.Private;
			}
			return EnterpriseDT.Net.FtpServer.Ftp.ProtectionLevel.Undefined;
		}
	}
}
