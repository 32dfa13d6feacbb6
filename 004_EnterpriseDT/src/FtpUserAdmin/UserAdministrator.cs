/*
 * Manages user accounts in an FTP server's configuration data set: it adds, updates and deletes
 * users, stores password hashes and SSH public keys, edits per-protocol permission flags and links
 * users to home folders. User rows are read and written in the ConfigDataSet passed to each call.
 * Folder nodes are looked up and created in the server configuration captured by the constructor,
 * under the first non-system site's default home folder. Setting a home folder runs SetHomeFolder,
 * then GetUserFolder, then GetNode or CreateNode, and CreateNode also makes the directory on disk.
 */
using System;
using System.Linq;
using System.Text;
using EnterpriseDT.Util.Debug;
using System.IO;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.Ftp.Ssh;
using EnterpriseDT.Net.Ssh.Tallelio.PKI;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using SessionContracts;
using Platforms;

namespace FtpUserAdmin
{
    /// <summary>
    /// Class which provides user administration features
    /// </summary>
    internal class UserAdministrator
    {
        /// <summary>
        /// Shared by all instances; only SetPublicKey writes to it, when a key fails to parse.
        /// </summary>
        private static Logger log = Logger.GetLogger("UserAdmin");

        /// <summary>
        /// Detects the key text's format and parses it for SetPublicKey.
        /// </summary>
        private PublicKeyFactory publicKeyFactory = new PublicKeyFactory();
        private Server server;
        private ISessionContext sessionContext;
        /// <summary>
        /// Read by the home-folder properties and the node helpers, so folder nodes always go into
        /// the server's configuration and not into a ds argument.
        /// </summary>
        private ConfigDataSet config;

        internal UserAdministrator(Server server, ISessionContext sessionContext)
        {
            this.server = server;
            this.sessionContext = sessionContext;
            this.config = server.Config;
        }

        /// <summary>
        /// First non-system site of the configuration
        /// </summary>
        public ConfigDataSet.SiteRow DefaultSite {
            get {
                // Relies on at least one non-system site existing.
                return this.config.NonSystemSites[0];
            }
        }

        /// <summary>
        /// Home folder of the virtual file-system
        /// </summary>
        public ConfigDataSet.NodeRow DefaultHomeDirRow {
            get {
                return this.config.NonSystemSites[0].DefaultHomeDirRow;
            }
        }

        /// <summary>
        /// Gets the ID the virtual file-system home folder, where user
        /// folders are created.
        /// </summary>
        public Guid DefaultHomeDirID {
            get {
                // Parent ID that GetNode searches under and CreateNode attaches new user folders
                // to.
                return this.DefaultHomeDirRow.NodeID;
            }
        }


        /// <summary>
        /// The configuration (file system path) of the parent folder for all user
        /// home folders
        /// </summary>
        public string HomeDirConfiguration {
            get {
                // A null result reaches Path.Combine in GetUserFolderPath, which rejects null, so
                // a default-path folder needs this value configured.
                if (!this.DefaultHomeDirRow.IsConfigurationNull()) {
                    return this.DefaultHomeDirRow.Configuration;
                }
                return null;
            }
        }


