using System;
using System.Net;
using System.Net.Sockets;
using EnterpriseDT.Util.Debug;

namespace PassiveMode
{
    /// <summary>
    /// A socket that listens on one address and port and hands every accepted socket to
    /// OnConnected: the base of the site listeners and of the passive data listener.
    /// </summary>
    internal abstract class ListenerBase
    {
        protected Logger log = Logger.GetLogger("Listener");

        protected Socket listenSocket;
        protected IPAddress bindAddress = IPAddress.Any;
        protected int backlog = 40;
        private volatile bool accepting;

        /// <summary>
        /// Binds and starts accepting.
        /// </summary>
        internal abstract void Listen();

        /// <summary>
        /// Stops accepting and closes the listening socket.
        /// </summary>
        internal virtual void Close()
        {
            StopAccepting();
            Socket socket = listenSocket;
            listenSocket = null;
            if (socket != null)
            {
                try
                {
                    socket.Close();
                }
                catch (Exception e)
                {
                    log.Debug("Error closing listening socket: " + e.Message);
                }
            }
        }

        /// <summary>
        /// True while the socket is bound and accepting.
        /// </summary>
        internal bool IsListening()
        {
            return accepting && listenSocket != null;
        }

        internal void StopAccepting()
        {
            accepting = false;
        }

        /// <summary>
        /// Hands accepted sockets to OnConnected again after StopAccepting.
        /// </summary>
        protected void ResumeAccepting()
        {
            accepting = true;
        }

        protected abstract ILogTag GetLogTag();

        /// <summary>
        /// The user whose connections this listener accepts; none for a site's listener.
        /// </summary>
        protected virtual Users.FtpUser User
        {
            get { return null; }
        }

        /// <summary>
        /// Called on a pool thread for each accepted socket.
        /// </summary>
        protected abstract void OnConnected(Socket csocket, bool useSsl, ILogTag logTag);

        /// <summary>
        /// Whether accepted sockets start with TLS (implicit FTPS, HTTPS).
        /// </summary>
        protected virtual bool UseSsl
        {
            get { return false; }
        }

        /// <summary>
        /// Starts the accept loop on a bound, listening socket.
        /// </summary>
        protected void StartAccepting(Socket socket)
        {
            accepting = true;
            socket.BeginAccept(new AsyncCallback(OnAccept), socket);
        }

        private void OnAccept(IAsyncResult ar)
        {
            Socket socket = (Socket)ar.AsyncState;
            Socket csocket = null;
            try
            {
                csocket = socket.EndAccept(ar);
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            catch (Exception e)
            {
                log.Warn("Accept failed: " + e.Message);
            }
            // The loop goes on until the socket is closed, so a listener that stopped accepting
            // can resume.
            try
            {
                socket.BeginAccept(new AsyncCallback(OnAccept), socket);
            }
            catch (ObjectDisposedException)
            {
                accepting = false;
            }
            if (csocket == null)
                return;
            if (!accepting)
            {
                csocket.Close();
                return;
            }
            try
            {
                OnConnected(csocket, UseSsl, GetLogTag());
            }
            catch (Exception e)
            {
                log.Error("Error handling new connection", e);
                try
                {
                    csocket.Close();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
