/*
 * Maps a session's virtual FTP paths onto files and directories on the local Windows file system,
 * and performs reads, writes, listings, deletes, moves and copies there. Subclasses supply the
 * path mapping through ResolveNodePath. GetValidWindowsPath wraps that mapping with a check that
 * the result stays under the node's root directory. The operations translate .NET file-system
 * exceptions into the server's virtual exception types so callers see one consistent set of
 * errors. Size watchers are kept in a static dictionary keyed by Windows path, shared by all
 * adapter instances and guarded by a lock.
 */
using System;
using System.Collections.Generic;

using System.IO;
using EnterpriseDT.Util;
using EnterpriseDT.Util.Debug;

using EnterpriseDT.Net.FtpServer.Core;
using FileSizeWatching;
using SessionContracts;

namespace EnterpriseDT.Net.FtpServer.FileSystem.Windows {
	/// <summary>
	/// Abstract base for adapters backed by real Windows directories; a concrete subclass only has
	/// to implement ResolveNodePath.
	/// </summary>
	public abstract class WindowsAdapter : FileSystemAdapter {
		/// <summary> Logger  </summary>
		private static Logger log =
			Logger.GetLogger("WindowsAdapter");

		/// <summary>
		/// Server site object, fetched in Initialize; it stays null until Initialize has run.
		/// </summary>
		private protected EnterpriseDT.Net.FtpServer.Core.Site site;

		/// <summary>
		/// Static, so every adapter instance and every session shares one watcher per resolved
		/// Windows path; all access goes through a lock on this dictionary.
		/// </summary>
		private static Dictionary<string, ISizeWatcher>
			sizeWatchers = new Dictionary<string, ISizeWatcher>();

		////////////////////////////////////////////////////////
		public WindowsAdapter()
			: base(true) {
		}

		////////////////////////////////////////////////////////
		/// <summary>
		/// Returns the Windows path that a virtual path of a node maps to.
		/// </summary>
		internal abstract string ResolveNodePath(
			ISession session, IFileSystemNode node, string virtualPath);

		////////////////////////////////////////////////////////
		public override void Initialize(IPlugInInfo info) {
			// The base class is initialized first, before the site lookup, so its setup from the
			// same plug-in info is in place.
			base.Initialize(info);
			// The object provider must return a Core.Site under the key "site", or the cast throws
			// here.
			site = (EnterpriseDT.Net.FtpServer.Core.Site)info.ObjectProvider.GetObject("site");
		}
	

		////////////////////////////////////////////////////////
		public override string GetAdapterFilePath(
			ISession session, IFileSystemNode node, string path) {
			// Exposes the contained, validated path rather than the raw ResolveNodePath result.
			return this.GetValidWindowsPath(session, node, path);
		}

		////////////////////////////////////////////////////////
		/// <summary>
		/// Returns the node-configureation string.
		/// </summary>
		protected virtual string GetNodeConfiguration(
			ISession session, IFileSystemNode node, string virtualPath) {
			// The session and virtual path are ignored here; they are passed so that overrides can
			// vary the configuration per session or path.
			return node.Configuration;
		}

		/// <summary>
		/// ResolveNodePath is called a second time with an empty path to get the node root, so
		/// implementations must map "" to that root. For example, with root C:\ftp\data and virtual
		/// path "..\secret", GetFullPath gives C:\ftp\secret. That does not start with
		/// "C:\ftp\data\", so an ArgumentException is thrown. The trailing separator is added so
		/// that a sibling such as C:\ftp\data2 does not pass the prefix test. A null or empty
		/// virtual path skips the check and returns the root as resolved.
		/// </summary>
		protected string GetValidWindowsPath(
			ISession session, IFileSystemNode node, string virtualPath) {
		
			string ret = ResolveNodePath(session, node, virtualPath);

			if (!string.IsNullOrEmpty(virtualPath)) {
				// Ensure virtual path cannot go outside node's root
				ret = System.IO.Path.GetFullPath(ret);
				string nodeRoot = ResolveNodePath(session, node, "");
				nodeRoot = System.IO.Path.GetFullPath(nodeRoot);
				if (nodeRoot != ret) {
					nodeRoot = PathUtil.EnsureTrailingSeparator(
						System.IO.Path.DirectorySeparatorChar, nodeRoot);
					if (!ret.StartsWith(nodeRoot)) {
						throw new System.ArgumentException("Illegal path", virtualPath);
					}
				}
			}

			return ret;
		}

