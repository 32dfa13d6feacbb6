using EnterpriseDT.Net.FtpServer.Core;

namespace ClientConnections
{
    /// <summary>
    /// Lets a connection's protocol be marked as secured or not, as TLS starts and stops.
    /// </summary>
    internal interface ISslStateControl
    {
        void SetSecure(bool secure);
    }

    /// <summary>
    /// The protocol a connection speaks, and whether it is currently secured by TLS.
    /// </summary>
    internal class ConnectionProtocol : ISslStateControl
    {
        private ConnectionBase connection;
        private bool secure;

        internal ConnectionProtocol(ConnectionBase connection)
        {
            this.connection = connection;
        }

        public void SetSecure(bool secure)
        {
            this.secure = secure;
        }

        /// <summary>
        /// The protocol's name (FTP, SFTP, HTTP ...).
        /// </summary>
        internal string Name
        {
            get { return connection.GetProtocolName(); }
        }

        internal bool IsSecure()
        {
            return secure;
        }

        internal MonitorProtocol GetMonitorProtocol()
        {
            return connection.GetProtocolName().ToMonitorProtocol();
        }
    }
}
