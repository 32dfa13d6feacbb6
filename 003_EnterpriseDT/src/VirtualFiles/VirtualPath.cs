using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.FileSystem;
using Transports;
using InvalidOperationException = EnterpriseDT.Net.FtpServer.FileSystem.InvalidOperationException;

namespace VirtualFiles
{
	/// <summary>
	/// A file or folder of the virtual file system: its path split into elements and tied to the
	/// mounted node that serves it. Elements before nodeIndex belong to the node's mount path and the rest are
	/// relative to that node.
	/// </summary>
	public class VirtualFile
	{
        Logger logger = Logger.GetLogger("VirtualPath");

        VirtualFileSystem fileSystem;
        
        FileSystemNode node;
        List<string> elements;
        int nodeIndex;

        object tag;

        string requestedPath;

        /// <summary>
        /// The node passed in must be the deepest mounted node on the path. If the element at
        /// nodeIndex names a child mount, the wrong node was given and this throws.
        /// </summary>
        internal VirtualFile(ISession session, VirtualFileSystem fileSystem,
            FileSystemNode node, List<string> pathElements, int nodeIndex)
		{
			this.fileSystem = fileSystem;

            elements = new List<string>();

            if (pathElements != null)
            {
                // Sanity check - the node must be the mounted with the longest path
                // prefix of any of this file's pathElements
                if (pathElements.Count > nodeIndex &&
                    node.FindChild(session, pathElements[nodeIndex]) != null)
                {
                    throw new ServerErrorException("Non-leaf node passed to VirtualPath {0}: {1}", node.GetPath(session), ImplodePath(pathElements));
                }
                
                // Make a copy
                elements.AddRange(pathElements);

                // A trailing "." is dropped, so "/a/." and "/a" give the same elements. This
                // indexes the last element, so the list must not be empty.
                if (elements[pathElements.Count - 1].Trim() == ".")
                {
                    elements.RemoveAt(elements.Count - 1); // Remove trailing ./
                }
            }

            this.node = node;
            this.nodeIndex = nodeIndex;

            logger.Log(Level.ALL, "Created VirtualPath with node '{0}' and relative path '{1}'", node.GetPath(session), RelativePath);
		}


        /// <summary>
        /// This overload keeps the caller's list without copying it, so the caller must not change
        /// that list afterwards.
        /// </summary>
        private VirtualFile (VirtualFileSystem fileSystem, FileSystemNode node, List<string> pathElements, int nodeIndex)
        {
            this.fileSystem = fileSystem;

            // take reference to list
            elements = pathElements; 


            this.node = node;
            this.nodeIndex = nodeIndex;
        }


		/**
		 * The node that serves this file
		 */
		public FileSystemNode Node
		{
			get
			{
				return node;
			}
		}

		public string Name
		{
			get
			{
                // Throws if elements is empty.
                return elements[elements.Count - 1];
			}
		}

        public string FullPath
        {
            get
            {
                string s = ImplodePath(elements);
                // The root has no elements and implodes to "", so it is reported as "/".
                return s != "" ? s : "/";
            }
        }

        public string GetFullPath()
        {
            return FullPath;
        }

        /**
         * The path as the client gave it
         */
        public string GetRequestedPath()
        {
            return requestedPath;
        }

        public void SetRequestedPath(string path)
        {
            requestedPath = path;
        }

		public bool IsExecutable
		{
			get
			{
                return VirtualFileInfo.IsFileExecutable(Name);
			}
		}

        /**
         * The part of the path that belongs to the node, eg. '/' if the node is mounted at the root folder of the FTP site
         * or '/myfolder' if the node is mounted at myfolder
         */
        public string NodePath
        {
            get
            {
                // For example, elements ["", "user", "blah"] with nodeIndex 2 give "/user".
                return ImplodePath(elements, 0, nodeIndex);
            }
        }

        /**
         * The path relative to the node, eg. if we made a VirtualPath from '/user/blah' and it is served by folder '/user'
         * then FullPath = '/user/blah' and RelativePath = 'blah'
         */
        public string RelativePath
		{
			get
			{
                // For the same elements with nodeIndex 2, this gives "blah". It is "" when the
                // path is the node's own root.
                return ImplodePath(elements, nodeIndex);
			}
		}

