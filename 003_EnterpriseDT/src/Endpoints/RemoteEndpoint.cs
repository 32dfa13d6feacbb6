using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Chains;
using EnterpriseDT.Mentalis.Security.Certificates;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Ocsp;
using CertificateStatus = EnterpriseDT.Mentalis.Security.Certificates.CertificateStatus;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using BcInteger = Org.BouncyCastle.Math.BigInteger;

namespace Endpoints
{
	/// <summary>
	/// An X.509 certificate and, where one is attached, its RSA private key: loaded from and saved
	/// to DER (.cer), PEM, PKCS#12 (.pfx) and PVK files.
	/// </summary>
	public class RemoteEndpoint : IDisposable
	{
		private const uint PvkMagic = 0xb0b5f11e;
		private const int RsaPrivateKeyMagic = 0x32415352;

		private X509Certificate2 certificate;
		private DateTime nextOcspCheck = DateTime.MinValue;

		public RemoteEndpoint(X509Certificate2 certificate)
		{
			if (certificate == null)
				throw new ArgumentNullException("certificate");
			this.certificate = certificate;
		}

		/// <summary>
		/// Reads a DER-encoded certificate; anything else is refused.
		/// </summary>
		public static RemoteEndpoint FromCERFile(string file)
		{
			return FromDer(File.ReadAllBytes(file));
		}

		/// <summary>
		/// Reads the first certificate of a PEM file.
		/// </summary>
		public static RemoteEndpoint FromPEMFile(string file)
		{
			string text = File.ReadAllText(file);
			const string begin = "-----BEGIN CERTIFICATE-----", end = "-----END CERTIFICATE-----";
			int start = text.IndexOf(begin, StringComparison.Ordinal);
			int stop = start < 0 ? -1 : text.IndexOf(end, start, StringComparison.Ordinal);
			if (stop < 0)
				throw new CertificateException("No PEM certificate in " + file);
			start += begin.Length;
			return FromDer(Convert.FromBase64String(text.Substring(start, stop - start)));
		}

		/// <summary>
		/// Reads a PKCS#12 file with its private key.
		/// </summary>
		public static RemoteEndpoint Load(string file, string password)
		{
			return LoadX509FromPKCS12(file, password, false);
		}

		public static RemoteEndpoint LoadX509FromPKCS12(string file, string password, bool exportable)
		{
			return LoadX509FromPKCS12(File.ReadAllBytes(file), password, exportable);
		}

		/// <summary>
		/// Reads PKCS#12 data with its private key. Data the platform cannot read, such as a file
		/// encrypted with AES, or whose key it drops (Mono drops a key it wrote itself in about
		/// one export in seventy), is read and encoded again with the older algorithms.
		/// </summary>
		public static RemoteEndpoint LoadX509FromPKCS12(byte[] data, string password, bool exportable)
		{
			X509KeyStorageFlags flags = exportable ? X509KeyStorageFlags.Exportable : X509KeyStorageFlags.DefaultKeySet;
			X509Certificate2 read = null;
			try
			{
				read = new X509Certificate2(data, password, flags);
				if (read.HasPrivateKey)
					return new RemoteEndpoint(read);
			}
			catch (CryptographicException)
			{
			}
			// Mono writes a key's integer that starts with a zero byte without shortening it.
			Environment.SetEnvironmentVariable(DerInteger.AllowUnsafeProperty, "true");
			Pkcs12Store store = new Pkcs12StoreBuilder().Build();
			store.Load(new MemoryStream(data), Chars(password));
			foreach (string alias in store.Aliases)
			{
				if (!store.IsKeyEntry(alias))
					continue;
				RsaPrivateCrtKeyParameters key = (RsaPrivateCrtKeyParameters)store.GetKey(alias).Key;
				return new RemoteEndpoint(Join(store.GetCertificate(alias).Certificate.GetEncoded(), key, flags));
			}
			if (read != null)
				return new RemoteEndpoint(read);
			throw new CertificateException("No private key in the PKCS#12 data");
		}

		public void SetPrivateKeyFromPVKFile(string file, string password)
		{
			SetPrivateKeyFromPVKFile(file, password, false);
		}

