using System;

namespace EnterpriseDT.Net.Ftp.Ssl
{
	/// <summary>SSL/TLS versions, in ascending order.</summary>
	public enum SSLFTPSSLVersion
	{
		/// <summary>Negotiated (the widest range allowed).</summary>
		DETECT = 0,
		/// <summary>SSL 3.0.</summary>
		SSL3 = 1,
		/// <summary>TLS 1.0.</summary>
		TLS1 = 2,
		/// <summary>TLS 1.1.</summary>
		TLS11 = 3,
		/// <summary>TLS 1.2.</summary>
		TLS12 = 4
	}

	/// <summary>Cipher suites allowed in the handshake (the SSL library's bit values).</summary>
	[Flags]
	public enum SSLFTPCipherSuite
	{
		/// <summary>The secure cipher suites.</summary>
		SECURE_CIPHERS = 1300384
	}

	/// <summary>Protection of the data connections (PROT).</summary>
	public enum SSLFTPDataProtectionType
	{
		/// <summary>PROT C: data in the clear.</summary>
		Clear,
		/// <summary>PROT P: data encrypted.</summary>
		Private
	}

	/// <summary>Result of validating the server's certificate (the SSL library's values).</summary>
	public enum SSLFTPValidationStatus
	{
		/// <summary>The certificate is valid.</summary>
		OK = 0,
		/// <summary>A certificate has expired.</summary>
		Expired = unchecked((int)0x800B0101),
		/// <summary>The root certificate is not trusted.</summary>
		UntrustedRoot = unchecked((int)0x800B0109),
		/// <summary>The chain could not be built.</summary>
		Chaining = unchecked((int)0x800B010A),
		/// <summary>A certificate has been revoked.</summary>
		Revoked = unchecked((int)0x800B010C),
		/// <summary>The common name does not match the server's name.</summary>
		CNNotMatch = unchecked((int)0x800B010F),
		/// <summary>The certificate is not for this use.</summary>
		WrongUsage = unchecked((int)0x800B0110),
		/// <summary>The signature is invalid.</summary>
		InvalidSignature = unchecked((int)0x80096004),
		/// <summary>Revocation could not be checked.</summary>
		RevocationFailure = unchecked((int)0x80092012)
	}

	/// <summary>Certificate store locations.</summary>
	public enum SSLFTPStoreLocation
	{
		/// <summary>The current user's stores.</summary>
		CurrentUser,
		/// <summary>The current user's group policy stores.</summary>
		CurrentUserGroupPolicy,
		/// <summary>The machine's stores.</summary>
		LocalMachine,
		/// <summary>The machine's enterprise stores.</summary>
		LocalMachineEnterprise,
		/// <summary>The machine's group policy stores.</summary>
		LocalMachineGroupPolicy,
		/// <summary>The services' stores.</summary>
		Services,
		/// <summary>All users' stores.</summary>
		Users
	}

	/// <summary>Certificate stores.</summary>
	public enum SSLFTPStoreName
	{
		/// <summary>Trusted root certification authorities.</summary>
		TrustedRootCAs,
		/// <summary>Intermediate certification authorities.</summary>
		IntermediateCAs,
		/// <summary>Personal certificates.</summary>
		CurrentUser,
		/// <summary>Trusted publishers.</summary>
		SoftwarePublishers
	}

	/// <summary>Handles the securing of a connection.</summary>
	public delegate void SSLFTPSecureEventHandler(object sender, SSLFTPSecureEventArgs e);
}

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>Server compatibility switches of the secure protocols.</summary>
	[Flags]
	public enum SecureFTPCompatibilityFlags
	{
		/// <summary>Standard behaviour.</summary>
		Standard = 0,
		/// <summary>No SSL closure exchange when a data connection closes.</summary>
		SSLDisableDataClosure = 1,
		/// <summary>No waiting for the SSL closure exchange of data connections.</summary>
		SSLDisableDataWaitOnClose = 2,
		/// <summary>No SFTP chmod after an upload.</summary>
		SSHDisableChmodAfterPut = 4
	}

	/// <summary>How the server's certificate (FTPS) or host key (SFTP/SCP) is validated.</summary>
	public enum SecureFTPServerValidationType
	{
		/// <summary>Not validated.</summary>
		None,
		/// <summary>Validated, including the name check.</summary>
		Automatic,
		/// <summary>Validated without the name check.</summary>
		AutomaticNoNameCheck,
		/// <summary>Decided by the ValidatingServer event.</summary>
		Callback
	}
}
