/*
 * Handles RMD. It resolves the argument to a virtual file relative to the session, refuses the
 * request if that path is a file, and otherwise asks the virtual file to delete itself as a
 * directory. Every outcome leaves the session in AwaitCommand. Failures are mapped by exception
 * type to distinct reply codes and messages, with a catch-all for anything else.
 */
using System;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Util.Debug;
namespace Ftp.Commands.RemoveDirectory
{
	/// <summary>
	/// RMD (remove directory) command.
	/// </summary>
	internal class RemoveDirectoryCommand : FtpServer.Commands.FtpCommandBase
	{
		internal RemoveDirectoryCommand(Site site)
			: base(site)
		{
		}

		/// <summary>Logger.</summary>
		private Logger log = 
			Logger.GetLogger("RMDCommand");

		/// <summary>RMD command.</summary>
		internal static readonly string verb = "RMD";

		/// <summary>Command array.</summary>
		internal static string[] SupportedVerbs = 
			new string[] { verb };

		/// <summary>
		/// Execute a command.
		/// </summary>
		/// <param name="ftpSession">ftp state.</param>
		/// <param name="command">command.</param>
		/// <param name="argument">argument.</param>
		/// <returns>command results.</returns>
		internal override FtpReplies.FtpReply Process(FtpSessions.FtpSession ftpSession, string command, string argument)
		{
			// Handlers are tried in order, so the typed virtual-file exceptions come before the
			// final Exception handler. That handler takes any other failure from resolving or
			// deleting the path.
			try 
			{
				// get directory and check it exists
				VirtualFiles.VirtualFile directory = ftpSession.GetVirtualFile(argument);
				// check if file, not allowed
				if (directory.FileExists(ftpSession)) 
				{
					// A path that names an existing file is rejected before any delete is
					// attempted, so RMD never removes files. The requested argument is echoed in
					// the IsAFile message.
					return CreateResponse(
						EnterpriseDT.Net.FtpServer.Ftp.CommandState.AwaitCommand,
						EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_550_TLSRequired,
						EnterpriseDT.Net.FtpServer.Core.MessageID.IsAFile, argument);
				}
				// delete the directory
				directory.DeleteDirectory(ftpSession);
				// This is logged only after DeleteDirectory returned without throwing, using the
				// resolved full path rather than the client's argument.
				log.Info("Directory {0} deleted", directory.GetFullPath());
				// reply RMD OK
				return CreateResponse(
					EnterpriseDT.Net.FtpServer.Ftp.CommandState.AwaitCommand,
					EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_250_RequestedFileActionOK,
					EnterpriseDT.Net.FtpServer.Core.MessageID.CommandOK,
					command); 
			}
			catch(InvalidVirtualPathException e) 
			{
				log.Error("failed to delete directory: " + e.Message);
				// A path that cannot be resolved is reported as a parameter syntax error, 501,
				// rather than with the 550 code used by the other failures.
				return CreateResponse(
					EnterpriseDT.Net.FtpServer.Ftp.CommandState.AwaitCommand,
					EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_501_SyntaxErrorInParameters,
					EnterpriseDT.Net.FtpServer.Core.MessageID.InvalidFileOrFolderName);
			}
			catch(VirtualFilePermissionException e) 
			{
				log.Error("failed to delete directory: " + e.Message); 
				return CreateResponse(
					EnterpriseDT.Net.FtpServer.Ftp.CommandState.AwaitCommand,
					EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_550_TLSRequired,
					EnterpriseDT.Net.FtpServer.Core.MessageID.OperationNotPermitted, command);
			}
			catch(VirtualNotFoundException e) 
			{
				log.Error("failed to delete directory: " + e.Message);
				// A missing directory is reported with DirNotExist and the client's own argument,
				// not the resolved path.
				return CreateResponse(
					EnterpriseDT.Net.FtpServer.Ftp.CommandState.AwaitCommand,
					EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_550_TLSRequired,
					EnterpriseDT.Net.FtpServer.Core.MessageID.DirNotExist, argument);
			}
			catch(VirtualZipFileException e) 
			{
				log.Error("failed to delete directory: " + e.Message);
				return CreateResponse(
					EnterpriseDT.Net.FtpServer.Ftp.CommandState.AwaitCommand,
					EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_550_TLSRequired,
					EnterpriseDT.Net.FtpServer.Core.MessageID.ArchiveOperationNotPermitted, command); 
			}
			catch(Exception e) 
			{
				log.Error("failed to delete directory: " + e.Message);
				// Any failure not matched above ends with FailDeleteDirectory and the requested
				// argument.
				return CreateResponse(
					EnterpriseDT.Net.FtpServer.Ftp.CommandState.AwaitCommand,
					EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_550_TLSRequired,
					EnterpriseDT.Net.FtpServer.Core.MessageID.FailDeleteDirectory, argument);
			}
		}
	}
}
