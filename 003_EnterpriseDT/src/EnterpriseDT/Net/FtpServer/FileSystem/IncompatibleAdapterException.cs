using System;

namespace EnterpriseDT.Net.FtpServer.FileSystem
{
	/// <summary>
	/// Thrown when an adapter cannot perform the requested operation.
	/// </summary>
	public class IncompatibleAdapterException: VirtualFileSystemException
	{
		/// <summary>
		/// The message is formatted by the base class from the given format and arguments.
		/// </summary>
		public IncompatibleAdapterException(string messageFormat, params object[] messageArguments)
			: base(messageFormat, messageArguments)
		{
		}

		/// <summary>
		/// This overload formats the message here and passes the inner exception on as the cause.
		/// </summary>
		public IncompatibleAdapterException(Exception innerException, string messageFormat, params object[] messageArgs)
			: base(innerException, String.Format(messageFormat, messageArgs))
		{
		}
	}
}
