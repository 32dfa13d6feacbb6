using System.IO;
using EnterpriseDT.Net.FtpServer.Admin;

namespace EnterpriseDT.Net.FtpServer.FileSystem.Windows
{
    /// <summary>
    /// Creates the local folders of new virtual folders (users' home folders, share folders).
    /// </summary>
    internal static class DirectoryChecker
    {
        /// <summary>
        /// Creates a folder in an existing folder. Throws DirectoryExistsException when the folder
        /// exists and DirectoryNotFoundException when its parent does not.
        /// </summary>
        internal static void CreateDirectory(string path)
        {
            DirectoryInfo directory = new DirectoryInfo(path);
            if (directory.Exists)
                throw new DirectoryExistsException("Directory already exists: " + path);
            if (directory.Parent != null && !directory.Parent.Exists)
                throw new DirectoryNotFoundException("Folder not found: " + directory.Parent.FullName);
            directory.Create();
        }
    }
}
