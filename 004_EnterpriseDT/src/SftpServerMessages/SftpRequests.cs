using System;
using System.Text;
using EnterpriseDT.Net.Ftp.Ssh;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using Sftp.Attributes;

namespace SftpServerMessages
{
    /// <summary>
    /// SSH_FXP_INIT: the client's protocol version.
    /// </summary>
    internal class InitRequest : SFTPMessage
    {
        private int version;

        internal InitRequest(SSHDataReader reader, int length) : base(1, length)
        {
            version = reader.ReadInt32();
        }

        internal override string Name
        {
            get { return "SSH_FXP_INIT"; }
        }

        internal int Version
        {
            get { return version; }
        }
    }

    /// <summary>
    /// A request that names one path (REALPATH, STAT, LSTAT, OPENDIR, REMOVE, MKDIR, RMDIR).
    /// </summary>
    internal abstract class PathRequest : SFTPMessage
    {
        private string path;

        internal PathRequest(byte type, SSHDataReader reader, int length) : base(type, length)
        {
            SetRequestId(reader.ReadInt32());
            path = Encoding.UTF8.GetString(reader.ReadString());
        }

        internal string Path
        {
            get { return path; }
        }

        public override string ToString()
        {
            return base.ToString() + ",path=" + path;
        }
    }

    internal class RealPathRequest : PathRequest
    {
        internal RealPathRequest(SSHDataReader reader, int length) : base(16, reader, length) { }
        internal override string Name { get { return "SSH_FXP_REALPATH"; } }
    }

    internal class StatRequest : PathRequest
    {
        internal StatRequest(SSHDataReader reader, int length) : base(17, reader, length) { }
        internal override string Name { get { return "SSH_FXP_STAT"; } }
    }

    internal class LStatRequest : PathRequest
    {
        internal LStatRequest(SSHDataReader reader, int length) : base(7, reader, length) { }
        internal override string Name { get { return "SSH_FXP_LSTAT"; } }
    }

    internal class OpenDirRequest : PathRequest
    {
        internal OpenDirRequest(SSHDataReader reader, int length) : base(11, reader, length) { }
        internal override string Name { get { return "SSH_FXP_OPENDIR"; } }
    }

    internal class RemoveRequest : PathRequest
    {
        internal RemoveRequest(SSHDataReader reader, int length) : base(13, reader, length) { }
        internal override string Name { get { return "SSH_FXP_REMOVE"; } }
    }

    /// <summary>
    /// SSH_FXP_MKDIR: the path, then attributes that are read and not applied.
    /// </summary>
    internal class MakeDirRequest : PathRequest
    {
        internal MakeDirRequest(SSHDataReader reader, int length) : base(14, reader, length)
        {
            new SftpFileAttributes(reader);
        }

        internal override string Name { get { return "SSH_FXP_MKDIR"; } }
    }

    internal class RemoveDirRequest : PathRequest
    {
        internal RemoveDirRequest(SSHDataReader reader, int length) : base(15, reader, length) { }
        internal override string Name { get { return "SSH_FXP_RMDIR"; } }
    }

    /// <summary>
    /// SSH_FXP_OPEN: the path, the open flags (read 1, write 2, append 4, create 8, truncate 16,
    /// exclusive 32) and the attributes of a new file.
    /// </summary>
    internal class OpenFileRequest : PathRequest
    {
        private int flags;
        private SftpFileAttributes attributes;

        internal OpenFileRequest(SSHDataReader reader, int length) : base(3, reader, length)
        {
            flags = reader.ReadInt32();
            attributes = new SftpFileAttributes(reader);
        }

        internal override string Name { get { return "SSH_FXP_OPEN"; } }

        internal int GetFlags()
        {
            return flags;
        }

        public override string ToString()
        {
            return base.ToString() + ",flags=" + flags;
        }
    }

    /// <summary>
    /// A request that names one handle (FSTAT, READDIR).
    /// </summary>
    internal abstract class HandleRequest : SFTPMessage
    {
        private byte[] handle;

        internal HandleRequest(byte type, SSHDataReader reader, int length) : base(type, length)
        {
            SetRequestId(reader.ReadInt32());
            handle = reader.ReadString();
        }

        internal byte[] GetHandle()
        {
            return handle;
        }
    }

    internal class FStatRequest : HandleRequest
    {
        internal FStatRequest(SSHDataReader reader, int length) : base(8, reader, length) { }
        internal override string Name { get { return "SSH_FXP_FSTAT"; } }
    }

    internal class ReadDirRequest : HandleRequest
    {
        internal ReadDirRequest(SSHDataReader reader, int length) : base(12, reader, length) { }
        internal override string Name { get { return "SSH_FXP_READDIR"; } }
    }

    /// <summary>
    /// SSH_FXP_RENAME: the old and the new path.
    /// </summary>
    internal class RenameRequest : SFTPMessage
    {
        private string oldPath, newPath;

        internal RenameRequest(SSHDataReader reader, int length) : base(18, length)
        {
            SetRequestId(reader.ReadInt32());
            oldPath = Encoding.UTF8.GetString(reader.ReadString());
            newPath = Encoding.UTF8.GetString(reader.ReadString());
        }

        internal override string Name { get { return "SSH_FXP_RENAME"; } }

        internal string GetOldPath()
        {
            return oldPath;
        }

        internal string GetNewPath()
        {
            return newPath;
        }
    }

    /// <summary>
    /// SSH_FXP_EXTENDED: a request of an extension named "type@domain".
    /// </summary>
    internal class ExtendedRequest : SFTPMessage
    {
        /// <summary>
        /// The domain that this server's extension names end with.
        /// </summary>
        internal const string EXTENDED_MESSAGE_NAME = "@sftpvendor.example";

        private string extensionName;

        internal ExtendedRequest(int requestId, string extensionName) : base(200)
        {
            SetRequestId(requestId);
            this.extensionName = extensionName;
        }

        internal override string Name { get { return "SSH_FXP_EXTENDED"; } }

        internal string GetExtensionName()
        {
            return extensionName;
        }
    }

    /// <summary>
    /// The extension that runs a SITE command and answers with its result.
    /// </summary>
    internal class ExecCommandRequest : ExtendedRequest
    {
        internal const string TYPE = "exec-command";

        private string command;

        internal ExecCommandRequest(int requestId, string command) : base(requestId, TYPE + EXTENDED_MESSAGE_NAME)
        {
            this.command = command;
        }

        internal string GetCommand()
        {
            return command;
        }
    }

    /// <summary>
    /// A message of a type this server does not know.
    /// </summary>
    internal class UnknownRequest : SFTPMessage
    {
        internal UnknownRequest(byte type, SSHDataReader reader, int length) : base(type, length)
        {
            if (reader.Rest >= 4)
                SetRequestId(reader.ReadInt32());
        }

        internal override string Name { get { return "SSH_FXP_" + GetMessageType(); } }
    }
}
