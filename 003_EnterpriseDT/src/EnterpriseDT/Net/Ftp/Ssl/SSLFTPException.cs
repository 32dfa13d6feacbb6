using System;
using System.Net.Sockets;

namespace EnterpriseDT.Net.Ftp.Ssl 
{
	/// <summary>
	/// This exception is thrown from SSLFTPClient if connecting to the server
	/// or communications with the server fail.
	/// </summary>
	public class SSLFTPException : FTPException
	{
		private SSLFTPCertificate[] certificateChain;

		/// <summary>
		/// This constructor is the only one that sets the chain. The other one leaves
		/// CertificateChain null.
		/// </summary>
		internal SSLFTPException(String message, SSLFTPCertificate[] certificateChain, Exception innerException) : 
			base(message, innerException)
		{
			this.certificateChain = certificateChain;
		}
	
		/// <summary>
		/// The message is always passed through String.Format, so literal braces in it must be
		/// doubled even when there are no arguments.
		/// </summary>
		internal SSLFTPException(String message, params Object[] arguments) : base(String.Format(message, arguments))
		{
			
		}

		/// <summary>
		/// Gets the certificate chain of the remote server.
		/// </summary>
		public SSLFTPCertificate[] CertificateChain
		{
			get 
			{
				return certificateChain;
			}
		}
	}
}
