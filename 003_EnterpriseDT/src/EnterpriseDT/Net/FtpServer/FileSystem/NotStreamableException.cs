using System;

namespace EnterpriseDT.Net.FtpServer.FileSystem
{
	/// <summary>
	/// Thrown when the requested operation cannot be performed on the specified 
	/// file because it is not streamable.
	/// </summary>
	public class NotStreamableException: VirtualFileSystemException
	{
		/// <summary>
		/// The message is formatted by the base class from the given format and arguments.
		/// </summary>
		public NotStreamableException(string messageFormat, params object[] messageArguments)
			: base(messageFormat, messageArguments)
		{
		}

		/// <summary>
		/// This overload formats the message here and passes the inner exception on as the cause.
		/// </summary>
		public NotStreamableException(Exception innerException, string messageFormat, params object[] messageArgs)
			: base(innerException, String.Format(messageFormat, messageArgs))
		{
		}
	}
}
