using System.Collections.Generic;
using ClientConnections;
using PassiveMode;

namespace EnterpriseDT.Net.FtpServer.Core
{
    /// <summary>
    /// A listener that keeps the connections it has accepted: each connection is handed its
    /// context, and removes itself when it closes.
    /// </summary>
    internal abstract class ConnectionContext : ListenerBase
    {
        internal const string FTPProtocolName = "FTP";
        internal const string FTPSProtocolName = "FTPS";
        internal const string SFTPProtocolName = "SFTP";
        internal const string HTTPProtocolName = "HTTP";
        internal const string HTTPSProtocolName = "HTTPS";

        private List<ConnectionBase> connections = new List<ConnectionBase>();

        internal void AddConnection(ConnectionBase connection)
        {
            lock (connections)
            {
                connections.Add(connection);
            }
        }

        internal void RemoveConnection(ConnectionBase connection)
        {
            lock (connections)
            {
                connections.Remove(connection);
            }
        }

        /// <summary>
        /// Called once a removed connection has finished closing.
        /// </summary>
        internal void RemovalComplete(ConnectionBase connection)
        {
            log.Debug("Connection closed ({0} left)", GetConnectionCount());
        }

        internal int GetConnectionCount()
        {
            lock (connections)
            {
                return connections.Count;
            }
        }

        internal ConnectionBase[] GetConnections()
        {
            lock (connections)
            {
                return connections.ToArray();
            }
        }

        /// <summary>
        /// Closes every connection of this listener.
        /// </summary>
        internal void CloseConnections()
        {
            foreach (ConnectionBase connection in GetConnections())
                connection.Close();
        }
    }
}
