namespace EnterpriseDT.Net.FtpServer.Extensions.Gateway
{
    using System;
	using System.IO;
	using System.Text;
	using System.Configuration;
	using System.Collections.Generic;
	
	using EnterpriseDT.Util.Debug;
	using EnterpriseDT.Net.Ftp;
	using EnterpriseDT.Net.FtpServer.Core;
	using EnterpriseDT.Net.FtpServer.Config;
	using EnterpriseDT.Net.FtpServer.FileSystem;

	using FtpGateway;
	using TransferBuffers;
	using CallbackStreams;
	using SessionContracts;
	using FileSizeWatching;

    /// <summary>
    /// Gateway filesystem adapter, gateways access to virtual files and
    /// directories to remote FTP servers.
    /// </summary>
    /// <remarks>
    /// 
    /// Maintains a connection per gateway node as a member of all sessions,
    /// and cleans up the connection if the node configuration is changed.
    /// 
    /// </remarks>
    public class GatewayFileSystemAdapter : FileSystemAdapter
    {
        /// <summary>
        /// Logger instance
        /// </summary>
        private readonly Logger _logger = 
            Logger.GetLogger("GatewayFileSystemAdapter");

        /// <summary>
        /// Store connection for each gateway directory
        /// </summary>
        private readonly Dictionary<IFileSystemNode, GatewaySession> _connectionsByNode =
            new Dictionary<IFileSystemNode, GatewaySession>();

        /// <summary>
        /// Create instance
        /// </summary>
        public GatewayFileSystemAdapter() : base(true)
        {
        }

        /// <summary>
        /// Get the native filesystem path for the virtual file
        /// </summary>
        /// <param name="session">the owning session</param>
        /// <param name="node">the filesystem object node</param>
        /// <param name="path">the virtual path of the file for which the native path is requested</param>
        public override string GetAdapterFilePath(ISession session, IFileSystemNode node, string path)
        {
            // The virtual path is passed unchanged to the remote connection, so no separate native
            // path exists.
            return path;
        }

        /// <summary>
        /// Get the character used for path delimiters
        /// </summary>
        public override string PathDelimiter
        {
            get
            {
                // Paths are passed unchanged to the remote FTP connection, so they use the forward
                // slash of FTP paths.
                return "/";
            }
        }

        /// <summary>
        /// Returns true if a file exists in the adapter at the given path
        /// </summary>
        /// <param name="session">the owning session</param>
        /// <param name="node">the filesystem object node</param>
        /// <param name="path">the path to the virtual file in question</param>
        public override bool FileExists(ISession session, IFileSystemNode node, string path)
        {
            try
            {
                // A path counts as a file only if it is not a directory and the remote server
                // reports it exists. This makes two remote calls, and each GetConnection parses
                // the node configuration again.
                var isDir = GetConnection(session, node).HasDirectory(path);

                return (!isDir && GetConnection(session, node).PathExists(path));
            }
            catch (FTPException e)
            {
                // An FTPException means the remote server refused the request, so it is reported
                // as "no such file". An IOException means the connection itself failed, so it is
                // raised as a server error.
                this._logger.Debug(e.Message);
                return false;
            }
            catch (IOException e)
            {
                throw new ServerErrorException(e, e.Message);
            }
        }

        /// <summary>
        /// Returns true if a directory exists in the adapter at the given path
        /// </summary>
        /// <param name="session">the owning session</param>
        /// <param name="node">the filesystem object node</param>
        /// <param name="path">the path to the virtual directory in question</param>
        public override bool DirectoryExists(ISession session, IFileSystemNode node, string path)
        {
            // No remote call is made here, so the root is reported even when the remote server
            // cannot be reached.
            if (String.IsNullOrEmpty(path))
            {
                // The virtual root always exists, since
                // we are a virtual filesystem!
                return true;
            }

            {
                try
                {
                    // Same split as FileExists: a remote refusal reads as "not a directory", while
                    // a connection failure becomes a server error.
                    return this.GetConnection(session, node).HasDirectory(path);
                }
                catch (FTPException e)
                {
                    this._logger.Debug(e.Message);
                    return false;
                }
                catch (IOException e)
                {
                    throw new ServerErrorException(e, e.Message);
                }
            }
        }

