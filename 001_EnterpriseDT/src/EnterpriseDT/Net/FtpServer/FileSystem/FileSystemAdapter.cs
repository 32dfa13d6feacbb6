using System;
using System.IO;

using EnterpriseDT.Net.FtpServer.Core;
using FileSizeWatching;
using VirtualFiles;
using Transports;

namespace EnterpriseDT.Net.FtpServer.FileSystem
{
	/// <summary>
	/// Base of the file-system adapters, which serve the files of a node type's nodes. An adapter
	/// that does not override a member serves a folder that holds no files of its own (a virtual
	/// folder): it lists nothing and refuses to store, change or delete anything.
	/// </summary>
	public abstract class FileSystemAdapter: IPlugIn
	{
        #region Fields

        /// <summary>
        /// These keep their defaults (a null file system, Guid.Empty, a null name and false) until
        /// Initialize with a plug-in row runs.
        /// </summary>
        VirtualFileSystem   fileSystem              = null;
        Guid                identifier              = Guid.Empty;
        string              name                    = null;
        bool                isSystem                = false;
        bool                handlesPermissions      = false;

        #endregion

        #region Abstract FileSystemAdapter methods

        /// <summary>
        /// Returns whether the given entity exists as a file
        /// </summary>
        /// <param name="session">The current session</param>
        /// <param name="node">The current node</param>
        /// <param name="path">The fully resolved entity path</param>
        /// <returns>Whether the entity exists as a file</returns>
        public virtual bool FileExists( ISession session, IFileSystemNode node, string path )
        {
            return false;
        }
        
        /// <summary>
        /// Returns whether the given entity exists as a directory
        /// </summary>
        /// <param name="session">The current session</param>
        /// <param name="node">The current node</param>
        /// <param name="path">The fully resolved entity path</param>
        /// <returns>Whether the entity exists as a directory</returns>
        public virtual bool DirectoryExists( ISession session, IFileSystemNode node, string path )
        {
            return false;
        }

        /// <summary>
        /// Returns a read stream for the given entity
        /// </summary>
        /// <param name="session">The current session</param>
        /// <param name="node">The current node</param>
        /// <param name="path">The fully resolved entity path</param>
        /// <returns>The read stream</returns>
        public virtual Stream GetReadStream( ISession session, IFileSystemNode node, string path )
        {
            throw new VirtualFileNotFoundException( path );
        }

        /// <summary>
        /// Returns a write stream for the given entity
        /// </summary>
        /// <param name="session">The current session</param>
        /// <param name="node">The current node</param>
        /// <param name="path">The fully resolved entity path</param>
        /// <param name="mode">The mode to open the file in</param>
        /// <returns>The writable stream</returns>
        public virtual Stream GetWriteStream( ISession session, IFileSystemNode node, string path, VirtualFileMode mode )
        {
            throw NotSupported( session, node, path );
        }

        /// <summary>
        /// Return file-infos for files and subdirectories within the given directory
        /// </summary>
        /// <param name="session">The current session</param>
        /// <param name="node">The current node</param>
        /// <param name="path">The fully resolved path to the directory</param>
        /// <param name="pattern">The name pattern to match</param>
        /// <returns>An array of VirtualFileInfos</returns>
        public virtual VirtualFileInfo[] GetFileInfos( ISession session, IFileSystemNode node, string path, string pattern )
        {
            return new VirtualFileInfo[0];
        }

        /// <summary>
        /// Getter for file length
        /// </summary>
        /// <param name="session">The current session</param>
        /// <param name="node">The current node</param>
        /// <param name="path">The fully resolved path to the file</param>
        /// <returns>The length in bytes</returns>
        public virtual long GetFileLength( ISession session, IFileSystemNode node, string path )
        {
            throw new VirtualFileNotFoundException( path );
        }

        /// <summary>
        /// The permissions this file system gives on a path whatever the folder's own; null when
        /// the folder's permissions apply
        /// </summary>
        public virtual EffectivePermissions GetPermissions( ISession session, IFileSystemNode node, string path )
        {
            return null;
        }

        /// <summary>
        /// The separator of the folders of a path in this file system
        /// </summary>
        public virtual string PathDelimiter
        {
            get { return VirtualFile.Separator; }
        }

        /// <summary>
        /// Whether the length of the given entity can be told before it is read
        /// </summary>
        public virtual bool IsFileLengthKnown( ISession session, IFileSystemNode node, string path )
        {
            return FileExists( session, node, path );
        }

        /// <summary>
        /// Getter for modified time
        /// </summary>
        /// <param name="session">The current session</param>
        /// <param name="node">The current node</param>
        /// <param name="path">The fully resolved path to the entity</param>
        /// <returns>The modified time in local time</returns>
        public virtual DateTime GetModifiedTime( ISession session, IFileSystemNode node, string path )
        {
            return node.ModifiedTime;
        }

        /// <summary>
        /// Setter for modified time
        /// </summary>
        /// <param name="dateTime">The time to set in local time</param>
        public virtual void SetModifiedTime( ISession session, IFileSystemNode node, string path, DateTime dateTime )
        {
            throw NotSupported( session, node, path );
        }

        /// <summary>
        /// Create the given directory
        /// </summary>
        /// <param name="session">The current session</param>
        /// <param name="node">The current node</param>
        /// <param name="path">The fully resolved, requested path</param>
        public virtual void CreateDirectory( ISession session, IFileSystemNode node, string path )
        {
            throw NotSupported( session, node, path );
        }

