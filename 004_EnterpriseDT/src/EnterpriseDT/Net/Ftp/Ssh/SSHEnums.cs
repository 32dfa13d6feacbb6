using System;

namespace EnterpriseDT.Net.Ftp.Ssh
{
	/// <summary>Line ends of the server for ASCII transfers over SFTP.</summary>
	public enum LineTerminatorType
	{
		/// <summary>Taken from the server's SFTP version or system.</summary>
		Automatic,
		/// <summary>CR LF.</summary>
		Windows,
		/// <summary>LF.</summary>
		Unix,
		/// <summary>CR.</summary>
		OldMac,
		/// <summary>LF (Mac OS X).</summary>
		NewMac
	}
}
