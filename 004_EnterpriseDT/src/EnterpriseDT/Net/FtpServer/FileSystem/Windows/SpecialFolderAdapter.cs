/*
 * Maps a virtual path under a special-folder node to a physical path for Windows sessions. The
 * node's configuration names a special folder, and the user's profile is loaded before that folder
 * is looked up. The requested path is joined to the folder only after a normalized check confirms
 * it stays inside it.
 */
using System;
using System.IO;

using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Utility;

namespace EnterpriseDT.Net.FtpServer.FileSystem.Windows
{
    public class SpecialFolderAdapter : WindowsArchiveAdapter, IPlugIn
    {
        #region WindowsArchiveAdapter Implementation
        internal override string ResolveNodePath(ISession session, IFileSystemNode node, string virtualPath)
        {
            // Non-Windows sessions are refused before any path work or profile loading.
            if (!session.IsWindowsUser)
            {
                throw new VirtualFilePermissionException("Only Windows users can access special folders");
            }

            // Fix path seperator
            virtualPath = virtualPath.Replace(VirtualFiles.VirtualFile.GetSeparatorChar(), Path.DirectorySeparatorChar);

            // Check there isn't attempt to access outside node
            if (virtualPath.Length > 0 && Path.IsPathRooted(virtualPath))
            {
                throw new ArgumentException("Invalid folder-name: " + virtualPath, "virtualPath");
            }

            // Based on non-config'd value, get config value for special folder
            SpecialFolder.Type defaultFolder = (SpecialFolder.Type)Enum.Parse(typeof(SpecialFolder.Type), GetNodeConfiguration(session, node, virtualPath));

            // Load Windows user profile
            session.LoadWindowsUserProfile();
            // Get physical path of default folder
            string defaultBasePath = SpecialFolder.GetFolderPath(defaultFolder);
            // An empty folder path is treated as the special folder not existing for this user.
            if (defaultBasePath == "")
            {
                throw new VirtualDirectoryNotFoundException(Environment.UserName + "-" + defaultFolder);
            }

            // Check the resolved path stays within the special folder
            string fullBasePath = Path.GetFullPath(defaultBasePath);
            string resolvedPath = Path.GetFullPath(Path.Combine(fullBasePath, virtualPath));
            // The trailing separator stops a sibling such as Documents2 from passing a prefix test
            // against Documents. For example, base C:\Users\a\Documents with virtualPath
            // ..\Desktop resolves to C:\Users\a\Desktop and is rejected.
            string basePrefix = fullBasePath.EndsWith(Path.DirectorySeparatorChar.ToString())
                ? fullBasePath
                : fullBasePath + Path.DirectorySeparatorChar;
            if (!resolvedPath.Equals(fullBasePath, StringComparison.OrdinalIgnoreCase)
                && !resolvedPath.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Invalid folder-name: " + virtualPath, "virtualPath");
            }
            
            // The unnormalized base is used for the result, while the normalized form served only
            // the containment check.
            return Path.Combine(defaultBasePath, virtualPath);
        }
        #endregion

    }
}
