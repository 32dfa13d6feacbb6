/*
 * Signals a missing virtual directory. The path-only constructor hands the path to the base, and
 * the other formats its message first.
 */
using System;

namespace EnterpriseDT.Net.FtpServer.FileSystem
{
	public class VirtualDirectoryNotFoundException: VirtualNotFoundException
	{
		public VirtualDirectoryNotFoundException(string path): base(path)
		{
		}

		public VirtualDirectoryNotFoundException(Exception innerException, string messageFormat, params object[] messageArgs)
			: base(innerException, String.Format(messageFormat, messageArgs))
		{
		}
	}
}
