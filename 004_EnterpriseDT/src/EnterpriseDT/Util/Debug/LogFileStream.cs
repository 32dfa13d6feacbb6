using System.IO;

namespace EnterpriseDT.Util.Debug
{
	/// <summary>
	/// This derived class of FileStream allows us to read while
	/// writing, which is needed for live tailing of logs.
	/// </summary>
	public class LogFileStream : FileStream
	{
		private long currentPos;
		private long length;

		/// <summary>
		/// Constructor. Records the length of the file, which we use
		/// to ensure we don't read beyond the EOF
		/// </summary>
		public LogFileStream(string path, FileMode mode, FileAccess access, 
			FileShare share) : base(path, mode, access, share)
		{
			this.length = new FileInfo(path).Length;
		}

		/// <see ref="FileStream.Read" />
		public override int Read(byte [] b, int offset, int count)
		{
			// Returning 0 reports end of stream at the length recorded when the stream was opened.
			if (currentPos >= length)
				return 0;

			long bytesLeft = length - currentPos;
			if (bytesLeft < count)
				count = (int)bytesLeft;

			int bytesRead = base.Read(b, offset, count);
			currentPos += bytesRead;
			return bytesRead;
        }
    }
}
