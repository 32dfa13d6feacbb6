/*
 * Implements the two-step rename. RNFR is accepted only in AwaitCommand: it checks that the source
 * exists, stores it on the session through SetSecurityMode, and replies 350 with state Rename.
 * RNTO is accepted only in Rename: it rechecks the stored source, resolves the target and checks
 * its name, moves the source there, and clears the stored file. Any other pairing of verb and
 * state gets a 500 out-of-sequence reply. Every failure returns the session to AwaitCommand, so
 * the client has to send RNFR again to retry.
 */
using System;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Util.Debug;
namespace Ftp.Commands.Rename
{
	/// <summary>
	/// RNFR (Rename from) and RNTO (rename to) commands.
	/// 
	/// <p>
	/// This is a combined implementation of the rename command.  Other
	/// server implementations could implement this as two separate
	/// command handlers.
	/// </p>
	/// </summary>
	internal class RenameCommand : FtpServer.Commands.FtpCommandBase
	{       
		/// <summary>
		/// The states passed to the base include Rename alongside AwaitCommand, which lets RNTO be
		/// dispatched after a successful RNFR.
		/// </summary>
		internal RenameCommand(Site site)
			: base(site, true, CommandState.Rename, CommandState.AwaitCommand, CommandState.AwaitPassiveTransfer, CommandState.AwaitActiveTransfer)
		{
		}

		/// <summary>Logger.</summary>
		private Logger log = 
			Logger.GetLogger("RenameCommand");

		/// <summary>RNFR command.</summary>
		internal static readonly string FromVerb = "RNFR";

		/// <summary>RNTO command.</summary>
		internal static readonly string ToVerb = "RNTO";

		/// <summary>Command array.</summary>
		internal static string[] SupportedVerbs = 
			new string[] {FromVerb, ToVerb};

