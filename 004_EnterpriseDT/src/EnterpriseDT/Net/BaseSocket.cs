using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace EnterpriseDT.Net
{
	/// <summary>
	/// A TCP socket as the clients use it: plain (StandardSocket) or secured by SSL/TLS.
	/// </summary>
	public abstract class BaseSocket
	{
		/// <summary>The operating-system socket underneath.</summary>
		public abstract Socket Socket { get; }

		/// <summary>Send and receive timeout in milliseconds (0 for none).</summary>
		public abstract int Timeout { get; set; }

		/// <summary>Local end of the socket.</summary>
		public abstract EndPoint LocalEndPoint { get; }

		/// <summary>Remote end of the socket.</summary>
		public abstract EndPoint RemoteEndPoint { get; }

		/// <summary>True while connected.</summary>
		public abstract bool Connected { get; }

		/// <summary>Bytes that can be read without blocking.</summary>
		public abstract int Available { get; }

		/// <summary>Connects within timeout milliseconds (0 for the system's timeout).</summary>
		public abstract void Connect(EndPoint remoteEP, int timeout);

		/// <summary>Connects.</summary>
		public void Connect(EndPoint remoteEP)
		{
			Connect(remoteEP, 0);
		}

		/// <summary>Binds to a local end point.</summary>
		public abstract void Bind(EndPoint localEP);

		/// <summary>Starts listening.</summary>
		public abstract void Listen(int backlog);

		/// <summary>
		/// Waits up to timeout milliseconds (0 for ever) for a connection; returns null if none
		/// came.
		/// </summary>
		public abstract BaseSocket Accept(int timeout);

		/// <summary>Sends all the bytes.</summary>
		public abstract int Send(byte[] buffer, int offset, int size);

		/// <summary>Sends all the bytes.</summary>
		public int Send(byte[] buffer)
		{
			return Send(buffer, 0, buffer.Length);
		}

		/// <summary>Receives up to size bytes; 0 at the end of the stream.</summary>
		public abstract int Receive(byte[] buffer, int offset, int size);

		/// <summary>Fills the buffer, or throws at the end of the stream.</summary>
		public int Receive(byte[] buffer)
		{
			int total = 0;
			while (total < buffer.Length)
			{
				int read = Receive(buffer, total, buffer.Length - total);
				if (read <= 0)
					throw new IOException("Connection closed by peer");
				total += read;
			}
			return total;
		}

		/// <summary>True if the socket is ready in the given mode.</summary>
		public abstract bool Poll(int microSeconds, SelectMode mode);

		/// <summary>Stops sending, receiving or both.</summary>
		public abstract void Shutdown(SocketShutdown how);

		/// <summary>A stream over the socket.</summary>
		public abstract Stream GetStream();

		/// <summary>Closes the socket.</summary>
		public abstract void Close();
	}
}
