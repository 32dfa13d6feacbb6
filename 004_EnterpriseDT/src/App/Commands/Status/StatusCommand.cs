/*
 * Answers STAT with a 211 reply built from the command processor's product prefix and its status
 * text for the session.
 */
using System;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.FtpServer.Core;
using FtpCommandProcessing;
using FtpReplies;
using FtpServer.Commands;
using FtpSessions;

namespace App.Commands.Status
{
	using Ftp = EnterpriseDT.Net.FtpServer.Ftp;
	internal class StatusCommand : FtpCommandBase
	{
		// published commands and help
		// ---------------------------

		private static readonly String verb = "STAT";
		internal static String[] Aliases = { verb };	

		/// <summary>
		/// The processor whose name and session status STAT reports.
		/// </summary>
		private CommandProcessor m_processor;

		// constructor
		public StatusCommand(EnterpriseDT.Net.FtpServer.Core.Site aSite) : base(aSite)
		{
		}

		/// <summary>
		/// Only this constructor sets m_processor, which Process reads for both reply arguments.
		/// </summary>
		internal StatusCommand(EnterpriseDT.Net.FtpServer.Core.Site aSite, CommandProcessor processor) : this(aSite)
		{
			m_processor = processor;
		}

		internal override FtpReply Process(FtpSession aSession, String commandString, String params_Renamed)
		{
			return CreateResponse(Ftp.CommandState.AwaitCommand, Ftp.FTPResponseCode.C_211_SystemStatus
				, MessageID.Status, new Object[] {m_processor.ProductPrefix(), m_processor.STATStatus(aSession)});
		}
	}
}
