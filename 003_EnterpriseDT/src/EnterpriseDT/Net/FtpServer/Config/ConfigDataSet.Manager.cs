namespace EnterpriseDT.Net.FtpServer.Config {
    using System;

    public partial class ConfigDataSet {
        /// <summary>
        /// The members of a user row that the manager's user screens call.
        /// </summary>
        public partial class UserRow {
            /// <summary>
            /// Setting stores the salted hash the server checks (and, when the configuration
            /// stores passwords, a copy encrypted with the administrator's password); getting
            /// gives that copy, or null if there is none.
            /// </summary>
            public string Password {
                get {
                    if (IsPasswordEncryptedNull()) {
                        return null;
                    }
                    return ((ConfigDataSet)Table.DataSet).Decrypt(PasswordEncrypted);
                }
                set {
                    ConfigDataSet ds = (ConfigDataSet)Table.DataSet;
                    PasswordHash = EnterpriseDT.Net.FtpServer.Auth.SaltedMd5PasswordCreator.CreateHash(UserID.ToString(), value);
                    if (ds.StorePasswords) {
                        PasswordEncrypted = ds.Encrypt(value);
                    }
                    else {
                        SetPasswordEncryptedNull();
                    }
                }
            }

            /// <summary>
            /// Whether a site uses this user for anonymous logins.
            /// </summary>
            public bool IsAnonymousUser {
                get { return ((ConfigDataSet)Table.DataSet).Site.Select("AnonymousUserID = '" + UserID + "'").Length > 0; }
            }

            /// <summary>
            /// Whether a site uses this user as its default Windows user.
            /// </summary>
            public bool IsDefaultWindowsUser {
                get { return ((ConfigDataSet)Table.DataSet).Site.Select("DefaultWindowsUserID = '" + UserID + "'").Length > 0; }
            }

            /// <summary>
            /// The user's home folder on a site: its own, else the site's default home folder (as
            /// for the site's default Windows user).
            /// </summary>
            public NodeRow GetHomeNodeRow(SiteRow site) {
                SiteUserRow siteUser = ((ConfigDataSet)Table.DataSet).SiteUser.FindBySiteIDUserID(site.SiteID, UserID);
                return siteUser == null || siteUser.IsNodeIDNull() ? ((ConfigDataSet)Table.DataSet).Node.FindByNodeID(site.DefaultHomeDirID) : siteUser.NodeRow;
            }

            /// <summary>
            /// Makes a folder the user's home folder on a site (adding the user to the site if
            /// needed).
            /// </summary>
            public void SetHomeNodeRow(SiteRow site, NodeRow node) {
                ConfigDataSet ds = (ConfigDataSet)Table.DataSet;
                SiteUserRow siteUser = ds.SiteUser.FindBySiteIDUserID(site.SiteID, UserID);
                if (siteUser == null) {
                    siteUser = ds.SiteUser.AddSiteUserRow(site, this, DateTime.Now, DateTime.Now, node);
                }
                else {
                    siteUser.NodeRow = node;
                    siteUser.ModifiedTime = DateTime.Now;
                }
            }
        }
    }
}

namespace EnterpriseDT.Net.FtpServer.Config {
    public partial class ConfigDataSet {
        public partial class NodeRow {
            /// <summary>
            /// The users whose home folder this folder is, or with recursive set, this folder or
            /// one below it.
            /// </summary>
            public UserRow[] GetRelatedUserRows(bool recursive) {
                System.Collections.Generic.List<UserRow> users = new System.Collections.Generic.List<UserRow>();
                foreach (SiteUserRow siteUser in GetRelatedSiteUserRows(recursive)) {
                    if (!users.Contains(siteUser.UserRow))
                        users.Add(siteUser.UserRow);
                }
                return users.ToArray();
            }
        }
    }
}
