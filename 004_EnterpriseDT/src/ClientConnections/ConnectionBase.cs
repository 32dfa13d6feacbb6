using System.Net;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Util.Debug;

namespace ClientConnections
{
    /// <summary>
    /// One client connection of a site: the protocol connections (FTP, SFTP, HTTP) derive from
    /// it. The listener that accepted it (Server) keeps it until it closes.
    /// </summary>
    internal abstract class ConnectionBase
    {
        protected Site site;
        private ConnectionContext server;
        private bool notifyNewConnection;
        private ILogTag logTag;
        private ConnectionProtocol protocol;

        internal ConnectionBase(Site site, ConnectionContext server, bool notifyNewConnection, ILogTag logTag)
        {
            this.site = site;
            this.server = server;
            this.notifyNewConnection = notifyNewConnection;
            this.logTag = logTag;
            this.protocol = new ConnectionProtocol(this);
        }

        /// <summary>
        /// The protocol the connection speaks and whether TLS secures it.
        /// </summary>
        internal ConnectionProtocol Protocol
        {
            get { return protocol; }
        }

        internal Site Site
        {
            get { return site; }
        }

        /// <summary>
        /// The listener that accepted this connection.
        /// </summary>
        internal ConnectionContext Server
        {
            get { return server; }
        }

        internal ILogTag LogTag
        {
            get { return logTag; }
        }

        /// <summary>
        /// Whether the connection is shown to the administrator as a new connection.
        /// </summary>
        internal bool NotifyNewConnection
        {
            get { return notifyNewConnection; }
        }

        internal PlugInHosts.IUserSession Session { get; set; }

        internal IPEndPoint LocalSocketAddress { get; set; }

        internal IPEndPoint RemoteSocketAddress { get; set; }

        /// <summary>
        /// The client's address and port.
        /// </summary>
        internal IPEndPoint ClientAddress()
        {
            return RemoteSocketAddress;
        }

        public abstract string GetProtocolName();

        internal abstract bool IsClosed();

        /// <summary>
        /// Creates the session and the protocol state.
        /// </summary>
        internal abstract void Initialize();

        /// <summary>
        /// Starts the conversation with the client.
        /// </summary>
        internal abstract void Open();

        internal abstract void Close();
    }
}