        public object Tag
        {
            get
            {
                return tag;
            }
            set
            {
                tag = value;
            }
        }

        /**
		 * @param name The name of the file, relative to this file or absolute, eg. "./test/name"
		 */
        public VirtualFile NewChild(ISession session, string name)
        {
            if (name == null) throw new ArgumentNullException("name");
            if (session == null) throw new ArgumentNullException("session");
            // "." and ".." are rejected because the loop below counts every element as one step
            // down. A parent step would leave nodeIndex pointing at the wrong element.
            if (name == "" || name == "." || name == "..") throw new ArgumentException("name", "Invalid child name: " + name);
            if (name[0] == SeparatorChar) throw new ArgumentException("name", "Child name must be relative: " + name);

            List<string> pathElements = new List<string>();
            pathElements.AddRange(elements);
            List<string> newElements = ExplodePath(name);

            pathElements.AddRange(newElements);
            
            // Figure out how deep we can go before hitting a node
            FileSystemNode nodeL = node;
        
            
            int nodeIndexL = nodeIndex;

            // This walks down through mounted child nodes for as long as each element names a
            // mount. The first element that is not a mount ends the walk, and everything after it
            // is relative to the last node reached.
            foreach (string element in newElements)
            {
                FileSystemNode childNodeL = nodeL.FindChild(session, element);
                if (childNodeL == null)
                {
                    break;
                }

                nodeL = childNodeL;
                nodeIndexL++;
            }

            return new VirtualFile(fileSystem, nodeL, pathElements, nodeIndexL);
        }

        /**
         * Gets the immediate parent of this file
         */
        public VirtualFile GetParent(ISession session)
        {
            return GetRelativeVirtualPath(session, "..");
        }

        /**
         * Gets a VirtualPath referring to a file relative to this file
         * @param relativePath The path of the object relative to the current, e.g. "postivefolder/file.txt" or "./file.txt" 
         */
        public VirtualFile GetRelativeVirtualPath(ISession session, string relativePath)
        {
            // This goes through the file system rather than stepping through elements, so ".." can
            // climb above the current node and land in another mount.
            string newRelativePath = Combine(FullPath, relativePath);
            newRelativePath = Fix(newRelativePath);

            // Fixup for trailing ./
            if (newRelativePath == string.Empty)
            {
                newRelativePath = "/";
            }

            return fileSystem.GetFile(session, newRelativePath);
        }

        /**
         * Gets a VirtualPath referring to another file from this node
         * @param absolutePath The absolute path of the object relative to the VFS root, e.g. "/globalfolder/file.txt" or "./file.txt" 
         */
        public VirtualFile GetAbsoluteVirtualPath(ISession session, string absolutePath)
        {
            return fileSystem.GetFile(session, absolutePath);
        }

		public bool FileExists(ISession session)
		{
            return Node.NodeType.GetFileSystemAdapter(session).FileExists(session, Node, RelativePath);
		}

        public bool DirectoryExists(ISession session)
        {
            return Node.NodeType.GetFileSystemAdapter(session).DirectoryExists(session, Node, RelativePath);
        }

        /**
         * The local path that this file maps to; null when its adapter maps it to none
         */
        public string GetRealPath(ISession session)
        {
            return Node.NodeType.GetFileSystemAdapter(session).GetAdapterFilePath(session, Node, RelativePath);
        }

        /**
         * Whether the path names a folder of the virtual file system itself (a node), rather than
         * a file or folder inside one
         */
        public bool IsVirtualFolder()
        {
            return RelativePath == string.Empty;
        }

        public bool Exists(ISession session)
        {
            return FileExists(session) || DirectoryExists(session);
        }

        void ThrowIfNotExists(ISession session)
        {
            if (!FileExists(session) && !DirectoryExists(session))
            {
                throw new VirtualNotFoundException(FullPath);
            }
        }

        void ThrowIfNotFile(ISession session)
        {
            if (!FileExists(session))
            {
                if (DirectoryExists(session))
                {
                    throw new InvalidVirtualPathException("{0} is a directory, not a file", FullPath);
                }
                else
                {
                    throw new VirtualFileNotFoundException(FullPath);
                }
            }
        }

