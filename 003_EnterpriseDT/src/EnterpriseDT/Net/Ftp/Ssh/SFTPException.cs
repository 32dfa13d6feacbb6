/*
 * Reports SFTP protocol failures as a FileTransferException, optionally with a numeric code.
 */
using System;

namespace EnterpriseDT.Net.Ftp.Ssh
{
	/// <summary>
	/// SFTP Protocol Exception
	/// </summary>
	public class SFTPException : FileTransferException
	{
		public SFTPException(string msg) : base(msg) {}
		/// <summary>
		/// The code goes unchanged to the base exception.
		/// </summary>
		public SFTPException(string msg, int code) : base(msg, code) {}
	}
}