        /// <summary>
        /// Adds a user
        /// </summary>
        internal void AddUser(ConfigDataSet ds, string name, string password, bool hash, string home, string fullName, string description, string sshPublicKey, bool exists) {
            // Only server-authenticated users count as duplicates, so a Windows user with the same
            // name does not block the add. Escape keeps a quote in a name such as o'neil from
            // breaking the filter expression.
            string filter = String.Format("UserName='{0}' AND AuthenticationTypeID='{1}'",
                ConfigDataSet.Escape(name),
                PlatformKind.SERVER.ID);
            ConfigDataSet.UserRow[] users = (ConfigDataSet.UserRow[])
                ds.User.Select(filter);
            // When exists is true, a match does not stop the call, and CreateUserRow still adds a
            // new row with the same name.
            if (users.Length == 1 && exists == false) {
                throw new ConfigException("User already exists {0}", name);
            }
            // Checked before CreateUserRow, so a missing password leaves ds unchanged.
            if (password == null)
            {
                throw new ConfigException("Password or hashed password must be supplied: {0}", name);
            }
            // The row is already in the table when SetPublicKey or SetHomeFolder run, so an
            // exception from either leaves it there partly filled.
            ConfigDataSet.UserRow user = CreateUserRow(ds, false);
            user.UserName = name;
            if (fullName != null)
            {
                user.FullName = fullName;
            }
            if (description != null)
            {
                user.Description = description;
            }
            // With hash true the value is stored as given; otherwise the hash is computed from
            // this row's UserID and the plain password.
            if (hash) {
                user.PasswordHash = password;
            }
            else {
                user.PasswordHash = EnterpriseDT.Net.FtpServer.Auth.SaltedMd5PasswordCreator.CreateHash(user.UserID.ToString(), password);
            }
            if (sshPublicKey != null)
            {
                SetPublicKey(user, sshPublicKey);
            }
            // Called even when home is null, in which case GetUserFolder falls back to the home
            // root combined with the user name.
            SetHomeFolder(user, home);
        }

        /// <summary>
        /// The key text is converted to ASCII bytes, its format detected, and the key written back
        /// in OpenSSH form. Only DSA and RSA keys are stored, each in its own column, so a key that
        /// parses with another algorithm changes nothing. Any failure becomes a ConfigException,
        /// and the underlying message is only logged.
        /// </summary>
        private void SetPublicKey(ConfigDataSet.UserRow user, string sshPublicKey) {
            try {
                PublicKey key = publicKeyFactory.ParseSshPublicKey(publicKeyFactory.DetectFormat(System.Text.Encoding.ASCII.GetBytes(sshPublicKey)), null);
                byte[] keyBytes = key.ToByteArrayOpenSSH("");
                if (key.Algorithm == PublicKeyAlgorithm.DSA) {
                    user.SSHPublicKeyDSA = System.Text.Encoding.ASCII.GetString(keyBytes);
                }
                else if (key.Algorithm == PublicKeyAlgorithm.RSA) {
                    user.SSHPublicKeyRSA = System.Text.Encoding.ASCII.GetString(keyBytes);
                }
            }
            catch (Exception ex) {
                log.Error("Failed to read public key: " + ex.Message);
                throw new ConfigException("Failed to read user public key");
            }
        }

        internal void UpdateUser(ConfigDataSet ds, string name, string password, bool hash, string home, string fullName, string description, string sshPublicKey, string permissions) {
            // Unlike AddUser, the name is matched across all authentication types, so two rows
            // with the same name give "Error finding user" rather than an update.
            string filter = String.Format("UserName='{0}'",
                ConfigDataSet.Escape(name));
            ConfigDataSet.UserRow[] users = (ConfigDataSet.UserRow[])
                ds.User.Select(filter);
            if (users.Length == 1) {
                ConfigDataSet.UserRow user = users[0];
                if (fullName != null)
                {
                    user.FullName = fullName;
                }
                // As with FullName, a null description keeps the current value.
                if (description != null)
                {
                    user.Description = description;
                }
                // A null argument keeps the current value; this holds for password, key, home and
                // permissions as well as the name fields.
                if (password != null) {
                    if (hash) {
                        user.PasswordHash = password;
                    }
                    else {
                        user.PasswordHash = EnterpriseDT.Net.FtpServer.Auth.SaltedMd5PasswordCreator.CreateHash(user.UserID.ToString(), password);
                    }
                }
                if (sshPublicKey != null)
                {
                    SetPublicKey(user, sshPublicKey);
                }
                // A home change on a saved row may repoint the existing folder node to the new
                // path, because SetHomeFolder starts with createBaseFolder true for rows that are
                // not newly added.
                if (home != null)
                {
                    SetHomeFolder(user, home);
                }
                if (permissions != null)
                {
                    SetPermissions(user, permissions);
                }
            }
            else if (users.Length == 0) {
                throw new ConfigException("Unknown user {0}", name);
            }
            else {
                throw new ConfigException("Error finding user {0}", name);
            }
        }