        void ThrowIfNotDirectory(ISession session)
        {
            if (!DirectoryExists(session))
            {
                if (FileExists(session))
                {
                    throw new InvalidVirtualPathException("{0} is a file, not a directory", FullPath);
                }
                else
                {
                    throw new VirtualDirectoryNotFoundException(FullPath);
                }
            }
        }

        /**
         * Gets a stream that can be used to read the contets of this virtual file
         */
        public Stream GetReadStream(ISession session)
        {
            ThrowIfNotFile(session);
            // Existence is checked first, so a missing file reports not-found even when the user
            // also lacks read permission.
            if (!session.GetFilePermissions(FullPath)[PermissionBits.FileRead])
            {
                throw new VirtualFilePermissionException(PermissionBits.FileRead,
                    session.GetUserRootRelativePath(FullPath));
            }

            // The caller tells the adapter when it has closed the stream, through
            // NotifyReadStreamClosed.
            return Node.NodeType.GetFileSystemAdapter(session).GetReadStream(session, Node, RelativePath);
		}


        /**
         * Tells the adapter that a stream from GetReadStream was closed after the given number of
         * bytes, and the exception that ended the transfer, if any
         */
        public void NotifyReadStreamClosed(ISession session, Stream stream, long bytesTransferred, Exception exception)
        {
            Node.NodeType.GetFileSystemAdapter(session).OnReadStreamClosed(session, Node, RelativePath, stream);
            Raise(session, triggers => triggers.RaiseDownloadFile(session, FullPath, bytesTransferred, exception));
        }


        /**
         * Gets a stream that can be used to write and overwrite the contets of this virtual file
         */
        public Stream GetWriteStream(ISession session, VirtualFileMode mode)
        {
            // Unlike reads, existence is not checked here, because a write may create the file.
            if (!session.GetFilePermissions(FullPath)[PermissionBits.FileWrite])
            {
                throw new VirtualFilePermissionException(PermissionBits.FileWrite,
                    session.GetUserRootRelativePath(FullPath));
            }

            return Node.NodeType.GetFileSystemAdapter(session).GetWriteStream(session, Node, RelativePath, mode);
        }

        /**
         * Gets a stream that writes this file and holds the user to the storage quota, when the
         * user has one and the file is in its home folder; an existing file that is replaced
         * stops counting
         */
        public Stream Open(ISession session, VirtualFileMode mode)
        {
            PlugInHosts.IUserSession userSession = session as PlugInHosts.IUserSession;
            bool quota = userSession != null && userSession.HasQuota() && userSession.IsDataFolder(this);
            long replaced = quota && mode == VirtualFileMode.Create && FileExists(session) ? Length(session) : 0;
            Stream stream = GetWriteStream(session, mode);
            if (!quota)
                return stream;
            userSession.ChangeQuota(-replaced);
            return userSession.LimitToQuota(stream);
        }

        /**
         * Tells the adapter that a stream from GetWriteStream was closed after the given number of
         * bytes, and the exception that ended the transfer, if any
         */
        public void NotifyWriteStreamClosed(ISession session, Stream stream, long bytesTransferred, Exception exception)
        {
            Node.NodeType.GetFileSystemAdapter(session).OnWriteStreamClosed(session, Node, RelativePath, stream);
            Raise(session, triggers => triggers.RaiseUploadFile(session, FullPath, bytesTransferred, exception));
        }

        /**
         * Tells the site's triggers of an action on this file, when the session is a site's
         */
        private static void Raise(ISession session, Action<ClusterServices.TriggerManager2> raise)
        {
            SessionContracts.ISessionContext context = session as SessionContracts.ISessionContext;
            if (context != null && context.Site != null && context.Site.Server.TriggerManager != null)
            {
                raise(context.Site.Server.TriggerManager);
            }
        }



