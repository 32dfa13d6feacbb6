using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using EnterpriseDT.Net.Ssh;
using EnterpriseDT.Net.Ssh.Tallelio.PKI;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using EnterpriseDT.Net.Ssh.Tallelio.SSHCV2;
using EnterpriseDT.Util.Debug;
using Ssh.Packets;
using SshReceivers;
using Transport.Channels;
using Transport.Events;

/// <summary>
/// What the server said of itself when the connection opened.
/// </summary>
internal interface ISessionBanner
{
	string GetServerVersion();
}

/// <summary>
/// The server ended the connection while it was being set up; the code is the SSH disconnect
/// reason it gave.
/// </summary>
internal class SshConnectException : SSHException
{
	private int errorCode;

	internal SshConnectException(string message, int errorCode) : base(message)
	{
		this.errorCode = errorCode;
	}

	internal int GetErrorCode()
	{
		return errorCode;
	}
}

/// <summary>
/// The client end of an SSH connection over a connected socket (RFC 4253, 4252, 4254): the
/// version exchange, the key exchange (the parameters' host key check decides whether the server
/// is accepted), user authentication by password, public key or keyboard-interactive, and the
/// session channels that SFTP, SCP and commands run in. A background thread reads the socket; the
/// connection's own events (debug messages, prompts, errors, the end) go to its receiver.
/// </summary>
internal class SSHSession : IKeyExchangeHost, Core.Listeners.ISessionListener, ISessionBanner
{
	private static Logger log = Logger.GetLogger("SSHSession");

	private const int MaxVersionLines = 50;

	private Socket socket;
	private ChannelParameters profile;
	private SshConnectionReceiver receiver;
	private ILogTag logTag;
	private SshTransport transport;
	private KeyExchange kex;
	private ClientInfo versions = new ClientInfo();
	private Thread readerThread;

	// sending: the keys in force, the sequence number, and what waits for a key exchange to end
	private object sendLock = new object();
	private BlockCiphers.BlockTransformBase cipher;
	private Crypto.HashAlgorithmBase mac;
	private Ssh.Compression.ICompressor compressor;
	private int sequence;
	private bool kexRunning;
	private bool keysInstalled;
	private List<byte[]> deferred = new List<byte[]>();

	// messages of the transport and authentication layers that the connecting thread waits for
	private BlockingCollection<byte[]> control = new BlockingCollection<byte[]>();
	private Dictionary<int, SSHExecRequest> channels = new Dictionary<int, SSHExecRequest>();
	private int nextChannelId;
	private bool connected;
	private bool closed;
	private bool closeBehindConnect = true;
	private Exception failure;
	private string banner;

	internal int Timeout;

	private SSHSession(ChannelParameters profile, SshConnectionReceiver receiver, Socket socket, ILogTag logTag)
	{
		this.profile = profile;
		this.receiver = receiver;
		this.socket = socket;
		this.logTag = logTag;
		Timeout = profile.Timeout;
		transport = new SshTransport(this);
	}

	/// <summary>
	/// Sets up the connection on a connected socket and logs the user in; throws
	/// SSHAuthenticationException when the server refuses the user, SshConnectException when it
	/// disconnects, SSHException for other failures (the socket is then closed).
	/// </summary>
	internal static SSHSession Open(ChannelParameters profile, SshConnectionReceiver receiver, Socket socket, ILogTag logTag)
	{
		SSHSession session = new SSHSession(profile, receiver, socket, logTag);
		try
		{
			session.Connect();
			return session;
		}
		catch (Exception)
		{
			session.Close();
			throw;
		}
	}

