using System;
using System.IO;
using System.Net;
using EnterpriseDT.Net;
using EnterpriseDT.Net.Proxy;
using EnterpriseDT.Net.Proxy.Http;
using EnterpriseDT.Util.Debug;

namespace App.Proxy.Connectors
{
    /// <summary>
    /// Connects through an HTTP proxy: CONNECT host:port (with basic authentication when the
    /// settings hold a user name) turns the connection to the proxy into a tunnel to the
    /// destination. A proxy of this kind cannot accept connections for the client.
    /// </summary>
    internal class HttpProxyConnector : ProxyConnectorBase
    {
        private static readonly Logger log = Logger.GetLogger("HttpProxyConnector");

        public HttpProxyConnector(ProxySettings settings) : base(settings)
        {
        }

        public override void Connect(BaseSocket socket, IPAddress destAddress, int destPort)
        {
            Connect(socket, destAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6
                ? "[" + destAddress + "]" : destAddress.ToString(), destPort);
        }

        public override void Connect(BaseSocket socket, string hostname, int destPort)
        {
            HttpRequest request = new HttpRequest();
            string target = hostname + ":" + destPort;
            request.SetHeaderBegin("CONNECT " + target + " HTTP/1.1");
            request.SetHeaderField("Host", target);
            if (Settings.UserName != null && Settings.UserName.Length > 0)
                request.SetBasicAuthentication(Settings.UserName, Settings.Password ?? "");
            log.Debug("Sending CONNECT " + target);
            socket.Send(request.ToByteArray());
            HttpHeader reply = HttpHeader.Read(socket);
            log.Debug("Proxy replied: " + reply.GetHeaderBegin());
            if (reply.GetStatusCode() != 200)
            {
                socket.Close();
                throw new IOException("The HTTP proxy refused to connect to " + target + ": " + reply.GetHeaderBegin());
            }
            destHost = hostname;
            destSocketPort = destPort;
        }

        public override void Listen(BaseSocket socket, IPAddress destAddress)
        {
            Listen(socket);
        }

        public override void Listen(BaseSocket socket, string destHost)
        {
            Listen(socket);
        }

        public override void Listen(BaseSocket socket)
        {
            throw new IOException("An HTTP proxy cannot accept connections: use passive mode");
        }

        public override void Accept(BaseSocket socket)
        {
            Listen(socket);
        }
    }
}