        /**
         * Returns the infos of the files and directories in this directory that match the pattern.
         * At the root of the node the mounted child nodes are included.
         * Permissions and ownership are set from the node's applied permissions.
         */
        public List<VirtualFileInfo> GetFileInfos(ISession session, string pattern)
        {
            ThrowIfNotDirectory(session);
            if (!session.GetFilePermissions(FullPath)[PermissionBits.DirList])
            {
                throw new VirtualFilePermissionException(PermissionBits.DirList,
                    session.GetUserRootRelativePath(FullPath));
            }

            Dictionary<string, VirtualFileInfo> infoD = new Dictionary<string, VirtualFileInfo>();

            FileSystemAdapter adapter = Node.NodeType.GetFileSystemAdapter(session);
            foreach (VirtualFileInfo info in adapter.GetFileInfos(session, Node, RelativePath, pattern))
            {
                // Entries are keyed by name, so a mounted node added below replaces a real file or
                // directory of the same name.
                infoD[info.Name] = info;
            }

            // Add mounted nodes to the listing
            if (RelativePath == string.Empty)
            {
                Regex patternRegex = null;
                if (pattern != null && pattern != "")
                {
                    // This turns a wildcard into a regex: "*.txt" becomes ".*.txt". Other regex
                    // characters are not escaped and there are no anchors, so it matches anywhere
                    // in the name.
                    patternRegex = new Regex(pattern.Replace("*", ".*").Replace("?", "."));
                }

                foreach (FileSystemNode childNode in Node.GetChildNodes(session))
                {
                    if (patternRegex == null || patternRegex.IsMatch(childNode.Name))
                    {
                        infoD[childNode.Name] = childNode.FileInfo;
                    }
                }
            }

            List<VirtualFileInfo> infoL = new List<VirtualFileInfo>();
            infoL.AddRange(infoD.Values);

            NodePermissions perms = Node.GetAppliedPermissions(session);

            // Set permissions, ownership and other details for both mounted nodes and files and directories
            foreach (VirtualFileInfo info in infoL)
            {
                info.Permissions = perms;
                info.OwnerID = perms.OwnerID;
                info.GroupID = perms.GroupID;
            }

            return infoL;
        }

        /**
         * Gets the FileInfo for this file
         */
        public VirtualFileInfo GetFileInfo(ISession session)
        {
            VirtualFileInfo info = new VirtualFileInfo();

            // This describes the path as the "." entry of a directory, whether or not the path is
            // a directory. Its times come from the node, not from the file.
            info.Name = ".";
            info.IsDirectory = true;
            info.Length = 0;
            info.CreationTime = Node.CreationTime;
            info.LastWriteTime = Node.ModifiedTime;

            NodePermissions perms = Node.GetAppliedPermissions(session);

            info.Permissions = perms;
            info.OwnerID = perms.OwnerID;
            info.GroupID = perms.GroupID;

            return info;
        }

        /**
         * Returns the length of this file
         */
        public long Length(ISession session)
        {
            // A directory reports a length of 0 instead of throwing.
            if (DirectoryExists(session))
            {
                return 0;
            }

            ThrowIfNotFile(session);

            return Node.NodeType.GetFileSystemAdapter(session).GetFileLength(session, Node, RelativePath);
        }

        /**
         * Returns the date time of the last modification to this file
         */
        public DateTime GetModifiedTime(ISession session)
        {
            ThrowIfNotExists(session);

            return Node.NodeType.GetFileSystemAdapter(session).GetModifiedTime(session, Node, RelativePath);
        }

        /**
         * Sets the date time of the last modification to this file
         */
        public void SetModifiedTime(ISession session, DateTime dateTime)
        {
            ThrowIfNotExists(session);

            Node.NodeType.GetFileSystemAdapter(session).SetModifiedTime(session, Node, RelativePath, dateTime);
        }

        /**
         * Creates the directory referred to by this virtual file
         */
        public void CreateDirectory(ISession session)
        {
            if (!session.GetFilePermissions(FullPath)[PermissionBits.DirCreate])
            {
                throw new VirtualFilePermissionException(PermissionBits.DirCreate,
                    session.GetUserRootRelativePath(FullPath));
            }

            Node.NodeType.GetFileSystemAdapter(session).CreateDirectory(session, Node, RelativePath);
            Raise(session, triggers => triggers.RaiseCreateFolder(session, FullPath, null));
        }