	private void Connect()
	{
		versions.ClientVersion = "SSH-2.0-EnterpriseDT_" + typeof(SSHSession).Assembly.GetName().Version;
		socket.ReceiveTimeout = Timeout;
		byte[] line = Encoding.ASCII.GetBytes(versions.ClientVersion + "\r\n");
		socket.Send(line);
		versions.ServerVersion = ReadServerVersion();
		log.Debug("Server version=" + versions.ServerVersion);
		ClientVersions.Validate(versions.ServerVersion);
		socket.ReceiveTimeout = 0;

		// this side's KEXINIT goes out before the reading starts, so that the server's does not
		// make the exchange send a second one
		kex = new KeyExchange(this, profile, profile.GetHostKeyVerification());
		kexRunning = true;
		kex.Start();
		readerThread = new Thread(ReadLoop);
		readerThread.IsBackground = true;
		readerThread.Name = "SSH reader";
		readerThread.Start();
		lock (sendLock)
		{
			DateTime start = DateTime.Now;
			while (!keysInstalled)
			{
				CheckFailure();
				if (Timeout > 0 && (DateTime.Now - start).TotalMilliseconds > Timeout)
					throw new SSHException("Timed out in the key exchange");
				Monitor.Wait(sendLock, 100);
			}
		}

		SshPacketBuilder request = Message(PacketType.SSH_MSG_SERVICE_REQUEST);
		request.WriteString(ServiceNames.USER_AUTH_SERVICE);
		Send(request.ToByteArray());
		ExpectControl(PacketType.SSH_MSG_SERVICE_ACCEPT);
		Authenticate();
		connected = true;
		log.Debug("Logged in as " + profile.UserName);
	}

	/// <summary>
	/// Reads lines until the server's identification string (lines before it are a greeting).
	/// </summary>
	private string ReadServerVersion()
	{
		byte[] one = new byte[1];
		for (int lines = 0; lines < MaxVersionLines; lines++)
		{
			StringBuilder text = new StringBuilder();
			while (true)
			{
				if (socket.Receive(one) <= 0)
					throw new SSHException("The server closed the connection before identifying itself");
				if (one[0] == '\n')
					break;
				if (text.Length > 1024)
					throw new SSHException("The server's identification is too long");
				text.Append((char)one[0]);
			}
			string version = text.ToString().TrimEnd('\r');
			if (version.StartsWith("SSH-"))
				return version;
			log.Debug("Server greeting: " + version);
		}
		throw new SSHException("The server did not identify itself");
	}

	// ---- user authentication (RFC 4252, RFC 4256) ----

	private void Authenticate()
	{
		string[] allowed = RequestAuthentication("none", null);
		if (allowed == null)
			return;
		AuthenticationType type = profile.GetAuthenticationTypes();
		if (type == AuthenticationType.PublicKey || type == AuthenticationType.PublicKeyAndPassword)
		{
			if (Array.IndexOf(allowed, "publickey") < 0)
				throw new SSHAuthenticationException("The server does not accept public keys (it accepts " + string.Join(",", allowed) + ")");
			bool partial;
			allowed = PublicKeyLogin(out partial);
			if (allowed == null)
				return;
			if (type == AuthenticationType.PublicKey || !partial)
				throw new SSHAuthenticationException("Public key authentication failed");
		}
		if (type != AuthenticationType.KeyboardInteractive && Array.IndexOf(allowed, "password") >= 0)
		{
			allowed = PasswordLogin();
			if (allowed == null)
				return;
			if (!profile.GetRetryAuth())
				throw new SSHAuthenticationException("Password authentication failed");
		}
		if (Array.IndexOf(allowed, "keyboard-interactive") >= 0)
		{
			if (KeyboardInteractiveLogin() == null)
				return;
			throw new SSHAuthenticationException("Keyboard-interactive authentication failed");
		}
		throw new SSHAuthenticationException("Authentication failed (the server accepts " + string.Join(",", allowed) + ")");
	}

	private SshPacketBuilder AuthenticationRequest(string method)
	{
		SshPacketBuilder request = Message(PacketType.SSH_MSG_USERAUTH_REQUEST);
		request.WriteString(Encoding.UTF8.GetBytes(profile.UserName ?? ""));
		request.WriteString(ServiceNames.CONNECTION_SERVICE);
		request.WriteString(method);
		return request;
	}

	/// <summary>
	/// Sends a request of a method with no further exchange; null on success, else the methods
	/// that can continue.
	/// </summary>
	private string[] RequestAuthentication(string method, SshPacketBuilder request)
	{
		bool partial;
		Send((request ?? AuthenticationRequest(method)).ToByteArray());
		return AuthenticationResult(NextAuthenticationMessage(), out partial);
	}

