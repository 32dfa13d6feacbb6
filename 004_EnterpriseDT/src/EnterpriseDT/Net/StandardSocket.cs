using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using EnterpriseDT.Util.Debug;

namespace EnterpriseDT.Net
{
	/// <summary>
	/// A plain TCP socket.
	/// </summary>
	public class StandardSocket : BaseSocket
	{
		private Logger log = Logger.GetLogger("StandardSocket");
		private Socket socket;
		private ILogTag logTag;
		private NetworkStream stream;
		private int timeout;

		/// <summary>A new, unconnected socket.</summary>
		public StandardSocket(AddressFamily addressFamily, SocketType socketType, ProtocolType protocolType, ILogTag logTag)
			: this(new Socket(addressFamily, socketType, protocolType), logTag)
		{
		}

		/// <summary>Wraps a socket.</summary>
		public StandardSocket(Socket socket, ILogTag logTag)
		{
			this.socket = socket;
			this.logTag = logTag;
		}

		/// <summary>The operating-system socket.</summary>
		public override Socket Socket
		{
			get { return socket; }
		}

		/// <summary>Send and receive timeout in milliseconds (0 for none).</summary>
		public override int Timeout
		{
			get { return timeout; }
			set
			{
				timeout = value;
				socket.SendTimeout = value;
				socket.ReceiveTimeout = value;
			}
		}

		/// <summary>Local end of the socket.</summary>
		public override EndPoint LocalEndPoint
		{
			get { return socket.LocalEndPoint; }
		}

		/// <summary>Remote end of the socket.</summary>
		public override EndPoint RemoteEndPoint
		{
			get { return socket.RemoteEndPoint; }
		}

		/// <summary>True while connected.</summary>
		public override bool Connected
		{
			get { return socket.Connected; }
		}

		/// <summary>Bytes that can be read without blocking.</summary>
		public override int Available
		{
			get { return socket.Available; }
		}

		/// <summary>Connects within timeout milliseconds (0 for the system's timeout).</summary>
		public override void Connect(EndPoint remoteEP, int timeout)
		{
			if (timeout <= 0)
			{
				socket.Connect(remoteEP);
				return;
			}
			IAsyncResult ar = socket.BeginConnect(remoteEP, null, null);
			if (!ar.AsyncWaitHandle.WaitOne(timeout, false))
			{
				socket.Close();
				throw new IOException("Failed to connect to " + remoteEP + " within timeout " + timeout + " ms");
			}
			socket.EndConnect(ar);
		}

		/// <summary>Binds to a local end point.</summary>
		public override void Bind(EndPoint localEP)
		{
			socket.Bind(localEP);
		}

		/// <summary>Starts listening.</summary>
		public override void Listen(int backlog)
		{
			socket.Listen(backlog);
		}

		/// <summary>
		/// Waits up to timeout milliseconds (0 for ever) for a connection; returns null if none
		/// came.
		/// </summary>
		public override BaseSocket Accept(int timeout)
		{
			if (timeout > 0 && !socket.Poll(timeout * 1000, SelectMode.SelectRead))
				return null;
			StandardSocket accepted = new StandardSocket(socket.Accept(), logTag);
			return accepted;
		}

		/// <summary>Sends all the bytes.</summary>
		public override int Send(byte[] buffer, int offset, int size)
		{
			int sent = 0;
			while (sent < size)
				sent += socket.Send(buffer, offset + sent, size - sent, SocketFlags.None);
			return sent;
		}

		/// <summary>Receives up to size bytes; 0 at the end of the stream.</summary>
		public override int Receive(byte[] buffer, int offset, int size)
		{
			return socket.Receive(buffer, offset, size, SocketFlags.None);
		}

		/// <summary>True if the socket is ready in the given mode.</summary>
		public override bool Poll(int microSeconds, SelectMode mode)
		{
			return socket.Poll(microSeconds, mode);
		}

		/// <summary>Stops sending, receiving or both.</summary>
		public override void Shutdown(SocketShutdown how)
		{
			socket.Shutdown(how);
		}

		/// <summary>A stream over the socket (the same one on each call).</summary>
		public override Stream GetStream()
		{
			if (stream == null)
				stream = new NetworkStream(socket, false);
			return stream;
		}

		/// <summary>Closes the socket.</summary>
		public override void Close()
		{
			try
			{
				if (socket.Connected)
					socket.Shutdown(SocketShutdown.Both);
			}
			catch (Exception ex)
			{
				log.Debug("Shutdown failed: " + ex.Message);
			}
			socket.Close();
		}
	}
}
