/*
 * Base for FTP data transfer commands. Process runs the subclass's Execute; when the reply leaves
 * the session transferring, it hooks the reply's Changed event to set responseSent, and any other
 * reply releases the session's transfer resources. CreateSocket opens the data connection: in the
 * active-transfer state it connects out and calls the subclass's BeginTransfer on completion,
 * otherwise it hands itself to the session's data channel, which calls StartTransfer.
 * InitDataStream builds the stream, with TLS for the Private level and compression in passive
 * mode, and Close tears it down and formats throughput and compression statistics.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using BandwidthControl;
using EnterpriseDT.Mentalis.Security.Ssl;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Net.FtpServer.Utility;
using EnterpriseDT.Net.Zlib;
using EnterpriseDT.Util.Debug;
using FtpReplies;
using FtpServer.Commands;
using FtpSessions;
using Sockets;
using SocketStreams;

namespace TransferCommands
{
	internal abstract partial class TransferCommand : FtpCommandBase
	{
		internal TransferCommand(Site site) : base(site)
		{
		}

		internal override bool TransferringData()
		{
			return this.transferring;
		}

		private void SetTransferring(bool value)
		{
			this.transferring = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override object Clone()
		{
			// MemberwiseClone copies references, so the buffer and event are replaced; otherwise
			// every clone would share one buffer and one response event. closed is reset so the
			// clone can be closed on its own.
			TransferCommand clone = (TransferCommand)MemberwiseClone();
			clone.buffer = new byte[8192];
			clone.responseSent = new ManualResetEvent(false);
			clone.closed = false;
			return clone;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override FtpReply Process(FtpSession session, string command, string arguments)
		{
			// Set before Execute: a passive data connection that is already open starts the
			// transfer on another thread, whose callbacks stop when the flag is clear.
			this.SetTransferring(true);
			FtpReply reply = this.Execute(session, command, arguments);
			// The transfer outlives this reply, so OnResponseSent is attached to set responseSent
			// when the reply raises Changed.
			if (reply.GetCommandState() == CommandState.Transferring)
			{
				reply.add_Changed(new EventHandler(this.OnResponseSent));
				this.SetTransferring(true);
			}
			else
			{
				// No transfer follows, so the session's transfer resources are released and the
				// flag is cleared.
				session.ReleaseTransferResources();
				this.SetTransferring(false);
			}
			return reply;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void OnResponseSent(object obj, EventArgs eventArgs)
		{
			this.responseSent.Set();
			TransferCommand.log.Debug("Set() called on response lock");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected FtpReply CreateSocket()
		{
			TransferCommand.log.Debug("CreateSocket()");
			try
			{
				if (this.session.GetState() == CommandState.AwaitActiveTransfer)
				{
					bool flag = false;
					Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
					int timeoutStalled = this.site.Configuration.TimeoutStalled;
					// A positive TimeoutStalled is applied as the socket's send and receive
					// timeouts in milliseconds; failing to set them is only logged.
					if (timeoutStalled > 0)
					{
						try
						{
							socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, timeoutStalled);
							socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendTimeout, timeoutStalled);
						}
						catch (SocketException ex)
						{
							TransferCommand.log.Warn("Failed to set socket timeout: " + ex.Message);
						}
					}
					try
					{
						socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
						flag = true;
					}
					catch (SocketException ex2)
					{
						TransferCommand.log.Warn("Failed to set SO_REUSEADDRESS: " + ex2.Message);
					}
					// With address reuse enabled, the socket binds to local port 20; otherwise it
					// binds to port 0 and the system picks any free port.
					socket.Bind(new IPEndPoint(this.session.LocalEndPoint.Address, flag ? 20 : 0));
					// The connect completes asynchronously in OnActiveConnect, which receives the
					// socket as its state object.
					socket.BeginConnect(this.session.GetRemoteEndPoint().Address, this.session.GetRemoteEndPoint().Port, new AsyncCallback(this.OnActiveConnect), socket);
				}
				else
				{
					// Setting Command on the data channel releases a passive connection that is
					// waiting for this command.
					this.session.GetDataChannel().Command = this;
				}
			}
			catch (Exception ex3)
			{
				TransferCommand.log.Error("" + ex3.Message, ex3);
				// Any failure while opening the data connection becomes a 425 reply that returns
				// the session to awaiting commands.
				return this.CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_425_CantOpenDataConnection, MessageID.CantOpenData, new object[0]);
			}
			// A null return means success; startTime is the base for the rate computed in Close.
			this.startTime = DateTime.Now;
			this.session.SetLastTransferTime(DateTime.Now);
			TransferCommand.log.Debug("CreateSocket succeeded");
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void StartStalledTimeout()
		{
			Runner runner = null;
			int timeoutStalled = this.site.Configuration.TimeoutStalled;
			// Nothing is scheduled when TimeoutStalled is zero or less. Otherwise OnStalledTimeout
			// runs after that many milliseconds under a name that CancelStalledTimeout can cancel.
			if (timeoutStalled > 0)
			{
				TransferCommand.log.Log(Level.ALL, "Launching stalled timeout ({0} ms): {1}", new object[]
				{
					timeoutStalled,
					this.session.Name
				});
				this.site.Server.GetTimedEventThread().Schedule(timeoutStalled, this.GetStalledTimeoutName(), runner ?? (runner = new Runner(this.OnStalledTimeout)));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void CancelStalledTimeout()
		{
			TransferCommand.log.Log(Level.ALL, "Cancelling stalled timeout for {0}", new object[]
			{
				this.session.Name
			});
			this.site.Server.GetTimedEventThread().Cancel(this.GetStalledTimeoutName());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetStalledTimeoutName()
		{
			// Derived from the session id, for example "Stalled-7" for session 7, so the name is
			// the same across calls for one session.
			return "Stalled-" + this.session.GetSessionId();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal virtual void Close()
		{
			// Returns early when closed is already set.
			if (this.closed)
			{
				TransferCommand.log.Debug("Close() called (already closed)");
				return;
			}
			TransferCommand.log.Debug("Calling Close(): {0} bytes transferred", new object[]
			{
				this.bytesTransferred
			});
			try
			{
				this.session.StartIdleTimer();
				this.session.SetState(CommandState.AwaitCommand);
				if (this.dataStream != null)
				{
					this.dataStream.Close();
					// Example: 2,048,000 bytes over 2 seconds gives 2048000 / 2 / 1024 = 1000,
					// formatted as ", 1,000.0 KB/s".
					double totalSeconds = (DateTime.Now - this.startTime).TotalSeconds;
					if (totalSeconds > 0.0)
					{
						this.transferStats = string.Format(", {0:#,###,###,##0.0} KB/s", (double)this.bytesTransferred / totalSeconds / 1024.0);
					}
					else
					{
						// Zero elapsed time leaves the statistics empty instead of dividing by
						// zero.
						this.transferStats = "";
					}
					if (this.session.IsPassiveMode())
					{
						// The cast relies on InitDataStream having wrapped the stream in
						// compression in passive mode. Example: 1000 uncompressed and 400
						// compressed bytes report 600 saved, 60.00%. An uncompressed count of zero
						// reports 0%.
						CompressedStream compressedStream = (CompressedStream)this.dataStream;
						long num2 = compressedStream.UncompressedCount - compressedStream.CompressedCount;
						double num3 = (compressedStream.UncompressedCount > 0L) ? ((double)num2 / (double)compressedStream.UncompressedCount * 100.0) : 0.0;
						this.transferStats += string.Format(", compression saved {0} of {1} bytes ({2:0.00}%)", num2, compressedStream.UncompressedCount, num3);
					}
					this.dataStream = null;
				}
				if (this.secureSocket != null && !this.skipSslClose)
				{
					TransferCommand.log.Debug("Calling BeginClose()");
					// A 5000 ms close timeout is passed when TimeoutStalled is zero or less or
					// above 5000; for 1 to 5000 the overload without a timeout is used.
					if (this.site.Configuration.TimeoutStalled <= 0 || this.site.Configuration.TimeoutStalled > 5000)
					{
						this.secureSocket.BeginClose(5000, new AsyncCallback(this.OnSecureCloseComplete), this.secureSocket);
					}
					else
					{
						this.secureSocket.BeginClose(new AsyncCallback(this.OnSecureCloseComplete), this.secureSocket);
					}
				}
				else if (this.secureSocket != null)
				{
					// The client has ended the upload: its close notification is answered and the
					// socket closed without waiting.
					try
					{
						this.secureSocket.ShutdownSSL(SecureProtocol.None);
					}
					finally
					{
						this.secureSocket.Close();
					}
				}
			}
			catch (Exception ex)
			{
				TransferCommand.log.Error("" + ex.Message, ex);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnSecureCloseComplete(IAsyncResult asyncResult)
		{
			try
			{
				Logger.SetTag(this.session.LogTag);
				TransferCommand.log.Debug("Calling EndClose()");
				this.secureSocket.EndClose(asyncResult);
			}
			catch (Exception ex)
			{
				// If the client does not finish the TLS closure, the socket is closed directly,
				// and errors from that close are ignored.
				TransferCommand.log.Warn("Client did not complete SSL/TLS closure.  Forcing close...", ex);
				try
				{
					this.secureSocket.Close();
				}
				catch (Exception)
				{
				}
			}
			this.secureSocket = null;
			Logger.ClearTag();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void InitDataStream(Socket socket, ProtectionLevel protectionLevel)
		{
			// SecureProtocol.None wraps the plain socket without encryption; only the Private
			// protection level starts TLS, with the site's certificates.
			this.secureSocket = new SecureSocket(socket, new SslContext(SecureProtocol.None), this.session.LogTag);
			if (protectionLevel == ProtectionLevel.Private)
			{
				TransferCommand.log.Debug("securing data connection");
				SslContext sslContext = new SslContext(this.site.GetServerFactory(), this.site.FTPConfiguration.GetFtpsCertificate(), ConnectionEnd.Server);
				sslContext.SetAsServer(true);
				sslContext.SetCertificates(this.site.GetCertificates());
				using (ContextScopeFactory.GetInstance().CreateScope())
				{
					this.secureSocket.StartSsl(sslContext);
				}
				TransferCommand.log.Debug("secured data connection");
			}
			this.dataStream = new SocketStream(this.secureSocket, false);
			if (this.session.IsPassiveMode())
			{
				TransferCommand.log.Debug("Using compression");
				// The subclass supplies the compressing wrapper, which Close later reads its
				// counters from.
				this.dataStream = this.CreateCompressedStream(this.dataStream);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void RecordBytesUploaded(int bytesUploaded)
		{
			this.bytesTransferred += (long)bytesUploaded;
			this.site.GetMonitor().Add(MonitorCounter.BytesUploaded, MonitorProtocol.FTP, bytesUploaded);
			// The delay is zero when the user has no upload limit; transferring is passed by
			// reference to SleepWhile together with the delay.
			int num = this.session.User.HasUploadLimit() ? this.session.User.GetUploadLimiter().ComputeDelay(bytesUploaded) : 0;
			BandwidthLimiter.SleepWhile(num, ref this.transferring, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void RecordBytesDownloaded(int bytesDownloaded)
		{
			this.bytesTransferred += (long)bytesDownloaded;
			this.site.GetMonitor().Add(MonitorCounter.BytesDownloaded, MonitorProtocol.FTP, bytesDownloaded);
			// Same as the upload path, using the user's download limiter.
			int num = this.session.User.HasDownloadLimit() ? this.session.User.GetDownloadLimiter().ComputeDelay(bytesDownloaded) : 0;
			BandwidthLimiter.SleepWhile(num, ref this.transferring, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void Cancel()
		{
			TransferCommand.log.Warn("Cancelling transfer");
			// transferring is cleared before the subclass's Close. Close receives a
			// TransferCancelledException, and a 426 reply is then sent on the control connection.
			this.transferring = false;
			this.Close(new TransferCancelledException());
			FtpReply reply = this.CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_426_ConnectionClosedTransferAborted, MessageID.TransferAborted, new object[0]);
			this.session.FTPConnection.SendResponse(reply);
			TransferCommand.log.Warn("Transfer cancelled");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void OnActiveConnect(IAsyncResult ar)
		{
			Logger.SetTag(this.session.LogTag);
			try
			{
				Socket socket = (Socket)ar.AsyncState;
				socket.EndConnect(ar);
				// On synchronous completion this callback runs on the thread that called
				// BeginConnect inside CreateSocket, so the transfer is moved to the thread pool.
				if (ar.CompletedSynchronously)
				{
					TransferCommand.log.Debug("Queuing OnConnectedActive");
					ThreadPool.QueueUserWorkItem(new WaitCallback(this.OnConnectedActiveCallback), socket);
				}
				else
				{
					this.BeginTransfer(socket);
				}
			}
			catch (Exception ex)
			{
				TransferCommand.log.Error("Error on active connect", ex);
				try
				{
					// A failed connect is passed to the subclass's Close(Exception).
					this.Close(ex);
				}
				catch (Exception ex2)
				{
					TransferCommand.log.Error(ex2);
				}
			}
			finally
			{
				Logger.ClearTag();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void OnConnectedActiveCallback(object obj)
		{
			try
			{
				Logger.SetTag(this.session.LogTag);
				TransferCommand.log.Debug("Calling OnConnectedActive via callback");
				Socket socket = (Socket)obj;
				this.BeginTransfer(socket);
			}
			catch (Exception ex)
			{
				TransferCommand.log.Error(ex);
			}
			finally
			{
				Logger.ClearTag();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnStalledTimeout()
		{
			Logger.SetTag(this.session.LogTag);
			TransferCommand.log.Log(Level.DEBUG, "OnStalledTimeout: {0}", new object[]
			{
				this.session.Name
			});
			try
			{
				// A stalled transfer is ended through Close; errors are only logged.
				this.Close();
			}
			catch (Exception ex)
			{
				TransferCommand.log.Error("OnStalledTimeout", ex);
			}
			Logger.ClearTag();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static TransferCommand()
		{
			TransferCommand.log = Logger.GetLogger("TransferCommand");
		}

		protected abstract FtpReply Execute(FtpSession session, string command, string arguments);

		protected abstract void Close(Exception exception);

		internal abstract Stream CreateCompressedStream(Stream stream);

		/// <summary>
		/// Starts a transfer on an actively connected socket, called from OnActiveConnect.
		/// </summary>
		protected abstract void BeginTransfer(Socket socket);

		/// <summary>
		/// Starts a transfer on a socket accepted by the passive listener once the command has been
		/// supplied.
		/// </summary>
		internal abstract void StartTransfer(Socket socket);

		private static Logger log;

		protected FtpSession session;

		/// <summary>
		/// Wraps the data socket and is replaced with null once an asynchronous TLS close
		/// completes.
		/// </summary>
		protected SecureSocket secureSocket;

		/// <summary>
		/// Plain socket stream, or its compressing wrapper in passive mode.
		/// </summary>
		protected Stream dataStream;

		/// <summary>
		/// Read through TransferringData and passed by reference to bandwidth throttling; Cancel
		/// clears it.
		/// </summary>
		protected bool transferring;

		/// <summary>
		/// 8192-byte buffer, replaced for each clone.
		/// </summary>
		protected byte[] buffer;

		protected string transferStats;

		private DateTime startTime;

		protected long bytesTransferred;

		protected ManualResetEvent responseSent;

		protected bool closed;

		/// <summary>
		/// When set, Close answers the client's TLS closure and closes at once instead of starting
		/// an asynchronous close.
		/// </summary>
		protected bool skipSslClose;
	}
}
