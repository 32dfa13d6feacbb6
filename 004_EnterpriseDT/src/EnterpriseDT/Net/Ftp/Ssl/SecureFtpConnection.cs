using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using EnterpriseDT.Mentalis.Security.Ssl;
using EnterpriseDT.Net.Proxy;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Util.Socks;
using FtpPassiveSockets;

namespace EnterpriseDT.Net.Ftp.Ssl
{
	/// <summary>
	/// The control connection of an FTPS client: secured from the start (implicit FTPS) or after
	/// AUTH (explicit FTPS), optionally back to plain after CCC; its data connections are secured
	/// once PROT P has been accepted.
	/// </summary>
	internal class SecureFtpConnection : FtpControlConnection
	{
		private Logger log = Logger.GetLogger("SecureFtpConnection");
		private bool implicitMode;
		private SslContext context;
		private SecureFTPCompatibilityFlags compatibilityFlags;
		private SslSocket sslSocket;
		private bool isSecure;
		private bool secureDataChannel;

		internal SecureFtpConnection(bool implicitMode, SocksContext socks, ProxySettings proxySettings,
			SslContext context, string remoteHost, int controlPort, int timeout,
			SecureFTPCompatibilityFlags compatibilityFlags, Encoding encoding, ILogTag logTag)
			: base(socks, proxySettings, remoteHost, controlPort, timeout, encoding, logTag)
		{
			this.implicitMode = implicitMode;
			this.context = context;
			this.compatibilityFlags = compatibilityFlags;
		}

		/// <summary>True once TLS protects the control connection (and until CCC).</summary>
		internal bool IsSecure
		{
			get { return isSecure; }
		}

		/// <summary>The server's certificate.</summary>
		internal SSLFTPCertificate ServerCertificate
		{
			get { return sslSocket.RemoteCertificate == null ? null : new SSLFTPCertificate(sslSocket.RemoteCertificate); }
		}

		protected override Stream CreateControlStream(BaseSocket sock)
		{
			sslSocket = new SslSocket(sock.Socket, context, logTag);
			if (implicitMode)
			{
				log.Debug("Securing the control connection (implicit)");
				sslSocket.StartSSL(context.Protocol);
				isSecure = true;
			}
			return sslSocket.GetStream();
		}

		/// <summary>Starts TLS on the control connection after the server accepted AUTH.</summary>
		internal void MarkSecure()
		{
			log.Debug("Securing the control connection");
			sslSocket.StartSSL(context.Protocol);
			isSecure = true;
		}

		/// <summary>Called before CCC is sent.</summary>
		internal void BeginClearControlChannel()
		{
			log.Debug("Clearing the control connection");
		}

		/// <summary>Called when the server has accepted CCC: the control connection goes on in plain.</summary>
		internal void EndClearControlChannel()
		{
			sslSocket.ShutdownSSL();
			isSecure = false;
		}

		/// <summary>Whether data connections are secured (PROT P) or not (PROT C).</summary>
		internal void SetSecureDataChannel(bool secure)
		{
			secureDataChannel = secure;
		}

		protected override FTPDataSocket NewPassiveDataSocket(BaseSocket sock)
		{
			if (!secureDataChannel)
				return base.NewPassiveDataSocket(sock);
			SecureSocketWrapper wrapper = new SecureSocketWrapper(new SslSocket(sock.Socket, context, logTag));
			wrapper.Timeout = timeout;
			return new SslPassiveDataSocket(context.Protocol, proxyConnector, wrapper, compatibilityFlags);
		}

		protected override FTPActiveDataSocket NewActiveDataSocket(BaseSocket listener)
		{
			if (!secureDataChannel)
				return base.NewActiveDataSocket(listener);
			return new SslActiveDataSocket(listener, context, logTag, compatibilityFlags);
		}
	}

	/// <summary>
	/// A secured active data connection: the server connects and the client runs the TLS
	/// handshake on the accepted connection.
	/// </summary>
	internal class SslActiveDataSocket : FTPActiveDataSocket
	{
		private SslContext context;
		private ILogTag logTag;
		private SecureFTPCompatibilityFlags compatibilityFlags;

		internal SslActiveDataSocket(BaseSocket listener, SslContext context, ILogTag logTag, SecureFTPCompatibilityFlags compatibilityFlags)
			: base(listener)
		{
			this.context = context;
			this.logTag = logTag;
			this.compatibilityFlags = compatibilityFlags;
		}

		internal override void AcceptConnection()
		{
			if (dataConnection == null)
			{
				base.AcceptConnection();
				SslSocket ssl = new SslSocket(dataConnection.Socket, context, logTag);
				dataConnection = new SecureSocketWrapper(ssl);
				dataConnection.Timeout = timeout;
				ssl.StartSSL(context.Protocol);
			}
		}

		internal override void Close()
		{
			SecureSocketWrapper wrapper = dataConnection as SecureSocketWrapper;
			if (wrapper != null && wrapper.Connected && (compatibilityFlags & SecureFTPCompatibilityFlags.SSLDisableDataClosure) == 0)
			{
				try
				{
					IAsyncResult closing = wrapper.GetSslSocket().BeginCloseSSLConnection(null, null);
					if ((compatibilityFlags & SecureFTPCompatibilityFlags.SSLDisableDataWaitOnClose) == 0)
						wrapper.GetSslSocket().EndCloseSSLConnection(closing);
				}
				catch (Exception)
				{
					// The connection is closed below in any case.
				}
			}
			base.Close();
		}
	}
}
