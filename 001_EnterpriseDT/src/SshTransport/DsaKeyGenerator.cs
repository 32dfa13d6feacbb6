using System;
using EnterpriseDT.Net.Ssh.Tallelio.PKI;
using EnterpriseDT.Util;

/// <summary>
/// A DSA key pair as the key readers and the setup wizard name it; Generate makes new domain
/// parameters (160-bit q, p of the given size) and a key from them.
/// </summary>
internal class DsaKeyGenerator : DSAKeyPair
{
	internal DsaKeyGenerator(BigInteger p, BigInteger g, BigInteger q, BigInteger y, BigInteger x)
		: base(p, g, q, y, x)
	{
	}

	/// <summary>
	/// Generates a key whose prime p has <paramref name="bits"/> bits, from
	/// <paramref name="random"/>.
	/// </summary>
	internal static DsaKeyGenerator Generate(int bits, Random random)
	{
		BigInteger q = BigInteger.genPseudoPrime(160, 40, random);
		BigInteger twoQ = q * 2;
		byte[] data = new byte[bits / 8];
		BigInteger p;
		do
		{
			random.NextBytes(data);
			data[0] |= 0x80;
			BigInteger x = new BigInteger(data);
			p = x - x % twoQ + 1;
		} while (p.bitCount() != bits || !p.isProbablePrime(40, random));
		BigInteger exponent = (p - 1) / q;
		BigInteger g;
		BigInteger h = 2;
		while ((g = h.modPow(exponent, p)) == 1)
			h = h + 1;
		byte[] secret = new byte[24];
		random.NextBytes(secret);
		BigInteger key = new BigInteger(secret) % (q - 1) + 1;
		return new DsaKeyGenerator(p, g, q, g.modPow(key, p), key);
	}
}
