using System;
using PlugInHosts;
using Transports;

namespace ClientSessions
{
    /// <summary>
    /// A client's request as the scripts that serve it see it: the session it belongs to, the
    /// session's file system and the requested address.
    /// </summary>
    internal interface IClientSession
    {
        IUserSession UserSession { get; set; }

        VirtualFileSystem GetTransport();

        Uri GetUri();

        /// <summary>
        /// Logs the named user in, so that the session acts as that user from then on.
        /// </summary>
        void Login(string username, string password, bool anonymousLogin, string path, bool rememberMe);

        /// <summary>
        /// Ends the login.
        /// </summary>
        void Disconnect();
    }
}
