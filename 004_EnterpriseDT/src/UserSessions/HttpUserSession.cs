/*
 * Represents a logged-in HTTP client on a site as an IUserSession. It holds its login state,
 * culture, failed-attempt count, an active flag and an optional permission-override user.
 * SetLoggedIn acts only when the login state actually changes: it logs the change, sets the base
 * Authenticated flag and raises the server's log-in or log-out trigger. HttpSession stores
 * instances under "__authtag", and ExpireSessionCookie and the store's expiry call
 * SetLoggedIn(false) on them. When an override user is set, file permissions are the union of the
 * signed-in user's and the override user's.
 */
using System;
using System.Linq;
using System.Globalization;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Http;
using System.Net.Sockets;
using EnterpriseDT.Util.Debug;
using PlugInHosts;
using VirtualFiles;
using Http.Connections;
using Users;

namespace UserSessions {
    class HttpUserSession : IUserSession
    {
        private Logger log;
        private CultureInfo m_culture;
        private int failedAttempts;
        private bool isActive;
        private FtpUser permissionOverride;

        /// <summary>
        /// Constructor that allows specifying a Site
        /// </summary>
        internal HttpUserSession(EnterpriseDT.Net.FtpServer.Core.Site site, HttpConnection requester)
            : base(site, requester)
        {
            log = Logger.GetLogger("HTTPUserSession");
            isActive = true;
            // Starts from the site's default culture; SetCulture later accepts only cultures the
            // message translator supports.
            m_culture = site.Configuration.DefaultCulture;
        }

        internal override bool IsLoggedIn()
        {
            return base.Authenticated;
        }

        internal override void SetLoggedIn(bool value)
        {
            // Calling with the current state does nothing, so a repeated logout from both cookie
            // expiry and timeout expiry raises the log-out event only once.
            if (base.Authenticated == false && value == true)
            {
                if (!User.IsDeleted && !Site.IsDeleted)
                {
                    log.Log(Level.INFO, "{0} logged into {1} with protocol {2} on {3} from {4}",
                    User.UserName, Site.Name, BaseConnection.GetProtocolName(), LocalEndPoint, RemoteEndPoint.Address);
                }
                // Authenticated is set before the trigger is raised, so log-in handlers see the
                // session as logged in.
                base.Authenticated = true;
                SetLastActivity(DateTime.Now);
                SetLastFileTransfer(DateTime.Now);

                // Trigger the on logon event for the handlers.
                if (!Site.IsDeleted)
                {
                    // The log-in trigger requires only a live site, while the log-out trigger
                    // below also requires the user not to be deleted.
                    Site.Server.TriggerManager.RaiseLogIn(this);
                }
            }
            else if (base.Authenticated == true && value == false)
            {
                if (!User.IsDeleted && !Site.IsDeleted)
                {
                    log.Log(Level.INFO, "{0} logged out of {1} with protocol {2} on {3} from {4}",
                    User.UserName, Site.Name, BaseConnection.GetProtocolName(), LocalEndPoint, RemoteEndPoint.Address);
                }
                base.Authenticated = false;
                // Trigger the on logoff event for the handlers.
                if (!User.IsDeleted && !Site.IsDeleted)
                {
                    Site.Server.TriggerManager.RaiseLogOut(this);
                }    
            }
        }

        internal int GetFailedAttempts()
        {
            return this.failedAttempts;
        }

        internal void SetFailedAttempts(int value)
        {
            this.failedAttempts = value;
        }

        internal CultureInfo GetCulture()
        {
            return m_culture;
        }

        internal void SetCulture(CultureInfo value)
        {
            // An unsupported culture throws NotSupportedException and leaves the current culture
            // unchanged.
            if (!GetMessageTranslator().IsCultureSupported(value))
            {
                throw new NotSupportedException("Culture, " + value.Name + ", is not supported.");
            }
            m_culture = value;
        }

        internal bool GetIsActive()
        {
            return this.isActive;
        }

        internal void SetIsActive(bool value)
        {
            this.isActive = value;
        }

        internal FtpUser GetPermissionOverride()
        {
            return this.permissionOverride;
        }

        internal void SetPermissionOverride(FtpUser value)
        {
            // Null restores the base permission behaviour in both GetFilePermissions overloads.
            this.permissionOverride = value;
        }

        public override EnterpriseDT.Net.FtpServer.FileSystem.EffectivePermissions GetFilePermissions(System.Guid rootdir, string filename) {
            if (this.permissionOverride == null) return base.GetFilePermissions(rootdir, filename);
            // With an override, the file is resolved through the site's file system and handed to
            // the VirtualFile overload, which combines the two users.
            return GetFilePermissions(this.Site.FileSystem.GetFile(this, rootdir, filename));
        }

        public override EnterpriseDT.Net.FtpServer.FileSystem.EffectivePermissions GetFilePermissions(VirtualFile file) {
            if (permissionOverride == null) return base.GetFilePermissions(file);
            EnterpriseDT.Net.FtpServer.FileSystem.EffectivePermissions perm1 = UserManager.GetEffectivePermissions(User, file, this, Site);
            EnterpriseDT.Net.FtpServer.FileSystem.EffectivePermissions perm2 = UserManager.GetEffectivePermissions(this.permissionOverride, file, this, Site);
            // Combines the two results with |, so for flag values a permission granted to either
            // user appears in the result. For example, read from the user and write from the
            // override give both.
            return perm1 | perm2;
        }
    }
}
