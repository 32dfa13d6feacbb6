/*
 * Sets a file's modification time for the MDTM and MFMT handlers, which share this base.
 * SetModifiedTime parses the client's timestamp as UTC and writes it to the resolved file as local
 * time. It then reads the time back and replies 213 with that value in UTC. Path, lookup,
 * permission and archive failures become 501 or 550 replies, and any other error becomes a 550.
 */
using System;
using System.Globalization;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Net.FtpServer.FileSystem;

using VirtualFiles;
using FtpReplies;
using FtpServer.Commands;
using FtpSessions;

namespace FtpCommands.Shared
{
	internal abstract class FileTimeCommandBase : FtpCommandBase
	{
		/// <summary>
		/// Logging writer.
		/// </summary>
		private Logger logger = Logger.GetLogger("MDTMCommand");

		internal FileTimeCommandBase(Site site) : base(site)
		{
		}

		internal FtpReply SetModifiedTime(FtpSession state, string param, string param2, string modtime, string folder)
		{
			try
			{
				DateTime date;
				DateTimeFormatInfo dfi = DateTimeFormatInfo.CurrentInfo;
				DateTimeStyles styles = DateTimeStyles.AssumeUniversal;
				// The exact 14-digit form is tried first; other strings fall back to a general
				// parse with the current culture. AssumeUniversal treats a string with no zone as
				// UTC, and anything neither parse accepts gets a 501.
				if (!DateTime.TryParseExact(modtime, "yyyyMMddHHmmss", dfi, styles, out date)
					&& !DateTime.TryParse(modtime, dfi, styles, out date))
				{
					return CreateResponse(state.GetState(), FTPResponseCode.C_501_SyntaxErrorInParameters, MessageID.InvalidDateTime, param2);
				}

				VirtualFile fileInfo = state.GetVirtualFile(folder);

				fileInfo.SetModifiedTime(state, date.ToLocalTime());
				// Reads the time back, so the reply shows what the file reports after the set, not
				// the parsed input.
				date = fileInfo.GetModifiedTime(state).ToUniversalTime();

				return CreateResponse(state.GetState(), FTPResponseCode.C_213_FileStatus, MessageID.SetFileTimestamp, 
					date.ToString("yyyyMMddHHmmss"), folder);
			}
			catch (InvalidVirtualPathException e)
			{
				logger.Error("failed to set file modified-time: " + e.Message);
				return CreateResponse(state.GetState(), FTPResponseCode.C_501_SyntaxErrorInParameters, MessageID.InvalidFileOrFolderName, param2);
			}
			catch (VirtualNotFoundException vnfe)
			{
				logger.Error("failed to set file modified-time: " + vnfe.Message);
				return CreateResponse(state.GetState(), FTPResponseCode.C_550_TLSRequired, MessageID.NoSuchFile, param2);
			}
			catch (VirtualFilePermissionException vre)
			{
				// The permission and archive cases quote param, the command name, while path
				// errors quote the client's argument.
				logger.Error("failed to set file modified-time: " + vre.Message);
				return CreateResponse(state.GetState(), FTPResponseCode.C_550_TLSRequired, MessageID.OperationNotPermitted, param);
			}
			catch (VirtualZipFileException vze)
			{
				logger.Error("failed to set file modified-time: " + vze.Message);
				return CreateResponse(state.GetState(), FTPResponseCode.C_550_TLSRequired, MessageID.ArchiveOperationNotPermitted, param);
			}
			catch (Exception exc)
			{
				logger.Error("failed to set file modified-time: " + exc.Message);
				return CreateResponse(state.GetState(), FTPResponseCode.C_550_TLSRequired, MessageID.FailOpenFile);
			}
		}
	}
}
