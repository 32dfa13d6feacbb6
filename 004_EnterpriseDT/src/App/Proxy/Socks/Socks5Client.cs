/*
 * Speaks the client side of SOCKS5 on a socket that is already connected to the proxy. Each
 * SendRequest first runs the method-selection handshake and then the authentication exchange of
 * the chosen method, and only then writes the command request. The request carries an IPv4, IPv6
 * or domain-name address and the port. ReadReply later parses the proxy's reply into the host and
 * proxyPort fields inherited from ProxyHelperBase, which the connector reads back through the
 * helper. The offered methods come from the shared Socks5Context, so changing its AuthMethods
 * changes what every later handshake offers.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using EnterpriseDT.Net;
using EnterpriseDT.Net.Proxy;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Util.Socks;

namespace App.Proxy.Socks
{
    /// <summary>
    /// Implementation of the proxy helper for the SOCKS version 5 protocol
    /// (RFC 1928). Performs the method negotiation, builds the command
    /// requests and reads the proxy server's replies.
    /// </summary>
    internal class Socks5Client : ProxyHelperBase
    {
        private static readonly Logger log = Logger.GetLogger("Socks5Helper");

        /// <summary>
        /// The current connection context
        /// </summary>
        private Socks5Context ctx;

        /// <summary>
        /// Constructs an instance
        /// </summary>
        /// <param name="ctx">context from which we take the AuthMethods</param>
        internal Socks5Client(Socks5Context ctx)
        {
            this.ctx = ctx;
        }

        internal override void SendRequest(SocksCommand cmd, BaseSocket socket, 
                                        IPAddress ip, int port)
        {
            // check IPV4 or V6
            bool ipv4 = true;

            // Only InterNetwork and InterNetworkV6 addresses are accepted. The check compares the
            // enum names as strings, which match between AddressFamily and ProtocolFamily.
            if (ip.AddressFamily.ToString()!=
                System.Net.Sockets.ProtocolFamily.InterNetwork.ToString() && 
                ip.AddressFamily.ToString()!=
                System.Net.Sockets.ProtocolFamily.InterNetworkV6.ToString())
                throw new SocksException("Invalid IPAddress type, {0}.", 
                                          ip.AddressFamily);
        
            ipv4 = (ip.AddressFamily.ToString()==
                        System.Net.Sockets.ProtocolFamily.InterNetwork.ToString());
            // The handshake must finish before the request bytes are written, because the proxy
            // expects method selection and authentication first on the stream.
            AuthenticateWithProxyServer(socket);
            byte[] addr = ip.GetAddressBytes();
            log.Debug("Building SOCKS request:");

            log.Debug("  Version      = 5");
            log.Debug("  Command      = " + cmd);
            log.Debug("  Address type = " + (ipv4 ? "IPV4" : "IPV6"));
            log.Debug("  Address       = " + ProxyHelperBase.FormatAddress(addr));
            log.Debug("  Port          = " + port);

            int count = ipv4 ? 4 : 16;
            // The layout is version, command, reserved, address type, address bytes, then two port
            // bytes. An IPv4 request is 4+4+2 = 10 bytes and an IPv6 request is 4+16+2 = 22 bytes.
            byte[] buf = new byte[4 + count + 2];

            // message version
            buf[0] = 5;

            //command
            buf[1] = (byte)cmd;

            // reserved must be zero
            buf[2] = 0;

            // 1 = IPV4 address, 4 = IPV6
            buf[3] = (byte)(ipv4 ? 1 : 4);

            Array.Copy(addr, 0, buf, 4, count);
            buf[4 + count] = 
                ProxyHelperBase.HI_PORT(port);
            buf[4 + count + 1] = 
                ProxyHelperBase.LO_PORT(port);

            // send request
            log.Debug("Sending request:");
            ProxyHelperBase.HexDump(log, "  ", buf);
            socket.Send(buf);
        }


        internal override void SendRequest(SocksCommand cmd, BaseSocket socket, 
                                        string hostname, int port)
        {
            // The name's length is stored in the single byte buf[4], so 255 characters is the
            // largest length that fits.
            if (hostname.Length >= 256)
                throw new SocksException("SOCKS5 Address too long - maximum {0} " + 
                                         "characters.", 256);

            AuthenticateWithProxyServer(socket);

            log.Debug("Building SOCKS request:");
            log.Debug("  Version      = 5");
            log.Debug("  Command      = " + cmd);
            log.Debug("  Address type = Domain name");
            log.Debug("  Address       = " + hostname);
            log.Debug("  Port          = " + port);

            // The buffer holds the four header bytes, one length byte, the name and two port
            // bytes. A 10-character hostname gives a 17-byte request, with the port at offsets 15
            // and 16.
            byte[] buf = new byte[4 + 1 + 
                                                   hostname.Length + 2];

            // message version
            buf[0] = 5;

            //command
            buf[1] = (byte)cmd;

            // reserved must be zero
            buf[2] = 0;

            // 3 = domain name
            buf[3] = 3;

            // length of hostname
            buf[4] = (byte)hostname.Length;

            // encode chars 
            byte[] chars = ProxyHelperBase.GetBytes(hostname);
            Array.Copy(chars, 0, buf, 5, chars.Length);
            buf[5 + hostname.Length] = ProxyHelperBase.HI_PORT(port);
            buf[5 + hostname.Length + 1] = ProxyHelperBase.LO_PORT(port);

            // send request
            log.Debug("Sending request:");
            ProxyHelperBase.HexDump(log, "  ", buf);
            socket.Send(buf);
        }

        private void AuthenticateWithProxyServer(BaseSocket socket)
        {
            // check we have authentication methods
            if (ctx.AuthMethods.Count==0)
            {
                // The socket is closed before throwing, so no further negotiation can run on it.
                socket.Close();
                throw new SocksException("No SOCKS5 authentication methods defined.");
            }
            // The method count is sent in one byte, req[1], so at most 255 methods can be offered.
            if (ctx.AuthMethods.Count >= 256)
            {
                socket.Close();
                throw new SocksException("Too many SOCKS5 authentication methods - " +
                                         "max {0}.", 256);
            }

            log.Debug("SOCKS 5 Authentication Methods:");

            // create the request buffer
            byte[] req = new byte[2 + ctx.AuthMethods.Count];
                        
            // version
            req[0] = 5;

            // number of methods
            req[1] = (byte)ctx.AuthMethods.Count;

            // add each method to the array
            int i = 0;
            // Method codes follow the enumeration order of AuthMethods. Two methods give a 4-byte
            // request: 5, 2, code1, code2.
            foreach (Socks5AuthMethod method in ctx.AuthMethods)
            {
                log.Debug(method.ToString());
                req[2 + i] = method.Code;
                i++;
            }

            // send request
            log.Debug("Sending SOCKS5 handshake request:");
            ProxyHelperBase.HexDump(log, "  ", req);
            socket.Send(req);

            // read the response
            byte[] response = new byte[2];
            // The selection reply is two bytes: a version byte that must be 5, and the chosen
            // method code. A code of 0xFF means no offered method was acceptable.
            socket.Receive(response);
            log.Debug("Response SOCKS5 handshake received:");
            ProxyHelperBase.HexDump(log, "  ", response);

            if (response[0] != 5 || response[1] == (byte)0xFF)
                throw new SocksException("Version 5 SOCKS rejected.");

            // determine which is chosen
            byte methodCode = response[1];
            // The proxy may only pick a code that was offered. Otherwise the socket is closed and
            // the handshake aborts.
            if (!ctx.AuthMethods.ContainsCode(methodCode))
            {
                socket.Close();
                throw new SocksException("Error: Invalid authentication method " + 
                                          "selected by SOCKS5 server.");
            }

            // log selected method and call its authenticate method
            log.Debug("Selected authentication method = " + 
                       ctx.AuthMethods.GetByCode(methodCode));
            // The selected method runs its own sub-negotiation on the same socket, and it must
            // finish before the command request is sent.
            ctx.AuthMethods.GetByCode(methodCode).Authenticate(socket);
        }

        internal override void ReadReply(BaseSocket socket)
        {
            // Get the first four bytes before we know the rest of the
            // length
            byte[] resp1 = new byte[4];
            // The first four reply bytes are version, reply code, reserved and address type. The
            // address type decides how many bytes are read next.
            socket.Receive(resp1);

            // we can now show the response received
            log.Debug("SOCKS5 Response received (1):");
            ProxyHelperBase.HexDump(log, "  ", resp1);

            // check version
            if (resp1[0] != 5) 
                throw new SocksException("Version 5 SOCKS rejected.");

            // check response code
            if (resp1[1] != 0)
            {
                string msg = null;
                // Any nonzero reply code ends the request. Codes 1 to 8 map to fixed messages,
                // other codes give "Unknown error", and the socket is closed before the exception
                // is raised.
                switch (resp1[1])
                {
                    case 1:
                        msg = "General SOCKS server failure";
                        break;
                    case 2:
                        msg = "Connection not allowed by ruleset";
                        break;
                    case 3:
                        msg = "Network unreachable";
                        break;
                    case 4:
                        msg = "Host unreachable";
                        break;
                    case 5:
                        msg = "Connection refused";
                        break;
                    case 6:
                        msg = "TTL expired";
                        break;
                    case 7:
                        msg = "Command not supported";
                        break;
                    case 8:
                        msg = "Address type not supported";
                        break;
                    default:
                        msg = "Unknown error";
                        break;
                }

                socket.Close();
                throw new SocksException(msg);
            }

            // get address in string format
            switch (resp1[3])
            {
                case 1:
                    byte[] ipv4 = new byte[4];
                    socket.Receive(ipv4);
                    log.Debug("SOCKS5 Response received (2):");
                    ProxyHelperBase.HexDump(log, "  ", ipv4);
                    StringBuilder ipv4Str = new StringBuilder();
                    foreach (byte b in ipv4)
                    {
                        if (ipv4Str.Length > 0) ipv4Str.Append(".");
                        ipv4Str.Append((int)b);
                    }
                    this.host = ipv4Str.ToString();
                    break;
                case 3:
                    // length
                    byte[] lenResp = new byte[1];
                    // For the domain-name type, a length byte comes first and exactly that many
                    // name bytes follow.
                    socket.Receive(lenResp);
                    log.Debug("SOCKS5 Response received (2a):");
                    ProxyHelperBase.HexDump(log, "  ", lenResp);

                    // domain name
                    byte[] hostResp = new byte[lenResp[0]];
                    socket.Receive(hostResp);
                    log.Debug("SOCKS5 Response received (2b):");
                    ProxyHelperBase.HexDump(log, "  ", hostResp);
                    StringBuilder domainSockStr = new StringBuilder();
                    foreach (byte b in hostResp)
                    {
                        // Each byte is cast directly to a char, so only single-byte characters
                        // come through unchanged.
                        domainSockStr.Append((char)b);
                    }
                    this.host = domainSockStr.ToString();
                    break;
                case 4:
                    byte[] ipv6 = new byte[16];
                    socket.Receive(ipv6);
                    log.Debug("SOCKS5 Response received (2):");
                    ProxyHelperBase.HexDump(log, "  ", ipv6);
                    // convert to integer
                    StringBuilder ipv6Str = new StringBuilder();
                    // The 16 bytes are combined pairwise by WORD into eight groups. Each group is
                    // written in uppercase hex without leading zeros, and zero runs are not
                    // shortened to "::".
                    for (int i=0; i<8; i++)
                    {
                        int word = ProxyHelperBase.WORD(ipv6[i*2], ipv6[i*2+1]);
                        if (i > 0) ipv6Str.Append(":");
                        ipv6Str.Append(word.ToString("X"));
                    }
                    this.host = ipv6Str.ToString();
                    break;
            }

            // "0.0.0.0" is a bind with no connection attempt, so basically
            // a way of getting the port allocated before the client sends 
            // the ACCEPT. We get back the port allocated, but not the 
            // address, so we must use the proxy server, so we just null the 
            // address
            if (host == "0.0.0.0")
                host = null;

            // get port
            byte[] portResp = new byte[2];
            // The two port bytes follow the address regardless of its type, and WORD combines them
            // into proxyPort.
            socket.Receive(portResp);
            log.Debug("SOCKS5 Response received (3):");
            ProxyHelperBase.HexDump(log, "  ", portResp);
            this.proxyPort = ProxyHelperBase.WORD(portResp[0], portResp[1]);

            log.Debug("Binding address is " + host + " " + proxyPort);
        }
    }
}
