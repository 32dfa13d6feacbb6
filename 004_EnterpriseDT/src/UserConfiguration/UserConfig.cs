using System;
using System.Collections.Generic;
using System.Data;
using EnterpriseDT.Net.Ftp.Ssh;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Net.Ssh;
using EnterpriseDT.Net.Ssh.Tallelio.PKI;
using EnterpriseDT.Util.Debug;
using MHVW4Qr4VlH84JqrhDk;
using UNYUoGj3jBE1gVVf96;
using f2Tm5BZ3rfAGCCS3XFS;
using OdWAqOZTM84AGZkPG7r;
using TsMEy9Ls7UmaI86UHG;
using GWKiGCVExokxOgqXHy;
using oRfVi0OJil0VBIuDLYu;
using u21hQvO6uM7E9SN5jhk;
using B5vAsk0KDejmTPh1Hbq;

namespace UserConfiguration
{
	/// <summary>
	/// Represents the configuration of a user.
	/// </summary>
	class UserConfig : ConfigUserBase
	{
		/// <summary>
		/// Instance logger named after the class; the only use here is the SSHAuthTypes read
		/// failure.
		/// </summary>
		private Logger log = Logger.GetLogger("UserConfig");

		/// <summary>
		/// User row being wrapped.
		/// </summary>
		protected ConfigDataSet.UserRow userRow;

		/// <summary>
		/// User's ID.
		/// </summary>
		private Guid userId;

		/// <summary>
		/// Collects statistics about file size changes so they can be stored for usage after logins.
		/// </summary>
		private static Dictionary<Guid, long> sizeStatistics = new Dictionary<Guid, long>();

		/// <summary>
		/// Synchronizes updates to size statistics.
		/// </summary>
		private object sizeLock = new object();

		/// <summary>
		/// Size watchers associated with this user
		/// </summary>
		private List<ISizeWatcher> sizeWatchers = new List<ISizeWatcher>();

		/// <summary>
		/// Contains changes in size on the server filesystem related to uploads, downloads and deletions.
		/// A positive number indicates additional size, a negative number indicates removed size.
		/// </summary>
		private Dictionary<ISizeWatcher, long> sizeChanges = new Dictionary<ISizeWatcher, long>();
		
		/// <summary>
		/// Initializes the UserConfig.
		/// </summary>
		/// <param name="row"></param>
		public UserConfig(ConfigDataSet.UserRow row)
		{
			// The row is kept by reference, so every getter reads the current row values rather
			// than a snapshot.
			userRow = row;

			// The ID is copied once so GetUserId stays usable even when the row is later deleted
			// or detached.
			userId = row.UserID;
		}
		
		/// <summary>
		/// Unique identifier of this user account.
		/// </summary>
		public Guid GetUserId()
		{
			return userId;
		}

		/// <summary>
		/// Unique user name of this user account.
		/// </summary>
		public string UserName
		{
			get { return userRow.UserName; }
		}

		/// <summary>
		/// A hash code of this account.
		/// </summary>
		public uint GetUserHash()
		{
			// The Guid hash is reinterpreted as unsigned, so a negative hash such as -1 becomes
			// 4294967295; equal IDs always give equal hashes.
			return (uint)GetUserId().GetHashCode();
		}

		/// <summary>
		/// The user's full name.
		/// </summary>
		public string GetFullName()
		{
			// Nullable columns are checked first because reading a null typed DataSet column
			// throws instead of returning null.
			if (userRow.IsFullNameNull())
			{
				return null;
			}

			return userRow.FullName;
		}

		/// <summary>
		/// The user's email address.
		/// </summary>
		public string GetEmail()
		{
			if (userRow.IsEmailNull())
			{
				return null;
			}

			return userRow.Email;
		}

		/// <summary>
		/// FTP server access permitted.
		/// </summary>
		public bool IsFtpEnabled()
		{
			return userRow.FTPEnabled;
		}