	/// <summary>
	/// Null for SUCCESS; the methods that can continue for FAILURE.
	/// </summary>
	private static string[] AuthenticationResult(byte[] message, out bool partial)
	{
		SSH2DataReader reader = new SSH2DataReader(message);
		PacketType type = reader.ReadPacketType();
		partial = false;
		if (type == PacketType.SSH_MSG_USERAUTH_SUCCESS)
			return null;
		if (type != PacketType.SSH_MSG_USERAUTH_FAILURE)
			throw new SSHException("Unexpected message " + type + " in user authentication");
		string methods = Encoding.ASCII.GetString(reader.ReadString());
		partial = reader.ReadBool();
		return methods.Length == 0 ? new string[0] : methods.Split(',');
	}

	private string[] PasswordLogin()
	{
		SshPacketBuilder request = AuthenticationRequest("password");
		request.WriteBool(false);
		request.WriteString(Encoding.UTF8.GetBytes(profile.Password ?? ""));
		Send(request.ToByteArray());
		byte[] message = NextAuthenticationMessage();
		if (message[0] == (byte)PacketType.SSH_MSG_USERAUTH_PASSWD_CHANGEREQ)
			throw new SSHAuthenticationException("The server asks for the password to be changed");
		bool partial;
		return AuthenticationResult(message, out partial);
	}

	private string[] PublicKeyLogin(out bool partial)
	{
		KeyPair key = LoadPrivateKey();
		string algorithm = AlgorithmNames.GetName(key.Algorithm);
		byte[] blob = key.GetPublicKeyBlob();
		SshPacketBuilder request = AuthenticationRequest("publickey");
		request.WriteBool(true);
		request.WriteString(algorithm);
		request.WriteBlob(blob);
		SshDataWriter signed = new SshDataWriter();
		signed.WriteString(kex.SessionId);
		signed.Write(request.ToByteArray());
		request.WriteBlob(key.SignBlob(signed.ToByteArray()));
		Send(request.ToByteArray());
		return AuthenticationResult(NextAuthenticationMessage(), out partial);
	}

	/// <summary>
	/// The user's private key, from the key bytes or else the key file.
	/// </summary>
	private KeyPair LoadPrivateKey()
	{
		PrivateKeys.PrivateKeyFactory keys = new PrivateKeys.PrivateKeyFactory();
		if (profile.GetPrivateKeyBytes() != null)
			return keys.ReadKey(profile.GetPrivateKeyBytes(), profile.GetPrivateKeyPassphrase());
		return keys.ReadKeyFile(profile.GetPrivateKeyFile(), profile.GetPrivateKeyPassphrase());
	}

	private string[] KeyboardInteractiveLogin()
	{
		SshPacketBuilder request = AuthenticationRequest("keyboard-interactive");
		request.WriteString("");
		request.WriteString("");
		Send(request.ToByteArray());
		while (true)
		{
			byte[] message = NextAuthenticationMessage();
			if (message[0] != (byte)PacketType.SSH_MSG_USERAUTH_INFO_REQUEST)
			{
				bool partial;
				return AuthenticationResult(message, out partial);
			}
			SSH2DataReader reader = new SSH2DataReader(message);
			reader.ReadByte();
			reader.ReadString();
			reader.ReadString();
			reader.ReadString();
			string[] prompts = new string[reader.ReadInt32()];
			for (int i = 0; i < prompts.Length; i++)
			{
				prompts[i] = Encoding.UTF8.GetString(reader.ReadString());
				reader.ReadBool();
			}
			string[] responses = prompts.Length == 0 ? new string[0] : receiver.TransformNames(prompts);
			log.Debug("Answering {0} of {1} keyboard-interactive prompts", responses.Length, prompts.Length);
			SshPacketBuilder answer = Message(PacketType.SSH_MSG_USERAUTH_INFO_RESPONSE);
			answer.WriteInt32(responses.Length);
			foreach (string response in responses)
				answer.WriteString(Encoding.UTF8.GetBytes(response ?? ""));
			Send(answer.ToByteArray());
		}
	}

	private byte[] NextAuthenticationMessage()
	{
		while (true)
		{
			byte[] message = NextControl();
			if (message[0] != (byte)PacketType.SSH_MSG_USERAUTH_BANNER)
				return message;
			SSH2DataReader reader = new SSH2DataReader(message);
			reader.ReadByte();
			banner = Encoding.UTF8.GetString(reader.ReadString());
			log.Info("Server banner: " + banner);
		}
	}

