using System.Net;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.FtpServer.Core;
using PlugInHosts;

namespace FtpSessions2
{
    /// <summary>
    /// Session type that passes its site, endpoints and security log tag straight to the base
    /// constructor.
    /// </summary>
    internal class ServerSession : IUserSession
    {
        internal ServerSession(Site site, IPEndPoint remoteEP, IPEndPoint localEP, LogTag securityLogTag)
            : base(site, remoteEP, localEP, securityLogTag)
        {
        }
    }
}
