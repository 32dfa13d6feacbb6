using Ionic.Zlib;

namespace EnterpriseDT.Net.Zlib
{
	/// <summary>
	/// A zlib stream state: the caller sets the input and output buffers, then calls deflate or
	/// inflate, which advance them. The deflating and inflating is handed to DotNetZip's
	/// Ionic.Zlib.ZlibCodec; the return values are zlib's (see ZLibConstants).
	/// </summary>
	public class ZStream
	{
		private readonly ZlibCodec codec = new ZlibCodec();

		public byte[] next_in;
		public int next_in_index;
		public int avail_in;
		public long total_in;
		public byte[] next_out;
		public int next_out_index;
		public int avail_out;
		public long total_out;
		public string msg;

		public int deflateInit(int level)
		{
			return codec.InitializeDeflate(level < 0 ? CompressionLevel.Default : (CompressionLevel)level);
		}

		public int inflateInit()
		{
			return codec.InitializeInflate();
		}

		public int deflate(int flush)
		{
			return Run(true, flush);
		}

		public int inflate(int flush)
		{
			return Run(false, flush);
		}

		public int deflateEnd()
		{
			return codec.EndDeflate();
		}

		public int inflateEnd()
		{
			return codec.EndInflate();
		}

		/// <summary>
		/// Hands the buffers to the codec, runs one step and takes the advanced positions back.
		/// </summary>
		private int Run(bool deflating, int flush)
		{
			codec.InputBuffer = next_in;
			codec.NextIn = next_in_index;
			codec.AvailableBytesIn = avail_in;
			codec.OutputBuffer = next_out;
			codec.NextOut = next_out_index;
			codec.AvailableBytesOut = avail_out;
			long inBefore = codec.TotalBytesIn, outBefore = codec.TotalBytesOut;
			int status;
			try
			{
				status = deflating ? codec.Deflate((FlushType)flush) : codec.Inflate((FlushType)flush);
			}
			catch (ZlibException e)
			{
				msg = e.Message;
				status = deflating ? ZLibConstants.Z_BUF_ERROR : ZLibConstants.Z_DATA_ERROR;
			}
			next_in_index = codec.NextIn;
			avail_in = codec.AvailableBytesIn;
			next_out_index = codec.NextOut;
			avail_out = codec.AvailableBytesOut;
			total_in += codec.TotalBytesIn - inBefore;
			total_out += codec.TotalBytesOut - outBefore;
			if (codec.Message != null)
				msg = codec.Message;
			// zlib reports a step that could make no progress as Z_BUF_ERROR; the codec says Z_OK.
			if (status == ZLibConstants.Z_OK && codec.TotalBytesIn == inBefore && codec.TotalBytesOut == outBefore)
				status = ZLibConstants.Z_BUF_ERROR;
			return status;
		}
	}
}
