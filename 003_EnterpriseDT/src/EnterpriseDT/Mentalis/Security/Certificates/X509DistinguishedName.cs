namespace EnterpriseDT.Mentalis.Security.Certificates
{
	/// <summary>
	/// The fields of a certificate subject that a certificate request names.
	/// </summary>
	public class X509DistinguishedName
	{
		public string CommonName { get; set; }

		public string Organization { get; set; }

		public string OrganizationalUnit { get; set; }

		public string Locality { get; set; }

		public string State { get; set; }

		public string Country { get; set; }
	}
}
