using System;
using System.Collections.Generic;
using VirtualFiles;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Util.Debug;
using PlugInHosts;
using UserGroups;
using Users;

namespace UserStores
{
    /// <summary>
    /// The user manager of the server (Server.UserManager, Site.UserManager): finds the
    /// configuration's users and groups, names the owners and groups of files, and works out a
    /// user's permissions on a file from the permissions of the folder that holds it.
    /// </summary>
    internal class PermissionNameResolver
    {
        private static Logger log = Logger.GetLogger("UserManager");

        private Server server;

        internal PermissionNameResolver(Server server)
        {
            this.server = server;
        }

        private ConfigDataSet Config
        {
            get { return server.Config; }
        }

        /// <summary>
        /// The user who logs in with the given name on the site; null when there is none. A name
        /// that is not one of the site's users is offered to the site's authenticators (for a
        /// session's login).
        /// </summary>
        internal FtpUser GetUser(Site site, IUserSession session, string userName)
        {
            ConfigDataSet.UserRow[] rows = (ConfigDataSet.UserRow[])Config.User.Select(
                string.Format("UserName='{0}'", ConfigDataSet.Escape(userName)));
            if (rows.Length > 1)
                throw new ConfigException("There are multiple users with the user-name, {0}.", userName);
            FtpUser user = rows.Length == 1 ? new FtpUser(rows[0]) : null;
            if (session == null)
                return user;
            session.Authenticator = null;
            if (user != null && user.IsAvailableToSite(site))
                return user;
            return GetAuthenticatedUser(site, session, userName) ?? user;
        }

        /// <summary>
        /// Asks the site's authenticators, in their order, whether they know the name. The first
        /// that does stays with the session to check the password, and the user logs in as the
        /// authenticator's user; null when none knows it.
        /// </summary>
        private FtpUser GetAuthenticatedUser(Site site, IUserSession session, string userName)
        {
            List<ConfigDataSet.AuthenticatorRow> authenticators = new List<ConfigDataSet.AuthenticatorRow>(site.SiteRow.GetAuthenticatorRows());
            ConfigDataSet.AuthenticatorRow windowsUsers = GetDefaultWindowsUserAuthenticator(site.SiteRow);
            if (windowsUsers != null)
                authenticators.Add(windowsUsers);
            foreach (ConfigDataSet.AuthenticatorRow row in authenticators)
            {
                IAuthenticatorPlugIn authenticator = null;
                try
                {
                    authenticator = (IAuthenticatorPlugIn)server.PlugInManager.CreatePlugInInstance(session, row.PlugInID, false);
                    authenticator.Initialize(new AuthInitInfo(Config.ConfigEdition, row));
                    Users.BaseUserInfo userInfo = new Users.BaseUserInfo(session, userName, null);
                    authenticator.CheckUserName(userInfo);
                    if (userInfo.IsValidUserName)
                    {
                        log.Debug("User {0} found by authenticator {1}; logs in as {2}", userName, row.PlugInRow.Name, row.UserRow.UserName);
                        session.Authenticator = authenticator;
                        return new FtpUser(row.UserRow);
                    }
                }
                catch (Exception e)
                {
                    log.Error("Authenticator {0} failed to check user {1}", e, row.PlugInRow.Name, userName);
                }
                if (authenticator is IDisposable)
                    ((IDisposable)authenticator).Dispose();
            }
            return null;
        }

        /// <summary>
        /// The site's automatic Windows users, when it has them, as its last authenticator: the
        /// active Windows user authenticator (of the groups the site names), logging in as the
        /// site's default Windows user. The row is not added to the configuration.
        /// </summary>
        private ConfigDataSet.AuthenticatorRow GetDefaultWindowsUserAuthenticator(ConfigDataSet.SiteRow siteRow)
        {
            if (!siteRow.DefaultWindowsUserEnabled || siteRow.IsDefaultWindowsUserIDNull())
                return null;
            ConfigDataSet.PlugInRow[] plugIns = (ConfigDataSet.PlugInRow[])Config.PlugIn.Select(
                string.Format("ClassName='{0}'", typeof(EnterpriseDT.Net.FtpServer.Extensions.AWU.AWUAuthenticator).FullName));
            if (plugIns.Length == 0)
                return null;
            ConfigDataSet.AuthenticatorRow row = (ConfigDataSet.AuthenticatorRow)Config.Authenticator.NewRow();
            row.SiteID = siteRow.SiteID;
            row.PlugInID = plugIns[0].PlugInID;
            row.UserID = siteRow.DefaultWindowsUserID;
            if (!siteRow.IsDefaultWindowsUserGroupsNull())
                row.Configuration = siteRow.DefaultWindowsUserGroups;
            return row;
        }

