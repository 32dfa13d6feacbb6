using System;
using System.IO;

namespace EnterpriseDT.Net.Zlib
{
	/// <summary>
	/// Deflates what is written to it into a zlib stream on the underlying stream (FTP MODE Z);
	/// Close finishes the zlib stream and closes the underlying stream.
	/// </summary>
	public class ZOutputStream : CompressedStream
	{
		private Stream output;
		private ZStream zstream = new ZStream();
		private byte[] buffer;
		private bool closed;

		/// <param name="output">the stream the compressed data goes to</param>
		/// <param name="level">the compression level, 0 to 9 (MODE Z's level; OPTS MODE Z LEVEL sets it)</param>
		public ZOutputStream(Stream output, int level)
		{
			this.output = output;
			buffer = new byte[16384];
			zstream.deflateInit(level);
		}

		public ZOutputStream(Stream output) : this(output, ZLibConstants.Z_DEFAULT_COMPRESSION)
		{
		}

		public override void Write(byte[] data, int offset, int count)
		{
			if (count == 0)
				return;
			zstream.next_in = data;
			zstream.next_in_index = offset;
			zstream.avail_in = count;
			Deflate(ZLibConstants.Z_NO_FLUSH);
			uncompressedTotal += count;
		}

		private void Deflate(int flush)
		{
			do
			{
				zstream.next_out = buffer;
				zstream.next_out_index = 0;
				zstream.avail_out = buffer.Length;
				int status = zstream.deflate(flush);
				if (status == ZLibConstants.Z_BUF_ERROR)
					break;
				if (status != ZLibConstants.Z_OK && status != ZLibConstants.Z_STREAM_END)
					throw new IOException("deflate failed: " + zstream.msg);
				int produced = buffer.Length - zstream.avail_out;
				if (produced > 0)
				{
					output.Write(buffer, 0, produced);
					compressedTotal += produced;
				}
			} while (zstream.avail_in > 0 || zstream.avail_out == 0);
		}

		public override void Flush()
		{
			output.Flush();
		}

		public override void Close()
		{
			if (closed)
				return;
			closed = true;
			try
			{
				zstream.next_in = new byte[0];
				zstream.next_in_index = 0;
				zstream.avail_in = 0;
				Deflate(ZLibConstants.Z_FINISH);
				output.Flush();
			}
			finally
			{
				zstream.deflateEnd();
				output.Close();
				base.Close();
			}
		}

		public override bool CanRead { get { return false; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return !closed; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override long Position
		{
			get { return uncompressedTotal; }
			set { throw new NotSupportedException(); }
		}
		public override int Read(byte[] data, int offset, int count) { throw new NotSupportedException(); }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }
	}
}
