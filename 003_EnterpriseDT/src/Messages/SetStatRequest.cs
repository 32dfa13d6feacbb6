/*
 * Represents the SFTP SETSTAT request, message type 9, which carries a request id, a path and a
 * RemoteFileInfo attribute set. One constructor builds it from values for sending. The other reads
 * it back from an SSHDataReader in the same field order that Serialize writes after the type byte.
 */
namespace Messages {
    internal class SetStatRequest : SftpCore.SftpMessage {
        private string path;
        private b2JVAD6f0kupsVdf5Ab.RemoteFileInfo attributes;
        public SetStatRequest(int requestId, string path, b2JVAD6f0kupsVdf5Ab.RemoteFileInfo attrs) : base((byte)9) {
            SetRequestId(requestId);
            this.path = path;
            attributes = attrs;
        }
        internal SetStatRequest(EnterpriseDT.Net.Ssh.Tallelio.SSHC.SSHDataReader reader, int length) : base((byte)9, length) {
            SetRequestId(reader.ReadInt32());
            // The path is read as an SSH string and decoded as UTF-8, matching the UTF-8 encoding
            // used by Serialize.
            path = System.Text.Encoding.UTF8.GetString(reader.ReadString());
            attributes = new b2JVAD6f0kupsVdf5Ab.RemoteFileInfo(reader);
        }
        static SetStatRequest() {
        }
        internal override string Name {
            get {
                return "SSH_FXP_SETSTAT";
            }
        }
        internal string GetPath() {
            return path;
        }
        internal b2JVAD6f0kupsVdf5Ab.RemoteFileInfo GetAttributes() {
            return attributes;
        }
        internal override byte[] Serialize() {
            PacketWriter writer = new PacketWriter();
            byte[] pathBytes = System.Text.Encoding.UTF8.GetBytes(path);
            byte[] attributeBytes = attributes.y1tQW9sLG();
            // The leading length counts every byte after itself: 9 fixed bytes (1 type byte, the
            // 4-byte request id, and the path's 4-byte length word) plus the path and attribute
            // bytes. For example, path "/a" with 4 attribute bytes gives 15.
            writer.WriteInt32(9 + pathBytes.Length + attributeBytes.Length);
            writer.WriteByte(GetMessageType());
            writer.WriteInt32(GetRequestId());
            writer.WriteString(pathBytes);
            writer.ig0nKu3l9(attributeBytes);
            return writer.ToArray();
        }
        public override string ToString() {
            System.Text.StringBuilder builder = new System.Text.StringBuilder(base.ToString());
            builder.Append(System.Environment.NewLine).Append("path=").Append(path);
            builder.Append(System.Environment.NewLine).Append("attributes=").Append(attributes.ToString());
            return builder.ToString();
        }
    }
}