        /// <summary>
        /// Get a read stream for the specified file
        /// </summary>
        /// <param name="session">the owning session</param>
        /// <param name="node">the filesystem object node</param>
        /// <param name="path">the path to the virtual file to be read</param>
        public override Stream GetReadStream(ISession session, IFileSystemNode node, string path)
        {
            try
            {
                var gc = this.GetConnection(session, node);
                // The size is fetched before the buffer is built, so the buffer and the returned
                // stream both know the length up front. A missing file fails here, before any
                // download starts, and surfaces as a permission error.
                var fileSize = gc.GetFileSize(path);

                // The buffer uses the site's stalled-transfer timeout.
                var transferBuffer = new TransferBuffer(fileSize,
                    TransferBuffer.Direction.Read,
                    ((ISessionContext)session).Site.Configuration.TimeoutStalled);

                // The download writes into serverStream, and the caller reads from
                // virtualInputStream. Both sit on one buffer. waitOnClose is false because the
                // reading caller has nothing to wait for when the download side closes.
                var serverStream = this.CreateServerOutputStream(transferBuffer, false);
                var virtualInputStream = this.CreateGatewayReadStream(transferBuffer, fileSize);

                // The download is only started here. The method returns without waiting, and the
                // caller's reads are served from the buffer as data arrives.
                gc.BeginDownload(serverStream, path, null, null);

                return virtualInputStream;
            }
            catch (FTPException e)
            {
                this._logger.Debug(e.Message);
                throw new VirtualFilePermissionException(path);
            }
            catch (IOException e)
            {
                throw new ServerErrorException(e, e.Message);
            }
        }

        /// <summary>
        /// Called when a session no longer needs to read from the stream
        /// </summary>
        /// <param name="session">the owning session</param>
        /// <param name="node">the filesystem object node</param>
        /// <param name="path">the path to the virtual file being read</param>
        /// <param name="stream">the filestream being closed</param>
        public override void OnReadStreamClosed(ISession session, IFileSystemNode node, string path, Stream stream)
        {
        }

        /// <summary>
        /// Get a write stream for the specified file
        /// </summary>
        /// <param name="session">the owning session</param>
        /// <param name="node">the filesystem object node</param>
        /// <param name="path">the path to the virtual file to be written to</param>
        /// <param name="mode">the virtual file write mode</param>
        public override Stream GetWriteStream(ISession session, IFileSystemNode node, string path, VirtualFileMode mode)
        {
            {
                try
                {
                    var gc = GetConnection(session, node);
                    // No size is given for writes, because the upload length is not known until
                    // the caller stops writing.
                    var transferBuffer = new TransferBuffer(
                        TransferBuffer.Direction.Write,
                        ((ISessionContext)session).Site.Configuration.TimeoutStalled);

                    // create native output stream that writes into the transfer buffer
                    var nativeStream = CreateServerOutputStream(transferBuffer, true);

                    // this stream delivers the transfer buffer's contents to the gateway
                    var nativeInputStream = CreateGatewayReadStream(transferBuffer, 0L);

                    // Every mode other than Append is sent as a plain, non-append upload.
                    var isAppend = (mode == VirtualFileMode.Append);

                    // NotifyComplete is the callback the upload is given for when it finishes.
                    // Because the returned stream was made with waitOnClose true, closing it calls
                    // WaitForCompletion on the same buffer.
                    gc.BeginUpload(nativeInputStream, path, isAppend, transferBuffer.NotifyComplete, null);

                    return nativeStream;
                }
                catch (FTPException e)
                {
                    this._logger.Debug(e.Message);
                    throw new VirtualFilePermissionException(path);
                }
                catch (IOException e)
                {
                    throw new ServerErrorException(e, e.Message);
                }
            }
        }

        /// <summary>
        /// Called when the session is finished with the write stream
        /// </summary>
        /// <param name="session">the owning session</param>
        /// <param name="node">the filesystem object node</param>
        /// <param name="path">the path to the virtual file being written to</param>
        /// <param name="stream">the filestream being closed</param>
        public override void OnWriteStreamClosed(ISession session, IFileSystemNode node, string path, Stream stream)
        {
        }

