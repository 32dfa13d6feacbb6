/*
 * Handles the MKD command. It resolves the argument to a virtual file through the session and
 * refuses with 550 if a directory or a file is already at that path; otherwise it creates the
 * directory and replies 257. Each virtual-file failure type is caught on its own and mapped to its
 * own reply code and message, with a catch-all for anything else. Every outcome leaves the session
 * in AwaitCommand.
 */
using System;

namespace App.Ftp.Directories
{
using FtpServer.Commands;
using FtpReplies;
using FtpSessions;
using VirtualFiles;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Net.FtpServer;


    // Documented in http://en.wikipedia.org/wiki/List_of_FTP_commands
    internal class MakeDirectoryCommand : FtpCommandBase
    {
        internal MakeDirectoryCommand(Site site)
            : base(site)
        {
        }

        private Logger log = Logger.GetLogger("MKDCommand");

        private static readonly string MkdVerb = "MKD";
        internal static string[] Verbs = { MkdVerb };

        //-----------------------------------------------------------------
        #region abstract BaseCommandHandler Members

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]internal override FtpReply Process(FtpSession session, string command, string argument)
        {
            try
            {
                VirtualFile target = session.GetVirtualFile(argument);
                // The directory check runs before the file check, so a path that is already a
                // directory reports DirectoryExists; either check answers 550 without creating
                // anything.
                if (target.DirectoryExists(session))
                {
                    log.Info("Directory {0} exists", target.GetFullPath());
                    return CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_550_TLSRequired, MessageID.DirectoryExists, argument);
                }
                if (target.FileExists(session))
                {
                    log.Info("File {0} exists", target.GetFullPath());
                    return CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_550_TLSRequired, MessageID.FileExists, argument);
                }
                // Creation happens only after both existence checks fail; the returned virtual
                // file is used only for its full path in the log, while the reply echoes the raw
                // argument.
                VirtualFile created = session.CreateDirectory(argument);
                log.Info("Directory {0} created", created.GetFullPath());
                return CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_257_FileCreated, MessageID.CreatedDir, argument);
            }
            catch (InvalidVirtualPathException e)
            {
                // A malformed path is treated as a parameter error, so this branch answers 501
                // rather than 550.
                log.Error(e.Message);
                return CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_501_SyntaxErrorInParameters, MessageID.InvalidDirectoryName);
            }
            catch (VirtualFilePermissionException e)
            {
                log.Error(e.Message);
                // Permission and archive failures echo the command verb in the reply, whereas the
                // other branches echo the argument.
                return CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_550_TLSRequired, MessageID.OperationNotPermitted, command);
            }
            catch (VirtualNotFoundException e)
            {
                log.Error(e.Message);
                return CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_550_TLSRequired, MessageID.NoSuchFile, argument);
            }
            catch (VirtualZipFileException e)
            {
                log.Error(e.Message);
                return CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_550_TLSRequired, MessageID.ArchiveOperationNotPermitted, command);
            }
            catch (Exception e)
            {
                // Any other exception, from the lookup, the checks or the creation, is logged by
                // message only and reported as a 501 with ServerError.
                log.Error(e.Message);
                return CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_501_SyntaxErrorInParameters, MessageID.ServerError, argument);
            }
        }

        #endregion
    }
}
