/*
 * Wraps a native Certificate so it can be loaded from CER, PEM or PFX files, given a private key,
 * written back out, added to or removed from system certificate stores, and read through
 * properties. The static factory methods build instances and record the file names and passwords
 * they used. AssociatePrivateKey can update the key fields afterwards. Every store operation goes
 * through GetStore, which maps the public location and name enums to a native store type and a
 * store name string. Extensions and Chain wrap the native results on first access and cache them
 * per instance, while equality compares the text built by ToLongString.
 */
namespace EnterpriseDT.Net.Ftp.Ssl
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Security.Cryptography;
	using System.Security.Cryptography.X509Certificates;
	using EnterpriseDT.Util.Debug;

	/// <summary> Represents certificates to be used with SSL connections.
	/// 
	/// </summary>
	public class SSLFTPCertificate
	{
		/// <summary>
		/// Used only by CreateFromFile, to record each file format that failed to load.
		/// </summary>
		private static Logger logger = Logger.GetLogger("SSLFTPCertificate");
		private Certificate internalCertificate;
		/// <summary>
		/// Null until Chain is first read; it is never cleared, so later reads return the array
		/// built on the first read.
		/// </summary>
		private SSLFTPCertificate[] chainCache;
		/// <summary>
		/// Null until Extensions is first read, then reused for every later read, like chainCache.
		/// </summary>
		private SSLFTPExtension[] extensionsCache;
		private string certFile; // .cer, .pem or pfx file from which the certificate was read
		/// <summary>
		/// Set only by the PFX factories; the CER and PEM factories leave it null.
		/// </summary>
		private string certFilePassword;
		private string keyFile; // key file (may be merged with cert file)
		/// <summary>
		/// Set by the PVK factories or by AssociatePrivateKey; null when no key file was given.
		/// </summary>
		private string keyFilePassword;
		
		#region Constructors

		/// <summary>
		/// Used for certificates taken from stores and chains, where no source file is known, so
		/// CertFile, KeyFile and both passwords stay null.
		/// </summary>
		internal SSLFTPCertificate(Certificate certificate)
			: this(certificate, null, null, null, null)
		{}

		/// <summary>
		/// Keeps the arguments as given, with no checks, and starts both caches empty.
		/// </summary>
		internal SSLFTPCertificate(Certificate certificate, string certFile, string certFilePassword, string keyFile, string keyFilePassword)
		{
			this.internalCertificate = certificate;
			this.chainCache = null;
			this.extensionsCache = null;
			this.certFile = certFile;
			this.certFilePassword = certFilePassword;
			this.keyFile = keyFile;
			this.keyFilePassword = keyFilePassword;
		}

		[ObsoleteAttribute("Use CreateFromCER and AssociatePrivateKey.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static SSLFTPCertificate CreateFromCER_PVK(string cerFileName, string pvkFileName, string pvkPassword)
		{
			Certificate cert = Certificate.CreateFromCerFile(cerFileName);
			cert.AssociatePrivateKeyFile(pvkFileName, pvkPassword);
			return new SSLFTPCertificate(cert, cerFileName, null, pvkFileName, pvkPassword);
		}

		[ObsoleteAttribute("Use CreateFromPEM and AssociatePrivateKey.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static SSLFTPCertificate CreateFromPEM_PVK(string pemFileName, string pvkFileName, string pvkPassword)
		{
			Certificate cert = Certificate.CreateFromPEMFile(pemFileName);
			cert.AssociatePrivateKeyFile(pvkFileName, pvkPassword);
			return new SSLFTPCertificate(cert, pemFileName, null, pvkFileName, pvkPassword);
		}

		[ObsoleteAttribute("Use CreateFromPFX and AssociatePrivateKey.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static SSLFTPCertificate CreateFromPFX_PVK(string pfxFileName, string pfxPassword, string pvkFileName, string pvkPassword)
		{
			Certificate cert = Certificate.CreateFromPFXFile(pfxFileName, pfxPassword);
			// The key is attached only when pvkPassword is non-null, but pvkFileName is recorded
			// in KeyFile either way.
			if (pvkPassword != null)
			{
				cert.AssociatePrivateKeyFile(pvkFileName, pvkPassword);
			}
			return new SSLFTPCertificate(cert, pfxFileName, pfxPassword, pvkFileName, pvkPassword);
		}

		#endregion

		#region Create New Methods 
		/// <summary>
		/// Passes a null password, so the PFX attempt in the overload below runs without a
		/// password.
		/// </summary>
		public static SSLFTPCertificate CreateFromFile(string fileName)
		{
			return CreateFromFile(fileName, null);
		}
		
		/// <summary>
		/// Tries PEM, then CER, then PFX, and returns the first result that loads. Exceptions from
		/// the PEM and CER attempts are caught and only logged. For example, a file that
		/// CreateFromPEM rejects but CreateFromCER accepts is returned by the second attempt.
		/// </summary>
		public static SSLFTPCertificate CreateFromFile(string fileName, string password)
		{
			// PEM
			try
			{
				return CreateFromPEM(fileName);
			}
			catch 
			{
				logger.Debug("Attempt to load file in PEM format was unsuccessful: {0}", fileName);
			}

			// CER
			try
			{
				return CreateFromCER(fileName);
			}
			catch
			{
				logger.Debug("Attempt to load file in CER format was unsuccessful: {0}", fileName);
			}

			// PFX
			try
			{
				return CreateFromPFX(fileName, password);
			}
			catch
			{
				logger.Debug("Attempt to load file in PFX format was unsuccessful: {0}", fileName);
				// Only the file name reaches the caller; the errors from all three attempts appear
				// only in the debug log.
				throw new SSLFTPException("Unrecognized file-type: " + fileName);
			}
		}		
				
		public static SSLFTPCertificate CreateFromCER(string cerFileName)
		{
			Certificate cert = Certificate.CreateFromCerFile(cerFileName);
			return new SSLFTPCertificate(cert, cerFileName, null, null, null);
		}
		
		public static SSLFTPCertificate CreateFromPEM(string pemFileName)
		{
			Certificate cert = Certificate.CreateFromPEMFile(pemFileName);
			return new SSLFTPCertificate(cert, pemFileName, null, null, null);
		}
		
		public static SSLFTPCertificate CreateFromPFX(string pfxFileName, string pfxPassword)
		{
			Certificate cert = Certificate.CreateFromPFXFile(pfxFileName, pfxPassword);
			return new SSLFTPCertificate(cert, pfxFileName, pfxPassword, null, null);			
		}
		#endregion
		
		/// <summary>
		/// The fields are assigned after the native call, so if loading the key throws, KeyFile and
		/// KeyFilePassword keep their old values.
		/// </summary>
		public void AssociatePrivateKey(string pvkFileName, string password)
		{
			internalCertificate.AssociatePrivateKeyFile(pvkFileName, password);
			this.keyFile = pvkFileName;
			this.keyFilePassword = password;
		}
		
		#region Write Methods
		public void WriteToCER(string cerFilePath)
		{
			internalCertificate.WriteToCERFile(cerFilePath);
		}
		
		/// <summary>
		/// File.Create truncates any existing file at the path before the PEM bytes are written.
		/// </summary>
		public void WriteToPEM(string pemFilePath)
		{
			byte[] data = internalCertificate.ExportAsPEM();
			System.IO.FileStream fs = System.IO.File.Create(pemFilePath);
			fs.Write(data, 0, data.Length);
			fs.Close();
		}
		
		public void WriteToPFX(string pfxFilePath, string password, bool withPrivateKeys)
		{
			internalCertificate.WriteToPFXFile(pfxFilePath, password, withPrivateKeys, false);
		}	
		#endregion	

		public string GetBase64String()
		{
			return internalCertificate.GetBase64String();
		}

		#region GetX509
		/// <summary>Returns a .NET X509Certificate based on the data of this certificate.</summary>
		public X509Certificate GetX509()
		{
			return internalCertificate.GetX509();
		}
		#endregion

		#region Certificate Manager
		/// <summary>
		/// Shows a modal dialog owned by Form.ActiveForm, which is null when none of the
		/// application's forms is active.
		/// </summary>
		public static void ShowCertificateManager()
		{
			ShowCertificateManager(null, Form.ActiveForm, true);
		}
		
		public static void ShowCertificateManager(string title)
		{
			ShowCertificateManager(title, Form.ActiveForm, true);
		}

		public static void ShowCertificateManager(string title, IWin32Window parent)
		{
			ShowCertificateManager(title, parent, true);
		}
		
		/// <summary>
		/// When modal, ShowDialog blocks until the form closes, and the closed form is returned.
		/// Otherwise Show opens the form without the parent and returns at once. A null title keeps
		/// the form's default caption.
		/// </summary>
		public static Form ShowCertificateManager(string title, IWin32Window parent, bool modal)
		{
			CertificateManagerForm mgrForm = new CertificateManagerForm();
			if (title != null)
			{
				mgrForm.Text = title;
			}
			if (modal)
			{
				mgrForm.ShowDialog(parent);
			}
			else
			{
				mgrForm.Show();
			}
			return mgrForm;
		}
		#endregion
		
		#region Prompt
		/// <summary>
		/// Passes Form.ActiveForm as the parent, which is null when no form of the application is
		/// active.
		/// </summary>
		public static SSLFTPCertificate PromptForCertificate(bool promptForPrivateKey)
		{
			return CertificatePrompter.PromptForCertificate(System.Windows.Forms.Form.ActiveForm, promptForPrivateKey);
		}

		public static SSLFTPCertificate PromptForCertificate(Form parent, bool promptForPrivateKey)
		{
			return CertificatePrompter.PromptForCertificate(parent, promptForPrivateKey);
		}
		#endregion
		
		#region Import, Get and Remove
		/// <summary>
		/// SSLFTPException is rethrown as is, so errors from GetStore about an unknown location or
		/// name keep their message. Any other exception is replaced by an SSLFTPException that
		/// carries only its message.
		/// </summary>
		public static void ImportIntoStore(SSLFTPCertificate certificate, SSLFTPStoreLocation location, SSLFTPStoreName name)
		{
			try 
			{
				CertificateStore store = GetStore(location, name);
				store.Add(certificate.internalCertificate);
			}
			catch (SSLFTPException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new SSLFTPException(ex.Message);
			}
		}
		
		/// <summary>
		/// Targets the TrustedRootCAs store of the local machine.
		/// </summary>
		public static void ImportCACertificate(SSLFTPCertificate certificate)
		{
			ImportIntoStore(certificate, SSLFTPStoreLocation.LocalMachine, SSLFTPStoreName.TrustedRootCAs);
		}
		
		/// <summary>
		/// Each certificate is wrapped through the one-argument constructor, so the results have
		/// null file and password properties. The ArrayList is converted to a typed array at the
		/// end.
		/// </summary>
		public static SSLFTPCertificate[] GetCertificates(SSLFTPStoreLocation location, SSLFTPStoreName name)
		{
			CertificateStore store = GetStore(location, name);
			ArrayList certs = new ArrayList();			
			foreach (Certificate cert in store.GetCertificates())
			{
				certs.Add(new SSLFTPCertificate(cert));
			}
			return (SSLFTPCertificate[])certs.ToArray(typeof(SSLFTPCertificate));
		}
		
		public static SSLFTPCertificate[] GetCACertificates()
		{
			return GetCertificates(SSLFTPStoreLocation.LocalMachine, SSLFTPStoreName.TrustedRootCAs);			
		}
		
		/// <summary>
		/// Unlike ImportIntoStore, every exception is rewrapped, including an SSLFTPException from
		/// GetStore; only the message is kept.
		/// </summary>
		public static void RemoveFromStore(SSLFTPCertificate certificate, SSLFTPStoreLocation location, SSLFTPStoreName name)
		{
			try 
			{
				CertificateStore store = GetStore(location, name);
				store.Remove(certificate.internalCertificate);
			}
			catch (Exception ex)
			{
				throw new SSLFTPException(ex.Message);
			}
		}
		
		public static void RemoveCACertificate(SSLFTPCertificate certificate)
		{
			RemoveFromStore(certificate, SSLFTPStoreLocation.LocalMachine, SSLFTPStoreName.TrustedRootCAs);			
		}
		#endregion

		#region Properties
		public string Name
		{
			get
			{
				return internalCertificate.GetName();
			}
		}
		
		public string IssuerName
		{
			get
			{
				return internalCertificate.GetIssuerName();
			}
		}
		
		/// <summary>
		/// Builds a new SSLFTPDistinguishedName on each read; ToLongString reads it seven times.
		/// </summary>
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public SSLFTPDistinguishedName SubjectName
		{
			get
			{
				return new SSLFTPDistinguishedName(internalCertificate.GetSubjectName());
			}
		}
		
		[Browsable(false)]
		public byte[] SerialNumber
		{
			get
			{
				return internalCertificate.GetSerialNumber();
			}
		}
		
		[Browsable(false)]
		public string SerialNumberString
		{
			get
			{
				return internalCertificate.GetSerialNumberString();
			}
		}
		
		public DateTime EffectiveDate
		{
			get
			{
				return internalCertificate.GetEffectiveDate();
			}
		}
		
		public DateTime ExpirationDate
		{
			get
			{
				return internalCertificate.GetExpirationDate();
			}
		}
		
		[Browsable(false)]
		public RSA PublicKey
		{
			get
			{
				return internalCertificate.GetPublicKey();
			}
		}
		
		[Browsable(false)]
		public RSA PrivateKey
		{
			get
			{
				return internalCertificate.GetPrivateKey();
			}
		}
		
		[Browsable(false)]
		public string KeyAlgorithm
		{
			get
			{
				return internalCertificate.GetKeyAlgorithm();
			}
		}
		
		[Browsable(false)]
		public byte[] KeyAlgorithmParameters
		{
			get
			{
				return internalCertificate.GetKeyAlgorithmParameters();
			}
		}
		
		[Browsable(false)]
		public string KeyAlgorithmParametersString
		{
			get
			{
				return internalCertificate.GetKeyAlgorithmParametersString();
			}
		}
		
		[Browsable(false)]
		public SSLFTPExtension[] Extensions
		{
			get
			{
				// The native extensions are read and wrapped only once per instance.
				if (extensionsCache == null)
				{
					CertificateExtension[] exts = internalCertificate.GetExtensions();
										
					extensionsCache = new SSLFTPExtension[exts.Length];
					for (int i = 0; i < exts.Length; i++)
					{
						extensionsCache[i] = new SSLFTPExtension(exts[i]);
					}
				}			
				
				return extensionsCache;
			}
		}
		
		public SSLFTPCertificate[] Chain
		{
			get
			{
				if (chainCache == null)
				{
					// Each chain member is wrapped through the one-argument constructor, so its
					// file properties are null.
					Certificate[] certs = internalCertificate.GetCertificateChain().GetCertificates();
					chainCache = new SSLFTPCertificate[certs.Length];
					
					for (int i = 0; i < certs.Length; i++)
					{
						chainCache[i] = new SSLFTPCertificate(certs[i]);
					}
				}

				return chainCache;
			}
		}	

		/// <summary>
		/// Gives other internal code of the library the wrapped native object.
		/// </summary>
		internal Certificate GetNativeCertificate()
		{
			return internalCertificate;
		}
		
		public string CertFile
		{
			get
			{
				return certFile;
			}
		}
		
		[Browsable(false)]
		public string CertFilePassword
		{
			get
			{
				return certFilePassword;
			}
		}
	
		public string KeyFile
		{
			get
			{
				return keyFile;
			}
		}
		
		[Browsable(false)]
		public string KeyFilePassword
		{
			get
			{
				return keyFilePassword;
			}
		}
		#endregion

		#region Internal Methods
		/// <summary>
		/// Creates a new CertificateStore on each call. Both conversions throw SSLFTPException for
		/// unmapped values before any store is opened.
		/// </summary>
		internal static CertificateStore GetStore(SSLFTPStoreLocation location, SSLFTPStoreName name)
		{
			return new CertificateStore(StoreLocationToStoreType(location), StoreNameToString(name));
		}
		
		/// <summary>
		/// The inverse of StoreLocationToStoreType; the seven cases map one-to-one onto the same
		/// names.
		/// </summary>
		internal static SSLFTPStoreLocation StoreTypeToStoreLocation(NativeStoreLocation type)
		{
			switch (type)
			{
				case NativeStoreLocation.LocalMachine:
					return SSLFTPStoreLocation.LocalMachine;
				case NativeStoreLocation.LocalMachineEnterprise:
					return SSLFTPStoreLocation.LocalMachineEnterprise;
				case NativeStoreLocation.LocalMachineGroupPolicy:
					return SSLFTPStoreLocation.LocalMachineGroupPolicy;
				case NativeStoreLocation.Services:
					return SSLFTPStoreLocation.Services;
				case NativeStoreLocation.Users:
					return SSLFTPStoreLocation.Users;
				case NativeStoreLocation.CurrentUser:
					return SSLFTPStoreLocation.CurrentUser;
				case NativeStoreLocation.CurrentUserGroupPolicy:
					return SSLFTPStoreLocation.CurrentUserGroupPolicy;
				default:
					throw new SSLFTPException("Unknown StoreLocation " + type);
			}
		}
		
		internal static NativeStoreLocation StoreLocationToStoreType(SSLFTPStoreLocation loc)
		{
			switch (loc)
			{
				case SSLFTPStoreLocation.LocalMachine:
					return NativeStoreLocation.LocalMachine;
				case SSLFTPStoreLocation.LocalMachineEnterprise:
					return NativeStoreLocation.LocalMachineEnterprise;
				case SSLFTPStoreLocation.LocalMachineGroupPolicy:
					return NativeStoreLocation.LocalMachineGroupPolicy;
				case SSLFTPStoreLocation.Services:
					return NativeStoreLocation.Services;
				case SSLFTPStoreLocation.Users:
					return NativeStoreLocation.Users;
				case SSLFTPStoreLocation.CurrentUser:
					return NativeStoreLocation.CurrentUser;
				case SSLFTPStoreLocation.CurrentUserGroupPolicy:
					return NativeStoreLocation.CurrentUserGroupPolicy;
				default:
					throw new SSLFTPException("Unknown StoreLocation " + loc);
			}
		}
		
		/// <summary>
		/// The match ignores case through ToUpper, so "my" maps to CurrentUser. A null name throws
		/// NullReferenceException from ToUpper, and names outside the four cases throw
		/// SSLFTPException.
		/// </summary>
		internal static SSLFTPStoreName StringToStoreName(string name)
		{
			switch (name.ToUpper())
			{
				case ("ROOT"):
					return SSLFTPStoreName.TrustedRootCAs;
				case ("CA"):
					return SSLFTPStoreName.IntermediateCAs;
				case ("MY"):
					return SSLFTPStoreName.CurrentUser;
				case ("SPC"):
					return SSLFTPStoreName.SoftwarePublishers;
				default:
					throw new SSLFTPException("Unknown store name " + name);
			}
		}
		
		/// <summary>
		/// The inverse of StringToStoreName; the strings it returns are the native store names that
		/// GetStore passes on.
		/// </summary>
		internal static string StoreNameToString(SSLFTPStoreName name)
		{
			switch (name)
			{
				case (SSLFTPStoreName.TrustedRootCAs):
					return "ROOT";
				case (SSLFTPStoreName.IntermediateCAs):
					return "CA";
				case (SSLFTPStoreName.CurrentUser):
					return "MY";
				case (SSLFTPStoreName.SoftwarePublishers):
					return "SPC";
				default:
					throw new SSLFTPException("Unknown store name " + name);
			}
		}
		#endregion
		
		#region Overrides
		public override string ToString()
		{
			return "CN=[" + Name + "]";
		}
		
		/// <summary>
		/// Each line except the last, Org. Unit, is followed by the separator. With ", " the result
		/// runs "Name = a, Common Name = b, …, Org. Unit = u". Dates use the short date format of
		/// the current culture.
		/// </summary>
		public string ToLongString(string separator)
		{
			System.Text.StringBuilder results = new System.Text.StringBuilder();
			results.AppendFormat("Name = {0}{1}", Name, separator);
			results.AppendFormat("Common Name = {0}{1}", SubjectName.CommonName, separator);
			results.AppendFormat("Issuer Name = {0}{1}", IssuerName, separator);
			results.AppendFormat("Effective Date = {0}{1}", EffectiveDate.ToShortDateString(), separator);
			results.AppendFormat("Expiration Date = {0}{1}", ExpirationDate.ToShortDateString(), separator);
			results.AppendFormat("Serial Number = {0}{1}", SerialNumberString, separator);
			results.AppendFormat("Country = {0}{1}", SubjectName.CountryName, separator);
			results.AppendFormat("State = {0}{1}", SubjectName.StateOrProvinceName, separator);
			results.AppendFormat("Locality = {0}{1}", SubjectName.LocalityName, separator);
			results.AppendFormat("Street = {0}{1}", SubjectName.StreetAddress, separator);
			results.AppendFormat("Organisation = {0}{1}", SubjectName.OrganizationName, separator);
			results.AppendFormat("Org. Unit = {0}", SubjectName.OrganizationalUnitName);
			return results.ToString();
		}
		
		/// <summary>
		/// Two certificates are equal when their ToLongString texts match. That text covers the
		/// names, dates, serial number and subject fields, but not keys, extensions or file paths.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}
			if (GetType() != obj.GetType())
			{
				return false;
			}
			
			SSLFTPCertificate other = (SSLFTPCertificate)obj;
			
			// With an empty separator the fields run together, so equality depends on the joined
			// text as a whole.
			string us = this.ToLongString("");
			string them = other.ToLongString("");
			
			return (System.String)us == them;
		}
		
		/// <summary>
		/// Uses only the serial number string, which is one of the values included in the text that
		/// Equals compares.
		/// </summary>
		public override int GetHashCode()
		{
			return SerialNumberString.GetHashCode();
		}
		
		#endregion
	}
}
