using System;
using EnterpriseDT.Util;

namespace EnterpriseDT.Net.Ssh.Tallelio.SSHC
{
	/// <summary>
	/// Reads the SSH binary encodings (RFC 4251 section 5) from a byte array: bytes, booleans,
	/// big-endian 32 and 64-bit integers, length-prefixed strings and multiple-precision integers.
	/// A read past the end throws SSHException.
	/// </summary>
	public class SSHDataReader
	{
		protected byte[] data;
		protected int offset;
		protected int limit;

		public SSHDataReader(byte[] image) : this(image, 0, image.Length)
		{
		}

		public SSHDataReader(byte[] image, int offset, int length)
		{
			data = image;
			this.offset = offset;
			limit = offset + length;
		}

		/// <summary>
		/// The number of bytes not yet read.
		/// </summary>
		public int Rest
		{
			get { return limit - offset; }
		}

		public int Offset
		{
			get { return offset; }
		}

		public byte[] Image
		{
			get { return data; }
		}

		private void Need(int count)
		{
			if (count < 0 || count > limit - offset)
				throw new SSHException("Unexpected end of SSH data");
		}

		public byte ReadByte()
		{
			Need(1);
			return data[offset++];
		}

		public bool ReadBool()
		{
			return ReadByte() != 0;
		}

		public int ReadInt32()
		{
			return (int)ReadUInt32();
		}

		public uint ReadUInt32()
		{
			Need(4);
			uint value = (uint)(data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3]);
			offset += 4;
			return value;
		}

		public long ReadInt64()
		{
			long high = ReadUInt32();
			return high << 32 | ReadUInt32();
		}

		public byte[] Read(int length)
		{
			Need(length);
			byte[] result = new byte[length];
			Array.Copy(data, offset, result, 0, length);
			offset += length;
			return result;
		}

		/// <summary>
		/// Reads a length-prefixed string as its bytes.
		/// </summary>
		public byte[] ReadString()
		{
			return Read(ReadInt32());
		}

		public byte[] ReadAll()
		{
			return Read(Rest);
		}

		/// <summary>
		/// Reads an mpint: a length-prefixed two's complement big-endian number.
		/// </summary>
		public virtual BigInteger ReadMPInt()
		{
			byte[] bytes = ReadString();
			if (bytes.Length > 0 && (bytes[0] & 0x80) != 0)
				throw new SSHException("Negative mpint");
			return new BigInteger(bytes);
		}
	}
}
