namespace EnterpriseDT.Mentalis.Security.Certificates
{
	/// <summary>
	/// The outcome of a certificate check, with the Windows CERT_E and TRUST_E codes as values.
	/// </summary>
	public enum CertificateStatus
	{
		ValidCertificate = 0,
		Expired = unchecked((int)0x800B0101),
		UntrustedRoot = unchecked((int)0x800B0109),
		Chaining = unchecked((int)0x800B010A),
		Revoked = unchecked((int)0x800B010C),
		CNNotMatch = unchecked((int)0x800B010F),
		WrongUsage = unchecked((int)0x800B0110),
		InvalidSignature = unchecked((int)0x80096004),
		RevocationFailure = unchecked((int)0x80092012),
	}
}
