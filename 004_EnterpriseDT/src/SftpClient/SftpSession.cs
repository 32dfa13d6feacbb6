using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.Ftp.Ssh;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using EnterpriseDT.Util.Debug;
using Sftp.Attributes;
using SftpFiles;

namespace SftpClient
{
    /// <summary>
    /// The client side of SFTP version 3 on a session channel: each operation sends its request
    /// and waits for the reply with the same id, which the channel's receiver hands to the
    /// session handler. Paths are encoded in the file name encoding.
    /// </summary>
    internal class SftpSession
    {
        private static Logger log = Logger.GetLogger("SFTPSession");

        /// <summary>
        /// The data of one READ or WRITE (the size every SFTP server accepts).
        /// </summary>
        internal const int MaxTransferLength = 32768;

        internal const byte SSH_FXP_INIT = 1, SSH_FXP_VERSION = 2, SSH_FXP_OPEN = 3, SSH_FXP_CLOSE = 4, SSH_FXP_READ = 5,
            SSH_FXP_WRITE = 6, SSH_FXP_LSTAT = 7, SSH_FXP_SETSTAT = 9, SSH_FXP_OPENDIR = 11, SSH_FXP_READDIR = 12,
            SSH_FXP_REMOVE = 13, SSH_FXP_MKDIR = 14, SSH_FXP_RMDIR = 15, SSH_FXP_REALPATH = 16, SSH_FXP_STAT = 17,
            SSH_FXP_RENAME = 18, SSH_FXP_READLINK = 19, SSH_FXP_SYMLINK = 20, SSH_FXP_STATUS = 101, SSH_FXP_HANDLE = 102,
            SSH_FXP_DATA = 103, SSH_FXP_NAME = 104, SSH_FXP_ATTRS = 105, SSH_FXP_EXTENDED = 200, SSH_FXP_EXTENDED_REPLY = 201;

        internal const int SSH_FX_OK = 0, SSH_FX_EOF = 1;

        private SSHSession connection;
        private SSHExecRequest channel;
        private ISftpSessionHandler handler = new ISftpSessionHandler(120000);
        private Encoding charset = new UTF8Encoding(false);
        private FTPMessageHandler messageHandler;
        private int lastRequestId;
        private int version;
        private bool closed;
        private HashSet<string> openHandles = new HashSet<string>();

        internal SftpSession(SSHSession connection, SSHExecRequest channel)
        {
            this.connection = connection;
            this.channel = channel;
        }

        internal SSHSession Connection
        {
            get { return connection; }
        }

        /// <summary>
        /// The encoding of the server's file names.
        /// </summary>
        internal Encoding FileSystem
        {
            get { return charset; }
        }

        internal void SetCharset(Encoding encoding)
        {
            charset = encoding;
        }

        /// <summary>
        /// Receives the server's error messages as replies.
        /// </summary>
        internal void SetMessageHandler(FTPMessageHandler handler)
        {
            messageHandler = handler;
        }

        /// <summary>
        /// The handler that holds the replies; its timeout limits each wait.
        /// </summary>
        internal void SetTimeout(ISftpSessionHandler sessionHandler)
        {
            handler = sessionHandler;
        }

        internal SSHExecRequest GetChannel()
        {
            return channel;
        }

        internal bool IsClosed()
        {
            return closed || channel.IsClosed() || connection.IsClosed();
        }

        /// <summary>
        /// Sends INIT and reads the server's version.
        /// </summary>
        internal void InitSFTP()
        {
            SshDataWriter body = new SshDataWriter();
            body.WriteByte(SSH_FXP_INIT);
            body.WriteInt32(3);
            SendPacket(body);
            SftpReplyMessage reply = (SftpReplyMessage)handler.WaitForReply(0);
            if (reply.GetMessageType() != SSH_FXP_VERSION)
                throw new SFTPException("Expected the server's SFTP version, received " + reply.Name);
            version = reply.Version;
            log.Debug("Server SFTP version " + version);
        }

        // ---- requests and replies ----

        private void SendPacket(SshDataWriter body)
        {
            SshDataWriter packet = new SshDataWriter();
            packet.WriteString(body.ToByteArray());
            try
            {
                channel.Write(packet.ToByteArray());
            }
            catch (SSHException e)
            {
                throw new SFTPException(e.Message);
            }
        }

