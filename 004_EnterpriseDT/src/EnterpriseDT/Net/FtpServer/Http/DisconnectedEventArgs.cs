/*
 * Carries the socket error code reported when a connection ends to event handlers.
 */
using System;
using System.Net.Security;
using System.Net.Sockets;

namespace EnterpriseDT.Net.FtpServer.Http
{
    public class DisconnectedEventArgs : EventArgs
    {
        /// <summary>
        /// Assigned only by the constructor, so handlers can read but not change it.
        /// </summary>
        public SocketError Error { get; private set; }
        public DisconnectedEventArgs(SocketError error)
        {
            Error = error;
        }
    }
}
