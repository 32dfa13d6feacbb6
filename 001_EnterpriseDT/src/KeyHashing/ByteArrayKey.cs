/*
 * Lets a byte array act as a hash key compared by content: the hash is the byte sum, and Equals
 * checks the sum, the length, then each byte in turn.
 */
using System;
using System.Security.Cryptography;

namespace KeyHashing
{
	internal class ByteArrayKey
	{
		byte[] data;
		int sum;

		public ByteArrayKey(byte[] bytes)
		{
			data = bytes;
			sum = 0;
			foreach(byte b in bytes)
			{
				// For {1,2} and {2,1} the sum is 3 in both, so they share a hash and only the byte
				// loop tells them apart.
				sum += b;
			}
		}

		public override int GetHashCode()
		{
			return sum;
		}
		public override bool Equals(Object o)
		{
			ByteArrayKey other = (ByteArrayKey)o;
			if(sum != other.sum)
			{
				return false;
			}
			if(data.Length != other.data.Length)
			{
				return false;
			}
			for(int i=0; i<data.Length; i++)
			{
				if(data[i] != other.data[i])
				{
					return false;
				}
			}
			return true;
		}
	}

}
