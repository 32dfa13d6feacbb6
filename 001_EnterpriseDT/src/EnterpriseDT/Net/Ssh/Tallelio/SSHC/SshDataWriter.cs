using System.IO;
using System.Text;
using EnterpriseDT.Util;

namespace EnterpriseDT.Net.Ssh.Tallelio.SSHC
{
	/// <summary>
	/// Writes the SSH binary encodings (RFC 4251 section 5): the counterpart of SSHDataReader.
	/// </summary>
	public class SshDataWriter
	{
		protected MemoryStream stream = new MemoryStream();

		public int Length
		{
			get { return (int)stream.Length; }
		}

		public void WriteByte(byte value)
		{
			stream.WriteByte(value);
		}

		public void WriteBool(bool value)
		{
			stream.WriteByte(value ? (byte)1 : (byte)0);
		}

		public void WriteInt32(int value)
		{
			WriteUInt32((uint)value);
		}

		public void WriteUInt32(uint value)
		{
			stream.WriteByte((byte)(value >> 24));
			stream.WriteByte((byte)(value >> 16));
			stream.WriteByte((byte)(value >> 8));
			stream.WriteByte((byte)value);
		}

		public void WriteInt64(long value)
		{
			WriteUInt32((uint)(value >> 32));
			WriteUInt32((uint)value);
		}

		/// <summary>
		/// Writes raw bytes with no length in front.
		/// </summary>
		public void Write(byte[] data)
		{
			stream.Write(data, 0, data.Length);
		}

		public void Write(byte[] data, int offset, int length)
		{
			stream.Write(data, offset, length);
		}

		/// <summary>
		/// Writes an mpint.
		/// </summary>
		public void Write(BigInteger value)
		{
			WriteMPInt(value);
		}

		public void WriteMPInt(BigInteger value)
		{
			byte[] magnitude = value.getBytes();
			if (magnitude.Length == 1 && magnitude[0] == 0)
			{
				WriteInt32(0);
				return;
			}
			bool pad = (magnitude[0] & 0x80) != 0;
			WriteInt32(magnitude.Length + (pad ? 1 : 0));
			if (pad)
				stream.WriteByte(0);
			Write(magnitude);
		}

		/// <summary>
		/// Writes a length-prefixed string of bytes.
		/// </summary>
		public void WriteString(byte[] data)
		{
			WriteInt32(data.Length);
			Write(data);
		}

		public void WriteString(byte[] data, int offset, int length)
		{
			WriteInt32(length);
			Write(data, offset, length);
		}

		/// <summary>
		/// Writes a length-prefixed string in UTF-8 (plain ASCII for names).
		/// </summary>
		public void WriteString(string text)
		{
			WriteString(Encoding.UTF8.GetBytes(text));
		}

		public byte[] ToByteArray()
		{
			return stream.ToArray();
		}
	}
}
