using System;

namespace EnterpriseDT.Net.Ftp 
{
	/// <summary>
	/// If a directory synchronization task fails with "abortOnError" set then
	/// this exception will be raised. It contains the result of the partial sync
	/// up to the time an error occurred.
	/// </summary>
	[Serializable()]
	public class FTPSyncException : FTPException
	{
		/// <summary>
		/// May hold the partial results; set once at construction.
		/// </summary>
		private FTPSyncResults theResults;

		/// <summary>
		/// Constructs an exception
		/// </summary>
		/// <param name="message">the cause of the exception</param>
		/// <param name="results">the sync results up to the time the error occurred</param>
		internal FTPSyncException (String message, FTPSyncResults results) : base(message)
		{
			// Stored as given, so a null results argument makes Results return null.
			theResults = results;
		}

		/// <summary>
		///	Return sync results indicating the files synced up to the time an error occurred
		/// </summary>
		public FTPSyncResults Results
		{
			get
			{
				return theResults;
			}
		}
	}
}
