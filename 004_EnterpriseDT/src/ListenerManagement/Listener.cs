using System;
using System.Net;
using System.Net.Sockets;
using ClientConnections;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Util.Debug;

namespace ListenerManagement
{
    /// <summary>
    /// The state of one protocol listener of a site, as shown to the administrator.
    /// </summary>
    internal class ProtocolStatus
    {
        internal ProtocolStatus(string protocol, IPAddress address, int port)
        {
            Protocol = protocol;
            Address = address;
            Port = port;
        }

        internal string Protocol { get; private set; }

        internal IPAddress Address { get; private set; }

        internal int Port { get; private set; }

        internal bool Listening { get; set; }

        /// <summary>
        /// Why the listener could not start, or null.
        /// </summary>
        internal string Error { get; set; }
    }

    /// <summary>
    /// Listens on one port of a site for one protocol and hands each accepted socket to the
    /// site, which makes the protocol's connection.
    /// </summary>
    internal class Listener : ConnectionContext
    {
        private Site site;
        private string protocol;
        private int port;
        private ProtocolStatus status;

        internal Listener(Site site, string protocol, IPAddress address, int port)
        {
            this.site = site;
            this.protocol = protocol;
            this.bindAddress = address ?? IPAddress.Any;
            this.port = port;
            this.status = new ProtocolStatus(protocol, this.bindAddress, port);
        }

        internal string Protocol
        {
            get { return protocol; }
        }

        internal int Port
        {
            get { return port; }
        }

        internal string Description
        {
            get { return string.Format("{0} on {1}:{2} ({3})", protocol, bindAddress, port, site.Name); }
        }

        /// <summary>
        /// Whether failed logins on this listener count towards the site's auto-ban.
        /// </summary>
        internal bool IsAutoBanEnabled()
        {
            return site.AutoBanner.IsEnabled();
        }

        internal ProtocolStatus GetStatus()
        {
            return status;
        }

        internal override void Listen()
        {
            try
            {
                Socket socket = new Socket(bindAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                socket.Bind(new IPEndPoint(bindAddress, port));
                socket.Listen(backlog);
                listenSocket = socket;
                StartAccepting(socket);
                status.Listening = true;
                status.Error = null;
                log.Info("Listening: {0}", Description);
            }
            catch (Exception e)
            {
                status.Listening = false;
                status.Error = e.Message;
                throw new ServerException(e, "Port {0} could not be opened for {1}: {2}", port, protocol, e.Message);
            }
        }

        internal override void Close()
        {
            base.Close();
            status.Listening = false;
        }

        protected override ILogTag GetLogTag()
        {
            return new LogTag(site.Name + "-" + protocol);
        }

        protected override bool UseSsl
        {
            get { return protocol == FTPSProtocolName || protocol == HTTPSProtocolName; }
        }

        protected override void OnConnected(Socket csocket, bool useSsl, ILogTag logTag)
        {
            Logger.SetTag(logTag);
            try
            {
                log.Debug("Accepted {0} connection from {1}", protocol, csocket.RemoteEndPoint);
                if (site.AutoBanner.IsBanned(((IPEndPoint)csocket.RemoteEndPoint).Address))
                {
                    log.Warn("Refused {0} connection from banned address {1}", protocol, csocket.RemoteEndPoint);
                    site.GetMonitor().Increment(MonitorCounter.AutoBanBlocks, protocol.ToMonitorProtocol());
                    csocket.Close();
                    return;
                }
                ConnectionBase connection = site.CreateConnection(this, csocket, useSsl, logTag);
                AddConnection(connection);
                connection.Initialize();
                connection.Open();
            }
            finally
            {
                Logger.ClearTag();
            }
        }
    }
}