        /// <summary>
        /// Sends a request without waiting; returns its id.
        /// </summary>
        private int Post(byte type, Action<SshDataWriter> fields)
        {
            if (closed)
                throw new SFTPException("The SFTP session is closed");
            int id = Interlocked.Increment(ref lastRequestId);
            SshDataWriter body = new SshDataWriter();
            body.WriteByte(type);
            body.WriteInt32(id);
            fields(body);
            SendPacket(body);
            return id;
        }

        private SftpReplyMessage Request(byte type, Action<SshDataWriter> fields)
        {
            return (SftpReplyMessage)handler.WaitForReply(Post(type, fields));
        }

        private void WritePath(SshDataWriter writer, string path)
        {
            writer.WriteString(charset.GetBytes(path));
        }

        private SftpReplyMessage PathRequest(byte type, string path)
        {
            return Request(type, w => WritePath(w, path));
        }

        /// <summary>
        /// Throws the server's error unless the reply is a status of success.
        /// </summary>
        private void CheckStatus(SftpReplyMessage reply)
        {
            if (reply.GetMessageType() == SSH_FXP_STATUS && reply.StatusCode == SSH_FX_OK)
                return;
            throw Error(reply);
        }

        private SFTPException Error(SftpReplyMessage reply)
        {
            if (reply.GetMessageType() != SSH_FXP_STATUS)
                return new SFTPException("Unexpected SFTP reply " + reply.Name);
            string message = reply.StatusMessage != null && reply.StatusMessage.Length > 0 ? reply.StatusMessage : "SFTP error " + reply.StatusCode;
            if (messageHandler != null)
                messageHandler(this, new FTPMessageEventArgs(message));
            return new SFTPException(message, reply.StatusCode);
        }

        private SftpReplyMessage Expect(SftpReplyMessage reply, byte type)
        {
            if (reply.GetMessageType() != type)
                throw Error(reply);
            return reply;
        }

        private byte[] OpenHandle(byte type, Action<SshDataWriter> fields)
        {
            byte[] handle = Expect(Request(type, fields), SSH_FXP_HANDLE).Handle;
            lock (openHandles)
                openHandles.Add(Convert.ToBase64String(handle));
            return handle;
        }

        private void CloseHandle(byte[] handle)
        {
            lock (openHandles)
                openHandles.Remove(Convert.ToBase64String(handle));
            CheckStatus(Request(SSH_FXP_CLOSE, w => w.WriteString(handle)));
        }

        // ---- paths ----

        internal string RealPath()
        {
            return RealPath(".");
        }

        /// <summary>
        /// The server's canonical form of a path.
        /// </summary>
        internal string RealPath(string path)
        {
            return Expect(PathRequest(SSH_FXP_REALPATH, path), SSH_FXP_NAME).Names[0].Name;
        }

        /// <summary>
        /// The attributes of a path (links followed).
        /// </summary>
        internal SftpFileAttributes LookupPath(string path)
        {
            return Expect(PathRequest(SSH_FXP_STAT, path), SSH_FXP_ATTRS).Attributes;
        }

        /// <summary>
        /// The attributes of a path itself (a link is not followed).
        /// </summary>
        internal SftpFileAttributes lstat(string path)
        {
            return Expect(PathRequest(SSH_FXP_LSTAT, path), SSH_FXP_ATTRS).Attributes;
        }

        internal string ReadLink(string path)
        {
            return Expect(PathRequest(SSH_FXP_READLINK, path), SSH_FXP_NAME).Names[0].Name;
        }

        /// <summary>
        /// Makes linkPath a symbolic link to targetPath. The target goes first, in the order of
        /// OpenSSH's server, which the others follow.
        /// </summary>
        internal void CreateLink(string linkPath, string targetPath)
        {
            CheckStatus(Request(SSH_FXP_SYMLINK, w => { WritePath(w, targetPath); WritePath(w, linkPath); }));
        }

        internal void MakeDir(string path)
        {
            CheckStatus(Request(SSH_FXP_MKDIR, w => { WritePath(w, path); w.Write(new SftpFileAttributes().ToBytes()); }));
        }

        internal void RemoveDir(string path)
        {
            CheckStatus(PathRequest(SSH_FXP_RMDIR, path));
        }

        internal void Remove(string path)
        {
            CheckStatus(PathRequest(SSH_FXP_REMOVE, path));
        }

        internal void Rename(string from, string to)
        {
            CheckStatus(Request(SSH_FXP_RENAME, w => { WritePath(w, from); WritePath(w, to); }));
        }

        internal void SetAttributes(string path, SftpFileAttributes attributes)
        {
            CheckStatus(Request(SSH_FXP_SETSTAT, w => { WritePath(w, path); w.Write(attributes.ToBytes()); }));
        }