        /// <summary>
        /// Creates the server output stream.
        /// </summary>
        /// <param name="transferBuffer">the buffer to use</param>
        /// <param name="waitOnClose">if true, the server will wait on the transfer buffer when this stream is closed.</param>
        private CallbackStream CreateServerOutputStream(TransferBuffer transferBuffer, bool waitOnClose)
        {
            // Each stream built over a buffer takes its own reference. A download or upload builds
            // two streams, so its buffer gets two references.
            transferBuffer.AddRef();

            var stream = new CallbackStream(false, true, false);

            stream.OnWrite = delegate(byte[] buffer, int offset, int count)
            {
                transferBuffer.Write2(buffer, offset, count);
            };
            stream.OnClose = delegate()
            {
                // True only for the upload-side stream, so the caller's close blocks until the
                // buffer reports completion.
                if (waitOnClose)
                {
                    transferBuffer.WaitForCompletion();
                }
            };

            return stream;
        }

        /// <summary>
        /// Create the gateway read stream
        /// </summary>
        /// <param name="transferBuffer">The buffer to use</param>
        /// <param name="length">the length of the file being read</param>
        private CallbackStream CreateGatewayReadStream(TransferBuffer transferBuffer, long length)
        {
            transferBuffer.AddRef();

            var stream = new CallbackStream(true, false, false);
            stream.OnRead = delegate(byte[] buffer, int offset, int count)
            {
                return transferBuffer.Read2(buffer, offset, count);
            };
            stream.OnClose = delegate()
            {
                // Closing the reading side calls Close2 on the buffer. This happens for the
                // caller's download stream and for the upload's source stream.
                transferBuffer.Close2();
            };
            // The length is fixed when the stream is built: the remote size for downloads and 0
            // for uploads.
            stream.LengthSource = delegate()
            {
                return length;
            };
            // Data flows one way through the buffer, so no position or origin can be honoured.
            stream.OnSeek = delegate(long position, SeekOrigin origin)
            {
                throw new NotSupportedException();
            };

            return stream;
        }

        /// <summary>
        /// Return a list of VirtualFileInfos for every file, directory or link within the given
        /// virtual directory with the given pattern.
        /// </summary>
        /// <param name="session">the owning session</param>
        /// <param name="node">the filesystem object node</param>
        /// <param name="path">the path to directory containing the links we want to get</param>
        /// <param name="pattern">the pattern to filter by</param>
        public override VirtualFileInfo[] GetFileInfos(ISession session, IFileSystemNode node, string path, string pattern)
        {
            try
            {
                var gc = GetConnection(session, node);
                var ftpFiles = gc.ListFiles(path);
                // There is one entry per listed item matching the pattern, in listing order. An
                // empty listing gives an empty array.
                var fileInfos = new List<VirtualFileInfo>(ftpFiles.Length);

                for (int i = 0; i < ftpFiles.Length; i++)
                {
                    FTPFile ftpFile = ftpFiles[i];
                    if (!String.IsNullOrEmpty(pattern) && !new FileMatching.FileNameMatcher().Matches(pattern, ftpFile.Name))
                    {
                        continue;
                    }
                    var fileInfo = new VirtualFileInfo();
                    
                    fileInfo.Name = ftpFile.Name;
                    fileInfo.IsDirectory = ftpFile.Dir;
                    fileInfo.Length = ftpFile.Size;
                    // The listing gives only a modification time, so it is also used as the
                    // creation time.
                    fileInfo.CreationTime = ftpFile.LastModified;
                    fileInfo.LastWriteTime = ftpFile.LastModified;

                    fileInfos.Add(fileInfo);
                }

                return fileInfos.ToArray();
            }
            catch (FTPException e)
            {
                this._logger.Debug(e.Message);
                throw new VirtualFilePermissionException(path);
            }
            catch (IOException e)
            {
                throw new ServerErrorException(e, e.Message);
            }
        }

