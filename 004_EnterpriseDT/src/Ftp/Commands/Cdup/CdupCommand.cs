/*
 * Handles CDUP by moving the session's working directory to its parent with a relative "..". If
 * the full path of the current directory equals the home directory's, nothing changes, and 250 is
 * still returned with the working directory. Any exception from the path lookup or the change is
 * logged with its stack and answered with 550 NoSuchFile.
 */
using System;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Net.FtpServer.Core;
using FtpReplies;
using FtpServer.Commands;
using FtpSessions;

namespace Ftp.Commands.Cdup
{
	/// <summary>
	/// CDUP command handler class. Implements FTP command "CDUP".
	/// </summary>
	internal class CdupCommand : FtpCommandBase
	{
		internal CdupCommand(Site site)
			: base(site)
		{
			logger = Logger.GetLogger("CDUPCommand");
		}

		private Logger logger;
		private static readonly string name = "CDUP";
		private static readonly string parentDirectory = "..";

       
		internal static string[] CdupVerbs = new string[]{name};

		internal override FtpReply Process(FtpSession session, string cmd , string arg)
		{
		    try
			{
				// if not already in the home dir
				if(session.GetCurrentWorkingDirectory().GetFullPath() != session.HomeDirectory.GetFullPath())
				{
					// This line is reached only when the two full-path strings differ, so CDUP
					// issued at home is a no-op rather than a move above home.
					session.ChangeWorkingDirectory(parentDirectory);
				} 
				return CreateResponse(CommandState.AwaitCommand,
					FTPResponseCode.C_250_RequestedFileActionOK,
					MessageID.ChangedDir,
					new object[]{session.GetWorkingDirectory()});
			}
			catch(Exception e)
			{
			    logger.Error(e.Message, e);
				// The reply's argument is arg, the text that followed CDUP, rather than the
				// directory that failed.
				return CreateResponse(CommandState.AwaitCommand,
					FTPResponseCode.C_550_TLSRequired,
					MessageID.NoSuchFile,
					new object[]{arg});
			}
		} // Execute method
	} // CDUP class
} // namespace