	private void ExpectControl(PacketType type)
	{
		byte[] message = NextControl();
		if (message[0] != (byte)type)
			throw new SSHException("Expected " + type + " but received message " + message[0]);
	}

	private byte[] NextControl()
	{
		DateTime start = DateTime.Now;
		byte[] message;
		while (!control.TryTake(out message, 100))
		{
			CheckFailure();
			if (Timeout > 0 && (DateTime.Now - start).TotalMilliseconds > Timeout)
				throw new SSHException("Timed out waiting for the server");
		}
		return message;
	}

	private void CheckFailure()
	{
		if (failure is SSHException)
			throw failure is SshConnectException
				? new SshConnectException(failure.Message, ((SshConnectException)failure).GetErrorCode())
				: new SSHException(failure.Message, failure);
		if (failure != null)
			throw new SSHException(failure.Message, failure);
		if (closed)
			throw new SSHException("The connection is closed");
	}

	// ---- channels (RFC 4254) ----

	/// <summary>
	/// Opens a session channel for SFTP; the receiver learns when the sftp subsystem runs.
	/// </summary>
	internal SftpClient.SftpSession OpenSFTPChannel(SftpReceivers.SftpChannelReceiver channelReceiver)
	{
		SSHExecRequest channel = OpenSessionChannel(channelReceiver);
		channel.Start("subsystem", "sftp");
		return new SftpClient.SftpSession(this, channel);
	}

	/// <summary>
	/// Runs a command in a session channel of its own; its output goes to the stream.
	/// </summary>
	internal SSHExecRequest ExecCommand(ChannelInputStream output, string command)
	{
		SSHExecRequest channel = OpenSessionChannel(output);
		output.SetChannel(channel);
		channel.Start("exec", command);
		return channel;
	}

	/// <summary>
	/// Runs an scp command in a session channel of its own.
	/// </summary>
	internal ScpTransfer2 OpenScp(ScpSession scp, string command)
	{
		SSHExecRequest channel = OpenSessionChannel(scp);
		channel.Start("exec", command);
		return new ScpTransfer2(channel, scp);
	}

	private SSHExecRequest OpenSessionChannel(IDataChannel channelReceiver)
	{
		SSHExecRequest channel;
		lock (channels)
		{
			CheckFailure();
			channel = new SSHExecRequest(this, nextChannelId++, channelReceiver, profile);
			channels[channel.LocalId] = channel;
		}
		channel.Open();
		receiver.AttachChannel(channelReceiver, new AuthenticationEventArgs(profile.UserName, profile.GetAuthenticationTypes()));
		return channel;
	}

	internal void RemoveChannel(int localId)
	{
		lock (channels)
			channels.Remove(localId);
	}

	/// <summary>
	/// A channel has closed: the connection ends with its last channel unless it should stay
	/// open behind it (see SetCloseBehindConnect).
	/// </summary>
	internal void OnChannelClose(string reason)
	{
		int open;
		lock (channels)
			open = channels.Count;
		if (open == 0 && closeBehindConnect && !closed)
		{
			log.Debug("Last channel closed - disconnecting");
			SendDisconnect(reason);
			Close();
		}
	}

	/// <summary>
	/// Whether the connection closes when its last channel does (the default).
	/// </summary>
	internal void SetCloseBehindConnect(bool value)
	{
		closeBehindConnect = value;
	}

	// ---- the transport ----

	private static SshPacketBuilder Message(PacketType type)
	{
		SshPacketBuilder builder = new SshPacketBuilder();
		builder.WritePacketType(type);
		return builder;
	}

	/// <summary>
	/// Sends a message under the keys in force. While keys are exchanged, other messages wait
	/// (those the reading thread sends go out when the exchange ends).
	/// </summary>
	internal void Send(byte[] payload)
	{
		byte type = payload[0];
		bool transportMessage = type < 50;
		lock (sendLock)
		{
			while (kexRunning && !transportMessage)
			{
				if (Thread.CurrentThread == readerThread)
				{
					deferred.Add(payload);
					return;
				}
				CheckFailure();
				Monitor.Wait(sendLock, 100);
			}
			if (closed)
				throw new SSHException("The connection is closed");
			SendNow(payload);
		}
	}

