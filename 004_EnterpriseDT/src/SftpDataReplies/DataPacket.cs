using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using SftpServerMessages;

namespace SftpDataReplies
{
    /// <summary>
    /// SSH_FXP_DATA: the bytes read for a READ request.
    /// </summary>
    internal class DataPacket : SftpReply
    {
        private byte[] data;

        internal DataPacket(int requestId, byte[] data) : base(103, requestId)
        {
            this.data = data;
        }

        internal override string Name { get { return "SSH_FXP_DATA"; } }

        protected override void WriteFields(SshDataWriter writer)
        {
            writer.WriteString(data);
        }
    }
}