        /**
         * Deletes the virtual file
         */
        public void DeleteFile(ISession session)
        {
            ThrowIfNotFile(session);

            if (!session.GetFilePermissions(FullPath)[PermissionBits.FileDelete])
            {
                throw new VirtualFilePermissionException(PermissionBits.FileDelete,
                    session.GetUserRootRelativePath(FullPath));
            }

            Node.NodeType.GetFileSystemAdapter(session).DeleteFile(session, Node, RelativePath);
            Raise(session, triggers => triggers.RaiseDeleteFile(session, FullPath, null));
        }

        /**
         * Deletes the virtual directory, must be empty
         */
        public void DeleteDirectory(ISession session)
        {
            ThrowIfNotDirectory(session);
            if (!session.GetFilePermissions(FullPath)[PermissionBits.DirDelete])
            {
                throw new VirtualFilePermissionException(PermissionBits.DirDelete, session.GetUserRootRelativePath(FullPath));
            }

            Node.NodeType.GetFileSystemAdapter(session).DeleteDirectory(session, Node, RelativePath);
            Raise(session, triggers => triggers.RaiseDeleteFolder(session, FullPath, null));
        }

        /**
         * Deletes the virtual directory, and all children recursively if the recursive parameter is <code>true</code>
         */
        public void DeleteDirectory(ISession session, bool recursive)
        {
            // A non-recursive delete leaves the work to the adapter, which expects the directory
            // to be empty.
            if (!recursive)
            {
                DeleteDirectory(session);
                return;
            }

            ThrowIfNotDirectory(session);
            if (!session.GetFilePermissions(FullPath)[PermissionBits.DirDelete])
            {
                throw new VirtualFilePermissionException(PermissionBits.DirDelete, session.GetUserRootRelativePath(FullPath));
            }
            // Recursion needs the listing right as well as the delete right, because the children
            // are enumerated below.
            if (!session.GetFilePermissions(FullPath)[PermissionBits.DirList])
            {
                throw new VirtualFilePermissionException(PermissionBits.DirList, session.GetUserRootRelativePath(FullPath));
            }

            FileSystemAdapter nodeHandler = Node.NodeType.GetFileSystemAdapter(session);

            // delete sub files and directories
            foreach (VirtualFileInfo info in nodeHandler.GetFileInfos(session, Node, RelativePath, null))
            {
                VirtualFile childPath = NewChild(session, info.Name);
                if (info.IsDirectory)
                {
                    childPath.DeleteDirectory(session, true);
                }
                else
                {
                    childPath.DeleteFile(session);
                }
            }

            // delete self
            Node.NodeType.GetFileSystemAdapter(session).DeleteDirectory(session, Node, RelativePath);
            Raise(session, triggers => triggers.RaiseDeleteFolder(session, FullPath, null));
        }

        /// <summary>
        /// A path below a folder shown under the given name: ("test/", "/a/b") gives "test/a/b".
        /// </summary>
        public static string CreateRelativePath(string folderName, string relativePath)
        {
            return folderName.TrimEnd(SeparatorChar) + Separator + relativePath.TrimStart(SeparatorChar);
        }