	private void SendNow(byte[] payload)
	{
		if (compressor != null)
			payload = compressor.Compress(payload);
		SshPacket packet = transport.BuildPacket(payload, cipher == null ? 8 : cipher.BlockSize, profile.RandomPadding);
		if (mac != null)
			packet.ComputeMac(mac, sequence);
		sequence++;
		byte[] data = packet.Encrypt(cipher);
		int sent = 0;
		while (sent < data.Length)
			sent += socket.Send(data, sent, data.Length - sent, SocketFlags.None);
	}

	private void ReadLoop()
	{
		Logger.SetTag(logTag);
		byte[] buffer = new byte[65536];
		try
		{
			while (true)
			{
				int count = socket.Receive(buffer);
				if (count <= 0)
					throw new SSHException("The server closed the connection");
				transport.ProcessData(buffer, 0, count);
			}
		}
		catch (Exception e)
		{
			try
			{
				Fail(e);
			}
			catch (Exception notified)
			{
				log.Error("Ending the connection failed", notified);
			}
		}
	}

	/// <summary>
	/// The connection is lost: everything waiting on it is released, and the receiver learns of
	/// the end once the connection had been set up.
	/// </summary>
	private void Fail(Exception e)
	{
		bool wasClosed = closed;
		lock (sendLock)
		{
			if (failure == null && !closed)
				failure = e;
			closed = true;
			Monitor.PulseAll(sendLock);
		}
		if (!wasClosed)
			log.Debug("Connection ended: " + e.Message);
		CloseSocket();
		SSHExecRequest[] open;
		lock (channels)
		{
			open = new SSHExecRequest[channels.Count];
			channels.Values.CopyTo(open, 0);
			channels.Clear();
		}
		foreach (SSHExecRequest channel in open)
		{
			try
			{
				channel.OnConnectionLost(e);
			}
			catch (Exception notified)
			{
				log.Warn("Channel {0} not told of the end: {1}", channel.LocalId, notified.Message);
			}
		}
		if (connected && !wasClosed)
		{
			receiver.OnError(e, "Connection lost: " + e.Message);
			receiver.OnStatus(-1, e.Message);
		}
	}

	public void OnSession(SshPacket packet)
	{
		byte[] data = packet.GetData();
		SSH2DataReader reader = new SSH2DataReader(data);
		PacketType type = reader.ReadPacketType();
		byte code = (byte)type;
		if (code >= 20 && code < 50)
		{
			if (type == PacketType.SSH_MSG_KEXINIT)
			{
				lock (sendLock)
					kexRunning = true;
			}
			kex.ProcessPacket(packet);
			return;
		}
		switch (type)
		{
			case PacketType.SSH_MSG_DISCONNECT:
				int reason = reader.ReadInt32();
				string description = Encoding.UTF8.GetString(reader.ReadString());
				log.Debug("Server disconnected: " + description + " (" + reason + ")");
				throw new SshConnectException("The server disconnected: " + description, reason);
			case PacketType.SSH_MSG_IGNORE:
				receiver.OnSend(reader.ReadString());
				return;
			case PacketType.SSH_MSG_DEBUG:
				bool display = reader.ReadBool();
				receiver.OnReceive(display, reader.ReadString());
				return;
			case PacketType.SSH_MSG_UNIMPLEMENTED:
				log.Warn("The server did not understand message " + reader.ReadInt32());
				return;
			case PacketType.SSH_MSG_GLOBAL_REQUEST:
				reader.ReadString();
				if (reader.ReadBool())
					Send(new byte[] { (byte)PacketType.SSH_MSG_REQUEST_FAILURE });
				return;
			case PacketType.SSH_MSG_CHANNEL_OPEN:
				RefuseChannel(reader);
				return;
		}
		if (code >= (byte)PacketType.SSH_MSG_CHANNEL_OPEN_CONFIRMATION && code <= (byte)PacketType.SSH_MSG_CHANNEL_FAILURE)
		{
			SSHExecRequest channel;
			int localId = reader.ReadInt32();
			lock (channels)
				channels.TryGetValue(localId, out channel);
			if (channel != null)
				channel.ProcessPacket(type, reader);
			else
				log.Debug("Message {0} for unknown channel {1}", type, localId);
			return;
		}
		if (code < 80 || code == (byte)PacketType.SSH_MSG_REQUEST_SUCCESS || code == (byte)PacketType.SSH_MSG_REQUEST_FAILURE)
		{
			control.Add(data);
			return;
		}
		receiver.OnFrame(code, data);
	}

