using System;

namespace EnterpriseDT.Net.Ssh.Tallelio.SSHC
{
	/// <summary>
	/// The names the algorithms have on the wire (RFC 4253 section 6) and back.
	/// </summary>
	public class AlgorithmNames
	{
		private static readonly string[] publicKeyNames = { "ssh-dss", "ssh-rsa" };
		private static readonly string[] cipherNames = { "3des-cbc", "blowfish-cbc", "aes128-cbc", "aes192-cbc", "aes256-cbc" };
		private static readonly string[] macNames = { "hmac-sha1", "hmac-md5" };
		private static readonly string[] kexNames = { "diffie-hellman-group1-sha1", "diffie-hellman-group14-sha1", "diffie-hellman-group-exchange-sha1" };
		private static readonly string[] compressionNames = { "none", "zlib" };

		public static string GetName(PublicKeyAlgorithm algorithm) { return publicKeyNames[(int)algorithm]; }
		public static string GetName(CipherAlgorithm algorithm) { return cipherNames[(int)algorithm]; }
		public static string GetName(MACAlgorithm algorithm) { return macNames[(int)algorithm]; }
		public static string GetName(KeyExchangeMethod method) { return kexNames[(int)method]; }
		public static string GetName(CompressionAlgorithm algorithm) { return compressionNames[(int)algorithm]; }

		public static PublicKeyAlgorithm ParsePublicKeyAlgorithm(string name) { return (PublicKeyAlgorithm)Find(publicKeyNames, name, "public key algorithm"); }
		public static CipherAlgorithm ParseCipher(string name) { return (CipherAlgorithm)Find(cipherNames, name, "cipher"); }
		public static MACAlgorithm ParseMAC(string name) { return (MACAlgorithm)Find(macNames, name, "MAC"); }
		public static KeyExchangeMethod ParseKeyExchangeMethod(string name) { return (KeyExchangeMethod)Find(kexNames, name, "key exchange method"); }
		public static CompressionAlgorithm ParseCompression(string name) { return (CompressionAlgorithm)Find(compressionNames, name, "compression"); }

		private static int Find(string[] names, string name, string kind)
		{
			int index = Array.IndexOf(names, name);
			if (index < 0)
				throw new SSHException("Unknown " + kind + " " + name);
			return index;
		}

		/// <summary>
		/// The comma-separated name-list of the given values.
		/// </summary>
		public static string ToNameList<T>(T[] values, Func<T, string> name)
		{
			string[] names = new string[values.Length];
			for (int i = 0; i < values.Length; i++)
				names[i] = name(values[i]);
			return string.Join(",", names);
		}
	}
}
