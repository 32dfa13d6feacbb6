using System;
using System.Collections.Generic;
using System.Text;
using App.Sessions;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using EnterpriseDT.Net.Ssh.Tallelio.SSHCV2;
using EnterpriseDT.Util.Debug;
using SftpServer;
using Ssh.Packets;
using Transport.Channels;

namespace SshServerChannels
{
    /// <summary>
    /// One channel of an SSH connection on the server (RFC 4254): it keeps both windows, takes
    /// the client's channel messages and requests, and routes the channel to what serves it: the
    /// sftp subsystem, an scp or shell command (exec), a shell, or a TCP forward. What is written
    /// to it goes out as CHANNEL_DATA in packets no larger than the client allows and only as far
    /// as the client's window reaches; the rest (and the exit status and close behind it) waits
    /// for the client's WINDOW_ADJUST, in order.
    /// </summary>
    internal class SshServerChannel
    {
        private static Logger log = Logger.GetLogger("SSHServerChannel");

        private SftpConnection connection;
        private int localId;
        private int remoteId;
        private uint localWindowSize;
        private uint localWindow;
        private int localMaxPacketSize;
        private long remoteWindow;
        private int remoteMaxPacketSize;
        private IDataChannel receiver;
        private string terminalType = "";
        // the command line of an exec request that the shell runs
        private string script;
        private bool closed;
        private bool closeRequested;
        private bool closeSent;
        private bool eofSent;
        private bool exitStatusSent;
        // messages waiting for window: CHANNEL_DATA payloads and what must follow them
        private Queue<byte[]> outgoing = new Queue<byte[]>();

        internal SshServerChannel(SftpConnection connection, int localId, int remoteId, ChannelParameters parameters,
            uint remoteWindowSize, int remoteMaxPacketSize)
        {
            this.connection = connection;
            this.localId = localId;
            this.remoteId = remoteId;
            this.remoteWindow = remoteWindowSize;
            this.remoteMaxPacketSize = remoteMaxPacketSize;
            localWindowSize = (uint)parameters.WindowSize;
            localWindow = localWindowSize;
            localMaxPacketSize = parameters.GetMaxPacketSize();
        }

        internal int LocalId
        {
            get { return localId; }
        }

        internal int RemoteId
        {
            get { return remoteId; }
        }

        internal uint LocalWindowSize
        {
            get { return localWindowSize; }
        }

        internal int LocalMaxPacketSize
        {
            get { return localMaxPacketSize; }
        }

        /// <summary>
        /// The bytes the client may still send before it must wait for a WINDOW_ADJUST.
        /// </summary>
        internal uint LocalWindow
        {
            get { return localWindow; }
        }

        /// <summary>
        /// The bytes this side may still send.
        /// </summary>
        internal long RemoteWindow
        {
            get { lock (outgoing) return remoteWindow; }
        }

        internal void SetReceiver(IDataChannel receiver)
        {
            this.receiver = receiver;
        }

        internal string ReceiverName()
        {
            return receiver != null ? receiver.Name() : null;
        }

        internal bool IsClosed()
        {
            return closed || closeRequested;
        }

        private SftpSession Session
        {
            get { return connection.SFTPSession; }
        }

