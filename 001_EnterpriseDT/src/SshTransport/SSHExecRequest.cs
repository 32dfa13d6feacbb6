using System;
using System.Text;
using System.Threading;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using EnterpriseDT.Net.Ssh.Tallelio.SSHCV2;
using EnterpriseDT.Util.Debug;
using Ssh.Packets;
using Transport.Channels;
using Transport.Events;

/// <summary>
/// A session channel of the client (RFC 4254) that runs one subsystem or command. It keeps both
/// windows: what is written goes out in packets no larger than the server allows and waits for
/// the server's window; what arrives goes to the channel's receiver (data, EOF, close, and
/// started once the server accepts the subsystem or command), and the command's exit status to
/// the receiver's events.
/// </summary>
internal class SSHExecRequest
{
	private static Logger log = Logger.GetLogger("SSHChannel");

	private SSHSession session;
	private int localId;
	private int remoteId = -1;
	private IDataChannel receiver;
	private IChannelEvents events;
	private ChannelParameters profile;
	private uint localWindowSize;
	private uint localWindow;
	private long remoteWindow;
	private int remoteMaxPacketSize;
	private bool opened;
	private string openFailure;
	private bool closed;
	private bool eofSent;
	private bool closeSent;
	private string request;

	internal SSHExecRequest(SSHSession session, int localId, IDataChannel receiver, ChannelParameters profile)
	{
		this.session = session;
		this.localId = localId;
		this.receiver = receiver;
		this.events = receiver as IChannelEvents;
		this.profile = profile;
		localWindowSize = (uint)profile.WindowSize;
	}

	internal int LocalId
	{
		get { return localId; }
	}

	internal bool IsClosed()
	{
		return closed;
	}

	/// <summary>
	/// The most data one packet to the server may carry.
	/// </summary>
	internal int RemoteMaxPacketSize
	{
		get { return remoteMaxPacketSize; }
	}

	/// <summary>
	/// The bytes that may be sent before the server opens its window again.
	/// </summary>
	internal long RemoteWindow
	{
		get { lock (this) return remoteWindow; }
	}

	/// <summary>
	/// Opens the channel and waits for the server's confirmation. With SendInitialWindowAdjust the
	/// window is announced at one packet and then opened to its full size.
	/// </summary>
	internal void Open()
	{
		int maxPacket = profile.GetMaxPacketSize();
		uint initialWindow = profile.SendInitialWindowAdjust ? (uint)Math.Min(maxPacket, profile.WindowSize) : localWindowSize;
		localWindow = initialWindow;
		SshPacketBuilder open = new SshPacketBuilder();
		open.WritePacketType(PacketType.SSH_MSG_CHANNEL_OPEN);
		open.WriteString("session");
		open.WriteInt32(localId);
		open.WriteUInt32(initialWindow);
		open.WriteInt32(maxPacket);
		session.Send(open.ToByteArray());
		lock (this)
		{
			DateTime start = DateTime.Now;
			while (!opened && openFailure == null && !closed)
				WaitAndCheck(start, "Timed out opening a channel");
			if (!opened)
				throw new SSHException("The server refused the channel: " + (openFailure ?? "connection closed"));
		}
		if (initialWindow < localWindowSize)
		{
			SshPacketBuilder adjust = Message(PacketType.SSH_MSG_CHANNEL_WINDOW_ADJUST);
			adjust.WriteUInt32(localWindowSize - initialWindow);
			localWindow = localWindowSize;
			session.Send(adjust.ToByteArray());
		}
	}

	/// <summary>
	/// Asks the server to run a subsystem or command ("subsystem" or "exec" and its argument); the
	/// receiver is started when the server agrees.
	/// </summary>
	internal void Start(string requestType, string argument)
	{
		request = requestType;
		SshPacketBuilder message = Message(PacketType.SSH_MSG_CHANNEL_REQUEST);
		message.WriteString(requestType);
		message.WriteBool(true);
		message.WriteString(Encoding.UTF8.GetBytes(argument));
		log.Debug("Channel {0}: {1} {2}", localId, requestType, argument);
		session.Send(message.ToByteArray());
	}

