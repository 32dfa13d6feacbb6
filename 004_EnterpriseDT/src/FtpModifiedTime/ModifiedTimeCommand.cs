/*
 * Answers an MDTM request by resolving the argument to a virtual path, reading that entry's
 * last-modified time in UTC and sending it in a 213 file-status reply formatted with
 * MODIFIED_TIME_FORMAT. Each failure is logged and turned into an error reply rather than thrown,
 * so the caller always gets a response.
 */
using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Util.Debug;
using System;
namespace FtpModifiedTime
{
	/// <summary>
	/// Summary description for MDTM.
	/// </summary>
	internal class ModifiedTimeCommand : FtpCommandBase
	{
        internal static readonly string CommandName = "MDTM";

		internal static string[] CommandNames = { CommandName };

		private Logger log = Logger.GetLogger("MTDMCommand");

		/// <summary>
		/// constructor
		/// </summary>
		internal ModifiedTimeCommand(FtpSite site)
            : base(site, true, new CommandState[]{CommandState.AwaitCommand, CommandState.AwaitPassiveTransfer, CommandState.AwaitActiveTransfer})
		{
			// The base call limits the command to the states where it is awaiting a command or a
			// passive or active transfer.
			this.names = new string[] { CommandName };
		}
		
		/// <summary>
		/// Process the command
		/// </summary>
		/// <param name="context"></param>
		/// <returns></returns>
		internal override FtpResponse Process(FtpContext context, string command, string arg)
		{
			FtpResponse reply;

            // The handlers go from most specific to the catch-all Exception, which must stay last.
            // Invalid or missing paths echo the argument, a permission failure echoes the command,
            // and any other error sends a 550 with no text.
            try
            {
                VirtualPath path = context.MakePath(arg);
                // Converting to UTC keeps the reply independent of the server's time zone.
                DateTime time = path.GetModifiedTime(context).ToUniversalTime();

                reply = new FtpResponse(context.State, ReplyCode.C213_FILE_STATUS, ReplySubCode.C213_FILE_MODIFIED, time.ToString(MODIFIED_TIME_FORMAT));
            }
            catch (InvalidVirtualPathException e)
            {
                log.Error("failed to find modified-time: " + e.Message, e);
                reply = new FtpResponse(context.State, ReplyCode.C501_SYNTAX_IN_ARGS, ReplySubCode.C501_INVALID_PATH, arg);
            }
            catch (VirtualNotFoundException e)
            {
                log.Error("failed to find modified-time: " + e.Message, e);
                reply = new FtpResponse(context.State, ReplyCode.C550_FILE_UNAVAILABLE, ReplySubCode.C550_NOT_FOUND, arg);
            }
            catch (VirtualFilePermissionException e)
            {
                log.Error("failed to find modified-time : " + e.Message, e);
                reply = new FtpResponse(context.State, ReplyCode.C550_FILE_UNAVAILABLE, ReplySubCode.C550_PERMISSION, command);
            }
            catch (Exception e)
            {
                log.Error("failed to find modified-time: " + e.Message, e);
                reply = new FtpResponse(context.State, ReplyCode.C550_FILE_UNAVAILABLE, ReplySubCode.C550_UNKNOWN);
            }

			return reply;
		}
	}
}
