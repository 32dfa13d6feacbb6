namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// exception thrown when there is close-phase synchronization exception
	/// </summary>
	public class FTPSyncException : FTPException
	{
		/// <summary>
		/// construct a sync exception object with the supplied results
		/// </summary>
		internal FTPSyncException(string message, FTPSyncResults results) 
			: base(message)
		{
			// The results travel with the exception, so a caller that catches it can still see
			// which file-pairs succeeded or failed.
			theResults = results;
		}

		/// <summary>
		/// the synchronization results supplied when the exception was constructed
		/// </summary>
		public FTPSyncResults Results
		{
			get
			{
				return theResults;
			}
		}

		/// <summary>
		/// stores the synchronization results
		/// </summary>
		private FTPSyncResults theResults;
	}
}