        /// <summary>
        /// Delete the given file
        /// </summary>
        /// <param name="session">The current session</param>
        /// <param name="node">The current node</param>
        /// <param name="path">The fully resolved, requested path</param>
        public virtual void DeleteFile( ISession session, IFileSystemNode node, string path )
        {
            throw NotSupported( session, node, path );
        }

        /// <summary>
        /// Delete the given directory
        /// </summary>
        /// <param name="session">The current session</param>
        /// <param name="node">The current node</param>
        /// <param name="path">The fully resolved, requested path</param>
        public virtual void DeleteDirectory( ISession session, IFileSystemNode node, string path )
        {
            throw NotSupported( session, node, path );
        }

        /// <summary>
        /// Move the given file
        /// </summary>
        /// <param name="session">The current session</param>
        /// <param name="fromNode">The from node</param>
        /// <param name="toAdapter">The destination adapter</param>
        /// <param name="toNode">The to node</param>
        /// <param name="fromPath">The fully resolved source path</param>
        /// <param name="toPath">The fully resolved destination path</param>
        public virtual bool MoveFile( ISession session, IFileSystemNode fromNode, string fromPath, FileSystemAdapter toAdapter, IFileSystemNode toNode, string toPath )
        {
            throw NotSupported( session, fromNode, fromPath );
        }

        /// <summary>
        /// Copy the given file
        /// </summary>
        public virtual bool CopyFile( ISession session, IFileSystemNode fromNode, string fromPath, FileSystemAdapter toAdapter, IFileSystemNode toNode, string toPath )
        {
            throw NotSupported( session, fromNode, fromPath );
        }

        /// <summary>
        /// The local path that the given entity maps to; null when it maps to none
        /// </summary>
        public virtual string GetAdapterFilePath( ISession session, IFileSystemNode node, string path )
        {
            return null;
        }

        /// <summary>
        /// A watcher of the size of the given folder, which storage quotas are kept with; null
        /// when the adapter cannot watch sizes
        /// </summary>
        public virtual ISizeWatcher GetSizeWatcher( ISession session, IFileSystemNode node, string path )
        {
            return null;
        }

        private InvalidOperationException NotSupported( ISession session, IFileSystemNode node, string path )
        {
            return new InvalidOperationException( "Operation not supported in {0}", VirtualFile.Combine( node.GetPath( session ), path ) );
        }

        #endregion    

        #region Construction

        /// <summary>
        /// Constructor of an adapter that leaves the permission checks to the server
        /// </summary>
        protected FileSystemAdapter() : this( false )
        {
        }

        /// <summary>
        /// Base constructor
        /// </summary>
        /// <param name="handlesPermissions"></param>
        protected FileSystemAdapter( bool handlesPermissions )
        {
            // The only field fixed at construction; every other field is filled by Initialize.
            this.handlesPermissions = handlesPermissions;
        }

        #endregion

        #region Accessors

        /// <summary>
        /// Accessor to the virtual file system
        /// </summary>
        protected VirtualFileSystem FileSystem
        {
            // Null until Initialize(IObjectProvider, PlugInRow) has run, including when only the
            // parameterless Initialize is called.
            get { return fileSystem; }
        }

        /// <summary>
        /// Accessor to the identifier
        /// </summary>
        protected Guid Identifier
        {
            // Guid.Empty until Initialize copies PlugInID from the row.
            get { return identifier; }
        }

        /// <summary>
        /// Accessor to the name
        /// </summary>
        protected string Name
        {
            get { return name; }
        }

        /// <summary>
        /// Accessor to the isSystem flag
        /// </summary>
        protected bool IsSystem
        {
            get { return isSystem; }
        }

        /// <summary>
        /// Accessor to the handlesPermissions flag
        /// </summary>
        public bool HandlesPermissions
        {
            // Public, unlike the other accessors, and never changed after construction.
            get { return handlesPermissions; }
        }

        #endregion    

        #region IPlugIn members

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="info">The plug-in configuration; its object provider provides the file-system</param>
        public virtual void Initialize( IPlugInInfo info )
        {
            // The direct cast throws if the provider returns another type.
            this.fileSystem = (VirtualFileSystem)info.ObjectProvider.GetObject( "filesystem" );        
            
            // Overrides must call this base method, or Identifier and Name keep their defaults.
            this.identifier = info.PlugInIdentifier;
            this.name       = info.PlugInName;
        }

        /// <summary>
        /// Dispose - not implemented
        /// </summary>
        public virtual void Dispose() {}

        /// <summary>
        /// Create a file-system node
        /// </summary>
        /// <param name="nodeType"></param>
        /// <returns></returns>
        public virtual IFileSystemNode CreateNode( FileSystemNodeType nodeType ) 
        {
            // nodeType is ignored and a plain node is always returned; adapters that need their
            // own node type override this.
            return new FileSystemNode();
        }

        /// <summary>
        /// Called to initialize the node
        /// </summary>
        /// <param name="node"></param>
        public virtual void InitializeNode( IFileSystemNode node ) 
        {}

        /// <summary>
        /// Called on close of read stream
        /// </summary>
        public virtual void OnReadStreamClosed( ISession session, IFileSystemNode node, string path, Stream stream ) 
        {}

        /// <summary>
        /// Called on close of write stream
        /// </summary>
        public virtual void OnWriteStreamClosed( ISession session, IFileSystemNode node, string path, Stream stream ) 
        {}

        #endregion
    }
}
