/*
 * Handles SITE by passing its parameters and the session to a SiteCommandProcessor built over the
 * server's plug-in manager. The processor's result text is returned in a 200 reply. A plug-in
 * permission failure becomes a 550 reply naming the command, and any other exception becomes a 501
 * reply carrying the exception message.
 */
using System;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Net.FtpServer;
using FtpReplies;
using FtpServer.Commands;
using FtpSessions;
using SiteCommandProcessing;


namespace App.Commands.Site
{
	using Ftp = EnterpriseDT.Net.FtpServer.Ftp;
	internal class SiteCommand : FtpCommandBase
	{
		private Logger log;
        private SiteCommandProcessor m_pluginContext;

		internal static readonly String verb = "SITE";
		internal static String[] Aliases = { verb };	

		/// <summary>
		/// Constructs with the site instance
		/// </summary>
		public SiteCommand(EnterpriseDT.Net.FtpServer.Core.Site aSite) : base(aSite)
		{
			log = Logger.GetLogger("SiteCommand");

            m_pluginContext = new SiteCommandProcessor(site.Server.PlugInManager);
		}

		internal override FtpReply Process(FtpSession aSession, String commandString, String params_Renamed)
		{
			// Line endings are normalised in two steps. First CRLF collapses to LF so it is not
			// doubled, then every LF becomes CRLF. For example "a\r\nb\nc" becomes "a\r\nb\r\nc".
			try
			{
                // A result of several lines (JSON, say) is sent as a multi-line reply: its lines end with CRLF.
                string s = m_pluginContext.ExecuteCommand(params_Renamed, aSession).Replace("\r\n", "\n").Replace("\n", "\r\n");
                return CreateResponse(Ftp.CommandState.AwaitCommand
                    , Ftp.FTPResponseCode.C_200_CommandOK
                    , MessageID.SiteReturnValue
                    , new Object[] { s });
			}
            catch (PlugInPermissionException e)
            {
                log.Error(e);
                return CreateResponse(Ftp.CommandState.AwaitCommand
                    , Ftp.FTPResponseCode.C_550_TLSRequired
                    , MessageID.OperationNotPermitted
                    , new Object[] { commandString });
            }
			catch (Exception e)
			{
				log.Error("site command failed", e);
				return CreateResponse(Ftp.CommandState.AwaitCommand, Ftp.FTPResponseCode.C_501_SyntaxErrorInParameters
					, MessageID.SiteCommandError, new Object[]{e.Message});
			}
		}
	}
}
