using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using EnterpriseDT.Util;

namespace EnterpriseDT.Net.Ssh.Tallelio.PKI
{
	/// <summary>
	/// Reads a PEM private key ("RSA PRIVATE KEY" or "DSA PRIVATE KEY", the traditional OpenSSH
	/// form), encrypted with a passphrase (DES-EDE3-CBC or AES-128-CBC) or plain.
	/// </summary>
	public class KeyPairLoader
	{
		public KeyPair GetKeyPair(byte[] keyData, string passphrase)
		{
			string text = Encoding.ASCII.GetString(keyData);
			Dictionary<string, string> headers = new Dictionary<string, string>();
			StringBuilder body = new StringBuilder();
			string type = null;
			foreach (string rawLine in text.Split('\n'))
			{
				string line = rawLine.Trim();
				if (line.StartsWith("-----BEGIN "))
					type = line.Substring(11).TrimEnd('-');
				else if (line.StartsWith("-----END "))
					break;
				else if (type != null && line.IndexOf(':') > 0)
					headers[line.Substring(0, line.IndexOf(':'))] = line.Substring(line.IndexOf(':') + 1).Trim();
				else if (type != null)
					body.Append(line);
			}
			if (type != "RSA PRIVATE KEY" && type != "DSA PRIVATE KEY")
				throw new SSHException("Not a PEM RSA or DSA private key");
			byte[] der = Base64Codec.Decode(body.ToString());
			string dekInfo;
			if (headers.TryGetValue("DEK-Info", out dekInfo))
			{
				string[] parts = dekInfo.Split(',');
				der = Decrypt(parts[0].Trim(), HexToBytes(parts[1].Trim()), passphrase ?? "", der);
			}
			try
			{
				return type == "RSA PRIVATE KEY" ? ReadRsa(der) : ReadDsa(der);
			}
			catch (Exception e)
			{
				throw new SSHException("Unable to read the private key (wrong passphrase?)", e);
			}
		}

		private static KeyPair ReadRsa(byte[] der)
		{
			BigInteger[] v = ReadIntegers(der, 9);
			return new RSAKeyPair(v[2], v[3], v[1], v[4], v[5]);
		}

		private static KeyPair ReadDsa(byte[] der)
		{
			BigInteger[] v = ReadIntegers(der, 6);
			return new DSAKeyPair(v[1], v[3], v[2], v[4], v[5]);
		}

		/// <summary>
		/// Reads a DER SEQUENCE of INTEGERs.
		/// </summary>
		private static BigInteger[] ReadIntegers(byte[] der, int count)
		{
			DerParsing.DerReader reader = new DerParsing.DerReader(der);
			reader.assertByte(0x30);
			reader.ReadLength();
			BigInteger[] values = new BigInteger[count];
			for (int i = 0; i < count; i++)
			{
				reader.assertByte(0x02);
				values[i] = new BigInteger(reader.ReadBlock());
			}
			return values;
		}

		internal static byte[] Decrypt(string cipher, byte[] iv, string passphrase, byte[] data)
		{
			using (SymmetricAlgorithm algorithm = CreateCipher(cipher))
			{
				algorithm.Key = DeriveKey(passphrase, iv, algorithm.KeySize / 8);
				algorithm.IV = iv;
				using (ICryptoTransform transform = algorithm.CreateDecryptor())
					return transform.TransformFinalBlock(data, 0, data.Length);
			}
		}

		internal static SymmetricAlgorithm CreateCipher(string name)
		{
			SymmetricAlgorithm algorithm;
			if (name == "DES-EDE3-CBC")
				algorithm = TripleDES.Create();
			else if (name == "AES-128-CBC")
			{
				algorithm = Aes.Create();
				algorithm.KeySize = 128;
			}
			else
				throw new SSHException("Unsupported key encryption " + name);
			algorithm.Mode = CipherMode.CBC;
			algorithm.Padding = PaddingMode.PKCS7;
			return algorithm;
		}

		/// <summary>
		/// OpenSSL's EVP_BytesToKey with MD5 and one round: the first 8 bytes of the IV are the
		/// salt.
		/// </summary>
		internal static byte[] DeriveKey(string passphrase, byte[] iv, int length)
		{
			byte[] pass = Encoding.UTF8.GetBytes(passphrase);
			byte[] key = new byte[length];
			byte[] previous = new byte[0];
			using (MD5 md5 = MD5.Create())
			{
				for (int filled = 0; filled < length; )
				{
					MemoryStream input = new MemoryStream();
					input.Write(previous, 0, previous.Length);
					input.Write(pass, 0, pass.Length);
					input.Write(iv, 0, 8);
					previous = md5.ComputeHash(input.ToArray());
					int count = Math.Min(previous.Length, length - filled);
					Array.Copy(previous, 0, key, filled, count);
					filled += count;
				}
			}
			return key;
		}

		private static byte[] HexToBytes(string hex)
		{
			byte[] bytes = new byte[hex.Length / 2];
			for (int i = 0; i < bytes.Length; i++)
				bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
			return bytes;
		}
	}
}
