using System;

using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Net.FtpServer.FileSystem;

using FtpCommands.Shared;
using FtpReplies;
using FtpSessions;

namespace FtpCommands.Mfmt
{
	/// <summary>
	///  MFMT - Modify Fact: File Modification Time
	/// A FTP server extension that allows the client to change the Last Modification Timestamp of a file
	/// contrary to the MDTM command, which queries the datestamp
	/// </summary>
	internal class MfmtCommand : FileTimeCommandBase
	{
		/// <summary>
		/// Logging writer.
		/// </summary>
		private Logger logger = Logger.GetLogger("MFMTCommand");

		/// <summary>
		/// Command MFMT requests modify file modification time
		/// </summary>
		internal static readonly String MfmtVerb = "MFMT";

		internal static String[] Verbs = { MfmtVerb };

		/// <summary>
		/// MFMT command constructor
		/// </summary>
		/// <param name="site">Ftp server site</param>
		internal MfmtCommand(Site site)
			: base(site)
		{
			extraArguments = new string[] { MfmtVerb };
		}

		/// <summary>
		/// Processes the MFMT command.
		/// </summary>
		/// <param name="state">The current session</param>
		/// <param name="commandLine">The command name</param>
		/// <param name="param2">The modification time followed by the path name</param>
		/// <returns>The FTP response</returns>
		internal override FtpReply Process(FtpSession state, string commandLine, string param2)
		{
			try
			{
				// A missing argument, or one without a space after a non-empty first token, is
				// rejected before any file is touched.
				if (param2 == null)
				{
					return CreateResponse(state.GetState(), FTPResponseCode.C_501_SyntaxErrorInParameters, MessageID.MissingArgument, param2);
				}

				int idx = param2.IndexOf(' ');
				if (idx <= 0)
				{
					return CreateResponse(state.GetState(), FTPResponseCode.C_501_SyntaxErrorInParameters, MessageID.MissingArgument, param2);
				}

				String modTime = param2.Substring(0, idx);
				// Everything after the first space, trimmed, is the path, so a path may itself
				// contain spaces.
				String pathName = param2.Substring(idx).Trim();

				return SetModifiedTime(state, commandLine, param2, modTime, pathName);
			} 
			catch (VirtualZipFileException vze)
			{
				logger.Error("failed to set file modified-time: " + vze.Message);
				return CreateResponse(state.GetState(), FTPResponseCode.C_550_TLSRequired, MessageID.ArchiveOperationNotPermitted, commandLine);
			} 
			catch (Exception exc)
			{
				logger.Error("failed to set file modified-time: " + exc.Message);
				return CreateResponse(state.GetState(), FTPResponseCode.C_550_TLSRequired, MessageID.FailOpenFile);
			}
		}
	}
}