        /// <summary>
        /// The site's anonymous user; null when the site has none.
        /// </summary>
        internal FtpUser GetAnonymousUser(Site site)
        {
            if (site.SiteRow.IsAnonymousUserIDNull())
                return null;
            return GetUserByID(site.SiteRow.AnonymousUserID);
        }

        internal bool IsExpired(FtpUser user)
        {
            return user.ExpiryDate <= DateTime.Now;
        }

        internal FtpUser GetUserByID(Guid userID)
        {
            ConfigDataSet.UserRow row = Config.User.FindByUserID(userID);
            return row != null ? new FtpUser(row) : null;
        }

        /// <summary>
        /// The user with the ID when the site has it; null otherwise.
        /// </summary>
        internal FtpUser FindUserInSite(Site site, Guid userID)
        {
            FtpUser user = GetUserByID(userID);
            return user != null && user.IsAvailableToSite(site) ? user : null;
        }

        internal FtpUser[] GetUsers()
        {
            List<FtpUser> users = new List<FtpUser>();
            foreach (ConfigDataSet.UserRow row in Config.User)
                users.Add(new FtpUser(row));
            return users.ToArray();
        }

        /// <summary>
        /// The name of the user of the given ID, as listings show a file's owner; the ID itself
        /// when no user has it.
        /// </summary>
        internal string GetUserNameByID(Guid userID)
        {
            ConfigDataSet.UserRow row = Config.User.FindByUserID(userID);
            return row != null && !row.IsUserNameNull() ? row.UserName : userID.ToString();
        }

        /// <summary>
        /// The name of the group of the given ID; the ID itself when no group has it.
        /// </summary>
        internal string GetGroupNameByID(Guid groupID)
        {
            ConfigDataSet.GroupRow row = Config.Group.FindByGroupID(groupID);
            return row != null && !row.IsNameNull() ? row.Name : groupID.ToString();
        }

        internal GroupItem[] GetGroups()
        {
            List<GroupItem> groups = new List<GroupItem>();
            foreach (ConfigDataSet.GroupRow row in Config.Group)
                groups.Add(new GroupItem(row));
            return groups.ToArray();
        }

        internal GroupItem GetGroupByID(Guid groupID)
        {
            ConfigDataSet.GroupRow row = Config.Group.FindByGroupID(groupID);
            return row != null ? new GroupItem(row) : null;
        }

        /// <summary>
        /// The group of the given name; null when there is none.
        /// </summary>
        internal GroupItem GetGroupByName(string name)
        {
            ConfigDataSet.GroupRow[] rows = (ConfigDataSet.GroupRow[])Config.Group.Select(
                string.Format("Name='{0}'", ConfigDataSet.Escape(name)));
            if (rows.Length > 1)
                throw new ConfigException("There are multiple groups with the group-name, {0}.", name);
            return rows.Length == 1 ? new GroupItem(rows[0]) : null;
        }

        /// <summary>
        /// The user's permissions on a file: those its folder's file system gives, else those of
        /// the folder node that serves it, as its
        /// owner, as a member of its group or as anyone else. A Windows user gets all of them where
        /// the folder's adapter leaves the checks to Windows. Without a user only anyone else's
        /// permissions apply.
        /// </summary>
        internal EffectivePermissions GetEffectivePermissions(FtpUser user, VirtualFile file, ISession session, Site site)
        {
            if (user != null && user.IsWindowsUser() && file.Node.GetAdapter(session).HandlesPermissions)
                return new EffectivePermissions(PermissionBits.All);
            EffectivePermissions adapterPermissions = file.Node.GetAdapter(session).GetPermissions(session, file.Node, file.RelativePath);
            if (adapterPermissions != null)
                return adapterPermissions;
            NodePermissions permissions = file.Node.GetAppliedPermissions(session);
            bool isOwner = user != null && permissions.OwnerID == user.UserID;
            bool isGroupMember = user != null && user.IsMemberOf(permissions.GroupID);
            return permissions.GetEffectivePermissions(isOwner, isGroupMember);
        }
    }
}
