/*
 * Signals a missing virtual file. A call with one string binds to the path constructor, since C#
 * prefers it over the params overload. The format overload passes a null inner exception.
 */
using System;

namespace EnterpriseDT.Net.FtpServer.FileSystem
{
	public class VirtualFileNotFoundException: VirtualNotFoundException
	{
		public VirtualFileNotFoundException(string path): base(path)
		{
		}

		public VirtualFileNotFoundException(string messageFormat, params object[] messageArgs)
			: base(null, String.Format(messageFormat, messageArgs))
		{
		}

		public VirtualFileNotFoundException(Exception innerException, string messageFormat, params object[] messageArgs)
			: base(innerException, String.Format(messageFormat, messageArgs))
		{
		}
	}
}
