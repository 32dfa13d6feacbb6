using System.Net;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.FtpServer.Core;
using PlugInHosts;

namespace FtpSessions
{
    /// <summary>
    /// Session type that passes its site, endpoints and security log tag straight to the base
    /// constructor.
    /// </summary>
    internal class ServerSession : IUserSession
    {
        internal ServerSession(Site site, IPEndPoint remoteEP, IPEndPoint localEP, ILogTag securityLogTag)
            : base(site, remoteEP, localEP, securityLogTag)
        {
        }

        /// <summary>
        /// A session of the server's own, with no client: scripts that no client runs act through
        /// it.
        /// </summary>
        internal ServerSession(Site site, ILogTag securityLogTag)
            : base(site, null, null, securityLogTag)
        {
        }
    }
}
