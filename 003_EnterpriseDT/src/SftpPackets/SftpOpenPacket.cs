using System;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using System.Text;

namespace SftpPackets
{
    /// <summary>
    /// OpenFile (SSH_FXP_OPEN) message as defined in the Sftp protocol.
    /// </summary>
    internal class SftpOpenPacket : SftpCore.SftpMessage
    {
        /// <summary>
        /// Type byte written right after the length field.
        /// </summary>
        private const byte SSH_FXP_OPEN = 3;

        /// <summary>
        /// The flags are single bits that callers OR together, so Read | Write | Create is 11.
        /// </summary>
        internal const int ReadFlag = 1;
        internal const int WriteFlag = 2;
        internal const int AppendFlag = 4;
        internal const int CreateFlag = 8;
        internal const int TruncateFlag = 16;
        internal const int ExclusiveFlag = 32;

        private string absolutePath;
        private int flags;
        private SftpModel.RemoteFileInfo attributes;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="requestId">Identifies a specific request like: <b>SSH_FXP_OPEN</b>.</param>
        ///	<param name="absolutePath">Name of the file to open.</param>
        /// <param name="flags">Bitset of the following values: SSH_FXF_READ, SSH_FXF_WRITE, SSH_FXF_APPEND, SSH_FXF_CREAT, SSH_FXF_TRUNC, SSH_FXF_EXCL.</param>
        ///	<param name="attrs">File attributes.</param>
        public SftpOpenPacket(int requestId, String absolutePath, int flags, SftpModel.RemoteFileInfo attrs) : base(SSH_FXP_OPEN)
        {
            ID = requestId;
            this.absolutePath = absolutePath;
            this.flags = flags;
            attributes = attrs;
        }

        /// <summary>
        /// Reader
        /// </summary>
        /// <param name="reader">Reader holding the message data.</param>
        /// <param name="length">A value specifing the message size.</param>
        public SftpOpenPacket(SSHDataReader reader, int length) : base(SSH_FXP_OPEN, length)
        {
            // Reads the fields in the same order ToPayloadBytes writes them: request id, path,
            // flags, attributes. The reader must already be past the length and type byte.
            ID = reader.ReadInt32();
            // The path is UTF-8 on the wire, matching the encoding used when writing.
            absolutePath = Encoding.UTF8.GetString(reader.ReadString());
            flags = reader.ReadInt32();
            attributes = new SftpModel.RemoteFileInfo(reader);
        }

        internal override string Name
        {
            get
            {
                return "SSH_FXP_OPEN";
            }
        }

        /// <summary>
        /// Name of the file to open.
        /// </summary>
        internal String GetAbsolutePath()
        {
            return absolutePath;
        }

        /// <summary>
        /// Bitset of the following values: SSH_FXF_READ, SSH_FXF_WRITE, SSH_FXF_APPEND, SSH_FXF_CREAT, SSH_FXF_TRUNC, SSH_FXF_EXCL.
        /// </summary>
        internal int GetOpenFlags()
        {
            return flags;
        }

        /// <summary>
        /// File Attributes.
        /// </summary>
        internal SftpModel.RemoteFileInfo GetAttributes()
        {
            return attributes;
        }

        /// <summary>
        /// Set up the payload of the SSH_FXP_OPEN packet as defined in the SFTP
        /// protocol.
        /// </summary>
        /// <returns>The packet's payload</returns>
        internal override byte[] ToPayloadBytes()
        {
            PacketIO.PacketWriter pw = new PacketIO.PacketWriter();
            byte[] path = Encoding.UTF8.GetBytes(absolutePath);
            // attributes must be non-null here and in ToString, even though the first constructor
            // accepts null.
            byte[] attrs = attributes.GetBytes();

            // The length counts every byte after itself. 9 is the type byte, the request id and
            // the path's length prefix; 4 + 4 are flags and the attributes' length prefix. For a
            // 5-byte path and 4 bytes of attributes: 9 + 5 + 4 + 4 + 4 = 26.
            pw.WriteInt32(9 + path.Length + 4 + 4 + attrs.Length);
            // Reordering these writes breaks the length sum above and the reading constructor.
            pw.Write(MessageType);
            pw.WriteInt32(ID);
            pw.WriteBinaryString(path);
            pw.WriteInt32(flags);
            pw.WriteBinaryString(attrs);
            return pw.ToArray();
        }

        /// <summary>
        /// Returns extended information on the Messasge in string format
        /// </summary>
        /// <returns>The message description.</returns>
        public override String ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(base.ToString());
            sb.Append(Environment.NewLine).Append("absolutePath=").Append(absolutePath);
            sb.Append(Environment.NewLine).Append("flags=").Append(flags);
            sb.Append(Environment.NewLine).Append("attributes=").Append(attributes.ToString());
            return sb.ToString();
        }

    }
}
