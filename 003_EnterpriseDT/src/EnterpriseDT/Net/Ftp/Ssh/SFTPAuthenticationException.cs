namespace EnterpriseDT.Net.Ftp.Ssh
{
	/// <summary>
	/// Authentication failure on the SFTP protocol
	/// </summary>
	public class SFTPAuthenticationException : SFTPException
	{
		/// <summary>
		/// Derives from SFTPException, so handlers for that exception also catch authentication
		/// failures.
		/// </summary>
		public SFTPAuthenticationException(string msg) : base(msg) {}
	}
}
