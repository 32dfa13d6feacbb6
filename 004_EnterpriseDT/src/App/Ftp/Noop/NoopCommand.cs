/*
 * Handles NOOP by answering 200 with no side effects. Its constructor lists nearly every command
 * state, including AwaitUser, the transfer waits and Rename, and the reply names AwaitCommand
 * whichever of those states the command arrived in.
 */
namespace App.Ftp.Noop
{
using FtpServer.Commands;
using FtpReplies;
using FtpSessions;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Util.Debug;


    // Documented in http://en.wikipedia.org/wiki/List_of_FTP_commands
    internal class NoopCommand : FtpCommandBase
    {
        internal NoopCommand(Site site)
            : base(site, false, CommandState.AwaitUser, CommandState.AwaitAuth, CommandState.PromptForSecureConnection, CommandState.AwaitPassword, CommandState.AwaitCommand, CommandState.AwaitPassiveTransfer, CommandState.AwaitActiveTransfer, CommandState.Rename)
        {
        }

        internal static readonly string NoopVerb = "NOOP";
        internal static string[] Verbs = { NoopVerb };
        //-----------------------------------------------------------------
        #region abstract BaseCommandHandler Members

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]internal override FtpReply Process(FtpSession session, string command, string argument)
        {
            // No argument is read, so any text after NOOP is ignored.
            return CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_200_CommandOK, MessageID.NoopOK);
        }
        #endregion

    }
}
