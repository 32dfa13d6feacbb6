/*
 * Wraps one ZStream as an SSH compressor that deflates or inflates, depending on the type given to
 * Init, which must run before Compress or Decompress. Both methods fill one shared 16 KB output
 * buffer, copy each chunk into a reused MemoryStream and return a new array holding that call's
 * output.
 */
using EnterpriseDT.Net.Ftp.Ssh;
using EnterpriseDT.Net.Zlib;
using System.IO;

namespace ZlibCompression
{
	/// <summary>
	/// Zlib compression and decompression of stream data.
	/// </summary>
	internal class ZlibCompressor : Ssh.Compression.ICompressor
	{
        private static int BUF_SIZE = 16384;

		private ZStream zstream;
		private CompressionType type;

		private MemoryStream compressedStream = null;

		MemoryStream unCompressedStream = null;
		
		private byte[] output;

		public ZlibCompressor()
		{
			zstream = new ZStream();
			output = new byte[BUF_SIZE];
			unCompressedStream = new MemoryStream(BUF_SIZE);
			compressedStream = new MemoryStream(BUF_SIZE);
		}
		
		/// <summary>
		/// Initializes the stream for compression or decompression.
		/// </summary>
		/// <param name="type"></param>
		/// <param name="level"></param>
		public void Init(CompressionType type, int level)
		{
			this.type = type;

			if(type == CompressionType.DEFLATER)
			{
				zstream.deflateInit(level);
			}
			else if(type == CompressionType.INFLATER)
			{
				zstream.inflateInit();
			}
		}
		
		/// <summary>
		/// compress the source
		/// </summary>
		/// <param name="source"></param>
		/// <returns></returns>
		public byte[] Compress(byte[] source)
		{
			// Clearing the stream keeps bytes from an earlier call out of this result.
			compressedStream.Position = 0;
			compressedStream.SetLength(0);

			zstream.next_in = source;
			zstream.next_in_index = 0;
			zstream.avail_in = source.Length;
			
			// The loop repeats while a pass filled the whole buffer. For example, 40000 output
			// bytes come out as 16384, 16384 and 7232, and the short last pass ends the loop.
			do
			{
				zstream.next_out = output;
				zstream.next_out_index = 0;
				zstream.avail_out = BUF_SIZE;
				int status = zstream.deflate(ZLibConstants.Z_PARTIAL_FLUSH);
				if (status != ZLibConstants.Z_OK)
				{
					throw new IOException("compress: deflate returned error status: " + status);
				}
								
				int compressedByteCnt = BUF_SIZE - zstream.avail_out;
				compressedStream.Write(output, 0, compressedByteCnt);
			} while (zstream.avail_out == 0);

			return compressedStream.ToArray();
		}
		
		

		/// <summary>
		/// uncompress the source 
		/// </summary>
		/// <param name="source">the source byte</param>
		/// <returns></returns>
		public byte[] Decompress(byte[] source)
		{
			unCompressedStream.Position = 0;
			unCompressedStream.SetLength(0);

			zstream.next_in = source;
			zstream.next_in_index = 0;
			zstream.avail_in = source.Length;

			// Loops until inflate reports Z_BUF_ERROR, meaning no more progress with this input,
			// or Z_STREAM_END. Each Z_OK pass appends its output, and any other status throws.
			while (true)
			{
				zstream.next_out = output;
				zstream.next_out_index = 0;
				zstream.avail_out = BUF_SIZE;
				int status = zstream.inflate(ZLibConstants.Z_PARTIAL_FLUSH);
				if (status == ZLibConstants.Z_BUF_ERROR) 
				{
					break;
				}

				if (status == ZLibConstants.Z_OK)
				{
					unCompressedStream.Write(output, 0, BUF_SIZE - zstream.avail_out);
					continue;
				} 
				else if (status == ZLibConstants.Z_STREAM_END) 
				{
					unCompressedStream.Write(output, 0, BUF_SIZE - zstream.avail_out);
					return unCompressedStream.ToArray();
				} 
				else 
				{
					throw new IOException("uncompress: inflate returned error status: " + status);
				}
			}

			// Reached after Z_BUF_ERROR and returns everything inflated from this input.
			return unCompressedStream.ToArray();
		}
	}
}
