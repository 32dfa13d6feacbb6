using System;
using System.IO;

namespace EnterpriseDT.Util
{
	/// <summary>
	/// CRC-32 (IEEE 802.3, the checksum of the XCRC command) of files and streams.
	/// </summary>
	public class CRC32
	{
		private static readonly uint[] table = MakeTable();

		private static uint[] MakeTable()
		{
			uint[] t = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
					c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
				t[n] = c;
			}
			return t;
		}

		/// <summary>CRC of the whole file at the given local path.</summary>
		public uint CalculateCRC(string path)
		{
			using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				return CalculateCRC(stream);
			}
		}

		/// <summary>CRC of the stream from its current position to its end.</summary>
		public uint CalculateCRC(Stream stream)
		{
			return Calculate(stream, long.MaxValue);
		}

		/// <summary>CRC of length bytes of the stream, starting at offset.</summary>
		public uint CalculateCRC(Stream stream, long offset, long length)
		{
			if (stream.CanSeek)
				stream.Seek(offset, SeekOrigin.Begin);
			else
				Skip(stream, offset);
			return Calculate(stream, length);
		}

		private static void Skip(Stream stream, long count)
		{
			byte[] buffer = new byte[8192];
			while (count > 0)
			{
				int read = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, count));
				if (read <= 0)
					break;
				count -= read;
			}
		}

		private static uint Calculate(Stream stream, long length)
		{
			uint crc = 0xFFFFFFFF;
			byte[] buffer = new byte[65536];
			while (length > 0)
			{
				int read = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, length));
				if (read <= 0)
					break;
				for (int i = 0; i < read; i++)
					crc = table[(crc ^ buffer[i]) & 0xFF] ^ (crc >> 8);
				length -= read;
			}
			return crc ^ 0xFFFFFFFF;
		}
	}
}
