/*
 * Walks a DER-encoded byte array with one shared cursor, ptr, which every read advances; callers
 * check a tag byte with assertByte, then read a length and its content with ReadBlock.
 */
using System;
using System.IO;

namespace DerParsing
{

	/// <summary>
	/// minimal support of ASN1
	/// </summary>
	internal class DerReader {
		byte[] data;
		int ptr;

		public DerReader(byte[] data) {
			this.data = data;
			this.ptr = 0;
		}
		public void assertByte(int a) {
			int x = ReadByte();
			if(x != a)
				throw new IOException("Assertion failed, next byte value is " + Convert.ToString(x, 16) + " instead of asserted " + Convert.ToString(a, 16));
		}
		public int ReadByte() {
			return data[ptr ++] & 0xFF;
		}
		public byte[] ReadBlock() {
			int l = ReadLength();
			return copyArray(l);
		}
		/// <summary>
		/// Short form returns the byte itself; long form uses the low 7 bits as the count of
		/// big-endian length bytes, so 0x82 0x01 0x00 gives 256.
		/// </summary>
		public int ReadLength() {
			int c = data[ptr ++] & 0xFF;
			if((c & 0x80) != 0) {
				int length = 0;
				for(int i = c & 0x7F; i > 0; i --) {
					length <<= 8;
					length |= data[ptr ++] & 0xFF;
				}
				return length;
			} else
				return c;
		}
		byte[] copyArray(int length) {
			byte[] r = new byte[length];
			Array.Copy(data, ptr, r, 0, length);
			ptr += length;
			return r;
		}
		public bool HasMore() {
			return ptr < data.Length;
		}
	}

}
