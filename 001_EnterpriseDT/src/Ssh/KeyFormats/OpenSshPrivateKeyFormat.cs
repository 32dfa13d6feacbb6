using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using EnterpriseDT.Net.Ftp.Ssh;
using EnterpriseDT.Net.Ssh.Tallelio.PKI;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using EnterpriseDT.Net.Ssh.Tallelio.SSHCV2;
using EnterpriseDT.Util;

/// <summary>
/// A format of private key files that PrivateKeyFactory reads.
/// </summary>
internal abstract class KeyFormatBase : Lookups.ILookupService
{
	public KeyPair ParseKey(byte[] data, string passphrase)
	{
		return ReadPrivateKey(data, passphrase);
	}

	public abstract KeyPair ReadPrivateKey(byte[] data, string passphrase);

	/// <summary>
	/// The base64 body between a BEGIN and an END line, without the header lines before it
	/// ("Name: value", continued by a trailing backslash).
	/// </summary>
	internal static byte[] ReadArmoredBody(byte[] data, string begin, string end)
	{
		string text = Encoding.ASCII.GetString(data);
		int start = text.IndexOf(begin);
		int stop = text.IndexOf(end);
		if (start < 0 || stop < start)
			throw new SFTPException("Incorrect key file format");
		StringBuilder body = new StringBuilder();
		bool continued = false;
		foreach (string raw in text.Substring(start + begin.Length, stop - start - begin.Length).Split('\n'))
		{
			string line = raw.Trim();
			bool header = continued || line.IndexOf(':') > 0;
			continued = header && line.EndsWith("\\");
			if (!header)
				body.Append(line);
		}
		return Base64Codec.Decode(body.ToString());
	}
}

namespace Ssh.KeyFormats
{
	/// <summary>
	/// OpenSSH's private key files: the PEM form ("RSA PRIVATE KEY" or "DSA PRIVATE KEY", with or
	/// without a passphrase) and the newer "OPENSSH PRIVATE KEY" form of RSA and DSA keys without a
	/// passphrase (one with a passphrase needs bcrypt, which this library has not; ssh-keygen -p
	/// -m PEM rewrites it in the PEM form).
	/// </summary>
	internal class OpenSshPrivateKeyFormat : KeyFormatBase
	{
		private const string Begin = "-----BEGIN OPENSSH PRIVATE KEY-----";
		private const string End = "-----END OPENSSH PRIVATE KEY-----";
		private const string Magic = "openssh-key-v1\0";

		internal static bool IsOpenSshKey(byte[] data)
		{
			string text = Encoding.ASCII.GetString(data);
			return text.IndexOf(Begin) >= 0 || text.IndexOf("-----BEGIN RSA PRIVATE KEY-----") >= 0
				|| text.IndexOf("-----BEGIN DSA PRIVATE KEY-----") >= 0;
		}

		public override KeyPair ReadPrivateKey(byte[] data, string passphrase)
		{
			if (Encoding.ASCII.GetString(data).IndexOf(Begin) < 0)
			{
				try
				{
					return new KeyPairLoader().GetKeyPair(data, passphrase);
				}
				catch (SSHException e)
				{
					throw new SFTPException(e.Message);
				}
			}
			SSH2DataReader reader = new SSH2DataReader(ReadArmoredBody(data, Begin, End));
			if (Encoding.ASCII.GetString(reader.Read(Magic.Length)) != Magic)
				throw new SFTPException("Not an OpenSSH private key");
			string cipher = Encoding.ASCII.GetString(reader.ReadString());
			reader.ReadString();
			reader.ReadString();
			if (cipher != "none")
				throw new SFTPException("OpenSSH keys protected by a passphrase are read only in the PEM form (ssh-keygen -p -m PEM -f file)");
			if (reader.ReadInt32() != 1)
				throw new SFTPException("The key file must hold one key");
			reader.ReadString();
			SSH2DataReader key = new SSH2DataReader(reader.ReadString());
			if (key.ReadInt32() != key.ReadInt32())
				throw new SFTPException("The private key is damaged");
			string type = Encoding.ASCII.GetString(key.ReadString());
			if (type == "ssh-rsa")
			{
				BigInteger n = key.ReadMPInt(), e = key.ReadMPInt(), d = key.ReadMPInt();
				key.ReadMPInt();
				BigInteger p = key.ReadMPInt(), q = key.ReadMPInt();
				return new RSAKeyPair(e, d, n, p, q);
			}
			if (type == "ssh-dss")
			{
				BigInteger p = key.ReadMPInt(), q = key.ReadMPInt(), g = key.ReadMPInt(), y = key.ReadMPInt(), x = key.ReadMPInt();
				return new DSAKeyPair(p, g, q, y, x);
			}
			throw new SFTPException("Unsupported key algorithm " + type + " (RSA and DSA keys are supported)");
		}
	}