		/// <summary>
		/// Execute a command.
		/// </summary>
		/// <param name="ftpSession">ftp state.</param>
		/// <param name="command">command.</param>
		/// <param name="argument">argument.</param>
		/// <returns>command results.</returns>
		internal override FtpReplies.FtpReply Process(FtpSessions.FtpSession ftpSession, string command, string argument)
		{
			// A single try covers both steps, so an exception in either RNFR or RNTO handling maps
			// to the same set of replies below.
			try 
			{
				// this file sets up the initial file, the file which is to 
				// be moved when RNTO is called.
				// Check if the name exists
				if (command == FromVerb &&
					ftpSession.GetState() == EnterpriseDT.Net.FtpServer.Ftp.CommandState.AwaitCommand) {
					// Resolving the path can throw InvalidVirtualPathException, which is answered
					// with 501 below.
					VirtualFiles.VirtualFile file = ftpSession.GetVirtualFile(argument);

					// Ensure user has permissions for this file/directory
					if (!file.FileExists(ftpSession) && 
						!file.DirectoryExists(ftpSession)) 
					{
						// An existing file or an existing directory are both valid sources. The
						// 550 NoSuchFile reply is returned only when neither exists.
						return CreateResponse(
							EnterpriseDT.Net.FtpServer.Ftp.CommandState.AwaitCommand,
							EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_550_TLSRequired,
							EnterpriseDT.Net.FtpServer.Core.MessageID.NoSuchFile, argument);
					}
					// setup the file to be moved
					ftpSession.SetSecurityMode(file);
					// The client's raw argument is kept with the stored file so that RNTO's
					// not-found reply can echo the name the client originally gave.
					ftpSession.GetSecurityMode().SetRequestedPath(argument);
					// The Rename state set here is what lets the following RNTO pass its state
					// check. A second RNFR sent while in Rename fails the AwaitCommand test and
					// gets the out-of-sequence reply.
					return CreateResponse(
						EnterpriseDT.Net.FtpServer.Ftp.CommandState.Rename, 
						EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_350_RequestedFileActionPendingFurtherInformation,
						EnterpriseDT.Net.FtpServer.Core.MessageID.ReadyForDestinationName);
				}
				// RNTO processing
				if (command == ToVerb && 
					ftpSession.GetState() == EnterpriseDT.Net.FtpServer.Ftp.CommandState.Rename) {
					// The stored source is checked again because it may have been removed between
					// RNFR and RNTO.
					if (!ftpSession.GetSecurityMode().FileExists(ftpSession) && 
						!ftpSession.GetSecurityMode().DirectoryExists(ftpSession)) {
						return CreateResponse(
							EnterpriseDT.Net.FtpServer.Ftp.CommandState.AwaitCommand,
							EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_550_TLSRequired,
							EnterpriseDT.Net.FtpServer.Core.MessageID.NoSuchFile,
							ftpSession.GetSecurityMode().GetRequestedPath());
					}
					// this file is the new file, where the rename file is going.
					VirtualFiles.VirtualFile newFile = 
						ftpSession.GetVirtualFile(argument);

					// Only the target's name is checked against the configuration. A refused name
					// returns the session to AwaitCommand without moving anything.
					if (!site.Configuration.IsFilenameAllowed(
						newFile.Name)) 
					{
						log.Error(
							"Filename '" + newFile.Name + "' not allowed");
						return CreateResponse(
							EnterpriseDT.Net.FtpServer.Ftp.CommandState.AwaitCommand,
							EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_553_FileNameNotallowed,
							EnterpriseDT.Net.FtpServer.Core.MessageID.FilenameNotAllowed);
					}
					// finall rename the file
					ftpSession.GetSecurityMode().MoveTo(ftpSession, newFile);
					// This is reached only if MoveTo did not throw. The stored source is then set
					// to null, so a later RNTO cannot reuse it.
					log.Info(
						"Renamed file from {0} to {1}", 
						ftpSession.GetSecurityMode().GetFullPath(), 
						newFile.GetFullPath());
					// Remove the rename file thats been stored
					ftpSession.SetSecurityMode(null);
					// send command OK
					return CreateResponse(
						EnterpriseDT.Net.FtpServer.Ftp.CommandState.AwaitCommand, 
						EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_250_RequestedFileActionOK,
						EnterpriseDT.Net.FtpServer.Core.MessageID.RenameSuccessful);            
				}
				// This is reached for RNTO outside the Rename state or RNFR while a rename is
				// pending. In both cases the state is reset to AwaitCommand.
				return CreateResponse(
					EnterpriseDT.Net.FtpServer.Ftp.CommandState.AwaitCommand,
					EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_500_SyntaxErrorCommandUnrecognized,
					EnterpriseDT.Net.FtpServer.Core.MessageID.OutOfSequence, command);
			} 
			catch(InvalidVirtualPathException e) 
			{
				log.Error(
					"failed to move file or directory: " + e.Message);
				return CreateResponse(
					EnterpriseDT.Net.FtpServer.Ftp.CommandState.AwaitCommand,
					EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_501_SyntaxErrorInParameters,
					EnterpriseDT.Net.FtpServer.Core.MessageID.InvalidFileOrFolderName);
			}
			catch(VirtualFilePermissionException e) 
			{
				log.Error(
					"failed to move file or directory: " + e.Message);
				return CreateResponse(
					EnterpriseDT.Net.FtpServer.Ftp.CommandState.AwaitCommand, 
					EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_550_TLSRequired,
					EnterpriseDT.Net.FtpServer.Core.MessageID.OperationNotPermitted, command);
			} 
			catch(VirtualFileIOException e) 
			{
				log.Error(
					"failed to move file or directory: " + e.Message);
				// An I/O failure during the move is answered with 450 FileBusy, which differs from
				// the 550 used for the other failures.
				return CreateResponse(
					EnterpriseDT.Net.FtpServer.Ftp.CommandState.AwaitCommand,
					EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_450_FileBusy,
					EnterpriseDT.Net.FtpServer.Core.MessageID.OperationNotPermitted, argument);
			} 
			catch(VirtualNotFoundException e) 
			{
				log.Error(
					"failed to move file or directory: " + e.Message);
				// The handler cannot tell whether the source or the target was missing, so the
				// message names both.
				return CreateResponse(
					EnterpriseDT.Net.FtpServer.Ftp.CommandState.AwaitCommand,
					EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_550_TLSRequired,
					EnterpriseDT.Net.FtpServer.Core.MessageID.NoSuchFile,
					"(from-file or to-file)");
			} 
			catch(VirtualZipFileException e) 
			{
				log.Error(
					"failed to move file or directory: " + e.Message);
				return CreateResponse(
					EnterpriseDT.Net.FtpServer.Ftp.CommandState.AwaitCommand,
					EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_550_TLSRequired,
					EnterpriseDT.Net.FtpServer.Core.MessageID.ArchiveOperationNotPermitted, command);
			} 
			catch(Exception e) 
			{
				log.Error(
					"failed to move file or directory: " + e.Message);
				// Any other exception ends the rename with 550 and the argument of the current
				// command.
				return CreateResponse(
					EnterpriseDT.Net.FtpServer.Ftp.CommandState.AwaitCommand,
					EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_550_TLSRequired,
					EnterpriseDT.Net.FtpServer.Core.MessageID.FailDeleteFile, argument);
			}
		}
	}
}
