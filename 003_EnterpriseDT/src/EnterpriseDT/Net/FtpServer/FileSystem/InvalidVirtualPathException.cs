using System;

namespace EnterpriseDT.Net.FtpServer.FileSystem
{
	/// <summary>
	/// Thrown when a specified path is invalid with respect to the operation 
	/// being performed (ie, not-relative, not-absolute, doesn't exist, already exists...)
	/// </summary>
	public class InvalidVirtualPathException: VirtualFileSystemException
	{
		/// <summary>
		/// The message is formatted by the base class from the given format and arguments.
		/// </summary>
		public InvalidVirtualPathException(string messageFormat, params object[] messageArguments)
			: base(messageFormat, messageArguments)
		{
		}

		/// <summary>
		/// This overload formats the message here and passes the underlying failure on as the inner
		/// exception.
		/// </summary>
		public InvalidVirtualPathException(Exception innerException, string messageFormat, params object[] messageArgs)
			: base(innerException, String.Format(messageFormat, messageArgs))
		{
		}
	}
}
