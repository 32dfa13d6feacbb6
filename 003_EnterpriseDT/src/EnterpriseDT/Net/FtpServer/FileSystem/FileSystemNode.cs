using System;
using System.Collections.Generic;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Util.Debug;
using VirtualFiles;
using Transports;

namespace EnterpriseDT.Net.FtpServer.FileSystem
{
	/// <summary>
	/// Defines a node in the virtual file system
	/// </summary>
	public class FileSystemNode : IFileSystemNode
	{
		private Logger log = Logger.GetLogger("FileSystemNode");

		protected VirtualFileSystem fileSystem;
		ConfigDataSet.NodeRow nodeRow;

		internal FileSystemNode()
		{
		}

		internal void SetFileSystem(VirtualFileSystem value)
		{
			fileSystem = value;
		}

		internal ConfigDataSet.NodeRow GetNodeRow()
		{
			return nodeRow;
		}

		internal void SetNodeRow(ConfigDataSet.NodeRow value)
		{
			nodeRow = value;
		}

		/// <summary>
		/// Raised when the node's row changes in the configuration.
		/// </summary>
		public event EventHandler Changed;

		internal void OnChanged()
		{
			EventHandler handler = Changed;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		/// <summary>
		/// Get the file-system-node's unique identifier.  Note: a node's identifier is unique
		/// across the entire virtual-file-system. Also will be System.Guid.Empty for the root node.
		/// </summary>
		public virtual System.Guid Identifier
		{
			get { return nodeRow.NodeID; }
		}

		/// <summary>
		/// Get the file-system-node's node-type
		/// </summary>
		/// <returns>The file-system-node's node-type</returns>
		public virtual FileSystemNodeType NodeType
		{
			get	{ return fileSystem.GetNodeType(nodeRow.NodeTypeID); }
		}


		/// <summary>
		/// Get the file-system-node's parent node
		/// </summary>
		/// <param name="session">The session in which to perform the operation</param>
		/// <returns>The file-system-node's parent node</returns>
		public virtual FileSystemNode GetParentNode(ISession session)
		{
			// A null or empty parent ID means the node sits directly under the root, so the root
			// object is returned rather than looked up by ID.
			if (!nodeRow.IsParentNodeIDNull() && (nodeRow.ParentNodeID != Guid.Empty))
				return fileSystem.GetNode(session, nodeRow.ParentNodeID);
			return fileSystem.RootNode;
		}

		/// <summary>
		/// Deletes this node and all its children, recursively.
		/// </summary>
		/// <param name="session">The session in which to perform the operation</param>
		public void Delete(ISession session)
		{
			// Children are deleted before this row so that each child can still resolve its parent
			// while it is removed.
			foreach (FileSystemNode child in GetChildNodes(session))
				child.Delete(session);
			nodeRow.Delete();
		}

		/// <summary>
		/// Returns true if this node is a parent of the node provided.
		/// </summary>
		/// <param name="session">The session in which to perform the operation</param>
		public bool IsAncestorOf(ISession session, FileSystemNode node)
		{
			// The walk stops at the root without testing it, so the root is never reported as an
			// ancestor, and a node counts as its own ancestor.
			while (node != fileSystem.RootNode)
			{
				if (node == this)
					return true;
				node = node.GetParentNode(session);
			}
			return false;
		}

		/// <summary>
		/// Find the child node with the corresponding name. Return null if it doesn't exist.
		/// </summary>
		/// <param name="session">The session in which to perform the operation</param>
		/// <param name="name">The name of the child node to find</param>
		/// <returns>The child node</returns>
		public virtual FileSystemNode FindChild(ISession session, string name)
		{
			// Don't allow separator characters in name
			if (name.IndexOf(VirtualFile.GetSeparatorChar()) >= 0)
				throw new ArgumentException("name cannot contain file-separators");

			ConfigDataSet.NodeDataTable nodeTable = fileSystem.ConfigDataSet.Node;
			string filter;
			// Top-level rows may store either the empty GUID or null as their parent, so the
			// root's lookup must match both.
			if (Identifier == System.Guid.Empty )
				filter = string.Format("(ParentNodeID='{0}' OR ParentNodeID IS NULL) AND Name='{1}'", Identifier, ConfigDataSet.Escape(name));
			else
				filter = string.Format("ParentNodeID='{0}' AND Name='{1}'", Identifier, ConfigDataSet.Escape(name));
	
			// The name is escaped before going into the filter expression so that a quote in it
			// does not break the query.
			ConfigDataSet.NodeRow[] rows = (ConfigDataSet.NodeRow[]) nodeTable.Select(filter);
			if (rows.Length == 0)
				return null;
			// Duplicate names are not rejected here; the first row found wins and a warning is
			// logged.
			if (rows.Length > 1)
				log.Warn("File node, {0}, has two children with the name, {1}", null, GetPath(session), name);
			return fileSystem.GetNode(session, rows[0].NodeID);
		}



		/// <summary>
		/// Get a list of all of the child nodes for this directory.
		/// </summary>
		/// <param name="session">The session in which to perform the operation</param>
		/// <returns>A list of all of the child nodes for this directory.</returns>
		public virtual List<FileSystemNode> GetChildNodes(ISession session)
		{
			ConfigDataSet.NodeDataTable nodeTable = fileSystem.ConfigDataSet.Node;

			// This filter does not match rows with a null parent, which is why the root overrides
			// this method.
			string filter = "ParentNodeID='" + nodeRow.NodeID + "'";

			List<FileSystemNode> results = new List<FileSystemNode>();
			ConfigDataSet.NodeRow[] rows = (ConfigDataSet.NodeRow[]) nodeTable.Select(filter);
			foreach (ConfigDataSet.NodeRow row in rows)
				results.Add(fileSystem.GetNode(session, row.NodeID));
			return results;
		}

		/// <summary>
		/// Generate a name to use in a new-child node.
		/// </summary>
		/// <param name="session">The session in which to perform the operation</param>
		/// <param name="prefix">Prefix to put at the front of name</param>
		/// <returns>new child name</returns>
		public string NewChildName(ISession session, string prefix)
		{
			// Trailing spaces and dashes are trimmed first, so "New Folder - " yields "New
			// Folder1", then "New Folder2" if that is taken.
			prefix = prefix.TrimEnd(" -".ToCharArray());
			int i = 1;
			while (FindChild(session, prefix + i) != null)
				i++;
			return prefix + i;
		}

		/// <summary>
		/// Get/set the name of the file-system-node
		/// </summary>
		public virtual string Name
		{
			get { return nodeRow.Name; }
			set { nodeRow.Name = value; }
		}

		/// <summary>
		/// Get/set the creation time of the file-system-node
		/// </summary>
		public virtual DateTime CreationTime
		{
			get { return nodeRow.CreatedTime; }
			set { nodeRow.CreatedTime = value; }
		}

		/// <summary>
		/// Get/set the last-modified time of the file-system-node
		/// </summary>
		public virtual DateTime ModifiedTime
		{
			get { return nodeRow.ModifiedTime; }
			set { nodeRow.ModifiedTime = value; }
		}


		/// <summary>
		/// Get the applied permissions of of the file-system-node.
		/// </summary>
		/// <param name="session">The session in which to perform the operation</param>
		/// <returns>The applied permissions</returns>
		public virtual NodePermissions GetAppliedPermissions(ISession session)
		{
			// The walk ends at the root, whose permissions are never null, so every node inherits
			// some permissions.
			FileSystemNode node = this;
			while (node.Permissions == null)
			{
				node = node.GetParentNode(session);
			}

			return node.Permissions;
		}

		/// <summary>
		/// Get/set permissions of the file-system-node
		/// </summary>
		public virtual NodePermissions Permissions
		{
			get
			{
				// Permissions count as set only when code, owner and group are all present; any
				// missing column makes the node inherit.
				if (!nodeRow.IsPermissionsNull() && !nodeRow.IsOwnerIDNull() && !nodeRow.IsGroupIDNull())
					return new NodePermissions(
						nodeRow.Permissions,
						nodeRow.OwnerID,
						nodeRow.GroupID);
				else
					return null;
			}
			set
			{
				if( value != null )
				{
					nodeRow.Permissions = value.PermissionCode;
					nodeRow.OwnerID = value.OwnerID;
					nodeRow.GroupID = value.GroupID;
				}
				else
				{
					// All three columns are cleared together so that the node falls back to
					// inherited permissions as a whole.
					nodeRow.SetPermissionsNull();
					nodeRow.SetOwnerIDNull();
					nodeRow.SetGroupIDNull();
				}
			}
		}


		/// <summary>
		/// Get file-system-node's absolute path including leading separator.
		/// </summary>
		/// <param name="session">The session in which to perform the operation</param>
		public virtual string GetPath(ISession session)
		{
			// The path is built recursively up to the root, which returns the separator alone.
			return VirtualFile.Combine(GetParentNode(session).GetPath(session), Name);
		}

		/// <summary>
		/// Get the virtual-file-info of the virtual-file represented by this file-system-node.
		/// </summary>
		public virtual VirtualFileInfo FileInfo
		{
			get
			{
				VirtualFileInfo fileInfo = new VirtualFileInfo();

				fileInfo.Name = Name;
				// The base node always reports itself as a directory with zero length; file nodes
				// are expected to override this.
				fileInfo.IsDirectory = true;
				fileInfo.Length = 0;
				fileInfo.CreationTime = nodeRow.CreatedTime;
				fileInfo.LastWriteTime = nodeRow.ModifiedTime;

				return fileInfo;
			}
		}


		/// <summary>
		/// Get whether the node is "new" (newly added since last save.)
		/// </summary>
		public bool IsNew
		{
			// A new row stays in the Added state until the data set accepts its changes.
			get { return nodeRow.RowState == System.Data.DataRowState.Added; }
		}

		/// <summary>
		/// Get/set the configuration-xml of the node
		/// </summary>
		public virtual string Configuration
		{
			get
			{
				if (nodeRow.IsConfigurationNull())
					return null;
				else
					return nodeRow.Configuration;
			}
			set
			{
				if (value != null)
					nodeRow.Configuration = value;
				else
					nodeRow.SetConfigurationNull();
			}
		}

		/// <summary>
		/// Get whether the node is deleted. (This generally means it has been removed from the node table.)
		/// </summary>
		public virtual bool IsDeleted
		{
			// Deleted rows stay in the table until changes are accepted, so the state tells a
			// removed node apart.
			get { return nodeRow.RowState == System.Data.DataRowState.Deleted; }
		}
		
		/// <summary>
		/// Get whether the node is left out of listings
		/// </summary>
		public virtual bool IsHidden
		{
			get { return nodeRow.Hidden; }
		}

		/// <summary>
		/// Get the file-system-adapter that serves this node
		/// </summary>
		public FileSystemAdapter GetAdapter(ISession session)
		{
			return NodeType.GetFileSystemAdapter(session);
		}

		IFileSystemNode IFileSystemNode.GetParentNode(ISession session)
		{
			return GetParentNode(session);
		}

		IFileSystemNode IFileSystemNode.FindChild(ISession session, string name)
		{
			return FindChild(session, name);
		}

		List<IFileSystemNode> IFileSystemNode.GetChildNodes(ISession session)
		{
			return GetChildNodes(session).ConvertAll<IFileSystemNode>(node => node);
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
