using System;
using EnterpriseDT.Mentalis.Security.Ssl;

namespace SslSettings
{
	/// <summary>
	/// Holds the settings used to secure a connection.
	/// </summary>
	internal class SslSessionSettings : ICloneable
	{
		/// <summary>
		/// The default way in which certificates are verified.
		/// </summary>
		public const VerifyMode DefaultVerifyType = VerifyMode.Unknown;
		/// <summary>
		/// Settings are plain fields with no checks; any value, including null references, is
		/// accepted and stored as given.
		/// </summary>
		private SecureProtocol protocol;
		private CertificateRef certificate;
		private CertificateRef clientCertificate;
		private CertificateEntity entity;
		private VerifyMode verifyType;
		private CertificateVerifier verifier;
		private string commonName;
		private SslFlags flags;
		private PolicyFlags allowed;
		private RequestSink requestHandler;
		private bool synchronousHandshake;
		/// <summary>
		/// Not set from any constructor argument; always starts as null and is filled later through
		/// SetHandshakeInfo.
		/// </summary>
		private HandshakeContext handshakeInfo;

	
		/// <summary>
		/// Instantiates a new instance of the <see cref="SslSessionSettings"/> class.
		/// </summary>
		/// <param name="protocol">Defines the protocol to be used.</param>
		/// <param name="cert">Defines the certificate to use.</param>
		/// <param name="entity">Defines the endpoint to be used.</param>
		/// <param name="verifyType">Defines how the certificate should be verified.</param>
		/// <param name="verifier">Used to verify the certificate.</param>
		/// <param name="commonName">The common name of the certificate.</param>
		/// <param name="flags">Used to make the verification more specific.</param>
		/// <param name="allowed">Defines what is allowed.</param>
		/// <param name="requestHandler">Allows a user to override the default certificate selection method.</param>
		/// <param name="synchronousHandshake">Defines whether the handshake should be blocking or not.</param>
		public SslSessionSettings(SecureProtocol protocol, CertificateRef cert, CertificateEntity entity, VerifyMode verifyType, CertificateVerifier verifier, string commonName, SslFlags flags, PolicyFlags allowed, RequestSink requestHandler, bool synchronousHandshake)
		{
			this.SetProtocol(protocol);
			this.SetCertificate(cert);
			this.SetEntity(entity);
			this.SetVerifyType(verifyType);
			this.SetVerifier(verifier);
			this.SetCommonName(commonName);
			this.SetFlags(flags);
			this.SetAllowedPolicies(allowed);
			this.SetRequestHandler(requestHandler);
			this.SetSynchronousHandshake(synchronousHandshake);
			// Handshake info always starts empty; it is set only through SetHandshakeInfo, which
			// Clone uses.
			this.SetHandshakeInfo(null);
		}

		/// <summary>
		/// Instantiates a new instance of the <see cref="SslSessionSettings"/> class.
		/// </summary>
		/// <param name="protocol">Defines the protocol to be used.</param>
		/// <param name="cert">Defines the certificate to use.</param>
		/// <param name="entity">Defines the endpoint to be used.</param>
		public SslSessionSettings(SecureProtocol protocol, CertificateRef cert, CertificateEntity entity) : this(protocol, cert, entity, VerifyMode.Unknown, null, null, default(SslFlags), PolicyFlags.None, null, false)
		{
		}
		
		/// <summary>
		/// Instantiates a new instance of the <see cref="SslSessionSettings"/> class.
		/// </summary>
		/// <param name="protocol">Defines the protocol to be used.</param>
		public SslSessionSettings(SecureProtocol protocol) : this(protocol, null, CertificateEntity.Server, VerifyMode.Unknown, null, null, default(SslFlags), PolicyFlags.None, null, false)
		{
		}

		/// <summary>
		/// Gets the protocol used to secure the connection.
		/// </summary>
		public SecureProtocol GetProtocol()
		{
			return protocol;
		}

		/// <summary>
		/// Sets the protocol used to secure the connection.
		/// </summary>
		public void SetProtocol(SecureProtocol value)
		{
			protocol = value;
		}

		/// <summary>
		/// Gets the certificate used to secure the connection.
		/// </summary>
		public CertificateRef GetCertificate()
		{
			return certificate;
		}

		/// <summary>
		/// Sets the certificate used to secure the connection.
		/// </summary>
		public void SetCertificate(CertificateRef value)
		{
			certificate = value;
		}

