using System;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Util.Debug;
using FtpReplies;
using FtpServer.Commands;
using FtpSessions;

namespace Ftp.Commands.Cwd
{
    /// <summary>
    /// CWD command handler class. Implements the FTP command "CWD"
    /// </summary>
    class CwdCommand : FtpCommandBase
    {
        internal CwdCommand(Site site)
            : base(site)
        {
            logger = Logger.GetLogger("CWDCommand");
        }

        private Logger logger;

        /// <exclude/>
        /// <summary>Associated FTP command name</summary>
        private static readonly string name = "CWD";

        /// <exclude/>
        /// <summary>Implemented FTP commands by this handler</summary>
        internal static string[] CwdVerbs = new string[] { name };

        /// <summary>
        /// Perform processing associated with the command name and set the response message.
        /// </summary>
        /// <param name="session">the user's session object</param>
        /// <param name="cmd">the command name</param>
        /// <param name="arg">the directory to change to</param>
        /// <returns>success if the working directory was changed</returns>
        internal override FtpReply Process(FtpSession session, string cmd, string arg)
        {
            try
            {
                // arg goes to the session unchanged, so relative and absolute paths are both
                // resolved there. The working directory changes only if this call does not throw.
                session.ChangeWorkingDirectory(arg);
                // The reply reports the path after the change, not arg as sent, so the client sees
                // the resolved location.
                return CreateResponse(session.GetState(),
                    FTPResponseCode.C_250_RequestedFileActionOK,
                    MessageID.ChangedDir,
                    new object[] { session.GetWorkingDirectory() });
            }
            catch (InvalidVirtualPathException ipe)
            {
                // A malformed path is a parameter error (501), not a missing directory.
                logger.Error(ipe.Message, ipe);
                return CreateResponse(session.GetState(),
                    FTPResponseCode.C_501_SyntaxErrorInParameters,
                    MessageID.InvalidFileOrFolderName,
                    new object[0]);
            }
            catch (VirtualFilePermissionException vipe)
            {
                // Permission and not-found failures both return 550 but with different messages.
                // The permission case echoes the command rather than the path.
                logger.Error(vipe.Message, vipe);
                return CreateResponse(session.GetState(),
                    FTPResponseCode.C_550_TLSRequired,
                    MessageID.OperationNotPermitted,
                    new object[] { cmd });
            }
            catch (VirtualDirectoryNotFoundException vdnfe)
            {
                logger.Error(vdnfe.Message, vdnfe);
                // The not-found reply echoes the path as the client sent it.
                return CreateResponse(session.GetState(),
                    FTPResponseCode.C_550_TLSRequired,
                    MessageID.NoSuchFile,
                    new object[] { arg });
            }
            catch (Exception e)
            {
                // Any other failure is reported as 501 ServerError. The specific catches above
                // must stay before this one or they are never reached.
                logger.Error(e.Message, e);
                return CreateResponse(session.GetState(),
                    FTPResponseCode.C_501_SyntaxErrorInParameters,
                    MessageID.ServerError,
                    new object[0]);
            }
        } // Execute method
    } // CWD class
} // namespace
