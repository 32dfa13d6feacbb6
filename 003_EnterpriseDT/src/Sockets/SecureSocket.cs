using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using CertificateValidation;
using Chains;
using EnterpriseDT.Mentalis.Security.Certificates;
using EnterpriseDT.Mentalis.Security.Ssl;
using EnterpriseDT.Mentalis.Security.Ssl.Shared;
using EnterpriseDT.Util.Debug;
using Endpoints;
using Errors;
using States;

namespace Sockets
{
	/// <summary>
	/// A connected socket that carries plain data until TLS is started on it, and plain data again
	/// once TLS is shut down. The TLS work is done by the platform's SslStream; a context whose
	/// protocol is not None starts the handshake at once. Asynchronous calls run in the order they
	/// are made, after any handshake in progress, so a send or receive issued while the handshake
	/// runs waits for it.
	/// </summary>
	public class SecureSocket
	{
		private static Logger log = Logger.GetLogger("SecureSocket");

		/// <summary>Content type and major version of a TLS alert record.</summary>
		private const byte AlertRecord = 21, RecordMajorVersion = 3;

		private readonly Socket socket;
		private readonly NetworkStream plainStream;
		private readonly ILogTag logTag;
		private readonly object sync = new object();
		private SslContext context;
		private SslStream sslStream;
		private Task handshake = Task.FromResult(0);
		private Task lastSend = Task.FromResult(0);
		private Task lastReceive = Task.FromResult(0);
		private bool plainSends;
		private bool closeNotifySent;
		private bool peerCloseNotifyPending;
		private byte[] pending = new byte[0];
		private int pendingOffset;
		private RemoteEndpoint remoteCertificate;
		private CertificateChain remoteChain;
		private bool rejected;

