using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using SftpServerMessages;

namespace SftpCloseRequests
{
    /// <summary>
    /// SSH_FXP_CLOSE: closes a file or directory handle.
    /// </summary>
    internal class CloseRequest : HandleRequest
    {
        internal CloseRequest(SSHDataReader reader, int length) : base(4, reader, length) { }

        internal override string Name { get { return "SSH_FXP_CLOSE"; } }
    }
}
