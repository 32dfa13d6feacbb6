namespace EnterpriseDT.Net.Ftp.Ssh
{
	/// <summary>
	/// The server ended the SSH connection while it was being set up; the reply code is the SSH
	/// disconnect reason it gave.
	/// </summary>
	public class SFTPConnectException : SFTPException
	{
		public SFTPConnectException(string msg, int code) : base(msg, code) {}
	}
}