		/// <summary>
		/// Attaches the RSA private key of a PVK file, decrypting it with the password where the
		/// file is encrypted.
		/// </summary>
		public void SetPrivateKeyFromPVKFile(string file, string password, bool exportable)
		{
			byte[] pvk = File.ReadAllBytes(file);
			if (pvk.Length < 24 || BitConverter.ToUInt32(pvk, 0) != PvkMagic)
				throw new CertificateException("Not a PVK file: " + file);
			bool encrypted = BitConverter.ToUInt32(pvk, 12) != 0;
			int saltLength = BitConverter.ToInt32(pvk, 16);
			int keyLength = BitConverter.ToInt32(pvk, 20);
			byte[] salt = new byte[saltLength];
			Buffer.BlockCopy(pvk, 24, salt, 0, saltLength);
			byte[] blob = new byte[keyLength];
			Buffer.BlockCopy(pvk, 24 + saltLength, blob, 0, keyLength);
			if (encrypted)
				blob = DecryptPvkBlob(blob, salt, password);
			RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
			rsa.ImportCspBlob(blob);
			certificate = Join(certificate.RawData, rsa.ExportParameters(true),
				exportable ? X509KeyStorageFlags.Exportable : X509KeyStorageFlags.DefaultKeySet);
		}

		public void ToCERFile(string file)
		{
			File.WriteAllBytes(file, certificate.RawData);
		}

		/// <summary>
		/// The certificate as PEM text.
		/// </summary>
		public byte[] ExportAsX509()
		{
			StringBuilder pem = new StringBuilder("-----BEGIN CERTIFICATE-----\n");
			string base64 = ExportAsBase64();
			for (int i = 0; i < base64.Length; i += 64)
				pem.Append(base64, i, Math.Min(64, base64.Length - i)).Append('\n');
			pem.Append("-----END CERTIFICATE-----\n");
			return Encoding.ASCII.GetBytes(pem.ToString());
		}

		public string ExportAsBase64()
		{
			return Convert.ToBase64String(certificate.RawData);
		}

		public X509Certificate AsX509Certificate()
		{
			return certificate;
		}

		public void ToPKCS12File(string file, string password, bool withPrivateKeys, bool withParentCertificates)
		{
			File.WriteAllBytes(file, ToPKCS12(password, withPrivateKeys, withParentCertificates));
		}

		/// <summary>
		/// The certificate as PKCS#12 data, with its private key and the certificates above it in
		/// its chain where asked for.
		/// </summary>
		public byte[] ToPKCS12(string password, bool withPrivateKeys, bool withParentCertificates)
		{
			Pkcs12Store store = new Pkcs12StoreBuilder().Build();
			Org.BouncyCastle.X509.X509Certificate own = ToBouncyCastle(certificate);
			if (withPrivateKeys && certificate.HasPrivateKey)
			{
				RSAParameters key = ((RSA)certificate.PrivateKey).ExportParameters(true);
				store.SetKeyEntry("key", new AsymmetricKeyEntry(ToBouncyCastle(key)),
					new X509CertificateEntry[] { new X509CertificateEntry(own) });
			}
			else
				store.SetCertificateEntry("certificate", new X509CertificateEntry(own));
			if (withParentCertificates)
			{
				RemoteEndpoint[] chain = GetCertificateChain().Certificates;
				for (int i = 1; i < chain.Length; i++)
					store.SetCertificateEntry("parent" + i, new X509CertificateEntry(ToBouncyCastle(chain[i].certificate)));
			}
			MemoryStream data = new MemoryStream();
			store.Save(data, Chars(password), new SecureRandom());
			return data.ToArray();
		}

		public string GetCommonName()
		{
			return certificate.GetNameInfo(X509NameType.SimpleName, false);
		}

		public string GetIssuerName()
		{
			return certificate.Issuer;
		}

		public NameAttributeList GetSubjectName()
		{
			X509Name name = X509Name.GetInstance(Asn1Object.FromByteArray(certificate.SubjectName.RawData));
			NameAttributeList list = new NameAttributeList();
			var oids = name.GetOidList();
			var values = name.GetValueList();
			for (int i = 0; i < oids.Count; i++)
				list.Add(new NameAttribute(oids[i].Id, values[i]));
			return list;
		}

		public byte[] GetSerialNumber()
		{
			return certificate.GetSerialNumber();
		}

		public string GetSerialNumberString()
		{
			return certificate.SerialNumber;
		}

		public DateTime GetValidFrom()
		{
			return certificate.NotBefore;
		}

		public DateTime GetValidUntil()
		{
			return certificate.NotAfter;
		}

		public RSA PublicKey
		{
			get { return certificate.PublicKey.Key as RSA; }
		}

		/// <summary>
		/// The attached private key, or null.
		/// </summary>
		public RSA GetPrivateKey()
		{
			return certificate.HasPrivateKey ? certificate.PrivateKey as RSA : null;
		}

