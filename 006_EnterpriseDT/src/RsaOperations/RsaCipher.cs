/*
 * Treats a byte array as an integer and raises it to the stored exponent modulo the stored
 * modulus.
 */
using EnterpriseDT.Util;
using System;

namespace RsaOperations
{
	internal class RsaCipher
	{
		private BigInteger modulus;

		private BigInteger exponent;

		/// <summary>
		/// The second argument is stored as the exponent, so argument order decides the transform.
		/// </summary>
		internal RsaCipher(BigInteger modulus, BigInteger transformation)
		{
			this.modulus = modulus;
			this.exponent = transformation;
		}

		internal byte[] Encrypt(byte[] input)
		{
		    int num = input.Length;
		    // Encrypt places one zero byte before the input ahead of the same modPow; Transform
		    // uses the input as given.
		    byte[] data = new byte[num + 1];
		    data[0] = 0;

		    int destinationIndex = 0;
		    Array.Copy(input, destinationIndex, data, 1, num);

		    BigInteger bigint = new BigInteger(data, data.Length);
		    return bigint.modPow(this.exponent, this.modulus).getBytes();
		}

		internal byte[] Transform(byte[] input)
		{
			BigInteger bigint = new BigInteger(input);
			return bigint.modPow(this.exponent, this.modulus).getBytes();
		}
	}
}