		/// <summary>
		/// Gets the client certificate.
		/// </summary>
		public CertificateRef GetClientCertificate()
		{
			return clientCertificate;
		}

		/// <summary>
		/// Sets the client certificate.
		/// </summary>
		public void SetClientCertificate(CertificateRef value)
		{
			clientCertificate = value;
		}

		/// <summary>
		/// Gets the endpoint used to secure the connection.
		/// </summary>
		public CertificateEntity GetEntity()
		{
			return entity;
		}

		/// <summary>
		/// Sets the endpoint used to secure the connection.
		/// </summary>
		public void SetEntity(CertificateEntity value)
		{
			entity = value;
		}

		/// <summary>
		/// Gets how the certificate is verified.
		/// </summary>
		public VerifyMode GetVerifyType()
		{
			return verifyType;
		}

		/// <summary>
		/// Sets how the certificate is verified.
		/// </summary>
		public void SetVerifyType(VerifyMode value)
		{
			verifyType = value;
		}

		/// <summary>
		/// Gets the verifier of the certificate.
		/// </summary>
		public CertificateVerifier GetVerifier()
		{
			return verifier;
		}

		/// <summary>
		/// Sets the verifier of the certificate.
		/// </summary>
		public void SetVerifier(CertificateVerifier value)
		{
			verifier = value;
		}

		/// <summary>
		/// Gets the common name of the certificate.
		/// </summary>
		public string GetCommonName()
		{
			return commonName;
		}

		/// <summary>
		/// Sets the common name of the certificate.
		/// </summary>
		public void SetCommonName(string value)
		{
			commonName = value;
		}

		/// <summary>
		/// Gets the verification flags.
		/// </summary>
		public SslFlags GetFlags()
		{
			return flags;
		}

		/// <summary>
		/// Sets the verification flags.
		/// </summary>
		public void SetFlags(SslFlags value)
		{
			flags = value;
		}

		/// <summary>
		/// Gets what is allowed for this connection.
		/// </summary>
		public PolicyFlags GetAllowedPolicies()
		{
			return allowed;
		}

		/// <summary>
		/// Sets what is allowed for this connection.
		/// </summary>
		public void SetAllowedPolicies(PolicyFlags value)
		{
			allowed = value;
		}

		/// <summary>
		/// Gets the handler that is called when a certificate is wanted.
		/// </summary>
		public RequestSink GetRequestHandler()
		{
			return requestHandler;
		}

		/// <summary>
		/// Sets the handler that is called when a certificate is wanted.
		/// </summary>
		public void SetRequestHandler(RequestSink value)
		{
			requestHandler = value;
		}

		/// <summary>
		/// Gets the handshake information.
		/// </summary>
		internal HandshakeContext GetHandshakeInfo()
		{
			return handshakeInfo;
		}

		/// <summary>
		/// Sets the handshake information.
		/// </summary>
		internal void SetHandshakeInfo(HandshakeContext value)
		{
			handshakeInfo = value;
		}

		/// <summary>
		/// Gets a value indicating whether handshaking is done synchronously.
		/// </summary>
		/// <returns><b>true</b> if synchronous handshaking should be used; otherwise, <b>false</b>.</returns>
		public bool GetSynchronousHandshake()
		{
			return synchronousHandshake;
		}

		/// <summary>
		/// Sets a value indicating whether handshaking is done synchronously.
		/// </summary>
		public void SetSynchronousHandshake(bool value)
		{
			synchronousHandshake = value;
		}
		
		/// <summary>
		/// Returns a shallow copy of the current object.
		/// </summary>
		/// <returns>A shallow copy of the current object.</returns>
		public object Clone()
		{
			// The client certificate and handshake info are not constructor parameters, so they
			// are copied separately below; references are shared, not duplicated.
			SslSessionSettings clone = new SslSessionSettings(this.GetProtocol(), this.GetCertificate(), this.GetEntity(), this.GetVerifyType(), this.GetVerifier(), this.GetCommonName(), this.GetFlags(), this.GetAllowedPolicies(), this.GetRequestHandler(), this.GetSynchronousHandshake());
			clone.SetHandshakeInfo(this.GetHandshakeInfo());
			clone.SetClientCertificate(this.GetClientCertificate());
			return clone;
		}
	}
}
