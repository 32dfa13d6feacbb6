using System;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.FtpServer.Core;
using FtpCommandProcessing;
using FtpReplies;
using FtpServer.Commands;
using FtpSessions;
using Ftp = EnterpriseDT.Net.FtpServer.Ftp;

namespace App.Commands.Status
{
	/// <summary>
	/// Answers STAT with the processor name and a formatted status for the session.
	/// </summary>
	internal class StatusCommand : FtpCommandBase
	{
		// published commands and help
		// ---------------------------

		private static readonly String verb = "STAT";
		internal static String[] Aliases = { verb };	

		/// <summary>
		/// Nothing shown assigns this field. Process reads it directly, so it has to be set before
		/// a STAT command arrives.
		/// </summary>
		private CommandProcessor m_processor;

		// constructor
		public StatusCommand(EnterpriseDT.Net.FtpServer.Core.Site aSite) : base(aSite)
		{
		}

		internal override FtpReply Process(FtpSession aSession, String commandString, String params_Renamed)
		{
			return CreateResponse(Ftp.CommandState.AwaitCommand, Ftp.FTPResponseCode.C_211_SystemStatus
				, MessageID.Status, new Object[] {m_processor.GetName(), m_processor.GetFormattedStatus(aSession)});
		}
	}
}
