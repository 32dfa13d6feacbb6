using System;
using System.Security.Authentication;
using ClientSessions;
using PlugInHosts;
using Transports;

namespace App.Scripting
{
    /// <summary>
    /// The client session of a script that no HTTP request runs: a script plug-in (custom command,
    /// trigger, authenticator, file system, IP filter) or the JavaScript shell. The script acts
    /// through the given server session.
    /// </summary>
    internal class JsHostBridge : IClientSession
    {
        private IUserSession userSession;

        internal JsHostBridge(IUserSession session)
        {
            userSession = session;
        }

        public IUserSession UserSession
        {
            get { return userSession; }
            set { userSession = value; }
        }

        public VirtualFileSystem GetTransport()
        {
            return userSession.GetTransport();
        }

        /// <summary>
        /// The address of the site's HTTP server on the interface the session came in on, which
        /// files' URLs are made from.
        /// </summary>
        public Uri GetUri()
        {
            string host = userSession.LocalEndPoint != null ? userSession.LocalEndPoint.Address.ToString() : "localhost";
            return new UriBuilder(Uri.UriSchemeHttp, host, userSession.Site.HTTPConfiguration.HttpPort(), "/").Uri;
        }

        /// <summary>
        /// Checks the user's password and makes the session that user's. The path and the
        /// persistence of the login only matter to an HTTP session.
        /// </summary>
        public void Login(string username, string password, bool anonymousLogin, string path, bool rememberMe)
        {
            if (username == null)
                throw new AuthenticationException("No user-name provided");
            Users.FtpUser user = userSession.UserManager.GetUser(userSession.Site, userSession, username);
            if (user == null)
                throw new AuthenticationException("Unknown user - " + username);
            userSession.User = user;
            userSession.Authenticate(password);
            userSession.SetLoggedIn(true);
        }

        public void Disconnect()
        {
            userSession.SetLoggedIn(false);
            userSession.User = null;
        }
    }
}
