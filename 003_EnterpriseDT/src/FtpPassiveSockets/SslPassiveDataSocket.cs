#region Using directives

using System;
using System.Net.Sockets;
using System.IO;

using EnterpriseDT.Net;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Mentalis.Security.Ssl;

using EnterpriseDT.Util.Debug;

#endregion

namespace FtpPassiveSockets 
{
	/// <summary>
	/// An securable passive data-channel implementation
	/// by an SSL socket.
	/// </summary>
	internal class SslPassiveDataSocket : PassiveFtpDataSocketBase 
	{
		/// <summary>
		/// Logging
		/// </summary>
		private Logger log = Logger.GetLogger("SSLFTPPassiveDataSocket");

		/// <summary>
		/// The secure protocol to be used
		/// </summary>
		private SecureProtocol secureProtocol;

		/// <summary>
		/// The compatibility flags to be used
		/// </summary>
		private SecureFTPCompatibilityFlags compatFlags;

		/// <summary>
		/// Whether to use SSL closure on close of socket
		/// </summary>
		private bool UseSSLClosure;

		/// <summary>
		/// Whether to wait on the closure notification exchange 
		/// or just fire and forget
		/// </summary>
		private bool WaitOnClose;

		/// <summary>
		/// Whether the handshake has been done
		/// </summary>
		private bool handshakeDone;

		/// <summary>
		/// Convenient realtime cast to the data socket
		/// </summary>
		private SslSocket DataSocket
		{
			// The cast requires the wrapped socket to be a SecureSocketWrapper; any other
			// BaseSocket throws InvalidCastException.
			get {return ((SecureSocketWrapper) sock).GetSslSocket();}
		}

		

		#region Override Base Socket methods 

		/// <summary>
		/// Create a secure passive data socket around the given socket.
		/// </summary>
		/// <param name="secureProtocol">passed to constructor</param>
		/// <param name="proxyConnector">handles the connection through proxies</param>
		/// <param name="dataSocket">the socket on which the connections are created</param>
		/// <param name="compatFlags">passed in from the SecureFTPClient</param> 
		internal SslPassiveDataSocket(SecureProtocol secureProtocol, 
			ProxyConnectorBase proxyConnector, BaseSocket dataSocket, 
			SecureFTPCompatibilityFlags compatFlags) 
			: base(proxyConnector, dataSocket)
		{
			this.secureProtocol = secureProtocol;
			this.compatFlags = compatFlags;
			// The compatibility flags disable behaviour, so a clear bit means the closure exchange
			// or the wait is used.
			UseSSLClosure = (compatFlags & SecureFTPCompatibilityFlags.SSLDisableDataClosure) == 0;
			WaitOnClose = (compatFlags & SecureFTPCompatibilityFlags.SSLDisableDataWaitOnClose) == 0;
			handshakeDone = false;
			if (log.DebugEnabled) 
			{
				log.Debug("Created passive data-socket: Protocol={0}, CompatibilityFlags={1}, " +
					"UseSSLClosure={2}, WaitOnClose={3}", 
					secureProtocol, compatFlags, UseSSLClosure, WaitOnClose);
			}
		}

		/// <summary>
		/// Local Streaming SSLSocket
		/// </summary>
		internal override Stream DataStream 
		{
			get 
			{
				/* Stream operations on data socket should 
				 * only take place after completion of SSL 
				 * handshake. 
				 */
				if (secureProtocol != SecureProtocol.None && !handshakeDone)
				{
					log.Debug("Beginning " + secureProtocol + " handshake on passive data-channel");
					DataSocket.StartSSL(this.secureProtocol);
					handshakeDone = true;
					log.Debug("Handshake complete");
				}

				return sock.GetStream();
			}
		}

		/// <summary>nothing to poll</summary>
		internal override bool Poll(int microSeconds, SelectMode mode)
		{
				// Always reports ready, so callers never wait on this socket through Poll.
				return true; // nothing to poll
		}

		/// <summary>bytes available on the data socket</summary>
		internal override int Available
		{
			get 
			{
                return DataSocket.Available;
			}
		}


		/// <summary>close the actual data channel connection</summary>
		override internal void Close() 
		{				
			// Conclude on the closure exchange
			if (DataSocket.Connected)
			{
				log.Debug("Closing passive data-channel.");

				// SSL closure exchange (either blocking or not)
				if (UseSSLClosure) 
				{
					log.Debug("Beginning SSL closure exchange on passive data-channel.");
					// The closure notification is started asynchronously. Without WaitOnClose the
					// result is dropped and the socket may be shut down before the exchange
					// finishes.
					IAsyncResult closeResult = DataSocket.BeginCloseSSLConnection(
						null, null);
					if (WaitOnClose)
					{
						DataSocket.EndCloseSSLConnection(closeResult);
						log.Debug("SSL closure exchange");
					}
					else
					{
						log.Debug("Not waiting for completion of SSL closure exchange.");
					}
				}

				// close the connection forcibly
				if (DataSocket.Connected)
				{
					log.Debug("Closing passive data-channel explicitly");
					DataSocket.Shutdown(SocketShutdown.Both);
					DataSocket.Close();
				}
				log.Debug("Passive data-channel closed");
			}
			else
			{
				log.Debug("Attempt to close unconnected passive data-channel.");
			}
		}

		#endregion	
	}
}
