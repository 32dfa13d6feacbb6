/*
 * Exposes JSON-RPC methods that let the session's user register files in a per-user share index,
 * turn link sharing on or off with an expiry, list entries and remove them. Index-based calls go
 * through GetShareIndex. It first checks the edition, site and user sharing flags, then finds or
 * creates the user's "Shares" folder and opens its index.json. GetItem rejects paths that leave
 * the share folder before it finds or adds an entry, and calls that change an entry stamp its
 * modified time and save the index. A ShareApiException becomes a JsonRpcError that keeps its
 * numeric code, and any other exception is wrapped whole.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Util;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Util.Json;
using ShareIndexing;

namespace EnterpriseDT.Net.FtpServer.Extensions.Share
{
	public class ShareAPI : PlugIn
	{
		public const int ERROR_SHARING_UNAVAILABLE = 101;

		public const int ERROR_SHARING_DISABLE_SITE = 102;

		public const int ERROR_SHARING_DISABLE_USER = 103;

		public const int ERROR_SHARE_INDEX_CORRUPT = 104;

		public const int ERROR_SHARE_LICENSE_LIMIT_REACHED = 105;

		public const int ERROR_NON_FATAL = 1000;

		/// <summary>
		/// RemoveFile returns this code, written there as the literal 1001, when the index throws
		/// FileNotFoundException.
		/// </summary>
		public const int ERROR_FILE_NOT_FOUND = 1001;

		/// <summary>
		/// ShareFile and ChangeSharing apply a 30-day expiry, written there as a literal, when no
		/// usable expiry is supplied.
		/// </summary>
		public const int DEFAULT_EXPIRY_DAYS = 30;

		public const string DATE_FORMAT = "yyyy-MM-dd HH:mm:ss";

		private Logger log;

		private IObjectProvider objectProvider;

		/// <summary>
		/// Server and Session read from this provider on every access, so they only work once
		/// Initialize has stored it.
		/// </summary>
		public override void Initialize(IPlugInInfo info)
		{
			objectProvider = info.ObjectProvider;
		}

		public override void Dispose()
		{
		}

		internal Server Server
		{
			get
			{
				return (Server)objectProvider.GetObject("server");
			}
		}

		/// <summary>
		/// Fetched from the provider on each access rather than cached, so every call uses whatever
		/// session the provider currently returns.
		/// </summary>
		internal SessionContracts.ISessionContext Session
		{
			get
			{
				return (SessionContracts.ISessionContext)objectProvider.GetObject("session");
			}
		}

		/// <summary>
		/// Returns the fixed API version only after CheckSharingAvailable passes; otherwise the
		/// client gets error 101, 102 or 103.
		/// </summary>
		public JsonRpcResponse ShareApiVersion(string clientVersion)
		{
			try
			{
				CheckSharingAvailable();
				log.Debug("Client version: " + clientVersion);
				return new JsonRpcResult("1.1.0");
			}
			catch (ShareApiException ex)
			{
				log.Error(ex);
				return new JsonRpcError(ex.Code, ex.Message);
			}
			catch (Exception e)
			{
				log.Error(e);
				return new JsonRpcError(e);
			}
		}

		/// <summary>
		/// Runs no sharing checks and returns the current UTC time in the same pattern as
		/// DATE_FORMAT.
		/// </summary>
		public JsonRpcResponse GetServerTime()
		{
			return new JsonRpcResult(DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"));
		}

		/// <summary>
		/// Creates or finds the index entry without enabling sharing; a negative expectedFileSize
		/// keeps whatever size is already stored.
		/// </summary>
		public JsonRpcResponse AddFile(string filePath, long expectedFileSize)
		{
			try
			{
				ShareIndex shareIndex = GetShareIndex(Session);
				ItemWrapper itemWrapper = GetItem(filePath, shareIndex, true);
				if (expectedFileSize >= 0)
				{
					itemWrapper.ExpectedFileSize = expectedFileSize;
				}
				itemWrapper.ModifiedDateUTC = DateTime.UtcNow;
				shareIndex.Save(Session);
				return new JsonRpcResult(itemWrapper.SharePath);
			}
			catch (ShareApiException ex)
			{
				log.Error(ex);
				return new JsonRpcError(ex.Code, ex.Message);
			}
			catch (Exception e)
			{
				log.Error(e);
				return new JsonRpcError(e);
			}
		}

		/// <summary>
		/// DateTime.MinValue means "use the default expiry" and -1 means "leave the expected size
		/// unchanged".
		/// </summary>
		public JsonRpcResponse ShareFile(string filePath)
		{
			return ShareFile(filePath, DateTime.MinValue, -1);
		}

		public JsonRpcResponse ShareFile(string filePath, long expectedFileSize)
		{
			return ShareFile(filePath, DateTime.MinValue, expectedFileSize);
		}

		public JsonRpcResponse ShareFile(string filePath, DateTime expiryDateUTC)
		{
			return ShareFile(filePath, expiryDateUTC, -1L);
		}

		public JsonRpcResponse ShareFile(string filePath, DateTime expiryDateUTC, long expectedFileSize)
		{
			try
			{
				ShareIndex shareIndex = GetShareIndex(Session);
				ItemWrapper itemWrapper = GetItem(filePath, shareIndex, true);
				if (expectedFileSize >= 0)
				{
					itemWrapper.ExpectedFileSize = expectedFileSize;
				}
				// Every call resets the expiry: MinValue gives now plus 30 days, and any other
				// value is stored as given, even one in the past.
				itemWrapper.ExpiryDateUTC = ((expiryDateUTC != DateTime.MinValue) ? expiryDateUTC : DateTime.UtcNow.AddDays(30.0));
				itemWrapper.Shares.Shares().Enabled = true;
				itemWrapper.ModifiedDateUTC = DateTime.UtcNow;
				shareIndex.Save(Session);
				return new JsonRpcResult(itemWrapper.SharePath);
			}
			catch (ShareApiException ex)
			{
				log.Error(ex);
				return new JsonRpcError(ex.Code, ex.Message);
			}
			catch (Exception e)
			{
				log.Error(e);
				return new JsonRpcError(e);
			}
		}

		/// <summary>
		/// A null expiry keeps the stored one, unless an expired item is being enabled again.
		/// </summary>
		public JsonRpcResponse ChangeSharing(string filePath, bool enableLinkSharing)
		{
			return ChangeSharingCore(filePath, enableLinkSharing, default(DateTime?));
		}

		public JsonRpcResponse ChangeSharing(string filePath, bool enableLinkSharing, DateTime expiryDateUtc)
		{
			return ChangeSharingCore(filePath, enableLinkSharing, expiryDateUtc);
		}

		private JsonRpcResponse ChangeSharingCore(string filePath, bool enableLinkSharing, DateTime? expiryDateUtc)
		{
			try
			{
				ShareIndex shareIndex = GetShareIndex(Session);
				ItemWrapper itemWrapper = GetItem(filePath, shareIndex, true);
				VirtualFiles.VirtualFile shareFolder = GetUserShareFolder(Session);
				// For example, an item that is already enabled and not expired, asked to enable
				// with no expiry, is returned as it is and the index is not saved. Enabling an
				// expired item always counts as a change, so its expiry gets renewed.
				bool unchanged = itemWrapper.Shares.Shares().Enabled == enableLinkSharing
					&& !(enableLinkSharing && itemWrapper.IsExpired)
					&& (!expiryDateUtc.HasValue || expiryDateUtc.Value == itemWrapper.ExpiryDateUTC);
				if (unchanged)
				{
					return new JsonRpcResult(CreateItemJson(shareFolder, itemWrapper));
				}
				// An explicit expiry wins, but MinValue counts as none. Disabling never touches
				// the expiry.
				if (expiryDateUtc.HasValue && expiryDateUtc.Value != DateTime.MinValue)
				{
					itemWrapper.ExpiryDateUTC = expiryDateUtc.Value;
				}
				else if (enableLinkSharing && itemWrapper.IsExpired)
				{
					itemWrapper.ExpiryDateUTC = DateTime.UtcNow.AddDays(30.0);
				}
				itemWrapper.Shares.Shares().Enabled = enableLinkSharing;
				itemWrapper.ModifiedDateUTC = DateTime.UtcNow;
				shareIndex.Save(Session);
				return new JsonRpcResult(CreateItemJson(shareFolder, itemWrapper));
			}
			catch (ShareApiException ex)
			{
				log.Error(ex);
				return new JsonRpcError(ex.Code, ex.Message);
			}
			catch (Exception e)
			{
				log.Error(e);
				return new JsonRpcError(e);
			}
		}

		/// <summary>
		/// Throws ArgumentNullException for a null path. It also rejects a leading "..", "/" or
		/// "\", any colon, and any segment that is exactly "..", so "a/../b" fails while "a..b/c"
		/// passes. When create is false and nothing matches, it returns null.
		/// </summary>
		private ItemWrapper GetItem(string filePath, ShareIndex shareIndex, bool create)
		{
			if (filePath == null)
			{
				throw new ArgumentNullException("filePath");
			}
			if (filePath.StartsWith("..") || filePath.StartsWith("/") || filePath.StartsWith("\\") || filePath.IndexOf(':') >= 0 || Array.IndexOf(filePath.Split('/', '\\'), "..") >= 0)
			{
				throw new ArgumentException("Shared path must be in the share folder");
			}
			ItemWrapper itemWrapper = shareIndex.FindByPath(filePath);
			if (itemWrapper == null && create)
			{
				// New entries record the global share folder's full path, the user id hash and the
				// current UTC time.
				itemWrapper = shareIndex.AddItem(GetGlobalShareFolder(Session).GetFullPath(), GetUserId(Session), filePath, DateTime.UtcNow);
			}
			return itemWrapper;
		}

		private JsonObject CreateItemJson(VirtualFiles.VirtualFile shareFolder, ItemWrapper item)
		{
			// Works on a clone so that the disk fields added below never reach the stored index.
			JsonObject jsonObject = item.JsonObject.Clone();
			VirtualFiles.VirtualFile file = shareFolder.NewChild(Session, item.FilePath);
			bool flag = file.FileExists(Session);
			// A missing file is reported as size -1 and modified time DateTime.MinValue.
			jsonObject.Add("actualFileSize", flag ? file.Length(Session) : (-1L));
			jsonObject.Add("fileModifiedDateUTC", flag ? file.GetModifiedTime(Session).ToUniversalTime() : DateTime.MinValue);
			return jsonObject;
		}

		public JsonRpcResponse ListShares()
		{
			// Passes "*" to FindByPattern; how the pattern matches is decided by ShareIndex.
			return ListShares("*");
		}

		public JsonRpcResponse ListShares(string pattern)
		{
			try
			{
				ShareIndex shareIndex = GetShareIndex(Session);
				VirtualFiles.VirtualFile shareFolder = GetUserShareFolder(Session);
				JsonArray jsonArray = new JsonArray();
				foreach (ItemWrapper item in shareIndex.FindByPattern(pattern))
				{
					jsonArray.Add(CreateItemJson(shareFolder, item));
				}
				return new JsonRpcResult(jsonArray);
			}
			catch (ShareApiException ex)
			{
				log.Error(ex);
				return new JsonRpcError(ex.Code, ex.Message);
			}
			catch (Exception e)
			{
				log.Error(e);
				return new JsonRpcError(e);
			}
		}

		[Obsolete("Obsoleted in version 1.1.  Use RemoveFile", false)]
		public JsonRpcResponse RemoveShare(string filePath)
		{
			return RemoveFile(filePath);
		}

		/// <summary>
		/// FileNotFoundException thrown during removal or saving is mapped to code 1001 together
		/// with the requested path.
		/// </summary>
		public JsonRpcResponse RemoveFile(string filePath)
		{
			try
			{
				ShareIndex shareIndex = GetShareIndex(Session);
				shareIndex.RemoveByPath(filePath);
				shareIndex.Save(Session);
				return new JsonRpcResult();
			}
			catch (FileNotFoundException e)
			{
				log.Error(e);
				return new JsonRpcError(1001, "File not found: " + filePath);
			}
			catch (ShareApiException ex)
			{
				log.Error(ex);
				return new JsonRpcError(ex.Code, ex.Message);
			}
			catch (Exception e2)
			{
				log.Error(e2);
				return new JsonRpcError(e2);
			}
		}

		/// <summary>
		/// Runs no edition, site or user checks. The user path is the relative name "Shares" with a
		/// trailing separator, not a full path.
		/// </summary>
		public JsonRpcResponse GetShareDirectoryPaths()
		{
			try
			{
				JsonObject jsonObject = new JsonObject();
				jsonObject["globalShareDirectoryPath"] = GetGlobalShareFolder(Session).GetFullPath();
				jsonObject["userShareDirectoryPath"] = PathUtil.EnsureTrailingSeparator("Shares");
				return new JsonRpcResult(jsonObject);
			}
			catch (ShareApiException ex)
			{
				log.Error(ex);
				return new JsonRpcError(ex.Code, ex.Message);
			}
			catch (Exception e)
			{
				log.Error(e);
				return new JsonRpcError(e);
			}
		}

		/// <summary>
		/// The checks run in this order: edition, then site, then user. The first one that fails
		/// throws with 101, 102 or 103.
		/// </summary>
		private void CheckSharingAvailable()
		{
			if (Session.Site.Server.Config.ConfigEdition < EnterpriseDT.Util.License.Edition.System)
			{
				throw new ShareApiException(101, "File-sharing is not supported by this version.");
			}
			if (!Session.Site.Configuration.IsSharingEnabled())
			{
				throw new ShareApiException(102, "File-sharing is not enabled on this site.");
			}
			if (!Session.User.SharingEnabled)
			{
				throw new ShareApiException(103, "File-sharing is not enabled for this user.");
			}
		}

		/// <summary>
		/// Resolving the user folder may create it, which includes the license check. A new
		/// ShareIndex is built from index.json on every call.
		/// </summary>
		internal ShareIndex GetShareIndex(SessionContracts.ISessionContext session)
		{
			CheckSharingAvailable();
			VirtualFiles.VirtualFile shareFolder = GetUserShareFolder(session);
			string file = Path.Combine(shareFolder.GetRealPath(session), "index.json");
			return new ShareIndex(session, file);
		}

		/// <summary>
		/// Only reached when a user's share folder is first mapped, so existing users are
		/// unaffected. With a limit of 1 and one user already counted, 1 &gt;= 1 and the next new
		/// user gets 105.
		/// </summary>
		private void CheckShareLicenseLimit()
		{
			int num = ShareFolderAdapter.GetShareUserCount(Session, Server.Config);
			if (num >= GetShareLicenseCount())
			{
				throw new ShareApiException(105, "File-sharing license count limit reached");
			}
		}

		/// <summary>
		/// Falls back to a limit of 1 when no license validator can be created.
		/// </summary>
		private int GetShareLicenseCount()
		{
			if (Server.Config.MachineServerRow.CreateLicenseValidator(null) != null)
			{
				return Server.Config.MachineServerRow.CreateLicenseValidator(null).MaxLinkBoxUsers();
			}
			return 1;
		}

		/// <summary>
		/// A lookup failure in the virtual file system is logged and rethrown with a clearer
		/// message. The folder must also exist on disk.
		/// </summary>
		private VirtualFiles.VirtualFile GetGlobalShareFolder(SessionContracts.ISessionContext session)
		{
			VirtualFiles.VirtualFile shareFolder;
			try
			{
				shareFolder = Server.GetVirtualFileSystem().GetFile(session, SystemGuids.ShareFolder, null);
			}
			catch (ServerErrorException e)
			{
				log.Error(e);
				throw new ServerErrorException("Global share folder does not exist in the virtual file-system.");
			}
			if (!shareFolder.DirectoryExists(session))
			{
				throw new ServerErrorException("Global share folder does not exist on disk.");
			}
			return shareFolder;
		}

		private VirtualFiles.VirtualFile GetUserShareFolder(SessionContracts.ISessionContext session)
		{
			// "Shares" under the home directory; it may not be mapped yet.
			VirtualFiles.VirtualFile shareFolder = session.HomeDirectory.NewChild(session, "Shares");
			using (ContextScopeFactory.GetInstance().CreateScope())
			{
				// On first use the folder is mapped as a network macro folder under
				// GlobalShare\Sites\%SiteID%\%UserIDHash%-%UserNameHash% (%UserName%). Before
				// that, the license limit is checked.
				if (!shareFolder.IsVirtualFolder())
				{
					CheckShareLicenseLimit();
					string text = GetGlobalShareFolder(session).GetRealPath(session);
					string path = Path.Combine(text, "Sites");
					string path2 = string.Format("{0}\\{1}-{2} ({3})", "%SiteID%", "%UserIDHash%", "%UserNameHash%", "%UserName%");
					string path3 = Path.Combine(path, path2);
					new global::FtpServer.FolderAdmin.FolderAdministrator(Server, session).AddNetworkMacroFolder(shareFolder.FullPath, path3, session.UserName, null);
					// Fetched again because the earlier object was built before the mapping
					// existed.
					shareFolder = Server.GetVirtualFileSystem().GetFile(session, shareFolder.FullPath);
					if (session.User.IsWindowsUser())
					{
						EnterpriseDT.Net.FtpServer.FileSystem.Windows.AccessRuleHelper.AddDirectorySecurity(shareFolder.GetRealPath(session), session.User.UserName, FileSystemRights.FullControl, AccessControlType.Allow, true);
					}
					// Saves the new folder mapping without waiting for the commit to finish.
					Server.ConfigStore.CommitAsync(true);
				}
				else if (!shareFolder.DirectoryExists(session))
				{
					shareFolder.CreateDirectory(session);
					if (session.User.IsWindowsUser())
					{
						EnterpriseDT.Net.FtpServer.FileSystem.Windows.AccessRuleHelper.AddDirectorySecurity(shareFolder.GetRealPath(session), session.User.UserName, FileSystemRights.FullControl, AccessControlType.Allow, true);
					}
				}
			}
			return shareFolder;
		}

		/// <summary>
		/// Anonymous sessions use the user name hash instead of the user id hash.
		/// </summary>
		private static uint GetUserId(SessionContracts.ISessionContext session)
		{
			if (!session.IsAnonymous)
			{
				return session.User.GetUserIdHash();
			}
			return session.User.GetUserNameHash();
		}

		public ShareAPI()
		{
			// Every catch block in this class logs through this logger.
			log = Logger.GetLogger("ShareAPI");
		}
	}
}