        /// <summary>
        /// Returns true if the length is known
        /// </summary>
        /// <param name="session">the owning session</param>
        /// <param name="node">the filesystem object node</param>
        /// <param name="path">the path to the virtual file in question</param>
        public override bool IsFileLengthKnown(ISession session, IFileSystemNode node, string path)
        {
            // The length is treated as known exactly when the path is an existing file. This costs
            // the same remote calls as FileExists.
            return FileExists(session, node, path);
        }

        /// <summary>
        /// Get the length of the specified file
        /// </summary>
        /// <param name="session">the owning session</param>
        /// <param name="node">the filesystem object node</param>
        /// <param name="path">the path of virtual file to get the length for</param>
        public override long GetFileLength(ISession session, IFileSystemNode node, string path)
        {
            try
            {
                var gc = GetConnection(session, node);
                return gc.GetFileSize(path);
            }
            catch (FTPException e)
            {
                this._logger.Debug(e.Message);
                throw new VirtualFilePermissionException(path);
            }
            catch (IOException e)
            {
                throw new ServerErrorException(e, e.Message);
            }
        }

        /// <summary>
        /// Gets the DateTime that the file was last modified.
        /// </summary>
        /// <param name="session">the owning session</param>
        /// <param name="node">the filesystem object node</param>
        /// <param name="path">the path to the file</param>
        public override DateTime GetModifiedTime(ISession session, IFileSystemNode node, string path)
        {
            try
            {
                var gc = GetConnection(session, node);
                return gc.GetModifiedTime(path);
            }
            catch (FTPException e)
            {
                this._logger.Debug(e.Message);
                throw new VirtualFilePermissionException(path);
            }
            catch (IOException e)
            {
                throw new ServerErrorException(e, e.Message);
            }
        }

        /// <summary>
        /// Sets the DateTime that the file was last modified.
        /// </summary>
        /// <param name="session">the owning session</param>
        /// <param name="node">the filesystem object node</param>
        /// <param name="path">the path to the file</param>
        /// <param name="dateTime">the new DateTime that the file was last modified</param>
        public override void SetModifiedTime(ISession session, IFileSystemNode node, string path, DateTime dateTime)
        {
            // The modification time is never changed. Every request is refused as a permission
            // error.
            throw new VirtualFilePermissionException("Cannot change modified time");
        }
        
        /// <summary>
        /// Creates a new virtual directory.
        /// </summary>
        /// <param name="session">the owning session</param>
        /// <param name="node">the filesystem object node</param>
        /// <param name="path">the path of the directory</param>
        public override void CreateDirectory(ISession session, IFileSystemNode node, string path)
        {
            try
            {
                var gc = GetConnection(session, node);
                
                gc.CreateDirectory(path);
            }
            catch (FTPException e)
            {
                this._logger.Debug(e.Message);
                throw new VirtualFilePermissionException(path);
            }
            catch (IOException e)
            {
                throw new ServerErrorException(e, e.Message);
            }
        }

        /// <summary>
        /// Deletes a file.
        /// </summary>
        /// <param name="session">the owning session</param>
        /// <param name="node">the filesystem object node</param>
        /// <param name="path">the path to the file</param>
        public override void DeleteFile(ISession session, IFileSystemNode node, string path)
        {
            try
            {
                var gc = GetConnection(session, node);

                gc.DeleteFile(path);
            }
            catch (FTPException e)
            {
                this._logger.Debug(e.Message);
                throw new VirtualFilePermissionException(path);
            }
            catch (IOException e)
            {
                throw new ServerErrorException(e, e.Message);
            }
        }

        /// <summary>
        /// Deletes a directory and all of its contents.
        /// </summary>
        /// <param name="session">the owning session</param>
        /// <param name="node">the filesystem object node</param>
        /// <param name="path">the path to the directory</param>
        public override void DeleteDirectory(ISession session, IFileSystemNode node, string path)
        {
            try
            {
                var gc = GetConnection(session, node);
                gc.DeleteDirectory(path);
            }
            catch (FTPException e) 
            {
                this._logger.Debug(e.Message);
                throw new VirtualFilePermissionException(path);
            }
            catch (IOException e) 
            {
                throw new ServerErrorException(e, e.Message);
            }
        }

