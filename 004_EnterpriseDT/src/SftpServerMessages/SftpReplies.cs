using System;
using System.Text;
using EnterpriseDT.Net.Ftp.Ssh;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using Sftp.Attributes;

namespace SftpServerMessages
{
    /// <summary>
    /// A reply: its type, request id and fields, framed with the packet length.
    /// </summary>
    internal abstract class SftpReply : SFTPMessage
    {
        internal SftpReply(byte type, int requestId) : base(type)
        {
            SetRequestId(requestId);
        }

        internal override byte[] ToByteArray()
        {
            SshDataWriter body = new SshDataWriter();
            body.WriteByte(GetMessageType());
            body.WriteInt32(GetRequestId());
            WriteFields(body);
            SshDataWriter packet = new SshDataWriter();
            packet.WriteString(body.ToByteArray());
            return packet.ToByteArray();
        }

        protected abstract void WriteFields(SshDataWriter writer);
    }

    /// <summary>
    /// SSH_FXP_VERSION: the protocol version the server speaks (no request id).
    /// </summary>
    internal class VersionReply : SFTPMessage
    {
        private int version;

        internal VersionReply(int version) : base(2)
        {
            this.version = version;
        }

        internal override string Name { get { return "SSH_FXP_VERSION"; } }

        internal override byte[] ToByteArray()
        {
            SshDataWriter writer = new SshDataWriter();
            writer.WriteInt32(5);
            writer.WriteByte(2);
            writer.WriteInt32(version);
            return writer.ToByteArray();
        }
    }

    /// <summary>
    /// SSH_FXP_STATUS: a result code and its message. Versions before 3 have no message.
    /// </summary>
    internal class SshFxpStatus : SftpReply
    {
        private int code;
        private string message;
        private Encoding encoding;
        private int version = 3;

        internal SshFxpStatus(int requestId, int code, string message, Encoding encoding) : base(101, requestId)
        {
            this.code = code;
            this.message = message;
            this.encoding = encoding;
        }

        internal override string Name { get { return "SSH_FXP_STATUS"; } }

        internal int GetCode()
        {
            return code;
        }

        /// <summary>
        /// The reply for a client of the given protocol version.
        /// </summary>
        internal byte[] ToByteArray(int clientVersion)
        {
            version = clientVersion;
            return ToByteArray();
        }

        protected override void WriteFields(SshDataWriter writer)
        {
            writer.WriteInt32(code);
            if (version >= 3)
            {
                writer.WriteString(encoding.GetBytes(message ?? ""));
                writer.WriteString("");
            }
        }
    }

    /// <summary>
    /// SSH_FXP_HANDLE: the handle of an opened file or directory.
    /// </summary>
    internal class HandleResponse : SftpReply
    {
        private byte[] handle;

        internal HandleResponse(int requestId, byte[] handle) : base(102, requestId)
        {
            this.handle = handle;
        }

        internal override string Name { get { return "SSH_FXP_HANDLE"; } }

        protected override void WriteFields(SshDataWriter writer)
        {
            writer.WriteString(handle);
        }
    }

    /// <summary>
    /// One file of an SSH_FXP_NAME reply: its name, its "ls -l" line and its attributes.
    /// </summary>
    internal class NameEntry
    {
        private string fileName;
        private string longName;
        private SftpFileAttributes attributes;

        /// <param name="longName">the listing line; null builds it from the attributes</param>
        internal NameEntry(string fileName, SftpFileAttributes attributes, string longName)
        {
            this.fileName = fileName;
            this.attributes = attributes;
            this.longName = longName ?? BuildLongName(fileName, attributes);
        }

        private static string BuildLongName(string fileName, SftpFileAttributes attributes)
        {
            DateTime modified = attributes.HasTimes() ? attributes.GetModifyDate().ToLocalTime() : DateTime.Now;
            string date = modified.ToString(modified.Year == DateTime.Now.Year ? "MMM dd HH:mm" : "MMM dd  yyyy",
                System.Globalization.CultureInfo.InvariantCulture);
            return string.Format("{0} 1 {1,-8} {2,-8} {3,8} {4} {5}", attributes.GetPermissionString(), attributes.User,
                attributes.Group, attributes.Size, date, fileName);
        }

        internal void Write(SshDataWriter writer, Encoding encoding)
        {
            writer.WriteString(encoding.GetBytes(fileName));
            writer.WriteString(encoding.GetBytes(longName));
            writer.Write(attributes.ToBytes());
        }

        public override string ToString()
        {
            return longName;
        }
    }

    /// <summary>
    /// SSH_FXP_NAME: files of a directory listing, or the one resolved path of REALPATH.
    /// </summary>
    internal class NameResponse : SftpReply
    {
        private NameEntry[] entries;
        private Encoding encoding;

        internal NameResponse(int requestId, NameEntry[] entries, Encoding encoding) : base(104, requestId)
        {
            this.entries = entries;
            this.encoding = encoding;
        }

        internal NameResponse(int requestId, string path, Encoding encoding)
            : this(requestId, new NameEntry[] { new NameEntry(path, new SftpFileAttributes(), path) }, encoding)
        {
        }

        internal override string Name { get { return "SSH_FXP_NAME"; } }

        protected override void WriteFields(SshDataWriter writer)
        {
            writer.WriteInt32(entries.Length);
            foreach (NameEntry entry in entries)
                entry.Write(writer, encoding);
        }
    }

    /// <summary>
    /// SSH_FXP_EXTENDED_REPLY: the text an extension answers with.
    /// </summary>
    internal class ExtendedReply : SftpReply
    {
        private string result;

        internal ExtendedReply(int requestId, string result) : base(201, requestId)
        {
            this.result = result;
        }

        internal override string Name { get { return "SSH_FXP_EXTENDED_REPLY"; } }

        protected override void WriteFields(SshDataWriter writer)
        {
            writer.WriteString(Encoding.UTF8.GetBytes(result ?? ""));
        }
    }
}
