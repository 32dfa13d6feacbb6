using System;
using System.IO;
using System.Security;

using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Config;

namespace EnterpriseDT.Net.FtpServer.FileSystem.Windows 
{
	/// <summary>
	/// Provides a file-system adapter whose path is based on a 
	/// file-system path held on the local Windows PC or in 
	/// a network UNC path. This class intentianally does not have a
	/// mount wizard or node editor because subclasses have different
	/// ways of specifying the path (such as the SpecialFolderAdapter
	/// which has a drop-down list of choices whilst NetworkFolderAdapter
	/// accepts a free-form text path).
	/// </summary>
	public abstract class WindowsAdapter : FileSystemAdapter 
	{
		/// <summary>
		/// Called to obtain the base path of this adapter in windows. This allows all
		/// of the windows specific file-system stuff to be implemented within this
		/// single class and such that subclasses digest any particular account-specific
		/// path issues. Typically this is done using Windows environment variables
		/// such as %USERNAME% to customize based on the user's account logon - or
		/// in the SpecialFolderAdapter case, by using paths such as My Documents and
		/// conditioning for the user's profile.
		/// </summary>
		/// <param name="session">session to use to resolve variables and determine
		/// if the user is a windows account</param>
		/// <param name="node">the node representing this mount as controlled
		/// by the FTP server's virtual file-system</param>
		/// <param name="virtualPath">the virtual file-system path under the adapter's
		/// base path for which to return the Windows equivalent</param>
		/// <returns>the real file-system corollary of this adapter's base path
		/// for the user's session</returns>
		protected abstract string GetWindowsPath(ISession session, FileSystemNode node, string virtualPath);

		/// <summary>
		/// Returns a new instance of this class.
		/// </summary>
		public WindowsAdapter() : base(true) {}

		/// <summary>
		/// Returns true if the named file exists. PRECONDITION: path is relative to the
		/// given node and well formed (not dot files, etc)
		/// </summary>
		/// <param name="session">the session about to perform the operation</param>
		/// <param name="node">the node the session is using</param>
		/// <param name="path">path to check for existence</param>
		/// <returns>true if the named file exists</returns>
		public override bool FileExists(ISession session, FileSystemNode node, string path) 
		{
			// All failures, including those raised by GetWindowsPath (such as a non-Windows user),
			// are reported as ServerErrorException instead of returning false.
			try 
			{
				return File.Exists(GetWindowsPath(session, node, path));
			} 
				catch (Exception e) 
			{
				throw new ServerErrorException(e, e.Message);
			}
		}

		/// <summary>
		/// Returns true if the named Directory exists. PRECONDITION: path is relative to the
		/// given node and well formed (not dot files, etc)
		/// </summary>
		/// <param name="session">the session about to perform the operation</param>
		/// <param name="node">the node the session is using</param>
		/// <param name="path">path to check for existence</param>
		/// <returns>true if the named directory exists</returns>
		public override bool DirectoryExists(ISession session, FileSystemNode node, string path) 
		{
			try 
			{
				return Directory.Exists(GetWindowsPath(session, node, path));
			} 
				catch (Exception e) 
			{
				throw new ServerErrorException(e, e.Message);
			}
		}
		
		/// <summary>
		/// Creates the appropriate stream from the given filesystem for the session
		/// </summary>
		/// <param name="session">the session creating the stream</param>
		/// <param name="node">the file-system node</param>
		/// <param name="path">the virtual path at which to create the stream</param>
		/// <param name="mode">the file-mode in which to open the file</param>
		/// <param name="access">the file access level</param>
		/// <param name="share">the file sharing mode</param>
		/// <returns></returns>
		private Stream CreateFileStream(ISession session, FileSystemNode node, string path, FileMode mode, FileAccess access, FileShare share) 
		{
			// This is declared outside the try so each catch can include the resolved path. It
			// stays null when GetWindowsPath itself throws.
			string windowsPath = null;
			
			try 
			{
				windowsPath = GetWindowsPath(session, node, path);
				FileStream stream = File.Open(windowsPath, mode, access, share);
				return stream;
			} 
				catch (UnauthorizedAccessException e) 
			{
				throw new VirtualFilePermissionException(e, ExceptionDescription(e, windowsPath, mode, access, share));
			} 
				catch (ArgumentException e) 
			{
				throw new InvalidVirtualPathException(e, ExceptionDescription(e, windowsPath, mode, access, share));
			} 
				catch (PathTooLongException e) 
			{
				throw new InvalidVirtualPathException(e, ExceptionDescription(e, windowsPath, mode, access, share));
			} 
				catch (DirectoryNotFoundException e) 
			{
				throw new VirtualDirectoryNotFoundException(e, ExceptionDescription(e, windowsPath, mode, access, share));
			} 
				catch (FileNotFoundException e) 
			{
				throw new VirtualFileNotFoundException(e, ExceptionDescription(e, windowsPath, mode, access, share));
			} 
				catch (NotSupportedException e) 
			{
				throw new InvalidVirtualPathException(e, ExceptionDescription(e, windowsPath, mode, access, share));
			} 
				catch (Exception e) 
			{
				throw new ServerErrorException(e, ExceptionDescription(e, windowsPath, mode, access, share));
			}			
		}
    
