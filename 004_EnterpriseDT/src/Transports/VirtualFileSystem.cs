using System;
using System.Collections.Generic;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Util.Debug;
using VirtualFiles;

namespace Transports
{
    /// <summary>
    /// The virtual file system of a site: the tree of the configuration's Node rows below a fixed
    /// root (the rows without a parent are its children), each node served by the file-system
    /// adapter of its node type.
    /// Paths are resolved to the deepest node on them and a path relative to that node.
    /// Object provider for the adapters: "site", "server" and "filesystem".
    /// </summary>
    public class VirtualFileSystem : IObjectProvider, IDisposable
    {
        private static Logger log = Logger.GetLogger("VirtualFileSystem");

        private ConfigDataSet config;
        private Site site;
        private RootFileSystemNode rootNode;
        private RootFileSystemNodeType rootNodeType;
        private Dictionary<Guid, FileSystemNode> nodes = new Dictionary<Guid, FileSystemNode>();
        private Dictionary<Guid, FileSystemNodeType> nodeTypes = new Dictionary<Guid, FileSystemNodeType>();
        private Dictionary<Guid, FileSystemAdapter> adapters = new Dictionary<Guid, FileSystemAdapter>();

        /// <summary>
        /// The file system of the configuration; site is the site whose sessions use it (null for
        /// a file system that is only browsed, as the manager does).
        /// </summary>
        internal VirtualFileSystem(ConfigDataSet config, Site site)
        {
            this.config = config;
            this.site = site;
            this.rootNode = new RootFileSystemNode(this);
            this.rootNodeType = new RootFileSystemNodeType(this);
            config.Node.RowChanged += OnNodeRowChanged;
        }

        private void OnNodeRowChanged(object sender, System.Data.DataRowChangeEventArgs e)
        {
            FileSystemNode node = null;
            lock (nodes)
            {
                if (e.Action == System.Data.DataRowAction.Change)
                    nodes.TryGetValue(((ConfigDataSet.NodeRow)e.Row).NodeID, out node);
            }
            if (node != null && node.GetNodeRow() == e.Row)
                node.OnChanged();
        }

        public ConfigDataSet ConfigDataSet
        {
            get { return config; }
        }

        /// <summary>
        /// The root of the tree, which has no row of its own.
        /// </summary>
        public FileSystemNode RootNode
        {
            get { return rootNode; }
        }

        public FileSystemNodeType RootNodeType
        {
            get { return rootNodeType; }
        }

        /// <summary>
        /// The node of the given ID (the root's is Guid.Empty); null when the configuration has no
        /// such node.
        /// </summary>
        public FileSystemNode GetNode(ISession session, Guid nodeID)
        {
            if (nodeID == RootFileSystemNode.DefaultRootNodeID)
                return rootNode;
            ConfigDataSet.NodeRow row = config.Node.FindByNodeID(nodeID);
            return row != null ? GetNode(row) : null;
        }

        private FileSystemNode GetNode(ConfigDataSet.NodeRow row)
        {
            lock (nodes)
            {
                FileSystemNode node;
                if (!nodes.TryGetValue(row.NodeID, out node) || node.GetNodeRow() != row)
                {
                    node = new FileSystemNode();
                    node.SetFileSystem(this);
                    node.SetNodeRow(row);
                    nodes[row.NodeID] = node;
                }
                return node;
            }
        }

        public FileSystemNodeType GetNodeType(Guid nodeTypeID)
        {
            lock (nodeTypes)
            {
                FileSystemNodeType nodeType;
                if (!nodeTypes.TryGetValue(nodeTypeID, out nodeType))
                {
                    ConfigDataSet.NodeTypeRow row = config.NodeType.FindByNodeTypeID(nodeTypeID);
                    if (row == null)
                        throw new ConfigException("Unknown node type {0}", nodeTypeID);
                    nodeType = new FileSystemNodeType(this, row);
                    nodeTypes[nodeTypeID] = nodeType;
                }
                return nodeType;
            }
        }

