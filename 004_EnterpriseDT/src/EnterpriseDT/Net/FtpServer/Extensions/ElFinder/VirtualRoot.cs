/*
 * Wraps an existing virtual directory as an elFinder root for one session, taking its alias from
 * the directory name and setting fixed thumbnail values. Absolute paths get the root's full path
 * prefixed only for home-root sessions.
 */
using EnterpriseDT.Net.FtpServer.Core;

namespace EnterpriseDT.Net.FtpServer.Extensions.ElFinder
{
	using System;
	using global::System.Runtime.CompilerServices;
	using VirtualFiles;

	public class VirtualRoot : Root
	{
		private VirtualFile _rootDirectory;

		private ISession _session;

		internal VirtualFile Directory
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._rootDirectory;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetDirectoryPath()
		{
			return this._rootDirectory.GetFullPath();
		}

		internal string Name
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._rootDirectory.Name;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal VirtualRoot(ISession session, VirtualFile directory, string url)
		{
			if (directory == null)
			{
				throw new ArgumentNullException("directory", "Root directory can not be null");
			}
			// The existence check uses the session passed in, so a missing directory fails
			// construction with ArgumentException before any field is set.
			if (!directory.Exists(session))
			{
				throw new ArgumentException("Root directory must exist", "directory");
			}
			this._session = session;
			base._alias = directory.Name;
			this._rootDirectory = directory;
			base._tmbPath = ".thumbnails";
			base._tmbSize = 48;
			base._tmbBgColor = "#ff0000";
			// A null url becomes an empty string, shared by both the thumbnail url and the base
			// url.
			string text = url ?? string.Empty;
			base._tmbUrl = text;
			base._url = text;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetAbsolutePath(string path)
		{
			// Outside a home root the path is already absolute and is returned unchanged.
			if (!this._session.IsHomeRoot)
			{
				return path;
			}
			return VirtualFile.Combine(this._rootDirectory.GetFullPath(), path);
		}
	}
}
