using System;
using System.IO;

using log4net;
using EnterpriseDT.Net.FtpServer.DataConnection;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Config;

namespace EnterpriseDT.Net.FtpServer.FileSystem
{
	/// <summary>
	/// Summary description for FileSystemAdapter.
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
        public abstract bool FileExists( ISession session, FileSystemNode node, string path );
        
        /// <summary>
        /// Returns whether the given entity exists as a directory
        /// </summary>
        /// <param name="session">The current session</param>
        /// <param name="node">The current node</param>
        /// <param name="path">The fully resolved entity path</param>
        /// <returns>Whether the entity exists as a directory</returns>
        public abstract bool DirectoryExists( ISession session, FileSystemNode node, string path );

        /// <summary>
        /// Returns a read stream for the given entity
        /// </summary>
        /// <param name="session">The current session</param>
        /// <param name="node">The current node</param>
        /// <param name="path">The fully resolved entity path</param>
        /// <returns>The read stream</returns>
        public abstract Stream GetReadStream( ISession session, FileSystemNode node, string path );

        /// <summary>
        /// Returns a write stream for the given entity
        /// </summary>
        /// <param name="session">The current session</param>
        /// <param name="node">The current node</param>
        /// <param name="path">The fully resolved entity path</param>
        /// <param name="mode">The mode to open the file in</param>
        /// <returns>The writable stream</returns>
        public abstract Stream GetWriteStream( ISession session, FileSystemNode node, string path, VirtualFileMode mode );

        /// <summary>
        /// Return file-infos for files and subdirectories within the given directory
        /// </summary>
        /// <param name="session">The current session</param>
        /// <param name="node">The current node</param>
        /// <param name="path">The fully resolved path to the directory</param>
        /// <param name="pattern">The name pattern to match</param>
        /// <returns>An array of VirtualFileInfos</returns>
        public abstract VirtualFileInfo[] GetFileInfos( ISession session, FileSystemNode node, string path, string pattern );

        /// <summary>
        /// Getter for file length
        /// </summary>
        /// <param name="session">The current session</param>
        /// <param name="node">The current node</param>
        /// <param name="path">The fully resolved path to the file</param>
        /// <returns>The length in bytes</returns>
        public abstract long GetFileLength( ISession session, FileSystemNode node, string path );

        /// <summary>
        /// Getter for modified time
        /// </summary>
        /// <param name="session">The current session</param>
        /// <param name="node">The current node</param>
        /// <param name="path">The fully resolved path to the entity</param>
        /// <returns>The modified time in local time</returns>
        public abstract DateTime GetModifiedTime( ISession session, FileSystemNode node, string path );

        /// <summary>
        /// Setter for modified time
        /// </summary>
        /// <param name="dateTime">The time to set in local time</param>
        public abstract void SetModifiedTime( ISession session, FileSystemNode node, string path, DateTime dateTime );

        /// <summary>
        /// Create the given directory
        /// </summary>
        /// <param name="session">The current session</param>
        /// <param name="node">The current node</param>
        /// <param name="path">The fully resolved, requested path</param>
        public abstract void CreateDirectory( ISession session, FileSystemNode node, string path );

        /// <summary>
        /// Delete the given file
        /// </summary>
        /// <param name="session">The current session</param>
        /// <param name="node">The current node</param>
        /// <param name="path">The fully resolved, requested path</param>
        public abstract void DeleteFile( ISession session, FileSystemNode node, string path );

        /// <summary>
        /// Delete the given directory
        /// </summary>
        /// <param name="session">The current session</param>
        /// <param name="node">The current node</param>
        /// <param name="path">The fully resolved, requested path</param>
        public abstract void DeleteDirectory( ISession session, FileSystemNode node, string path );

        /// <summary>
        /// Move the given file
        /// </summary>
        /// <param name="session">The current session</param>
        /// <param name="fromNode">The from node</param>
        /// <param name="toAdapter">The destination adapter</param>
        /// <param name="toNode">The to node</param>
        /// <param name="fromPath">The fully resolved source path</param>
        /// <param name="toPath">The fully resolved destination path</param>
        public abstract bool MoveFile( ISession session, FileSystemNode fromNode, string fromPath, FileSystemAdapter toAdapter, FileSystemNode toNode, string toPath );

        #endregion    

        #region Construction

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
        /// Initialize - not implemented
        /// </summary>
        public virtual void Initialize() {}

        /// <summary>
        /// Initialize
        /// </summary>
        /// <param name="objectProvider">Provides the file-system</param>
        /// <param name="plugInRow">The plug-in configuration</param>
        public virtual void Initialize( IObjectProvider objectProvider, ConfigDataSet.PlugInRow plugInRow )
        {
            // The direct cast throws if the provider returns another type. A null result is kept
            // as is, and Server returns null for this name until Start has created its file
            // system.
            this.fileSystem = (VirtualFileSystem)objectProvider.GetObject( "filesystem" );        
            
            // Overrides must call this base method, or Identifier, Name and IsSystem keep their
            // defaults.
            this.identifier = plugInRow.PlugInID;
            this.name       = plugInRow.Name;
            this.isSystem   = plugInRow.System;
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
        public virtual FileSystemNode CreateNode( FileSystemNodeType nodeType ) 
        {
            // nodeType is ignored and a plain node is always returned; adapters that need their
            // own node type override this.
            return new FileSystemNode();
        }

        /// <summary>
        /// Called to initialize the node
        /// </summary>
        /// <param name="node"></param>
        public virtual void InitializeNode( FileSystemNode node ) 
        {}

        /// <summary>
        /// Called on close of read stream
        /// </summary>
        public virtual void OnReadStreamClosed( ISession session, FileSystemNode node, string path, Stream stream ) 
        {}

        /// <summary>
        /// Called on close of write stream
        /// </summary>
        public virtual void OnWriteStreamClosed( ISession session, FileSystemNode node, string path, Stream stream ) 
        {}

        #endregion
    }
}
