/*
 * Exposes a single file as if it were a folder holding only that file, on top of FolderAdapter.
 * Every path is first checked against the node's own file name, and valid names are turned into a
 * full disk path by ResolveNodePath. Read operations, and opening a write stream on the existing
 * file, first confirm through FileExists that the path names that file and then hand the call to
 * the base adapter. Creating or deleting directories, deleting, copying and moving all throw a
 * permission exception. Listing the node with "" or "/" yields just the file's own entry.
 */
using System;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Config;
using System.Security;
using System.Security.Principal;
using System.IO;

namespace EnterpriseDT.Net.FtpServer.FileSystem.Windows
{
	/// <summary>
	/// An adapter for individual files
	/// </summary>
	public class FileAdapter : FolderAdapter
	{
		//----------------------------------------------------------------------
		/// <summary>
		/// Returns the full file path for the specified session (user) and 
		/// path (folder ignored)
		/// </summary>
		internal override string ResolveNodePath(ISession session, 
			IFileSystemNode node, string path)
		{
			// Only four forms of path reach the file: "" or "/" for the containing folder, the bare
			// file name, or that name with a leading slash; anything else is not found.
			var actualPath = base.ResolveNodePath(session, node, "");
			// Calling the base with an empty path gives the node's own full path, e.g.
			// "C:\data\report.txt", so fileName becomes "report.txt".
			string fileName = Path.GetFileName(actualPath);
			if (path != "" && path != "/" && path != fileName && path != "/" + fileName) {
				throw new VirtualFileNotFoundException(path);
			}
			// Dropping the leading slash makes "/report.txt" relative, so it can be combined with
			// the containing directory below.
			if (path.StartsWith("/")) {
				path = path.Substring(1);
			}
			if (path != null && path.Length > 0 && Path.IsPathRooted(path)) {
				throw new ArgumentException("Invalid folder-name: " + path, "path");
			}
			// After the check above, path is either "" or the file name, so the result is the
			// containing directory, e.g. "C:\data", or the file, e.g. "C:\data\report.txt".
			return Path.Combine(Path.GetDirectoryName(actualPath), path);
		}

		//----------------------------------------------------------------------
		public override void CreateDirectory(ISession session, 
			IFileSystemNode node, string path)
		{
			throw new VirtualFilePermissionException("Cannot create directory");
		}

		//----------------------------------------------------------------------
		public override void DeleteFile(ISession session, 
			IFileSystemNode node, string path)
		{
			throw new VirtualFilePermissionException("Cannot delete file");
		}

		//----------------------------------------------------------------------
		public override void DeleteDirectory(ISession session, 
			IFileSystemNode node, string path)
		{
			throw new VirtualFilePermissionException("Cannot delete directory");
		}
        
		//----------------------------------------------------------------------
		public override bool DirectoryExists(ISession session, 
			IFileSystemNode node, string path)
		{
			// Only the node's root counts as a directory, and it resolves to the folder that holds
			// the file; any other name is not a directory here.
			return (path == "/" || path == "")
				&& Directory.Exists(ResolveNodePath(session, node, path)); 
		}

		//----------------------------------------------------------------------
		public override bool FileExists(ISession session, 
			IFileSystemNode node, string path)
		{
			// ResolveNodePath throws VirtualFileNotFoundException for names other than the four
			// accepted forms, so unknown names surface as that exception rather than as false.
			string pathToFile = ResolveNodePath(session, node, path);
			var fileName = Path.GetFileName(pathToFile);
			// This rejects "" and "/", which resolve to the containing folder: for "C:\data" the
			// name is "data", which does not match.
			if (path != fileName && path != "/" + fileName) {
				return false;
			}
			return File.Exists(pathToFile);
		}

		//----------------------------------------------------------------------
		public override VirtualFileInfo[] GetFileInfos(ISession session, 
			IFileSystemNode node, string path, string pattern)
		{
			string pathToFile = ResolveNodePath(session, node, path);
			// An unknown name has already thrown in ResolveNodePath; the file's own name gets here
			// and fails, so only the root can be listed.
			if (!DirectoryExists(session, node, path)) {
				throw new VirtualDirectoryNotFoundException(path);
			}
			// The whole containing folder is listed with the caller's pattern, and then just the
			// entry for this file is kept. If the pattern excludes the file, the result is an
			// empty array.
			VirtualFileInfo[] infos = base.GetFileInfos(session, node, "", pattern);
			foreach (VirtualFileInfo i in infos) {
				if (i.Name == Path.GetFileName(base.ResolveNodePath(session, node, ""))) {
					return new VirtualFileInfo[] { i };
				}
			}
			return new VirtualFileInfo[0];
		}

		//----------------------------------------------------------------------
		public override long GetFileLength(ISession session, 
			IFileSystemNode node, string path)
		{
			// The same guard precedes every delegated call below: only the file name, with or
			// without a leading slash, reaches the base adapter, and the root paths are reported
			// as not found.
			if (!FileExists(session, node, path)) {
				throw new VirtualFileNotFoundException(path);
			}
			return base.GetFileLength(session, node, path);
		}

		//----------------------------------------------------------------------
		public override DateTime GetModifiedTime(ISession session, 
			IFileSystemNode node, string path)
		{
			if (!FileExists(session, node, path)) {
				throw new VirtualFileNotFoundException(path);
			}
			return base.GetModifiedTime(session, node, path);
		}

		//----------------------------------------------------------------------
		public override Stream GetReadStream(ISession session, 
			IFileSystemNode node, string path)
		{
			if (!FileExists(session, node, path)) {
				throw new VirtualFileNotFoundException(path);
			}
			return base.GetReadStream(session, node, path);
		}

		//----------------------------------------------------------------------
		public override Stream GetWriteStream(ISession session, 
			IFileSystemNode node, string path, VirtualFileMode mode)
		{
			if (!FileExists(session, node, path)) {
				throw new VirtualFileNotFoundException(path);
			}
			return base.GetWriteStream(session, node, path, mode);
		}

		//----------------------------------------------------------------------
		public override void SetModifiedTime(ISession session, 
			IFileSystemNode node, string path, DateTime dateTime)
		{
			if (!FileExists(session, node, path)) {
				throw new VirtualFileNotFoundException(path);
			}
			base.SetModifiedTime(session, node, path, dateTime);
		}

		//----------------------------------------------------------------------
		public override bool IsFileLengthKnown(ISession session, 
			IFileSystemNode node, string path)
		{
			if (!FileExists(session, node, path)) {
				throw new VirtualFileNotFoundException(path);
			}
			return base.IsFileLengthKnown(session, node, path);
		}

		//----------------------------------------------------------------------
		public override bool CopyFile(ISession session, 
			IFileSystemNode fromNode, string fromPath, 
			FileSystemAdapter toAdapter, IFileSystemNode toNode, string toPath)
		{
			// Copying and moving both throw whatever the target adapter is, so the exposed file
			// cannot be duplicated or relocated through this node.
			throw new VirtualFilePermissionException("Cannot copy file");
		}

		//----------------------------------------------------------------------
		public override bool MoveFile(ISession session, 
			IFileSystemNode fromNode, string fromPath, 
			FileSystemAdapter toAdapter, IFileSystemNode toNode, string toPath)
		{
			throw new VirtualFilePermissionException("Cannot move file");
		}
	}
}
