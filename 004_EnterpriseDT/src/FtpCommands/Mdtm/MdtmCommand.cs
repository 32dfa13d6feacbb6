/*
 * MDTM handler that reports a file's modification time, or sets it when the argument starts with a
 * timestamp. Process first checks whether the argument begins with a 14-character numeric token
 * and a space; if so, it hands the timestamp and path to the shared SetModifiedTime. Otherwise it
 * resolves the whole argument as a path and replies 213 with the file's UTC modification time.
 * Path, lookup and permission failures become 501 or 550 replies.
 */
using System;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Net.FtpServer.FileSystem;

using VirtualFiles;
using FtpCommands.Shared;
using FtpReplies;
using FtpSessions;

namespace FtpCommands.Mdtm
{
	/// <summary>
	/// MDTM command handler. Returns the modification time of the named file,
	/// or sets it when the argument starts with a timestamp.
	/// </summary>
	internal class MdtmCommand : FileTimeCommandBase
	{
		/// <summary>
		/// Logging writer.
		/// </summary>
		private Logger logger = Logger.GetLogger("MTDMCommand");

		/// <summary>
		/// Command name for requesting the modification time of the named file
		/// </summary>
		internal static readonly String MdtmVerb = "MDTM";

		internal static String[] Verbs = { MdtmVerb };

		internal MdtmCommand(Site site)
			: base(site)
		{
			extraArguments = new string[] { MdtmVerb };
		}

		/// <summary>
		/// Splits the argument at its first space and returns true only when the part before it is
		/// exactly 14 characters and parses as a long. For "12345678901234 a.txt", timestamp is
		/// "12345678901234" and pathname is "a.txt".
		/// </summary>
		private bool CheckTimestampAndCallMfmt (string parameter, out string timestamp, out string pathname)
		{
			int idx = 0;

			// Requiring idx > 0 means a leading space, or no space at all, never yields a
			// timestamp.
			if ((idx = parameter.IndexOf(' ')) > 0)
			{
				timestamp = parameter.Substring(0, idx);
				long parsedLong;
				if (timestamp.Length == "yyyyMMddHHmmss".Length && Int64.TryParse(timestamp, out parsedLong))
				{
					// Trim drops the separating space and any extra spaces around the path.
					pathname = parameter.Substring(idx).Trim();
					return true;
				}				
			}

			// Without a valid timestamp, the whole argument is the path and timestamp stays null.
			pathname = parameter;
			timestamp = null;
			return false;
		}

		internal override FtpReply Process(FtpSession state, string commandLine, string param2)
		{
			string timestamp, pathname;
			if (param2 == null)
				return CreateResponse(state.GetState(), FTPResponseCode.C_501_SyntaxErrorInParameters, MessageID.MissingArgument, param2);
			if (CheckTimestampAndCallMfmt(param2, out timestamp, out pathname))
				return SetModifiedTime(state, commandLine, param2, timestamp, pathname);
			
			try
			{
				VirtualFile fileInfo = state.GetVirtualFile(pathname);
				// The time is converted to UTC before formatting for the 213 reply.
				DateTime md = fileInfo.GetModifiedTime(state).ToUniversalTime();

				return CreateResponse(state.GetState(), FTPResponseCode.C_213_FileStatus, MessageID.FileTimestamp, md.ToString("yyyyMMddHHmmss"));
			}
			catch (InvalidVirtualPathException ipe)
			{
				logger.Error("failed to find modified-time: " + ipe.Message);
				return CreateResponse(state.GetState(), FTPResponseCode.C_501_SyntaxErrorInParameters, MessageID.InvalidFileOrFolderName, param2);
			}
			catch (VirtualNotFoundException vnfe)
			{
				logger.Error("failed to find modified-time: " + vnfe.Message);
				return CreateResponse(state.GetState(), FTPResponseCode.C_550_TLSRequired, MessageID.NoSuchFile, param2);
			}
			catch (VirtualFilePermissionException vre)
			{
				logger.Error("failed to find modified-time : " + vre.Message);
				return CreateResponse(state.GetState(), FTPResponseCode.C_550_TLSRequired, MessageID.OperationNotPermitted, commandLine);
			}
			catch (Exception exc)
			{
				logger.Error("failed to find modified-time: " + exc.Message);
				return CreateResponse(state.GetState(), FTPResponseCode.C_550_TLSRequired, MessageID.FailOpenFile);
			}
		}
	}
}
