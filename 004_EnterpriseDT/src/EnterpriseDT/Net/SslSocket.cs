using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Endpoints;
using EnterpriseDT.Mentalis.Security.Ssl;
using EnterpriseDT.Util.Debug;
using Sockets;
using SocketStreams;

namespace EnterpriseDT.Net
{
	/// <summary>
	/// The client end of a connection that can be secured: plain until StartSSL, then TLS with
	/// the settings of the context it was made with, and plain again after ShutdownSSL.
	/// </summary>
	public class SslSocket
	{
		private Socket socket;
		private SslContext context;
		private SecureSocket secure;

		/// <summary>A plain connection over a connected socket; context holds the TLS settings.</summary>
		public SslSocket(Socket socket, SslContext context, ILogTag logTag)
		{
			this.socket = socket;
			this.context = context;
			secure = new SecureSocket(socket, Copy(context, SecureProtocol.None), logTag);
		}

		/// <summary>A copy of the context's settings with another protocol.</summary>
		internal static SslContext Copy(SslContext context, SecureProtocol protocol)
		{
			SslContext copy = new SslContext(protocol, context.Certificate, ConnectionEnd.Client);
			copy.CredentialsVerification = context.CredentialsVerification;
			copy.VerifyCertificate = context.VerifyCertificate;
			copy.VerifyTrustedCertificate = context.VerifyTrustedCertificate;
			copy.ServerCommonName = context.ServerCommonName;
			copy.SecurityFlags = context.SecurityFlags;
			copy.Algorithms = context.Algorithms;
			copy.SendRootCertificate = context.SendRootCertificate;
			copy.CheckCertificateRevocation = context.CheckCertificateRevocation;
			return copy;
		}

		/// <summary>The settings the connection is secured with.</summary>
		public SslContext Context
		{
			get { return context; }
		}

		/// <summary>Runs the TLS handshake (as the client) with the given protocols.</summary>
		public void StartSSL(SecureProtocol protocol)
		{
			secure.StartSsl(Copy(context, protocol));
		}

		/// <summary>Sends the TLS close notification and goes on in plain.</summary>
		public void ShutdownSSL()
		{
			secure.ShutdownSSL(SecureProtocol.None);
		}

		/// <summary>The protocol in use (None while plain).</summary>
		public SecureProtocol Protocol
		{
			get { return secure.Protocol; }
		}

		/// <summary>The server's certificate (null while plain).</summary>
		public RemoteEndpoint RemoteCertificate
		{
			get { return secure.RemoteCertificate; }
		}

		/// <summary>The operating-system socket.</summary>
		public Socket Socket
		{
			get { return socket; }
		}

		/// <summary>True while connected.</summary>
		public bool Connected
		{
			get { return socket.Connected; }
		}

		/// <summary>Bytes received and not yet read (before decryption).</summary>
		public int Available
		{
			get { return socket.Available; }
		}

		/// <summary>Sends all the bytes.</summary>
		public int Send(byte[] buffer, int offset, int size)
		{
			return secure.Send(buffer, offset, size);
		}

		/// <summary>Receives at least one byte, or 0 once the peer has closed.</summary>
		public int Receive(byte[] buffer, int offset, int size)
		{
			return secure.Receive(buffer, offset, size);
		}

		/// <summary>A stream over the connection.</summary>
		public Stream GetStream()
		{
			return new SocketStream(secure, false);
		}

		/// <summary>Starts the orderly closure (close notification, end of sending, peer's close).</summary>
		public IAsyncResult BeginCloseSSLConnection(AsyncCallback callback, object state)
		{
			return secure.BeginClose(callback, state);
		}

		/// <summary>Waits for the orderly closure.</summary>
		public void EndCloseSSLConnection(IAsyncResult asyncResult)
		{
			secure.EndClose(asyncResult);
		}

		/// <summary>Stops sending, receiving or both.</summary>
		public void Shutdown(SocketShutdown how)
		{
			socket.Shutdown(how);
		}

		/// <summary>Closes the socket.</summary>
		public void Close()
		{
			secure.Close();
		}
	}

	/// <summary>
	/// A BaseSocket over an SslSocket, for the data connections of FTPS.
	/// </summary>
	public class SecureSocketWrapper : BaseSocket
	{
		private SslSocket ssl;
		private Stream stream;

		/// <summary>Wraps a connection that can be secured.</summary>
		public SecureSocketWrapper(SslSocket ssl)
		{
			this.ssl = ssl;
		}

		/// <summary>The connection that can be secured.</summary>
		public SslSocket GetSslSocket()
		{
			return ssl;
		}

		public override Socket Socket { get { return ssl.Socket; } }

		public override int Timeout
		{
			get { return ssl.Socket.ReceiveTimeout; }
			set
			{
				ssl.Socket.SendTimeout = value;
				ssl.Socket.ReceiveTimeout = value;
			}
		}

		public override EndPoint LocalEndPoint { get { return ssl.Socket.LocalEndPoint; } }
		public override EndPoint RemoteEndPoint { get { return ssl.Socket.RemoteEndPoint; } }
		public override bool Connected { get { return ssl.Connected; } }
		public override int Available { get { return ssl.Available; } }

		public override void Connect(EndPoint remoteEP, int timeout)
		{
			throw new InvalidOperationException("The socket is already connected");
		}

		public override void Bind(EndPoint localEP)
		{
			throw new InvalidOperationException("The socket is already connected");
		}

		public override void Listen(int backlog)
		{
			throw new InvalidOperationException("The socket is already connected");
		}

		public override BaseSocket Accept(int timeout)
		{
			throw new InvalidOperationException("The socket is already connected");
		}

		public override int Send(byte[] buffer, int offset, int size) { return ssl.Send(buffer, offset, size); }
		public override int Receive(byte[] buffer, int offset, int size) { return ssl.Receive(buffer, offset, size); }
		public override bool Poll(int microSeconds, SelectMode mode) { return ssl.Socket.Poll(microSeconds, mode); }
		public override void Shutdown(SocketShutdown how) { ssl.Shutdown(how); }

		public override Stream GetStream()
		{
			if (stream == null)
				stream = ssl.GetStream();
			return stream;
		}

		public override void Close()
		{
			ssl.Close();
		}
	}
}
