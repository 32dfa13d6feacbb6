using System;
using System.Net;
using System.Threading;
using Connections2;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Utility;
using EnterpriseDT.Util.Debug;
using Messages;

namespace PlugInHosts
{
    /// <summary>
    /// The state of one client's session on a site, whatever its protocol: its connection,
    /// endpoints, log tag, login state and timeouts. The protocol sessions (FTP, SFTP, HTTP)
    /// derive from it; plug-ins and scripts reach it as "session".
    /// </summary>
    internal abstract class IUserSession : IObjectProvider
    {
        private static int nextSessionId;

        private Logger log = Logger.GetLogger("UserSession");

        private Site site;
        private ConnectionBase connection;
        private int sessionId;
        private ILogTag logTag;
        private IPEndPoint remoteEndPoint;
        private IPEndPoint localEndPoint;
        private bool loggedIn;
        private int loginAttempts;
        private string userName;
        private DateTime startTime = DateTime.Now;
        private bool closed;

        internal IUserSession(Site site, ConnectionBase connection)
            : this(site, connection.RemoteSocketAddress, connection.LocalSocketAddress, connection.LogTag)
        {
            this.connection = connection;
        }

        internal IUserSession(Site site, IPEndPoint remoteEP, IPEndPoint localEP, ILogTag logTag)
        {
            this.site = site;
            this.remoteEndPoint = remoteEP;
            this.localEndPoint = localEP;
            this.logTag = logTag;
            this.sessionId = Interlocked.Increment(ref nextSessionId);
        }

        internal Site Site
        {
            get { return site; }
        }

        /// <summary>
        /// The site, as the protocol sessions read their settings from it.
        /// </summary>
        internal Site ServerContext
        {
            get { return site; }
        }

        /// <summary>
        /// The connection the session runs on; null for a session of the server itself.
        /// </summary>
        internal ConnectionBase BaseConnection
        {
            get { return connection; }
        }

        internal ILogTag LogTag
        {
            get { return logTag; }
        }

        internal int GetSessionId()
        {
            return sessionId;
        }

        /// <summary>
        /// A name for the logs, such as "FTP-3 (127.0.0.1:40312)".
        /// </summary>
        internal string Name
        {
            get
            {
                return string.Format("{0}-{1} ({2})", connection != null ? connection.GetProtocolName() : "Server",
                    sessionId, remoteEndPoint);
            }
        }

        internal IPEndPoint RemoteEndPoint
        {
            get { return remoteEndPoint; }
        }

        internal IPEndPoint LocalEndPoint
        {
            get { return localEndPoint; }
        }

        /// <summary>
        /// The name the client gave, before or after it logged in.
        /// </summary>
        internal string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        internal bool IsLoggedIn()
        {
            return loggedIn;
        }

        internal void SetLoggedIn(bool value)
        {
            loggedIn = value;
            if (value)
                CancelLoginTimeout();
        }

        internal int GetLoginAttempts()
        {
            return loginAttempts;
        }

        internal void SetLoginAttempts(int value)
        {
            loginAttempts = value;
        }

        internal DateTime StartTime
        {
            get { return startTime; }
        }

        internal void RecordStartTime()
        {
            startTime = DateTime.Now;
        }

        internal IMessageTranslator GetMessageTranslator()
        {
            return site.Server.GetMessageTranslator();
        }

        /// <summary>
        /// Closes the session when the client has not logged in within the site's login
        /// timeout.
        /// </summary>
        internal virtual void StartLoginTimeout()
        {
            int timeoutLogin = site.Configuration.TimeoutLogin;
            if (timeoutLogin > 0)
                site.Server.GetTimedEventThread().Schedule(timeoutLogin, GetLoginTimeoutName(), new Runner(OnLoginTimeout));
        }

        internal void CancelLoginTimeout()
        {
            site.Server.GetTimedEventThread().Cancel(GetLoginTimeoutName());
        }

        protected string GetLoginTimeoutName()
        {
            return "Login-" + sessionId;
        }

        private void OnLoginTimeout()
        {
            Logger.SetTag(logTag);
            try
            {
                log.Warn("Login timeout: {0}", Name);
                Close();
            }
            catch (Exception e)
            {
                log.Error("OnLoginTimeout", e);
            }
            finally
            {
                Logger.ClearTag();
            }
        }

        /// <summary>
        /// Closes the session's connection, which then tears the session down (Close3).
        /// </summary>
        internal virtual void Close()
        {
            if (connection != null)
                connection.Close();
            else
                Close3();
        }

        /// <summary>
        /// Releases what the session holds once its connection has closed.
        /// </summary>
        internal virtual void Close3()
        {
            if (closed)
                return;
            closed = true;
            CancelLoginTimeout();
            log.Debug("Session closed: {0}", Name);
        }

        internal bool IsClosed
        {
            get { return closed; }
        }

        public virtual object GetObject(string name)
        {
            switch (name.ToLower())
            {
                case "session":
                    return this;
                case "site":
                    return site;
                case "server":
                    return site.Server;
                case "connection":
                    return connection;
            }
            return null;
        }
    }
}
