using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using Sftp.Attributes;
using SftpServerMessages;

namespace SftpFSetStatRequests
{
    /// <summary>
    /// SSH_FXP_FSETSTAT: new attributes for an open file.
    /// </summary>
    internal class FSetStatRequest : HandleRequest
    {
        private SftpFileAttributes attributes;

        internal FSetStatRequest(SSHDataReader reader, int length) : base(10, reader, length)
        {
            attributes = new SftpFileAttributes(reader);
        }

        internal override string Name { get { return "SSH_FXP_FSETSTAT"; } }

        internal SftpFileAttributes GetAttributes()
        {
            return attributes;
        }
    }
}