		/// <summary>
		/// FTPS (I.E. FTP over SSL) server access permitted.
		/// </summary>
		public bool IsFtpsEnabled()
		{
			return userRow.FTPSEnabled;
		}

		/// <summary>
		/// HTTP server access permitted.
		/// </summary>
		public bool IsHttpEnabled()
		{
			return userRow.HTTPEnabled;
		}

		/// <summary>
		/// HTTPS server (I.E. HTTP over SSL) access permitted.
		/// </summary>
		public bool IsHttpsEnabled()
		{
			return userRow.HTTPSEnabled;
		}

		/// <summary>
		/// SFTP server (I.E. Secure FTP) access permitted.
		/// </summary>
		public bool IsSftpEnabled()
		{
			return userRow.SFTPEnabled;
		}

		/// <summary>
		/// SCP server (I.E. Secure Copy) access permitted.
		/// </summary>
		public bool IsScpEnabled()
		{
			return userRow.SCPEnabled;
		}

		/// <summary>
		/// SSHTerminal server access permitted.
		/// </summary>
		public bool IsSshTerminalEnabled()
		{
			return userRow.SSHTerminalEnabled;
		}

		/// <summary>
		/// The custom SSHTerminal shell for this user, or null if not configured
		/// </summary>
		public string SSHTerminalShell
		{
			get
			{
				if (userRow.IsSSHTerminalShellNull())
				{
					return null;
				}

				return userRow.SSHTerminalShell;
			}
		}

		/// <summary>
		/// SSH Port forwarding allowed.
		/// </summary>
		public bool SSHForwardingEnabled
		{
			get { return userRow.SSHForwardingEnabled; }
		}

		/// <summary>
		/// JavaScript (ECMA) scripting enabled.
		/// </summary>
		public bool JSSEnabled
		{
			get { return userRow.JSSEnabled; }
		}

		/// <summary>
		/// Sharing protocol (I.E. STIP) access is permitted.
		/// </summary>
		public bool SharingEnabled
		{
			get { return userRow.SharingEnabled; }
		}

		/// <summary>
		/// True if the system user or false if normal user.
		/// </summary>
		public bool IsSystem()
		{
			return userRow.System;
		}

		/// <summary>
		/// User has a DSA public key configured.
		/// </summary>
		public bool HasSshDsaKey()
		{
			return !userRow.IsSSHPublicKeyDSANull();
		}

		/// <summary>
		/// User's DSA public keys.
		/// </summary>
		public DsaPublicKey[] GetSshDsaKeys()
		{
			try
			{
				if (userRow.IsSSHPublicKeyDSANull())
				{
					throw new ConfigException("User's DSA key has not been set");
				}

				// The DSA column may hold several keys, so the result is an array rather than one
				// key.
				PublicKey[] keys = new PublicKeyFactory().ParsePublicKeys(userRow.SSHPublicKeyDSA);

				// Convert
				DsaPublicKey[] result = new DsaPublicKey[keys.Length];
				// Array.Copy casts each element, so a key of another type in this column makes the
				// copy throw, and the catch below reports it as a parse failure.
				Array.Copy(keys, result, keys.Length);

				return result;
			}
			catch (Exception exc)
			{
				// Every failure, including the "not set" case above, is rethrown wrapped as
				// "Unable to parse DSA key", so callers should check HasSshDsaKey first.
				throw new ConfigException(exc, "Unable to parse DSA key");
			}
		}

		/// <summary>
		/// User has a RSA public key configured.
		/// </summary>
		public bool HasSshRsaKey()
		{
			return !userRow.IsSSHPublicKeyRSANull();
		}

