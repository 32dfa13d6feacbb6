namespace EnterpriseDT.Net.FtpServer.Cluster
{
	using System;
	using EnterpriseDT.Net.FtpServer.Config;

	/// <summary>
	/// Represents an exception that occurs during a dataset merge.
	/// </summary>
	public class DataSetMergeException : ConfigException
	{
		/// <summary>
		/// Message is built from a format string and arguments, as with the base configuration
		/// exception.
		/// </summary>
		public DataSetMergeException(string messageFormat, params object[] messageArgs)
				: base(messageFormat, messageArgs)
		{
		}

		/// <summary>
		/// Keeps the underlying failure as the inner exception.
		/// </summary>
		public DataSetMergeException(Exception innerException, string messageFormat, params object[] messageArgs)
				: base(innerException, messageFormat, messageArgs)
		{
		}
	}
}
