namespace EnterpriseDT.Net.FtpServer.Http
{
    using System;
    using System.Net.Sockets;

    /// <summary>
    /// Client accepted event arguments
    /// </summary>
    public class ClientAcceptedEventArgs : EventArgs
    {
        private readonly Socket _socket;
        /// <summary>
        /// This starts false and can only be set to true. Once one handler revokes the client, it
        /// stays revoked for every later handler.
        /// </summary>
        private bool _revoke;
        
        /// <summary>
        /// Create instance
        /// </summary>
        /// <param name="socket">the client socket that has been accepted</param>
        public ClientAcceptedEventArgs(Socket socket) : base()
        {
            _socket = socket;
        }

        /// <summary>
        /// Get the client socket that has been accepted
        /// </summary>
        public Socket Socket
        {
            get
            {
                return this._socket;
            }
        }

        /// <summary>
        /// Determine if revoke
        /// </summary>
        public bool Revoked
        {
            get
            {
                return this._revoke;
            }
        }

        /// <summary>
        /// Set revoke status
        /// </summary>
        public void Revoke()
        {
            // This is one-way; nothing here clears the flag.
            _revoke = true;
        }
    }
}