		public string GetKeyAlgorithm()
		{
			return certificate.GetKeyAlgorithm();
		}

		public byte[] GetKeyAlgorithmParameters()
		{
			return certificate.GetKeyAlgorithmParameters();
		}

		public string GetKeyAlgorithmParametersString()
		{
			return certificate.GetKeyAlgorithmParametersString();
		}

		public CertificateExtension[] GetExtensions()
		{
			CertificateExtension[] extensions = new CertificateExtension[certificate.Extensions.Count];
			for (int i = 0; i < extensions.Length; i++)
			{
				System.Security.Cryptography.X509Certificates.X509Extension extension = certificate.Extensions[i];
				extensions[i] = new CertificateExtension(extension.Oid.Value, extension.Critical, extension.RawData);
			}
			return extensions;
		}

		/// <summary>
		/// The chain up to a root that the system's stores can build.
		/// </summary>
		public CertificateChain GetCertificateChain()
		{
			X509Chain chain = new X509Chain();
			chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
			chain.Build(certificate);
			return new CertificateChain(chain, this);
		}

		/// <summary>
		/// When the certificate's revocation status is next to be asked of the OCSP responder its
		/// authority information names: never (MaxValue) when it names none, at once until
		/// CheckOcsp has recorded the responder's next update.
		/// </summary>
		public DateTime GetNextOcspCheck()
		{
			return GetOcspResponder() == null ? DateTime.MaxValue : nextOcspCheck;
		}

		/// <summary>
		/// Asks the certificate's OCSP responder for its status, checks the answer's signature
		/// with the issuer's key (or that of a responder certificate the issuer signed) and
		/// records when to ask next: the answer's next update, else a day on.
		/// </summary>
		public CertificateStatus CheckOcsp()
		{
			string responder = GetOcspResponder();
			RemoteEndpoint[] chain = GetCertificateChain().Certificates;
			if (responder == null || chain.Length < 2)
				throw new CertificateException("The certificate names no OCSP responder or its issuer is unknown");
			Org.BouncyCastle.X509.X509Certificate own = ToBouncyCastle(certificate), issuer = ToBouncyCastle(chain[1].certificate);
			OcspReqGenerator generator = new OcspReqGenerator();
			generator.AddRequest(new CertificateID(CertificateID.DigestSha1, issuer, own.SerialNumber));
			byte[] request = generator.Generate().GetEncoded();
			HttpWebRequest http = (HttpWebRequest)WebRequest.Create(responder);
			http.Method = "POST";
			http.ContentType = "application/ocsp-request";
			using (Stream body = http.GetRequestStream())
				body.Write(request, 0, request.Length);
			OcspResp response;
			using (WebResponse answer = http.GetResponse())
				response = new OcspResp(answer.GetResponseStream());
			BasicOcspResp basic = response.GetResponseObject() as BasicOcspResp;
			if (basic == null)
				throw new CertificateException("The OCSP responder answered with status " + response.Status);
			bool signedByIssuer = basic.Verify(issuer.GetPublicKey());
			foreach (Org.BouncyCastle.X509.X509Certificate delegated in basic.GetCerts())
				signedByIssuer |= delegated.IssuerDN.Equivalent(issuer.SubjectDN) && IsSignedBy(delegated, issuer) && basic.Verify(delegated.GetPublicKey());
			if (!signedByIssuer)
				throw new CertificateException("The OCSP answer is not signed by the certificate's issuer");
			SingleResp single = basic.Responses[0];
			nextOcspCheck = single.NextUpdate.HasValue ? single.NextUpdate.Value.ToLocalTime() : DateTime.Now.AddDays(1);
			object status = single.GetCertStatus();
			if (status == null)
				return CertificateStatus.ValidCertificate;
			return status is RevokedStatus ? CertificateStatus.Revoked : CertificateStatus.RevocationFailure;
		}

		/// <summary>
		/// The address of the OCSP responder in the certificate's authority information access
		/// extension, or null.
		/// </summary>
		private string GetOcspResponder()
		{
			System.Security.Cryptography.X509Certificates.X509Extension extension = certificate.Extensions["1.3.6.1.5.5.7.1.1"];
			if (extension == null)
				return null;
			foreach (AccessDescription description in AuthorityInformationAccess.GetInstance(Asn1Object.FromByteArray(extension.RawData)).GetAccessDescriptions())
				if (description.AccessMethod.Equals(AccessDescription.IdADOcsp) && description.AccessLocation.TagNo == GeneralName.UniformResourceIdentifier)
					return description.AccessLocation.Name.ToString();
			return null;
		}

