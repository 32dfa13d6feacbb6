using System;

namespace EnterpriseDT.Mentalis.Security.Ssl
{
	/// <summary>
	/// Bit flags that change the handshake. MutualAuthentication makes a server ask the client for
	/// a certificate.
	/// </summary>
	[Flags]
	public enum SecurityFlags
	{
		MutualAuthentication = 1,
		DisableSessionResumption = 2,
		DisableClientHelloExtension = 4,
	}
}
