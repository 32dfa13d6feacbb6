/*
 * Holds the settings for a secure connection as private fields behind get/set pairs. The two
 * shorter constructors chain to the full one, filling in defaults, and the full one routes each
 * argument through its setter. Session state and the server certificate are not constructor
 * arguments: they start null and are set afterwards. Clone rebuilds the object through the full
 * constructor from the getters, then copies those two fields separately.
 */
using System;
using EnterpriseDT.Mentalis.Security.Ssl;
using Attributes;

namespace SslSettings
{
	/// <summary>
	/// Options used to set up a secure connection
	/// </summary>
	internal class SslOptions : ICloneable
	{
		/// <summary>
		/// The same mode the two shorter constructors pass as their default.
		/// </summary>
		public const CertificateVerifyMode DefaultVerifyMode = CertificateVerifyMode.Auto;

		private SecureProtocol protocol;
		private Certificate certificate;
		/// <summary>
		/// No constructor sets this, so it stays null until SetServerCertificate is called; Clone
		/// copies it by hand.
		/// </summary>
		private Certificate serverCertificate;
		private ServerIdentity entity;
		private CertificateVerifyMode verifyMode;
		private CertificateVerifier verifier;
		private HandshakeCallback requestHandler;
		private string commonName;
		private ConnectionAttributes flags;
		private CertificatePolicy allowedPolicy;
		private bool synchronousHandshake;
		/// <summary>
		/// The full constructor resets this to null, so it is only set afterwards through the
		/// internal setter.
		/// </summary>
		private SessionState sessionState;

		/// <summary>
		/// Each argument goes through its setter, so any check added to a setter also applies at
		/// construction.
		/// </summary>
		public SslOptions(SecureProtocol protocol, Certificate cert, ServerIdentity entity, CertificateVerifyMode verifyType,
			CertificateVerifier verifier, string commonName, ConnectionAttributes flags, CertificatePolicy allowed,
			HandshakeCallback requestHandler, bool synchronousHandshake)
		{
			SetProtocol(protocol);
			SetCertificate(cert);
			SetEntity(entity);
			SetVerifyMode(verifyType);
			SetVerifier(verifier);
			SetCommonName(commonName);
			SetFlags(flags);
			SetAllowedPolicy(allowed);
			SetRequestHandler(requestHandler);
			SetSynchronousHandshake(synchronousHandshake);
			SetSessionState(null);
		}

		/// <summary>
		/// Defaults: Auto verify mode, no verifier, no common name, ConnectionAttributes.None,
		/// CertificatePolicy.All, no handshake callback and synchronousHandshake false.
		/// </summary>
		public SslOptions(SecureProtocol protocol, Certificate cert, ServerIdentity entity)
			: this(protocol, cert, entity, CertificateVerifyMode.Auto, null, null, ConnectionAttributes.None,
				CertificatePolicy.All, null, false)
		{
		}

		/// <summary>
		/// Same defaults as the constructor above, plus no certificate and ServerIdentity.Client.
		/// </summary>
		public SslOptions(SecureProtocol protocol)
			: this(protocol, null, ServerIdentity.Client, CertificateVerifyMode.Auto, null, null, ConnectionAttributes.None,
				CertificatePolicy.All, null, false)
		{
		}

		public SecureProtocol GetProtocol()
		{
			return protocol;
		}

		public void SetProtocol(SecureProtocol value)
		{
			protocol = value;
		}

		public Certificate GetCertificate()
		{
			return certificate;
		}

		public void SetCertificate(Certificate value)
		{
			certificate = value;
		}

		public Certificate GetServerCertificate()
		{
			return serverCertificate;
		}

		public void SetServerCertificate(Certificate value)
		{
			serverCertificate = value;
		}

		public ServerIdentity GetEntity()
		{
			return entity;
		}

		public void SetEntity(ServerIdentity value)
		{
			entity = value;
		}

		public CertificateVerifyMode GetVerifyMode()
		{
			return verifyMode;
		}

		public void SetVerifyMode(CertificateVerifyMode value)
		{
			verifyMode = value;
		}

		public CertificateVerifier GetVerifier()
		{
			return verifier;
		}

		public void SetVerifier(CertificateVerifier value)
		{
			verifier = value;
		}

		public HandshakeCallback GetRequestHandler()
		{
			return requestHandler;
		}

		public void SetRequestHandler(HandshakeCallback value)
		{
			requestHandler = value;
		}

		internal SessionState GetSessionState()
		{
			return sessionState;
		}

		internal void SetSessionState(SessionState value)
		{
			sessionState = value;
		}

		public string GetCommonName()
		{
			return commonName;
		}

		public void SetCommonName(string value)
		{
			commonName = value;
		}

		public ConnectionAttributes GetFlags()
		{
			return flags;
		}

		public void SetFlags(ConnectionAttributes value)
		{
			flags = value;
		}

		public CertificatePolicy GetAllowedPolicy()
		{
			return allowedPolicy;
		}

		public void SetAllowedPolicy(CertificatePolicy value)
		{
			allowedPolicy = value;
		}

		public bool GetSynchronousHandshake()
		{
			return synchronousHandshake;
		}

		public void SetSynchronousHandshake(bool value)
		{
			synchronousHandshake = value;
		}

		/// <summary>
		/// The constructor can't take session state or the server certificate, so they are copied
		/// afterwards; a new field must also be copied here, or clones lose it.
		/// </summary>
		public object Clone()
		{
			SslOptions copy = new SslOptions(GetProtocol(), GetCertificate(), GetEntity(), GetVerifyMode(), GetVerifier(),
				GetCommonName(), GetFlags(), GetAllowedPolicy(), GetRequestHandler(), GetSynchronousHandshake());
			copy.SetSessionState(GetSessionState());
			copy.SetServerCertificate(GetServerCertificate());
			return copy;
		}
	}
}
