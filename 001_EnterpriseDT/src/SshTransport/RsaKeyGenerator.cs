using System;
using EnterpriseDT.Net.Ssh.Tallelio.PKI;
using EnterpriseDT.Util;

/// <summary>
/// An RSA key pair as the key readers and the setup wizard name it; Generate makes a new one
/// from two random primes.
/// </summary>
internal class RsaKeyGenerator : RSAKeyPair
{
	internal const int DefaultKeySize = 2048;

	private const int PublicExponent = 65537;

	/// <param name="iqmp">q^-1 mod p, which the key's own numbers give again when it is written</param>
	internal RsaKeyGenerator(BigInteger n, BigInteger d, BigInteger e, BigInteger iqmp, BigInteger q, BigInteger p)
		: base(e, d, n, p, q)
	{
	}

	/// <summary>
	/// Generates a key of <paramref name="bits"/> bits whose primes come from
	/// <paramref name="random"/>.
	/// </summary>
	internal static RsaKeyGenerator Generate(int bits, Random random)
	{
		BigInteger e = PublicExponent;
		while (true)
		{
			BigInteger p = BigInteger.genPseudoPrime(bits / 2, 40, random);
			BigInteger q = BigInteger.genPseudoPrime(bits - bits / 2, 40, random);
			BigInteger n = p * q;
			if (p == q || n.bitCount() != bits)
				continue;
			BigInteger d;
			try
			{
				d = e.modInverse((p - 1) * (q - 1));
			}
			catch (ArithmeticException)
			{
				continue;
			}
			return new RsaKeyGenerator(n, d, e, q.modInverse(p), q, p);
		}
	}
}