		/// <summary>
		/// User's RSA public keys.
		/// </summary>
		public RsaPublicKey[] GetSshRsaKeys()
		{
			try
			{
				if (userRow.IsSSHPublicKeyRSANull())
				{
					throw new ConfigException("User's RSA key has not been set");
				}

				// The RSA column may hold several keys, parsed together.
				PublicKey[] keys = new PublicKeyFactory().ParsePublicKeys(userRow.SSHPublicKeyRSA);

				// Convert
				RsaPublicKey[] result = new RsaPublicKey[keys.Length];
				// Each element is cast to RsaPublicKey; a key of another type makes the copy
				// throw.
				Array.Copy(keys, result, keys.Length);

				return result;
			}
			catch (Exception exc)
			{
				// The "not set" exception is wrapped here too, so HasSshRsaKey is the way to tell
				// a missing key from a bad one.
				throw new ConfigException(exc, "Unable to parse RSA key");
			}
		}

		/// <summary>
		/// Configured SSH authentication types
		/// </summary>
		public SSHAuthenticationType GetSshAuthTypes()
		{
			try
			{
				if (userRow.IsSSHAuthTypesNull())
				{
					// A missing value means no restriction: every SSH authentication type is
					// allowed.
					return SSHAuthenticationType.All;
				}

				return (SSHAuthenticationType)userRow.SSHAuthTypes;
			}
			catch(Exception exc)
			{
				// A read or cast failure is logged and falls back to allowing all types instead of
				// failing the login.
				log.Warn("Failed to read SSHAuthTypes", exc);
				return SSHAuthenticationType.All;
			}
		}

		/// <summary>
		/// Authorization method.
		/// </summary>
		public AuthorizationType GetAuthorizationType()
		{
			return AuthorizationType.FromID(userRow.AuthorizationTypeID);
		}

		/// <summary>
		/// Authorization method is Windows.
		/// </summary>
		public bool IsWindowsAuthorization()
		{
			return GetAuthorizationType().ID == AuthorizationType.WINDOWS.ID;
		}

		/// <summary>
		/// Authentication method.
		/// </summary>
		public AuthenticationType GetAuthenticationType()
		{
			return AuthenticationType.FromID(userRow.AuthenticationTypeID);
		}

		/// <summary>
		/// Authentication method is Windows.
		/// </summary>
		public bool IsWindowsAuthentication()
		{
			 return GetAuthenticationType().ID == AuthenticationType.WINDOWS.ID;
		}

		/// <summary>
		/// Password authentication is active.
		/// </summary>
		public bool HasAuthenticationType()
		{
			// Compares by reference, unlike the ID comparisons above, so it relies on FromID
			// returning the shared NONE instance.
			return GetAuthenticationType() != AuthenticationType.NONE;
		}

		/// <summary>
		/// Name of configured authentication method
		/// </summary>
		public string AuthenticationMethod
		{
			get { return GetAuthenticationType().Name; }
		}

		/// <summary>
		/// User will be considered authenticated if true.
		/// </summary>
		public bool IsEnabled()
		{
			return userRow.Enabled;
		}

		/// <summary>
		/// Expiry date of account.
		/// </summary>
		public DateTime GetExpiryDate()
		{
			if (userRow.IsExpiryDateNull())
			{
				// No expiry date means the account never expires; MaxValue keeps date comparisons
				// valid without a null check.
				return DateTime.MaxValue;
			}

			return userRow.ExpiryDate;
		}

		/// <summary>
		/// Gets user's password hashed.
		/// </summary>
		/// <returns>one-way hashed password or null if not available</returns>
		public string GetPasswordHash()
		{
			if (userRow.IsPasswordHashNull())
			{
				return null;
			}

			return userRow.PasswordHash;
		}

		/// <summary>
		/// User has a storage quota configured.
		/// </summary>
		public bool HasQuotaStorage()
		{
			return !userRow.IsQuotaStorageNull();
		}

		/// <summary>
		/// Storage quota of user.
		/// </summary>
		public long GetQuotaStorage()
		{
			// Reads the column directly; when HasQuotaStorage is false this throws, so check it
			// first.
			return userRow.QuotaStorage;
		}

