using System;
using System.IO;
using System.Runtime.CompilerServices;
using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Util.Debug;
using System.Security.AccessControl;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Util;
using VirtualFiles;
using SessionContracts;
using Users;


namespace EnterpriseDT.Net.FtpServer.FileSystem.Windows
{
	/// <summary>
	/// Virtual file system supporting virtual filenames and directories mapped to folders on the platform on
	/// which the server runs.
	/// <para>
	/// The FolderAdapter supports variable substitution in order to implement user or
	/// session-specfic home-folders.
	/// 
	/// <b>variable substitution</b>
	/// The following variables are replaced in the configured folder path:
	/// %UserName%              The username the client logged in with - CASE SENSITIVE
	/// %DomainName%            The domain of the user
	/// %UserNameHash%          Hash of the username
	/// %UserIDHash%            Hash of the user's ID
	/// %HomeBaseFolder%        The default home path of the session
	/// %ExternalHomeFolder%    The external home path of the session
	/// %SiteID%                The ID of the site
	/// The option ?%AutoCreate% after the path creates the folder if it doesn't exist.
	/// </para>
	/// </summary>
	public class FolderAdapter : WindowsArchiveAdapter, IPlugIn, IDisposable
	{
		private Logger logger;

		#region Constructor

		[MethodImpl(MethodImplOptions.NoInlining)]
		public FolderAdapter()
		{
			this.logger = Logger.GetLogger("FolderAdapter");
		}

		#endregion

		/// <summary>
		/// Returns the actual path of the file-system file for the specified virtual path and session.
		/// </summary>
		/// <param name="session">The user of the virtual file-system</param>
		/// <param name="virtualPath">The virtual path.</param>
		/// <returns>The native path of the file-system file.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override string ResolveNodePath(ISession session, IFileSystemNode node, string virtualPath)
		{
			// Separators are converted first so that the rooted-path test and Path.Combine see
			// host separators.
			virtualPath = virtualPath.Replace(VirtualFile.GetSeparatorChar(), System.IO.Path.DirectorySeparatorChar);
			string path = GetNodeConfiguration(session, node, virtualPath);
			// A rooted virtual path must be refused. Path.Combine returns its second argument
			// unchanged when that argument is rooted, which would drop the configured folder.
			if ((virtualPath.Length > 0) && System.IO.Path.IsPathRooted(virtualPath))
			{
				throw new ArgumentException("Invalid folder-name: " + virtualPath, "virtualPath");
			}
			// Placeholders are replaced only when the configured path contains "%", and the
			// matching is case-sensitive.
			if (path.Contains("%"))
			{
				FtpUser user = ((ISessionContext)session).User;
				path = path.Replace("%UserName%", session.UserName);
				path = path.Replace("%UserNameHash%", user.GetUserNameHash().ToString());
				path = path.Replace("%UserIDHash%", user.GetUserIdHash().ToString());
				path = path.Replace("%DomainName%", session.DomainName);
				path = path.Replace("%HomeBaseFolder%", session.DefaultHomePath);
				path = path.Replace("%ExternalHomeFolder%", session.ExtHomePath);
				path = path.Replace("%SiteID%", session.SiteID.ToString());
			}

			if (path.Contains("?"))
			{
				// Everything after the first "?" is a list of options separated by "&". It is
				// always cut from the path, and options other than "%AutoCreate%" are ignored.
				int i = path.IndexOf("?");
				if (i >= 0)
				{
					string s = path.Substring(i + 1);
					path = path.Substring(0, i);
					foreach (string optional in s.Split('&'))
					{
						switch (optional)
						{
							case "%AutoCreate%":
								{
									// A relative folder would be created relative to the process's
									// current directory, so it is refused.
									if (!Path.IsPathRooted(path))
										throw new InvalidVirtualPathException("Path configured for folder, {0}, is not absolute: {1}", node.GetPath(session), path);

									DirectoryInfo f = new DirectoryInfo(path);
									// Only a missing folder is created and given rights. An
									// existing one is left as it is.
									if (!f.Exists)
									{
										// Creation happens inside the impersonation scope of the
										// current context, so it runs under that identity.
										using (ContextScopeFactory.GetInstance().CreateScope())
										{
											CreateDirectory(path);
											//ensure that the specific account has access to the directory
											if (session.IsWindowsUser)
											{
												try
												{
													// A failure to grant the access rule is only logged.
													// The folder stays created and resolution continues.
													AccessRuleHelper.AddDirectorySecurity(path, session.UserName,
														FileSystemRights.FullControl, AccessControlType.Allow, true);
												}
												catch (Exception e)
												{
													//unable to set ACE
													logger.Error("Could not add ACE for path {0} for user {1}", e, path, session.UserName);
												}
											}
										}
									}
								}
								break;
						}
					}
				}
			}
			
			return System.IO.Path.Combine(path, virtualPath);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CreateDirectory(string path)
		{
			logger.Debug("CreateDirectory(" + path + ")");
			// Missing parents are created first, one level per call, up to the first existing
			// ancestor. A missing drive root stops this with DirectoryNotFoundException before
			// anything is created, and an existing folder returns at once.
			DirectoryInfo d = new DirectoryInfo(path);
			if (d.Exists)
				return;

			else if (!d.Root.Exists)
				throw new DirectoryNotFoundException("Drive not found: " + d.Root.Name);
			else if (!d.Parent.Exists)
			{
				logger.Debug("Parent doesn't exist - creating");
				CreateDirectory(d.Parent.FullName);
			}

			d.Create();
		}
	}
}