        /**
         * Moves a file or directory virtual file to a new filename or directory, the destination must not exist and must be
         * on the same FtpFileSystemNode
         * 
         * @param toFile The destination for this virtual file
         */
        public void MoveTo(ISession session, VirtualFile toFile)
        {
            bool isFile = FileExists(session);
            bool isDirectory = DirectoryExists(session);

            if (!isFile && !isDirectory)
            {
                throw new VirtualNotFoundException(FullPath);
            }

            // rename or move different check on permissions
            if (GetFolderPath(FullPath) == GetFolderPath(toFile.FullPath))
            {
                if (isFile)
                {
                    if (!session.GetFilePermissions(FullPath)[PermissionBits.FileRename])
                    {
                        throw new VirtualFilePermissionException(PermissionBits.FileRename, session.GetUserRootRelativePath(FullPath));
                    }
                }
                if (isDirectory)
                {
                    if (!session.GetFilePermissions(FullPath)[PermissionBits.DirRename])
                    {
                        throw new VirtualFilePermissionException(PermissionBits.DirRename, session.GetUserRootRelativePath(FullPath));
                    }
                }
            }
            else
            {
                if (isFile)
                {
                    if (!session.GetFilePermissions(FullPath)[PermissionBits.FileDelete])
                    {
                        throw new VirtualFilePermissionException(PermissionBits.FileDelete, session.GetUserRootRelativePath(FullPath));
                    }
                     if (!session.GetFilePermissions(toFile.FullPath)[PermissionBits.FileWrite])
                    {
                        throw new VirtualFilePermissionException(PermissionBits.FileWrite, session.GetUserRootRelativePath(toFile.FullPath));
                    }
                }
                if (isDirectory)
                {
                    if (!session.GetFilePermissions(FullPath)[PermissionBits.DirDelete])
                    {
                        throw new VirtualFilePermissionException(PermissionBits.DirDelete, session.GetUserRootRelativePath(FullPath));
                    }
                     if (!session.GetFilePermissions(toFile.FullPath)[PermissionBits.DirCreate])
                    {
                        throw new VirtualFilePermissionException(PermissionBits.DirCreate, session.GetUserRootRelativePath(toFile.FullPath));
                    }
                }                
            }

            // Only an existing target file is rejected here. An existing target directory is left
            // for the adapter to handle.
            if (toFile.FileExists(session))
            {
                throw new InvalidOperationException("Target file already exists {0}", toFile.FullPath);
            }

            // Moving onto the same node and the same relative path does nothing.
            if (node == toFile.Node)
            {
                if (RelativePath == toFile.RelativePath)
                {
                    return;
                }
            }
            else if (node.IsAncestorOf(session, toFile.Node))
            {
                throw new InvalidOperationException("Cyclic move error {0} -> {1}", Combine(FullPath, RelativePath), toFile.FullPath);
            }



            // Rename the file in the node hierarchy, but get a reference to the FromFile in the new VFS context (essential because
            // the hierarchy may have changed after we change our node)
            VirtualFile fromFile = fileSystem.GetFile(session, node, RelativePath);

            fromFile.Node.NodeType.GetFileSystemAdapter(session).MoveFile(session, fromFile.Node, fromFile.RelativePath, toFile.Node.NodeType.GetFileSystemAdapter(session), toFile.Node, toFile.RelativePath);
            if (isFile)
                Raise(session, triggers => triggers.RaiseMoveFile(session, FullPath, toFile.FullPath, null));
            else
                Raise(session, triggers => triggers.RaiseMoveFolder(session, FullPath, toFile.FullPath, null));
        }


        /// <summary>
        /// Copies this file to another path (into it when it is a folder). Needs read permission
        /// here and write permission there.
        /// </summary>
        public void CopyTo(ISession session, VirtualFile toFile)
        {
            if (!FileExists(session))
            {
                throw new VirtualFileNotFoundException(FullPath);
            }
            if (!session.GetFilePermissions(FullPath)[PermissionBits.FileRead])
            {
                throw new VirtualFilePermissionException(PermissionBits.FileRead, session.GetUserRootRelativePath(FullPath));
            }
            if (!session.GetFilePermissions(toFile.FullPath)[PermissionBits.FileWrite])
            {
                throw new VirtualFilePermissionException(PermissionBits.FileWrite, session.GetUserRootRelativePath(toFile.FullPath));
            }
            node.NodeType.GetFileSystemAdapter(session).CopyFile(session, node, RelativePath, toFile.Node.NodeType.GetFileSystemAdapter(session), toFile.Node, toFile.RelativePath);
        }

        /**
         * Returns the separator char for paths
         */
        public static char SeparatorChar
        {
            get
            {
                return Separator[0];
            }
        }

        public static char GetSeparatorChar()
        {
            return SeparatorChar;
        }

        /**
         * Returns the separator for paths
         */
        public static string Separator
        {
            get
            {
                return "/";
            }
        }