		/// <summary>
		/// User has a upload quota configured.
		/// </summary>
		public bool HasQuotaSpeedUpload()
		{
			return !userRow.IsQuotaSpeedUploadNull();
		}

		/// <summary>
		/// Upload speed quota of user.
		/// </summary>
		public long GetQuotaSpeedUpload()
		{
			// Throws on a null column; call HasQuotaSpeedUpload first.
			return userRow.QuotaSpeedUpload;
		}

		/// <summary>
		/// User has a download quota configured.
		/// </summary>
		public bool HasQuotaSpeedDownload()
		{
			return !userRow.IsQuotaSpeedDownloadNull();
		}

		/// <summary>
		/// Download speed quota of user.
		/// </summary>
		public long GetQuotaSpeedDownload()
		{
			// Throws on a null column; call HasQuotaSpeedDownload first.
			return userRow.QuotaSpeedDownload;
		}

		/// <summary>
		/// Whether this object represents a deleted user row
		/// </summary>
		public bool IsDeleted
		{
			// Both states count, because after removal or before being added the row's values
			// can't be read normally.
			get { return userRow.RowState == DataRowState.Deleted || userRow.RowState == DataRowState.Detached; }
		}

		/// <summary>
		/// Gets the user permissions
		/// </summary>
		public UserPermissions Permissions
		{
			get
			{
				if (!userRow.IsPermissionsNull())
				{
					// The stored permission value is wrapped as is; only a null column falls back
					// to the default.
					return new UserPermissions(userRow.Permissions);
				}

				// Default
				return new UserPermissions(PermissionBits.All);
			}
		}

		/// <summary>
		/// Gets all groups this user is member of.
		/// </summary>
		public string[] Groups
		{
			get
			{
				// Get all groups
				ConfigDataSet.MembershipRow[] memberships = userRow.GetMembershipRows();

				// Map to names
				List<string> groupNames = new List<string>();
				foreach (ConfigDataSet.MembershipRow memberRow in memberships)
				{
					// Each membership is resolved through its parent group row, so the order
					// follows the membership rows.
					groupNames.Add(memberRow.GroupRow.Name);
				}

				return groupNames.ToArray();
			}
		}

		/// <summary>
		/// Fired when this user account has changed.
		/// </summary>
		public event EventHandler UserChanged
		{
			// Handlers are attached to the row itself, so they fire on any column change of this
			// user row and stay attached as long as the row lives.
			add { userRow.Changed += value; }
			remove { userRow.Changed -= value; }
		}

		/// <summary>
		/// Sets user's password.
		/// </summary>
		/// <exception cref="ConfigException">User password encrypter not configured properly.</exception>
		public void SetPassword(string value)
		{
			if (value != null)
			{
				// Assigning the plain value to Password is expected to store it encrypted; null
				// clears the encrypted column instead.
				userRow.Password = value;
			}
			else
			{
				userRow.SetPasswordEncryptedNull();
			}
		}

		/// <summary>
		/// Gets user's password in cleartext.
		/// </summary>
		/// <returns>cleartext password or null if not available</returns>
		/// <exception cref="ConfigException"></exception>
		public string GetPassword(string plainValue)
		{
			if (userRow.IsPasswordEncryptedNull())
			{
				return null;
			}

			// Returns null only when nothing is stored; decryption errors come from
			// PasswordCrypto.
			return PasswordCrypto.Decrypt(userRow.PasswordEncrypted, plainValue);
		}

