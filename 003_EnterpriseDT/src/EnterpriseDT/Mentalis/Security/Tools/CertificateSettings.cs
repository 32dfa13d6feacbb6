using System;

namespace EnterpriseDT.Mentalis.Security.Tools
{
	/// <summary>
	/// By default the certificate is valid from now for one year, signed, and references an
	/// existing key container.
	/// </summary>
	public class CertificateSettings
	{
		/// <summary>
		/// Bit flags. Each one is set when its option is turned off, so both off gives 3.
		/// </summary>
		private const uint NoSignatureFlag = 1 ;
		private const uint NoKeyReferenceFlag = 2 ;

		private bool referencePrivateKey ;
		private System.DateTime startDate ;
		private System.DateTime endDate ;
		private bool signCertificate ;
		private System.Security.Cryptography.X509Certificates.X509ExtensionCollection extensions;

		public CertificateSettings() {
			startDate = DateTime.Now ;
			// Read from the clock again, so it can be a few ticks past StartDate plus one year.
			// Both values are local time.
			endDate = DateTime.Now.AddYears(1) ;
			signCertificate = true ;
			referencePrivateKey = true ;
			extensions = new System.Security.Cryptography.X509Certificates.X509ExtensionCollection() ;
		}

		///
		/// Gets or sets the actual starting date.
		///
		public DateTime StartDate {
			get {
				return startDate ;
			}
			// No check that StartDate stays before EndDate.
			set {
				startDate = value ;
			}
		}

		///
		/// Gets or sets the actual ending date.
		///
		public DateTime EndDate {
			get {
				return endDate ;
			}
			set {
				endDate = value ;
			}
		}

		///
		/// Gets or sets the value indicating whether the certificate should be signed by the CA or not.
		///
		public bool SignCertificate {
			get {
				return signCertificate ;
			}
			set {
				signCertificate = value ;
			}
		}

		///
		/// Gets or sets the value indicating whether the key container should be
		/// saved as a reference to a previously existing key container or not.
		///
		public bool ReferencePrivateKey {
			get {
				return referencePrivateKey ;
			}
			set {
				referencePrivateKey = value ;
			}
		}

		/// <summary>
		/// Holds the extensions that should be added to the certificate.
		/// </summary>
		public System.Security.Cryptography.X509Certificates.X509ExtensionCollection Extensions {
			// Read-only reference. Callers add extensions to this collection directly.
			get{
				return extensions ;
			}
		}

		/// <summary>
		/// The defaults give 0. SignCertificate false alone gives 1. ReferencePrivateKey false
		/// alone gives 2.
		/// </summary>
		internal uint GetFlags (   )
		{
			uint flags = 0 ;
			if  (  ! SignCertificate )
			{
				flags |= NoSignatureFlag ;
			}
			if  ( ! ReferencePrivateKey ) 
			{
				flags |= NoKeyReferenceFlag ;
			}
			return flags ;
		}
	}
}