        /**
         * Fixes a path by exploding it into elements, reasserting the path, removing . and .. references etc
         */
        public static string Fix(string path)
        {
            // For example, "/a/./b/../c" becomes "/a/c". The leading "" element is kept, so an
            // absolute path stays absolute.
            return ImplodePath(Fix(ExplodePath(path)));
        }

        public static List<string> Fix(List<string> path)
        {
            if (path.Count == 0)
            {
                return path;
            }

            List<string> newPath = new List<string>();
            // The first element is always kept, including the "" before a leading "/". A ".." that
            // would remove it keeps it only while later elements exist, because a ".." only
            // removes an element that is not "..".
            newPath.Add(path[0]);

            if (path.Count > 1)
            {
                for (int i = 1; i < path.Count; i++)
                {
                    string element = path[i];
                    // Extra ".." parts are dropped silently once the path is empty.
                    if (element == "..")
                    {
                        if (newPath.Count > 0 && newPath[newPath.Count - 1] != "..")
                        {
                            newPath.RemoveAt(newPath.Count - 1);
                        }
                    }
                    else if (element != "" && element != ".")
                    {
                        newPath.Add(element);
                    }
                }
            }
            return newPath;
        }

        /**
         * Implodes a path into elements seperated by the Separator
         */
        public static string ImplodePath(IEnumerable<string> pathElements, int start, int length)
        {
            StringBuilder pathString = new StringBuilder();
            int i = 0;
            foreach (string element in pathElements)
            {
                // A separator is written before every element after start, even when that element
                // falls beyond length. So ImplodePath(["", "a", "b"], 0, 1) gives "//".
                if (i > start)
                {
                    pathString.Append(Separator);
                }
                if (i >= start && (length < 0 || i < start + length))
                {
                    pathString.Append(element);
                }
                i++;
            }
            return pathString.ToString();
        }

        public static string ImplodePath(IEnumerable<string> pathElements, int start)
        {
            return ImplodePath(pathElements, start, -1);
        }

        public static string ImplodePath(IEnumerable<string> pathElements)
        {
            return ImplodePath(pathElements, 0, -1);
        }

        /**
         * Explodes a path into elements seperated by the Separator
         */
        public static List<string> ExplodePath(string path)
        {
            return Fix(new List<string>(path.Split(Separator.ToCharArray())));
        }

        /**
         * Concatenates two paths together Concat("/globalfolder", "relativedir/file.txt") -> "/globalfolder/relativedir/file.txt" 
         */
        public static string Combine(string pathLeft, string pathRight)
		{
            if (pathLeft == null) throw new ArgumentNullException("pathLeft is null");
            if (pathRight == null) throw new ArgumentNullException("pathRight is null");

            if (pathRight == "" || pathRight == ".") return pathLeft;

            // Only one trailing separator is removed. pathRight is not normalised, so a leading
            // "/" on it gives "//" until the result is passed through Fix.
            if (pathLeft.EndsWith(Separator)) 
                pathLeft = pathLeft.Substring(0, pathLeft.Length-1);

            return pathLeft + Separator + pathRight;
		}

        public static string Combine(string path1, string path2, params string[] pathN)
        {
            string path = Combine(path1, path2);
            foreach (string pathI in pathN)
            {
                path = Combine(path, pathI);
            }
            return path;
        }

        public static string operator + (VirtualFile path1, VirtualFile path2)
        {
            return Combine(path1.FullPath, path2.FullPath);
        }

        public static string operator + (VirtualFile path1, string path2)
        {
            return Combine(path1.FullPath, path2);
        }

        /**
         * Returns the file name of this file
         */
        public static string GetFileName(string path)
		{
			if (path.Contains(Separator))
			{
				return path.Substring(path.LastIndexOf(Separator[0]) + 1);
			}
			else 
			{
				return path;
			}
		}

        /**
         * Returns the folder of this file
         */
        public static string GetFolderPath(string path)
        {
            if (path.Contains(Separator))
            {
                // "/file" gives "", the same as for "/dir", so both count as being in the root
                // folder.
                return path.Substring(0, path.LastIndexOf(Separator[0]));
            }
            else
            {
                return path;
            }
        }


        public override string ToString()
        {
            return FullPath + " (" + node + "/" + RelativePath + ")";
        }
	}
}
