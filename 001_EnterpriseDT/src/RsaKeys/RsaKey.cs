using System.Security.Cryptography;
using EnterpriseDT.Net.Ssh.Tallelio.PKI;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using EnterpriseDT.Util;

namespace RsaKeys
{
	/// <summary>
	/// An RSA public key (ssh-rsa): exponent e and modulus n.
	/// </summary>
	internal class RsaKey : PublicKey
	{
		internal BigInteger Exponent;
		internal BigInteger Modulus;

		internal RsaKey(BigInteger exponent, BigInteger modulus)
		{
			Exponent = exponent;
			Modulus = modulus;
		}

		internal override PublicKeyAlgorithm Algorithm
		{
			get { return PublicKeyAlgorithm.RSA; }
		}

		/// <summary>
		/// The key blob holds e before n.
		/// </summary>
		internal override void WriteKeyBody(SshDataWriter writer)
		{
			writer.Write(Exponent);
			writer.Write(Modulus);
		}

		public override bool Equals(object obj)
		{
			RsaKey other = obj as RsaKey;
			return other != null && other.Exponent == Exponent && other.Modulus == Modulus;
		}

		public override int GetHashCode()
		{
			return Exponent.IntValue() ^ Modulus.IntValue();
		}

		/// <summary>
		/// Checks a PKCS #1 v1.5 signature of a SHA-1 hash; throws VerifyException when it does
		/// not match.
		/// </summary>
		public void Verify(byte[] signature, byte[] hash)
		{
			int length = Modulus.getBytes().Length;
			byte[] decrypted = new BigInteger(signature).modPow(Exponent, Modulus).getBytes();
			byte[] expected = PadSha1Hash(hash, length);
			// The decrypted block drops the leading zero byte of the padding.
			bool ok = decrypted.Length == length - 1;
			for (int i = 0; ok && i < decrypted.Length; i++)
				ok = decrypted[i] == expected[i + 1];
			if (!ok)
				throw new VerifyException("RSA: failed to verify");
		}

		/// <summary>
		/// The EMSA-PKCS1-v1_5 block of a SHA-1 hash for a modulus of <paramref name="length"/>
		/// bytes: 00 01 FF..FF 00, the SHA-1 DigestInfo prefix, the hash.
		/// </summary>
		internal static byte[] PadSha1Hash(byte[] hash, int length)
		{
			byte[] prefix = PemEncoding.PemWriter.DigestInfoPrefix;
			byte[] block = new byte[length];
			block[1] = 1;
			int padEnd = length - prefix.Length - hash.Length - 1;
			for (int i = 2; i < padEnd; i++)
				block[i] = 0xFF;
			System.Array.Copy(prefix, 0, block, padEnd + 1, prefix.Length);
			System.Array.Copy(hash, 0, block, length - hash.Length, hash.Length);
			return block;
		}
	}
}