        internal void SetPermissions(string path, int permissions)
        {
            SftpFileAttributes attributes = new SftpFileAttributes();
            attributes.Permissions = permissions;
            SetAttributes(path, attributes);
        }

        /// <summary>
        /// Sets the owner's user id; SFTP 3 sets user and group together, so the group is kept.
        /// </summary>
        internal void SetOwner(string path, int uid)
        {
            SftpFileAttributes attributes = new SftpFileAttributes();
            attributes.SetOwnerIds(uid, LookupPath(path).GetGid());
            SetAttributes(path, attributes);
        }

        internal void SetGroup(string path, int gid)
        {
            SftpFileAttributes attributes = new SftpFileAttributes();
            attributes.SetOwnerIds(LookupPath(path).GetUid(), gid);
            SetAttributes(path, attributes);
        }

        /// <summary>
        /// Runs a SITE command of the server through its exec-command extension and returns the
        /// server's answer.
        /// </summary>
        internal string ResolvePath(string command)
        {
            string extension = SftpServerMessages.ExecCommandRequest.TYPE + SftpServerMessages.ExtendedRequest.EXTENDED_MESSAGE_NAME;
            SftpReplyMessage reply = Request(SSH_FXP_EXTENDED, w => { w.WriteString(extension); w.WriteString(charset.GetBytes(command)); });
            return Expect(reply, SSH_FXP_EXTENDED_REPLY).Text;
        }

        // ---- files and directories ----

        /// <summary>
        /// Opens a file (SSH_FXF_* flags); the entry holds its handle.
        /// </summary>
        internal RemoteFileEntry OpenFile(string path, int flags, SftpFileAttributes attributes)
        {
            byte[] handle = OpenHandle(SSH_FXP_OPEN, w =>
            {
                WritePath(w, path);
                w.WriteInt32(flags);
                w.Write((attributes ?? new SftpFileAttributes()).ToBytes());
            });
            RemoteFileEntry entry = new RemoteFileEntry(path, null, this);
            entry.SetContents(handle);
            return entry;
        }

        /// <summary>
        /// The canonical path of a directory, opened to prove that it can be entered.
        /// </summary>
        internal RemoteFileEntry LookupEntry(string path)
        {
            string realPath = RealPath(path);
            RemoteFileEntry entry = new RemoteFileEntry(realPath, null, this);
            OpenDir(entry);
            return entry;
        }

        /// <summary>
        /// Ends a change of directory: the handle that proved it is closed.
        /// </summary>
        internal void ChangeDir(byte[] handle)
        {
            CloseHandle(handle);
        }

        internal void OpenDir(RemoteFileEntry dir)
        {
            dir.SetContents(OpenHandle(SSH_FXP_OPENDIR, w => WritePath(w, dir.GetFullPath())));
        }

        /// <summary>
        /// Reads the next entries of an open directory ("." and ".." left out); returns the
        /// length of the reply, or -1 at its end.
        /// </summary>
        internal int ReadDir(RemoteFileEntry dir, ArrayList entries)
        {
            byte[] handle = dir.GetContents();
            SftpReplyMessage reply = Request(SSH_FXP_READDIR, w => w.WriteString(handle));
            if (reply.GetMessageType() == SSH_FXP_STATUS && reply.StatusCode == SSH_FX_EOF)
                return -1;
            Expect(reply, SSH_FXP_NAME);
            string parent = dir.GetFullPath();
            foreach (SftpReplyMessage.NameItem item in reply.Names)
            {
                if (item.Name == "." || item.Name == "..")
                    continue;
                string path = parent.EndsWith("/") ? parent + item.Name : parent + "/" + item.Name;
                RemoteFileEntry entry = new RemoteFileEntry(path, item.Attributes, this);
                if (item.LongName.Length > 0)
                    entry.SetLongName(item.LongName);
                entries.Add(entry);
            }
            return reply.Length;
        }

        internal void CloseFile(RemoteFileEntry file)
        {
            byte[] handle = file.GetContents();
            if (handle == null)
                return;
            file.SetContents(null);
            CloseHandle(handle);
        }

        internal bool IsValidHandle(byte[] handle)
        {
            lock (openHandles)
                return handle != null && openHandles.Contains(Convert.ToBase64String(handle));
        }

        // ---- reading and writing ----

        /// <summary>
        /// Asks for up to length bytes of an open file without waiting.
        /// </summary>
        internal int PostRead(byte[] handle, long offset, int length)
        {
            return Post(SSH_FXP_READ, w => { w.WriteString(handle); w.WriteInt64(offset); w.WriteInt32(length); });
        }