		private static bool IsSignedBy(Org.BouncyCastle.X509.X509Certificate certificate, Org.BouncyCastle.X509.X509Certificate issuer)
		{
			try
			{
				certificate.Verify(issuer.GetPublicKey());
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public override bool Equals(object other)
		{
			RemoteEndpoint that = other as RemoteEndpoint;
			return that != null && Convert.ToBase64String(that.certificate.RawData) == ExportAsBase64();
		}

		public override int GetHashCode()
		{
			return ExportAsBase64().GetHashCode();
		}

		public void Dispose()
		{
			certificate.Reset();
		}

		/// <summary>
		/// A certificate with its private key, made by way of PKCS#12 data in the older encoding
		/// that every platform reads.
		/// </summary>
		internal static X509Certificate2 Join(byte[] der, RSAParameters key, X509KeyStorageFlags flags)
		{
			return Join(der, ToBouncyCastle(key), flags);
		}

		private static X509Certificate2 Join(byte[] der, RsaPrivateCrtKeyParameters key, X509KeyStorageFlags flags)
		{
			Pkcs12Store store = new Pkcs12StoreBuilder().Build();
			X509CertificateEntry entry = new X509CertificateEntry(new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(der));
			store.SetKeyEntry("key", new AsymmetricKeyEntry(key), new X509CertificateEntry[] { entry });
			MemoryStream data = new MemoryStream();
			const string transfer = "transfer";
			store.Save(data, transfer.ToCharArray(), new SecureRandom());
			return new X509Certificate2(data.ToArray(), transfer, flags | X509KeyStorageFlags.Exportable);
		}

		private static RemoteEndpoint FromDer(byte[] der)
		{
			X509CertificateStructure.GetInstance(Asn1Object.FromByteArray(der));
			return new RemoteEndpoint(new X509Certificate2(der));
		}

		private static Org.BouncyCastle.X509.X509Certificate ToBouncyCastle(X509Certificate2 certificate)
		{
			return new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(certificate.RawData);
		}

		private static RsaPrivateCrtKeyParameters ToBouncyCastle(RSAParameters key)
		{
			return new RsaPrivateCrtKeyParameters(new BcInteger(1, key.Modulus), new BcInteger(1, key.Exponent),
				new BcInteger(1, key.D), new BcInteger(1, key.P), new BcInteger(1, key.Q),
				new BcInteger(1, key.DP), new BcInteger(1, key.DQ), new BcInteger(1, key.InverseQ));
		}

		private static char[] Chars(string password)
		{
			return (password == null ? "" : password).ToCharArray();
		}

		/// <summary>
		/// A PVK key blob is RC4-encrypted after its 8-byte header, with the first 16 bytes of
		/// SHA1(salt + password) as the key, or only 5 of them for the weak (40-bit) form. The key
		/// that yields the "RSA2" magic is the right one.
		/// </summary>
		private static byte[] DecryptPvkBlob(byte[] blob, byte[] salt, string password)
		{
			byte[] secret = new byte[salt.Length + Encoding.ASCII.GetByteCount(password == null ? "" : password)];
			Buffer.BlockCopy(salt, 0, secret, 0, salt.Length);
			Encoding.ASCII.GetBytes(password == null ? "" : password, 0, secret.Length - salt.Length, secret, salt.Length);
			byte[] hash = SHA1.Create().ComputeHash(secret);
			foreach (int keyBytes in new int[] { 16, 5 })
			{
				byte[] key = new byte[16];
				Buffer.BlockCopy(hash, 0, key, 0, keyBytes);
				byte[] plain = (byte[])blob.Clone();
				Rc4(key, plain, 8);
				if (BitConverter.ToInt32(plain, 8) == RsaPrivateKeyMagic)
					return plain;
			}
			throw new CertificateException("Wrong password for the PVK file");
		}

		private static void Rc4(byte[] key, byte[] data, int offset)
		{
			byte[] s = new byte[256];
			for (int i = 0; i < 256; i++)
				s[i] = (byte)i;
			for (int i = 0, j = 0; i < 256; i++)
			{
				j = (j + s[i] + key[i % key.Length]) & 255;
				byte swap = s[i]; s[i] = s[j]; s[j] = swap;
			}
			for (int k = offset, i = 0, j = 0; k < data.Length; k++)
			{
				i = (i + 1) & 255;
				j = (j + s[i]) & 255;
				byte swap = s[i]; s[i] = s[j]; s[j] = swap;
				data[k] ^= s[(s[i] + s[j]) & 255];
			}
		}
	}
}
