using System;
using System.IO;

namespace EnterpriseDT.Net.Zlib
{
	/// <summary>
	/// Inflates the zlib stream read from the underlying stream (FTP MODE Z). Read returns 0 at
	/// the end of the zlib stream or of the underlying stream.
	/// </summary>
	public class ZInputStream : CompressedStream
	{
		private Stream input;
		private ZStream zstream = new ZStream();
		private byte[] buffer = new byte[16384];
		private bool ended;

		public ZInputStream(Stream input)
		{
			this.input = input;
			zstream.inflateInit();
			zstream.next_in = buffer;
			zstream.next_in_index = 0;
			zstream.avail_in = 0;
		}

		public override int Read(byte[] data, int offset, int count)
		{
			if (count == 0)
				return 0;
			zstream.next_out = data;
			zstream.next_out_index = offset;
			zstream.avail_out = count;
			while (!ended && zstream.avail_out == count)
			{
				if (zstream.avail_in == 0)
				{
					int read = input.Read(buffer, 0, buffer.Length);
					if (read <= 0)
					{
						ended = true;
						break;
					}
					compressedTotal += read;
					zstream.next_in = buffer;
					zstream.next_in_index = 0;
					zstream.avail_in = read;
				}
				int status = zstream.inflate(ZLibConstants.Z_NO_FLUSH);
				if (status == ZLibConstants.Z_STREAM_END)
					ended = true;
				else if (status != ZLibConstants.Z_OK && status != ZLibConstants.Z_BUF_ERROR)
					throw new IOException("inflate failed: " + zstream.msg);
			}
			int produced = count - zstream.avail_out;
			uncompressedTotal += produced;
			return produced;
		}

		public override void Close()
		{
			zstream.inflateEnd();
			input.Close();
			base.Close();
		}

		public override bool CanRead { get { return true; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return false; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override long Position
		{
			get { return uncompressedTotal; }
			set { throw new NotSupportedException(); }
		}
		public override void Flush() { }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }
		public override void Write(byte[] data, int offset, int count) { throw new NotSupportedException(); }
	}
}