        /// <summary>
        /// The adapter of a node type, made from the type's plug-in row the first time it is asked
        /// for and kept for the life of the file system.
        /// </summary>
        public FileSystemAdapter GetAdapter(ISession session, FileSystemNodeType nodeType)
        {
            lock (adapters)
            {
                FileSystemAdapter adapter;
                if (!adapters.TryGetValue(nodeType.Identifier, out adapter))
                {
                    ConfigDataSet.NodeTypeRow row = config.NodeType.FindByNodeTypeID(nodeType.Identifier);
                    if (row == null || row.PlugInRow == null)
                        throw new ConfigException("Node type {0} has no file-system adapter", nodeType.Name);
                    log.Debug("Creating adapter {0} for node type {1}", row.PlugInRow.ClassName, nodeType.Name);
                    adapter = (FileSystemAdapter)PlugInInfo.Create(new Callbacks.CallbackHandle(key => key.ToLower() == "session" ? session : GetObject(key)), row.PlugInRow);
                    adapters[nodeType.Identifier] = adapter;
                }
                return adapter;
            }
        }

        /// <summary>
        /// The file or folder at an absolute virtual path; ".." above the root stays at the root.
        /// </summary>
        public VirtualFile GetFile(ISession session, string absolutePath)
        {
            List<string> elements = VirtualFile.ExplodePath(VirtualFile.Combine(VirtualFile.Separator, absolutePath));
            if (elements.Count == 0 || elements[0] != "")
                elements.Insert(0, "");

            // Walk down through the child nodes for as long as the elements name them
            FileSystemNode node = RootNode;
            int nodeIndex = 1;
            while (nodeIndex < elements.Count)
            {
                FileSystemNode child = node.FindChild(session, elements[nodeIndex]);
                if (child == null)
                    break;
                node = child;
                nodeIndex++;
            }
            return new VirtualFile(session, this, node, elements, nodeIndex);
        }

        /// <summary>
        /// The file or folder at a path relative to a node.
        /// </summary>
        public VirtualFile GetFile(ISession session, IFileSystemNode node, string relativePath)
        {
            return GetFile(session, VirtualFile.Combine(node.GetPath(session), relativePath));
        }

        /// <summary>
        /// The file or folder at a path relative to the node of the given ID.
        /// </summary>
        public VirtualFile GetFile(ISession session, Guid nodeID, string relativePath)
        {
            FileSystemNode node = GetNode(session, nodeID);
            if (node == null)
                throw new VirtualDirectoryNotFoundException(nodeID.ToString());
            return GetFile(session, node, relativePath);
        }

        /// <summary>
        /// The renderer of HTML folder listings: the part between %EntryBegin% and %EntryEnd% is
        /// repeated for each VirtualFileInfo, whose name, time and length the fields FileName,
        /// FileModified and FileLength give.
        /// </summary>
        internal BindingTemplates.TemplateRenderer GetListingTemplate()
        {
            BindingTemplates.TemplateRenderer template = new BindingTemplates.TemplateRenderer();
            template.BeginMarker = "%EntryBegin%";
            template.EndMarker = "%EntryEnd%";
            template.SetFieldMapping("FileName", "Name");
            template.SetFieldMapping("FileModified", "LastWriteTime");
            template.SetFieldMapping("FileLength", "Length");
            return template;
        }

        public object GetObject(string name)
        {
            switch (name.ToLower())
            {
                case "filesystem":
                    return this;
                case "site":
                    return site;
                case "server":
                    return site != null ? site.Server : null;
            }
            return site != null ? site.Server.GetObject(name) : null;
        }

        /// <summary>
        /// Disposes the adapters made so far.
        /// </summary>
        public void Dispose()
        {
            config.Node.RowChanged -= OnNodeRowChanged;
            lock (adapters)
            {
                foreach (FileSystemAdapter adapter in adapters.Values)
                {
                    try
                    {
                        adapter.Dispose();
                    }
                    catch (Exception e)
                    {
                        log.Error("Error disposing file-system adapter", e);
                    }
                }
                adapters.Clear();
            }
        }
    }
}
