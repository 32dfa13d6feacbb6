/*
 * Handles PASV by opening or reusing a passive data listener, starting the passive wait timeout
 * and replying 227 with the address and port formatted as six comma-separated numbers. The address
 * comes from the control connection's local endpoint unless a valid external reply IP is
 * configured and allowed for this connection. The port comes from the listener's bound endpoint.
 * On any exception the data channel is closed and cleared so the next PASV builds a new one.
 */
using System;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Util.Debug;
using System.Net;
using System.Text;
using System.Net.NetworkInformation;
using System.Diagnostics;
using FtpReplies;
using FtpServer.Commands;
using FtpSessions;
using PassiveMode;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Net.FtpServer.FileSystem;

namespace App.Ftp.Passive
{
    // Documented in http://en.wikipedia.org/wiki/List_of_FTP_commands
    internal class PassiveCommand : FtpCommandBase
    {
        internal PassiveCommand(Site site)
            : base(site)
        {
        }

        private Logger log
            = Logger.GetLogger("PASVCommand");
        
        internal static readonly string PasvVerb = "PASV";
        internal static string[] Verbs = { PasvVerb };

        //-----------------------------------------------------------------
        #region abstract BaseCommandHandler Members

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]internal override FtpReply Process(FtpSession session, string command, string argument)
        {
            try
            {
                if (session.GetDataChannel() != null)
                {
                    // RFC 959 - a subsequent PASV command will close the previous one
                    // to give the user a different port number
                    session.GetDataChannel().Restart();
                }
                else
                {
                    // The listener binds on the control connection's local address. Listen runs
                    // before the reply is formatted, because the port in the reply is read from
                    // the listener's endpoint.
                    session.SetDataChannel(new PassiveListener(session, session.FTPConnection.LocalSocketAddress.Address));
                    session.GetDataChannel().Listen();
                    session.GetDataChannel().ExpectConnection();
                }
                // On both the new-channel and the restarted-channel paths, the reply moves the
                // session to AwaitPassiveTransfer.
                session.StartPassiveWaitTimeout();
                String passiveAddress = FormatPassiveAddress(session);
                return CreateResponse(CommandState.AwaitPassiveTransfer, FTPResponseCode.C_227_EnteringPassiveMode,
                    MessageID.EnteringPassiveMode, passiveAddress);
            }
            catch (Exception e)
            {
                // Clearing the channel means a failed PASV leaves no listener behind for a later
                // Restart; the client gets 501 and stays in AwaitCommand.
                if (session.GetDataChannel() != null)
                {
                    session.GetDataChannel().Close();
                    session.SetDataChannel(null);
                }
                log.Error(e.Message, e);
                return CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_501_SyntaxErrorInParameters,
                    MessageID.ServerError);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]private String FormatPassiveAddress(FtpSession session)
        {
            IPAddress address = session.FTPConnection.LocalSocketAddress.Address;
            int port = session.GetDataChannel().GetLocalEndPoint().Port;

            // An external address is used only when the setting is non-blank, the connection is
            // secured or RedirectPassiveIPSecureOnly is off, and the text parses as an IP address.
            // Otherwise the local address stays, with at most a log entry.
            if (site.FTPConfiguration.PASVReplyIP() != null && site.FTPConfiguration.PASVReplyIP().Trim() != "")
            {
                if (!session.FTPConnection.IsSecured() && site.FTPConfiguration.RedirectPassiveIPSecureOnly)
                {
                    log.Info("PASV external IP address set but not used as configured for FTPS only");
                }
                else
                {
                    IPAddress externalAddress;
                    if (!IPAddress.TryParse(site.FTPConfiguration.PASVReplyIP(), out externalAddress))
                    {
                        log.Warn("PASV external IP address setting is invalid: " + site.FTPConfiguration.PASVReplyIP());
                    }
                    else
                    {
                        address = externalAddress;
                    }
                }
            }
            byte[] addressBytes = address.GetAddressBytes();
            byte[] portBytes = ToPortBytes((ushort) port);
            String result = new StringBuilder("(")
                .Append((short)addressBytes[0]).Append(",")
                .Append((short)addressBytes[1]).Append(",")
                .Append((short)addressBytes[2]).Append(",")
                .Append((short)addressBytes[3]).Append(",")
                .Append((short)portBytes[0]).Append(",")
                .Append((short)portBytes[1])
                .Append(")").ToString();
            return result;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]private byte[] ToPortBytes(ushort port)
        {
            // Splits the port into high and low bytes: 50000 >> 8 is 195 and 50000 & 0xFF is 80,
            // and 195 * 256 + 80 gives back 50000.
            return new byte[] { (byte)(port >> 8), (byte)(port & 0x00FF) };
        }
        #endregion
    }
}