		/// <summary>
		/// Gets a list of all file system object assigned to this user, either explicitly or as a inherited rights
		/// object.
		/// </summary>
		public VirtualNode[] GetUserNodes(ISessionExtras context)
		{
			List<VirtualNode> childs = new List<VirtualNode>();

			// Get assigned
			foreach (ConfigDataSet.NodeRow assignedRow in userRow.GetNodeRows())
			{
				// Each assigned node is added before its inheriting sub-nodes, so a parent always
				// precedes its children; a node reached twice appears twice.
				VirtualNode parent = context.FileSystem.GetNode(context, assignedRow.NodeID);
				childs.Add(parent);

				// Get inherited
				foreach (ConfigDataSet.NodeRow childNode in assignedRow.GetInheritingSubNodes())
				{
					childs.Add(context.FileSystem.GetNode(context, childNode.NodeID));
				}
			}

			return childs.ToArray();
		}

		/// <summary>
		/// Gets the user folder on the current site of the session.
		/// </summary>
		/// <param name="context">context</param>
		/// <returns>file system object</returns>
		/// <exception cref="EnterpriseDT.Net.FtpServer.Core.ServerException">The user is not assigned / enabled on the current site</exception>
		public VirtualNode GetSiteRootNode(ISessionExtras context)
		{
			// Looks up the user by the session's current site, so the same user can have a
			// different home folder on each site.
			ConfigDataSet.SiteUserRow siteRow = context.GetSite().Server.GetConfigDataSet().SiteUser.FindBySiteIDUserID(context.GetSite().SiteID, GetUserId());

			// A missing assignment and a disabled one raise separate messages so logs show which
			// one applies.
			if (siteRow == null)
			{
				throw new ServerException("User {0} is not available on site {1}", UserName, context.GetSite().Name);
			}

			if (!siteRow.Enabled)
			{
				throw new ServerException("User {0} is not enabled on site {1}", UserName, context.GetSite().Name);
			}

			return context.FileSystem.GetNode(context, siteRow.NodeID);
		}

		/// <summary>
		/// Gets the user folder on the specified site of this user.
		/// </summary>
		/// <param name="context">context</param>
		/// <returns>file system object</returns>
		/// <exception cref="EnterpriseDT.Net.FtpServer.Core.ServerException">The user is not assigned / enabled on the specified site</exception>
		public VirtualNode GetRootNodeForSite(ISessionExtras context, Site site)
		{
			// Same checks as GetSiteRootNode, but for an explicit site instead of the session's
			// site.
			ConfigDataSet.SiteUserRow siteRow = site.Server.GetConfigDataSet().SiteUser.FindBySiteIDUserID(site.SiteID, GetUserId());

			if (siteRow == null)
			{
				throw new ServerException("User {0} is not available on site {1}", UserName, site.Name);
			}

			if (!siteRow.Enabled)
			{
				throw new ServerException("User {0} is not enabled on site {1}", UserName, site.Name);
			}

			return context.FileSystem.GetNode(context, siteRow.NodeID);
		}

		/// <summary>
		/// Gets a value indicating whether the user is assigned and enabled on the specified site
		/// </summary>
		/// <param name="site">site</param>
		/// <returns>True if available and enabled, false if not.</returns>
		public bool IsEnabledOnSite(Site site)
		{
			ConfigDataSet.SiteUserRow row = site.Server.GetConfigDataSet().SiteUser.FindBySiteIDUserID(site.SiteID, GetUserId());
			// Treats a missing assignment the same as a disabled one, without throwing.
			return row != null && row.Enabled;
		}

		/// <summary>
		/// Gets a value indicating whether this user has a membership in a group with specified ID.
		/// </summary>
		/// <param name="group">group</param>
		/// <returns>True if has membership, false if not.</returns>
		public bool IsMemberOfGroup(GroupReference group)
		{
			ConfigDataSet ds = (ConfigDataSet)userRow.Table.DataSet;
            // Looks up the membership by the (user, group) key in the dataset that owns this row.
            ConfigDataSet.MembershipRow row = ds.Membership.FindByUserIDGroupID(GetUserId(), group.GroupID);

            return row != null; 
		}

		/// <summary>
		/// Gets the textual representation.
		/// </summary>
		/// <returns>string</returns>
		public override string ToString()
		{
			return UserName;
		}
	}
}
