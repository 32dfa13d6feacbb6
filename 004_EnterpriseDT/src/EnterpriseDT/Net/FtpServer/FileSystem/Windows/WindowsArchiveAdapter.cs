using System;
using System.IO;
using Ionic.Zip;
using Ionic.Crc;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Util;
using EnterpriseDT.Util.License;


namespace EnterpriseDT.Net.FtpServer.FileSystem.Windows
{
    /// <summary>
    /// Virtual file system supporting virtual filenames and directories mapped to folders on the platform on
    /// which the server runs.
    /// <para>
    /// In addition also supports archive-navigation, which allows a path such as /archive.zip/subfolder/file.txt
    /// (with the configured archive-navigation suffix after .zip) to view the file subfolder/file.txt inside
    /// the archive archive.zip.  Archives can only be read.
    /// </para>
    /// </summary>
    public abstract class WindowsArchiveAdapter : WindowsAdapter
    {

		//archive-navigation supported only in mid-tier or above
        private bool ArchiveNavEnabled
        {
            // Both the license edition and the site setting must allow it. When this is false,
            // every path goes to the plain folder handling in the base class, even one containing
            // the archive token.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (site.Server.Config.ConfigEdition >= Edition.Standard) && site.Configuration.IsArchiveNavEnabled(); }
        }

