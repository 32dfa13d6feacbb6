using System;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Config;
using Transports;

namespace EnterpriseDT.Net.FtpServer.FileSystem
{
	/// <summary>
	/// Wraps a node-type row and gives access to its plug-in details and the adapter that serves
	/// nodes of this type.
	/// </summary>
	public class FileSystemNodeType
	{
		VirtualFileSystem fileSystem;
		ConfigDataSet.NodeTypeRow typeRow;

		internal FileSystemNodeType(VirtualFileSystem fileSystem, ConfigDataSet.NodeTypeRow nodeTypeRow)
		{
			this.fileSystem = fileSystem;
			this.typeRow = nodeTypeRow;
		}

		/// <summary>
		/// Get the virtual-file-system to which this type belongs
		/// </summary>
		protected VirtualFileSystem FileSystem
		{
			get	{ return fileSystem; }
		}

		/// <summary>
		/// Get the file-system-node-type's unique identifier
		/// </summary>
		public virtual System.Guid Identifier
		{
			get { return typeRow.NodeTypeID; }
		}

		/// <summary>
		/// Get the file-system-node-type's name
		/// </summary>
		public virtual string Name
		{
			get	{ return typeRow.Name; }
		}

		/// <summary>
		/// Get the file-system-node-type's plug-in name
		/// </summary>
		public virtual string PlugInName
		{
			// This reads through the row's plug-in relation, so a type row needs a matching
			// plug-in row.
			get { return typeRow.PlugInRow.Name; }
		}

		/// <summary>
		/// Get whether file-system-node-type is a system-type
		/// </summary>
		public virtual bool IsSystem
		{
			get { return typeRow.PlugInRow.System; }
		}

		/// <summary>
		/// Get the file-system-adapter responsible for handling this node-type
		/// </summary>
		/// <param name="session">The session in which to perform the operation</param>
		/// <returns>The file-system-adapter</returns>
		public virtual FileSystemAdapter GetFileSystemAdapter(ISession session)
		{
			// The adapter is resolved through the file system on every call, per session.
			return fileSystem.GetAdapter(session, this);
		}

		/// <summary>
		/// Get whether the node-type can have children
		/// </summary>
		public virtual bool CanHaveChildren
		{
			get { return typeRow.CanHaveChildren; }
		}
	}
}
