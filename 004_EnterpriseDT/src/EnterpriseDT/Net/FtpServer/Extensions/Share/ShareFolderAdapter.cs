/*
 * Maps virtual paths to real files for a share folder, falling back to share links when no
 * ordinary file or directory exists at the path. ResolveShare checks the ordinary path first.
 * Otherwise it decrypts the link into a user hash and an item hash, and looks the item up in the
 * per-user index files under the site's share folder. It then checks the share, the owning user
 * and the expiry before returning the path. Read-only permission and the exists checks all depend
 * on that resolution, and GetShareUserCount reuses the same user-hash scheme.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Serialization;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Net.FtpServer.FileSystem.Windows;
using EnterpriseDT.Util.Debug;

namespace EnterpriseDT.Net.FtpServer.Extensions.Share
{
	public class ShareFolderAdapter : FolderAdapter
	{
		private static Logger Log;
		private IObjectProvider _extInfo;
		private List<Thread> _adminCommandThreads;

		public ShareFolderAdapter()
			: base()
		{
			_adminCommandThreads = new List<Thread>();
		}

		static ShareFolderAdapter()
		{
			Log = Logger.GetLogger("ShareFolderAdapter");
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Initialize(IPlugInInfo info)
		{
			base.Initialize(info);
			// Server and Session read from this provider on every access, so they only work after
			// Initialize has run.
			_extInfo = info.ObjectProvider;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Dispose()
		{ }

		internal Server Server
		{
			get { return (Server)_extInfo.GetObject("server"); }
		}

		internal SessionContracts.ISessionContext Session
		{
			get { return (SessionContracts.ISessionContext)_extInfo.GetObject("session"); }
		}

		private bool SharingEnabled
		{
			get { return Session.Site.Configuration.IsSharingEnabled(); }
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool FileExists(ISession session, IFileSystemNode node, string path)
		{
			try
			{
				// Unresolvable share links surface as VirtualFileNotFoundException, which is
				// turned into false here so a bad link reads as a missing file.
				return base.FileExists(session, node, path);
			}
			catch (VirtualFileNotFoundException)
			{
				return false;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool DirectoryExists(ISession session, IFileSystemNode node, string path)
		{
			try
			{
				return base.DirectoryExists(session, node, path);
			}
			catch (VirtualFileNotFoundException)
			{
				return false;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal override string ResolveNodePath(ISession session, IFileSystemNode node, string virtualPath)
		{
			// ResolveShare leaves result null when no directory matches, so null is reported as
			// not found.
			string result = null;
			ItemWrapper wrapper = null;
			ResolveShare(session, node, virtualPath, ref result, ref wrapper);
			if (result == null)
			{
				throw new VirtualFileNotFoundException(virtualPath);
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void ResolveShare(ISession session, IFileSystemNode node, string virtualPath, ref string fsPath, ref ItemWrapper shareInfo)
		{
			// Share extension must be enabled on this site
			VerifyShareExtensionEnabled();

			// Get the typical file system path for comparison
			string defaultFSPath = base.ResolveNodePath(session, node, virtualPath);

			// A real file or directory at the ordinary path wins over any share link, and errors
			// from the existence check are ignored so that link lookup can proceed.
			try
			{
				if (Directory.Exists(defaultFSPath) || File.Exists(defaultFSPath))
				{
					fsPath = defaultFSPath;
					return;
				}
			}
			catch { }

			// A path already supplied by the caller in fsPath is kept and link lookup is skipped.
			if (fsPath != null)
			{
				return;
			}

			// Attempt to resolve through the file-sharing service
			uint userHash;
			int nameHash;
			try
			{
				// Any failure here, such as bad base64 or too few decrypted bytes, means the text
				// is not a valid link.
				DeserializeLinkData(virtualPath, out userHash, out nameHash);
			}
			catch (Exception)
			{
				// Invalid link
				throw new VirtualFileNotFoundException(virtualPath);
			}

			// The adapter root, reached with an empty virtual path, holds the Sites tree that
			// contains the share indexes.
			string hashDir = base.ResolveNodePath(session, node, "");
			if (Directory.Exists(hashDir))
			{
				string siteDir = GetSiteShareFolderPath(session, hashDir);
				if (!Directory.Exists(siteDir))
				{
					return;
				}

				// The match is a substring match on the decimal hash. For example, hash 123
				// matches "123 (a)" and also "91234 (b)", and the first directory whose index
				// holds the item wins.
				string[] userDirs = Directory.GetDirectories(siteDir, "*" + userHash + "*");
				foreach (string userDir in userDirs)
				{
					string shareDir = Path.Combine(siteDir, userDir);
					string indexStorePath = Path.Combine(shareDir, "index.json");
					ShareIndexing.ShareIndex store = new ShareIndexing.ShareIndex(session, indexStorePath);

					// Look-up this item through the store
					ItemWrapper itemWrapper = store.FindById(nameHash);
					if (itemWrapper != null)
					{
						string resolvedFSPath = Path.Combine(shareDir, itemWrapper.FilePath);

						// This file is no longer shared
						if (!itemWrapper.Shares.Shares().Enabled)
						{
							throw new VirtualFileNotFoundException("Stopped attempt to access share of unshared file - path={0}", resolvedFSPath);
						}

						Dictionary<uint, ConfigDataSet.UserRow> userDic = CreateUserDictionary(Server.Config);
						ConfigDataSet.UserRow userRow;
						if (!userDic.TryGetValue(userHash, out userRow))
						{
							throw new VirtualFileNotFoundException("Stopped attempt to access share of unknown user - path={0}", resolvedFSPath);
						}
						else
						{
							if (!userRow.Enabled)
							{
								throw new VirtualFileNotFoundException("Stopped attempt to access share of disabled user {0} - path={1}", userRow.UserName, resolvedFSPath);
							}

							if (!userRow.SharingEnabled)
							{
								throw new VirtualFileNotFoundException("Stopped attempt to access share of user with sharing disabled {0} - path={1}", userRow.UserName, resolvedFSPath);
							}
						}

						if (itemWrapper.IsExpired)
						{
							// The format arguments are swapped on purpose: {1} is the local expiry
							// time and {0} is the path. Expiry throws a distinct exception type
							// from the not-found cases.
							throw new VirtualFileExpiredException("Share expired on {1} - path={0}", resolvedFSPath, itemWrapper.ExpiryDateUTC.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss"));
						}

						shareInfo = itemWrapper;
						fsPath = resolvedFSPath;
						return;
					}
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static string GetSiteShareFolderPath(ISession session, string path)
		{
			string sitesPath = Path.Combine(path, "Sites");
			// The folder layout is <path>/Sites/<SiteID>, so each site keeps its share folders
			// apart.
			string siteDir = Path.Combine(sitesPath, session.SiteID.ToString());
			return siteDir;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static int GetShareUserCount(ISession session, ConfigDataSet config)
		{
			int count = 0;
			// Only user hashes found as share directories on disk are counted, and each must map
			// to a user who is enabled and has sharing enabled.
			Dictionary<uint, string> shareUserDic = LoadShareUserHashes(session, config);
			Dictionary<uint, ConfigDataSet.UserRow> userDic = CreateUserDictionary(config);

			foreach (uint hash in shareUserDic.Keys)
			{
				ConfigDataSet.UserRow userRow;
				if (userDic.TryGetValue(hash, out userRow) && userRow.Enabled && userRow.SharingEnabled)
				{
					++count;
				}
			}
			return count;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static Dictionary<uint, ConfigDataSet.UserRow> CreateUserDictionary(ConfigDataSet configDataSet)
		{
			Dictionary<uint, ConfigDataSet.UserRow> userIdDictionary = new Dictionary<uint, ConfigDataSet.UserRow>();
			foreach (ConfigDataSet.UserRow user in configDataSet.User)
			{
				// Users are keyed by the unsigned hash of their ID, the same value a link carries;
				// if two IDs hash alike, the later row replaces the earlier one.
				userIdDictionary[(uint)user.UserID.GetHashCode()] = user;
			}
			return userIdDictionary;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static Dictionary<uint, string> LoadShareUserHashes(ISession session, ConfigDataSet configDataSet)
		{
			ConfigDataSet.NodeRow shareFolderRow = configDataSet.Node.FindByNodeID(SystemGuids.ShareFolder);
			string id = shareFolderRow.Configuration;
			// Directory names look like "12345 (docs)" or "12345-678 (docs)". Only the leading
			// number, 12345, is used as the user hash.
			Regex shareRegex = new Regex(@"(?<idHash>[0-9]+)(\-(?<nameHash>[0-9]+))? \(.*\)");
			Dictionary<uint, string> dic = new Dictionary<uint, string>();
			string idDir = GetSiteShareFolderPath(session, id);
			if (!Directory.Exists(idDir))
			{
				// A missing site folder is created, so a new site yields an empty dictionary
				// rather than an error.
				DirectoryChecker.CreateDirectory(idDir);
			}
			foreach (string userDir in Directory.GetDirectories(idDir))
			{
				string dirName = Path.GetFileName(userDir);
				Match match = shareRegex.Match(dirName);
				if (match.Success)
				{
					string idHashString = match.Groups["idHash"].Captures[0].Value;
					try
					{
						// A number too large for uint, such as "99999999999", throws; the error is
						// logged and that directory is skipped.
						uint idHash = uint.Parse(idHashString);
						dic[idHash] = Path.Combine(id, userDir);
					}
					catch (Exception ex)
					{
						Log.Error(ex);
					}
				}
			}
			return dic;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override EffectivePermissions GetPermissions(ISession session, IFileSystemNode node, string path)
		{
			try
			{
				// Any path that resolves, whether ordinary or a valid link, gets read-only access;
				// everything else gets no access.
				ResolveNodePath(session, node, path);
				return new EffectivePermissions(PermissionBits.FileRead);
			}
			catch (VirtualFileNotFoundException)
			{
				return new EffectivePermissions(PermissionBits.None);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static void DeserializeLinkData(string path, out uint userHash, out int nameHash)
		{
			// Pad any missing '=' at the end
			for (; path.Length % 4 != 0; path += "=")
			{ }

			// Link text uses '-' in place of '/', and a '+' that was URL-decoded to a space is
			// restored.
			path = path.Replace("-", "/").Replace(" ", "+");
			byte[] raw = Convert.FromBase64String(path);
			byte[] unprotected = Encryption.StringEncryptor.TripleDesDecrypt(raw);
			// The first four decrypted bytes give the user hash, and the next four give the item
			// id used with FindById.
			userHash = BitConverter.ToUInt32(unprotected, 0);
			nameHash = BitConverter.ToInt32(unprotected, 4);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void VerifyShareExtensionEnabled()
		{
			if (!SharingEnabled)
			{
				throw new ConfigException("File-sharing is not enabled on this site.");
			}
		}
	}
}
