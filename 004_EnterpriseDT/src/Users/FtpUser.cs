using System;
using System.Collections.Generic;
using System.Data;
using System.Security.Principal;
using BandwidthControl;
using EnterpriseDT.Net.FtpServer.Auth;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Util.Debug;
using Platforms;
using UserGroups;

namespace Users
{
    /// <summary>
    /// A user of the configuration (its User row) as a session logs in with it: the protocols it
    /// may use, its sites and home folders, its groups, its password and its limits.
    /// </summary>
    internal class FtpUser
    {
        private static Logger log = Logger.GetLogger("User");

        private ConfigDataSet.UserRow userRow;
        private Guid userID;
        private BandwidthLimiter uploadLimiter;
        private BandwidthLimiter downloadLimiter;
        private List<string> addedGroups = new List<string>();
        // what a connection throttles by when the user has no limit: it never waits
        private static readonly BandwidthLimiter Unlimited = new BandwidthLimiter(0);

        internal FtpUser(ConfigDataSet.UserRow userRow)
        {
            this.userRow = userRow;
            this.userID = userRow.UserID;
            if (!userRow.IsQuotaSpeedUploadNull() && userRow.QuotaSpeedUpload > 0)
                uploadLimiter = new BandwidthLimiter(userRow.QuotaSpeedUpload);
            if (!userRow.IsQuotaSpeedDownloadNull() && userRow.QuotaSpeedDownload > 0)
                downloadLimiter = new BandwidthLimiter(userRow.QuotaSpeedDownload);
        }

        internal ConfigDataSet.UserRow UserRow
        {
            get { return userRow; }
        }

        public Guid UserID
        {
            get { return userID; }
        }

        public string UserName
        {
            get { return userRow.UserName; }
        }

        public string FullName
        {
            get { return userRow.IsFullNameNull() ? null : userRow.FullName; }
        }

        public string Email
        {
            get { return userRow.IsEmailNull() ? null : userRow.Email; }
        }

        public bool Enabled
        {
            get { return userRow.Enabled; }
        }

        /// <summary>
        /// When the account expires; DateTime.MaxValue when it never does.
        /// </summary>
        public DateTime ExpiryDate
        {
            get { return userRow.IsExpiryDateNull() ? DateTime.MaxValue : userRow.ExpiryDate; }
        }

        public bool FTPEnabled
        {
            get { return userRow.FTPEnabled; }
        }

        public bool FTPSEnabled
        {
            get { return userRow.FTPSEnabled; }
        }

        public bool HTTPEnabled
        {
            get { return userRow.HTTPEnabled; }
        }

        public bool HTTPSEnabled
        {
            get { return userRow.HTTPSEnabled; }
        }

        public bool SFTPEnabled
        {
            get { return userRow.SFTPEnabled; }
        }

        public bool SCPEnabled
        {
            get { return userRow.SCPEnabled; }
        }

        public bool SSHTerminalEnabled
        {
            get { return userRow.SSHTerminalEnabled; }
        }

        public bool SSHForwardingEnabled
        {
            get { return userRow.SSHForwardingEnabled; }
        }

        public bool JSSEnabled
        {
            get { return userRow.JSSEnabled; }
        }

        public bool SharingEnabled
        {
            get { return userRow.SharingEnabled; }
        }

        /// <summary>
        /// The user's own SSH shell, or null for the standard one.
        /// </summary>
        public string SSHTerminalShell
        {
            get { return userRow.IsSSHTerminalShellNull() ? null : userRow.SSHTerminalShell; }
        }

        /// <summary>
        /// How the user may log in over SSH; all ways when the row names none.
        /// </summary>
        public EnterpriseDT.Net.Ssh.SSHAuthenticationType GetAuthenticationTypes()
        {
            return userRow.IsSSHAuthTypesNull() ? EnterpriseDT.Net.Ssh.SSHAuthenticationType.All : (EnterpriseDT.Net.Ssh.SSHAuthenticationType)userRow.SSHAuthTypes;
        }

        /// <summary>
        /// Whether the user must choose a new password at the next login (set by an authenticator
        /// that says so).
        /// </summary>
        public bool MustChangePassword { get; set; }

        /// <summary>
        /// The user's SSH public keys of an algorithm ("ssh-rsa AAAA..." lines in its row).
        /// </summary>
        public EnterpriseDT.Net.Ssh.Tallelio.PKI.PublicKey[] GetPublicKeys(EnterpriseDT.Net.Ssh.Tallelio.SSHC.PublicKeyAlgorithm algorithm)
        {
            bool rsa = algorithm == EnterpriseDT.Net.Ssh.Tallelio.SSHC.PublicKeyAlgorithm.RSA;
            if (rsa ? userRow.IsSSHPublicKeyRSANull() : userRow.IsSSHPublicKeyDSANull())
                return new EnterpriseDT.Net.Ssh.Tallelio.PKI.PublicKey[0];
            return new EnterpriseDT.Net.Ftp.Ssh.PublicKeyFactory().ParsePublicKeys(rsa ? userRow.SSHPublicKeyRSA : userRow.SSHPublicKeyDSA);
        }

        public string PasswordHash
        {
            get { return userRow.IsPasswordHashNull() ? null : userRow.PasswordHash; }
        }

