/*
 * Answers SIZE with the length of the named virtual file, taken from VirtualFile.Length for the
 * session, in a 213 reply. Every reply, errors included, keeps the session's current state instead
 * of forcing AwaitCommand. Each failure logs only the exception message, not the exception itself.
 */
using System;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Ftp;
using VirtualFiles;
using FtpReplies;
using FtpServer.Commands;
using FtpSessions;

namespace App.Commands.Size
{
	using Ftp = EnterpriseDT.Net.FtpServer.Ftp;
	
	internal class SizeCommand : FtpCommandBase
	{
		private Logger log;

		// published commands and help
		// ---------------------------

		internal static readonly String verb = "SIZE";
		internal static String[] Aliases = {verb};	
		/// <summary>
		/// constructs with the site object
		/// </summary>
		public SizeCommand(EnterpriseDT.Net.FtpServer.Core.Site aSite) : base(aSite)
		{
			log = Logger.GetLogger("SizeCommand");
		}

		internal override FtpReply Process(FtpSession aSession, String commandString, String aParams)
		{		
			try
			{				
                // Path resolution and the length lookup share one try block. An invalid path, a
                // missing file, a permission failure and any other error each map to their own
                // reply below.
                VirtualFile aFile = aSession.GetVirtualFile(aParams);
                
                return CreateResponse(aSession.GetState()
                    , Ftp.FTPResponseCode.C_213_FileStatus
                    , MessageID.FileSize
                    , new Object[] { aFile.Length(aSession) });
			}
			catch (InvalidVirtualPathException e)
			{
				log.Error("failed to find file size: " + e.Message);
				return CreateResponse(aSession.GetState()
                    , Ftp.FTPResponseCode.C_501_SyntaxErrorInParameters
                    , MessageID.InvalidFileOrFolderName
                    , new Object[] { aParams });
			}
			catch (VirtualFileNotFoundException e)
			{
				log.Error("failed to find file size: " + e.Message);
				return CreateResponse(aSession.GetState()
                    , Ftp.FTPResponseCode.C_550_TLSRequired
                    , MessageID.NoSuchFile
                    , new Object[] { aParams });
			}
			catch (VirtualFilePermissionException e)
			{
				log.Error("failed to find file size: " + e.Message);
				return CreateResponse(aSession.GetState()
                    , Ftp.FTPResponseCode.C_550_TLSRequired
                    , MessageID.OperationNotPermitted
                    , new Object[] { commandString });
			}
			catch (Exception e)
			{
				// Any exception not matched above, including one thrown by Length, gives a 550
				// reply with the FailOpenFile message and no arguments.
				log.Error("failed to find file size: " + e.Message);
				return CreateResponse(aSession.GetState()
                    , Ftp.FTPResponseCode.C_550_TLSRequired
                    , MessageID.FailOpenFile
                    , new Object[0]);
			}
		}
	}
}
