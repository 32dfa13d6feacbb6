using System;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Util;
using EnterpriseDT.Util.Debug;
using FtpServer.Commands;
using FtpSessions;
using FtpReplies;
using VirtualFiles;

namespace CrcCommands
{
	/// <summary>
	/// Handles the XCRC command, which returns the CRC of a file.
	/// </summary>
	internal class CrcCommand : FtpCommandBase
	{
		internal CrcCommand(Site site)
			: base(site)
		{
			log = Logger.GetLogger("XCRCCommand");
		}

		/// <summary>
		/// Logger
		/// </summary>
		private Logger log;

		/// <summary>
		/// Name of the command held by this handler
		/// </summary>
		internal static readonly string crcCommandName = "XCRC";

		/// <summary>
		/// The commands held by this handler
		/// </summary>
		internal static string [] CommandNames = { crcCommandName };

		/// <summary>
		/// Characters trimmed from the filename
		/// </summary>
		private char[] trimChars = new char [] {'"'};

		/// <summary>
		/// Process the command
		/// </summary>
		/// <returns>The reply to send to the client</returns>
		internal override FtpReply Process(FtpSession connection, string commandLine, string filename)
		{
			// Declared outside the try so the finally block can close whatever stream was opened,
			// including when an exception is thrown.
			System.IO.BufferedStream bs = null;
			try 
			{
				// Strip quotes surrounding the filename
				string trimmedName = filename.Trim(trimChars);

				// Retrieve the file matching the filename
				VirtualFile file = connection.GetVirtualFile(trimmedName);

				// Open file stream for reading
				bs = new System.IO.BufferedStream(file.GetReadStream(connection));

				// Calculate the CRC for the file
				CRC32 crcCalc = new CRC32();
				// The whole file is read through the buffered stream before the reply is built.
				uint crc = crcCalc.CalculateCRC(bs);

				// Uppercase hex with no padding, so a CRC of 0x0000ABCD is sent as "ABCD".
				String hexCrc = crc.ToString("X");

				// Send the response to the client
				return CreateResponse(
					connection.GetState(),
					FTPResponseCode.C_250_RequestedFileActionOK, 
					MessageID.XCRC,
					hexCrc);
			} 
			catch (InvalidVirtualPathException ex) 
			{
				log.Error("Failed to calculate CRC: " + ex.Message);
				// The reply echoes the raw argument, quotes included, not the trimmed name.
				return CreateResponse(
					connection.GetState(),
					FTPResponseCode.C_501_SyntaxErrorInParameters, 
					MessageID.InvalidFileOrFolderName,
					filename);
			}
			catch (VirtualNotFoundException ex) 
			{
				log.Error("Failed to calculate CRC: " + ex.Message);
				return CreateResponse(
					connection.GetState(),
					FTPResponseCode.C_550_TLSRequired, 
					MessageID.NoSuchFile,
					filename);
			}
			catch (VirtualFilePermissionException ex) 
			{
				log.Error("Failed to calculate CRC: " + ex.Message);
				return CreateResponse(
					connection.GetState(),
					FTPResponseCode.C_550_TLSRequired, 
					MessageID.OperationNotPermitted,
					commandLine);
			}
			catch (VirtualZipFileException ex) 
			{
				log.Error("Failed to calculate CRC: " + ex.Message);
				return CreateResponse(
					connection.GetState(),
					FTPResponseCode.C_550_TLSRequired, 
					MessageID.ArchiveOperationNotPermitted,
					commandLine);
			}
			catch (System.Exception ex) 
			{
				log.Error("Failed to calculate CRC: " + ex.Message);
				// Every other failure, including errors while reading, gets one generic "cannot
				// open file" reply.
				return CreateResponse(
					connection.GetState(),
					FTPResponseCode.C_550_TLSRequired, 
					MessageID.FailOpenFile);
			}
			finally 
			{
				if (bs != null) 
				{
					// Errors on close are swallowed so they cannot replace the reply already
					// chosen above.
					try 
					{
						bs.Close();
					} catch (System.Exception) {}
				}
			}
		}
	}
}
