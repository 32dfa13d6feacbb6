/*
 * FolderAdapter turns a virtual path into a path under a configured Windows folder, filling in the
 * session's user-name and domain macros, and refuses any result that resolves outside that folder.
 * FolderAdapterEditor and NetworkFolderAdapterEditor let an administrator set a node's folder
 * through a dialog. When a node has no configuration yet, they also name it from the chosen path.
 * Each editor reports whether the configured path changes from user to user.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using EnterpriseDT.Util;
using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Net.FtpServer.Admin;
using EnterpriseDT.Net.FtpServer.Core;
using Plugins;

namespace EnterpriseDT.Net.FtpServer.FileSystem.Windows
{
    public class FolderAdapter : WindowsAdapter, IPlugIn
    {
        protected override string GetWindowsPath(ISession session, FileSystemNode node, string virtualPath)
        {
            // Virtual separators become Windows ones first, so that Path.Combine and the full-path
            // resolution below see a single separator style.
            virtualPath = virtualPath.Replace(VirtualPath.SeparatorChar, Path.DirectorySeparatorChar);
            string nodeConfig = node.Configuration;
            // Macro replacement is skipped entirely when the configuration holds no percent sign.
            if (nodeConfig.Contains("%"))
            {
                nodeConfig = nodeConfig.Replace(MacroConstants.MacroNames.USERNAME, session.UserNameWithoutDomain);
                nodeConfig = nodeConfig.Replace(MacroConstants.MacroNames.DOMAIN, session.DomainName);
            }
            string windowsPath = Path.Combine(nodeConfig, virtualPath);
            // The check runs after macro substitution and combining, so ".." segments in the
            // virtual path are caught. For example, folder "C:\ftp" with virtual "../x" resolves
            // to "C:\x" and throws.
            if (!IsWithinFolder(nodeConfig, windowsPath))
            {
                throw new InvalidVirtualPathException("{0} is outside the folder", virtualPath);
            }
            return windowsPath;
        }

        /// <summary>
        /// Both paths are fully resolved and stripped of trailing separators before comparing,
        /// without regard to case. An empty string stands for the current directory. A prefix only
        /// counts when it is followed by a separator, so "C:\ftp2" is not inside "C:\ftp".
        /// </summary>
        private static bool IsWithinFolder(string folder, string path)
        {
            string basePath = Path.GetFullPath(folder.Length > 0 ? folder : ".")
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string fullPath = Path.GetFullPath(path.Length > 0 ? path : ".")
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return string.Equals(fullPath, basePath, StringComparison.OrdinalIgnoreCase)
                || fullPath.StartsWith(basePath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }
    }

    public class FolderAdapterEditor : IPlugIn, IWindowsAdaptorEditor, IConfigurablePlugin
    {
        private IObjectProvider objectProvider;

        /// <summary>
        /// Matches a bare drive root such as "D:" or "D:\", and only with an upper-case letter.
        /// Path.GetFileName returns an empty name for a root, so such paths get a name like
        /// "D-drive" instead.
        /// </summary>
        private static Regex driveRoot = new Regex(@"^[A-Z]:\\?$");

		#region IPlugIn Members
        public void Initialize(IObjectProvider objectProvider, EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.PlugInRow plugInRow)
		{
            this.objectProvider = objectProvider;
		}

		public void Dispose()
		{
		}		
		#endregion

		#region IWindowsAdaptorEditor members
		public bool IsUserConfigurable
		{
			get
			{
				return true;
			}
		}

		public bool IsUserDependent(FileSystemNode node)
		{
			// A path that holds the user-name or domain macro resolves to a different folder
			// for each user.
			return node.Configuration != null
				&& (node.Configuration.Contains(MacroConstants.MacroNames.USERNAME)
					|| node.Configuration.Contains(MacroConstants.MacroNames.DOMAIN));
		}

		public bool ShowConfigDialog(IWin32Window parent, FileSystemNode node)
		{
			// Initialize must have run first, since the dialog's remote-access object comes from
			// the stored objectProvider.
			FolderConfigDialog form = new FolderConfigDialog((IRemoteAccess)objectProvider.GetObject("remoteaccess"));

			if (node.Configuration != null)
			{
				form.SetPath(node.Configuration);
			}

			if (form.ShowDialog(parent) == DialogResult.OK)
			{
				// A name is derived only for a node without configuration, so editing an existing
				// node keeps its current name.
				if (node.Configuration == null)
				{
					if (!driveRoot.IsMatch(form.GetPath()))
					{
						node.Name = Path.GetFileName(form.GetPath());
					}
					else
					{
						node.Name = form.GetPath()[0] + "-drive";
					}
				}

				node.Configuration = form.GetPath();

				return true;
			}

			return false;
		}

		public string GetNodeConfigDescription(FileSystemNode node)
		{
			return node.Configuration;
		}
		#endregion
	}

    public class NetworkFolderAdapterEditor : IPlugIn, IWindowsAdaptorEditor, IConfigurablePlugin
    {
        #region IPlugIn Members
        public void Initialize(IObjectProvider objectProvider, EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.PlugInRow plugInRow)
        {
        }

        public void Dispose()
        {
        }
        #endregion

        #region IWindowsAdaptorEditor members
        public bool IsUserConfigurable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The path is user-dependent as soon as any one of the home-directory substitutes appears
        /// in it.
        /// </summary>
        public bool IsUserDependent(FileSystemNode node)
        {
            if (node.Configuration != null)
            {
                foreach (string possible in MacroConstants.MacroNames.HOME_DIR_SUBSTITUTES)
                {
                    if (node.Configuration.Contains(possible))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool ShowConfigDialog(IWin32Window parent, FileSystemNode node)
        {
            NetworkFolderForm form = new NetworkFolderForm();

            if (node.Configuration != null)
            {
                form.Path = node.Configuration;
            }
            else
            {
                form.Path = "";
            }

            if (form.ShowDialog(parent) == DialogResult.OK)
            {
                if (node.Configuration == null)
                {
                    // The name becomes the text after the last backslash, so "\\server\share"
                    // gives "share". A path without a backslash leaves the node's name unchanged.
                    if (form.Path.Contains("\\"))
                    {
                        node.Name = form.Path.Substring(form.Path.LastIndexOf('\\') + 1);
                    }
                }

                node.Configuration = form.Path;

                return true;
            }

            return false;
        }

        public string GetNodeConfigDescription(FileSystemNode node)
        {
            return node.Configuration;
        }
        #endregion

        
    }
}
