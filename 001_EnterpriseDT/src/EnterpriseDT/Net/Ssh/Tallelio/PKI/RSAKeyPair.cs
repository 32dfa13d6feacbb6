using System.Security.Cryptography;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using EnterpriseDT.Util;
using RsaKeys;

namespace EnterpriseDT.Net.Ssh.Tallelio.PKI
{
	/// <summary>
	/// An RSA private key: modulus n, public exponent e, private exponent d and the primes p and
	/// q. Signs with PKCS #1 v1.5 over SHA-1 (ssh-rsa).
	/// </summary>
	public class RSAKeyPair : KeyPair
	{
		internal readonly BigInteger Modulus, PublicExponent, PrivateExponent, PrimeP, PrimeQ;
		private readonly RsaKey publicKey;

		public RSAKeyPair(BigInteger e, BigInteger d, BigInteger n, BigInteger p, BigInteger q)
		{
			PublicExponent = e;
			PrivateExponent = d;
			Modulus = n;
			PrimeP = p;
			PrimeQ = q;
			publicKey = new RsaKey(e, n);
		}

		public override PublicKey PublicKey
		{
			get { return publicKey; }
		}

		public override PublicKeyAlgorithm Algorithm
		{
			get { return PublicKeyAlgorithm.RSA; }
		}

		public override byte[] Sign(byte[] data)
		{
			int length = Modulus.getBytes().Length;
			byte[] block = RsaKey.PadSha1Hash(Sha1(data), length);
			byte[] signature = new BigInteger(block).modPow(PrivateExponent, Modulus).getBytes();
			if (signature.Length == length)
				return signature;
			byte[] padded = new byte[length];
			System.Array.Copy(signature, 0, padded, length - signature.Length, signature.Length);
			return padded;
		}

		/// <summary>
		/// Generates a new key of <paramref name="bits"/> bits.
		/// </summary>
		public static RSAKeyPair Generate(int bits)
		{
			using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(bits))
			{
				rsa.PersistKeyInCsp = false;
				RSAParameters k = rsa.ExportParameters(true);
				return new RSAKeyPair(new BigInteger(k.Exponent), new BigInteger(k.D), new BigInteger(k.Modulus),
					new BigInteger(k.P), new BigInteger(k.Q));
			}
		}
	}
}