		////////////////////////////////////////////////////////
		/// <summary>
		/// Returns true if a specified file exists.
		/// </summary>
		public override bool FileExists(ISession session, IFileSystemNode node, string path) {
			// Callers get false for a missing file, while a path outside the root becomes
			// InvalidVirtualPathException rather than false.
			try {
				return System.IO.File.Exists(GetValidWindowsPath(session, node, path));
			} catch (System.ArgumentException ex) {
				throw new InvalidVirtualPathException(ex.Message);
			} catch (VirtualFilePermissionException) {
				throw;
			} catch (VirtualDirectoryNotFoundException) {
				// A VirtualDirectoryNotFoundException raised during resolution means the file
				// cannot exist, so it is reported as false instead of an error.
				return false;
			} catch (System.Exception ex) {
				this.HandleException(ex, path);
				throw new ServerErrorException(ex, ex.Message);
			}
		}

		////////////////////////////////////////////////////////
		/// <summary>
		/// Returns true if a directory exists.
		/// </summary>
		public override bool DirectoryExists(ISession session, IFileSystemNode node, string path) {
			// This mirrors FileExists but also logs every exception before translating it.
			try {
				return System.IO.Directory.Exists(GetValidWindowsPath(session, node, path));
			} catch (System.ArgumentException ex) {
				this.HandleException(ex, path);
				throw new InvalidVirtualPathException(ex.Message);
			} catch (VirtualFilePermissionException ex) {
				this.HandleException(ex, path);
				throw;
			} catch (VirtualDirectoryNotFoundException ex) {
				this.HandleException(ex, path);
				return false;
			} catch (System.Exception ex) {
				this.HandleException(ex, path);
				throw new ServerErrorException(ex, ex.Message);
			}
		}

		////////////////////////////////////////////////////////
		/// <summary>
		/// Returns a file stream object.
		/// </summary>
		protected virtual System.IO.Stream GetStream(ISession session, IFileSystemNode node, string path, FileMode mode, FileAccess access, FileShare share) {

			// This is declared outside the try so the catch blocks can include it in messages; it
			// is still null there if resolution itself failed.
			string windowsPath = null;

			try {
				windowsPath = GetValidWindowsPath(session, node, path);
				// Opens with a 64 KB buffer. FileMode, FileAccess and FileShare come from
				// GetReadStream or GetWriteStream.
				return new System.IO.FileStream(
					windowsPath, mode, access, share, 65536);
			} catch (System.UnauthorizedAccessException ex) {
				this.HandleException(ex, path);
				throw new VirtualFilePermissionException(
					ex, FormatLogMessage(ex, windowsPath, mode, access, share));
			} catch (System.ArgumentException ex) {
				this.HandleException(ex, path);
				throw new InvalidVirtualPathException(
					ex, FormatLogMessage(ex, windowsPath, mode, access, share));
			} catch (System.IO.PathTooLongException ex) {
				this.HandleException(ex, path);
				throw new InvalidVirtualPathException(
					ex, FormatLogMessage(ex, windowsPath, mode, access, share));
			} catch (System.IO.DirectoryNotFoundException ex) {
				this.HandleException(ex, path);
				throw new VirtualDirectoryNotFoundException(
					ex, FormatLogMessage(ex, windowsPath, mode, access, share));
			} catch (System.IO.FileNotFoundException ex) {
				this.HandleException(ex, path);
				throw new VirtualFileNotFoundException(
					ex, FormatLogMessage(ex, windowsPath, mode, access, share));
			} catch (System.NotSupportedException ex) {
				this.HandleException(ex, path);
				throw new InvalidVirtualPathException(
					ex, FormatLogMessage(ex, windowsPath, mode, access, share));
			} catch (System.Exception ex) {
				this.HandleException(ex, path);
				throw new ServerErrorException(
					ex, FormatLogMessage(ex, windowsPath, mode, access, share));
			}
		}

		/// <summary>
		/// Logging only happens when debug output is enabled. Any failure while logging is
		/// swallowed so that it cannot replace the exception being reported.
		/// </summary>
		private void HandleException(System.Exception ex, string path) {
			if (log.DebugEnabled) {
				try {
					log.Debug(
						 "Exception thrown while {0} was accessing {1} - {2}:{3}",
						 Environment.UserName,
						 path,
						 ex.GetType().FullName,
						 ex.Message);
				} catch { }
			}
		}