        /// <summary>
        /// The data a read returned; null at the end of the file.
        /// </summary>
        internal byte[] ReadReply(int requestId)
        {
            SftpReplyMessage reply = (SftpReplyMessage)handler.WaitForReply(requestId);
            if (reply.GetMessageType() == SSH_FXP_STATUS && reply.StatusCode == SSH_FX_EOF)
                return null;
            return Expect(reply, SSH_FXP_DATA).Data;
        }

        internal int GetMaxWriteLength()
        {
            return MaxTransferLength;
        }

        /// <summary>
        /// What the channel lets through now: the server's window, at most one packet.
        /// </summary>
        internal int GetChannelWriteLength()
        {
            return (int)Math.Min(channel.RemoteWindow, channel.RemoteMaxPacketSize);
        }

        internal void WaitForChannelWindow(int bytes)
        {
            try
            {
                channel.WaitForWindow(bytes);
            }
            catch (SSHException e)
            {
                throw new SFTPException(e.Message);
            }
        }

        /// <summary>
        /// Writes to an open file without waiting; returns the request id.
        /// </summary>
        internal int PostWrite(byte[] handle, long offset, byte[] data, int start, int length)
        {
            return Post(SSH_FXP_WRITE, w => { w.WriteString(handle); w.WriteInt64(offset); w.WriteString(data, start, length); });
        }

        internal void WriteFile(byte[] handle, long offset, byte[] data, int start, int length)
        {
            CheckWriteReply(PostWrite(handle, offset, data, start, length));
        }

        /// <summary>
        /// Waits for the reply of a write; throws its error.
        /// </summary>
        internal void CheckWriteReply(int requestId)
        {
            CheckStatus((SftpReplyMessage)handler.WaitForReply(requestId));
        }

        /// <summary>
        /// True once the reply of a write has come (its error is thrown).
        /// </summary>
        internal bool IsReplyReceived(int requestId)
        {
            SFTPMessage reply;
            if (!handler.TryTakeReply(requestId, out reply))
                return false;
            CheckStatus((SftpReplyMessage)reply);
            return true;
        }

        // ---- the end ----

        /// <summary>
        /// Releases every wait for a reply (the channel has ended).
        /// </summary>
        internal void Interrupt()
        {
            closed = true;
            handler.Interrupt();
        }

        /// <summary>
        /// Closes the channel; the connection ends with it.
        /// </summary>
        internal void Close()
        {
            if (closed && channel.IsClosed())
                return;
            closed = true;
            channel.SendEof();
            channel.Close();
            handler.Interrupt();
        }

        /// <summary>
        /// Ends the connection without waiting for the server.
        /// </summary>
        internal void CloseImmediately()
        {
            closed = true;
            handler.Interrupt();
            connection.SendDisconnect("");
            connection.Close();
        }
    }

    /// <summary>
    /// Holds the replies of an SFTP session until the requests they answer take them; a request
    /// waits for its reply up to the timeout, and every wait ends when the channel does.
    /// </summary>
    internal class ISftpSessionHandler
    {
        private Dictionary<int, SFTPMessage> replies = new Dictionary<int, SFTPMessage>();
        private Exception error;
        private bool closed;

        internal int Timeout;

        internal ISftpSessionHandler(int timeout)
        {
            Timeout = timeout;
        }

        internal void OnPacketReceived(SFTPMessage message)
        {
            lock (this)
            {
                replies[message.GetRequestId()] = message;
                Monitor.PulseAll(this);
            }
        }

        internal void OnError(Exception exception)
        {
            lock (this)
            {
                error = exception;
                Monitor.PulseAll(this);
            }
        }

        internal void OnClosed(ConnectionClosedEventArgs args)
        {
            Interrupt();
        }

        internal void Interrupt()
        {
            lock (this)
            {
                closed = true;
                Monitor.PulseAll(this);
            }
        }

        internal bool TryTakeReply(int requestId, out SFTPMessage message)
        {
            lock (this)
            {
                if (!replies.TryGetValue(requestId, out message))
                    return false;
                replies.Remove(requestId);
                return true;
            }
        }