        /// <summary>
        /// The first character is the action and the rest is a comma-separated list of protocol
        /// names in any case. For example, with "+ftp,sftp" FTP and SFTP are turned on and the
        /// other flags keep their values; "-SSH" turns off only the SSH terminal; "=HTTP" leaves
        /// HTTP as the only enabled protocol. A lone "=" produces a single empty part and so
        /// disables everything.
        /// </summary>
        private void SetPermissions(ConfigDataSet.UserRow user, string permissions) {
            Boolean FTP = false;
            Boolean FTPS = false;
            Boolean SFTP = false;
            Boolean SCP = false;
            Boolean SSH = false;
            Boolean SSHFORWARDING = false;
            Boolean HTTP = false;
            Boolean HTTPS = false;

            Boolean ftp = false;
            Boolean ftps = false;
            Boolean sftp = false;
            Boolean scp = false;
            Boolean ssh = false;
            Boolean sshforwarding = false;
            Boolean http = false;
            Boolean https = false;

            // Parts are not trimmed, so "+FTP, SFTP" yields " SFTP", which matches no name and is
            // ignored like any unknown name. An empty string throws here from Substring.
            string[] parts = (permissions.Substring(1)).ToUpper().Split(',');
            foreach (string part in parts) {
               if (part == "FTP") {
                    FTP = true;
                }
               else if (part == "FTPS") {
                    FTPS = true;
                }
               else if (part == "SFTP") {
                   SFTP = true;
               }
               else if (part == "SCP") {
                   SCP = true;
               }
               else if (part == "SSH") {
                   SSH = true;
               }
               else if (part == "SSHFORWARDING") {
                   SSHFORWARDING = true;
               }
               else if (part == "HTTP") {
                   HTTP = true;
               }
               else if (part == "HTTPS") {
                   HTTPS = true;
               }
            }
            // An unknown action throws before any flag is written, so the row keeps its old
            // permissions.
            switch( permissions[0] ) {
                case '-':
                    ftp = user.FTPEnabled && !FTP;
                    ftps = user.FTPSEnabled && !FTPS;
                    sftp = user.SFTPEnabled && !SFTP;
                    scp = user.SCPEnabled && !SCP;
                    ssh = user.SSHTerminalEnabled && !SSH;
                    sshforwarding = user.SSHForwardingEnabled && !SSHFORWARDING;
                    http = user.HTTPEnabled && !HTTP;
                    https = user.HTTPSEnabled && !HTTPS;
                    break;
                case '+':
                    ftp = user.FTPEnabled || FTP;
                    ftps = user.FTPSEnabled || FTPS;
                    sftp = user.SFTPEnabled || SFTP;
                    scp = user.SCPEnabled || SCP;
                    ssh = user.SSHTerminalEnabled || SSH;
                    sshforwarding = user.SSHForwardingEnabled || SSHFORWARDING;
                    http = user.HTTPEnabled || HTTP;
                    https = user.HTTPSEnabled || HTTPS;
                    break;

                case '=':
                    ftp = FTP;
                    ftps = FTPS;
                    sftp = SFTP;
                    scp = SCP;
                    ssh = SSH;
                    sshforwarding = SSHFORWARDING;
                    http = HTTP;
                    https = HTTPS;
                    break;

                default:
                    throw new ConfigException("Action must be one of =, - or +");
            }
             // All eight flags are written together, including those the action left unchanged.
             user.FTPEnabled = ftp;
             user.FTPSEnabled = ftps;
             user.SFTPEnabled = sftp;
             user.SCPEnabled = scp;
             user.SSHTerminalEnabled = ssh;
             user.SSHForwardingEnabled = sshforwarding;
             user.HTTPEnabled = http;
             user.HTTPSEnabled = https;
        }

