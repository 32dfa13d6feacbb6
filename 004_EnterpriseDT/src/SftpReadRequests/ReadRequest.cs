using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using SftpServerMessages;

namespace SftpReadRequests
{
    /// <summary>
    /// SSH_FXP_READ: up to Length bytes of an open file from an offset.
    /// </summary>
    internal class ReadRequest : HandleRequest
    {
        private long offset;
        private int length;

        internal ReadRequest(SSHDataReader reader, int messageLength) : base(5, reader, messageLength)
        {
            offset = reader.ReadInt64();
            length = reader.ReadInt32();
        }

        internal override string Name { get { return "SSH_FXP_READ"; } }

        internal long GetOffset()
        {
            return offset;
        }

        internal override int Length
        {
            get { return length; }
        }
    }
}
