/*
 * Handles the FTP PORT command, which names the host and port the server should use for an
 * active-mode data connection. Process first refuses the command when active mode is disabled. It
 * then parses the six comma-separated numbers with ParseEndPoint and applies three checks in
 * order: the site IP filter, a same-host check through IsSameAddress, and a minimum port of 1024.
 * Only when every check passes is the endpoint stored on the session and the state moved to
 * AwaitActiveTransfer. Any exception along the way falls through to a 501 illegal-port reply.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Net.FtpServer.Auth;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Util.Debug;
namespace Ftp.Commands.Port
{
        /// <summary>
        /// PORT command.
        /// </summary>
        internal class PortCommand : FtpServer.Commands.FtpCommandBase
        {
            internal PortCommand(Site site)
                : base(site)
            {
            }

                /// <summary>Logger.</summary>
                private Logger log = 
                        Logger.GetLogger("PORTCommand");

                /// <summary>Port command.</summary>
                internal static readonly string verb = "PORT";

                /// <summary>Command array.</summary>
                internal static string[] SupportedVerbs = 
                        new string[] {verb};

                /// <summary>Cutoff port number.  Prevent port bounce to lower range.</summary>
                private static readonly int MinimumPort = 1024;

                /// <summary>Regex pattern match for port command</summary>
                private Regex portPattern = 
                        new Regex(@"(?<a0>\d+),(?<a1>\d+),(?<a2>\d+),(?<a3>\d+),(?<p0>\d+),(?<p1>\d+)");

                /// <summary>
                /// Execute a command.
                /// </summary>
                /// <param name="ftpSession">ftp state.</param>
                /// <param name="command">command.</param>
                /// <param name="argument">argument.</param>
                /// <returns>command results.</returns>
                internal override FtpReplies.FtpReply Process(FtpSessions.FtpSession ftpSession, string command, string argument)
                {
                        // This is checked before the argument is looked at, so a server with
                        // active mode disabled answers 421 to any PORT, well formed or not, and
                        // the state stays AwaitCommand.
                        if(site.FTPConfiguration.IsActiveModeDisabled())
                        {
                                log.Warn(
                                        "PORT called when disabled from "
                                        + ftpSession.FTPConnection.ClientAddress().Address.ToString());
                                return CreateResponse(
                                        EnterpriseDT.Net.FtpServer.Ftp.CommandState.AwaitCommand,
                                        EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_421_ServiceNotAvailable,
                                        true,
                                        EnterpriseDT.Net.FtpServer.Core.MessageID.ServiceNotAvailable);
                        }

                        IPEndPoint endPoint;

                        try
                        {
                                // Malformed or out-of-range input throws here rather than
                                // returning a value. The catch below turns that into the 501
                                // IllegalPort reply, so callers never see the exception.
                                endPoint = ParseEndPoint(argument);
                                // The lock covers both the filter query and the later read of
                                // IPFilter.Reason, so the reason that is logged is read inside the
                                // same locked section as the Deny decision.
                                lock(site.IPFilter)
                                {
                                        // Before login ftpSession.User is null. The conditional
                                        // passes a null Guid in that case instead of dereferencing
                                        // User.
                                        if(site.IPFilter.GetFilterAction(
                                                endPoint.Address, 
                                                (ftpSession.User == null) ? null : (System.Guid?) ftpSession.User.UserID) ==
                                                        IPFilterAction.Deny)
                                        {
                                                log.Error(
                                                        "PORT command access denied by IP filter {0}.  IP address was {1}",
                                                        (Exception)null, 
                                                        site.IPFilter.Reason, endPoint.Address);
                                                // A denied address gets 501 with IPAddressDenied.
                                                // The endpoint is not stored and the session returns
                                                // to AwaitCommand.
                                                return CreateResponse(
                                                        EnterpriseDT.Net.FtpServer.Ftp.CommandState.AwaitCommand,
                                                        EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_501_SyntaxErrorInParameters,
                                                        EnterpriseDT.Net.FtpServer.Core.MessageID.IPAddressDenied);
                                        }
                                }

                                // Prevent port bounce by requiring the data connection to go
                                // to the same host as the control connection
                                IPAddress clientAddress = ftpSession.FTPConnection.ClientAddress().Address;
                                // IsSameAddress is used instead of a plain Equals. A client whose
                                // control connection is reported as an IPv4-mapped IPv6 address
                                // still matches the plain IPv4 address parsed from its argument.
                                if(!IsSameAddress(endPoint.Address, clientAddress))
                                {
                                        log.Warn(
                                                "Detected possible bounce attack (" +
                                                endPoint.ToString() + " requested by " +
                                                clientAddress.ToString() + ")");
                                        // The reply echoes the raw argument. As on every rejection
                                        // path, SetRemoteEndPoint is not called.
                                        return CreateResponse(
                                                EnterpriseDT.Net.FtpServer.Ftp.CommandState.AwaitCommand,
                                                EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_504_CommandNotImplementedForParameter,
                                                EnterpriseDT.Net.FtpServer.Core.MessageID.NotImplementedForParameter, argument);
                                }

                                // Prevent port bounce by disallowing ports under 1024
                                if(endPoint.Port < MinimumPort)
                                {
                                        log.Warn(
                                                "Detected possible bounce attack (" +
                                                endPoint.ToString() + ")");
                                        // For example, an argument ending in 3,255 gives port
                                        // 3*256+255 = 1023 and is refused here, while 4,0 gives
                                        // 1024 and passes.
                                        return CreateResponse(
                                                EnterpriseDT.Net.FtpServer.Ftp.CommandState.AwaitCommand,
                                                EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_504_CommandNotImplementedForParameter,
                                                EnterpriseDT.Net.FtpServer.Core.MessageID.NotImplementedForParameter, argument);
                                }

                                // This runs only after all checks have passed. The reply puts the
                                // session into AwaitActiveTransfer with this endpoint recorded for
                                // the next transfer command.
                                ftpSession.SetRemoteEndPoint(endPoint);
                                // return PORT OK message
                                return CreateResponse(
                                        EnterpriseDT.Net.FtpServer.Ftp.CommandState.AwaitActiveTransfer,
                                        EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_200_CommandOK,
                                        EnterpriseDT.Net.FtpServer.Core.MessageID.CommandOK, command);
                        }
                        catch(Exception e)
                        {
                                // This catches anything thrown inside the try, including parse
                                // failures and exceptions from the filter or connection lookups.
                                // Execution then continues to the 501 reply below.
                                log.Error(e.Message, e);
                        }

                        // On exception return a syntax error
                        return CreateResponse(
                                EnterpriseDT.Net.FtpServer.Ftp.CommandState.AwaitCommand,
                                EnterpriseDT.Net.FtpServer.Ftp.FTPResponseCode.C_501_SyntaxErrorInParameters,
                                EnterpriseDT.Net.FtpServer.Core.MessageID.IllegalPort);
                }

                /// <summary>
                /// Parse an endpoint in the IP format h1,h2,h3,h4,p1,p2
                /// <i>h1.h2.h3.h4</i> is the IP address and <i>p1p2</i> is the port
                /// where <i>p1p2</i> equals <tt>((p1 &lt;&lt; 8) + p2)</tt>.
                /// </summary>
                /// <param name="ipPort">port string.</param>
                /// <returns></returns>
                /// <exception cref="FormatException">If endpoint format is invalid.</exception>
                private IPEndPoint ParseEndPoint(string ipPort)
                {
                        // Parse format
                        Match m = portPattern.Match(ipPort);

                        // The regex is not anchored, so the first run of six comma-separated digit
                        // groups anywhere in the argument is used and other text is ignored. With
                        // no match, the group values are empty and byte.Parse throws
                        // FormatException. A group above 255 throws OverflowException.
                        byte[] ipa = {
                                                        byte.Parse(m.Groups["a0"].Value),
                                                        byte.Parse(m.Groups["a1"].Value),
                                                        byte.Parse(m.Groups["a2"].Value),
                                                        byte.Parse(m.Groups["a3"].Value)
                                                };

                        // The regex puts no upper bound on the port halves. They are parsed as int
                        // and their range is only enforced when the IPEndPoint is built.
                        int[] port = {
                                                        int.Parse(m.Groups["p0"].Value),
                                                int.Parse(m.Groups["p1"].Value)
                                        };

                        // The first value is the high byte of the port. For example, 4,1 gives (4
                        // << 8) + 1 = 1024 + 1 = 1025.
                        int p = (port[0] << 8) + port[1];

                        // If the combined value is above 65535, the IPEndPoint constructor throws
                        // ArgumentOutOfRangeException, and Process reports IllegalPort. For
                        // example, 256,0 gives 65536 and is rejected this way.
                        return new IPEndPoint(new IPAddress(ipa), p);
                }

                /// <summary>
                /// Compare two addresses, treating IPv4-mapped IPv6 addresses as IPv4.
                /// </summary>
                private static bool IsSameAddress(IPAddress a, IPAddress b)
                {
                        // A control connection accepted on a dual-stack socket can report an IPv4
                        // peer as ::ffff:a.b.c.d. Mapping it back to IPv4 lets it compare equal to
                        // the a.b.c.d parsed from the PORT argument.
                        if(a.IsIPv4MappedToIPv6)
                                a = a.MapToIPv4();
                        if(b.IsIPv4MappedToIPv6)
                                b = b.MapToIPv4();
                        // Equals compares address family as well as bytes. A native IPv6 control
                        // address therefore never equals a parsed IPv4 address, and such a request
                        // is treated as a different host.
                        return a.Equals(b);
                }
        }
}