        /// <summary>
        /// Delete the given user
        /// </summary>
        internal void DeleteUser(ConfigDataSet ds, string name) {
            // Matches on name alone, across authentication types, as UpdateUser does.
            string filter = String.Format("UserName='{0}'",
                ConfigDataSet.Escape(name));
            ConfigDataSet.UserRow[] users = (ConfigDataSet.UserRow[])
                ds.User.Select(filter);
            if (users.Length == 1) {
                ConfigDataSet.UserRow user = users[0];
                // Folders owned by the user stay in the configuration but lose their owner, group
                // and permissions, so no node still refers to the deleted row.
                foreach (ConfigDataSet.NodeRow node in user.GetNodeRows()) {
                    node.SetOwnerIDNull();
                    node.SetGroupIDNull();
                    node.SetPermissionsNull();
                }
                // The row is deleted only after the node references to it have been cleared.
                user.Delete();
            }
            else if (users.Length == 0) {
                throw new ConfigException("Unknown user {0}", name);
            }
            else {
                throw new ConfigException("Error finding user {0}", name);
            }
        }



        /// <summary>
        /// windowsUser chooses between the Windows and server types for both authentication and
        /// authorization. It is static because it needs only the data set.
        /// </summary>
        internal static ConfigDataSet.UserRow CreateUserRow(ConfigDataSet ds, bool windowsUser) {
            ConfigDataSet.UserRow user = ds.User.NewUserRow();
            user.AuthenticationTypeID = windowsUser ?
                PlatformKind.WINDOWS.ID : PlatformKind.SERVER.ID;
            user.AuthorizationTypeID = windowsUser ?
                UserAuthorizationTypes.AuthorizationType.WINDOWS.ID : UserAuthorizationTypes.AuthorizationType.SERVER.ID;
            // Added before the site and membership rows because those rows reference it.
            ds.User.AddUserRow(user);
            // Enable the user on each non-system site
            foreach (ConfigDataSet.SiteRow siteRow in ds.Site) {
                // A SiteUser row is made for every site, system sites included, but only
                // non-system sites are enabled, and SetHomeFolder acts only on enabled rows. The
                // folder link stays null until SetHomeFolder sets it.
                ds.SiteUser.AddSiteUserRow(siteRow, user, System.DateTime.Now, System.DateTime.Now, (ConfigDataSet.NodeRow)null).Enabled = !siteRow.System;
            }
            // Link the user to the 'server users' group
            ConfigDataSet.GroupRow serverUsersGroup = ds.Group.FindByGroupID(SystemGuids.UsersGroup);
            ds.Membership.AddMembershipRow(user, serverUsersGroup, System.DateTime.Now, System.DateTime.Now, (ConfigDataSet.ChangeSetRow)null);
            return user;
        }

        private void SetHomeFolder(ConfigDataSet.UserRow user, string home) {
            // A newly added user starts with createBaseFolder false, so an existing folder node
            // with a different path makes GetUserFolder throw instead of being repointed. A saved
            // user may repoint it.
            bool createBaseFolder = (user.RowState != System.Data.DataRowState.Added);

            foreach (ConfigDataSet.SiteUserRow siteUserRow in user.GetSiteUserRows()) {
                if (siteUserRow.Enabled) {
                    if (!siteUserRow.IsNodeIDNull()) {
                        // Drops the old folder link before the new one is looked up.
                        siteUserRow.SetNodeIDNull();
                    }
                    // User base folder
                    ConfigDataSet.NodeRow userBaseRow = GetUserFolder(user.UserName, home, createBaseFolder);
                    if (userBaseRow == null) {
                        break;
                    }
                    // From the second enabled site on, the path check is relaxed, so the node
                    // found or created for the first site is reused without a "different path"
                    // error.
                    createBaseFolder = true;
                    if (siteUserRow.NodeRow != userBaseRow) {
                        siteUserRow.NodeRow = userBaseRow;
                    }

                    // supply defaults
                    if (siteUserRow.NodeRow.RowState == System.Data.DataRowState.Added) {
                        // Only nodes added in this edit get the defaults of permissions "700", the
                        // users group and this user as owner; existing nodes keep their settings.
                        if (siteUserRow.NodeRow.IsPermissionsNull() || (siteUserRow.NodeRow.Permissions != "700")) {
                            siteUserRow.NodeRow.Permissions = "700";
                        }
                        if (siteUserRow.NodeRow.IsGroupIDNull() || (siteUserRow.NodeRow.GroupID != SystemGuids.UsersGroup)) {
                            siteUserRow.NodeRow.GroupID = SystemGuids.UsersGroup;
                        }
                        if (siteUserRow.NodeRow.UserRow != user) {
                            siteUserRow.NodeRow.UserRow = user;
                        }
                    }
                }
            }

        }


