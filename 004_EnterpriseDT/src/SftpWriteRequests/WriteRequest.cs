using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using SftpServerMessages;

namespace SftpWriteRequests
{
    /// <summary>
    /// SSH_FXP_WRITE: data for an open file at an offset.
    /// </summary>
    internal class WriteRequest : HandleRequest
    {
        private long offset;
        private byte[] data;

        internal WriteRequest(SSHDataReader reader, int length) : base(6, reader, length)
        {
            offset = reader.ReadInt64();
            data = reader.ReadString();
        }

        internal override string Name { get { return "SSH_FXP_WRITE"; } }

        internal long GetOffset()
        {
            return offset;
        }

        internal byte[] GetData()
        {
            return data;
        }
    }
}
