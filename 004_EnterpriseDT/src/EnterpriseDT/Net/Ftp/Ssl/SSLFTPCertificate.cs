#region Imports
using System;
using System.Text;
using System.IO;
using System.Collections;
using System.ComponentModel;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Mentalis.Security.Certificates;
using EnterpriseDT.Net.Ftp;
using Endpoints;
#endregion

namespace EnterpriseDT.Net.Ftp.Ssl
{
	/// <summary>
    /// Represents an X509v3 certificate.
	/// </summary>
    public class SSLFTPCertificate : IDisposable
    {
		#region Debug

		private static Logger log = Logger.GetLogger("SSLFTPCertificate");
		
		#endregion
        #region INTERNAL (NON-API) MEMBERS

        /// <summary>
        /// Initializes a new instance of the SSLFTPCertificate class.
        /// </summary>
        /// <param name="certificate">The underlying X509v3 certificate.</param>
        internal SSLFTPCertificate(RemoteEndpoint certificate) : this(certificate, null, null, null, null)
        {}
        /// <summary>
        /// File names and passwords are kept only so they can be reported through CertFile, KeyFile
        /// and related properties. They are null when the certificate comes from a buffer, a store,
        /// a chain or Generate. Extensions and chain start null so that they are filled lazily on
        /// first access.
        /// </summary>
        internal SSLFTPCertificate(RemoteEndpoint certificate, string certFile, string certFilePassword, string keyFile, string keyFilePassword)
        {
            this.certificate = certificate;
            this.extensions = null;
            this.chain = null;
            this.certFile       = certFile;
            this.certFilePassword = certFilePassword;
            this.keyFile        = keyFile;
            this.keyFilePassword = keyFilePassword;
        }
        #endregion

        #region PUBLIC API - STATIC

