namespace EnterpriseDT.Mentalis.Security.Certificates
{
	/// <summary>
	/// One X.509 extension: its object identifier, its critical flag and its encoded value.
	/// </summary>
	public class CertificateExtension
	{
		private string oid;
		private bool critical;
		private byte[] value;

		public CertificateExtension(string oid, bool critical, byte[] value)
		{
			this.oid = oid;
			this.critical = critical;
			this.value = value;
		}

		public string OID
		{
			get { return oid; }
		}

		public bool IsCritical
		{
			get { return critical; }
		}

		public byte[] Value
		{
			get { return value; }
		}
	}
}