        /// <summary>
        /// Moves a virtual file. The move may span adapters.
        /// </summary>
        /// <param name="session">the owning session</param>
        /// <param name="fromNode">the filesystem object node that the file is moving from</param>
        /// <param name="fromPath">the path for the virtual file</param>
        /// <param name="toAdapter">the adapter that that virtual file is moving to</param>
        /// <param name="toNode">the filesystem object node that the file is moving to</param>
        /// <param name="toPath">the destination path for the virtual file</param>
        public override bool MoveFile(ISession session, IFileSystemNode fromNode, string fromPath, FileSystemAdapter toAdapter, IFileSystemNode toNode, string toPath)
        {
            // this will only allow renaming within the same node
            if (!fromNode.Equals(toNode))
            {
                // A move to another node or adapter returns false rather than throwing, so the
                // caller decides what to do next.
                this._logger.Info("Cannot move from {0} to {1}", fromPath, toPath);
                return false;
            }

            try
            {
                var gc = GetConnection(session, fromNode);
                // Both paths go through fromNode's connection, which is valid only because the two
                // nodes are equal.
                gc.RenameFile(fromPath, toPath);
                return true;
            }
            catch (FTPException e)
            {
                this._logger.Debug(e.Message);
                throw new VirtualFilePermissionException("Failed to move from {0} to {1}",
                    fromPath, toPath);
            }
            catch (IOException e) 
            {
                throw new ServerErrorException(e, e.Message);
            }
        }

        /// <summary>
        /// Copies a virtial file. The copy may span adapters.
        /// </summary>
        /// <param name="session">the owning session</param>
        /// <param name="fromNode">the filesystem object node that the file is moving from</param>
        /// <param name="fromPath">the path for the virtual file</param>
        /// <param name="toAdapter">the adapter that that virtual file is moving to</param>
        /// <param name="toNode">the filesystem object node that the file is moving to</param>
        /// <param name="toPath">the destination path for the virtual file</param>
        public override bool CopyFile(ISession session, IFileSystemNode fromNode, string fromPath, FileSystemAdapter toAdapter, IFileSystemNode toNode, string toPath)
        {
            // Copying always throws, even within one node.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Get a size watcher for the given file
        /// </summary>
        /// <param name="session">current session</param>
        /// <param name="node">the node providing the file</param>
        /// <param name="path">the path to the file</param>
        public override ISizeWatcher GetSizeWatcher(ISession session, IFileSystemNode node, string path)
        {
            // No size watcher is offered, so callers always get null.
            return null;
        }

        /// <summary>
        /// Get the connection specified by the configuration of the given node.
        /// </summary>
        /// <param name="session">The session to check in for a connection</param>
        /// <param name="node">The node to retrieve</param>
        /// <returns>The Gateway Connection</returns>
        /// <exception cref="ConfigException">If the configuration is incorrect</exception>
        private GatewaySession GetConnection(ISession session, IFileSystemNode node)
        {
            // The node's XML configuration is read again on every call, so a change to it takes
            // effect on the next operation.
            using (var fileSystemSetDataSet = new GatewayDataSet())
            {
				// A null or empty configuration leaves the data set empty, which the next check
				// reports as a ConfigException.
				if (!String.IsNullOrEmpty(node.Configuration))
				{
					using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(node.Configuration)))
					{
						fileSystemSetDataSet.ReadXml(stream);
					}
				}

                if (fileSystemSetDataSet.Node.Count == 0)
                {
                    throw new ConfigException("Could not load configuration of gateway node, {0}", node.GetPath(session));
                }

                // Only the first Node row is used; any further rows are ignored.
                GatewayDataSet.NodeRow nodeRow = fileSystemSetDataSet.Node[0];

                GatewaySession cc = null;

                // check for non-user-specific connection
                if (!nodeRow.UseSpecifiedConnection)
                {
                    // user-specific connection
                    if (session.SessionToken != null && session.SessionToken != null)
                    {
                        // The cast fails if the session token holds anything other than a
                        // GatewaySession.
                        cc = (GatewaySession)session.SessionToken;

                        // get a directory to switch to
                        string dir = nodeRow.MapToSpecificDir ? nodeRow.SpecifiedDir : cc.GetConnectedDirectory();

                        // if the directory doesn't match, we need to change it
                        if (dir != cc.ServerDirectory)
                        {
                            // One per-user connection serves every gateway node of the session.
                            // Its directory is therefore moved to this node's directory on each
                            // access.
                            cc.ServerDirectory = dir;
                        }
                    }
                    else
                    {
                        // Without a gateway login there is no per-user connection to fall back on.
                        throw new ServerErrorException("User did not authenticate via a gateway, " +
                                                       "so gateway connection cannot be used.");
                    }
                }
                else
                {
                    // specific connection
                    lock (this._connectionsByNode)
                    {
                        // is there already a connection available in this datasource?
                        if (this._connectionsByNode.ContainsKey(node))
                        {
                            // get it
                            cc = _connectionsByNode[node];
                        }
                        else
                        {
                            // no, create one
                            GatewaySession newCc = CreateNodeConnection(session, nodeRow.SpecifiedConnection);

                            // listen for configuration changes, so that the connection can be destroyed permanently
                            node.Changed += this.OnNodeConfigurationChanged;

                            // store connection in data source and give to session
                            cc = this._connectionsByNode[node] = newCc;
                        }
                    }
                }

                // Raising an IOException means callers report this through their server-error
                // path.
                if (cc == null)
                {
                    throw new IOException("Not connected to the server");
                }

                return cc;
            }
        }