	/// <summary>
	/// The private key files of SSH Communications' ssh2 ("SSH2 ENCRYPTED PRIVATE KEY"), plain or
	/// encrypted with 3DES under a key made by MD5 from the passphrase.
	/// </summary>
	internal class SshComPrivateKeyFormat : KeyFormatBase
	{
		private const string Begin = "---- BEGIN SSH2 ENCRYPTED PRIVATE KEY ----";
		private const string End = "---- END SSH2 ENCRYPTED PRIVATE KEY ----";
		private const uint Magic = 0x3f6ff9eb;

		internal static bool IsSshComKey(byte[] data)
		{
			return Encoding.ASCII.GetString(data).IndexOf(Begin) >= 0;
		}

		public override KeyPair ReadPrivateKey(byte[] data, string passphrase)
		{
			SSH2DataReader reader = new SSH2DataReader(ReadArmoredBody(data, Begin, End));
			if (reader.ReadUInt32() != Magic)
				throw new SFTPException("Not an SSH.com private key");
			reader.ReadInt32();
			string type = Encoding.ASCII.GetString(reader.ReadString());
			string cipher = Encoding.ASCII.GetString(reader.ReadString());
			byte[] blob = reader.ReadString();
			if (cipher == "3des-cbc")
			{
				if (passphrase == null || passphrase.Length == 0)
					throw new SFTPException("A passphrase must be supplied");
				blob = Decrypt(blob, passphrase);
			}
			else if (cipher != "none")
				throw new SFTPException("Unsupported key encryption " + cipher);
			SSH2DataReader key = new SSH2DataReader(blob);
			int length = key.ReadInt32();
			if (length < 0 || length > key.Rest)
				throw new SFTPException(cipher == "none" ? "The private key is damaged" : "Wrong passphrase");
			if (type.StartsWith("if-modn{sign{rsa"))
			{
				BigInteger e = key.ReadBigIntWithBits(), d = key.ReadBigIntWithBits(), n = key.ReadBigIntWithBits();
				key.ReadBigIntWithBits();
				BigInteger p = key.ReadBigIntWithBits(), q = key.ReadBigIntWithBits();
				return new RSAKeyPair(e, d, n, p, q);
			}
			if (type.StartsWith("dl-modp{sign{dsa"))
			{
				if (key.ReadInt32() != 0)
					throw new SFTPException("Unsupported DSA key layout");
				BigInteger p = key.ReadBigIntWithBits(), g = key.ReadBigIntWithBits(), q = key.ReadBigIntWithBits();
				BigInteger y = key.ReadBigIntWithBits(), x = key.ReadBigIntWithBits();
				return new DSAKeyPair(p, g, q, y, x);
			}
			throw new SFTPException("Unsupported key type " + type);
		}

		/// <summary>
		/// 3DES-CBC with a zero IV; the key is MD5(passphrase) followed by MD5(passphrase and the
		/// first hash).
		/// </summary>
		private static byte[] Decrypt(byte[] blob, string passphrase)
		{
			byte[] pass = Encoding.UTF8.GetBytes(passphrase);
			byte[] key = new byte[24];
			using (MD5 md5 = MD5.Create())
			{
				byte[] first = md5.ComputeHash(pass);
				MemoryStream second = new MemoryStream();
				second.Write(pass, 0, pass.Length);
				second.Write(first, 0, first.Length);
				Array.Copy(first, 0, key, 0, 16);
				Array.Copy(md5.ComputeHash(second.ToArray()), 0, key, 16, 8);
			}
			Cryptography.TripleBlockCipher cipher = new Cryptography.TripleBlockCipher(key, new byte[8]);
			byte[] plain = new byte[blob.Length];
			cipher.DecryptBlock(blob, 0, blob.Length, plain, 0);
			return plain;
		}
	}
}
