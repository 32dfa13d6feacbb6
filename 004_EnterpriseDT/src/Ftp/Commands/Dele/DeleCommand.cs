/*
 * Handles DELE by resolving the argument to a virtual file in the session, refusing directories,
 * and deleting the file. For files in a quota-tracked data folder, it also hands the file's size
 * back to the session quota. Every reply, success or failure, leaves the session in AwaitCommand.
 * Failures are mapped by exception type: a bad path gives 501, while not-found, permission and
 * archive errors each give 550 with their own message. Anything else gives a generic
 * delete-failure 550.
 */
using System;
using VirtualFiles;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Util.Debug;
using FtpReplies;
using FtpServer.Commands;
using FtpSessions;

namespace Ftp.Commands.Dele
{
    /// <summary>
    /// DELE command handler class. Implements th FTP command "DELE"
    /// </summary>
    class DeleCommand : FtpCommandBase
    {
        internal DeleCommand(Site site)
            : base(site)
        {
            logger = Logger.GetLogger("DELECommand");
        }

        private Logger logger;
        /// <exclude/>
        /// <summary>Associated FTP command name</summary>
        internal static readonly string DeleVerb = "DELE";
        /// <exclude/>
        /// <summary>Implemented FTP commands by this handler</summary>
        internal static string[] DeleVerbs = new string[] { DeleVerb };
        /// <summary>
        /// Perform processing associated with the command name and set the response message.
        /// </summary>
        /// <param name="session">the user's session object</param>
        /// <param name="cmd">the command name</param>
        /// <param name="arg">the command criteria</param>
        /// <returns>success if the file was deleted</returns>
        internal override FtpReply Process(FtpSession session, string cmd, string arg) 
        {
            try
            {
                // Errors raised while resolving arg fall into the catches below, the same as
                // errors from the deletion itself.
                VirtualFile file = session.GetVirtualFile(arg);
                // Requested path is a directory;
                if (file.DirectoryExists(session))
                {
                    // A directory is never deleted by DELE; the client gets 550 IsADirectory with
                    // the path it sent.
                    return CreateResponse(CommandState.AwaitCommand,
                        FTPResponseCode.C_550_TLSRequired,
                        MessageID.IsADirectory,
                        new object[] { arg });
                }
                // The quota flag and size are worked out before DeleteFile because the file's
                // length cannot be read once it is gone. Length is only queried when the file
                // counts toward a quota; otherwise size stays 0.
                bool isLog = session.HasQuota() && session.IsDataFolder(file);
                // Example: a 4096-byte file in a data folder of a session with a quota gives size
                // 4096, and after deletion ChangeQuota(-4096) is called.
                long size = isLog ? file.Length(session) : 0;
                // delete the file.
                file.DeleteFile(session);
                // If DeleteFile throws, control jumps to a catch and skips this step, so the quota
                // is adjusted only for files that were actually removed.
                if (isLog)
                {
                    session.ChangeQuota(-size);
                }
                // log the file's deleting
                logger.Info("File {0} deleted", file.GetFullPath());

                // Success answers 250 with the command name as the message argument.
                return CreateResponse(CommandState.AwaitCommand,
                    FTPResponseCode.C_250_RequestedFileActionOK,
                    MessageID.CommandOK,
                    new object[] { cmd });
            }
            catch(InvalidVirtualPathException ipe)
            {
                // These catches log only the exception message, without the stack trace.
                logger.Error("failed to delete file: " + ipe.Message);
                return CreateResponse(CommandState.AwaitCommand,
                    FTPResponseCode.C_501_SyntaxErrorInParameters,
                    MessageID.InvalidFileOrFolderName,
                    new object[] { });
            }
            catch(VirtualNotFoundException vnfe)
            {
                logger.Error("failed to delete file: " + vnfe.Message);
                // A missing file echoes the requested path back to the client.
                return CreateResponse(CommandState.AwaitCommand,
                    FTPResponseCode.C_550_TLSRequired,
                    MessageID.NoSuchFile,
                    new object[] { arg });
            }
            catch(VirtualFilePermissionException vipe)
            {
                logger.Error("failed to delete file: " + vipe.Message);
                return CreateResponse(CommandState.AwaitCommand,
                    FTPResponseCode.C_550_TLSRequired,
                    MessageID.OperationNotPermitted,
                    new object[] { cmd });
            }
            catch(VirtualZipFileException vzfe)
            {
                // Archive-related failures get their own ArchiveOperationNotPermitted message,
                // distinct from plain permission errors.
                logger.Error("failed to delete file: " + vzfe.Message);
                return CreateResponse(CommandState.AwaitCommand,
                    FTPResponseCode.C_550_TLSRequired,
                    MessageID.ArchiveOperationNotPermitted,
                    new object[]{cmd});
            }
            catch(Exception e)
            {
                // This general catch must stay last. Any exception not matched above, including
                // ones from Length or ChangeQuota, ends here with FailDeleteFile.
                logger.Error("failed to delete file: "+e.Message);
                return CreateResponse(CommandState.AwaitCommand,
                    FTPResponseCode.C_550_TLSRequired,
                    MessageID.FailDeleteFile,
                    new object[]{arg});
            }
        } // Execute method

    } // DELE class
} // namespace