        /// <summary>
        /// Handles a channel message; the reader stands after the recipient channel number.
        /// </summary>
        internal void ProcessPacket(PacketType type, int length, SSH2DataReader reader)
        {
            switch (type)
            {
                case PacketType.SSH_MSG_CHANNEL_WINDOW_ADJUST:
                    uint bytes = reader.ReadUInt32();
                    lock (outgoing)
                        remoteWindow += bytes;
                    Flush();
                    break;
                case PacketType.SSH_MSG_CHANNEL_DATA:
                    byte[] data = reader.ReadString();
                    ConsumeWindow(data.Length);
                    if (receiver != null)
                        receiver.Write(data, 0, data.Length);
                    break;
                case PacketType.SSH_MSG_CHANNEL_EXTENDED_DATA:
                    int dataType = reader.ReadInt32();
                    byte[] extended = reader.ReadString();
                    ConsumeWindow(extended.Length);
                    if (receiver != null)
                        receiver.OnExtendedData(dataType, extended);
                    break;
                case PacketType.SSH_MSG_CHANNEL_EOF:
                    log.Debug("Channel {0}: EOF", localId);
                    // the receiver finishes and sends its exit status (0 when it sends none); then the
                    // channel closes
                    if (receiver != null)
                        receiver.Connect();
                    if (!exitStatusSent)
                        SendExitStatus(0);
                    CloseIfOpen();
                    break;
                case PacketType.SSH_MSG_CHANNEL_CLOSE:
                    log.Debug("Channel {0}: close", localId);
                    closed = true;
                    if (receiver != null)
                        receiver.Flush();
                    lock (outgoing)
                    {
                        outgoing.Clear();
                        if (!closeSent)
                        {
                            closeSent = true;
                            connection.SendEncrypted(Message(PacketType.SSH_MSG_CHANNEL_CLOSE).ToByteArray());
                        }
                    }
                    connection.UnregisterChannel(localId);
                    break;
                case PacketType.SSH_MSG_CHANNEL_REQUEST:
                    string request = Encoding.ASCII.GetString(reader.ReadString());
                    bool wantReply = reader.ReadBool();
                    bool accepted = false;
                    try
                    {
                        accepted = HandleRequest(request, reader);
                    }
                    catch (Exception e)
                    {
                        log.Error("Channel request " + request + " failed", e);
                    }
                    if (wantReply)
                        SendRaw(Message(accepted ? PacketType.SSH_MSG_CHANNEL_SUCCESS : PacketType.SSH_MSG_CHANNEL_FAILURE).ToByteArray());
                    // the receiver starts once the client knows its request succeeded
                    if (accepted && IsStartRequest(request))
                    {
                        receiver.Disconnect();
                        if (script != null && receiver is Ssh.Javascript.JavascriptShell)
                            ((Ssh.Javascript.JavascriptShell)receiver).RunScript(script);
                        else if (script != null)
                            ((App.Terminal.UnixShell)receiver).RunScript(script);
                    }
                    break;
                default:
                    log.Debug("Channel {0}: {1} ignored", localId, type);
                    break;
            }
        }

        /// <summary>
        /// Counts received data against the window and opens it again once half is used.
        /// </summary>
        private void ConsumeWindow(int count)
        {
            if (count > localWindow)
                throw new SSHException("Client sent " + count + " bytes beyond the window of channel " + localId);
            localWindow -= (uint)count;
            if (localWindow < localWindowSize / 2 && !closed)
            {
                uint adjust = localWindowSize - localWindow;
                localWindow = localWindowSize;
                SshPacketBuilder builder = Message(PacketType.SSH_MSG_CHANNEL_WINDOW_ADJUST);
                builder.WriteUInt32(adjust);
                SendRaw(builder.ToByteArray());
            }
        }

        private static bool IsStartRequest(string request)
        {
            return request == "shell" || request == "exec" || request == "subsystem";
        }

        /// <summary>
        /// Routes the channel on the client's request; false refuses it.
        /// </summary>
        private bool HandleRequest(string request, SSH2DataReader reader)
        {
            log.Debug("Channel {0}: request {1}", localId, request);
            SftpConfiguration.SshServerConfiguration configuration = connection.Configuration;
            Users.FtpUser user = Session.User;
            if (receiver != null && IsStartRequest(request))
            {
                log.Warn("Channel {0} already runs {1}", localId, receiver.Name());
                return false;
            }
            switch (request)
            {
                case "pty-req":
                    terminalType = Encoding.ASCII.GetString(reader.ReadString());
                    return true;
                case "env":
                case "window-change":
                    return true;
                case "subsystem":
                    string subsystem = Encoding.ASCII.GetString(reader.ReadString());
                    if (subsystem != "sftp" || !configuration.SFTPEnabled || !user.SFTPEnabled)
                    {
                        log.Warn("Subsystem {0} refused", subsystem);
                        return false;
                    }
                    receiver = new SftpServer.SftpSubsystemServer(connection.Site.Server.PlugInManager, this, Session, connection.LogTag);
                    return true;
                case "exec":
                    string command = Encoding.UTF8.GetString(reader.ReadString());
                    log.Info("Exec '{0}'", command);
                    if (command.Trim().StartsWith("scp "))
                    {
                        if (!configuration.SCPEnabled || !user.SCPEnabled)
                        {
                            log.Warn("SCP is disabled");
                            return false;
                        }
                        receiver = new ScpTransfer.ScpChannelHandler(command, this, Session, false);
                        return true;
                    }
                    if (!configuration.SSHTerminalEnabled || !user.SSHTerminalEnabled)
                        return false;
                    if (UsesJavascriptShell())
                        receiver = new Ssh.Javascript.JavascriptShell(this, Session, false, true);
                    else
                        receiver = new App.Terminal.UnixShell(this, Session, false, true);
                    script = command;
                    return true;
                case "shell":
                    if (!configuration.SSHTerminalEnabled || !user.SSHTerminalEnabled)
                    {
                        log.Warn("Shell is disabled");
                        return false;
                    }
                    receiver = CreateShell();
                    return true;
                default:
                    log.Debug("Channel request {0} not supported", request);
                    return false;
            }
        }

