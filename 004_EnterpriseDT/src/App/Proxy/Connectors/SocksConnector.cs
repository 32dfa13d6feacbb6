/*
 * Opens FTP control and data connections through a SOCKS4, SOCKS4A or SOCKS5 proxy by driving a
 * protocol helper that the SOCKS context creates. A constructor chooses or builds the context, and
 * the helper is created on first use and then kept, so every request and reply on this connector
 * goes through one negotiator. Connect sends CONNECT and records both the destination and the
 * proxy's reported address. Listen sends BIND and reads the first reply, which gives the
 * proxy-side listening endpoint. Accept reads the second reply, which gives the peer that
 * connected. The endpoint getters resolve the recorded host and port lazily and cache the result
 * until the next Connect or Listen.
 */
using System;
using System.Net;
using System.Net.Sockets;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Util.Socks;
using EnterpriseDT.Net;
using EnterpriseDT.Net.Proxy;

namespace App.Proxy.Connectors
{
    /// <summary>
    /// Allows FTP connections to be made via the SOCKS4 and SOCKS5 
    /// protocols. It will open a connection to the proxied destination machine  
    /// and pipe all traffic to and from the local machine and the proxy. The 
    /// proxy intervenes at the TCP/IP level.
    /// </summary>
	internal class SocksConnector : ProxyConnectorBase
	{
        /// <summary>
        /// Logging object
        /// </summary>
        private static readonly Logger log = 
            Logger.GetLogger("SocksConnector");

        /// <summary>
        /// Context containing the protocol-related details of the connection
        /// </summary>
        private SocksContext ctx;

        /// <summary>
        /// The helper implementation containing the protocol-related operations
        /// </summary>
        private ProxyHelperBase rules;

        /// <summary>
        /// The proxy host
        /// </summary>
        private string proxyHost;

        /// <summary>
        /// The proxy port
        /// </summary>
        private int proxyPort = -1;

        /// <summary>
        /// The client end of the connection
        /// </summary>
        private IPEndPoint sourceEndPoint;

        /// <summary>
        /// The destination of the outbound connection
        /// </summary>
        private IPEndPoint destEndPoint;

        /// <summary>
        /// Constructor
        /// </summary>
        public SocksConnector(SocksContext ctx)
        {
            // set to 'unset'
            this.proxyPort = -1;

            // A null context is rejected here because every later call reaches the helper through
            // ctx.CreateNegotiator.
            if (ctx == null)
                throw new SocksException("SocksContext argument is null.");

            log.Debug("SOCKS context directly supplied");
            this.ctx = ctx;
        }

        public SocksConnector(ProxySettings settings) : base(settings) 
        {
            // set to 'unset'
            this.proxyPort = -1;

            // Socks4 and Socks4A build the same context type and differ only in the final flag
            // passed, false for Socks4 and true for Socks4A; any other proxy type throws.
            if (settings.ProxyType == ProxyType.Socks4)
            {
                log.Debug("SOCKS4 context being created from ProxySettings");
                this.ctx = new Socks4Context(settings.ProxyAddress, 
                    settings.ProxyPort, 
                    settings.UserName, 
                    false);
            }
            else if (settings.ProxyType == ProxyType.Socks4A)
            {
                log.Debug("SOCKS4A context being created from ProxySettings");
                this.ctx = new Socks4Context(settings.ProxyAddress, 
                    settings.ProxyPort, 
                    settings.UserName, 
                    true);
            }
            else if (settings.ProxyType == ProxyType.Socks5)
            {
                log.Debug("SOCKS5 context being created from ProxySettings");
                Socks5Context s5 = new Socks5Context(settings.ProxyAddress, 
                    settings.ProxyPort);
                this.ctx = s5;
                if (settings.PublicProxyAddress != null)
                    s5.PublicProxyAddress = settings.PublicProxyAddress;
                // Methods are added in this order, no-auth before username/password, and that is
                // the order offered in the SOCKS5 handshake. If neither is enabled and the context
                // starts empty, the first request fails with "No SOCKS5 authentication methods
                // defined."
                if (settings.NullAuthenticationEnabled)
                    s5.AuthMethods.Add(new Socks5NoAuthMethod());
                if (settings.PasswordAuthenticationEnabled)
                    s5.AuthMethods.Add(new Socks5UserNamePasswordAuthMethod(
                        settings.UserName, settings.Password));
            }
            else
                throw new SocksException("SOCKS protocol expected (" + 
                                          settings.ProxyType + " supplied)");
        }


        public override void Connect(BaseSocket socket, 
                                      IPAddress destAddress, int destPort)
        {
            // The reply must be read before the endpoint fields are set, so a rejected CONNECT
            // throws with the previous destination still recorded.
            Helper.SendRequest(SocksCommand.CONNECT, socket, destAddress, destPort);
            Helper.ReadReply(socket);
            destHost = destAddress.ToString();
            destSocketPort = destPort;
            destEndPoint = new System.Net.IPEndPoint(destAddress, destPort);

            proxyHost = Helper.GetProxyHost();

            // Only the first successful connect fills PublicProxyAddress, using the host the proxy
            // just reported. Listen later falls back to this value when a BIND reply carries no
            // usable host.
            if (ctx.PublicProxyAddress == null)
            {
                if (log.DebugEnabled)
                    log.Debug("Setting public proxy address to " + 
                               GetProxyAddress());
                ctx.PublicProxyAddress = GetProxyAddress();
            }
            proxyPort = Helper.GetProxyPort();

            // invalidate cached endpoints
            sourceEndPoint = null;
        }


