using System;

namespace EnterpriseDT.Net.FtpServer.FileSystem
{
	/// <summary>
	/// Thrown when the requested operation cannot be performed in the current context.
	/// </summary>
	public class InvalidOperationException : VirtualFileSystemException
	{
		/// <summary>
		/// The message is formatted by the base class; the name mirrors the framework type, so
		/// references need the right namespace.
		/// </summary>
		public InvalidOperationException(string messageFormat, params object[] messageArguments)
			: base(messageFormat, messageArguments)
		{
		}

		/// <summary>
		/// This overload formats the message here, keeping the original exception as the inner
		/// cause.
		/// </summary>
		public InvalidOperationException(Exception innerException, string messageFormat, params object[] messageArgs)
			: base(innerException, String.Format(messageFormat, messageArgs))
		{
		}
	}
}
