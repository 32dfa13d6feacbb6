/*
 * Maps HTTP request paths to file-system paths for a web app plug-in, both for serving files and
 * for choosing upload targets. Initialize must run first, since both mapping methods use the HTTP
 * session it takes from the plug-in's object provider. A request path is unescaped and rejected if
 * any segment is "..". It is then resolved under the session's home directory, or kept as a rooted
 * virtual path when the virtual file grants read or write to all. Upload paths reuse this mapping
 * and append a checked file name.
 */
using System;
using EnterpriseDT.Util;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Util.Debug;
using VirtualFiles;
using UserSessions;


namespace EnterpriseDT.Net.FtpServer.Http.WebApps
{
	/// <summary>
	/// A web application for serving files through Http protocol.
	/// </summary>
	public class FileServerWebApp : WebAppExtension
	{
		private Logger logger;
		private Server server;
		private Site site;
		private HttpUserSession session;

		/// <summary>
		/// Creates a new instance of <see cref="FileServerWebApp"/>.
		/// </summary>
		public FileServerWebApp()
		{
			logger = Logger.GetLogger("FileServerWebApp");
		}

		/// <summary>
		/// Initializes the plug-in instance from the specified implementation info.
		/// </summary>
		/// <param name="info">Plug-in info.</param>
		public override void Initialize(IPlugInInfo info)
		{
			base.Initialize(info);
			this.site = (Site)info.ObjectProvider.GetObject("site");
			this.server = (Server) info.ObjectProvider.GetObject("server");
			this.session = (HttpUserSession) info.ObjectProvider.GetObject("session");
		}

		/// <inheritdoc />
		public override string GetFileSystemPath(string uriPath)
		{
			// Unescaping before the ".." check means percent-encoded dots are caught too.
			string path = Uri.UnescapeDataString(uriPath);
			if (HasParentSegment(path))
			{
				throw new WebAppException("Invalid path.");
			}
			// For example, "docs/a.txt" gives rel "docs/a.txt" for joining to the home path and
			// rero "/docs/a.txt" for the virtual lookup.
			string rel = path.StartsWith("/") ? path.Substring(1) : path;
			string rero = path.StartsWith("/") ? path : "/" + path;

			// Anonymous sessions with anonymous HTTP enabled skip the permission lookup. A
			// trailing slash is kept so that directory requests stay directories.
			if (session.IsAnonymous && session.Site.HTTPConfiguration.IsAnonymousHttpEnabled())
			{
				if (path == "/")
				{
					return session.FullHomePath + "/";
				}

				path = PathUtil.Combine(session.FullHomePath, rel);
				if (rel.EndsWith("/") && !path.EndsWith("/"))
				{
					path += "/";
				}
				return path;
			}

			VirtualFile rolePath = session.GetTransport().GetFile(session, rero);
			if (session.GetFilePermissions(rolePath)[EnterpriseDT.Net.FtpServer.FileSystem.PermissionBits.AllRead] || session.GetFilePermissions(rolePath)[EnterpriseDT.Net.FtpServer.FileSystem.PermissionBits.AllWrite])
			{
				return rero;
			}

			string localhome = session.FullHomePath;

			if (path == "/")
			{
				return localhome + "/";
			}

			path = EnterpriseDT.Util.PathUtil.Combine(localhome, rel);
			if (rel.EndsWith("/"))
			{
				path = PathUtil.EnsureTrailingSeparator(path);
			}
			return path;
		}

		/// <inheritdoc />
		public override string GetUploadPath(WebAppRequest request, WebAppFileArgument fileArgument)
		{
			string path = GetFileSystemPath(request.Uri.AbsolutePath);
			VirtualFile rolePath = session.GetTransport().GetFile(session, path);
			// If all-read is granted, the virtual file's full path replaces the mapped path as the
			// upload directory.
			if (session.GetFilePermissions(rolePath)[EnterpriseDT.Net.FtpServer.FileSystem.PermissionBits.AllRead])
			{
				path = rolePath.GetFullPath();
			}
			// A null file name skips this check and goes to Combine unchanged.
			if (fileArgument.FileName != null && HasParentSegment(fileArgument.FileName))
			{
				throw new WebAppException("Invalid file name.");
			}
			return PathUtil.Combine(path, fileArgument.FileName);
		}

		private static bool HasParentSegment(string path)
		{
			// The path is split on both separators so backslash segments are checked too. Trim
			// makes " .. " count as well.
			foreach (string segment in path.Split('/', '\\'))
			{
				if (segment.Trim() == "..")
				{
					return true;
				}
			}
			return false;
		}
	}
}