        public override void Connect(BaseSocket socket, 
                                      string hostname, int destPort)
        {
            Helper.SendRequest(SocksCommand.CONNECT, socket, hostname, destPort);
            Helper.ReadReply(socket);
            destHost = hostname;
            destSocketPort = destPort;
            // A hostname destination is not resolved now; GetRemoteEndPoint resolves destHost on
            // first demand.
            destEndPoint = null;

            proxyHost = Helper.GetProxyHost();
            
            if (ctx.PublicProxyAddress == null)
            {
                if (log.DebugEnabled)
                    log.Debug("Setting public proxy address to " + 
                               GetProxyAddress());
                ctx.PublicProxyAddress = GetProxyAddress();
            }
            proxyPort = Helper.GetProxyPort();

            // invalidate cached endpoints
            sourceEndPoint = null;
        }


        public override void Listen(BaseSocket socket, IPAddress destAddress)
        {
            // Port 0 is sent with BIND; the proxy's own listening port comes back in the first
            // reply.
            Helper.SendRequest(SocksCommand.BIND, socket, destAddress, 0);
            Listen(socket);
        }

        public override void Listen(BaseSocket socket, string destHost)
        {
            Helper.SendRequest(SocksCommand.BIND, socket, destHost, 0);
            Listen(socket);
        }

        public override void Listen(BaseSocket socket)
        {
            // get proxy host/port as before
            log.Debug("Receiving first bind response.");
            // This is the first of the two BIND replies. It carries the address and port the proxy
            // listens on, which the caller advertises to the FTP server.
            Helper.ReadReply(socket);
            proxyHost = ProxyOrPublicHost(Helper.GetProxyHost());
            proxyPort = Helper.GetProxyPort(); 

            // invalidate cached endpoints
            sourceEndPoint = null;

            // invalidate destination host + port
            destHost = null;
            // The destination stays unknown until Accept reads the second BIND reply.
            destSocketPort = -1;
            destEndPoint = null;

            log.Debug("Proxy server is listening on " + 
                       proxyHost + ":" + proxyPort);
        }

        private string ProxyOrPublicHost(string proxyOverride)
        {
            return proxyOverride != null ? proxyOverride : 
                ctx.PublicProxyAddress;
        }

        public override void Accept(BaseSocket socket)
        {
            log.Debug("Receiving second bind response.");
            // This second BIND reply arrives once a peer connects to the proxy. The helper's
            // reported host and port then identify that peer, not the proxy.
            Helper.ReadReply(socket);
            destHost = Helper.GetProxyHost();
            destSocketPort = Helper.GetProxyPort();

            log.Debug("Connection accepted.");
        }

        private ProxyHelperBase Helper
        {
            get 
            { 
                // The negotiator is created once and reused, so the host and port read by the
                // latest ReadReply stay available to the calls that follow.
                if (rules == null)
                    rules = ctx.CreateNegotiator();
                return rules; 
            }
        }

        public SocksContext GetContext()
        {
            return ctx;
        }

        public string GetProxyAddress()
        {
            return proxyHost;
        }

        public int GetProxyPort()
        {
            return proxyPort;
        }
       
        private IPEndPoint Resolve(string address, int port)
        {
            IPAddress ip = null;

            // A literal IP address is parsed directly; only a hostname goes to AddressResolver.
            if (ProxyHelperBase.IsIpAddress(address))
            {
                // avoid possible lengthy DNS lookup
                ip = IPAddress.Parse(address);
            }
            else
            {
                if (log.DebugEnabled)
                    log.Debug("Resolving address " + address + " - " +
                               DateTime.Now);
                ip = AddressResolver.Resolve(address);
            }
            return new IPEndPoint(ip, port);
        }

        /// <summary>
        /// Get the local socket end of a FTP data connection, this is required
        /// for the PORT FTP command
        /// </summary>
        public IPEndPoint GetProxyEndPoint()
        {
            // The cached endpoint is cleared by Connect and Listen, so it is rebuilt from the
            // newest proxyHost and proxyPort.
            if (sourceEndPoint == null)
                sourceEndPoint = Resolve(proxyHost, proxyPort);
            return sourceEndPoint;
        }

        /// <summary>
        /// Get the remote socket end of a FTP connection
        /// </summary>
        public IPEndPoint GetRemoteEndPoint()
        {
            // On the IPAddress Connect path the endpoint is already set; after a hostname Connect,
            // Listen or Accept, it is resolved here from destHost and destSocketPort.
            if (destEndPoint == null)	
                destEndPoint = Resolve(destHost, destSocketPort);
            return destEndPoint;
        }
	}
}
