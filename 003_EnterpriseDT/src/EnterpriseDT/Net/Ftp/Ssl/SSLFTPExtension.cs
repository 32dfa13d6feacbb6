using n1OIhc1gguRVsVhRwj;

namespace EnterpriseDT.Net.Ftp.Ssl
{
	/// <summary>
	/// Represents a x509 Certificate extension.
	/// </summary>
	public class SSLFTPExtension
	{
		/// <summary>
		/// Each property reads straight from this wrapped extension.
		/// </summary>
		CertificateExtension extension;

		internal SSLFTPExtension(CertificateExtension extension)
		{
			this.extension = extension;
		}

        /// <summary>
        /// Gets the object identifier of the extension.
        /// </summary>
        public string OID
        {
            get { return extension.OID; }
        }

        /// <summary>
        /// Gets a value indicating whether the extension is critical.
        /// </summary>
        public bool IsCritical
        {
            get { return extension.IsCritical; }
        }

        /// <summary>
        /// Gets the value of the current extension.
        /// </summary>
        public byte[] Value
        {
            get { return extension.Value; }
        }
    }
}