        /// <summary>
        /// Handles the creation of folders in the virtual
        /// file-systems for users.
        /// </summary>
        /// <param name="username">The username of the user</param>
        /// <param name="path">The file system path of the
        /// user's home folder</param>
        /// <param name="create">Whether an existing folder may be
        /// given the new path</param>
        /// <returns></returns>
        private ConfigDataSet.NodeRow GetUserFolder(string username, string path, bool create) {

            // With a path given, an existing node is reused only if it is a Windows folder, and it
            // is repointed only when create is true. With no path, an existing node is returned as
            // it is, whatever its path.
            ConfigDataSet.NodeRow baserow = GetNode(username);

            if (path != null) {
                if (baserow == null) {
                    return CreateNode(username, path);
                }
                else {
                    // A same-named node of any other type blocks the user from getting a folder.
                    if (baserow.NodeTypeID != SystemGuids.WindowsFolder) {
                        throw new ConfigException("Folder already exists in virtual file-system (non-Windows folder)");
                    }
                    // For example, an existing folder at one path and a request for another path
                    // throws when create is false, and is overwritten with the new path when
                    // create is true.
                    if (baserow.Configuration != path) {
                        if (create) {
                            baserow.Configuration = path;
                        }
                        else {
                            throw new ConfigException("Folder already exists in virtual file-system (different path)");
                        }
                    }

                    return baserow;
                }
            }
            else {
                if (baserow == null) {
                    // We can create the folder anyway because we have a default for
                    // where to put it:
                    return CreateNode(username, GetUserFolderPath(username));
                }
                else {
                    // The path of the existing node is neither checked nor changed here.
                    return baserow;
                }
            }
        }

        private ConfigDataSet.NodeRow CreateNode(string name, string path) {
            // The node is made a Windows folder under the default home folder, named after the
            // user.
            ConfigDataSet.NodeRow node = config.Node.NewNodeRow();
            node.NodeID = Guid.NewGuid();
            node.NodeTypeRow = config.NodeType.FindByNodeTypeID(SystemGuids.WindowsFolder);
            node.ParentNodeID = this.DefaultHomeDirID;
            node.Name = name;
            node.Configuration = path;
            node.Hidden = false;
            node.System = false;

            // The directory is created on disk before the node is added, so when this throws the
            // configuration gains no node.
            try {
                EnterpriseDT.Net.FtpServer.FileSystem.Windows.DirectoryChecker.CreateDirectory(path);
            }
            catch (EnterpriseDT.Net.FtpServer.Admin.DirectoryExistsException) {
                // An existing directory is fine.
            }
            catch (DirectoryNotFoundException) {
                // Check for missing root folder
                throw new ConfigException(String.Format("The Windows user root folder, {0}, does not exist on the server.", this.HomeDirConfiguration));
            }

            // Added to the server configuration, not to the ds argument of the calling method.
            config.Node.AddNodeRow(node);

            return node;
        }


        /// <summary>
        /// Gets the path to create a user folder within for a given
        /// username
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public string GetUserFolderPath(string name) {
            return Path.Combine(this.HomeDirConfiguration, name);
        }


        /// <summary>
        /// Finds the user folder for the given username and returns
        /// the node object or null if not found.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private ConfigDataSet.NodeRow GetNode(string name) {
            // Matches only direct children of the default home folder. Name matching follows the
            // table's CaseSensitive setting.
            string filter = String.Format("ParentNodeID='{0}' AND Name='{1}'",
                this.DefaultHomeDirID,
                ConfigDataSet.Escape(name));
            ConfigDataSet.NodeRow[] nodes = (ConfigDataSet.NodeRow[])
                config.Node.Select(filter);
            if (nodes.Length > 0) {
                // If several nodes match, the first one returned by Select is used.
                return nodes[0];
            }
            else {
                return null;
            }
        }
    }

}