	private SshPacketBuilder Message(PacketType type)
	{
		SshPacketBuilder builder = new SshPacketBuilder();
		builder.WritePacketType(type);
		builder.WriteInt32(remoteId);
		return builder;
	}

	/// <summary>
	/// Waits (the caller holds the lock) for a change, up to the session's timeout from start.
	/// </summary>
	private void WaitAndCheck(DateTime start, string timeoutMessage)
	{
		if (session.Timeout > 0 && (DateTime.Now - start).TotalMilliseconds > session.Timeout)
			throw new SSHException(timeoutMessage);
		Monitor.Wait(this, 100);
	}

	internal void Write(byte[] data)
	{
		Write(data, 0, data.Length);
	}

	/// <summary>
	/// Sends data, as far as the server's window allows at a time.
	/// </summary>
	internal void Write(byte[] data, int offset, int count)
	{
		while (count > 0)
		{
			int chunk;
			lock (this)
			{
				DateTime start = DateTime.Now;
				while (remoteWindow <= 0 && !closed)
					WaitAndCheck(start, "Timed out waiting for the server's channel window");
				if (closed || closeSent)
					throw new SSHException("The channel is closed");
				chunk = (int)Math.Min(Math.Min(count, remoteWindow), Math.Max(1, remoteMaxPacketSize - 64));
				remoteWindow -= chunk;
			}
			SshPacketBuilder message = Message(PacketType.SSH_MSG_CHANNEL_DATA);
			message.WriteString(data, offset, chunk);
			session.Send(message.ToByteArray());
			offset += chunk;
			count -= chunk;
		}
	}

	/// <summary>
	/// Waits until the server's window holds at least the given number of bytes.
	/// </summary>
	internal void WaitForWindow(int bytes)
	{
		lock (this)
		{
			DateTime start = DateTime.Now;
			while (remoteWindow < bytes && !closed)
				WaitAndCheck(start, "Timed out waiting for the server's channel window");
		}
	}

	/// <summary>
	/// Tells the server that no more data follows.
	/// </summary>
	internal void SendEof()
	{
		lock (this)
		{
			if (eofSent || closeSent || closed)
				return;
			eofSent = true;
		}
		session.Send(Message(PacketType.SSH_MSG_CHANNEL_EOF).ToByteArray());
	}

	/// <summary>
	/// Closes the channel and waits (up to the timeout) for the server to close its end.
	/// </summary>
	internal void Close()
	{
		try
		{
			if (!SendClose() || session.IsReaderThread())
				return;
			lock (this)
			{
				DateTime start = DateTime.Now;
				while (!closed && !session.IsClosed())
					WaitAndCheck(start, "Timed out closing the channel");
			}
		}
		catch (SSHException e)
		{
			log.Debug("Channel {0}: {1}", localId, e.Message);
		}
	}

	/// <summary>
	/// Sends CLOSE unless it was sent or the channel is closed; false then.
	/// </summary>
	private bool SendClose()
	{
		lock (this)
		{
			if (closeSent || closed || remoteId < 0)
				return false;
			closeSent = true;
		}
		session.Send(Message(PacketType.SSH_MSG_CHANNEL_CLOSE).ToByteArray());
		return true;
	}

