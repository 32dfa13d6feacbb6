namespace EnterpriseDT.Mentalis.Security.Ssl
{
	/// <summary>
	/// How the peer's certificate is checked. Auto checks the chain and the common name,
	/// AutoWithoutCName the chain only, Manual hands the decision to the context's verification
	/// callback, and None accepts any certificate.
	/// </summary>
	public enum CredentialVerification
	{
		Auto,
		AutoWithoutCName,
		Manual,
		None,
	}
}
