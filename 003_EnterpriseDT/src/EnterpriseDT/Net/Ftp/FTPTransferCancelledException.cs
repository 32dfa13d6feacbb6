namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// This exception is thrown when a transfer has been cancelled and
	/// the IO stream to that transfer has been requested (e.g. read
	/// from, written to, queried for contents length, etc).
	/// </summary>
	public class FTPTransferCancelledException : FTPException
	{
		public FTPTransferCancelledException(string message) : base(message)
		{
		
		}

		/// <summary>
		/// A cancellation after the given number of bytes had been moved.
		/// </summary>
		public FTPTransferCancelledException(string message, long bytesTransferred) : base(message)
		{
		}
	}
}
