namespace EnterpriseDT.Net.Zlib
{
	/// <summary>
	/// zlib's flush modes and return codes.
	/// </summary>
	public sealed class ZLibConstants
	{
		public const int Z_NO_FLUSH = 0;
		public const int Z_PARTIAL_FLUSH = 1;
		public const int Z_SYNC_FLUSH = 2;
		public const int Z_FULL_FLUSH = 3;
		public const int Z_FINISH = 4;

		public const int Z_OK = 0;
		public const int Z_STREAM_END = 1;
		public const int Z_NEED_DICT = 2;
		public const int Z_STREAM_ERROR = -2;
		public const int Z_DATA_ERROR = -3;
		public const int Z_BUF_ERROR = -5;

		public const int Z_DEFAULT_COMPRESSION = -1;
	}
}