		////////////////////////////////////////////////////////
		private string FormatLogMessage(
			System.Exception exception, string windowsPath,
			System.IO.FileMode mode, System.IO.FileAccess access,
			System.IO.FileShare share) {
			// Builds an exception message that records the resolved path, open flags and the
			// current Windows user name. The path shows as empty when resolution failed.
			return string.Format(
					"{0} [WindowsPath={1}, FileMode={2}, FileAccess={3}, FileShare={4}, User={5}]",
					 exception.Message, windowsPath, mode, access, share, Environment.UserName);
		}

		////////////////////////////////////////////////////////
		public override System.IO.Stream GetReadStream(ISession session, IFileSystemNode node, string path) {
			// FileShare.ReadWrite lets other handles keep reading or writing the same file, such
			// as an upload still in progress, while this download reads it.
			return GetStream(session, node, path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
		}

		////////////////////////////////////////////////////////
		public override System.IO.Stream GetWriteStream(ISession session, IFileSystemNode node, string path, VirtualFileMode mode) {
			// ConvertToFileMode runs as an argument before GetStream is entered, so its
			// ArgumentException for an unsupported mode is not translated by GetStream's handlers.
			// FileShare.Read allows concurrent readers but no second writer.
			return GetStream(session, node, path, ConvertToFileMode(mode), FileAccess.Write, FileShare.Read);
		}

		////////////////////////////////////////////////////////
		private FileMode ConvertToFileMode(VirtualFileMode mode) {
			// Only Create, OpenOrCreate and Append are mapped; every other VirtualFileMode value
			// ends in the default branch and throws.
			switch (mode) {
				case VirtualFileMode.Create:
					return FileMode.Create;
				case VirtualFileMode.OpenOrCreate:
					return FileMode.OpenOrCreate;
				case VirtualFileMode.Append:
					return FileMode.Append;
				default:
					throw new System.ArgumentException("Unknown VirtualFileMode: " + mode);
			}
		}

		////////////////////////////////////////////////////////
		public override VirtualFileInfo[] GetFileInfos(ISession session, IFileSystemNode node, string path, string pattern) {

			// Lists the entries of a directory and converts each one into a VirtualFileInfo.
			try {
				string windowsPath = GetValidWindowsPath(session, node, path);
				DirectoryInfo dir = null;

				dir = new DirectoryInfo(windowsPath);

				// A null pattern lists every entry; otherwise the pattern is passed to the .NET
				// wildcard match unchanged.
				System.IO.FileSystemInfo[] infos =
					pattern == null ? dir.GetFileSystemInfos()
									: dir.GetFileSystemInfos(pattern);

				List<VirtualFileInfo>
					ret = new List<VirtualFileInfo>();

				foreach (System.IO.FileSystemInfo info in infos) {
					VirtualFileInfo vfi = new VirtualFileInfo();
					vfi.Name = info.Name;
					vfi.IsDirectory = info is DirectoryInfo;
					// Directories report a length of zero because only FileInfo carries a size.
					vfi.Length = info is FileInfo ? ((FileInfo)info).Length : 0;
					// Masks the attribute flags, so an entry that is also read-only or archived is
					// still detected as hidden.
					vfi.IsHidden = (info.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden;
					vfi.CreationTime = info.CreationTime;
					vfi.LastWriteTime = info.LastWriteTime;

					ret.Add(vfi);
				}

				return ret.ToArray();

			} catch (System.ArgumentNullException ex) {
				this.HandleException(ex, path);
				throw new InvalidVirtualPathException(ex, ex.Message);
			} catch (System.ArgumentException ex) {
				this.HandleException(ex, path);
				throw new InvalidVirtualPathException(ex.Message);
			} catch (System.UnauthorizedAccessException ex) {
				this.HandleException(ex, path);
				throw new VirtualFilePermissionException(ex, ex.Message);
			} catch (System.IO.PathTooLongException ex) {
				this.HandleException(ex, path);
				throw new InvalidVirtualPathException(ex.Message);
			} catch (System.IO.DirectoryNotFoundException ex) {
				this.HandleException(ex, path);
				throw new VirtualDirectoryNotFoundException(ex.Message);
			} catch (System.Security.SecurityException ex) {
				this.HandleException(ex, path);
				throw new VirtualFilePermissionException(ex.Message);
			} catch (System.Exception ex) {
				this.HandleException(ex, path);
				throw new ServerErrorException(ex, ex.Message);
			}
		}

		////////////////////////////////////////////////////////
		public override bool IsFileLengthKnown(ISession session, IFileSystemNode node, string path) {
			// Directories and missing paths both yield false, since FileExists tests only for
			// files.
			return FileExists(session, node, path);
		}

		////////////////////////////////////////////////////////
		public override long GetFileLength(ISession session, IFileSystemNode node, string path) {
			// GetFileInfo throws VirtualFileNotFoundException first when the path is not an
			// existing file, so the length always comes from a real file.
			return GetFileInfo(session, node, path).Length;
		}

		////////////////////////////////////////////////////////
		public override DateTime GetModifiedTime(ISession session, IFileSystemNode node, string path) {
			// This works for both files and directories, because GetFileOrDirInfo picks the
			// matching info type.
			return GetFileOrDirInfo(session, node, path).LastWriteTime;
		}

		////////////////////////////////////////////////////////
		public override void SetModifiedTime(ISession session, IFileSystemNode node, string path, DateTime dateTime) {
			try {
				// Assigning LastWriteTime writes the timestamp to disk immediately. Only the
				// access-denied case is translated here; errors from the lookup are already
				// translated inside GetFileOrDirInfo.
				GetFileOrDirInfo(session, node, path).LastWriteTime = dateTime;
			} catch (System.UnauthorizedAccessException ex) {
				this.HandleException(ex, path);
				throw new VirtualFilePermissionException(ex, ex.Message);
			}
		}

		////////////////////////////////////////////////////////
		private System.IO.FileSystemInfo GetFileOrDirInfo(ISession session, IFileSystemNode node, string path) {
			// Both checks validate the path against the node root. If neither finds an entry,
			// VirtualNotFoundException is thrown before any info object is built.
			bool isFile = FileExists(session, node, path);
			bool isDir = DirectoryExists(session, node, path);
			if (!isFile && !isDir) {
				throw new VirtualNotFoundException(path);
			}
			try {
				// Resolves again without the containment check; the two existence calls above have
				// already run the path through GetValidWindowsPath.
				string windowsPath = ResolveNodePath(session, node, path);
				if (isFile) {
					return new FileInfo(windowsPath);
				} else {
					return new DirectoryInfo(windowsPath);
				}
			} catch (System.ArgumentNullException ex) {
				this.HandleException(ex, path);
				throw new InvalidVirtualPathException(ex.Message);
			} catch (System.ArgumentException ex) {
				this.HandleException(ex, path);
				throw new InvalidVirtualPathException(ex.Message);
			} catch (System.UnauthorizedAccessException ex) {
				this.HandleException(ex, path);
				throw new VirtualFilePermissionException(ex.Message);
			} catch (System.IO.PathTooLongException ex) {
				this.HandleException(ex, path);
				throw new InvalidVirtualPathException(ex.Message);
			} catch (System.NotSupportedException ex) {
				this.HandleException(ex, path);
				throw new InvalidVirtualPathException(ex.Message);
			} catch (System.Exception ex) {
				this.HandleException(ex, path);
				throw new ServerErrorException(ex.Message);
			}
		}

		////////////////////////////////////////////////////////
		private FileInfo GetFileInfo(ISession session, IFileSystemNode node, string path) {
			// The existence check comes first, so a missing path reports
			// VirtualFileNotFoundException rather than a FileInfo with no file behind it.
			if (!FileExists(session, node, path)) {
				throw new VirtualFileNotFoundException(path);
			}
			try {
				return new FileInfo(ResolveNodePath(session, node, path));
			} catch (System.ArgumentNullException ex) {
				this.HandleException(ex, path);
				throw new InvalidVirtualPathException(ex.Message);
			} catch (System.ArgumentException ex) {
				this.HandleException(ex, path);
				throw new InvalidVirtualPathException(ex.Message);
			} catch (System.UnauthorizedAccessException ex) {
				this.HandleException(ex, path);
				throw new VirtualFilePermissionException(ex.Message);
			} catch (System.IO.PathTooLongException ex) {
				this.HandleException(ex, path);
				throw new InvalidVirtualPathException(ex.Message);
			} catch (System.NotSupportedException ex) {
				this.HandleException(ex, path);
				throw new InvalidVirtualPathException(ex.Message);
			} catch (System.Exception ex) {
				this.HandleException(ex, path);
				throw new ServerErrorException(ex.Message);
			}
		}

		////////////////////////////////////////////////////////
		public override void CreateDirectory(ISession session, IFileSystemNode node, string path) {
			try {
				// Directory.CreateDirectory also creates any missing parent directories, and does
				// nothing if the directory already exists.
				System.IO.Directory.CreateDirectory(GetValidWindowsPath(session, node, path));
			} catch (System.ArgumentException ex) {
				this.HandleException(ex, path);
				throw new InvalidVirtualPathException(ex.Message);
			} catch (System.IO.PathTooLongException ex) {
				this.HandleException(ex, path);
				throw new InvalidVirtualPathException(ex.Message);
			} catch (System.IO.DirectoryNotFoundException ex) {
				this.HandleException(ex, path);
				throw new VirtualDirectoryNotFoundException(path);
			} catch (System.NotSupportedException ex) {
				this.HandleException(ex, path);
				throw new InvalidVirtualPathException(ex.Message);
			} catch (System.UnauthorizedAccessException ex) {
				this.HandleException(ex, path);
				throw new VirtualFilePermissionException(ex.Message);
			} catch (System.Exception ex) {
				this.HandleException(ex, path);
				throw new ServerErrorException(ex.Message);
			}
		}

		////////////////////////////////////////////////////////
		public override void DeleteFile(ISession session, IFileSystemNode node, string path) {
			// Checking first turns a missing file into VirtualFileNotFoundException; File.Delete
			// alone does not throw for a missing file.
			if (!FileExists(session, node, path)) {
				throw new VirtualFileNotFoundException(path);
			}
			try {
				// Any other IO failure, such as the file being locked, reaches the general catch
				// and becomes a ServerErrorException.
				System.IO.File.Delete(ResolveNodePath(session, node, path));
			} catch (System.IO.DirectoryNotFoundException ex) {
				this.HandleException(ex, path);
				throw new VirtualFileNotFoundException(path);
			} catch (System.UnauthorizedAccessException ex) {
				this.HandleException(ex, path);
				throw new VirtualFilePermissionException(ex.Message);
			} catch (System.ArgumentException ex) {
				this.HandleException(ex, path);
				throw new InvalidVirtualPathException(ex.Message);
			} catch (System.IO.PathTooLongException ex) {
				this.HandleException(ex, path);
				throw new InvalidVirtualPathException(ex.Message);
			} catch (System.Exception ex) {
				this.HandleException(ex, path);
				throw new ServerErrorException(ex.Message);
			}
		}

		////////////////////////////////////////////////////////
		public override void DeleteDirectory(ISession session, IFileSystemNode node, string path) {
			// The existence check comes first so that a missing directory gives
			// VirtualDirectoryNotFoundException before any delete is attempted.
			if (!DirectoryExists(session, node, path)) {
				throw new VirtualDirectoryNotFoundException(path);
			}
			try {
				// This overload is not recursive, so a non-empty directory raises an IOException,
				// which the general catch reports as ServerErrorException.
				System.IO.Directory.Delete(ResolveNodePath(session, node, path));
			} catch (System.IO.DirectoryNotFoundException ex) {
				this.HandleException(ex, path);
				throw new VirtualDirectoryNotFoundException(path);
			} catch (System.UnauthorizedAccessException ex) {
				this.HandleException(ex, path);
				throw new VirtualFilePermissionException(ex.Message);
			} catch (System.ArgumentException ex) {
				this.HandleException(ex, path);
				throw new InvalidVirtualPathException(ex.Message);
			} catch (System.IO.PathTooLongException ex) {
				this.HandleException(ex, path);
				throw new InvalidVirtualPathException(ex.Message);
			} catch (System.Exception ex) {
				this.HandleException(ex, path);
				throw new ServerErrorException(ex.Message);
			}
		}

		////////////////////////////////////////////////////////
		public override bool MoveFile(ISession session,
			IFileSystemNode fromNode, string fromPath,
			FileSystemAdapter toAdapter,
			IFileSystemNode toNode, string toPath) {

			// Both sides must resolve to local Windows paths, so a move to any other adapter type
			// is refused before touching the disk.
			if (!(toAdapter is WindowsAdapter)) {
				throw new IncompatibleAdapterException(
					"Files cannot be moved from a file-system adapter of type {0} to one of type {1}",
					this.GetType().FullName, toAdapter.GetType().FullName);
			}

			try {
				// Get source file path. Check source fie/dir exists
				string srcPath = this.GetValidWindowsPath(session, fromNode, fromPath);
				// Both tests run on the contained path. A source that is neither a file nor a
				// directory raises FileNotFoundException, which the catch below turns into
				// VirtualFileNotFoundException.
				bool srcFileExists = System.IO.File.Exists(srcPath);
				bool srcDirExists = System.IO.Directory.Exists(srcPath);
				if (!srcFileExists && !srcDirExists) {
					throw new FileNotFoundException(fromPath);
				}

				// Get destination file path. Check destination file/dir node
				WindowsAdapter windowsAdapter = (WindowsAdapter)toAdapter;
				// The destination is validated against the target adapter's own node root, not
				// this adapter's root.
				string destPath = windowsAdapter.GetValidWindowsPath(session, toNode, toPath);
				bool destFileExists = System.IO.File.Exists(destPath);
				bool destDirExists = System.IO.Directory.Exists(destPath);

				// Move the file/dir
				if (srcFileExists) {
					// A file moved onto an existing directory is placed inside it under its own
					// name. Otherwise destPath becomes the new name, and File.Move raises an
					// IOException if a file already exists there.
					if (!destDirExists) {
						// Rename the source file
						System.IO.File.Move(srcPath, destPath);
					} else {
						// Move the source file into the destination directory
						System.IO.File.Move(srcPath, System.IO.Path.Combine(
							destPath, System.IO.Path.GetFileName(srcPath)));
					}
				} else if (srcDirExists) {
					// Moving a directory onto an existing file is rejected explicitly rather than
					// left to Directory.Move.
					if (destFileExists) {
						throw new InvalidOperationException(
							"Cannot move a directory ({0}) to a file ({1})", srcPath, destPath);
					}
					System.IO.Directory.Move(srcPath, destPath);
				}

				// Success always returns true; every failure is reported by an exception instead.
				return true;
			} catch (ArgumentException ex) {
				this.HandleException(ex, fromPath);
				throw new InvalidVirtualPathException(ex.Message);
			} catch (System.IO.PathTooLongException ex) {
				this.HandleException(ex, fromPath);
				throw new InvalidVirtualPathException(ex.Message);
			} catch (NotSupportedException ex) {
				this.HandleException(ex, fromPath);
				throw new InvalidVirtualPathException(ex.Message);
			} catch (System.IO.FileNotFoundException ex) {
				this.HandleException(ex, fromPath);
				throw new VirtualFileNotFoundException(ex.Message);
			} catch (System.IO.DirectoryNotFoundException ex) {
				this.HandleException(ex, fromPath);
				throw new VirtualDirectoryNotFoundException(ex.Message);
			} catch (UnauthorizedAccessException ex) {
				this.HandleException(ex, fromPath);
				throw new VirtualFilePermissionException(ex.Message);
			} catch (System.IO.IOException ex) {
				this.HandleException(ex, fromPath);
				throw new VirtualFileIOException(ex.Message);
			}
		}

		////////////////////////////////////////////////////////
		public override bool CopyFile(ISession session,
			IFileSystemNode fromNode, string fromPath,
			FileSystemAdapter toAdapter,
			IFileSystemNode toNode, string toPath) {

			// Copying uses the same adapter-type restriction and path resolution as MoveFile.
			if (!(toAdapter is WindowsAdapter)) {
				throw new IncompatibleAdapterException(
					"Files cannot be copied from a file-system adapter of type {0} to one of type {1}",
					this.GetType().FullName, toAdapter.GetType().FullName);
			}

			try {
				// Get source file path. Check source fie/dir exists
				string srcPath = this.GetValidWindowsPath(session, fromNode, fromPath);
				bool srcFileExists = System.IO.File.Exists(srcPath);
				bool srcDirExists = System.IO.Directory.Exists(srcPath);
				if (!srcFileExists && !srcDirExists) {
					throw new FileNotFoundException(fromPath);
				}

				// Get destination file path. Check destination file/dir node
				WindowsAdapter windowsAdapter = (WindowsAdapter)toAdapter;
				string destPath = windowsAdapter.GetValidWindowsPath(session, toNode, toPath);
				bool destFileExists = System.IO.File.Exists(destPath);
				bool destDirExists = System.IO.Directory.Exists(destPath);

				// Copy the file
				if (srcFileExists) {
					// File.Copy is called without overwrite, so an existing destination file makes
					// it throw an IOException, reported as VirtualFileIOException. A file copied
					// onto a directory lands inside it under the source name.
					if (!destDirExists) {
						// Copy the source file
						System.IO.File.Copy(srcPath, destPath);
					} else {
						// Copy the source file into the destination directory
						System.IO.File.Copy(srcPath, System.IO.Path.Combine(
							destPath, System.IO.Path.GetFileName(srcPath)));
					}
				} else if (srcDirExists) {
					// Directories are refused rather than copied, whatever the destination is.
					throw new InvalidOperationException(
						"Cannot copy a directory ({0}) recursively", srcPath, destPath);
				}

				return true;
			} catch (ArgumentException ex) {
				this.HandleException(ex, fromPath);
				throw new InvalidVirtualPathException(ex.Message);
			} catch (System.IO.PathTooLongException ex) {
				this.HandleException(ex, fromPath);
				throw new InvalidVirtualPathException(ex.Message);
			} catch (NotSupportedException ex) {
				this.HandleException(ex, fromPath);
				throw new InvalidVirtualPathException(ex.Message);
			} catch (System.IO.FileNotFoundException ex) {
				this.HandleException(ex, fromPath);
				throw new VirtualFileNotFoundException(ex.Message);
			} catch (System.IO.DirectoryNotFoundException ex) {
				this.HandleException(ex, fromPath);
				throw new VirtualDirectoryNotFoundException(ex.Message);
			} catch (UnauthorizedAccessException ex) {
				this.HandleException(ex, fromPath);
				throw new VirtualFilePermissionException(ex.Message);
			} catch (System.IO.IOException ex) {
				this.HandleException(ex, fromPath);
				throw new VirtualFileIOException(ex.Message);
			}
		}

		////////////////////////////////////////////////////////
		public override ISizeWatcher GetSizeWatcher(ISession session, IFileSystemNode node, string path) {

			// Path resolution happens inside the lock too, so a lookup and the insert that may
			// follow cannot interleave with another session or with a disposal.
			lock (sizeWatchers) {
				// Get the Windows path for the specified file
				string windowsPath = GetValidWindowsPath(session, node, path);

				WindowsSizeWatcher sw = null;
				// Sessions watching the same resolved file share one watcher. Only this method
				// adds entries, and it adds only WindowsSizeWatcher, so the cast holds.
				if (sizeWatchers.ContainsKey(windowsPath)) {
					sw = (WindowsSizeWatcher)sizeWatchers[windowsPath];
					log.Debug("Reusing Windows size-watcher for {0}", windowsPath);
				} else {
					// Create a size watcher for the file
					sizeWatchers[windowsPath] = sw =
						new WindowsSizeWatcher(((ISessionContext)session).LogTag, windowsPath);
					log.Debug("Created Windows size-watcher for {0}", windowsPath);
					// The disposal hook removes the entry again, so a later request for the same
					// path creates a fresh watcher instead of returning a disposed one.
					sw.AddDisposed(new EventHandler(OnSizeWatcherDisposed));
				}

				return sw;
			}
		}

		////////////////////////////////////////////////////////
		private void OnSizeWatcherDisposed(object sender, EventArgs e) {
			// Takes the same lock as GetSizeWatcher, so removal cannot race with a lookup or
			// insert.
			lock (sizeWatchers) {
				string windowsPath = ((WindowsSizeWatcher)sender).Path;
				log.Debug("Disposed of Windows size-watcher for {0}", windowsPath);
				// Removes by the watcher's own Path, which is the key it was stored under. Remove
				// simply returns false if the entry is already gone.
				sizeWatchers.Remove(windowsPath);
			}
		}
	}
}