        /// <summary>
        /// Whether the user's row has been deleted from the configuration since the user was
        /// loaded.
        /// </summary>
        public bool IsDeleted
        {
            get { return userRow.RowState == DataRowState.Deleted || userRow.RowState == DataRowState.Detached; }
        }

        /// <summary>
        /// Who checks the user's password: the server (SERVER), Windows (WINDOWS) or nobody (NONE).
        /// </summary>
        public PlatformKind GetPlatform()
        {
            return PlatformKind.FromId(userRow.IsAuthenticationTypeIDNull() ? null : userRow.AuthenticationTypeID);
        }

        public bool IsWindowsUser()
        {
            return GetPlatform() == PlatformKind.WINDOWS;
        }

        public bool IsPasswordRequired()
        {
            return GetPlatform() != PlatformKind.NONE;
        }

        /// <summary>
        /// The key the site counts the user's connections by.
        /// </summary>
        public string GetKey()
        {
            return UserName;
        }

        public uint GetUserNameHash()
        {
            return (uint)UserName.GetHashCode();
        }

        public uint GetUserIdHash()
        {
            return (uint)UserID.GetHashCode();
        }

        /// <summary>
        /// The user's storage quota in bytes; 0 when the user has none.
        /// </summary>
        public long QuotaStorage
        {
            get { return userRow.IsQuotaStorageNull() ? 0 : userRow.QuotaStorage; }
        }

        public bool HasUploadLimit()
        {
            return uploadLimiter != null;
        }

        public BandwidthLimiter GetUploadLimiter()
        {
            return uploadLimiter ?? Unlimited;
        }

        public bool HasDownloadLimit()
        {
            return downloadLimiter != null;
        }

        public BandwidthLimiter GetDownloadLimiter()
        {
            return downloadLimiter ?? Unlimited;
        }

        /// <summary>
        /// The user's assignment to the site (its SiteUser row); null when the user is not
        /// assigned to it.
        /// </summary>
        internal ConfigDataSet.SiteUserRow GetSiteUserRow(Site site)
        {
            ConfigDataSet ds = (ConfigDataSet)userRow.Table.DataSet;
            return ds.SiteUser.FindBySiteIDUserID(site.SiteID, UserID);
        }

        /// <summary>
        /// Whether the user is assigned to the site and enabled on it.
        /// </summary>
        public bool IsAvailableToSite(Site site)
        {
            ConfigDataSet.SiteUserRow row = GetSiteUserRow(site);
            return row != null && row.Enabled;
        }

        /// <summary>
        /// The ID of the user's home folder on the site; Guid.Empty when it has none.
        /// </summary>
        public Guid GetHomeNodeID(Site site)
        {
            ConfigDataSet.SiteUserRow row = GetSiteUserRow(site);
            if (row == null || row.IsNodeIDNull())
                return Guid.Empty;
            return row.NodeID;
        }

        public bool IsMemberOf(Guid groupID)
        {
            ConfigDataSet ds = (ConfigDataSet)userRow.Table.DataSet;
            if (ds.Membership.FindByUserIDGroupID(UserID, groupID) != null)
                return true;
            ConfigDataSet.GroupRow group = ds.Group.FindByGroupID(groupID);
            return group != null && !group.IsNameNull() && addedGroups.Contains(group.Name);
        }

        /// <summary>
        /// Makes the user a member of the named groups for this login (as an authenticator names
        /// them for a user it knows).
        /// </summary>
        internal void AddGroups(IEnumerable<string> names)
        {
            foreach (string name in names)
            {
                if (!addedGroups.Contains(name))
                    addedGroups.Add(name);
            }
        }

        public bool IsMemberOfGroup(GroupItem group)
        {
            return IsMemberOf(group.GroupID);
        }

        /// <summary>
        /// The names of the user's groups.
        /// </summary>
        public string[] Groups
        {
            get
            {
                List<string> names = new List<string>();
                foreach (ConfigDataSet.MembershipRow membership in userRow.GetMembershipRows())
                    names.Add(membership.GroupRow.Name);
                foreach (string name in addedGroups)
                {
                    if (!names.Contains(name))
                        names.Add(name);
                }
                return names.ToArray();
            }
        }

        /// <summary>
        /// Checks the password: a Windows user's with Windows (its identity is returned), any
        /// other user's against the stored hash (null is returned). Throws when it is wrong.
        /// </summary>
        public WindowsIdentity Authenticate(string password)
        {
            PlatformKind platform = GetPlatform();
            if (platform == PlatformKind.NONE)
                return null;
            if (platform == PlatformKind.WINDOWS)
            {
                string domain = ".";
                string name = UserName;
                int i = name.IndexOf('\\');
                if (i >= 0)
                {
                    domain = name.Substring(0, i);
                    name = name.Substring(i + 1);
                }
                log.Debug("Searching domain {0} for user {1}", domain, name);
                return Impersonation.WindowsImpersonator.GetWindowsIdentity(domain, name, password);
            }
            if (!SaltedMd5PasswordCreator.VerifyHash(PasswordHash, UserID.ToString(), password))
                throw new ServerException("Incorrect password");
            return null;
        }

        public override string ToString()
        {
            return UserName;
        }
    }
}