		/// <summary>
		/// Mono's TLS sends no close notification when a stream is shut down unless its default
		/// settings ask for one, and only an internal property of those settings does. CCC and the
		/// end of a protected data transfer depend on the notification, so it is asked for here;
		/// elsewhere the settings type does not exist and nothing changes.
		/// </summary>
		static SecureSocket()
		{
			Type settings = Type.GetType("Mono.Security.Interface.MonoTlsSettings, Mono.Security, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756");
			PropertyInfo sendCloseNotify = settings == null ? null
				: settings.GetProperty("SendCloseNotify", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (sendCloseNotify != null)
				sendCloseNotify.SetValue(settings.GetProperty("DefaultSettings").GetValue(null, null), true, null);
		}

		public event SocketTransferEventDelegate OnBytesReceived;
		public event SocketTransferEventDelegate OnBytesSent;

		/// <summary>
		/// Wraps a connected socket. With a protocol in the context the handshake starts at once,
		/// so the first byte sent is already protected.
		/// </summary>
		public SecureSocket(Socket socket, SslContext context, ILogTag logTag)
		{
			this.socket = socket;
			this.logTag = logTag;
			this.context = context;
			plainStream = new NetworkStream(socket, false);
			if (context.ResolveHostName)
				LogHostName();
			if (context.Protocol != SecureProtocol.None)
				StartSsl(context);
		}

		public EndPoint LocalEndPoint
		{
			get { return socket.LocalEndPoint; }
		}

		public EndPoint RemoteEndPoint
		{
			get { return socket.RemoteEndPoint; }
		}

		public IPAddress GetLocalAddress()
		{
			return ((IPEndPoint)socket.LocalEndPoint).Address;
		}

		/// <summary>
		/// The protocol in use: None on a plain socket, the negotiated version once the handshake
		/// is done, and the versions asked for while it runs.
		/// </summary>
		public SecureProtocol Protocol
		{
			get
			{
				lock (sync)
				{
					if (sslStream == null)
						return SecureProtocol.None;
					if (!handshake.IsCompleted || handshake.IsFaulted)
						return context.Protocol;
					return ToSecureProtocol(sslStream.SslProtocol);
				}
			}
		}

		/// <summary>
		/// The certificate the peer presented, or null.
		/// </summary>
		public RemoteEndpoint RemoteCertificate
		{
			get { WaitHandshake(); return remoteCertificate; }
		}

		/// <summary>
		/// Starts TLS on the socket with the given context. A server's handshake runs in the
		/// background and the next send or receive waits for it; a client waits for it here and
		/// throws when it fails.
		/// </summary>
		public void StartSsl(SslContext context)
		{
			lock (sync)
			{
				this.context = context;
				plainSends = false;
				closeNotifySent = false;
				rejected = false;
				sslStream = new SslStream(plainStream, true, ValidateRemoteCertificate);
				SslStream ssl = sslStream;
				SslContext ctx = context;
				Task previous = Task.WhenAll(lastSend, lastReceive);
				handshake = previous.ContinueWith(t => Authenticate(ssl, ctx), TaskScheduler.Default).Unwrap();
				lastSend = handshake;
				lastReceive = handshake;
			}
			if (context.ConnectionEnd == ConnectionEnd.Client)
				WaitHandshake();
		}

		/// <summary>
		/// Turning secure mode off sends the TLS close notification, after which sends go out in
		/// plain while the protocol stays set until ShutdownSSL; turning it on again sends
		/// through TLS.
		/// </summary>
		public void SetSecureMode(bool secure)
		{
			if (!secure)
				SendCloseNotify();
			lock (sync)
				plainSends = !secure;
		}

		/// <summary>
		/// Leaves TLS for the given protocol (None): sends the close notification if it has not
		/// gone yet, and drops the peer's close notification from the front of the plain data that
		/// follows.
		/// </summary>
		public void ShutdownSSL(SecureProtocol protocol)
		{
			SendCloseNotify();
			lock (sync)
			{
				if (sslStream != null)
					peerCloseNotifyPending = true;
				sslStream = null;
				plainSends = false;
				context = new SslContext(protocol);
			}
		}

		public IAsyncResult BeginSend(byte[] buffer, int offset, int size, SocketFlags flags, AsyncCallback callback, object state)
		{
			return ToAsyncResult(QueueSend(buffer, offset, size), callback, state);
		}

		public int EndSend(IAsyncResult asyncResult)
		{
			return ((Task<int>)asyncResult).GetAwaiter().GetResult();
		}

		public IAsyncResult BeginReceive(byte[] buffer, int offset, int size, SocketFlags flags, AsyncCallback callback, object state)
		{
			return ToAsyncResult(QueueReceive(buffer, offset, size), callback, state);
		}

		public int EndReceive(IAsyncResult asyncResult)
		{
			return ((Task<int>)asyncResult).GetAwaiter().GetResult();
		}

		/// <summary>
		/// Sends every byte; a send timeout set on the socket applies.
		/// </summary>
		public int Send(byte[] buffer, int offset, int size)
		{
			return Wait(QueueSend(buffer, offset, size), socket.SendTimeout);
		}

		/// <summary>
		/// Receives at least one byte, or 0 once the peer has closed; a receive timeout set on the
		/// socket applies.
		/// </summary>
		public int Receive(byte[] buffer, int offset, int size)
		{
			return Wait(QueueReceive(buffer, offset, size), socket.ReceiveTimeout);
		}

		/// <summary>
		/// Closes the connection in order, waiting at most the socket's receive timeout (5 seconds
		/// when it has none) for the peer.
		/// </summary>
		public IAsyncResult BeginClose(AsyncCallback callback, object state)
		{
			return BeginClose(socket.ReceiveTimeout > 0 ? socket.ReceiveTimeout : 5000, callback, state);
		}

		/// <summary>
		/// Closes the connection in order: the TLS close notification, the end of sending, then up
		/// to timeout milliseconds for the peer to close. The socket is closed in every case;
		/// EndClose throws when the peer did not close in time or the closure failed.
		/// </summary>
		public IAsyncResult BeginClose(int timeout, AsyncCallback callback, object state)
		{
			return ToAsyncResult(CloseInOrder(timeout), callback, state);
		}

		public void EndClose(IAsyncResult asyncResult)
		{
			((Task<int>)asyncResult).GetAwaiter().GetResult();
		}

		public void Close()
		{
			try
			{
				socket.Close();
			}
			catch (Exception e)
			{
				log.Debug("Close failed: {0}", e.Message);
			}
		}

		private async Task Authenticate(SslStream ssl, SslContext ctx)
		{
			try
			{
				if (ctx.ConnectionEnd == ConnectionEnd.Server)
				{
					RemoteEndpoint certificate = ctx.GetServerCertificate();
					if (certificate == null)
						throw new SslException(ConnectionState.HandshakeFailure, "No server certificate");
					await ssl.AuthenticateAsServerAsync(certificate.AsX509Certificate(),
						(ctx.SecurityFlags & SecurityFlags.MutualAuthentication) != 0,
						ctx.GetSslProtocols(), ctx.CheckCertificateRevocation).ConfigureAwait(false);
				}
				else
				{
					X509CertificateCollection own = new X509CertificateCollection();
					if (ctx.Certificate != null)
						own.Add(ctx.Certificate.AsX509Certificate());
					string host = ctx.ServerCommonName != null ? ctx.ServerCommonName : ((IPEndPoint)socket.RemoteEndPoint).Address.ToString();
					await ssl.AuthenticateAsClientAsync(host, own, ctx.GetSslProtocols(), ctx.CheckCertificateRevocation).ConfigureAwait(false);
				}
				log.Debug("Secured with {0}", ssl.SslProtocol);
			}
			catch (Exception e)
			{
				// Nothing can follow a failed handshake, so the peer is told at once.
				try
				{
					socket.Shutdown(SocketShutdown.Both);
				}
				catch (Exception)
				{
				}
				if (rejected)
					throw new SslHandshakeException(ConnectionState.BadCertificate, "The peer's certificate was rejected", remoteChain);
				if (e is AuthenticationException)
					throw new SslException(e, ConnectionState.HandshakeFailure, "The TLS handshake failed: " + e.Message);
				throw;
			}
		}

		private bool ValidateRemoteCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
		{
			remoteCertificate = certificate == null ? null : new RemoteEndpoint(new X509Certificate2(certificate));
			remoteChain = new CertificateChain(chain, remoteCertificate);
			bool valid = Verify(errors, chain);
			rejected = !valid;
			if (!valid)
				log.Warn("Rejected the peer's certificate: {0}", errors);
			return valid;
		}

		private bool Verify(SslPolicyErrors errors, X509Chain chain)
		{
			SslContext ctx = context;
			bool server = ctx.ConnectionEnd == ConnectionEnd.Server;
			if (server && (ctx.SecurityFlags & SecurityFlags.MutualAuthentication) == 0)
				return true;
			if (ctx.CredentialsVerification == CredentialVerification.None)
				return true;
			if (remoteCertificate == null)
				return false;
			if (ctx.VerifyTrustedCertificate != null && ctx.VerifyTrustedCertificate.Equals(remoteCertificate))
				return true;
			CertificateStatus status = GetStatus(errors, chain);
			switch (ctx.CredentialsVerification)
			{
				case CredentialVerification.AutoWithoutCName:
					return status == CertificateStatus.ValidCertificate || status == CertificateStatus.CNNotMatch;
				case CredentialVerification.Manual:
					ValidationError verification = new ValidationError(status == CertificateStatus.ValidCertificate);
					if (ctx.VerifyCertificate != null)
						ctx.VerifyCertificate(this, remoteCertificate, remoteChain, verification, status);
					return verification.IsApproved;
				default:
					return status == CertificateStatus.ValidCertificate;
			}
		}

		/// <summary>
		/// The first fault the platform found, as a certificate status.
		/// </summary>
		private static CertificateStatus GetStatus(SslPolicyErrors errors, X509Chain chain)
		{
			if ((errors & SslPolicyErrors.RemoteCertificateChainErrors) != 0 && chain != null)
			{
				foreach (X509ChainStatus element in chain.ChainStatus)
				{
					switch (element.Status)
					{
						case X509ChainStatusFlags.NoError:
							continue;
						case X509ChainStatusFlags.NotTimeValid:
							return CertificateStatus.Expired;
						case X509ChainStatusFlags.Revoked:
							return CertificateStatus.Revoked;
						case X509ChainStatusFlags.RevocationStatusUnknown:
						case X509ChainStatusFlags.OfflineRevocation:
							return CertificateStatus.RevocationFailure;
						case X509ChainStatusFlags.NotSignatureValid:
							return CertificateStatus.InvalidSignature;
						case X509ChainStatusFlags.NotValidForUsage:
							return CertificateStatus.WrongUsage;
						case X509ChainStatusFlags.PartialChain:
							return CertificateStatus.Chaining;
						default:
							return CertificateStatus.UntrustedRoot;
					}
				}
				return CertificateStatus.UntrustedRoot;
			}
			if ((errors & SslPolicyErrors.RemoteCertificateNameMismatch) != 0)
				return CertificateStatus.CNNotMatch;
			return errors == SslPolicyErrors.None ? CertificateStatus.ValidCertificate : CertificateStatus.UntrustedRoot;
		}

		private void WaitHandshake()
		{
			Task task;
			lock (sync)
				task = handshake;
			Wait(task, socket.ReceiveTimeout);
		}

		private void SendCloseNotify()
		{
			Task task;
			lock (sync)
			{
				if (sslStream == null || closeNotifySent)
					return;
				closeNotifySent = true;
				SslStream ssl = sslStream;
				Task shook = handshake;
				task = lastSend.ContinueWith(async t =>
				{
					await shook.ConfigureAwait(false);
					await ssl.ShutdownAsync().ConfigureAwait(false);
				}, TaskScheduler.Default).Unwrap();
				lastSend = task;
			}
			Wait(task, socket.SendTimeout);
		}

		private Task<int> QueueSend(byte[] buffer, int offset, int size)
		{
			lock (sync)
			{
				Stream stream = sslStream != null && !plainSends ? (Stream)sslStream : plainStream;
				Task shook = handshake;
				Task<int> task = lastSend.ContinueWith(async t =>
				{
					if (stream != plainStream)
						await shook.ConfigureAwait(false);
					await stream.WriteAsync(buffer, offset, size).ConfigureAwait(false);
					await stream.FlushAsync().ConfigureAwait(false);
					Raise(OnBytesSent, size);
					return size;
				}, TaskScheduler.Default).Unwrap();
				lastSend = task;
				return task;
			}
		}

		private Task<int> QueueReceive(byte[] buffer, int offset, int size)
		{
			lock (sync)
			{
				SslStream ssl = sslStream;
				Task shook = handshake;
				Task<int> task = lastReceive.ContinueWith(async t =>
				{
					if (ssl != null)
						await shook.ConfigureAwait(false);
					int n = ssl != null ? await ssl.ReadAsync(buffer, offset, size).ConfigureAwait(false)
						: await ReceivePlain(buffer, offset, size).ConfigureAwait(false);
					Raise(OnBytesReceived, n);
					return n;
				}, TaskScheduler.Default).Unwrap();
				lastReceive = task;
				return task;
			}
		}

		/// <summary>
		/// Reads plain data. After TLS is left, a close notification that the peer sends at the
		/// front of its plain data is dropped: a record is taken for one when its first bytes are
		/// those of a TLS alert.
		/// </summary>
		private async Task<int> ReceivePlain(byte[] buffer, int offset, int size)
		{
			if (peerCloseNotifyPending)
			{
				peerCloseNotifyPending = false;
				if (!await Fill(1).ConfigureAwait(false))
					return 0;
				if (pending[pendingOffset] == AlertRecord && await Fill(5).ConfigureAwait(false)
					&& pending[pendingOffset + 1] == RecordMajorVersion)
				{
					int length = 5 + (pending[pendingOffset + 3] << 8) + pending[pendingOffset + 4];
					if (!await Fill(length).ConfigureAwait(false))
						return 0;
					pendingOffset += length;
					log.Debug("Dropped the peer's TLS close notification");
				}
			}
			int available = pending.Length - pendingOffset;
			if (available > 0)
			{
				int n = Math.Min(available, size);
				Buffer.BlockCopy(pending, pendingOffset, buffer, offset, n);
				pendingOffset += n;
				return n;
			}
			return await plainStream.ReadAsync(buffer, offset, size).ConfigureAwait(false);
		}

		/// <summary>
		/// Reads until at least count bytes are held back in the pending buffer; false at the end
		/// of the stream.
		/// </summary>
		private async Task<bool> Fill(int count)
		{
			while (pending.Length - pendingOffset < count)
			{
				byte[] chunk = new byte[4096];
				int n = await plainStream.ReadAsync(chunk, 0, chunk.Length).ConfigureAwait(false);
				if (n == 0)
					return false;
				byte[] joined = new byte[pending.Length - pendingOffset + n];
				Buffer.BlockCopy(pending, pendingOffset, joined, 0, pending.Length - pendingOffset);
				Buffer.BlockCopy(chunk, 0, joined, pending.Length - pendingOffset, n);
				pending = joined;
				pendingOffset = 0;
			}
			return true;
		}

		private Task<int> CloseInOrder(int timeout)
		{
			Task sent;
			lock (sync)
				sent = lastSend;
			Task<int> closed = sent.ContinueWith(async t =>
			{
				SendCloseNotify();
				socket.Shutdown(SocketShutdown.Send);
				Task<int> drained = Drain();
				if (await Task.WhenAny(drained, Task.Delay(timeout)).ConfigureAwait(false) != drained)
					throw new TimeoutException("The peer did not close the connection in time");
				drained.GetAwaiter().GetResult();
				return 0;
			}, TaskScheduler.Default).Unwrap();
			return closed.ContinueWith(t => { Close(); return t.GetAwaiter().GetResult(); }, TaskScheduler.Default);
		}

		/// <summary>
		/// Reads and drops whatever the peer still sends, until it closes.
		/// </summary>
		private async Task<int> Drain()
		{
			Task previous;
			lock (sync)
				previous = lastReceive;
			if (!previous.IsCompleted)
				return 0;
			byte[] buffer = new byte[4096];
			SslStream ssl = sslStream;
			while ((ssl != null ? await ssl.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)
				: await plainStream.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0)
			{
			}
			return 0;
		}

		private void Raise(SocketTransferEventDelegate handler, int bytes)
		{
			if (handler != null && bytes > 0)
				handler(this, bytes);
		}

		private void LogHostName()
		{
			IPAddress address = ((IPEndPoint)socket.RemoteEndPoint).Address;
			Dns.GetHostEntryAsync(address).ContinueWith(t =>
			{
				if (t.Status == TaskStatus.RanToCompletion)
					log.Debug("Peer {0} is {1}", address, t.Result.HostName);
			}, TaskScheduler.Default);
		}

		private static int Wait(Task<int> task, int timeout)
		{
			Wait((Task)task, timeout);
			return task.Result;
		}

		/// <summary>
		/// Waits for the task, a socket timeout of 0 meaning no limit, and throws what it threw.
		/// </summary>
		private static void Wait(Task task, int timeout)
		{
			if (!((IAsyncResult)task).AsyncWaitHandle.WaitOne(timeout > 0 ? timeout : Timeout.Infinite))
				throw new IOException("The operation timed out");
			task.GetAwaiter().GetResult();
		}

		private static SecureProtocol ToSecureProtocol(SslProtocols protocol)
		{
			switch (protocol)
			{
				case SslProtocols.Ssl3:
					return SecureProtocol.Ssl3;
				case SslProtocols.Tls:
					return SecureProtocol.Tls1;
				case SslProtocols.Tls11:
					return SecureProtocol.Tls11;
				default:
					return SecureProtocol.Tls12;
			}
		}

		/// <summary>
		/// Presents a task as the result of a Begin call: it carries the caller's state and the
		/// callback runs once it has ended.
		/// </summary>
		private static IAsyncResult ToAsyncResult(Task<int> task, AsyncCallback callback, object state)
		{
			TaskCompletionSource<int> result = new TaskCompletionSource<int>(state);
			task.ContinueWith(t =>
			{
				if (t.IsFaulted)
					result.TrySetException(t.Exception.InnerExceptions);
				else if (t.IsCanceled)
					result.TrySetCanceled();
				else
					result.TrySetResult(t.Result);
				if (callback != null)
					callback(result.Task);
			}, TaskScheduler.Default);
			return result.Task;
		}
	}
}
