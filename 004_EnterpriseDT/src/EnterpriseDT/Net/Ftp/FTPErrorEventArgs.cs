using System;

namespace EnterpriseDT.Net.Ftp
{

	using System;

	/// <summary>
	/// The EventArgs containing exception information. This is used for the
	/// ErrorTransfer event.
	/// </summary>
	public class FTPErrorEventArgs : FTPEventArgs
	{

		private Exception exception;

		private string methodName;

		private Object[] methodArguments;

		/// <summary>
		/// Constructor for the event arguments
		/// </summary>
		/// <param name="exception">The exception that was caught and is being
		/// reported.</param>
		internal FTPErrorEventArgs(Exception exception)
		{
			// This constructor leaves methodName and methodArguments null, so SyncMethodName and
			// Arguments return null for errors raised outside an asynchronous call.
			this.exception = exception;
		}

		/// <summary>
		/// Constructor for the event arguments of an asynchronous method.
		/// </summary>
		/// <param name="exception">The exception that was caught and is being
		/// reported.</param>
		/// <param name="methodName">Name of the asynchronous method.</param>
		/// <param name="methodArguments">Arguments passed to the method.</param>
		internal FTPErrorEventArgs(Exception exception, string methodName,
			Object[] methodArguments)
		{
			this.exception = exception;
			this.methodName = methodName;
			// The argument array is kept by reference, so handlers see the caller's own instance.
			this.methodArguments = methodArguments;
		}

		/// <summary>
		/// Obtain the exception being reported.
		/// </summary>
		public Exception Exception
		{
			get
			{
				return this.exception;
			}
		}

		/// <summary>
		/// The name of the asynchronous method that the event was created from.
		/// E.g. "Get".
		/// </summary>
		public string SyncMethodName
		{
			get
			{
				// Despite the property name, this is the name of the asynchronous method, or null.
				return this.methodName;
			}
		}

		/// <summary>
		/// The arguments that were passed to the asynchronous method that the
		/// event was created from.
		/// </summary>
		public object[] Arguments
		{
			get
			{
				return this.methodArguments;
			}
		}
	}
}