        //the bookmark suffix
        private string ArchiveNavSuffix
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return site.Configuration.ArchiveNavSuffix; }
        }

        //the suffix to search as the archive identifier
        private string ArchiveNavToken
        {
            // The token is ".zip" followed by the configured suffix. With a suffix such as ".x",
            // the path C:\home\a.zip.x\sub\f.txt is read as entry /sub/f.txt of archive
            // C:\home\a.zip. With an empty suffix, any path containing ".zip" qualifies, including
            // the archive file itself.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ".zip" + ArchiveNavSuffix; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsArchivePath(string a)
        {
            // The token must come after at least one character, so a token at position 0 does not
            // count. The search ignores case, so ".ZIP" matches too. Only the first occurrence is
            // used anywhere in this class, so an archive stored inside an archive is not opened as
            // a folder.
            return a.IndexOf(ArchiveNavToken, StringComparison.CurrentCultureIgnoreCase) > 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool FileExistsInArchive(string a)
        {
            try
            {
                // A missing archive or entry gives false rather than an error. An entry that is a
                // folder also gives false.
                return !GetFileInfo(a).IsDirectory;
            }
            catch (VirtualFileNotFoundException)
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool DirectoryExistsInArchive(string a)
        {
            try
            {
                // Also true for folders that have no entry of their own but are implied by deeper
                // entry names, because GetFileInfo reconstructs them.
                return GetFileInfo(a).IsDirectory;
            }
            catch (VirtualFileNotFoundException)
            {
                return false;
            }
        }

        //get the archive from a valid windows path
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetZipFile(string a)
        {
            // Precondition for this and GetZipPath: the path contains the archive token, and
            // callers test IsArchivePath first. Here a missing token throws ArgumentException,
            // which the public methods turn into InvalidVirtualPathException.
            int b = a.IndexOf(ArchiveNavToken, StringComparison.CurrentCultureIgnoreCase);
            if (b < 0)
                throw new ArgumentException("Not archive-folder: " + a);

            // Cuts just after ".zip" and drops the suffix. In the example above b is 9, so the
            // result is the first 13 characters, "C:\home\a.zip".
            return a.Substring(0, b + ".zip".Length);
        }

        //get the entry in the zip from the file path
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetZipPath(string a)
        {
            int b = a.IndexOf(ArchiveNavToken, StringComparison.CurrentCultureIgnoreCase);
            // Takes everything after the token and turns host separators into "/". In the example
            // above this starts at 9 + 6 = 15, giving "\sub\f.txt" and then "/sub/f.txt". A path
            // that ends at the token gives "", which becomes the archive root "/".
            string c = a.Substring((b + ArchiveNavToken.Length)).Replace(@"\", "/");
            // Entry paths in this class always carry a leading "/", matching the normalised entry
            // names in GetFileInfos.
            if (!c.StartsWith("/"))
                c = "/" + c;

            return c;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ZipEntry GetZipEntry(string a)
        {
            return GetZipEntry(GetZipFile(a), GetZipPath(a));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ZipEntry GetZipEntry(string a, string b)
        {
            if (!File.Exists(a))
                throw new VirtualFileNotFoundException(a);

            return new ZipFile(a)[b];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private VirtualFileInfo[] GetFileInfos(string a)
        {
            string b = GetZipFile(a);
            if (!File.Exists(b))
                throw new VirtualFileNotFoundException(b);

            using (ZipFile z = new ZipFile(b))
            {
                return GetFileInfos(z, GetZipPath(a));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private VirtualFileInfo[] GetFileInfos(ZipFile a, string b)
        {
            // The trailing separator keeps "/sub" from matching entries under "/subfolder/".
            b = PathUtil.EnsureTrailingSeparator(b);
            Dictionary<string, VirtualFileInfo> c = new Dictionary<string, VirtualFileInfo>();
            foreach (ZipEntry d in a.Entries)
            {
                string e = d.FileName;
                // Names are normalised to a leading "/" so they compare with the folder path b.
                if (!e.StartsWith("/"))
                    e = "/" + e;

                // This prefix test is case-sensitive, unlike the token search.
                if (!e.StartsWith(b))
                    continue;

                string f = e.Substring(b.Length);
                // The folder's own entry, e.g. "/sub/" when listing "/sub/", is not listed as a
                // child of itself.
                if (f == "")
                    continue;

                // An item is a folder when it has its own directory entry or when deeper names
                // pass through it. Example: listing "/" with entries "a/b.txt" and "a/c/d.txt"
                // yields one folder "a" and no files.
                bool g = d.IsDirectory || f.Contains("/");
                int i = f.IndexOf("/");
                if (i < 0)
                    i = f.Length;

                // Only the first segment below the folder is kept, so each child appears once
                // however many entries lie beneath it.
                string j = f.Substring(0, i);
                // The first entry seen for a name decides whether it is a file or a folder, and
                // its size. Later entries only widen the time range.
                if (!c.ContainsKey(j))
                    c[j] = g ? GetFileInfo(j, d) : GetFileInfo(d);
                else
                {
                    //handle when a folder is both implicitly and explicitly specified as a path in the zip: keep the
                    //earliest creation time and the latest write time
                    VirtualFileInfo k = c[j];
                    if (d.CreationTime < k.CreationTime)
                    {
                        k.CreationTime = d.CreationTime;
                    }
                    if (d.LastModified > k.LastWriteTime)
                    {
                        k.LastWriteTime = d.LastModified;
                    }
                }
            }

            VirtualFileInfo[] l = new VirtualFileInfo[c.Values.Count];
            // The order follows the dictionary, not the archive or the names, so callers get no
            // sort order.
            c.Values.CopyTo(l, 0);
            return l;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private VirtualFileInfo GetFileInfo(string a)
        {
            return GetFileInfo(GetZipFile(a), GetZipPath(a));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private VirtualFileInfo GetFileInfo(string a, string b)
        {
            // This is checked before any archive is opened, so a missing archive reports
            // VirtualFileNotFoundException with the archive path.
            if (!File.Exists(a))
                throw new VirtualFileNotFoundException(a);

            //nothing to check for root
            if (b == "/")
            {
                // The archive root is the zip file itself, shown as a folder with the file's size
                // and times.
                FileInfo c = new FileInfo(a);
                return new VirtualFileInfo(c.Name, true, c.Length, c.CreationTime, c.LastWriteTime, null);
            }
            else
            {
                using (ZipFile d = new ZipFile(a))
                {
                    //remove any trailing separator
                    if (b.EndsWith("/"))
                        b = b.Substring(0, b.Length - 1);

                    // A direct lookup only finds names that have their own entry. Folders implied
                    // by deeper names have none and fall through to the listing below.
                    ZipEntry e = d[b];
                    if (e != null)
                        return GetFileInfo(e);

                    //try by getting the file-list - could be a directory that doesnt exist that we have to reconstruct entirely
                    string f = PathUtil.GetFolderPath(b);
                    // When GetFolderPath gives the name back unchanged, there is no parent part,
                    // so the listing uses an empty folder prefix.
                    if (f == b)
                        f = "";
                    string g = PathUtil.GetFileName(b);

                    VirtualFileInfo[] i = GetFileInfos(d, f);

                    //linear search for the item - ouch!
                    foreach (VirtualFileInfo j in i)
                    {
                        // Exact, case-sensitive match on the last path segment.
                        if (j.Name == g)
                            return j;
                    }
                    // The message joins the archive path and the entry path, e.g.
                    // C:\home\a.zip/sub/f.txt.
                    throw new VirtualFileNotFoundException(a + b);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private VirtualFileInfo GetFileInfo(ZipEntry a)
        {
            // Hidden comes from the entry's stored attributes, the name is the last segment of the
            // entry name, and the size is the uncompressed size.
            bool b = (a.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden;
            return new VirtualFileInfo(PathUtil.GetFileName(a.FileName), a.UncompressedSize, b, a.CreationTime, a.LastModified, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private VirtualFileInfo GetFileInfo(string a, ZipEntry b)
        {
            bool c = (b.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden;
            // Used for folders implied by deeper entries. The size is always 0, and the times come
            // from whichever entry introduced the folder, widened later by the merge in
            // GetFileInfos.
            return new VirtualFileInfo(a, true, 0, c, b.CreationTime, b.LastModified, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Stream GetStream(FileAccess a, string b)
        {
            string c = GetZipFile(b);
            if (!File.Exists(c))
                throw new VirtualFileNotFoundException(b);

            string d = GetZipPath(b);

            // Only plain Read is allowed. Write and ReadWrite are both refused, which keeps
            // archives read-only.
            if (a == FileAccess.Read)
            {
                if (!File.Exists(c))
                    throw new VirtualFileNotFoundException(c);

                ZipFile e = new ZipFile(c);
                ZipEntry f = e[d];
                CrcCalculatorStream g = f.OpenReader();
                // Closing the returned stream also closes the entry stream it wraps.
                g.LeaveOpen = false;
                return g;
            }
            else
                throw new VirtualZipFileException("Writing to files in an archive is not supported.");
        }

        #region WindowsAdapter Implementation

        /// <summary>
        /// Checks to see if the specified path exists and is a file
        /// </summary>
        /// <param name="path">The path to the file to check</param>
        /// <returns>True if the file exists, false otherwise</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool FileExists(ISession session, IFileSystemNode node, string path)
        {
            try
            {
                string a = GetValidWindowsPath(session, node, path);
                // ArchiveNavEnabled is tested first, so with navigation off IsArchivePath is never
                // evaluated and every path goes to the base class.
                if (ArchiveNavEnabled && IsArchivePath(a))
                    return FileExistsInArchive(a);
                else
                    return base.FileExists(session, node, path);
            }
            catch (ArgumentException e)
            {
                // ArgumentException, from an invalid path or from GetZipFile, becomes
                // InvalidVirtualPathException. ServerException passes through unchanged. Anything
                // else, including DotNetZip errors, becomes VirtualZipFileException. The handlers
                // must stay in this order because the last one catches everything. The same
                // mapping is used by the read methods below.
                throw new InvalidVirtualPathException(e.Message);
            }
            catch (ServerException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new VirtualZipFileException(e.Message);
            }
        }

        /// <summary>
        /// Checks to see if the specified path exists and is a directory
        /// </summary>
        /// <param name="path">The path to the directory to check</param>
        /// <returns>True if the directory exists, false otherwise</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool DirectoryExists(ISession session, IFileSystemNode node, string path)
        {
            try
            {
                string a = GetValidWindowsPath(session, node, path);
                if (ArchiveNavEnabled && IsArchivePath(a))
                    return DirectoryExistsInArchive(a);
                else
                    return base.DirectoryExists(session, node, path);
            }
            catch (ArgumentException e)
            {
                throw new InvalidVirtualPathException(e.Message);
            }
            catch (ServerException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new VirtualZipFileException(e.Message);
            }
        }

        /// <summary>
        /// Returns a Stream object that can be used to read from, or write to, a file.
        /// Files inside an archive can only be read.
        /// </summary>
        /// <param name="path">Path to the file from which to obtain a stream.</param>
        /// <param name="mode">A FileMode enumeration value that specifies how the file is supposed to be opened.For example, CreateNew creates a new file. If the file already exists, an IOException is thrown.</param>
        /// <param name="access">
        /// A FileAccess enumeration value that specifies the operations that can be performed on the file.  
        /// For example, Read allows only read access to the file.
        /// </param>
        /// <param name="share">A FileShare value specifying the type of access other threads have to the file.For example FileShare.None declines sharing of the current file. Any request to open the file (by this process or another process) will fail until the file is closed.</param>
        /// <returns>Returns a stream that can be used to read from, or write to, the specified file.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override Stream GetStream(ISession session, IFileSystemNode node, string path, FileMode mode, FileAccess access, FileShare share)
        {
            try
            {
                string a = GetValidWindowsPath(session, node, path);
                if (ArchiveNavEnabled && IsArchivePath(a))
                    return GetStream(access, a);
                else
                    return base.GetStream(session, node, path, mode, access, share);
            }
            catch (ArgumentException e)
            {
                throw new InvalidVirtualPathException(e.Message);
            }
            catch (ServerException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new VirtualZipFileException(e.Message);
            }
        }

        /// <summary>
        /// Returns an array containing VirtualFileInfo objects representing the contents of the
        /// specified directory.  The specified path must first have been verified as being a directory.
        /// using the DirectoryExists() method.
        /// </summary>
        /// <param name="session">The session representing the client asking for the directory contents.</param>
        /// <param name="node">The configuration file-system node that holds cofiguration information
        /// about this particular file system.</param>
        /// <param name="path">The path of the directory to get the contents of.</param>
        /// <param name="pattern">A search mask to use when retrieving directory entries.  Normally this will just
        /// be "*", to get all of the contents of a directory, however, if the FTP client specifies some other
        /// search pattern then this is given here.</param>
        /// <returns>Returns an array of VirtualFileInfo objects containing details of the contents of the
        /// specified directory.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override VirtualFileInfo[] GetFileInfos(ISession session, IFileSystemNode node, string path, string pattern)
        {
            try
            {
                string a = GetValidWindowsPath(session, node, path);
                if (ArchiveNavEnabled && IsArchivePath(a))
                    return GetFileInfos(a);
                else
                {
                    VirtualFileInfo[] a1 = base.GetFileInfos(session, node, path, pattern);
                    // With navigation off, the base listing is returned untouched.
                    if (!ArchiveNavEnabled) return a1;

                    List<VirtualFileInfo> l = new List<VirtualFileInfo>();
                    foreach (VirtualFileInfo a2 in a1)
                    {
                        bool a3 = true;
                        // The extension test ignores case, so "A.ZIP" also gets a browsable
                        // folder.
                        if (Path.GetExtension(a2.Name).ToLower() == ".zip")
                        {
                            VirtualFileInfo tempdir = new VirtualFileInfo();
                            // Each archive gets an extra folder named after the file plus the
                            // suffix, e.g. "a.zip" with ".x" gives "a.zip.x". Entering it passes
                            // the token test and leads into the archive.
                            tempdir.Name = a2.Name + ArchiveNavSuffix;
                            tempdir.IsDirectory = true;
                            tempdir.Length = a2.IsDirectory ? a2.Length : 0;
                            tempdir.IsHidden = a2.IsHidden;
                            tempdir.CreationTime = a2.CreationTime;
                            tempdir.LastWriteTime = a2.LastWriteTime;

                            //also add a folder using the archive navigation suffix
                            l.Add(tempdir);

                            //dont show actual zip files if the archivenav suffix is nothing
                            if (ArchiveNavSuffix == "")
                                a3 = false;
                        }

                        // With an empty suffix, the extra folder already carries the zip file's
                        // own name, so only the folder is listed.
                        if (a3)
                        {
                            VirtualFileInfo a4 = new VirtualFileInfo();
                            a4.Name = a2.Name;
                            a4.IsDirectory = a2.IsDirectory;
                            // Folders always report length 0 in the copied item.
                            a4.Length = a2.IsDirectory ? 0L : a2.Length;
                            a4.IsHidden = a2.IsHidden;
                            a4.CreationTime = a2.CreationTime;
                            a4.LastWriteTime = a2.LastWriteTime;

                            //return the normal item
                            l.Add(a4);
                        }
                    }

                    return l.ToArray();
                }
            }
            catch (ArgumentException e)
            {
                throw new InvalidVirtualPathException(e.Message);
            }
            catch (ServerException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new VirtualZipFileException(e.Message);
            }
        }

        /// <summary>
        /// Returns the length of the specified file.
        /// </summary>
        /// <param name="path">The path to the file</param>
        /// <returns>The length of the file in bytes</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override long GetFileLength(ISession session, IFileSystemNode node, string path)
        {
            try
            {
                string a = GetValidWindowsPath(session, node, path);
                // Inside an archive, this is the entry's uncompressed size. It is 0 for an implied
                // folder and the zip file's size for the archive root.
                if (ArchiveNavEnabled && IsArchivePath(a))
                    return GetFileInfo(a).Length;
                else
                    return base.GetFileLength(session, node, path);
            }
            catch (ArgumentException e)
            {
                throw new InvalidVirtualPathException(e.Message);
            }
            catch (ServerException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new VirtualZipFileException(e.Message);
            }
        }

        /// <summary>
        /// Gets the modified time of a file.  The specified path must first have been verifed as being a
        /// file using FileExists().
        /// </summary>
        /// <param name="session">The session representing the client asking for the file time.</param>
        /// <param name="node">The configuration file-system node that holds cofiguration information
        /// about this particular file system.</param>
        /// <param name="path">The path of the file to get the modified time for.</param>
        /// <returns>The last-written time of the specified file.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override DateTime GetModifiedTime(ISession session, IFileSystemNode node, string path)
        {
            try
            {
                string a = GetValidWindowsPath(session, node, path);
                // Inside an archive, this is the entry's last-modified time, or the zip file's
                // last write time for the archive root.
                if (ArchiveNavEnabled && IsArchivePath(a)) return GetFileInfo(a).LastWriteTime;
                return base.GetModifiedTime(session, node, path);
            }
            catch (ArgumentException e)
            {
                throw new InvalidVirtualPathException(e.Message);
            }
            catch (ServerException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new VirtualZipFileException(e.Message);
            }
        }

        /// <summary>
        /// Sets the modified time of the specified file.  The specified path must first have been verified
        /// as being a file using FileExists().  Files inside an archive cannot be modified.
        /// </summary>
        /// <param name="session">The session of the client making the request to modify the time.</param>
        /// <param name="node">The configuration file-system node that holds cofiguration information
        /// about this particular file system.</param>
        /// <param name="path">The virtual path of the file to modify the modified time for.</param>
        /// <param name="dateTime">The new modified time to set for this file.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetModifiedTime(ISession session, IFileSystemNode node, string path, DateTime dateTime)
        {
            try
            {
                // The write methods test the resolved path directly and have no ArgumentException
                // handler, so an invalid path ends up as VirtualZipFileException.
                string a = ResolveNodePath(session, node, path);
                if (ArchiveNavEnabled && IsArchivePath(a))
                    throw new VirtualZipFileException("Writing to files in an archive is not supported.");
                else
                    base.SetModifiedTime(session, node, path, dateTime);
            }
            catch (ServerException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new VirtualZipFileException(e.Message);
            }
        }

        /// <summary>
        /// Creates the specified directory.  Directories cannot be created inside an archive.
        /// </summary>
        /// <param name="path">The path of the directory to create</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CreateDirectory(ISession session, IFileSystemNode node, string path)
        {
            // Without a try block, errors from resolving or creating reach the caller unwrapped.
            string a = ResolveNodePath(session, node, path);
            if (ArchiveNavEnabled && IsArchivePath(a))
                throw new VirtualZipFileException("Creating a directory in an archive is not supported.");
            else
                base.CreateDirectory(session, node, path);
        }

        /// <summary>
        /// Deletes the specified file.  Files cannot be deleted from an archive.
        /// </summary>
        /// <param name="session">The session representing the client that's deleting the file.</param>
        /// <param name="node">The configuration file-system node that holds cofiguration information
        /// about this particular file system.</param>
        /// <param name="path">The path of the file to delete.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void DeleteFile(ISession session, IFileSystemNode node, string path)
        {
            try
            {
                string a = ResolveNodePath(session, node, path);
                if (ArchiveNavEnabled && IsArchivePath(a))
                    throw new VirtualZipFileException("Deleting a file from an archive is not supported.");
                else
                    base.DeleteFile(session, node, path);
            }
            catch (ServerException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new VirtualZipFileException(e.Message);
            }
        }

        /// <summary>
        /// Deletes the specified directory.  Directories cannot be deleted from an archive.
        /// </summary>
        /// <param name="session">The session representing the client that needs to delete the directory.</param>
        /// <param name="node">The file-system configuration node that contains configuration information about the file-system.</param>
        /// <param name="path">The path of the directory to delete.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void DeleteDirectory(ISession session, IFileSystemNode node, string path)
        {
            try
            {
                string a = ResolveNodePath(session, node, path);
                if (ArchiveNavEnabled && IsArchivePath(a))
                    throw new VirtualZipFileException("Deleting a directory from an archive is not supported.");
                else
                    base.DeleteDirectory(session, node, path);
            }
            catch (ServerException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new VirtualZipFileException(e.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool MoveFile(ISession session, IFileSystemNode fromNode, string fromPath, FileSystemAdapter toAdapter, IFileSystemNode toNode, string toPath)
        {
            try
            {
                string a = ResolveNodePath(session, fromNode, fromPath);
                // Both ends are tested, so moving out of an archive and moving into one are both
                // refused.
                if (ArchiveNavEnabled && IsArchivePath(a))
                    throw new VirtualZipFileException("Moving files in an archive is not supported.");

                // This is checked before the destination is resolved, because ResolveNodePath
                // belongs to WindowsAdapter.
                if (!(toAdapter is WindowsAdapter))
                    throw new IncompatibleAdapterException("Files cannot be moved from a file-system adapter of type {0} to one of type {1}", GetType().FullName, toAdapter.GetType().FullName);

                WindowsAdapter b = toAdapter as WindowsAdapter;
                string c = b.ResolveNodePath(session, toNode, toPath);
                // The destination is tested with this adapter's token, which follows this site's
                // suffix setting.
                if (ArchiveNavEnabled && IsArchivePath(c))
                    throw new VirtualZipFileException("Moving files in an archive is not supported.");

                return base.MoveFile(session, fromNode, fromPath, toAdapter, toNode, toPath);
            }
            catch (ServerException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new VirtualZipFileException(e.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool CopyFile(ISession session, IFileSystemNode fromNode, string fromPath, FileSystemAdapter toAdapter, IFileSystemNode toNode, string toPath)
        {
            try
            {
                // Only the destination is tested against the archive token here.
                if (!(toAdapter is WindowsAdapter))
                    throw new IncompatibleAdapterException("Files cannot be moved from a file-system adapter of type {0} to one of type {1}", GetType().FullName, toAdapter.GetType().FullName);

                WindowsAdapter a = toAdapter as WindowsAdapter;
                string b = a.ResolveNodePath(session, toNode, toPath);
                if (ArchiveNavEnabled && IsArchivePath(b))
                    throw new VirtualZipFileException("Writing to files in an archive is not supported.");
                else
                    return base.CopyFile(session, fromNode, fromPath, toAdapter, toNode, toPath);
            }
            catch (ServerException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new VirtualZipFileException(e.Message);
            }
        }
        #endregion
    }
}
