/*
 * Walks a byte array with one forward cursor shared by every read, so callers must read fields in
 * their encoded order. ReadBlock reads a length, then that many bytes.
 */
using System;
using System.IO;

namespace Asn1Reading
{
	/// <summary>
	/// Reads single bytes and length-prefixed blocks from a byte array.
	/// </summary>
	internal class Asn1Reader
	{
		private byte[] data;
		private int offset = 0;

		public Asn1Reader(byte[] data)
		{
			this.data = data;
			offset = 0;
		}

		public void AssertByte(int v)
		{
			int val = ReadByte();
			if (val != v)
				throw new IOException("Assertion failed, next byte value is " + Convert.ToString(val,16)+ " instead of asserted "+ Convert.ToString(v,16));
		}

		public int ReadByte()
		{
			return data[offset++] & 0xff;
		}

		public byte[] ReadBlock()
		{
			int len = ReadLength();
			return ReadBytes(len);
		}

		public int ReadLength()
		{
			int i = ReadByte();
			// Long form: the low seven bits count the big-endian length bytes that follow, so 0x82
			// 0x01 0x00 gives 256; a byte below 0x80 is the length itself.
			if ((i & 0x80) != 0)
			{
				int v = 0;
				for (int j = i & 0x7f; j > 0; j--)
				{
					v <<= 8;
					v |= ReadByte();
				}
				return v;
			}
			else
				return i;
		}

		private byte[] ReadBytes(int len)
		{
			byte[] b = new byte[len];
			Array.Copy(data,offset,b,0,len);
			offset+=len;
			return b;
		}

		public bool HasMore()
		{
			return offset < data.Length;
		}


	}
}