        /// <summary>
        /// The shell of the client: the shell WinSCP runs its commands in, else the user's shell:
        /// the JavaScript shell or the Unix-like shell.
        /// </summary>
        private IDataChannel CreateShell()
        {
            string client = Session.ClientVersion ?? "";
            if (client.IndexOf("WinSCP", StringComparison.OrdinalIgnoreCase) >= 0)
                return new SftpAdminShell.AdminShellChannel(this, Session);
            if (UsesJavascriptShell())
                return new Ssh.Javascript.JavascriptShell(this, Session);
            return new App.Terminal.UnixShell(this, Session);
        }

        /// <summary>
        /// Whether the user's shell (the SSHTerminalShell of the user's row) is the JavaScript
        /// shell.
        /// </summary>
        private bool UsesJavascriptShell()
        {
            return "JavaScript".Equals(Session.User.SSHTerminalShell, StringComparison.OrdinalIgnoreCase);
        }

        private SshPacketBuilder Message(PacketType type)
        {
            SshPacketBuilder builder = new SshPacketBuilder();
            builder.WritePacketType(type);
            builder.WriteInt32(remoteId);
            return builder;
        }

        /// <summary>
        /// Sends a message now, outside the queue of data.
        /// </summary>
        private void SendRaw(byte[] payload)
        {
            if (!closed && !connection.IsClosed())
                connection.SendEncrypted(payload);
        }

        internal void Write(byte[] data)
        {
            Write(data, 0, data.Length);
        }

        /// <summary>
        /// Sends data to the client, in packets of at most its packet size.
        /// </summary>
        internal void Write(byte[] data, int offset, int count)
        {
            int packetSize = Math.Max(1, remoteMaxPacketSize - 64);
            lock (outgoing)
            {
                if (closed || closeRequested)
                    return;
                while (count > 0)
                {
                    int chunk = Math.Min(count, packetSize);
                    SshPacketBuilder builder = Message(PacketType.SSH_MSG_CHANNEL_DATA);
                    builder.WriteString(data, offset, chunk);
                    outgoing.Enqueue(builder.ToByteArray());
                    offset += chunk;
                    count -= chunk;
                }
            }
            Flush();
        }

        /// <summary>
        /// Sends the exit status of the command or shell (after the data written before it).
        /// </summary>
        internal void SendExitStatus(int status)
        {
            SshPacketBuilder builder = Message(PacketType.SSH_MSG_CHANNEL_REQUEST);
            builder.WriteString("exit-status");
            builder.WriteBool(false);
            builder.WriteInt32(status);
            lock (outgoing)
            {
                if (closed || closeRequested)
                    return;
                exitStatusSent = true;
                outgoing.Enqueue(builder.ToByteArray());
            }
            Flush();
        }

        /// <summary>
        /// Ends the channel from this side: EOF and CLOSE follow what is still queued.
        /// </summary>
        internal void CloseIfOpen()
        {
            lock (outgoing)
            {
                if (closed || closeRequested)
                    return;
                closeRequested = true;
            }
            Flush();
        }

        /// <summary>
        /// Sends what the client's window allows, in order; then EOF and CLOSE when asked for.
        /// </summary>
        private void Flush()
        {
            lock (outgoing)
            {
                if (connection.IsClosed())
                    return;
                while (outgoing.Count > 0 && !closed)
                {
                    byte[] payload = outgoing.Peek();
                    if (payload[0] == (byte)PacketType.SSH_MSG_CHANNEL_DATA)
                    {
                        int dataLength = payload.Length - 9;
                        if (dataLength > remoteWindow)
                            return;
                        remoteWindow -= dataLength;
                    }
                    outgoing.Dequeue();
                    connection.SendEncrypted(payload);
                }
                if (closeRequested && !closeSent && !closed)
                {
                    if (!eofSent)
                    {
                        eofSent = true;
                        connection.SendEncrypted(Message(PacketType.SSH_MSG_CHANNEL_EOF).ToByteArray());
                    }
                    closeSent = true;
                    connection.SendEncrypted(Message(PacketType.SSH_MSG_CHANNEL_CLOSE).ToByteArray());
                }
            }
        }
    }
}
