using System.Security.Cryptography;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using EnterpriseDT.Util;
using PublicKeys;

namespace EnterpriseDT.Net.Ssh.Tallelio.PKI
{
	/// <summary>
	/// A DSA private key: the domain parameters p, q, g, the public value y and the private value
	/// x. Signs the SHA-1 hash and gives r and s as 20 bytes each (ssh-dss).
	/// </summary>
	public class DSAKeyPair : KeyPair
	{
		internal readonly BigInteger P, Q, G, Y, X;
		private readonly DsaKey publicKey;

		public DSAKeyPair(BigInteger p, BigInteger g, BigInteger q, BigInteger y, BigInteger x)
		{
			P = p;
			Q = q;
			G = g;
			Y = y;
			X = x;
			publicKey = new DsaKey(p, g, q, y);
		}

		public override PublicKey PublicKey
		{
			get { return publicKey; }
		}

		public override PublicKeyAlgorithm Algorithm
		{
			get { return PublicKeyAlgorithm.DSA; }
		}

		public override byte[] Sign(byte[] data)
		{
			BigInteger hash = new BigInteger(Sha1(data));
			byte[] random = new byte[Q.getBytes().Length + 8];
			BigInteger r, s;
			using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
			{
				do
				{
					rng.GetBytes(random);
					BigInteger k = new BigInteger(random) % (Q - 1) + 1;
					r = G.modPow(k, P) % Q;
					s = k.modInverse(Q) * (hash + X * r) % Q;
				} while (r == 0 || s == 0);
			}
			byte[] signature = new byte[40];
			Place(r.getBytes(), signature, 0);
			Place(s.getBytes(), signature, 20);
			return signature;
		}

		private static void Place(byte[] value, byte[] target, int offset)
		{
			System.Array.Copy(value, 0, target, offset + 20 - value.Length, value.Length);
		}

		/// <summary>
		/// Generates a new 1024-bit key (160-bit q).
		/// </summary>
		public static DSAKeyPair Generate()
		{
			using (DSACryptoServiceProvider dsa = new DSACryptoServiceProvider(1024))
			{
				dsa.PersistKeyInCsp = false;
				DSAParameters k = dsa.ExportParameters(true);
				return new DSAKeyPair(new BigInteger(k.P), new BigInteger(k.G), new BigInteger(k.Q),
					new BigInteger(k.Y), new BigInteger(k.X));
			}
		}
	}
}
