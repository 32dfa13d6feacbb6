using System;

namespace EnterpriseDT.Mentalis.Security.Ssl
{
	/// <summary>
	/// The cipher-suite mask of a context, stored as the number the configuration and the client's
	/// SSLFTPCipherSuite values hold. SECURE_CIPHERS is the default mask.
	/// </summary>
	[Flags]
	public enum SslAlgorithms
	{
		SECURE_CIPHERS = 1300384,
	}
}
