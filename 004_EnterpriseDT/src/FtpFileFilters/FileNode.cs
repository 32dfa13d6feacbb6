using System;

using EnterpriseDT.Net.FtpServer.FileSystem;

namespace FtpFileFilters
{
	/// <summary>
	/// Represents a directory listing entry within a directory list.
	/// </summary>
	internal class FileNode
	{
		private FileNode					 parent;
		private EnterpriseDT.Net.FtpServer.FileSystem.VirtualFileInfo fileInfo;
		private System.Collections.Generic.List<FileNode> children;
		private bool									isWildcard;

		/// <summary>
		/// Create a new instance of <see cref="FileNode" />.
		/// </summary>
		/// <param name="info">File object represented</param>
		/// <param name="parent">Parent entry</param>
		internal FileNode(EnterpriseDT.Net.FtpServer.FileSystem.VirtualFileInfo info, FileNode parent) 
		{
			fileInfo = info;
			this.parent = parent;
			// The flag is computed once here, so renaming the file info later does not update it.
			isWildcard = HasWildcards(info);
			
		}

		/// <summary>
		/// Determines whether specified directory list item has any wildchars
		/// </summary>
		/// <param name="info">VirtualFileInfo</param>
		/// <returns>whether has wildchars</returns>
		private bool HasWildcards(EnterpriseDT.Net.FtpServer.FileSystem.VirtualFileInfo info)
		{
			// Any '*' or '?' anywhere in the name counts, e.g. "a?.txt".
			if (info.Name.IndexOf( '*' ) >= 0 || info.Name.IndexOf( '?' ) >= 0)
			{
				return true;
			}

			int index = 0;
			
			// A brace pair counts only when '}' appears at or after the first '{', so "a}{b" is
			// not a wildcard but "a{b}" is.
			if ((index = info.Name.IndexOf( '{' )) >= 0 && info.Name.IndexOf( '}', index ) >= 0)
			{
				return true;
			}

			// Same ordering rule for brackets: "x[1]" is a wildcard, "x]1[" is not.
			if ((index = info.Name.IndexOf( '[' )) >= 0 && info.Name.IndexOf( ']', index ) >= 0)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Whether matched as a wildchar
		/// </summary>
		internal bool IsWildcard() { return isWildcard; }

		/// <summary>
		/// Actual file or directory
		/// </summary>
		internal EnterpriseDT.Net.FtpServer.FileSystem.VirtualFileInfo FileInfo() { return fileInfo; }

		/// <summary>
		/// Items parent
		/// </summary>
		internal FileNode Parent() { return parent; }

		/// <summary>
		/// Child items
		/// </summary>
		internal System.Collections.Generic.List<FileNode> Children()
		{
			// Returns null until SetChildren has been called.
			return children;
		}

		/// <summary>
		/// Child items
		/// </summary>
		internal void SetChildren(System.Collections.Generic.List<FileNode> children)
		{
			// Stores the caller's list itself, so later changes to that list show through
			// Children().
			this.children = children;
		}

	}
}
