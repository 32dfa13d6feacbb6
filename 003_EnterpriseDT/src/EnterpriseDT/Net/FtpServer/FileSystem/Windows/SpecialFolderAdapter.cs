using System;


namespace EnterpriseDT.Net.FtpServer.FileSystem.Windows
{
	/// <summary>
	/// Provides a file-system adapter for Windows special folders such as
	/// My Documents. Special folders are user-specific.
	/// </summary>
	public class SpecialFolderAdapter : WindowsAdapter, Core.IPlugIn
	{
		/// <summary>
		/// Returns a new instance of SpecialFolderAdapter
		/// </summary>
		public SpecialFolderAdapter() { }
		
		/// <summary>
		/// Returns the special folder identified by the given node from the virtual
		/// file-system. The Configuration property of the node is expected to hold
		/// a string value which is the name of a member of the System.Environment.SpecialFolder
		/// enumeration.
		/// </summary>
		/// <param name="node"></param>
		/// <returns></returns>
		private Environment.SpecialFolder GetSpecialFolder(FileSystemNode node)
		{
			// Enum.Parse throws ArgumentException when Configuration is empty or not a
			// SpecialFolder member name, and ArgumentNullException when it is null. The name match
			// is case-sensitive.
			return (Environment.SpecialFolder) Enum.Parse(typeof(Environment.SpecialFolder), node.Configuration);
		}

		/// <summary>
		/// Called to obtain the base path of this adapter in windows. This allows almost
		/// all of the windows specific file-system stuff to be implemented in WindowsFileSystemAdapter.
		/// Essentially this method returns the file-system path of the special folder as the base
		/// windows path, and it resolves session variables as part of this process. It also requires
		/// that the Windows account is enabled for the specified session.
		/// </summary>
		/// <param name="session">session to use to resolve variables and determine
		/// if the user is a windows account</param>
		/// <param name="node">the node representing this mount as controlled
		/// by the FTP server's virtual file-system</param>
		/// <param name="virtualPath">the path under the special folder</param>
		/// <returns>the special folder path on Windows substituted with
		/// any configured account specific variables. This is determined by the
		/// impersonated user's account, if any, or the account under which the
		/// server is running otherwise</returns>
		protected override string GetWindowsPath(EnterpriseDT.Net.FtpServer.Core.ISession session, FileSystemNode node, string virtualPath) 
		{
			// special folders and user dependent, so no windows user, no access
			if (!session.IsWindowsUser)
				throw new VirtualFilePermissionException("Only Windows users can access special folders");

			// convert slashes in the virtual path to backslashes for Windows filing-systems
			virtualPath = virtualPath.Replace(
				VirtualPath.SeparatorChar, 
				System.IO.Path.DirectorySeparatorChar);

			// get the folder enum-value comfigured on the node
			Environment.SpecialFolder folder = GetSpecialFolder(node);

			// load the base path user-profile (if not already loaded)
			session.LoadWindowsUserProfile();

			// get the path of the folder (this needs the user-profile as a base to work with)
			string basePath = Environment.GetFolderPath(folder);

			// if path is "" then the directory is not configured in windows os and we cannot continue
			if (basePath == "")
				throw new VirtualDirectoryNotFoundException(
					System.Environment.UserName+"-"+folder);

			// combine with the virtual path
			return System.IO.Path.Combine(basePath, virtualPath);
		}
	}
}
