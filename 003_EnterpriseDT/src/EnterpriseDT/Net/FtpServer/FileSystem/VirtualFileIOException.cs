/*
 * Signals an input or output failure in the virtual file system. The inner-exception constructor
 * formats the message with String.Format before passing it on, keeping the cause attached.
 */
using System;

namespace EnterpriseDT.Net.FtpServer.FileSystem
{
	/// <summary>
	/// Exception thrown when IO exception occurs....
	/// </summary>
	public class VirtualFileIOException: VirtualFileSystemException
	{
		public VirtualFileIOException(string messageFormat, params object[] messageArguments)
			: base(messageFormat, messageArguments)
		{
		}

		public VirtualFileIOException(Exception innerException, string messageFormat, params object[] messageArgs)
			: base(innerException, String.Format(messageFormat, messageArgs))
		{
		}
	}
}
