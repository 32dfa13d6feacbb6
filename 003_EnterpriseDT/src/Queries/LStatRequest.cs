/*
 * Represents the SFTP LSTAT request, message type 7, which carries only a request id and a UTF-8
 * path. It is built from values for sending, or read back from an SSHDataReader in the same order
 * that Serialize writes after the type byte.
 */
namespace Queries {
    internal class LStatRequest : SftpCore.SftpMessage {
        private string path;
        internal LStatRequest(int requestId, string path) : base((byte)7) {
            SetRequestId(requestId);
            this.path = path;
        }
        internal LStatRequest(EnterpriseDT.Net.Ssh.Tallelio.SSHC.SSHDataReader reader, int length) : base((byte)7, length) {
            SetRequestId(reader.ReadInt32());
            path = System.Text.Encoding.UTF8.GetString(reader.ReadString());
        }
        static LStatRequest() {
        }
        internal override string Name {
            get {
                return "SSH_FXP_LSTAT";
            }
        }
        internal string GetPath() {
            return path;
        }
        internal override byte[] Serialize() {
            PacketWriter writer = new PacketWriter();
            byte[] pathBytes = System.Text.Encoding.UTF8.GetBytes(path);
            // The length word counts the bytes after it: the 1-byte type, the 4-byte request id
            // and the path's 4-byte length word, plus the path bytes. For example, "/tmp/x" (6
            // bytes) gives 15.
            writer.WriteInt32(9 + pathBytes.Length);
            writer.WriteByte(GetMessageType());
            writer.WriteInt32(GetRequestId());
            writer.WriteString(pathBytes);
            return writer.ToArray();
        }
        public override string ToString() {
            System.Text.StringBuilder builder = new System.Text.StringBuilder(base.ToString());
            builder.Append(System.Environment.NewLine).Append("path=").Append(path);
            return builder.ToString();
        }
    }
}
