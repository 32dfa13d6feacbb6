/*
 * Answers the ALLO command by reserving nothing. It returns a 202 not-implemented reply with the
 * allocation-not-necessary message. The static constructor sets the command name once, and the
 * name list holds only that name.
 */
using System.Runtime.CompilerServices;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Ftp;
using FtpReplies;
using FtpServer.Commands;
using FtpSessions;

namespace AllocationCommands
{
	internal class AllocateCommand : FtpCommandBase
	{
		internal AllocateCommand(Site site)
			: base(site)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override FtpReply Process(FtpSession session, string command, string arguments)
		{
			// The reply is built with the session's current state, so no new state is chosen here.
			return this.CreateResponse(session.GetState(), FTPResponseCode.C_202_CommandNotImplemented, MessageID.AlloNotNecessary, new object[0]);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static AllocateCommand()
		{
			AllocateCommand.CommandName = "ALLO";
			AllocateCommand.CommandNames = new string[]
			{
				AllocateCommand.CommandName
			};
		}

		internal static readonly string CommandName;

		internal static string[] CommandNames;
	}
}
