/*
 * Owns the listening socket for one session's passive data connections. Listen binds the first
 * port handed out by the site's FTP configuration that accepts a bind, then starts accepting.
 * ExpectConnection arms the listener for one connection. OnConnected checks that this connection
 * comes from the control channel's address, then waits until the Command setter supplies the
 * transfer command or CancelWait releases it. Close returns the port to the configuration, and
 * Restart runs Close, Listen and ExpectConnection in that order.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Util.Debug;
using FtpSessions;
using TransferCommands;
using Users;

namespace PassiveMode
{
	internal class PassiveListener : ListenerBase
	{
		/// <summary>
		/// A listener for the session's passive data connections, on the given local address.
		/// </summary>
		internal PassiveListener(FtpSession session, IPAddress bindAddress)
		{
			this.log = Logger.GetLogger("PassiveListener");
			this.session = session;
			this.bindAddress = bindAddress;
			// The event starts unset; OnConnected blocks on it until Command or CancelWait sets
			// it, and ExpectConnection swaps in a fresh one.
			this.commandReady = new ManualResetEvent(false);
			this.minPort = session.Site.FTPConfiguration.PASVPortMin;
			this.maxPort = session.Site.FTPConfiguration.PASVPortMax;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal IPEndPoint GetLocalEndPoint()
		{
			// Null before Listen has run and after Close, since both leave listenSocket null.
			if (this.listenSocket == null)
			{
				return null;
			}
			return (IPEndPoint)this.listenSocket.LocalEndPoint;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void Listen()
		{
			using (ContextScopeFactory.GetInstance().CreateScope())
			{
				// Each call makes a new IPv4 stream socket, so the Close-then-Listen sequence in
				// Restart binds a fresh socket rather than the closed one.
				this.listenSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				int num = this.session.Site.FTPConfiguration.PassivePortsInUse();
				// Tries at most as many ports as PassivePortsInUse returns, taking each from
				// NextPassivePort. The first successful bind ends the loop, and a port that fails
				// to bind is released before the next try. If the count is zero, no bind is
				// attempted and the check below throws.
				for (int i = 0; i < num; i++)
				{
					int num2 = this.session.Site.FTPConfiguration.NextPassivePort();
					try
					{
						this.listenSocket.Bind(new IPEndPoint(this.bindAddress, num2));
						this.log.Debug("Bound to " + this.bindAddress.ToString() + " on port " + num2);
						break;
					}
					catch (Exception ex)
					{
						this.log.Log(Level.ERROR, "Failed to bind port {0} on interface {1}: {2}", new object[]
						{
							num2,
							this.bindAddress.ToString(),
							ex.Message
						});
						this.session.Site.FTPConfiguration.ReleasePassivePort(num2);
					}
				}
				if (!this.listenSocket.IsBound)
				{
					// With a single-port range, for example min and max both 50000, the message
					// reads "Port 50000 is unavailable"; otherwise it names the whole range.
					if (this.minPort == this.maxPort)
					{
						throw new ServerException(string.Format("Port {0} is unavailable", this.minPort), new object[0]);
					}
					throw new ServerException(string.Format("No available ports in the range {0} to {1}", this.minPort, this.maxPort), new object[0]);
				}
				else
				{
					this.listenSocket.Listen(this.backlog);
					// The port is read back from the bound socket so that Close can release it and
					// the log lines can name it.
					this.boundPort = ((IPEndPoint)this.listenSocket.LocalEndPoint).Port;
					this.StartAccepting(this.listenSocket);
				}
			}
		}

		protected override FtpUser User
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.session.User;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override ILogTag GetLogTag()
		{
			return this.session.LogTag;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnConnected(Socket csocket, bool useSsl, ILogTag logTag)
		{
			Logger.SetTag(this.session.LogTag);
			if (this.log.DebugEnabled)
			{
				this.log.Debug("OnConnected");
			}
			// pasvSent is consumed here: each ExpectConnection admits one connection, and any
			// other connection arriving on the port is closed without a transfer.
			bool unexpected = !this.pasvSent;
			this.pasvSent = false;
			if (unexpected)
			{
				this.log.Warn("Connection attempt on PASV port {0} without PASV sent - disconnecting", this.boundPort);
				try
				{
					csocket.Close();
				}
				catch (Exception)
				{
				}
				return;
			}
			try
			{
				try
				{
					// A peer whose address differs from the control connection's throws here, so
					// the catch below closes its socket before any transfer starts.
					this.ValidateDataChannelAddress(csocket);
					this.session.CancelPassiveWaitTimeout();
					ManualResetEvent ready = this.commandReady;
					if (this.log.DebugEnabled)
					{
						this.log.Debug("TimeoutPassiveWait: {0}", this.session.Site.FTPConfiguration.TimeoutPassiveWait);
					}
					// A positive TimeoutPassiveWait bounds the wait in milliseconds, and running
					// out throws; zero or less waits with no limit.
					if (this.session.Site.FTPConfiguration.TimeoutPassiveWait > 0)
					{
						if (!ready.WaitOne(this.session.Site.FTPConfiguration.TimeoutPassiveWait, false))
						{
							throw new TimeoutException("Timed out waiting for RETR/STOR/LIST/APPE command");
						}
					}
					else
					{
						ready.WaitOne();
					}
					// CancelWait also sets the event, so a cancelled wait, or one whose PASV a later
					// PASV replaced, reaches here without starting a transfer and its connection is
					// closed.
					if (!this.cancelled && ready == this.commandReady)
					{
						this.command.StartTransfer(csocket);
					}
					else
					{
						csocket.Close();
					}
				}
				catch (Exception ex)
				{
					// Any failure, including the address check and the wait timeout, is logged and
					// the data socket closed; an error from closing is only logged.
					this.log.Error(ex);
					try
					{
						csocket.Close();
					}
					catch (Exception ex2)
					{
						this.log.Error("Error closing socket", ex2);
					}
				}
			}
			finally
			{
				Logger.ClearTag();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ValidateDataChannelAddress(Socket csocket)
		{
			string s = this.session.RemoteEndPoint.Address.ToString();
			string text = ((IPEndPoint)csocket.RemoteEndPoint).Address.ToString();
			// The addresses are compared as strings, so both must print identically.
			if (s != text)
			{
				string message = string.Format("Control channel IP {0} does not match data channel IP {1}", s, text);
				throw new Exception(message);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ExpectConnection()
		{
			// A new event before setting pasvSent, so a command left from an earlier transfer
			// cannot release the next connection, nor the next command a connection left waiting.
			this.commandReady = new ManualResetEvent(false);
			this.cancelled = false;
			this.pasvSent = true;
			this.ResumeAccepting();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void Close()
		{
			this.log.Debug("Closing listening socket on port " + this.boundPort);
			// Locking makes a second concurrent Close find listenSocket already null instead of
			// closing it again.
			lock (this)
			{
				if (this.listenSocket != null)
				{
					this.listenSocket.Close();
					this.listenSocket = null;
					this.StopAccepting();
				}
				this.session.Site.FTPConfiguration.ReleasePassivePort(this.boundPort);
			}
		}

		/// <summary>
		/// Listens again on the next passive port and expects the client's connection there.
		/// </summary>
		internal void Restart()
		{
			// Close frees the current port before Listen binds the next one, and ExpectConnection
			// comes last so the new socket is armed with a fresh event.
			this.Close();
			this.Listen();
			this.ExpectConnection();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void CancelWait()
		{
			// Setting cancelled before the event makes a connection waiting in OnConnected close
			// its socket instead of starting a transfer. Clearing pasvSent turns away later
			// connections until the next ExpectConnection.
			this.cancelled = true;
			this.pasvSent = false;
			this.commandReady.Set();
		}

		internal TransferCommand Command
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// The command is stored before the event is set, so the OnConnected thread
				// released by the event has it when it calls StartTransfer.
				this.command = value;
				this.commandReady.Set();
			}
		}

		private Logger log;

		/// <summary>
		/// Null until Listen runs and after Close.
		/// </summary>
		private Socket listenSocket;

		private ManualResetEvent commandReady;

		private TransferCommand command;

		private FtpSession session;

		private int minPort;

		private int maxPort;

		private IPAddress bindAddress;

		private bool cancelled;

		/// <summary>
		/// Set by ExpectConnection and cleared by the next connection or by CancelWait; a
		/// connection arriving while it is false is refused.
		/// </summary>
		private bool pasvSent;

		/// <summary>
		/// The port the listener is bound to.
		/// </summary>
		private int boundPort;
	}
}
