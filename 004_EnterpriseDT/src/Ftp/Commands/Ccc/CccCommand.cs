using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Util.Debug;
using FtpReplies;
using FtpServer.Commands;
using FtpSessions;

namespace Ftp.Commands.Ccc
{
    /// <summary>
    /// CCC command handler class. Implements the FTP command "CCC"
    /// </summary>
    class CccCommand : FtpCommandBase
    {
        internal CccCommand(Site site)
            : base(site)
        {
            logger = Logger.GetLogger("CCCCommand");
        }

        private Logger logger;

        /// <exclude/>
        /// <summary>Associated FTP command name</summary>
        private static readonly string name = "CCC";

        /// <exclude/>
        /// <summary>Handled commands</summary>
       internal static string[] CccVerbs = new string[] { name };
        /// <summary>
        /// Perform processing associated with the command name and set the response message.
        /// </summary>
        /// <param name="session">the user's session object</param>
        /// <param name="cmd">the command name</param>
        /// <param name="arg">the command criteria</param>
        /// <returns>success only if the control connection is secure</returns>
        internal override FtpReply Process(FtpSession session, string cmd, string arg)
        {
            // CCC only makes sense on a control channel that is already protected. On a plain
            // connection there is nothing to drop, so it is answered 533 and the session stays in
            // AwaitCommand.
            if (!session.FTPConnection.IsSecured())
            {
                logger.Error("connection must be secured before sending CCC");
                return CreateResponse(CommandState.AwaitCommand,
                    FTPResponseCode.C_533_CommandProtectionLevelDenied,
                    MessageID.AuthRequired,
                    new object[0]);
            }
                // everything is fine, fire response message and drop the protection of the control connection
                return CreateSecureResponse(CommandState.AwaitCommand,
                    FTPResponseCode.C_200_CommandOK,
                    false,
                    SecurityAction.MakeConnectionInsecure,
                    MessageID.CccWithoutSSLClosure,
                    new object[] { cmd });
        } // Execute method
    } // CCC class
} // namespace
