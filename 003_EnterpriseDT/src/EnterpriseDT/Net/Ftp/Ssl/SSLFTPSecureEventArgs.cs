using EnterpriseDT.Net.Ftp;

namespace EnterpriseDT.Net.Ftp.Ssl
{
	/// <summary>
	/// SSLFTPSecureEventArgs represents the event arguments containing the fact that the connection is now being secured.
	/// </summary>
	public class SSLFTPSecureEventArgs : FTPEventArgs
	{
		private bool isSecure;

		/// <summary>
		/// Records whether the connection is being secured. It can only be created inside this
		/// assembly.
		/// </summary>
		internal SSLFTPSecureEventArgs(bool isSecure) : base()
		{
			this.isSecure = isSecure;
		}
	}
}