	/// <summary>
	/// Handles a message for this channel; the reader stands after the channel number.
	/// </summary>
	internal void ProcessPacket(PacketType type, SSH2DataReader reader)
	{
		switch (type)
		{
			case PacketType.SSH_MSG_CHANNEL_OPEN_CONFIRMATION:
				lock (this)
				{
					remoteId = reader.ReadInt32();
					remoteWindow = reader.ReadUInt32();
					remoteMaxPacketSize = reader.ReadInt32();
					opened = true;
					Monitor.PulseAll(this);
				}
				break;
			case PacketType.SSH_MSG_CHANNEL_OPEN_FAILURE:
				reader.ReadInt32();
				lock (this)
				{
					openFailure = Encoding.UTF8.GetString(reader.ReadString());
					Monitor.PulseAll(this);
				}
				session.RemoveChannel(localId);
				break;
			case PacketType.SSH_MSG_CHANNEL_WINDOW_ADJUST:
				lock (this)
				{
					remoteWindow += reader.ReadUInt32();
					Monitor.PulseAll(this);
				}
				break;
			case PacketType.SSH_MSG_CHANNEL_DATA:
				byte[] data = reader.ReadString();
				ConsumeWindow(data.Length);
				receiver.Write(data, 0, data.Length);
				break;
			case PacketType.SSH_MSG_CHANNEL_EXTENDED_DATA:
				int dataType = reader.ReadInt32();
				byte[] extended = reader.ReadString();
				ConsumeWindow(extended.Length);
				receiver.OnExtendedData(dataType, extended);
				break;
			case PacketType.SSH_MSG_CHANNEL_EOF:
				log.Debug("Channel {0}: EOF", localId);
				receiver.Connect();
				break;
			case PacketType.SSH_MSG_CHANNEL_CLOSE:
				log.Debug("Channel {0}: closed by the server", localId);
				bool answer;
				lock (this)
				{
					closed = true;
					answer = !closeSent;
					closeSent = true;
					Monitor.PulseAll(this);
				}
				session.RemoveChannel(localId);
				if (answer)
				{
					try
					{
						session.Send(Message(PacketType.SSH_MSG_CHANNEL_CLOSE).ToByteArray());
					}
					catch (SSHException e)
					{
						log.Debug("Close not answered: " + e.Message);
					}
				}
				receiver.Flush();
				break;
			case PacketType.SSH_MSG_CHANNEL_REQUEST:
				HandleRequest(reader);
				break;
			case PacketType.SSH_MSG_CHANNEL_SUCCESS:
				log.Debug("Channel {0}: {1} accepted", localId, request);
				receiver.Disconnect();
				break;
			case PacketType.SSH_MSG_CHANNEL_FAILURE:
				log.Warn("Channel {0}: the server refused {1}", localId, request);
				receiver.RaiseFailure(new SSHException("The server refused " + request), "The server refused " + request);
				if (events != null)
					events.OnStatus(-1, "The server refused " + request);
				SendClose();
				break;
		}
	}

	/// <summary>
	/// The server's requests: the exit status or signal of the command goes to the receiver's
	/// events; others are refused when the server wants an answer.
	/// </summary>
	private void HandleRequest(SSH2DataReader reader)
	{
		string name = Encoding.ASCII.GetString(reader.ReadString());
		bool wantReply = reader.ReadBool();
		if (name == "exit-status")
		{
			int status = reader.ReadInt32();
			log.Debug("Channel {0}: exit status {1}", localId, status);
			if (events != null)
				events.OnStatus(status, name);
		}
		else if (name == "exit-signal")
		{
			string signal = Encoding.ASCII.GetString(reader.ReadString());
			if (events != null)
				events.OnStatus(-1, "signal " + signal);
		}
		if (wantReply)
			session.Send(Message(PacketType.SSH_MSG_CHANNEL_FAILURE).ToByteArray());
	}

	/// <summary>
	/// Counts received data against the window and opens it again once half is used.
	/// </summary>
	private void ConsumeWindow(int count)
	{
		uint adjust = 0;
		lock (this)
		{
			localWindow = count > localWindow ? 0 : localWindow - (uint)count;
			if (localWindow < localWindowSize / 2 && !closed)
			{
				adjust = localWindowSize - localWindow;
				localWindow = localWindowSize;
			}
		}
		if (adjust > 0)
		{
			SshPacketBuilder message = Message(PacketType.SSH_MSG_CHANNEL_WINDOW_ADJUST);
			message.WriteUInt32(adjust);
			session.Send(message.ToByteArray());
		}
	}

	/// <summary>
	/// The connection is gone: the receiver learns of the error and the channel ends.
	/// </summary>
	internal void OnConnectionLost(Exception e)
	{
		lock (this)
		{
			closed = true;
			Monitor.PulseAll(this);
		}
		receiver.RaiseFailure(e, e.Message);
		receiver.Flush();
	}
}