        /// <summary>
        /// Creates a new X509v3 certificate from the specified .cer and .pvk files.
        /// </summary>
        /// <param name="cerFileName">The name of the .cer file.</param>
        /// <param name="pvkFileName">The name of the .pvk file.</param>
        /// <param name="pvkPassword">The password of the private key file.</param>
        /// <remarks>
        /// <para>This method is retained for backwards compatibility only.</para>
        /// <para>This method throws a <see cref="EnterpriseDT.Net.Ftp.Ssl.SSLFTPException"/> on error.</para>
        /// </remarks>
        /// <returns>A new <see cref="EnterpriseDT.Net.Ftp.Ssl.SSLFTPCertificate"/> instance.</returns>
        [Obsolete("Use CreateFromCER and AssociatePrivateKey.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static SSLFTPCertificate CreateFromCER_PVK(string cerFileName, string pvkFileName, string pvkPassword)
        {
            // This legacy path loads the certificate and then attaches the .pvk key. It records
            // the .cer file and the key file, but has no certificate password.
            RemoteEndpoint cert = RemoteEndpoint.FromCERFile(cerFileName);
            cert.SetPrivateKeyFromPVKFile(pvkFileName, pvkPassword);
            return (new SSLFTPCertificate(cert, cerFileName, null, pvkFileName, pvkPassword));
        }

        /// <summary>
        /// Creates a new X509v3 certificate from the specified .pem and .pvk files.
        /// </summary>
        /// <param name="pemFileName">The name of the .pem file.</param>
        /// <param name="pvkFileName">The name of the .pvk file.</param>
        /// <param name="pvkPassword">The password of the private key file.</param>
        /// <remarks>
        /// <para>This method is retained for backwards compatibility only.</para>
        /// <para>This method throws a <see cref="EnterpriseDT.Net.Ftp.Ssl.SSLFTPException"/> on error.</para>
        /// </remarks>
        /// <returns>A new <see cref="EnterpriseDT.Net.Ftp.Ssl.SSLFTPCertificate"/> instance.</returns>
        [Obsolete("Use CreateFromPEM and AssociatePrivateKey.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static SSLFTPCertificate CreateFromPEM_PVK(string pemFileName, string pvkFileName, string pvkPassword)
        {
            RemoteEndpoint cert = RemoteEndpoint.FromPEMFile(pemFileName);
            cert.SetPrivateKeyFromPVKFile(pvkFileName, pvkPassword);
            return (new SSLFTPCertificate(cert, pemFileName, null, pvkFileName, pvkPassword));
        }

        /// <summary>
        /// Creates a new X509v3 certificate from the specified .pfx file.
        /// </summary>
        /// <param name="pfxFileName">The name of the .pfx file.</param>
        /// <param name="pfxPassword">The password to open the .pfx file.</param>
        /// <param name="pvkFileName">The name of the .pvk file.</param>
        /// <param name="pvkPassword">If not NULL, the private key is replaced with the key in the .pvk file.</param>
        /// <remarks>
        /// <para>This method is retained for backwards compatibility only.</para>
        /// <para>This method throws a <see cref="EnterpriseDT.Net.Ftp.Ssl.SSLFTPException"/> on error.</para>
        /// </remarks>
        /// <returns>A new <see cref="EnterpriseDT.Net.Ftp.Ssl.SSLFTPCertificate"/> instance.</returns>
        [Obsolete("Use CreateFromPFX and AssociatePrivateKey.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static SSLFTPCertificate CreateFromPFX_PVK(string pfxFileName, string pfxPassword, string pvkFileName, string pvkPassword)
        {
            // This legacy path may replace the key embedded in the .pfx with one from a .pvk file;
            // see the null check below.
            RemoteEndpoint cert = RemoteEndpoint.Load(pfxFileName, pfxPassword);
            // The .pvk file is applied only when pvkPassword is non-null. A pvkFileName given with
            // a null password is ignored for loading but still recorded in KeyFile.
            if (pvkPassword != null)
                cert.SetPrivateKeyFromPVKFile(pvkFileName, pvkPassword);
            return (new SSLFTPCertificate(cert, pfxFileName, pfxPassword, pvkFileName, pvkPassword));
        }

		/// <summary>
		/// Creates a new X509v3 certificate from the specified file.
		/// </summary>
		/// <param name="fileName">The name of the CER or PEM or PFX file.</param>
		/// <remarks>
		/// <para>
		/// This method will attempt to read the file, first as a PEM file, then as a
		/// CER file, and finally as a PFX file.  If you would like to load a PFX file
        /// and specify a password, use the overload with the string password argument.
		/// </para>
		/// <para>
		/// This method throws a <see cref="EnterpriseDT.Net.Ftp.Ssl.SSLFTPException"/> on error.
		/// </para>
		/// </remarks>
		/// <returns>A new <see cref="SSLFTPCertificate"/> instance.</returns>
		public static SSLFTPCertificate CreateFromFile(string fileName)
		{
			return (CreateFromFile(fileName, null));
		}

		/// <summary>
		/// Tries PEM, then CER, then PFX, and returns the first format that loads, so a file that
		/// parses as PEM is never read as CER or PFX. The password is used only for the PFX
		/// attempt. The PEM and CER failures are only logged at debug level and swallowed. Only the
		/// PFX failure throws, and its message names the file but not the cause, so the individual
		/// reasons are visible only in the debug log.
		/// </summary>
		public static SSLFTPCertificate CreateFromFile(string fileName, string password)
		{
			try
			{
				return(CreateFromPEM(fileName));
			}
			catch (Exception e)
			{
				log.Debug("Attempt to load file {0} in PEM format was unsuccessful: {1}", 
                    new object[] {fileName, e.Message});
			}
			try
			{
				return(CreateFromCER(fileName));
			}
			catch (Exception e)
			{
				log.Debug("Attempt to load file {0} in CER format was unsuccessful: {1}", 
                    new object[] {fileName, e.Message});
			}
			try
			{
				// This is the last attempt, and the only one whose failure propagates out of the
				// method.
				return(CreateFromPFX(fileName, password));
			}
			catch(Exception e)
			{
				log.Debug("Attempt to load file {0} in PFX format was unsuccessful: {1}", 
                    new object[] {fileName, e.Message});
                // This is thrown only when all three formats have failed. The exception from the
                // PFX attempt is not attached as an inner exception.
                throw new SSLFTPException("Unrecognized file-type: " + fileName);
			}
		}

        /// <summary>
        /// Creates a new X509v3 certificate from the specified .cer file.
        /// </summary>
        /// <param name="cerFileName">The name of the .cer file.</param>
		/// <remarks>
		/// This method throws a <see cref="EnterpriseDT.Net.Ftp.Ssl.SSLFTPException"/> on error.
		/// </remarks>
		/// <returns>A new <see cref="EnterpriseDT.Net.Ftp.Ssl.SSLFTPCertificate"/> instance.</returns>
        public static SSLFTPCertificate CreateFromCER(string cerFileName)
        {
            RemoteEndpoint cert = RemoteEndpoint.FromCERFile(cerFileName);
            return (new SSLFTPCertificate(cert, cerFileName, null, null, null));
        }

        /// <summary>
        /// Creates a new X509v3 certificate from the specified .pem file.
        /// </summary>
        /// <param name="pemFileName">The name of the .pem file.</param>
		/// <remarks>
		/// This method throws a <see cref="EnterpriseDT.Net.Ftp.Ssl.SSLFTPException"/> on error.
		/// </remarks>
		/// <returns>A new <see cref="EnterpriseDT.Net.Ftp.Ssl.SSLFTPCertificate"/> instance.</returns>
        public static SSLFTPCertificate CreateFromPEM(string pemFileName)
        {
            RemoteEndpoint cert = RemoteEndpoint.FromPEMFile(pemFileName);
            return (new SSLFTPCertificate(cert, pemFileName, null, null, null));
        }

        /// <summary>
        /// Creates a new X509v3 certificate from the specified .pfx file.
        /// </summary>
        /// <param name="pfxFileName">The name of the .pfx file.</param>
        /// <param name="pfxPassword">The password to open the .pfx file.</param>
		/// <remarks>
		/// This method throws a <see cref="EnterpriseDT.Net.Ftp.Ssl.SSLFTPException"/> on error.
		/// </remarks>
		/// <returns>A new <see cref="EnterpriseDT.Net.Ftp.Ssl.SSLFTPCertificate"/> instance.</returns>
        public static SSLFTPCertificate CreateFromPFX(string pfxFileName, string pfxPassword)
        {
            // The private key defaults to non-exportable, so it cannot be written out later with
            // WriteToPFX or GetPFXBuffer when withPrivateKeys is set.
            return (CreateFromPFX(pfxFileName, pfxPassword, false));
        }

        /// <summary>
        /// Creates a new X509v3 certificate from the specified .pfx file.
        /// </summary>
        /// <param name="pfxFileName">The name of the .pfx file.</param>
        /// <param name="pfxPassword">The password to open the .pfx file.</param>
        /// <param name="exportable">Indicates whether or not the private key embedded in the .pfx file is exportable.</param>
		/// <remarks>
		/// This method throws a <see cref="EnterpriseDT.Net.Ftp.Ssl.SSLFTPException"/> on error.
		/// </remarks>
		/// <returns>A new <see cref="EnterpriseDT.Net.Ftp.Ssl.SSLFTPCertificate"/> instance.</returns>
        public static SSLFTPCertificate CreateFromPFX(string pfxFileName, string pfxPassword, bool exportable)
        {
            RemoteEndpoint cert = RemoteEndpoint.LoadX509FromPKCS12(pfxFileName, pfxPassword, exportable);
            return (new SSLFTPCertificate(cert, pfxFileName, pfxPassword, null, null));
        }

        /// <summary>
        /// Creates a new X509v3 certificate from the specified .pfx file buffer.
        /// </summary>
        /// <param name="pfxBuffer">The buffer containing the .pfx contents.</param>
        /// <param name="pfxPassword">The password to open the .pfx file.</param>
		/// <remarks>
		/// This method throws a <see cref="EnterpriseDT.Net.Ftp.Ssl.SSLFTPException"/> on error.
		/// </remarks>
		/// <returns>A new <see cref="EnterpriseDT.Net.Ftp.Ssl.SSLFTPCertificate"/> instance.</returns>
		public static SSLFTPCertificate CreateFromPFX(byte[] pfxBuffer, string pfxPassword)
		{
			// Unlike the file overload, which defaults to non-exportable, the buffer overload
			// always loads the private key as exportable. CertFile is null because there is no
			// file, but the password is still recorded.
			RemoteEndpoint cert = RemoteEndpoint.LoadX509FromPKCS12(pfxBuffer, pfxPassword, true);
			return(new SSLFTPCertificate(cert, null, pfxPassword, null, null));
		}

        /// <summary>
        /// Creates a new X509v3 certificate from the specified .pfx or .p12 file buffer.
        /// </summary>
        /// <param name="pkcs12Buffer">The buffer containing the .pfx or .p12 contents.</param>
        /// <param name="pkcs12Password">The password to open the .pfx or .p12 file.</param>
        /// <returns>A new <see cref="EnterpriseDT.Net.Ftp.Ssl.SSLFTPCertificate"/> instance.</returns>
        public static SSLFTPCertificate CreateFromPKCS12(byte[] pkcs12Buffer, string pkcs12Password)
        {
            // The PKCS#12 data is parsed by the framework class, and the certificate it holds is
            // passed on to RemoteEndpoint.
            System.Security.Cryptography.X509Certificates.X509Certificate2 tmpCert = new System.Security.Cryptography.X509Certificates.X509Certificate2(pkcs12Buffer, pkcs12Password);
            RemoteEndpoint cert = new RemoteEndpoint(tmpCert);
            return (new SSLFTPCertificate(cert, null, pkcs12Password, null, null));
        }
        #endregion

        #region PUBLIC API - INSTANCE
        /// <summary>
        /// Associates a private key with this certificate.
        /// </summary>
        /// <param name="pvkFileName">The name of the .pvk file.</param>
        /// <param name="password">The private key file password.</param>
        public void AssociatePrivateKey(string pvkFileName, string password)
        {
            AssociatePrivateKey(pvkFileName, password, false);
        }

        /// <summary>
        /// Associates a private key with this certificate.
        /// </summary>
        /// <param name="pvkFileName">The name of the .pvk file.</param>
        /// <param name="password">The private key file password.</param>
        /// <param name="exportable">Indicates whether the private key is exportable.</param>
        public void AssociatePrivateKey(string pvkFileName, string password, bool exportable)
        {
            // The key is loaded before the file fields are updated. If loading throws, KeyFile and
            // KeyFilePassword keep their previous values.
            certificate.SetPrivateKeyFromPVKFile(pvkFileName, password, exportable);
            this.keyFile = pvkFileName;
            this.keyFilePassword = password;

        }

        /// <summary>
        /// Writes the certificate to a .cer file.
        /// </summary>
        /// <param name="cerFilePath">The path of the new .cer file.</param>
        public void WriteToCER(string cerFilePath)
        {
            certificate.ToCERFile(cerFilePath);
        }

        /// <summary>
        /// Writes the certificate to a .pem file.
        /// </summary>
        /// <param name="pemFilePath">The path of the new .pem file.</param>
        public void WriteToPEM(string pemFilePath)
        {
            byte[] data = certificate.ExportAsX509();
            // File.Create replaces any existing file at this path. The bytes written are whatever
            // ExportAsX509 returns.
            FileStream f = File.Create(pemFilePath);
            f.Write(data, 0, data.Length);
            f.Close();
        }

        /// <summary>
        /// Writes the certificate to a .pfx file.
        /// </summary>
        /// <param name="pfxFilePath">The path of the new .pfx file.</param>
        /// <param name="password">The password for the new file.</param>
        /// <param name="withPrivateKeys">If <b>true</b> then the private key will be written to the file.</param>
        public void WriteToPFX(string pfxFilePath, string password, bool withPrivateKeys)
        {
            certificate.ToPKCS12File(pfxFilePath, password, withPrivateKeys, false);
        }

        /// <summary>
        /// Returns the base64-encoded X509v3 data structure.
        /// </summary>
		/// <returns>A base64-encoded X509v3 data structure.</returns>
		public string GetBase64String()
		{
			return (certificate.ExportAsBase64());
		}

        /// <summary>
        /// Returns an equivalient System.Security.Cryptography.X509Certificates.X509Certificate.
        /// </summary>
        public System.Security.Cryptography.X509Certificates.X509Certificate GetX509()
        {
            return (certificate.AsX509Certificate());
        }

        /// <summary>
        /// Gets a PFX buffer with this certificate.
        /// </summary>
        /// <param name="password">The password for the new buffer.</param>
        /// <param name="withPrivateKeys">If <b>true</b> then the private key will be written to the buffer.</param>
        public byte[] GetPFXBuffer(string password, bool withPrivateKeys)
        {
            return (certificate.ToPKCS12(password, withPrivateKeys, false));
        }

        /// <summary>
        /// Gets a PKCS12 buffer with this certificate.
        /// </summary>
        /// <param name="password">The password for the new file.</param>
        public byte[] GetPKCS12Buffer(string password)
        {
            System.Security.Cryptography.X509Certificates.X509Certificate2 cert = new System.Security.Cryptography.X509Certificates.X509Certificate2(certificate.AsX509Certificate());
            // The export goes through the framework X509Certificate2 rather than ToPKCS12, so it
            // is separate from GetPFXBuffer.
            return cert.Export(System.Security.Cryptography.X509Certificates.X509ContentType.Pkcs12, password);
        }

        /// <summary>
        /// Generates a new certificate.
        /// </summary>
        /// <param name="commonName">The certificate common name.</param>
        /// <param name="organizationName">The certificate organisation.</param>
        /// <param name="organizationUnitName">The certificate organisation unit.</param>
        /// <param name="street">The certificate street.</param>
        /// <param name="locality">The certificate locality.</param>
        /// <param name="state">The certificate state or province name.</param>
        /// <param name="country">The certificate country.</param>
        /// <param name="startTime">The certificate not-before time.</param>
        /// <param name="endTime">The certificate not-after time.</param>
        /// <param name="keySize">The certificate key size.</param>
        public static SSLFTPCertificate Generate(string commonName,
            string organizationName,
            string organizationUnitName,
            string street,
            string locality,
            string state,
            string country,
            DateTime startTime,
            DateTime endTime,
            int keySize)
        {
            System.Security.Cryptography.X509Certificates.X509Certificate2 cert = Certificates.CertificateFactory.CreateCertificate(commonName,
                organizationName,
                organizationUnitName,
                street,
                locality,
                state,
                country,
                startTime,
                endTime,
                keySize);
            // A generated certificate has no file references, so CertFile, KeyFile and both
            // passwords are null until a key file is associated.
            return (new SSLFTPCertificate(new RemoteEndpoint(cert)));
        }

        /// <summary>
        /// Writes the specified certificate to the specified location and store.
        /// </summary>
        /// <param name="certificate">The certificate to import into the certificate store.</param>
        /// <param name="location">The certificate store location.</param>
        /// <param name="name">The certificate store name.</param>
        public static void ImportIntoStore(SSLFTPCertificate certificate, SSLFTPStoreLocation location, SSLFTPStoreName name)
        {
            try
            {
                CertificateStore store = OpenStore(location, name);
                store.Add(certificate.certificate);
            }
            catch (SSLFTPException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw (new SSLFTPException(e.Message));
            }
        }

		/// <summary>
		/// Writes the specified authority certificate to the trusted Root CAs certificate store.
		/// </summary>
        /// <param name="certificate">The authority certificate to import into the certificate store.</param>
		public static void ImportCACertificate(SSLFTPCertificate certificate)
		{
			// Writing to the local machine Root store normally needs administrative rights on
			// Windows. Without them, the failure surfaces as an SSLFTPException from
			// ImportIntoStore.
			ImportIntoStore(certificate, SSLFTPStoreLocation.LocalMachine, SSLFTPStoreName.TrustedRootCAs);
		}

        /// <summary>
        /// Returns all certificates from the specified location and store.
        /// </summary>
        /// <param name="location">The certificate store location.</param>
        /// <param name="name">The certificate store name.</param>
        /// <returns>An array of <see cref="EnterpriseDT.Net.Ftp.Ssl.SSLFTPCertificate"/> instances.</returns>
        public static SSLFTPCertificate[] GetCertificates(SSLFTPStoreLocation location, SSLFTPStoreName name)
        {
            ArrayList list;
            SSLFTPCertificate[] ret;

            // The array is built inside the using block, so every certificate is enumerated before
            // the store is disposed. An empty store yields an empty array, never null.
            using (CertificateStore store = OpenStore(location, name))
            {
                list = new ArrayList();
                foreach (RemoteEndpoint cert in store.GetCertificates())
                    list.Add(new SSLFTPCertificate(cert));
                ret = (SSLFTPCertificate[])list.ToArray(typeof(SSLFTPCertificate));
            }
            return (ret);
        }

		/// <summary>
		/// Returns the authority certificates stored in the trusted root CAs certificate store.
		/// </summary>
		/// <returns>An array of <see cref="SSLFTPCertificate"/> instances.</returns>
		public static SSLFTPCertificate[] GetCACertificates()
		{
			return (GetCertificates(SSLFTPStoreLocation.LocalMachine, SSLFTPStoreName.TrustedRootCAs));
		}

        /// <summary>
        /// Removes the specified certificate from the specified store and location.
        /// </summary>
        /// <param name="certificate">The certificate to remove from the certificate store.</param>
        /// <param name="location">The certificate store location.</param>
        /// <param name="name">The certificate store name.</param>
        public static void RemoveFromStore(SSLFTPCertificate certificate, SSLFTPStoreLocation location, SSLFTPStoreName name)
        {
            try
            {
                CertificateStore store = OpenStore(location, name);
                store.Remove(certificate.certificate);
            }
            catch (Exception e)
            {
                throw (new SSLFTPException(e.Message));
            }
        }


		/// <summary>
		/// Removes the specified authority certificate from the trusted Root CAs certificate store.
		/// </summary>
        /// <param name="certificate">The authority certificate to remove from the certificate store.</param>
		public static void RemoveCACertificate(SSLFTPCertificate certificate)
		{
			RemoveFromStore(certificate, SSLFTPStoreLocation.LocalMachine, SSLFTPStoreName.TrustedRootCAs);
		}

        /// <summary>
        /// Shows the certificate manager (the trusted root CAs: import and remove), modal to
        /// the parent.
        /// </summary>
        public static void ShowCertificateManager(string title, System.Windows.Forms.IWin32Window parent)
        {
            using (CertificateManagerForm form = new CertificateManagerForm())
            {
                if (title != null)
                    form.Text = title;
                form.ShowDialog(parent);
            }
        }

        #endregion

        #region PUBLIC API - PROPERTIES

        /// <summary>
        /// Returns X500-distinguished name of the entity associated with this certificate.
        /// </summary>
        public string Name
        {
            // This returns the common name only, which ToString and ToLongString both rely on.
            get {return (certificate.GetCommonName());}
        }

        /// <summary>
        /// Returns X500-distinguished name of the certificate issuer.
        /// </summary>
        public string IssuerName
        {
            get{return (certificate.GetIssuerName());}
        }

        /// <summary>
        /// Returns the subject name of the X509v3 certificate.
        /// </summary>
        [TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
        public SSLFTPDistinguishedName SubjectName
        {
            get{return (new SSLFTPDistinguishedName(certificate.GetSubjectName()));}
        }

        /// <summary>
        /// Returns the certificate serial number.
        /// </summary>
        [Browsable(false)]
        public byte[] SerialNumber
        {
            get{return (certificate.GetSerialNumber());}
        }

        /// <summary>
        /// Returns the textual representation of the serial number.
        /// </summary>
        [Browsable(false)]
        public string SerialNumberString
        {
            get{return (certificate.GetSerialNumberString());}
        }

        /// <summary>
        /// Returns the starting date and time of the period in which the certificate is valid.
        /// </summary>
        public DateTime EffectiveDate
        {
            get{return (certificate.GetValidFrom());}
        }

        /// <summary>
        /// Returns the expiration date and time of certificate.
        /// </summary>
        public DateTime ExpirationDate
        {
            get{return (certificate.GetValidUntil());}
        }

        /// <summary>
        /// Returns the certificate public key.
        /// </summary>
        [Browsable(false)]
        public System.Security.Cryptography.RSA PublicKey
        {
            get{return (certificate.PublicKey);}
        }

		/// <summary>
		/// Returns the certificate private key.
		/// </summary>
        [Browsable(false)]
        public System.Security.Cryptography.RSA PrivateKey
		{
			get {return (certificate.GetPrivateKey());}
		}

        /// <summary>
        /// Returns the value of the KeyAlgorithm field of the X509v3 certificate.
        /// </summary>
        [Browsable(false)]
        public string KeyAlgorithm
        {
            get{return (certificate.GetKeyAlgorithm());}
        }

        /// <summary>
        /// Returns a buffer containing the algorithm parameters.
        /// </summary>
        [Browsable(false)]
        public byte[] KeyAlgorithmParameters
        {
            get{return (certificate.GetKeyAlgorithmParameters());}
        }

        /// <summary>
        /// Returns a string containing the certificate algorithm parameters.
        /// </summary>
        [Browsable(false)]
        public string KeyAlgorithmParametersString
        {
            get{return (certificate.GetKeyAlgorithmParametersString());}
        }

        /// <summary>
        /// Returns a collection of certificate extensions.
        /// </summary>
        [Browsable(false)]
        public SSLFTPExtension[] Extensions
        {
            // The extension wrappers are built on first access and cached in the extensions field.
            // Later calls return the same array instance, so changes a caller makes to it are seen
            // by every later caller.
            get
            {
                if (extensions == null)
                {
                    CertificateExtension[] exts = certificate.GetExtensions();
                    extensions = new SSLFTPExtension[exts.Length];
                    for (int i = 0; i < exts.Length; i++)
                        extensions[i] = new SSLFTPExtension(exts[i]);
                }
                return (extensions);
            }
        }
        /// <summary>
        /// Returns a collection of certificates for the current chain.
        /// </summary>
        public SSLFTPCertificate[] Chain
        {
            // The chain is resolved from the certificate context on first access and cached in the
            // chain field. Later calls return the same array and do not re-resolve the chain.
            // Chain entries are created without file references, so their CertFile and KeyFile are
            // null.
            get
            {
                if (chain == null)
                {
                    RemoteEndpoint[] c = certificate.GetCertificateChain().Certificates;
                    chain = new SSLFTPCertificate[c.Length];
                    for (int i = 0; i < c.Length; i++)
                        chain[i] = new SSLFTPCertificate(c[i]);
                }
                return (chain);
            }
        }

        #endregion

        #region INTERNAL VARIABLES
        private RemoteEndpoint certificate;
        private SSLFTPExtension[] extensions;
        private SSLFTPCertificate[] chain;

        internal RemoteEndpoint GetCertificate()
        {
            return certificate;
        }
        #endregion

        #region INTERNAL FILE REFERENCES
        private string certFile;
        private string certFilePassword;
        private string keyFile;
        private string keyFilePassword;

        public string CertFile
        {
            get { return this.certFile; }
        }

        /// <summary>
        /// Hidden from property grids so the password is not shown next to CertFile.
        /// </summary>
        [Browsable(false)]
        public string CertFilePassword
        {
            get { return this.certFilePassword; }
        }

        public string KeyFile
        {
            get { return this.keyFile; }
        }

        /// <summary>
        /// Hidden from property grids so the password is not shown next to KeyFile.
        /// </summary>
        [Browsable(false)]
        public string KeyFilePassword
        {
            get { return this.keyFilePassword; }
        }
        #endregion

        #region INTERNAL UTILITY FUNCTIONS
        internal static CertificateStore OpenStore(SSLFTPStoreLocation location, SSLFTPStoreName name)
        {
            return (new CertificateStore(SSLFTPToNativeStoreLocation(location), ToStoreNameString(name)));
        }

        /// <summary>
        /// This mapping and SSLFTPToNativeStoreLocation must list the same seven locations. A
        /// location added to only one of them throws "Unknown StoreLocation" in the other
        /// direction.
        /// </summary>
        internal static SSLFTPStoreLocation FromNativeStoreLocation(StoreLocation location)
        {
            switch (location)
            {
                case StoreLocation.LocalMachine:
                    return (SSLFTPStoreLocation.LocalMachine);
                case StoreLocation.LocalMachineEnterprise:
                    return (SSLFTPStoreLocation.LocalMachineEnterprise);
                case StoreLocation.LocalMachineGroupPolicy:
                    return (SSLFTPStoreLocation.LocalMachineGroupPolicy);
                case StoreLocation.Services:
                    return (SSLFTPStoreLocation.Services);
                case StoreLocation.Users:
                    return (SSLFTPStoreLocation.Users);
                case StoreLocation.CurrentUser:
                    return (SSLFTPStoreLocation.CurrentUser);
                case StoreLocation.CurrentUserGroupPolicy:
                    return (SSLFTPStoreLocation.CurrentUserGroupPolicy);
                default:
                    throw (new SSLFTPException("Unknown StoreLocation " + location));
            }
        }

        /// <summary>
        /// An enum value outside the seven cases, for example one produced by a cast from an
        /// integer, throws SSLFTPException instead of being passed to the store.
        /// </summary>
        internal static StoreLocation SSLFTPToNativeStoreLocation(SSLFTPStoreLocation loc)
        {
            switch (loc)
            {
                case SSLFTPStoreLocation.LocalMachine:
                    return (StoreLocation.LocalMachine);
                case SSLFTPStoreLocation.LocalMachineEnterprise:
                    return (StoreLocation.LocalMachineEnterprise);
                case SSLFTPStoreLocation.LocalMachineGroupPolicy:
                    return (StoreLocation.LocalMachineGroupPolicy);
                case SSLFTPStoreLocation.Services:
                    return (StoreLocation.Services);
                case SSLFTPStoreLocation.Users:
                    return (StoreLocation.Users);
                case SSLFTPStoreLocation.CurrentUser:
                    return (StoreLocation.CurrentUser);
                case SSLFTPStoreLocation.CurrentUserGroupPolicy:
                    return (StoreLocation.CurrentUserGroupPolicy);
                default:
                    throw (new SSLFTPException("Unknown StoreLocation " + loc));
            }
        }

        internal static SSLFTPStoreName ParseStoreName(string store)
        {
            // Matching is case-insensitive, so "root" and "Root" both give TrustedRootCAs. A null
            // store throws NullReferenceException rather than SSLFTPException.
            switch (store.ToUpper())
            {
                case "ROOT":
                    return (SSLFTPStoreName.TrustedRootCAs);
                case "CA":
                    return (SSLFTPStoreName.IntermediateCAs);
                case "MY":
                    return (SSLFTPStoreName.CurrentUser);
                case "SPC":
                    return (SSLFTPStoreName.SoftwarePublishers);
                default:
                    throw (new SSLFTPException("Unknown store name " + store));
            }
        }

        /// <summary>
        /// This must stay the exact inverse of ParseStoreName. A round trip such as TrustedRootCAs
        /// to "ROOT" and back has to return the same value.
        /// </summary>
        internal static string ToStoreNameString(SSLFTPStoreName store)
        {
            switch (store)
            {
                case SSLFTPStoreName.TrustedRootCAs:
                    return ("ROOT");
                case SSLFTPStoreName.IntermediateCAs:
                    return ("CA");
                case SSLFTPStoreName.CurrentUser:
                    return ("MY");
                case SSLFTPStoreName.SoftwarePublishers:
                    return ("SPC");
                default:
                    throw (new SSLFTPException("Unknown store name " + store));
            }
        }
        #endregion

        #region DESTRUCTOR
        /// <summary>
        /// This covers instances that are never disposed, releasing the underlying certificate when
        /// the object is collected.
        /// </summary>
        ~SSLFTPCertificate()
        {
            if (certificate != null)
                certificate.Dispose();
            certificate = null;
        }
        #endregion
        #region IDISPOSABLE
        /// <summary>
        /// After disposal the certificate field is null. Every property and method that reads it
        /// then throws NullReferenceException. Calling Dispose twice is harmless because of the
        /// null check.
        /// </summary>
        public void Dispose()
        {
            if (certificate != null)
                certificate.Dispose();
            certificate = null;
            // SuppressFinalize comes after the release, so the finalizer cannot dispose the
            // certificate a second time. Any exception it throws is ignored so that Dispose itself
            // never fails at this step.
            try
            {
                System.GC.SuppressFinalize(this);
            }
            catch (Exception)
            {}
        }

        #endregion

        #region OVERRIDDEN FROM SYSTEM.OBJECT
        /// <summary>
        /// Returns the string representation of this certificate.
        /// </summary>
        public override string ToString()
        {
            // For a common name of "server1", this returns "CN=[server1]".
            return ("CN=[" + this.Name + "]");
        }

        /// <summary>
        /// Returns a detailed string representation of this certificate.
        /// </summary>
        /// <param name="separator">The string to use to separate fields.</param>
        public string ToLongString(string separator)
        {
            SSLFTPDistinguishedName dn;
            StringBuilder builder = new StringBuilder();

            // Name is the value of GetCommonName, not the full distinguished name.
            builder.AppendFormat("Name = {0}{1}", Name, separator);
            builder.AppendFormat("Issuer Name = {0}{1}", IssuerName, separator);
            builder.AppendFormat("Effective Date = {0}{1}", EffectiveDate.ToShortDateString(), separator);
            builder.AppendFormat("Expiration Date = {0}{1}", ExpirationDate.ToShortDateString(), separator);
            builder.AppendFormat("Serial Number = {0}{1}", SerialNumberString, separator);
            // Subject fields are read in a guarded block. If the subject cannot be parsed, the
            // five header fields are still returned and the failure is only logged.
            try
            {
                dn = SubjectName;
                builder.AppendFormat("Common Name = {0}{1}", dn.CommonName, separator);
                builder.AppendFormat("Country = {0}{1}", dn.CountryName, separator);
                builder.AppendFormat("State = {0}{1}", dn.StateOrProvinceName, separator);
                builder.AppendFormat("Locality = {0}{1}", dn.LocalityName, separator);
                builder.AppendFormat("Street = {0}{1}", dn.StreetAddress, separator);
                builder.AppendFormat("Organisation = {0}{1}", dn.OrganizationName, separator);
                // The last field has no trailing separator. With separator "; " the output reads
                // "Name = A; Issuer Name = B; ... Org. Unit = C".
                builder.AppendFormat("Org. Unit = {0}", dn.OrganizationalUnitName);
            }
            catch (Exception)
            {
                log.Debug("Subject not accessible");
            }
            return (builder.ToString());
        }
        /// <summary>
        /// Checks to see if the given object is equal to this SSLFTPCertificate.
        /// </summary>
        /// <param name="obj">The object to compare to.</param>
        public override bool Equals(object obj)
        {
            SSLFTPCertificate other;
            if (obj == null)
                return (false);
            if (this.GetType() != obj.GetType())
                return (false);
            other = (SSLFTPCertificate)obj;

            string thisStr = this.ToLongString("");
            string thatStr = other.ToLongString("");

            return( thisStr == thatStr );
        }

        /// <summary>
        /// Returns the serial number hashcode as this object's hash code.
        /// </summary>
        /// <returns>Returns a hashcode to be used when comparing certificates.</returns>
        public override int GetHashCode()
        {
            return (this.SerialNumberString.GetHashCode());
        }
        #endregion
    }
}
