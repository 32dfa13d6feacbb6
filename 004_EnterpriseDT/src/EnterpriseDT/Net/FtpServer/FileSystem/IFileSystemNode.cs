using System;
using System.Collections.Generic;
using EnterpriseDT.Net.FtpServer.Core;

namespace EnterpriseDT.Net.FtpServer.FileSystem
{
    /// <summary>
    /// A node of the virtual file system: a folder of the configuration's Node table, served by
    /// the file-system adapter of its node type.
    /// </summary>
    public interface IFileSystemNode
    {
        Guid Identifier { get; }

        FileSystemNodeType NodeType { get; }

        string Name { get; set; }

        DateTime CreationTime { get; set; }

        DateTime ModifiedTime { get; set; }

        /// <summary>
        /// The node's own permissions, or null when it inherits its parent's.
        /// </summary>
        NodePermissions Permissions { get; set; }

        /// <summary>
        /// The adapter's configuration of the node, such as the local folder it maps to.
        /// </summary>
        string Configuration { get; set; }

        bool IsDeleted { get; }

        bool IsNew { get; }

        bool IsHidden { get; }

        VirtualFileInfo FileInfo { get; }

        /// <summary>
        /// The node's absolute virtual path.
        /// </summary>
        string GetPath(ISession session);

        /// <summary>
        /// The node's own permissions, or those it inherits from the nearest ancestor that has
        /// some.
        /// </summary>
        NodePermissions GetAppliedPermissions(ISession session);

        IFileSystemNode GetParentNode(ISession session);

        IFileSystemNode FindChild(ISession session, string name);

        List<IFileSystemNode> GetChildNodes(ISession session);

        FileSystemAdapter GetAdapter(ISession session);

        /// <summary>
        /// Raised when the node's row changes in the configuration.
        /// </summary>
        event EventHandler Changed;
    }
}
