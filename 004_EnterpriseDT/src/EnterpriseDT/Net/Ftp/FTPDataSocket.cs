using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using EnterpriseDT.Util.Debug;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// The data connection of one transfer or listing.
	/// </summary>
	public abstract class FTPDataSocket
	{
		/// <summary>The socket (the listening socket in active mode).</summary>
		internal BaseSocket sock;

		/// <summary>Send and receive timeout in milliseconds.</summary>
		internal abstract int Timeout { set; }

		/// <summary>The stream of the data connection (waits for the server in active mode).</summary>
		internal abstract Stream DataStream { get; }

		/// <summary>Closes the data connection.</summary>
		internal abstract void Close();

		/// <summary>True if the socket is ready in the given mode.</summary>
		internal virtual bool Poll(int microSeconds, SelectMode mode)
		{
			return sock.Poll(microSeconds, mode);
		}

		/// <summary>Bytes that can be read without blocking.</summary>
		internal virtual int Available
		{
			get { return sock.Available; }
		}

		/// <summary>Local port of the socket.</summary>
		internal int LocalPort
		{
			get { return ((IPEndPoint)sock.LocalEndPoint).Port; }
		}

		/// <summary>Local address of the socket.</summary>
		internal IPAddress LocalAddress
		{
			get { return ((IPEndPoint)sock.LocalEndPoint).Address; }
		}
	}

	/// <summary>
	/// Active mode: the client listens and the server connects.
	/// </summary>
	public class FTPActiveDataSocket : FTPDataSocket
	{
		private Logger log = Logger.GetLogger("FTPActiveDataSocket");

		/// <summary>The accepted connection from the server.</summary>
		internal BaseSocket dataConnection;

		/// <summary>Timeout in milliseconds for accepting and for data.</summary>
		internal int timeout;

		/// <summary>A data socket listening on sock.</summary>
		internal FTPActiveDataSocket(BaseSocket sock)
		{
			this.sock = sock;
		}

		internal override int Timeout
		{
			set
			{
				timeout = value;
				if (dataConnection != null)
					dataConnection.Timeout = value;
			}
		}

		/// <summary>Waits for the server's connection (once).</summary>
		internal virtual void AcceptConnection()
		{
			if (dataConnection == null)
			{
				dataConnection = sock.Accept(timeout);
				if (dataConnection == null)
					throw new IOException("Failed to accept a connection on active data-channel");
				PrepareDataConnection(dataConnection, timeout);
			}
		}

		/// <summary>Sets up an accepted connection.</summary>
		internal void PrepareDataConnection(BaseSocket connection, int timeout)
		{
			connection.Timeout = timeout;
		}

		internal override Stream DataStream
		{
			get
			{
				AcceptConnection();
				return dataConnection.GetStream();
			}
		}

		internal override bool Poll(int microSeconds, SelectMode mode)
		{
			return dataConnection != null ? dataConnection.Poll(microSeconds, mode) : sock.Poll(microSeconds, mode);
		}

		internal override int Available
		{
			get { return dataConnection != null ? dataConnection.Available : 0; }
		}

		internal override void Close()
		{
			if (dataConnection != null && !ReferenceEquals(dataConnection, sock))
			{
				try
				{
					dataConnection.Close();
				}
				catch (Exception ex)
				{
					log.Debug("Closing data connection: " + ex.Message);
				}
			}
			sock.Close();
		}
	}

	/// <summary>
	/// Passive mode through a proxy connector (or directly when there is none): the client
	/// connects to the server.
	/// </summary>
	public class PassiveFtpDataSocketBase : FTPDataSocket
	{
		/// <summary>The connector the socket was connected through (null if direct).</summary>
		internal ProxyConnectorBase proxyConnector;

		/// <summary>A data socket over a connected socket.</summary>
		internal PassiveFtpDataSocketBase(ProxyConnectorBase proxyConnector, BaseSocket dataSocket)
		{
			this.proxyConnector = proxyConnector;
			this.sock = dataSocket;
		}

		internal override int Timeout
		{
			set { sock.Timeout = value; }
		}

		internal override Stream DataStream
		{
			get { return sock.GetStream(); }
		}

		internal override void Close()
		{
			sock.Close();
		}
	}
}
