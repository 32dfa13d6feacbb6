#region Using directives

using System.IO;
using System.Net.Sockets;


using EnterpriseDT.Net;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Util.Debug;

#endregion

namespace FtpActiveSockets 
{
	/// <summary>
	/// An FTP active data socket that can route the data connection
	/// through a SOCKS server by means of a proxy connector.
	///
	/// <P>This class is derived from FTPActiveDataSocket overriding the
	/// accept method to route the socket through a SOCKS server.</P>
	/// </summary>
	internal class ActiveFtpDataSocket : FTPActiveDataSocket
	{
		/// <summary>
		/// Logging
		/// </summary>
		private Logger log = Logger.GetLogger("ExFTPActiveDataSocket");

		/// <summary>
		/// The SOCKS proxy connector
		/// </summary>
		private ProxyConnectorBase proxyConnector;

		/// <summary>
		/// Constructor 
		/// </summary>
		/// <param name="proxyConnector">handles the connection through proxies</param>
		/// <param name="sock">listen socket</param>
		internal ActiveFtpDataSocket(ProxyConnectorBase proxyConnector, BaseSocket sock) 
			: base(sock) 
		{
			this.proxyConnector = proxyConnector;
			if (log.DebugEnabled) {
				log.Debug(string.Format("Created active data-socket: ProxyConnector={0}",
					proxyConnector));
			}
		}

		/// <summary>Access the data-channel (if necessary waits for a new
		/// connection on the listen socket)</summary>
		internal override void AcceptConnection() 
		{			
			// The connection is accepted only once; later calls reuse the established
			// dataConnection.
			if (dataConnection == null) 
			{
				if (proxyConnector == null)
				{
					log.Debug("Awaiting a direct connection on active data-channel.");
					// Accept returns null when nothing connects within the timeout, which is
					// turned into an IOException below.
					dataConnection = sock.Accept(timeout);
					if (dataConnection == null) {
						throw new IOException("Failed to accept a connection on active data-channel");							
					}

					log.Debug("Direct connection on active data-channel established.");

					// prepare for data channel action
					PrepareDataConnection(dataConnection, timeout);
				}
				else
				{
					// accept a connection via the proxy
					log.Debug("Awaiting a connection via SOCKS server on active data-channel.");
					// On the proxy path the SOCKS server makes the connection, so the listen
					// socket itself becomes the data connection and no separate Accept or
					// PrepareDataConnection call is made.
					proxyConnector.Accept(sock);

					// information logging
					log.Debug("Connection via SOCKS server on active data-channel established.");

					// the proxy connection process has terminated with the 
					// local listen socket connected to the active data-channel
					dataConnection = sock;
				}
			}
		}
	}
}
