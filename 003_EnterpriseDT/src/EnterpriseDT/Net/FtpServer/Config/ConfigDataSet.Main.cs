namespace EnterpriseDT.Net.FtpServer.Config {
    using System;
    using System.Collections.Generic;
    using System.Data;

    /// <summary>
    /// The written members of the ConfigDataSet that the generated slices call: schema-change
    /// handling and the table ordering node used by GenerateCreateScript.
    /// </summary>
    public partial class ConfigDataSet {

        private void SchemaChanged(object sender, global::System.ComponentModel.CollectionChangeEventArgs e) {
            if ((e.Action == global::System.ComponentModel.CollectionChangeAction.Remove)) {
                this.InitVars();
            }
        }

        /// <summary>
        /// The sites other than the system (administration) sites.
        /// </summary>
        internal SiteRow[] NonSystemSites {
            get { return (SiteRow[])this.Site.Select("System = false"); }
        }

        /// <summary>
        /// A table with the tables it depends on (ParentTo) and those that depend on it (ChildTo).
        /// </summary>
        private class TableDependencyNode {
            internal DataTable t;
            internal List<TableDependencyNode> ParentTo = new List<TableDependencyNode>();
            internal List<TableDependencyNode> ChildTo = new List<TableDependencyNode>();

            internal TableDependencyNode(DataTable t) {
                this.t = t;
            }
        }

        public partial class PlugInRow {
            /// <summary>
            /// Whether the user may use the plug-in: the user, or a group the user belongs to, has
            /// a permission row for it.
            /// </summary>
            public bool UserHasPermission(Guid userId) {
                ConfigDataSet ds = (ConfigDataSet)this.Table.DataSet;
                if (ds.UserPlugInPermission.FindByUserIDPlugInID(userId, this.PlugInID) != null)
                    return true;
                UserRow user = ds.User.FindByUserID(userId);
                if (user == null)
                    return false;
                foreach (MembershipRow membership in user.GetMembershipRows()) {
                    if (ds.GroupPlugInPermission.FindByGroupIDPlugInID(membership.GroupID, this.PlugInID) != null)
                        return true;
                }
                return false;
            }
        }
    }

    public partial class ConfigDataSet {
        public partial class NodeRow {
            /// <summary>
            /// The site users whose home folder this folder is, or with recursive set, this folder
            /// or one below it.
            /// </summary>
            public SiteUserRow[] GetRelatedSiteUserRows(bool recursive) {
                List<SiteUserRow> rows = new List<SiteUserRow>(GetSiteUserRows());
                if (recursive) {
                    foreach (NodeRow child in GetChildNodeRows())
                        rows.AddRange(child.GetRelatedSiteUserRows(true));
                }
                return rows.ToArray();
            }

            /// <summary>
            /// The sites whose folder for home folders this folder is, or with recursive set, this
            /// folder or one below it.
            /// </summary>
            public SiteRow[] GetRelatedSiteRows(bool recursive) {
                List<SiteRow> rows = new List<SiteRow>(GetSiteRows());
                if (recursive) {
                    foreach (NodeRow child in GetChildNodeRows())
                        rows.AddRange(child.GetRelatedSiteRows(true));
                }
                return rows.ToArray();
            }
        }
    }

    /// <summary>
    /// Encrypts stored passwords with a key derived from the administrator's password.
    /// </summary>
    internal static class PasswordCipher {
        private static readonly byte[] Salt = System.Text.Encoding.UTF8.GetBytes("ConfigDataSet.PasswordCipher");

        private static System.Security.Cryptography.SymmetricAlgorithm CreateCipher(string password) {
            var aes = System.Security.Cryptography.Aes.Create();
            var derive = new System.Security.Cryptography.Rfc2898DeriveBytes(password ?? "", Salt, 1000);
            aes.Key = derive.GetBytes(32);
            aes.IV = derive.GetBytes(16);
            return aes;
        }

        internal static byte[] Encrypt(string plainText, string password) {
            using (var cipher = CreateCipher(password))
            using (var encryptor = cipher.CreateEncryptor()) {
                byte[] plain = System.Text.Encoding.UTF8.GetBytes(plainText);
                return encryptor.TransformFinalBlock(plain, 0, plain.Length);
            }
        }

        internal static string Decrypt(byte[] encryptedBytes, string password) {
            using (var cipher = CreateCipher(password))
            using (var decryptor = cipher.CreateDecryptor()) {
                return System.Text.Encoding.UTF8.GetString(decryptor.TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length));
            }
        }
    }
}

/// <summary>
/// The authentication types a user row may name (the users of the site's own list and Windows
/// users); Initialize adds those a configuration lacks.
/// </summary>
internal static class AuthenticationTypes {
    internal static void Initialize(EnterpriseDT.Net.FtpServer.Config.ConfigDataSet ds) {
        foreach (var kind in new[] { Platforms.PlatformKind.SERVER, Platforms.PlatformKind.WINDOWS }) {
            if (ds.AuthenticationType.FindByAuthenticationTypeID(kind.ID) == null) {
                var row = ds.AuthenticationType.NewAuthenticationTypeRow();
                row.AuthenticationTypeID = kind.ID;
                row.Name = kind.Name;
                row.IsDefault = kind == Platforms.PlatformKind.DEFAULT;
                ds.AuthenticationType.AddAuthenticationTypeRow(row);
            }
        }
    }
}

/// <summary>
/// The authorization types a user row may name; Initialize adds those a configuration lacks.
/// </summary>
internal static class AuthorizationTypes {
    internal static void Initialize(EnterpriseDT.Net.FtpServer.Config.ConfigDataSet ds) {
        foreach (var kind in new[] { UserAuthorizationTypes.AuthorizationType.SERVER, UserAuthorizationTypes.AuthorizationType.WINDOWS }) {
            if (ds.AuthorizationType.FindByAuthorizationTypeID(kind.ID) == null) {
                var row = ds.AuthorizationType.NewAuthorizationTypeRow();
                row.AuthorizationTypeID = kind.ID;
                row.Name = kind.Name;
                row.IsDefault = kind == UserAuthorizationTypes.AuthorizationType.DEFAULT;
                ds.AuthorizationType.AddAuthorizationTypeRow(row);
            }
        }
    }
}
