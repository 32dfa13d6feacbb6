using System;
using System.Security.Authentication;
using CertificateValidation;
using EnterpriseDT.Mentalis.Security.Certificates;
using Endpoints;

namespace EnterpriseDT.Mentalis.Security.Ssl
{
	/// <summary>
	/// The settings a secure socket negotiates with: the protocols, which end of the handshake it
	/// plays, its own certificate and how the peer's certificate is verified. A context whose
	/// protocol is None makes a plain socket.
	/// </summary>
	public class SslContext
	{
		private SecureProtocol protocol;
		private RemoteEndpoint certificate;
		private ConnectionEnd connectionEnd;
		private CredentialVerification credentialsVerification;
		private CertificateValidationHandler verifyCertificate;
		private RemoteEndpoint verifyTrustedCertificate;
		private CertificateStore certificates;
		private string serverCommonName;
		private SecurityFlags securityFlags;
		private SslAlgorithms algorithms;
		private bool sendRootCertificate;
		private bool checkCertificateRevocation;
		private bool resolveHostName;

		/// <summary>
		/// A client context without a certificate.
		/// </summary>
		public SslContext(SecureProtocol protocol) : this(protocol, null, ConnectionEnd.Client)
		{
		}

		/// <summary>
		/// Peer certificates are verified automatically, with the common name, and every cipher
		/// suite of SECURE_CIPHERS is allowed.
		/// </summary>
		public SslContext(SecureProtocol protocol, RemoteEndpoint certificate, ConnectionEnd connectionEnd)
		{
			this.protocol = protocol;
			this.certificate = certificate;
			this.connectionEnd = connectionEnd;
			this.credentialsVerification = CredentialVerification.Auto;
			this.algorithms = SslAlgorithms.SECURE_CIPHERS;
		}

		public SecureProtocol Protocol
		{
			get { return protocol; }
			set { protocol = value; }
		}

		/// <summary>
		/// The certificate this end presents: the server's own, or the client's certificate for
		/// mutual authentication.
		/// </summary>
		public RemoteEndpoint Certificate
		{
			get { return certificate; }
			set { certificate = value; }
		}

		/// <summary>
		/// The certificates a server chooses from. The one its SelectCertificate picked last (the
		/// first one by default) is presented instead of Certificate.
		/// </summary>
		public CertificateStore Certificates
		{
			get { return certificates; }
			set { certificates = value; }
		}

		public ConnectionEnd ConnectionEnd
		{
			get { return connectionEnd; }
			set { connectionEnd = value; }
		}

		public CredentialVerification CredentialsVerification
		{
			get { return credentialsVerification; }
			set { credentialsVerification = value; }
		}

		/// <summary>
		/// Called with CredentialVerification.Manual to decide on the peer's certificate.
		/// </summary>
		public CertificateValidationHandler VerifyCertificate
		{
			get { return verifyCertificate; }
			set { verifyCertificate = value; }
		}

		/// <summary>
		/// A certificate the peer is trusted to present, whatever its chain says.
		/// </summary>
		public RemoteEndpoint VerifyTrustedCertificate
		{
			get { return verifyTrustedCertificate; }
			set { verifyTrustedCertificate = value; }
		}

		/// <summary>
		/// The name a client expects in the server's certificate; it is also the host name the
		/// client sends in its hello.
		/// </summary>
		public string ServerCommonName
		{
			get { return serverCommonName; }
			set { serverCommonName = value; }
		}

		public SecurityFlags SecurityFlags
		{
			get { return securityFlags; }
			set { securityFlags = value; }
		}

		/// <summary>
		/// The cipher-suite mask. The suites themselves are chosen by the platform's TLS
		/// implementation, which this mask cannot narrow.
		/// </summary>
		public SslAlgorithms Algorithms
		{
			get { return algorithms; }
			set { algorithms = value; }
		}

		public bool SendRootCertificate
		{
			get { return sendRootCertificate; }
			set { sendRootCertificate = value; }
		}

		/// <summary>
		/// Whether the peer's certificate is checked against its issuer's revocation list.
		/// </summary>
		public bool CheckCertificateRevocation
		{
			get { return checkCertificateRevocation; }
			set { checkCertificateRevocation = value; }
		}

		/// <summary>
		/// Whether the socket looks up the host name of the peer's address for its log.
		/// </summary>
		public bool ResolveHostName
		{
			get { return resolveHostName; }
			set { resolveHostName = value; }
		}

		public void SetCipherSuites(SslAlgorithms value)
		{
			Algorithms = value;
		}

		public void SetCertificates(CertificateStore value)
		{
			Certificates = value;
		}

		public void SetAsServer(bool server)
		{
			ConnectionEnd = server ? ConnectionEnd.Server : ConnectionEnd.Client;
		}

		public SecurityFlags GetFlags()
		{
			return SecurityFlags;
		}

		public void SetFlags(SecurityFlags value)
		{
			SecurityFlags = value;
		}

		public void SetCredentialVerification(CredentialVerification value)
		{
			CredentialsVerification = value;
		}

		/// <summary>
		/// The certificate a server presents: the selected one of Certificates, else Certificate.
		/// </summary>
		internal RemoteEndpoint GetServerCertificate()
		{
			RemoteEndpoint selected = certificates == null ? null : certificates.GetSelectedCertificate();
			return selected != null ? selected : certificate;
		}

		/// <summary>
		/// The protocol flags as the platform names them.
		/// </summary>
		internal SslProtocols GetSslProtocols()
		{
			SslProtocols result = SslProtocols.None;
			if ((protocol & SecureProtocol.Ssl3) != 0)
				result |= SslProtocols.Ssl3;
			if ((protocol & SecureProtocol.Tls1) != 0)
				result |= SslProtocols.Tls;
			if ((protocol & SecureProtocol.Tls11) != 0)
				result |= SslProtocols.Tls11;
			if ((protocol & SecureProtocol.Tls12) != 0)
				result |= SslProtocols.Tls12;
			return result;
		}
	}
}
