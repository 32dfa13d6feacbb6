using EnterpriseDT.Net.Ssh.Tallelio.PKI;
using EnterpriseDT.Net.Ftp.Ssl;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// Arguments passed to when a server validation event occurs
	/// </summary>
	public class ServerValidationEventArgs : FTPEventArgs
	{
		private bool isValid;
		/// <summary>
		/// This is set for SFTP connections. For FTPS the certificate chain and validation status
		/// are used instead.
		/// </summary>
		private PublicKey sshPublicKey;
		private SSLFTPCertificate[] sslChain;
		private SSLFTPValidationStatus sslValidationStatus;
		
		/// <summary>
		/// Is the provided certificate valid? This defaults to false
		/// which indicates that the listener will reject the connection.
		/// 
		/// If true, then the connection will proceed as if the provided
		/// certificate had passed all the relevant validation checks.
		/// </summary>
		public bool IsValid
		{
			get { return isValid; }
			set { isValid = value; }
		}

		/// <summary>
		/// Get/Set the SSH Public Key. When a server event occurs and
		/// we are connecting over SFTP then this will be set. You can
		/// access the host and the key type by calling SSHPublicKey.Host
		/// and SSHPublicKey.Algorithm respectively.
		/// 
		/// The default value is null.
		/// </summary>
		public PublicKey SSHPublicKey
		{
			get { return sshPublicKey; }
			set { sshPublicKey = value; }
		}

		/// <summary>
		/// Get the server certificate in the SSL server certificate chain.
		/// When a server event occurs and we are connecting using FTPS this
		/// property will be set. You can use it to encode and display the
		/// certificate information.
		/// 
		/// This property defaults to null. To iterate through the entire
		/// server certificate chain use the SSLServerCertificateChain property.
		/// </summary>
		public SSLFTPCertificate SSLServerCertificate
		{
			get 
			{ 
				// Only null is checked here, so an empty chain throws IndexOutOfRangeException.
				if (sslChain == null)
					return null;
				// Entry zero is the server's own certificate. Later entries are its issuers.
				return sslChain[0]; 
			}
		}

		/// <summary>
		/// Get/Set server the SSL server certificate chain. When a server 
		/// event occurs and we are connecting using FTPS this
		/// property will be set. It can be used to iterate through the
		/// server's certificate chain.
		/// 
		/// This property defaults to null. The zeroth certificate in the
		/// chain is the server it's self. You can also access this property
		/// through the SSLServerCertificate property. 
		/// </summary>
		public SSLFTPCertificate[] SSLServerCertificateChain
		{
			get { return sslChain; }
			// The array reference is stored as given, so later changes the caller makes to that
			// array show up here.
			set { sslChain = value; }
		}

		/// <summary>
		/// If connecting using FTPS this provides context sensitive information
		/// about server certificate validation. It can help you decide
		/// why a client certificate validation when a client event occurs.
		/// 
		/// The default value is SSLFTPValidationStatus.OK.
		/// </summary>
		public SSLFTPValidationStatus SSLValidationStatus
		{
			get { return sslValidationStatus; }
			set { sslValidationStatus = value; }
		}
	}
}
