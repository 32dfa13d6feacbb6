using System.IO;


namespace EnterpriseDT.Net.Zlib
{
	/// <summary>
	/// This is an abstract base stream class for compressed streams.
	/// </summary>
	/// <remarks>
	/// You should inherit from this class if you are writing a stream
	/// class for an other compression method.
	/// </remarks>
	public abstract class CompressedStream : Stream
	{
		/// <summary>
		/// Nothing here updates or resets these totals; subclasses must add to them as bytes pass,
		/// or both counts stay zero.
		/// </summary>
		protected long uncompressedTotal;

		protected long compressedTotal;

		///<summary>
		/// The number of compressed bytes passed through the stream so far
		///</summary>
		public long CompressedCount
		{
			get { return compressedTotal; }
		}

		///<summary>
		/// The number of decompressed bytes passed through the stream so far
		///</summary>
		public long UncompressedCount
		{
			get { return uncompressedTotal; }
		}
	}
}