        /// <summary>
        /// Dispose my resources
        /// </summary>
        public override void Dispose()
        {
            // Connections are detached from this adapter only after the base adapter is disposed.
            base.Dispose();
            
            lock (this._connectionsByNode)
            {
                _logger.Debug("Disposing {0} connections", this._connectionsByNode.Count);
                foreach (var gc in this._connectionsByNode.Values)
                {
                    // This undoes the AddPlugIn done in CreateNodeConnection.
                    gc.RemovePlugIn(this);
                }

                this._connectionsByNode.Clear();
            }
        }

        /// <summary>
        /// Called when a node is changed, resetting any connection it holds
        /// </summary>
        private void OnNodeConfigurationChanged(object sender, EventArgs args)
        {
            // The sender is the node whose Changed event this adapter subscribed to in
            // GetConnection.
            var node = (IFileSystemNode)sender;

            GatewaySession cc;

            lock (_connectionsByNode)
            {
                // clean up event handler just in-case
                node.Changed -= OnNodeConfigurationChanged;

                // The entry is looked up and removed under the lock. A later GetConnection for
                // this node then builds a fresh connection from the new configuration instead of
                // reusing this one.
                cc = _connectionsByNode[node];
                _connectionsByNode.Remove(node);
            }

            // disconnect the connection
            try
            {
                // The close happens outside the lock, so a slow remote disconnect does not hold up
                // other threads in GetConnection.
                cc.CloseConnection(true);
            }
            catch (Exception e)
            {
                // A failed close is only logged. The connection is already out of the map, so it
                // is never handed out again.
                _logger.Warn("Failed to close connection: " + e.Message);
            }
        }

        /// <summary>
        /// Create node connection
        /// </summary>
        /// <param name="session">the session</param>
        /// <param name="connectionInfo">the connection description</param>
        /// <returns>new Gateway Connection</returns>
        private GatewaySession CreateNodeConnection(ISession session, string connectionInfo)
        {
            try
            {
                // This runs inside GetConnection's lock, so a slow connect holds up
                // shared-connection lookups for every node.
                var cc = new GatewaySession(connectionInfo);
                cc.AddPlugIn(this);
                // The adapter is added as a plug-in before connecting.
                cc.Connect();

                _logger.Debug("Successfully connected to " + cc);
                return cc;
            }
            catch (Exception e)
            {
                _logger.Error("Connection failed: " + e.Message);
                // The original exception is rethrown, so GetConnection's callers still map an
                // FTPException to a permission error and an IOException to a server error.
                throw;
            }
        }
    }
}
