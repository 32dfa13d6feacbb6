/*
 * Handles REST. It parses the argument as a non-negative number and stores it on the session as
 * the transfer offset, then replies 350 carrying that value. On success the current session state
 * is passed back unchanged. A negative or unparsable marker yields 501 and returns the state to
 * AwaitCommand without storing anything.
 */
using System;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Util.Debug;
namespace Ftp.Commands.Restart
{
	/// <summary>
	/// REST (restart marker) command.
	/// </summary>
	internal class RestartCommand : FtpServer.Commands.FtpCommandBase
	{
		internal RestartCommand(Site site)
			: base(site)
		{
		}

		/// <summary>Logger.</summary>
		private Logger log = 
			Logger.GetLogger("RESTCommand");

		/// <summary>REST command.</summary>
		internal static readonly string verb = "REST";

		/// <summary>Command array.</summary>
		internal static string[] SupportedVerbs = 
			new string[] {verb};

		/// <summary>
		/// Execute a command.
		/// </summary>
		/// <param name="ftpSession">ftp state.</param>
		/// <param name="command">command.</param>
		/// <param name="argument">argument.</param>
		/// <returns>command results.</returns>
		internal override FtpReplies.FtpReply Process(FtpSessions.FtpSession ftpSession, string command, string argument)
		{
			try 
			{
				// long.Parse throws for a null argument, non-numeric text or a value outside the
				// long range. All of these end in the catch below.
				long marker = long.Parse(argument);
				// Ensure restart is greater than or equal to zero
				if(marker < 0) 
				{
					log.Error(
						"invalid restart marker '" + marker + "'");
					return CreateResponse(
						EnterpriseDT.Net.FtpServer.Ftp.CommandState.AwaitCommand,
						EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_501_SyntaxErrorInParameters,
						EnterpriseDT.Net.FtpServer.Core.MessageID.RestartMarkerInvalid);
				}
				// Zero is accepted and stored like any other value. For example, REST 500 stores
				// 500 and the 350 reply echoes 500.
				ftpSession.SetTransferOffset(marker);
				return CreateResponse(
					ftpSession.GetState(), 
					EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_350_RequestedFileActionPendingFurtherInformation,
					EnterpriseDT.Net.FtpServer.Core.MessageID.RestartMarker,
					marker);
			} 
			catch(Exception e) 
			{
				// The original argument text is logged here, since the parsed marker does not
				// exist when parsing failed.
				log.Error(
					"failed to parse restart marker '" + argument + "': " + e.Message);
				return CreateResponse(
					EnterpriseDT.Net.FtpServer.Ftp.CommandState.AwaitCommand,
					EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_501_SyntaxErrorInParameters,
					EnterpriseDT.Net.FtpServer.Core.MessageID.RestartMarkerInvalid);
			}
		}
	}
}
