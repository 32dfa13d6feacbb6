using System;

namespace EnterpriseDT.Mentalis.Security.Ssl
{
	/// <summary>
	/// The protocols a secure socket may negotiate. The values are bit flags, so a set of versions
	/// is their sum; None means the socket carries plain data.
	/// </summary>
	[Flags]
	public enum SecureProtocol
	{
		None = 0,
		Ssl3 = 2,
		Tls1 = 4,
		Tls11 = 8,
		Tls12 = 16,
	}
}