	/// <summary>
	/// The server opens a channel to the client (forwarding); the receiver decides, and the
	/// client accepts none that it did not ask for.
	/// </summary>
	private void RefuseChannel(SSH2DataReader reader)
	{
		string channelType = Encoding.ASCII.GetString(reader.ReadString());
		int senderChannel = reader.ReadInt32();
		SessionInfo decision = receiver.Negotiate(channelType, 0, profile.UserName, 0);
		log.Debug("Server opened a {0} channel (accept={1})", channelType, decision.Accept);
		SshPacketBuilder refusal = Message(PacketType.SSH_MSG_CHANNEL_OPEN_FAILURE);
		refusal.WriteInt32(senderChannel);
		refusal.WriteInt32(1);
		refusal.WriteString("Channels are not accepted by this client");
		refusal.WriteString("");
		Send(refusal.ToByteArray());
	}

	public void OnClosed()
	{
		Fail(new SSHException("The connection is closed"));
	}

	public void OnError(Exception exception, string message)
	{
		Fail(exception);
	}

	// ---- IKeyExchangeHost ----

	bool IKeyExchangeHost.IsServer
	{
		get { return false; }
	}

	ClientInfo IKeyExchangeHost.Versions
	{
		get { return versions; }
	}

	void IKeyExchangeHost.Send(byte[] payload)
	{
		Send(payload);
	}

	void IKeyExchangeHost.SetKeys(byte[] sessionId, BlockCiphers.BlockTransformBase outgoingCipher, BlockCiphers.BlockTransformBase incomingCipher,
		Crypto.HashAlgorithmBase outgoingMac, Crypto.HashAlgorithmBase incomingMac,
		Ssh.Compression.ICompressor outgoingCompressor, Ssh.Compression.ICompressor incomingCompressor)
	{
		lock (sendLock)
		{
			cipher = outgoingCipher;
			mac = outgoingMac;
			compressor = outgoingCompressor;
			transport.SetIncomingKeys(incomingCipher, profile.CheckMACs ? incomingMac : null);
			transport.SetDecompressor(incomingCompressor);
			kexRunning = false;
			keysInstalled = true;
			foreach (byte[] payload in deferred)
				SendNow(payload);
			deferred.Clear();
			Monitor.PulseAll(sendLock);
		}
	}

	KeyPair IKeyExchangeHost.GetHostKey(PublicKeyAlgorithm algorithm)
	{
		return null;
	}

	// ---- the session as its callers see it ----

	public string GetServerVersion()
	{
		return banner == null ? versions.ServerVersion : versions.ServerVersion + "\n" + banner.TrimEnd();
	}

	/// <summary>
	/// The line end of the server's system: CR LF when its identification names Windows, else LF.
	/// </summary>
	internal string GetServerEOL()
	{
		return versions.ServerVersion != null && versions.ServerVersion.IndexOf("Windows", StringComparison.OrdinalIgnoreCase) >= 0
			? "\r\n" : "\n";
	}

	internal bool IsClosed()
	{
		return closed;
	}

	/// <summary>
	/// True on the thread that reads the socket, which must not wait for the server.
	/// </summary>
	internal bool IsReaderThread()
	{
		return Thread.CurrentThread == readerThread;
	}

	/// <summary>
	/// Tells the server that the client ends the connection.
	/// </summary>
	internal void SendDisconnect(string reason)
	{
		if (closed)
			return;
		SshPacketBuilder message = Message(PacketType.SSH_MSG_DISCONNECT);
		message.WriteInt32((int)DisconnectReason.SSH_DISCONNECT_BY_APPLICATION);
		message.WriteString(Encoding.UTF8.GetBytes(reason ?? ""));
		message.WriteString("");
		try
		{
			Send(message.ToByteArray());
		}
		catch (Exception e)
		{
			log.Debug("Disconnect not sent: " + e.Message);
		}
	}

	internal void Close()
	{
		lock (sendLock)
		{
			closed = true;
			Monitor.PulseAll(sendLock);
		}
		CloseSocket();
	}

	private void CloseSocket()
	{
		try
		{
			socket.Shutdown(SocketShutdown.Both);
		}
		catch (Exception)
		{
		}
		socket.Close();
	}
}
