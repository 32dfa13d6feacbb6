/*
 * Signals a denied file operation. The PermissionBits constructor names the bits with
 * Permissions.GetReadablePermission; for example, FileDelete gives file-delete. It fills the two
 * placeholders of its message with that name and the path.
 */
using System;

namespace EnterpriseDT.Net.FtpServer.FileSystem
{
	/// <summary>
	/// Thrown when the requested file-operation cannot be performed due to insuffiecient permissions
	/// </summary>
	public class VirtualFilePermissionException: VirtualFileSystemException
	{
		public VirtualFilePermissionException(string messageFormat, params object[] messageArguments)
			: base(messageFormat, messageArguments)
		{
		}
		public VirtualFilePermissionException(PermissionBits permission, string path)
			: base("No {0} permission for {1}", Permissions.GetReadablePermission(permission), path)
		{
		}

		public VirtualFilePermissionException(Exception innerException, string messageFormat, params object[] messageArgs)
			: base(innerException, String.Format(messageFormat, messageArgs))
		{
		}
	}
}
