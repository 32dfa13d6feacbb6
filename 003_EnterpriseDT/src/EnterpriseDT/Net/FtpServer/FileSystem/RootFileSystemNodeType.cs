/*
 * Describes the root's node type without a type row. The base gets a null row, and the identity,
 * name and flags are overridden. Adapter requests are served by the VirtualFolder type's adapter.
 */
using System;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Config;
using Transports;

namespace EnterpriseDT.Net.FtpServer.FileSystem
{
	public class RootFileSystemNodeType: FileSystemNodeType
	{
		internal RootFileSystemNodeType(VirtualFileSystem fileSystem): base(fileSystem, null)
		{
		}


		public override bool CanHaveChildren
		{
			get { return true; }
		}

		public override System.Guid Identifier
		{
			get { return System.Guid.Empty; }
		}

		public override bool IsSystem
		{
			get { return true; }
		}

		public override string Name
		{
			get { return "File System Root"; }
		}

		public override FileSystemAdapter GetFileSystemAdapter(ISession session)
		{
			return FileSystem.GetAdapter(session, FileSystem.GetNodeType(SystemGuids.VirtualFolder));
		}
	}
}
