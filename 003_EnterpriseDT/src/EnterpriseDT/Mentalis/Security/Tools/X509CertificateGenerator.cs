using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Endpoints;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using BcInteger = Org.BouncyCastle.Math.BigInteger;

namespace EnterpriseDT.Mentalis.Security.Tools
{
	/// <summary>
	/// Makes self-signed X.509 certificates for an RSA key.
	/// </summary>
	public class X509CertificateGenerator
	{
		/// <summary>
		/// Name parts as the subject text writes them, with their object identifiers.
		/// </summary>
		private static readonly Dictionary<string, string> NameParts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			{ "CN", "2.5.4.3" }, { "O", "2.5.4.10" }, { "OU", "2.5.4.11" }, { "STREET", "2.5.4.9" },
			{ "L", "2.5.4.7" }, { "S", "2.5.4.8" }, { "ST", "2.5.4.8" }, { "C", "2.5.4.6" }, { "E", "1.2.840.113549.1.9.1" },
		};

		/// <summary>
		/// A certificate for the key, named by subject (such as "CN=host,O=Org,C=US"), valid
		/// between the settings' dates, signed with SHA-256 by the key itself, holding the
		/// settings' extensions and the private key.
		/// </summary>
		public static X509Certificate2 Create(RSA key, string subject, CertificateSettings settings)
		{
			RSAParameters parameters = key.ExportParameters(true);
			RsaPrivateCrtKeyParameters privateKey = new RsaPrivateCrtKeyParameters(Positive(parameters.Modulus),
				Positive(parameters.Exponent), Positive(parameters.D), Positive(parameters.P), Positive(parameters.Q),
				Positive(parameters.DP), Positive(parameters.DQ), Positive(parameters.InverseQ));
			X509Name name = ParseName(subject);
			SecureRandom random = new SecureRandom();
			X509V3CertificateGenerator generator = new X509V3CertificateGenerator();
			generator.SetSerialNumber(new BcInteger(64, random).Add(BcInteger.One));
			generator.SetIssuerDN(name);
			generator.SetSubjectDN(name);
			generator.SetNotBefore(settings.StartDate.ToUniversalTime());
			generator.SetNotAfter(settings.EndDate.ToUniversalTime());
			generator.SetPublicKey(new RsaKeyParameters(false, privateKey.Modulus, privateKey.PublicExponent));
			foreach (System.Security.Cryptography.X509Certificates.X509Extension extension in settings.Extensions)
				generator.AddExtension(extension.Oid.Value, extension.Critical, Asn1Object.FromByteArray(extension.RawData));
			Org.BouncyCastle.X509.X509Certificate certificate = generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", privateKey, random));
			return RemoteEndpoint.Join(certificate.GetEncoded(), parameters, X509KeyStorageFlags.Exportable);
		}

		private static X509Name ParseName(string subject)
		{
			List<DerObjectIdentifier> oids = new List<DerObjectIdentifier>();
			List<string> values = new List<string>();
			foreach (string part in subject.Split(','))
			{
				int equals = part.IndexOf('=');
				string oid;
				if (equals < 0 || !NameParts.TryGetValue(part.Substring(0, equals).Trim(), out oid))
					throw new ArgumentException("Unknown name part: " + part);
				oids.Add(new DerObjectIdentifier(oid));
				values.Add(part.Substring(equals + 1).Trim());
			}
			return new X509Name(oids, values);
		}

		private static BcInteger Positive(byte[] value)
		{
			return new BcInteger(1, value);
		}
	}
}
