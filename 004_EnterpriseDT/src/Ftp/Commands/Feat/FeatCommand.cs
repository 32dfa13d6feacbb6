using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Net.FtpServer.Core;
using FtpCommandProcessing;
using FtpReplies;
using FtpServer.Commands;
using FtpSessions;

namespace Ftp.Commands.Feat
{
    /// <summary>
    /// FEAT command handler class. Implements the command "FEAT".
    /// </summary>
    class FeatCommand : FtpCommandBase
    {
        internal FeatCommand(Site site, CommandProcessor commandProcessor)
            : base(site, false, CommandState.AwaitUser, CommandState.AwaitAuth, CommandState.PromptForSecureConnection, CommandState.AwaitPassword,
                CommandState.AwaitCommand, CommandState.AwaitPassiveTransfer, CommandState.AwaitActiveTransfer)
        {
            this.commandProcessor = commandProcessor;
        }

        /// <exclude/>
        /// <summary>Associated FTP command name</summary>
        private static readonly string name = "FEAT";
        /// <exclude/>
        /// <summary>Implemented FTP commands by this handler</summary>
        internal static string[] FeatVerbs = new string[] { name };
        /// <summary>
        /// FEAT lists the features that this processor reports, so the list follows whatever
        /// commands are registered there.
        /// </summary>
        private CommandProcessor commandProcessor;
        /// <summary>
        /// Perform processing associated with the command name and set the response message.
        /// </summary>
        /// <param name="session">the user's session object</param>
        /// <param name="cmd">the command name</param>
        /// <param name="arg">the command criteria</param>
        /// <returns>the list of supported features</returns>
        internal override FtpReply Process(FtpSession session, string cmd, string arg) 
        {
            // The 211 reply takes the whole feature list as one message argument. FEAT ignores its
            // argument and does not change the session state.
            return CreateResponse(session.GetState(),
                FTPResponseCode.C_211_SystemStatus,
                MessageID.Features,
                new object[]{ commandProcessor.SYSTStatus()});
        }
    } // FEAT class
} // namespace