		/// <summary>
		/// Returns the exception description for this adaptor.
		/// </summary>
		/// <param name="windowsPath">the actual windows path that failed</param>
		/// <param name="mode">the mode</param>
		/// <param name="access">the access method</param>
		/// <param name="share">the shareing</param>
		/// <param name="exception">the exception that caused the description to be generated</param>
		/// <returns></returns>
		private string ExceptionDescription(Exception exception, string windowsPath, FileMode mode, FileAccess access, FileShare share) 
		{
		    return (string.Format("{0} [WindowsPath={1}, FileMode={2}, FileAccess={3}, FileShare={4}]", 
		        exception.Message, windowsPath, mode, access, share));
		}

		/// <summary>
		/// Returns a read stream for the specified path.
		/// </summary>
		/// <param name="session">the session requesting the operation</param>
		/// <param name="node">the file-system node being referenced</param>
		/// <param name="path">path relative to the node at which to get the stream</param>
		/// <returns></returns>
		public override Stream GetReadStream(ISession session, FileSystemNode node, string path) 
		{
			// FileShare.ReadWrite lets a download proceed while another session is writing the
			// same file.
			return CreateFileStream(session, node, path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
		}
		
		/// <summary>
		/// Returns a write stream for the specified path and mode
		/// </summary>
		/// <param name="session">the session requesting the operation</param>
		/// <param name="node">the file-system node being referenced</param>
		/// <param name="path">path relative to the node at which to get the stream</param>
		/// <param name="mode">the file-mode to use</param>
		/// <returns></returns>
		public override Stream GetWriteStream(ISession session, FileSystemNode node, string path, VirtualFileMode mode) 
		{
			// FileShare.Read allows concurrent readers but blocks a second writer on the same
			// file.
			return CreateFileStream(session, node, path, GetFileMode(mode), FileAccess.Write, FileShare.Read);
		}
		
		/// <summary>
		/// Determinese the .NET FileMode for a given virtual file-mode
		/// </summary>
		/// <param name="mode"></param>
		/// <returns></returns>
		private FileMode GetFileMode(VirtualFileMode mode) 
		{
			switch (mode) 
			{
				case VirtualFileMode.Create: return FileMode.Create;
				case VirtualFileMode.OpenOrCreate: return FileMode.OpenOrCreate;
				case VirtualFileMode.Append: return FileMode.Append;
				// VirtualFileMode.Open and other values are rejected because a write stream needs
				// a mode that can create or append.
				default: throw new ArgumentException("Unknown VirtualFileMode: "+mode);
			}
			
		}

		/// <summary>
		/// Gets file information for all files in the given node under the given
		/// path
		/// </summary>
		/// <param name="session">the session requesting the operation</param>
		/// <param name="node">the file-system node being browsed</param>
		/// <param name="path">path relative to the node whose content to browse</param>
		/// <param name="pattern">filter to apply to the returned list</param>
		/// <returns></returns>
		public override VirtualFileInfo[] GetFileInfos(ISession session, FileSystemNode node, string path, string pattern)
		{
			try 
			{
				//get the real file
				string windowsPath = GetWindowsPath(session, node, path);
				DirectoryInfo directory = null;

				directory = new DirectoryInfo(windowsPath);
				
				FileSystemInfo[] file_system_entries;
				// A null pattern lists every entry. A non-null pattern uses Windows wildcard
				// matching such as "*.txt".
				if (pattern == null)
					file_system_entries = directory.GetFileSystemInfos();
				else 
					file_system_entries = directory.GetFileSystemInfos(pattern);
				
				VirtualFileInfo[] infos = new VirtualFileInfo[file_system_entries.Length];
				for (int i=0; i<file_system_entries.Length; i++) 
				{
					FileSystemInfo info = file_system_entries[i];
					VirtualFileInfo node_info = new VirtualFileInfo();
					node_info.Name = info.Name;
					node_info.IsDirectory = info is DirectoryInfo;
					// Directories report a length of 0.
					node_info.Length = info is FileInfo ? ((FileInfo)info).Length : 0;
					node_info.CreationTime = info.CreationTime;
					node_info.LastWriteTime = info.LastWriteTime;
					infos[i] = node_info;
				}

				return infos;
			} 
				catch (ArgumentNullException e) 
			{
				throw new InvalidVirtualPathException(e, e.Message); // never happens, since the window path is built by us
			}
				catch (ArgumentException e) 
			{
				throw new InvalidVirtualPathException(e.Message); // should never happen since the window path is built by us
			} 
				catch (UnauthorizedAccessException e) 
			{
				throw new VirtualFilePermissionException(e, e.Message);
			} 
				catch (PathTooLongException e) 
			{
				throw new InvalidVirtualPathException(e.Message); // should never happen since the window path is built by us
			} 
				catch (DirectoryNotFoundException e) 
			{
				throw new VirtualDirectoryNotFoundException(e.Message);
			} 
				catch (SecurityException e) 
			{
				throw new VirtualFilePermissionException(e.Message);
			} 
				catch (Exception e) 
			{
				throw new ServerErrorException(e, e.Message);
			}
		}
    
		/// <summary>
		/// Returns the length of the given file.
		/// </summary>
		/// <param name="session">the session requesting the operation</param>
		/// <param name="node">the file-system node being browsed</param>
		/// <param name="path">path relative to the node whose content to browse</param>
		/// <returns>the file length</returns>
		public override long GetFileLength(ISession session, FileSystemNode node, string path)
		{
			// Only files are accepted; a directory path throws VirtualFileNotFoundException even
			// though it exists.
			return GetFileNameInfo(session, node, path).Length;
		}

		/// <summary>
		/// Returns the last-modified time of the file.
		/// </summary>
		/// <param name="session">the session requesting the operation</param>
		/// <param name="node">the file-system node being browsed</param>
		/// <param name="path">path relative to the node whose content to browse</param>
		/// <returns>the last-modified time</returns>
		public override DateTime GetModifiedTime(ISession session, FileSystemNode node, string path)
		{
			return GetFileSystemInfo(session, node, path).LastWriteTime;
		}
		
		/// <summary>
		/// Sets the last-modified time of the named file.
		/// </summary>
		/// <param name="session">the session requesting the operation</param>
		/// <param name="node">the file-system node being browsed</param>
		/// <param name="path">path relative to the node whose content to browse</param>
		/// <param name="dateTime">the new date for the last-modified time</param>
		public override void SetModifiedTime(ISession session, FileSystemNode node, string path, DateTime dateTime)
		{
			// Setting LastWriteTime writes straight to disk and works for both files and
			// directories.
			GetFileSystemInfo(session, node, path).LastWriteTime = dateTime;
		}

		/// <summary>
		/// Returns the file-system information for the given node and path.
		/// </summary>
		/// <param name="session">the session requesting the operation</param>
		/// <param name="node">the file-system node being browsed</param>
		/// <param name="path">path relative to the node whose content to browse</param>
		/// <returns>the file-system information</returns>
		private FileSystemInfo GetFileSystemInfo(ISession session, FileSystemNode node, string path) 
		{
			// determine if node exists and throw fail if not
			bool exists = FileExists(session, node, path);
			// Both checks run, so each one resolves the Windows path again. A path that is neither
			// a file nor a directory fails here before any FileSystemInfo is built.
			bool isDirectory = DirectoryExists(session, node, path);
			if (!exists  && !isDirectory) 
				throw new VirtualNotFoundException(path);
			
			// get the node in the file-system
			try 
			{
				string win32Path = GetWindowsPath(session, node, path);

				// wrap in a System.IO.FileInfo or DirectoryInfo
				if (exists)
					return new System.IO.FileInfo(win32Path);
				else
					return new System.IO.DirectoryInfo(win32Path);
			} 
				catch (ArgumentNullException e) 
			{
				throw new InvalidVirtualPathException(e, e.Message); // never happens, since the window path is built by us
			}
				catch (ArgumentException e) 
			{
				throw new InvalidVirtualPathException(e, e.Message); // should never happen since the window path is built by us
			}
				catch (UnauthorizedAccessException e) 
			{
				throw new VirtualFilePermissionException(e, e.Message);
			} 
				catch (PathTooLongException e) 
			{
				throw new InvalidVirtualPathException(e, e.Message); // should never happen since the window path is built by us
			} 
				catch (NotSupportedException e) 
			{
				throw new InvalidVirtualPathException(e, e.Message); // should never happen since the window path is built by us
			} 
				catch (Exception e) 
			{
				throw new ServerErrorException(e, e.Message);
			}
		}

		/// <summary>
		/// Returns the file-system information for the given node and path.
		/// </summary>
		/// <param name="session">the session requesting the operation</param>
		/// <param name="node">the file-system node being browsed</param>
		/// <param name="path">path relative to the node whose content to browse</param>
		/// <returns>the file-system information</returns>
		private FileInfo GetFileNameInfo(ISession session, FileSystemNode node, string path) 
		{
			// determine if node exists and throw fail if not
			if (!FileExists(session, node, path)) 
				throw new VirtualFileNotFoundException(path);
			
			// get the node in the file-system
			try 
			{
				string win32Path = GetWindowsPath(session, node, path);
				return new System.IO.FileInfo(win32Path);
			} 
				catch (ArgumentNullException e) 
			{
				throw new InvalidVirtualPathException(e, e.Message);
			}
				catch (ArgumentException e) 
			{
				throw new InvalidVirtualPathException(e, e.Message);
			}
				catch (UnauthorizedAccessException e) 
			{
				throw new VirtualFilePermissionException(e, e.Message);
			} 
				catch (PathTooLongException e) 
			{
				throw new InvalidVirtualPathException(e, e.Message);
			} 
				catch (NotSupportedException e) 
			{
				throw new InvalidVirtualPathException(e, e.Message);
			} 
				catch (Exception e) 
			{
				throw new ServerErrorException(e, e.Message);
			}
		}

		/// <summary>
		/// Creates a new directory for the specified path
		/// </summary>
		/// <param name="session">the session requesting the operation</param>
		/// <param name="node">the file-system node being accessed</param>
		/// <param name="path">path relative to the node whose content to browse</param>
		public override void CreateDirectory(ISession session, FileSystemNode node, string path)
		{
			try 
			{
				// Directory.CreateDirectory also creates any missing parents and does not fail
				// when the directory already exists.
				Directory.CreateDirectory(GetWindowsPath(session, node, path));
			} 
				catch (ArgumentException e) 
			{
				throw new InvalidVirtualPathException(e, e.Message);
			} 
				catch (PathTooLongException e) 
			{
				throw new InvalidVirtualPathException(e, e.Message);
			} 
				catch (DirectoryNotFoundException) 
			{
				throw new VirtualDirectoryNotFoundException(path);
			} 
				catch (NotSupportedException e) 
			{
				throw new InvalidVirtualPathException(e, e.Message);
			} 
				catch (UnauthorizedAccessException e) 
			{
				throw new VirtualFilePermissionException(e, e.Message);
			} 
				catch (Exception e) 
			{
				throw new ServerErrorException(e, e.Message);
			}
		}

		/// <summary>
		/// Deletes the named file.
		/// </summary>
		/// <param name="session">the session requesting the operation</param>
		/// <param name="node">the file-system node being accessed</param>
		/// <param name="path">path relative to the node whose content to browse</param>
		public override void DeleteFile(ISession session, FileSystemNode node, string path)
		{
			// The existence check runs first because File.Delete does not throw for a missing
			// file, so without it a nonexistent file would appear to be deleted successfully.
			if (!FileExists(session, node, path)) 
				throw new VirtualFileNotFoundException(path);

			try 
			{
				File.Delete(GetWindowsPath(session, node, path));
			} 
				catch (DirectoryNotFoundException) 
			{
				throw new VirtualFileNotFoundException(path);
			} 
				catch (UnauthorizedAccessException e) 
			{
				throw new VirtualFilePermissionException(e, e.Message);
			} 
				catch (ArgumentException e) 
			{
				throw new InvalidVirtualPathException(e, e.Message);
			} 
				catch (PathTooLongException e) 
			{
				throw new InvalidVirtualPathException(e, e.Message);
			} 
				catch (Exception e) 
			{
				throw new ServerErrorException(e, e.Message);
			}
		}

		/// <summary>
		/// Deletes the named file directory.
		/// </summary>
		/// <param name="session">the session requesting the operation</param>
		/// <param name="node">the file-system node being accessed</param>
		/// <param name="path">path relative to the node whose content to browse</param>
		public override void DeleteDirectory(ISession session, FileSystemNode node, string path)
		{
			if (!DirectoryExists(session, node, path)) 
				throw new VirtualDirectoryNotFoundException(path);

			try 
			{
				// Directory.Delete without the recursive flag fails on a non-empty directory; that
				// IOException ends up as ServerErrorException.
				Directory.Delete(GetWindowsPath(session, node, path));
			} 
				catch (DirectoryNotFoundException) 
			{
				throw new VirtualDirectoryNotFoundException(path);
			} 
				catch (UnauthorizedAccessException e) 
			{
				throw new VirtualFilePermissionException(e, e.Message);
			} 
				catch (ArgumentException e) 
			{
				throw new InvalidVirtualPathException(e, e.Message);
			} 
				catch (PathTooLongException e) 
			{
				throw new InvalidVirtualPathException(e, e.Message);
			} 
				catch (Exception e) 
			{
				throw new ServerErrorException(e, e.Message);
			}
		}
		
		/// <summary>
		/// Moves a file from a node in this adapter to a node in another adapter.
		/// </summary>
		/// <param name="session">the session requesting the operation</param>
		/// <param name="fromNode">the file-system node of the source</param>
		/// <param name="fromPath">the path of the source</param>
		/// <param name="toAdapter">the adapter of the destination node</param>
		/// <param name="toNode">the file-system node of the destination</param>
		/// <param name="toPath">the path of the destination</param>
		/// <returns>true if the operation succeeds</returns>
		public override bool MoveFile(ISession session, FileSystemNode fromNode, string fromPath, FileSystemAdapter toAdapter, FileSystemNode toNode, string toPath) 
		{
			// this can only work between Windows adapters
			if (!(toAdapter is WindowsAdapter))
				throw new IncompatibleAdapterException("Files cannot be moved from a file-system adapter of type {0} to one of type {1}", this.GetType().FullName, toAdapter.GetType().FullName);
			
			// get the Windows path for the source
			string fromWindowsPath = GetWindowsPath(session, fromNode, fromPath);
			// Existence is tested on the source before the destination is resolved, so a missing
			// source is reported even when the destination adapter would reject the path.
			bool fromIsFile = File.Exists(fromWindowsPath);
			bool fromIsDirectory = Directory.Exists(fromWindowsPath);
			if (!fromIsFile && !fromIsDirectory)
				throw new VirtualFileNotFoundException(fromPath);
			
			// get the Windows path for the destination
			WindowsAdapter toWindowsAdapter = (WindowsAdapter) toAdapter;
			// The destination path is resolved through the destination adapter, so its own session
			// rules apply, such as the Windows-user requirement for special folders.
			string toWindowsPath = toWindowsAdapter.GetWindowsPath(session, toNode, toPath);
			bool toIsFile = File.Exists(toWindowsPath);
			bool toIsDirectory = Directory.Exists(toWindowsPath);
			
			// move the file
			try 
			{
				// The file and directory flags were captured before the move. A change on disk in
				// between shows up as one of the exceptions caught below.
				if (fromIsFile) 
				{
					// check for file->directory move
					if (!toIsDirectory)
						File.Move(fromWindowsPath, toWindowsPath);
					else 
						// we need to preserve the source file name, so append it to the destination directory
						File.Move(fromWindowsPath, System.IO.Path.Combine(toWindowsPath, System.IO.Path.GetFileName(fromWindowsPath)));
				} 
				else if (fromIsDirectory) 
				{
					// check user has not tried to move a directory to a file
					if (toIsFile)
						throw new InvalidOperationException("Cannot move a directory ({0}) to a file ({1})", 
							fromWindowsPath, toWindowsPath);
					
					// toWindowsPath of "somewhere/foo" 
					// must result in no "somewhere/foo/bar"
					// and preserve the name "foo"
					Directory.Move(fromWindowsPath, toWindowsPath);
				}
				
				// if we got this far it must have worked
				return true; 
			} 
				catch (ArgumentException e) 
			{
				throw new InvalidVirtualPathException(e.Message);
			} 
				catch (PathTooLongException e) 
			{
				throw new InvalidVirtualPathException(e.Message);
			} 
				catch (NotSupportedException e) 
			{
				throw new InvalidVirtualPathException(e.Message);
			} 
				catch (FileNotFoundException e) 
			{
				throw new VirtualFileNotFoundException(e.Message);
			} 
				catch (DirectoryNotFoundException e) 
			{
				throw new VirtualDirectoryNotFoundException(e.Message);
			} 
				catch (UnauthorizedAccessException e) 
			{
				throw new VirtualFilePermissionException(e.Message);
			} 
				catch (IOException e) 
			{
				// IOException is caught after its subclasses FileNotFoundException,
				// DirectoryNotFoundException and PathTooLongException; moving it earlier would
				// make those catches unreachable.
				throw new VirtualFileIOException(e.Message);
			}
		}
	} 
}
