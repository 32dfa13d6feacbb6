using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using Sftp.Attributes;
using SftpServerMessages;

namespace SftpSetStatRequests
{
    /// <summary>
    /// SSH_FXP_SETSTAT: new attributes for the file at a path.
    /// </summary>
    internal class SetStatRequest : PathRequest
    {
        private SftpFileAttributes attributes;

        internal SetStatRequest(SSHDataReader reader, int length) : base(9, reader, length)
        {
            attributes = new SftpFileAttributes(reader);
        }

        internal override string Name { get { return "SSH_FXP_SETSTAT"; } }

        internal SftpFileAttributes GetAttributes()
        {
            return attributes;
        }
    }
}
