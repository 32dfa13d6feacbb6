/*
 * Sequential reader over a byte array, used to pull length-prefixed big integers out of decoded
 * key text.
 */
using EnterpriseDT.Util;
using System.IO;

namespace ByteStreams
{
	internal class ByteReader
	{
		protected byte[] data;

		protected int position;

		protected int length;

		public ByteReader(byte[] encoded)
		{
			this.data = encoded;
			this.position = 0;
			this.length = encoded.Length;
		}

		public byte[] ReadBytes(int n)
		{
			byte[] array = new byte[n];
			for (int i = 0; i < array.Length; i++)
			{
				// Running past the end throws IOException instead of returning a short array.
				if (this.position == this.length)
				{
					throw new IOException("UnexpectedEOF");
				}
				array[i] = this.data[this.position++];
			}
			return array;
		}

		public BigInteger ReadBigInteger()
		{
			// Two-byte big-endian bit count: 0x04 0x00 means 1024 bits, so (1024 + 7) / 8 = 128
			// bytes follow.
			int bitLength = (this.data[this.position] << 8) + this.data[this.position + 1];
			this.position += 2;
			int n = (bitLength + 7) / 8;
			return new BigInteger(this.ReadBytes(n));
		}
	}
}
