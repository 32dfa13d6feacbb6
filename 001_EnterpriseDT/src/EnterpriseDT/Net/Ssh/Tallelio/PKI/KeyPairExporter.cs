using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using EnterpriseDT.Util;

namespace EnterpriseDT.Net.Ssh.Tallelio.PKI
{
	/// <summary>
	/// Writes a key pair as a PEM private key in the traditional OpenSSH form that KeyPairLoader
	/// reads; with a passphrase it is encrypted with DES-EDE3-CBC.
	/// </summary>
	public class KeyPairExporter
	{
		private KeyPair keyPair;

		public KeyPairExporter(KeyPair keyPair)
		{
			this.keyPair = keyPair;
		}

		/// <param name="comment">not part of this format; kept for the callers that pass one</param>
		public void Write(Stream stream, string comment, string passphrase)
		{
			BigInteger[] values;
			string type;
			RSAKeyPair rsa = keyPair as RSAKeyPair;
			if (rsa != null)
			{
				type = "RSA PRIVATE KEY";
				values = new BigInteger[] { 0, rsa.Modulus, rsa.PublicExponent, rsa.PrivateExponent, rsa.PrimeP, rsa.PrimeQ,
					rsa.PrivateExponent % (rsa.PrimeP - 1), rsa.PrivateExponent % (rsa.PrimeQ - 1), rsa.PrimeQ.modInverse(rsa.PrimeP) };
			}
			else
			{
				DSAKeyPair dsa = (DSAKeyPair)keyPair;
				type = "DSA PRIVATE KEY";
				values = new BigInteger[] { 0, dsa.P, dsa.Q, dsa.G, dsa.Y, dsa.X };
			}
			BerEncoding.BerEncoder body = new BerEncoding.BerEncoder();
			foreach (BigInteger value in values)
			{
				byte[] bytes = value.getBytes();
				body.WriteByte(0x02);
				if ((bytes[0] & 0x80) != 0)
				{
					byte[] positive = new byte[bytes.Length + 1];
					Array.Copy(bytes, 0, positive, 1, bytes.Length);
					bytes = positive;
				}
				body.WriteOctetString(bytes);
			}
			BerEncoding.BerEncoder sequence = new BerEncoding.BerEncoder();
			sequence.WriteByte(0x30);
			sequence.WriteOctetString(body.ToArray());
			byte[] der = sequence.ToArray();

			StreamWriter writer = new StreamWriter(stream, Encoding.ASCII);
			writer.NewLine = "\n";
			writer.WriteLine("-----BEGIN " + type + "-----");
			if (!string.IsNullOrEmpty(passphrase))
			{
				byte[] iv = new byte[8];
				using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
					rng.GetBytes(iv);
				using (SymmetricAlgorithm cipher = KeyPairLoader.CreateCipher("DES-EDE3-CBC"))
				{
					cipher.Key = KeyPairLoader.DeriveKey(passphrase, iv, 24);
					cipher.IV = iv;
					using (ICryptoTransform transform = cipher.CreateEncryptor())
						der = transform.TransformFinalBlock(der, 0, der.Length);
				}
				writer.WriteLine("Proc-Type: 4,ENCRYPTED");
				writer.WriteLine("DEK-Info: DES-EDE3-CBC," + BitConverter.ToString(iv).Replace("-", ""));
				writer.WriteLine();
			}
			string base64 = Convert.ToBase64String(der);
			for (int i = 0; i < base64.Length; i += 64)
				writer.WriteLine(base64.Substring(i, Math.Min(64, base64.Length - i)));
			writer.WriteLine("-----END " + type + "-----");
			writer.Flush();
		}
	}
}
