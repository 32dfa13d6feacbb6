using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using EnterpriseDT.Net.Proxy;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Util.Socks;
using FtpActiveSockets;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// The control connection of an FTP client: sends commands, reads replies and sets up the
	/// data connections (passive or active), directly or through a proxy.
	/// </summary>
	public class FtpControlConnection
	{
		/// <summary>End of a command or reply line.</summary>
		internal const string EOL = "\r\n";

		private static object passiveLock = new object();
		private static Regex pasvPattern = new Regex(@"(\d{1,3}),(\d{1,3}),(\d{1,3}),(\d{1,3}),(\d{1,3}),(\d{1,3})");
		private static Regex epsvPattern = new Regex(@"\((.)\1\1(\d+)\1\)");
		private static Random random = new Random();

		private Logger log = Logger.GetLogger("FtpControlConnection");

		/// <summary>The socket to the server (or to the proxy).</summary>
		protected BaseSocket controlSock;
		/// <summary>The stream commands are written to and replies read from.</summary>
		protected Stream stream;
		/// <summary>Encoding of commands and replies.</summary>
		protected Encoding encoding;
		/// <summary>Timeout in milliseconds.</summary>
		protected int timeout;
		/// <summary>Tag of the log lines of this connection.</summary>
		protected ILogTag logTag;
		/// <summary>The server.</summary>
		protected string remoteHost;
		/// <summary>The server's port.</summary>
		protected int controlPort;
		/// <summary>SOCKS proxy (obsolete form), or null.</summary>
		protected SocksContext socks;
		/// <summary>Proxy settings, or null.</summary>
		protected ProxySettings proxySettings;
		/// <summary>The connector used for the proxy, or null for direct connections.</summary>
		protected ProxyConnectorBase proxyConnector;

		private bool forceConnectModeExtensions;
		private IPAddress remoteAddress;

		internal bool autoPassiveIPSubstitution = true;
		internal bool strictReturnCodes;
		internal bool synchronizePassiveConnections;
		internal PortRange activePortRange = new PortRange();
		internal IPAddress activeIPAddress;

		/// <summary>Raised when a command has been sent.</summary>
		internal event FTPMessageHandler CommandSent;
		/// <summary>Raised when a reply has been read.</summary>
		internal event FTPMessageHandler ReplyReceived;

		/// <summary>
		/// A control connection to remoteHost:controlPort; it connects when opened.
		/// </summary>
		public FtpControlConnection(SocksContext socks, ProxySettings proxySettings, string remoteHost,
			int controlPort, int timeout, Encoding encoding, ILogTag logTag)
		{
			this.socks = socks;
			this.proxySettings = proxySettings;
			this.remoteHost = remoteHost;
			this.controlPort = controlPort;
			this.timeout = timeout;
			this.encoding = encoding != null ? encoding : new UTF8Encoding(false);
			this.logTag = logTag;
		}

		/// <summary>Whether EPSV and EPRT are used for IPv4 too.</summary>
		public bool ForceConnectModeExtensions
		{
			get { return forceConnectModeExtensions; }
			set { forceConnectModeExtensions = value; }
		}

		/// <summary>Timeout in milliseconds for the control and data connections.</summary>
		internal int Timeout
		{
			get { return timeout; }
			set
			{
				timeout = value;
				if (controlSock != null)
					controlSock.Timeout = value;
			}
		}

		/// <summary>Encoding of commands and replies.</summary>
		internal Encoding Encoding
		{
			get { return encoding; }
			set { encoding = value != null ? value : new UTF8Encoding(false); }
		}

		/// <summary>Address of the server the control connection reaches.</summary>
		internal IPAddress RemoteAddress
		{
			get { return remoteAddress; }
		}

		/// <summary>Local end of the control connection.</summary>
		internal IPEndPoint LocalEndPoint
		{
			get
			{
				// a socket closed by another thread (or by its stream) has no local end point
				BaseSocket sock = controlSock;
				try { return sock == null ? null : sock.LocalEndPoint as IPEndPoint; }
				catch (ObjectDisposedException) { return null; }
			}
		}

		/// <summary>True once opened and until closed.</summary>
		internal bool IsOpen
		{
			get { return controlSock != null; }
		}

		/// <summary>Connects to the server (or through the proxy) and opens the stream.</summary>
		internal virtual void Open()
		{
			proxyConnector = CreateProxyConnector(socks, proxySettings);
			controlSock = ConnectSocket(remoteHost, controlPort);
			if (proxyConnector == null)
				remoteAddress = ((IPEndPoint)controlSock.RemoteEndPoint).Address;
			else
				remoteAddress = AddressResolver.Resolve(remoteHost);
			stream = CreateControlStream(controlSock);
		}

		/// <summary>
		/// The connector for the configured proxy, or null when connecting directly.
		/// </summary>
		protected virtual ProxyConnectorBase CreateProxyConnector(SocksContext socks, ProxySettings settings)
		{
			ProxyConnectorBase connector;
			if (socks != null)
			{
				connector = ProxyConnectorFactory.BuildSocksProxyConnector(socks);
				connector.SetProxyEndpoint(new IPEndPoint(socks.ProxyAddress, socks.ProxyPort));
			}
			else if (settings != null && settings.ProxyType != ProxyType.NoProxy)
			{
				connector = ProxyConnectorFactory.BuildConnector(settings);
				connector.SetProxyEndpoint(new IPEndPoint(AddressResolver.Resolve(settings.ProxyAddress), settings.ProxyPort));
			}
			else
				return null;
			log.Debug("Connecting through {0}", socks != null ? (object)socks : settings);
			return connector;
		}

		/// <summary>A socket connected to host:port, directly or through the proxy.</summary>
		protected BaseSocket ConnectSocket(string host, int port)
		{
			IPAddress address = proxyConnector == null ? AddressResolver.Resolve(host) : null;
			IPEndPoint target = proxyConnector == null ? new IPEndPoint(address, port) : proxyConnector.GetProxyEndpoint();
			StandardSocket sock = new StandardSocket(target.AddressFamily, SocketType.Stream, ProtocolType.Tcp, logTag);
			log.Debug("Connecting to {0}:{1}", host, port);
			sock.Connect(target, timeout);
			if (proxyConnector != null)
				proxyConnector.Connect(sock, host, port);
			sock.Timeout = timeout;
			return sock;
		}

		/// <summary>The stream over a newly connected control socket.</summary>
		protected virtual Stream CreateControlStream(BaseSocket sock)
		{
			return sock.GetStream();
		}

		/// <summary>Sends a command and reads the reply.</summary>
		public virtual FTPReply SendCommand(string command)
		{
			WriteCommand(command);
			return ReadReply();
		}

		/// <summary>Sends a command without reading the reply.</summary>
		internal void WriteCommand(string command)
		{
			if (stream == null)
				throw new FTPException("Not connected");
			string logged = command.StartsWith("PASS ") ? "PASS ********" : command;
			log.Debug("---> " + logged);
			byte[] bytes = encoding.GetBytes(command + EOL);
			stream.Write(bytes, 0, bytes.Length);
			stream.Flush();
			if (CommandSent != null)
				CommandSent(this, new FTPMessageEventArgs(logged));
		}

		/// <summary>Reads a reply, one or more lines.</summary>
		public virtual FTPReply ReadReply()
		{
			string first = ReadLine();
			while (first.Length == 0)
				first = ReadLine();
			if (first.Length < 3)
				throw new MalformedReplyException("Short reply received: '" + first + "'");
			ArrayList lines = new ArrayList();
			lines.Add(first);
			string code = first.Substring(0, 3);
			if (first.Length > 3 && first[3] == '-')
			{
				// Multi-line reply: ends with a line that starts with the code and a space.
				string line;
				do
				{
					line = ReadLine();
					lines.Add(line);
				}
				while (!(line.Length >= 4 && line.StartsWith(code) && line[3] == ' ') && !(line.Length == 3 && line == code));
			}
			string[] replyLines = (string[])lines.ToArray(typeof(string));
			if (ReplyReceived != null)
				ReplyReceived(this, new FTPMessageEventArgs(string.Join("\n", replyLines)));
			foreach (string line in replyLines)
				log.Debug("<--- " + line);
			return new FTPReply(replyLines);
		}

		private string ReadLine()
		{
			MemoryStream buffer = new MemoryStream();
			while (true)
			{
				int b = stream.ReadByte();
				if (b < 0)
				{
					if (buffer.Length == 0)
						throw new ControlChannelIOException("Unexpected null reply received");
					break;
				}
				if (b == '\n')
					break;
				buffer.WriteByte((byte)b);
			}
			string line = encoding.GetString(buffer.GetBuffer(), 0, (int)buffer.Length);
			return line.TrimEnd('\r');
		}

		/// <summary>
		/// Returns the reply if its code is one of the expected codes (only the first digit is
		/// compared unless return codes are strict), else throws an FTPException made from it.
		/// </summary>
		public FTPReply ValidateReply(FTPReply reply, params string[] expectedReplyCodes)
		{
			string code = reply.ReplyCode;
			foreach (string expected in expectedReplyCodes)
			{
				if (strictReturnCodes ? code == expected : code[0] == expected[0])
					return reply;
			}
			throw new FTPException(reply);
		}

		/// <summary>
		/// Opens a data connection: sends PASV/EPSV and connects, or listens and sends
		/// PORT/EPRT.
		/// </summary>
		internal FTPDataSocket CreateDataSocket(FTPConnectMode connectMode)
		{
			if (connectMode == FTPConnectMode.ACTIVE)
				return CreateDataSocketActive();
			if (synchronizePassiveConnections)
			{
				lock (passiveLock)
					return CreateDataSocketPASV();
			}
			return CreateDataSocketPASV();
		}

		private bool UseExtensions
		{
			get { return forceConnectModeExtensions || (remoteAddress != null && remoteAddress.AddressFamily == AddressFamily.InterNetworkV6); }
		}

		/// <summary>Passive mode: asks the server where to connect and connects.</summary>
		protected virtual FTPDataSocket CreateDataSocketPASV()
		{
			string host;
			int port;
			if (UseExtensions)
			{
				FTPReply reply = ValidateReply(SendCommand("EPSV"), "229");
				port = ParseEpsvReply(reply.ReplyText);
				host = remoteAddress.ToString();
			}
			else
			{
				FTPReply reply = ValidateReply(SendCommand("PASV"), "227");
				string args = ParsePassiveModeReply(reply.ReplyText);
				if (args == null)
					throw new MalformedReplyException("Malformed PASV reply: " + reply.ReplyText);
				string[] parts = args.Split(',');
				host = parts[0] + "." + parts[1] + "." + parts[2] + "." + parts[3];
				port = int.Parse(parts[4]) * 256 + int.Parse(parts[5]);
				if (autoPassiveIPSubstitution && remoteAddress != null && proxyConnector == null)
				{
					// Servers behind NAT often report an address that cannot be reached; the
					// address of the control connection is used instead.
					host = remoteAddress.ToString();
				}
			}
			log.Debug("Connecting passive data-channel to {0}:{1}", host, port);
			BaseSocket sock = ConnectSocket(host, port);
			return NewPassiveDataSocket(sock);
		}

		/// <summary>Wraps a connected passive data socket.</summary>
		protected virtual FTPDataSocket NewPassiveDataSocket(BaseSocket sock)
		{
			return new PassiveFtpDataSocketBase(proxyConnector, sock);
		}

		/// <summary>Active mode: listens and tells the server where to connect.</summary>
		protected virtual FTPDataSocket CreateDataSocketActive()
		{
			IPEndPoint local = LocalEndPoint;
			IPAddress listenAddress = local.Address;
			StandardSocket listener = proxyConnector == null ? Listen(listenAddress) : ListenThroughProxy();
			// through a proxy, the server connects to where the proxy listens (SOCKS BIND)
			IPEndPoint listening = proxyConnector == null ? (IPEndPoint)listener.LocalEndPoint
				: ((App.Proxy.Connectors.SocksConnector)proxyConnector).GetProxyEndPoint();
			int port = listening.Port;
			IPAddress announced = activeIPAddress != null ? activeIPAddress : proxyConnector == null ? listenAddress : listening.Address;
			try
			{
				if (UseExtensions)
				{
					int af = announced.AddressFamily == AddressFamily.InterNetworkV6 ? 2 : 1;
					ValidateReply(SendCommand("EPRT |" + af + "|" + announced + "|" + port + "|"), "200");
				}
				else
				{
					byte[] ip = announced.GetAddressBytes();
					string arg = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4},{5}",
						ip[0], ip[1], ip[2], ip[3], port >> 8, port & 0xFF);
					ValidateReply(SendCommand("PORT " + arg), "200", "250");
				}
			}
			catch
			{
				listener.Close();
				throw;
			}
			FTPActiveDataSocket data = NewActiveDataSocket(listener);
			data.Timeout = timeout;
			return data;
		}

		/// <summary>Wraps a listening active data socket.</summary>
		protected virtual FTPActiveDataSocket NewActiveDataSocket(BaseSocket listener)
		{
			return new ActiveFtpDataSocket(proxyConnector, listener);
		}

		/// <summary>
		/// A connection to the proxy on which it listens for the server's data connection.
		/// </summary>
		private StandardSocket ListenThroughProxy()
		{
			IPEndPoint proxy = proxyConnector.GetProxyEndpoint();
			StandardSocket sock = new StandardSocket(proxy.AddressFamily, SocketType.Stream, ProtocolType.Tcp, logTag);
			try
			{
				sock.Connect(proxy, timeout);
				proxyConnector.Listen(sock, remoteAddress);
				return sock;
			}
			catch
			{
				sock.Close();
				throw;
			}
		}

		private StandardSocket Listen(IPAddress address)
		{
			int attempts = activePortRange.UseOSAssignment ? 1 : 100;
			Exception last = null;
			for (int i = 0; i < attempts; i++)
			{
				int port = activePortRange.UseOSAssignment ? 0
					: activePortRange.LowPort + random.Next(activePortRange.HighPort - activePortRange.LowPort + 1);
				StandardSocket sock = new StandardSocket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp, logTag);
				try
				{
					sock.Bind(new IPEndPoint(address, port));
					sock.Listen(1);
					return sock;
				}
				catch (SocketException ex)
				{
					last = ex;
					sock.Close();
				}
			}
			throw new IOException("No free port for the active data-channel", last);
		}

		/// <summary>
		/// The six comma-separated numbers of a PASV reply ("h1,h2,h3,h4,p1,p2"), or null if the
		/// reply has none.
		/// </summary>
		public static string ParsePassiveModeReply(string replyText)
		{
			Match m = pasvPattern.Match(replyText);
			if (!m.Success)
				return null;
			StringBuilder sb = new StringBuilder();
			for (int i = 1; i <= 6; i++)
			{
				int value = int.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture);
				if (value > 255)
					return null;
				if (i > 1)
					sb.Append(',');
				sb.Append(value);
			}
			return sb.ToString();
		}

		/// <summary>The port of an EPSV reply, e.g. "(|||6446|)".</summary>
		internal static int ParseEpsvReply(string replyText)
		{
			Match m = epsvPattern.Match(replyText);
			if (!m.Success)
				throw new MalformedReplyException("Malformed EPSV reply: " + replyText);
			return int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
		}

		/// <summary>Closes the control connection.</summary>
		internal virtual void Close()
		{
			if (controlSock != null)
			{
				try
				{
					controlSock.Close();
				}
				finally
				{
					controlSock = null;
					stream = null;
				}
			}
		}
	}

	/// <summary>
	/// The control connection failed (e.g. the server closed it).
	/// </summary>
	[Serializable]
	public class ControlChannelIOException : IOException
	{
		/// <summary>An error with a message.</summary>
		public ControlChannelIOException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// Local ports for active-mode data connections.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class PortRange
	{
		private int lowPort = 1024;
		private int highPort = 5000;
		private bool useOSAssignment;

		/// <summary>Lowest port.</summary>
		[System.ComponentModel.DefaultValue(1024)]
		public int LowPort
		{
			get { return lowPort; }
			set
			{
				if (value < 0 || value > 65535)
					throw new ArgumentOutOfRangeException("LowPort");
				lowPort = value;
			}
		}

		/// <summary>Highest port.</summary>
		[System.ComponentModel.DefaultValue(5000)]
		public int HighPort
		{
			get { return highPort; }
			set
			{
				if (value < 0 || value > 65535)
					throw new ArgumentOutOfRangeException("HighPort");
				highPort = value;
			}
		}

		/// <summary>If true the system picks the port and the range is not used.</summary>
		[System.ComponentModel.DefaultValue(false)]
		public bool UseOSAssignment
		{
			get { return useOSAssignment; }
			set { useOSAssignment = value; }
		}

		/// <summary>"low-high".</summary>
		public override string ToString()
		{
			return useOSAssignment ? "OS" : lowPort + "-" + highPort;
		}
	}
}