        internal SFTPMessage WaitForReply(int requestId)
        {
            DateTime start = DateTime.Now;
            lock (this)
            {
                while (true)
                {
                    SFTPMessage message;
                    if (TryTakeReply(requestId, out message))
                        return message;
                    if (error != null)
                        throw new SFTPException("SFTP channel failed: " + error.Message);
                    if (closed)
                        throw new SFTPException("The SFTP channel is closed");
                    if (Timeout > 0 && (DateTime.Now - start).TotalMilliseconds > Timeout)
                        throw new SFTPException("Timed out waiting for the server's reply");
                    Monitor.Wait(this, 100);
                }
            }
        }
    }

    /// <summary>
    /// The end of a channel: the exit code and what the peer gave as its cause.
    /// </summary>
    internal class ConnectionClosedEventArgs : EventArgs
    {
        internal ConnectionClosedEventArgs(int exitCode, string exitAction)
        {
            ExitCode = exitCode;
            ExitAction = exitAction;
        }

        internal int ExitCode { get; private set; }

        internal string ExitAction { get; private set; }
    }

    /// <summary>
    /// A reply of the server: its type, request id and the fields of its type.
    /// </summary>
    internal class SftpReplyMessage : SFTPMessage
    {
        internal class NameItem
        {
            internal string Name;
            internal string LongName;
            internal SftpFileAttributes Attributes;
        }

        internal int Version;
        internal int StatusCode;
        internal string StatusMessage;
        internal byte[] Handle;
        internal byte[] Data;
        internal List<NameItem> Names;
        internal SftpFileAttributes Attributes;
        internal string Text;

        internal SftpReplyMessage(byte type, int length) : base(type, length)
        {
        }

        internal override string Name
        {
            get
            {
                switch (GetMessageType())
                {
                    case SftpSession.SSH_FXP_VERSION: return "SSH_FXP_VERSION";
                    case SftpSession.SSH_FXP_STATUS: return "SSH_FXP_STATUS";
                    case SftpSession.SSH_FXP_HANDLE: return "SSH_FXP_HANDLE";
                    case SftpSession.SSH_FXP_DATA: return "SSH_FXP_DATA";
                    case SftpSession.SSH_FXP_NAME: return "SSH_FXP_NAME";
                    case SftpSession.SSH_FXP_ATTRS: return "SSH_FXP_ATTRS";
                    case SftpSession.SSH_FXP_EXTENDED_REPLY: return "SSH_FXP_EXTENDED_REPLY";
                    default: return "SSH_FXP_" + GetMessageType();
                }
            }
        }
    }

    /// <summary>
    /// Decodes the server's SFTP packets (without their length) into replies.
    /// </summary>
    internal class SftpMessageParser
    {
        internal static SFTPMessage ParseMessage(byte[] payload, Encoding encoding)
        {
            return ParseMessage(payload, 0, payload.Length, encoding);
        }

        internal static SFTPMessage ParseMessage(byte[] buffer, int start, int length, Encoding encoding)
        {
            SSHDataReader reader = new SSHDataReader(buffer, start, length);
            SftpReplyMessage reply = new SftpReplyMessage(reader.ReadByte(), length);
            if (reply.GetMessageType() == SftpSession.SSH_FXP_VERSION)
            {
                reply.Version = reader.ReadInt32();
                return reply;
            }
            reply.SetRequestId(reader.ReadInt32());
            switch (reply.GetMessageType())
            {
                case SftpSession.SSH_FXP_STATUS:
                    reply.StatusCode = reader.ReadInt32();
                    if (reader.Rest >= 4)
                        reply.StatusMessage = Encoding.UTF8.GetString(reader.ReadString());
                    break;
                case SftpSession.SSH_FXP_HANDLE:
                    reply.Handle = reader.ReadString();
                    break;
                case SftpSession.SSH_FXP_DATA:
                    reply.Data = reader.ReadString();
                    break;
                case SftpSession.SSH_FXP_NAME:
                    int count = reader.ReadInt32();
                    reply.Names = new List<SftpReplyMessage.NameItem>(count);
                    for (int i = 0; i < count; i++)
                    {
                        SftpReplyMessage.NameItem item = new SftpReplyMessage.NameItem();
                        item.Name = encoding.GetString(reader.ReadString());
                        item.LongName = encoding.GetString(reader.ReadString());
                        item.Attributes = new SftpFileAttributes(reader);
                        reply.Names.Add(item);
                    }
                    break;
                case SftpSession.SSH_FXP_ATTRS:
                    reply.Attributes = new SftpFileAttributes(reader);
                    break;
                case SftpSession.SSH_FXP_EXTENDED_REPLY:
                    reply.Text = Encoding.UTF8.GetString(reader.ReadString());
                    break;
            }
            return reply;
        }
    }
}
