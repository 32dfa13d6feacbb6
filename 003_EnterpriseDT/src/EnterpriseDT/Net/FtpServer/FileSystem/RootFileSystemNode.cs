/*
 * Stands in for the top of the virtual tree without a backing node row. Its identifier, name,
 * path, permissions and times are fixed in code rather than read from a row. Its null parent ends
 * the upward walks in FileSystemNode, such as the GetPath recursion. Because its permissions are
 * never null, the GetAppliedPermissions walk stops here at the latest.
 */
using System;
using System.Collections.Generic;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Config;
using VirtualFiles;
using Transports;

namespace EnterpriseDT.Net.FtpServer.FileSystem
{
	public class RootFileSystemNode: FileSystemNode
	{
		private Util.Debug.Logger log = Util.Debug.Logger.GetLogger("RootFileSystemNode");
		NodePermissions permissions;
		/// <summary>
		/// Captured once at construction and reported as both creation and modification time.
		/// </summary>
		DateTime loadedTime = DateTime.Now;

		public RootFileSystemNode(VirtualFileSystem fileSystem)
		{
			this.fileSystem = fileSystem;
			// "0770" gives owner and group full rights and the world none, owned by the admin user
			// and the admins group.
			this.permissions = new NodePermissions("0770", SystemGuids.AdminUser, SystemGuids.AdminsGroup);
		}


		public override List<FileSystemNode> GetChildNodes(ISession session)
		{
			ConfigDataSet.NodeDataTable nodeTable = fileSystem.ConfigDataSet.Node;
			// Top-level rows may store either a null parent or the root identifier, so both are
			// matched.
			string filter = "ParentNodeID IS NULL OR ParentNodeID='" + this.Identifier + "'";
			List<FileSystemNode> results = new List<FileSystemNode>();
			ConfigDataSet.NodeRow[] rows = (ConfigDataSet.NodeRow[]) nodeTable.Select(filter);
			foreach (ConfigDataSet.NodeRow row in rows)
				results.Add(fileSystem.GetNode(session, row.NodeID));
			return results;
		}

		public override string Configuration
		{
			get { return "Root"; }
			set { throw new ArgumentException("Can't set root configuration"); }
		}

		public static Guid DefaultRootNodeID
		{
			get { return System.Guid.Empty; }
		}

		public override Guid Identifier
		{
			get { return DefaultRootNodeID; }
		}

		/// <summary>
		/// Get/set the name of the file-system-node
		/// </summary>
		public override string Name
		{
			get { return VirtualFile.Separator; }
			set { base.Name = value; }
		}

		public override NodePermissions Permissions
		{
			get	{ return permissions; }
			set	{ throw new Core.ServerException("Cannot set permissions of root.");}
		}

		public override string GetPath(ISession session)
		{
			return Name;
		}

		public override bool IsDeleted
		{
			get { return false; }
		}

		/// <summary>
		/// The root has no row that records times; it reports the time the file system was loaded.
		/// </summary>
		public override DateTime CreationTime
		{
			get { return loadedTime; }
			set { throw new Core.ServerException("Cannot set times of root."); }
		}

		public override DateTime ModifiedTime
		{
			get { return loadedTime; }
			set { throw new Core.ServerException("Cannot set times of root."); }
		}

		public override bool IsHidden
		{
			get { return false; }
		}

		/// <summary>
		/// Returning null is what stops parent walks. Callers climbing from a node must stop at the
		/// root or test for null.
		/// </summary>
		public override FileSystemNode GetParentNode(ISession session)
		{
			return null;
		}

		public override FileSystemNodeType NodeType
		{
			get { return fileSystem.RootNodeType; }
		}

	}
}
