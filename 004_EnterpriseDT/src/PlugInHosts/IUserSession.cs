using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Principal;
using System.Threading;
using ClientConnections;
using VirtualFiles;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Net.FtpServer.Utility;
using EnterpriseDT.Util.Debug;
using Messages;
using SessionContracts;
using Transports;
using Users;
using UserStores;

namespace PlugInHosts
{
    /// <summary>
    /// The state of one client's session on a site, whatever its protocol: its connection,
    /// endpoints, log tag, login state and timeouts, its user, home and current folders in the
    /// site's virtual file system, and the user's permissions and quota there. The protocol
    /// sessions (FTP, SFTP, HTTP) derive from it; plug-ins and scripts reach it as "session".
    /// </summary>
    internal abstract class IUserSession : IObjectProvider, ISessionContext
    {
        private static int nextSessionId;

        private Logger log = Logger.GetLogger("UserSession");

        private Site site;
        private ConnectionBase connection;
        private int sessionId;
        private ILogTag logTag;
        private IPEndPoint remoteEndPoint;
        private IPEndPoint localEndPoint;
        private bool loggedIn;
        private int loginAttempts;
        private string userName;
        private DateTime lastActivity = DateTime.Now;
        private DateTime lastFileTransfer = DateTime.Now;
        private DateTime startTime = DateTime.Now;
        private DateTime loginTime;
        private bool closed;

        private FtpUser user;
        private string password;
        private WindowsIdentity windowsIdentity;
        private VirtualFile homeDirectory;
        private VirtualFile currentDirectory;
        private long quotaUsed = -1;
        private Dictionary<string, object> tags = new Dictionary<string, object>();
        private SessionToken sessionToken;
        private object sessionLock = new object();
        private object quotaLock = new object();
        private Dictionary<string, IPlugIn> plugIns = new Dictionary<string, IPlugIn>();
        private IAuthenticatorPlugIn authenticator;
        private string authenticatedHome;

        internal IUserSession(Site site, ConnectionBase connection)
            : this(site, connection.RemoteSocketAddress, connection.LocalSocketAddress, connection.LogTag)
        {
            this.connection = connection;
        }

        internal IUserSession(Site site, IPEndPoint remoteEP, IPEndPoint localEP, ILogTag logTag)
        {
            this.site = site;
            this.remoteEndPoint = remoteEP;
            this.localEndPoint = localEP;
            this.logTag = logTag;
            this.sessionId = Interlocked.Increment(ref nextSessionId);
        }

        public Site Site
        {
            get { return site; }
        }

        /// <summary>
        /// The site, as the protocol sessions read their settings from it.
        /// </summary>
        internal Site ServerContext
        {
            get { return site; }
        }

        /// <summary>
        /// The connection the session runs on; null for a session of the server itself.
        /// </summary>
        internal ConnectionBase BaseConnection
        {
            get { return connection; }
        }

        public ILogTag LogTag
        {
            get { return logTag; }
        }

        public int GetSessionId()
        {
            return sessionId;
        }

        /// <summary>
        /// A name for the logs, such as "FTP-3 (127.0.0.1:40312)".
        /// </summary>
        internal string Name
        {
            get
            {
                return string.Format("{0}-{1} ({2})", connection != null ? connection.GetProtocolName() : "Server",
                    sessionId, remoteEndPoint);
            }
        }

        public IPEndPoint RemoteEndPoint
        {
            get { return remoteEndPoint; }
            internal set { remoteEndPoint = value; }
        }

        public IPEndPoint LocalEndPoint
        {
            get { return localEndPoint; }
            internal set { localEndPoint = value; }
        }

        /// <summary>
        /// The name the client gave, before or after it logged in.
        /// </summary>
        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        internal virtual bool IsLoggedIn()
        {
            return loggedIn;
        }

        internal virtual void SetLoggedIn(bool value)
        {
            Authenticated = value;
            if (value)
            {
                CancelLoginTimeout();
                log.Info("Logged in {0} as {1}", Name, UserName);
            }
        }

        /// <summary>
        /// Whether the session has logged in, for the protocol sessions that keep their own login
        /// steps; logging in records the time.
        /// </summary>
        protected bool Authenticated
        {
            get { return loggedIn; }
            set
            {
                loggedIn = value;
                if (value)
                    loginTime = DateTime.Now;
            }
        }

        /// <summary>
        /// When the session last logged in; DateTime.MinValue before it has.
        /// </summary>
        internal DateTime LoginTime
        {
            get { return loginTime; }
        }

        /// <summary>
        /// When the client last did something.
        /// </summary>
        internal DateTime GetLastActivity()
        {
            return lastActivity;
        }

        internal void SetLastActivity(DateTime value)
        {
            lastActivity = value;
        }

        /// <summary>
        /// When the session last transferred a file.
        /// </summary>
        internal void SetLastFileTransfer(DateTime value)
        {
            lastFileTransfer = value;
        }

        internal int GetLoginAttempts()
        {
            return loginAttempts;
        }

        internal void SetLoginAttempts(int value)
        {
            loginAttempts = value;
        }

        internal DateTime StartTime
        {
            get { return startTime; }
        }

        internal void RecordStartTime()
        {
            startTime = DateTime.Now;
        }

        internal IMessageTranslator GetMessageTranslator()
        {
            return site.Server.GetMessageTranslator();
        }

        /// <summary>
        /// Closes the session when the client has not logged in within the site's login
        /// timeout.
        /// </summary>
        internal virtual void StartLoginTimeout()
        {
            int timeoutLogin = site.Configuration.TimeoutLogin;
            if (timeoutLogin > 0)
                site.Server.GetTimedEventThread().Schedule(timeoutLogin, GetLoginTimeoutName(), new Runner(OnLoginTimeout));
        }

        internal void CancelLoginTimeout()
        {
            site.Server.GetTimedEventThread().Cancel(GetLoginTimeoutName());
        }

        protected string GetLoginTimeoutName()
        {
            return "Login-" + sessionId;
        }

        private void OnLoginTimeout()
        {
            Logger.SetTag(logTag);
            try
            {
                log.Warn("Login timeout: {0}", Name);
                Close();
            }
            catch (Exception e)
            {
                log.Error("OnLoginTimeout", e);
            }
            finally
            {
                Logger.ClearTag();
            }
        }

        /// <summary>
        /// Closes the session's connection, which then tears the session down (Close3).
        /// </summary>
        internal virtual void Close()
        {
            if (connection != null)
                connection.Close();
            else
                Close3();
        }

        /// <summary>
        /// Releases what the session holds once its connection has closed.
        /// </summary>
        internal virtual void Close3()
        {
            if (closed)
                return;
            closed = true;
            if (loggedIn)
            {
                loggedIn = false;
                try
                {
                    site.Server.TriggerManager.RaiseLogOut(this);
                }
                catch (Exception e)
                {
                    log.Warn("Could not tell the triggers of the logout of {0}", e, Name);
                }
            }
            CancelLoginTimeout();
            StopIdleTimer();
            if (sessionToken != null)
                sessionToken.Dispose();
            Authenticator = null;
            log.Debug("Session closed: {0}", Name);
        }

        internal bool IsClosed
        {
            get { return closed; }
        }

        public ConnectionBase GetAuthenticator()
        {
            return connection;
        }

        /// <summary>
        /// Whether the session is on the administration (system) site.
        /// </summary>
        internal bool IsSystemSession()
        {
            return site.IsSystemSite;
        }

        /// <summary>
        /// Whether the server itself runs the session (for a trigger or an extension), not a client.
        /// </summary>
        internal bool IsServerThread()
        {
            return serverThread;
        }

        internal void SetServerThread(bool value)
        {
            serverThread = value;
        }

        /// <summary>
        /// Lets the session do anything in the file system, whatever the permissions.
        /// </summary>
        internal void SetDisableSecurity(bool value)
        {
            disableSecurity = value;
        }

        private bool serverThread;
        private bool disableSecurity;

        #region User and login

        /// <summary>
        /// The user the session logs in as, set when the client names it and before its password
        /// is checked. Setting it forgets the folders and credentials of the previous user.
        /// </summary>
        public FtpUser User
        {
            get { return user; }
            set
            {
                user = value;
                homeDirectory = null;
                currentDirectory = null;
                windowsIdentity = null;
                quotaUsed = -1;
            }
        }

        public PermissionNameResolver UserManager
        {
            get { return site.Server.UserManager; }
        }

        /// <summary>
        /// The password the client logged in with. Set on a logged-in session, it becomes the
        /// user's password, saved to the configuration.
        /// </summary>
        public string Password
        {
            get { return password; }
            set
            {
                if (loggedIn && user != null)
                {
                    EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.UserRow userRow = site.Server.Config.User.FindByUserID(user.UserID);
                    userRow.PasswordHash = EnterpriseDT.Net.FtpServer.Auth.SaltedMd5PasswordCreator.CreateHash(user.UserID.ToString(), value);
                    site.Server.ConfigStore.CommitAsync(true);
                }
                password = value;
            }
        }

        /// <summary>
        /// Whether the user is the site's anonymous user.
        /// </summary>
        public bool IsAnonymous
        {
            get { return user != null && !site.SiteRow.IsAnonymousUserIDNull() && user.UserID == site.SiteRow.AnonymousUserID; }
        }

        public bool IsWindowsUser
        {
            get { return user != null && user.IsWindowsUser(); }
        }

        /// <summary>
        /// The domain of a user named as domain\name; null for other names.
        /// </summary>
        public string DomainName
        {
            get
            {
                int i = UserName != null ? UserName.IndexOf('\\') : -1;
                return i >= 0 ? UserName.Substring(0, i) : null;
            }
        }

        public string[] Groups
        {
            get { return user != null ? user.Groups : null; }
        }

        public string SiteName
        {
            get { return site.Name; }
        }

        public Guid SiteID
        {
            get { return site.SiteID; }
        }

        public Dictionary<string, object> Tags
        {
            get { return tags; }
        }

        public SessionToken SessionToken
        {
            get { return sessionToken; }
            set { sessionToken = value; }
        }

        /// <summary>
        /// Checks the user's password (any password is taken from the anonymous user) and keeps
        /// it. Throws when there is no user or the password is wrong.
        /// </summary>
        internal void Authenticate(string password)
        {
            if (user == null)
                throw new ServerException("Can't authenticate since no user has been set.");
            if (authenticator != null)
                AuthenticateWith(authenticator, password);
            else if (!IsAnonymous)
                windowsIdentity = user.Authenticate(password);
            this.password = password;
        }

        /// <summary>
        /// The site's authenticator that knows the user (null for the configuration's own users):
        /// it checks the password, and is disposed when it is replaced or the session closes.
        /// </summary>
        internal IAuthenticatorPlugIn Authenticator
        {
            get { return authenticator; }
            set
            {
                if (authenticator != null && authenticator != value && authenticator is IDisposable)
                    ((IDisposable)authenticator).Dispose();
                authenticator = value;
                authenticatedHome = null;
            }
        }

        /// <summary>
        /// Has the authenticator check the password; what it gives for the user (home folder,
        /// groups, tags, a password to change) applies to the session.
        /// </summary>
        private void AuthenticateWith(IAuthenticatorPlugIn authenticator, string password)
        {
            Authentication.AuthenticatedUserInfo info = new Authentication.AuthenticatedUserInfo(this, UserName, password, null);
            authenticator.Authenticate(info);
            if (!info.IsCorrectPassword)
                throw new ServerException("Incorrect password");
            Authenticator loaded = authenticator as Authenticator;
            LoadedUserInfo loadedInfo = loaded != null ? loaded.LoadedUserInfo : null;
            authenticatedHome = info.HomeDirectory ?? (loadedInfo != null ? loadedInfo.HomeDirectory : null);
            homeDirectory = null;
            currentDirectory = null;
            user.AddGroups(info.Groups);
            if (loadedInfo != null)
                user.AddGroups(loadedInfo.Groups);
            user.MustChangePassword = info.MustChangePassword;
            foreach (KeyValuePair<string, object> tag in info.Tags)
                tags[tag.Key] = tag.Value;
        }

        /// <summary>
        /// Runs what follows (in a using block) as the Windows user the session logged in as, or
        /// in what the user's authenticator activates; null (no change) for other users.
        /// </summary>
        internal IDisposable Impersonate()
        {
            if (windowsIdentity != null)
                return windowsIdentity.Impersonate();
            // (the password is kept once the authenticator has accepted it)
            return authenticator != null && password != null ? authenticator.Activate() : null;
        }

        public void LoadWindowsUserProfile()
        {
            if (windowsIdentity == null)
                return;
            using (Windows.Identity.WindowsProcessUser.GetInstance().Impersonate())
            {
                new Security.UserProfiles.UserProfileLoader(windowsIdentity).LoadProfile();
            }
        }

        /// <summary>
        /// Serializes the commands of the session (in a using block).
        /// </summary>
        internal IDisposable AcquireLock()
        {
            return new SessionLock(sessionLock);
        }

        private class SessionLock : IDisposable
        {
            private object lockObject;

            internal SessionLock(object lockObject)
            {
                this.lockObject = lockObject;
                Monitor.Enter(lockObject);
            }

            public void Dispose()
            {
                if (lockObject != null)
                    Monitor.Exit(lockObject);
                lockObject = null;
            }
        }

        /// <summary>
        /// Closes the session when the client sends nothing within the site's idle timeout. Started
        /// when a command is done, stopped when the next one begins.
        /// </summary>
        internal void StartIdleTimer()
        {
            int timeoutIdle = site.Configuration.TimeoutIdle;
            if (timeoutIdle > 0)
                site.Server.GetTimedEventThread().Schedule(timeoutIdle, GetIdleTimeoutName(), new Runner(OnIdleTimeout));
        }

        internal void StopIdleTimer()
        {
            site.Server.GetTimedEventThread().Cancel(GetIdleTimeoutName());
        }

        private string GetIdleTimeoutName()
        {
            return "Idle-" + sessionId;
        }

        private void OnIdleTimeout()
        {
            Logger.SetTag(logTag);
            try
            {
                log.Warn("Idle timeout: {0}", Name);
                Close();
            }
            catch (Exception e)
            {
                log.Error("OnIdleTimeout", e);
            }
            finally
            {
                Logger.ClearTag();
            }
        }

        #endregion

        #region Plug-ins

        /// <summary>
        /// The plug-ins a session keeps for itself (such as the SITE command handlers), by name.
        /// </summary>
        internal IPlugIn GetPlugIn(string name)
        {
            IPlugIn plugIn;
            return plugIns.TryGetValue(name, out plugIn) ? plugIn : null;
        }

        internal void AddPlugIn(string name, IPlugIn plugIn)
        {
            if (plugIns.ContainsKey(name))
                throw new ServerException("Session already has a plug-in with the name {0} of type {1}", name, plugIn.GetType().FullName);
            plugIns[name] = plugIn;
        }

        internal object GetPlugInLock()
        {
            return plugIns;
        }

        #endregion

        #region Folders

        /// <summary>
        /// Whether the user's home folder is the root of the paths the user sees.
        /// </summary>
        public bool IsHomeRoot
        {
            get { return site.SiteRow.HomeDirIsRoot; }
        }

        public Guid HomeNodeID
        {
            get { return user != null ? user.GetHomeNodeID(site) : Guid.Empty; }
        }

        /// <summary>
        /// The user's home folder on the site (the folder its SiteUser row names); null when it has
        /// none.
        /// </summary>
        public VirtualFile HomeDirectory
        {
            get
            {
                if (homeDirectory == null && user != null && authenticatedHome != null)
                    homeDirectory = site.FileSystem.GetFile(this, authenticatedHome);
                if (homeDirectory == null && user != null)
                {
                    Guid nodeID = user.GetHomeNodeID(site);
                    if (nodeID != Guid.Empty)
                        homeDirectory = site.FileSystem.GetFile(this, nodeID, "");
                }
                return homeDirectory;
            }
        }

        public string FullHomePath
        {
            get { return HomeDirectory != null ? HomeDirectory.FullPath : null; }
        }

        /// <summary>
        /// The local folder configured for the user's home folder, with the user's name filled in
        /// (the folder adapters fill in these paths, so they are not asked for them).
        /// </summary>
        public string ExtHomePath
        {
            get
            {
                string path = HomeDirectory != null ? HomeDirectory.Node.Configuration : null;
                if (path == null)
                    return null;
                int options = path.IndexOf('?');
                return (options >= 0 ? path.Substring(0, options) : path).Replace("%UserName%", UserName);
            }
        }

        /// <summary>
        /// The local folder configured for the site's folder of home folders.
        /// </summary>
        public string DefaultHomePath
        {
            get
            {
                if (site.SiteRow.IsDefaultHomeDirIDNull() || site.SiteRow.DefaultHomeDirRow == null)
                    return null;
                return site.SiteRow.DefaultHomeDirRow.IsConfigurationNull() ? null : site.SiteRow.DefaultHomeDirRow.Configuration;
            }
        }

        public VirtualFileSystem GetTransport()
        {
            return site.FileSystem;
        }

        /// <summary>
        /// The current folder: the home folder until the client changes it (the root for a session
        /// without one).
        /// </summary>
        internal VirtualFile GetCurrentWorkingDirectory()
        {
            if (currentDirectory == null)
                currentDirectory = HomeDirectory ?? site.FileSystem.GetFile(this, VirtualFile.Separator);
            return currentDirectory;
        }

        /// <summary>
        /// The current folder as the user sees it.
        /// </summary>
        public string GetWorkingDirectory()
        {
            return GetUserRootRelativePath(GetCurrentWorkingDirectory().FullPath);
        }

        /// <summary>
        /// A virtual path as the user sees it: below the home folder, when the site makes it the
        /// root.
        /// </summary>
        public string GetUserRootRelativePath(string path)
        {
            if (!IsHomeRoot || HomeDirectory == null)
                return path;
            string home = HomeDirectory.FullPath;
            if (path == home)
                return VirtualFile.Separator;
            if (path.StartsWith(home.TrimEnd(VirtualFile.SeparatorChar) + VirtualFile.Separator))
                return path.Substring(home.TrimEnd(VirtualFile.SeparatorChar).Length);
            return path;
        }

        /// <summary>
        /// The file or folder a client's path names: an absolute path starts at the root the user
        /// sees (the home folder, when the site makes it the root), any other path at the current
        /// folder; ".." above that root stays at the root.
        /// </summary>
        internal VirtualFile GetVirtualFile(string path)
        {
            VirtualFile current = GetCurrentWorkingDirectory();
            if (path == null || path.Trim().Length == 0)
                return current;
            string userPath = path.StartsWith(VirtualFile.Separator) ? path : VirtualFile.Combine(GetUserRootRelativePath(current.FullPath), path);
            userPath = VirtualFile.Fix(userPath);
            if (!userPath.StartsWith(VirtualFile.Separator))
                userPath = VirtualFile.Separator + userPath;
            if (IsHomeRoot && HomeDirectory != null)
                userPath = VirtualFile.Combine(HomeDirectory.FullPath, userPath.TrimStart(VirtualFile.SeparatorChar));
            VirtualFile file = site.FileSystem.GetFile(this, userPath);
            file.SetRequestedPath(path);
            return file;
        }

        /// <summary>
        /// Makes the folder a client's path names the current folder. Needs the change-folder
        /// permission on it.
        /// </summary>
        internal void ChangeWorkingDirectory(string path)
        {
            VirtualFile directory = GetVirtualFile(path);
            if (!GetFilePermissions(directory)[PermissionBits.DirChange])
                throw new VirtualFilePermissionException(PermissionBits.DirChange, GetUserRootRelativePath(directory.FullPath));
            if (!directory.DirectoryExists(this))
                throw new VirtualDirectoryNotFoundException(GetUserRootRelativePath(directory.FullPath));
            currentDirectory = directory;
        }

        /// <summary>
        /// Creates the folder a client's path names.
        /// </summary>
        internal VirtualFile CreateDirectory(string path)
        {
            VirtualFile directory = GetVirtualFile(path);
            directory.CreateDirectory(this);
            log.Debug("Created directory {0}", directory.FullPath);
            return directory;
        }

        /// <summary>
        /// The local path that a virtual path maps to.
        /// </summary>
        public string GetAdapterFilePath(string vpath)
        {
            return site.FileSystem.GetFile(this, vpath).GetRealPath(this);
        }

        #endregion

        #region Permissions and quota

        /// <summary>
        /// The user's permissions on a file or folder.
        /// </summary>
        public virtual EffectivePermissions GetFilePermissions(VirtualFile file)
        {
            if (disableSecurity)
                return new EffectivePermissions(PermissionBits.All);
            return UserManager.GetEffectivePermissions(user, file, this, site);
        }

        /// <summary>
        /// The user's permissions on the file or folder at an absolute virtual path.
        /// </summary>
        public EffectivePermissions GetFilePermissions(string path)
        {
            return GetFilePermissions(site.FileSystem.GetFile(this, path));
        }

        public virtual EffectivePermissions GetFilePermissions(Guid nodeId, string relPath)
        {
            return GetFilePermissions(site.FileSystem.GetFile(this, nodeId, relPath));
        }

        /// <summary>
        /// Whether the user has a storage quota, which its home folder is held to.
        /// </summary>
        internal bool HasQuota()
        {
            return user != null && user.QuotaStorage > 0 && HomeDirectory != null;
        }

        /// <summary>
        /// The user's storage quota in bytes.
        /// </summary>
        internal long QuotaStorage
        {
            get { return user != null ? user.QuotaStorage : 0; }
        }

        /// <summary>
        /// Whether a file counts towards the quota: whether it is in the home folder.
        /// </summary>
        internal bool IsDataFolder(VirtualFile file)
        {
            string home = HomeDirectory.FullPath.TrimEnd(VirtualFile.SeparatorChar) + VirtualFile.Separator;
            return file.FullPath.StartsWith(home);
        }

        /// <summary>
        /// The bytes the files of the home folder take, counted the first time it is asked for and
        /// kept up to date with ChangeQuota.
        /// </summary>
        internal long CurrentDiskUsage()
        {
            lock (quotaLock)
            {
                if (quotaUsed < 0)
                    quotaUsed = GetFolderSize(HomeDirectory);
                return quotaUsed;
            }
        }

        internal void ChangeQuota(long delta)
        {
            lock (quotaLock)
            {
                quotaUsed = CurrentDiskUsage() + delta;
            }
        }

        /// <summary>
        /// Counts bytes about to be stored against the quota; throws a QuotaException, and counts
        /// nothing, when they do not fit.
        /// </summary>
        internal void ReserveQuota(long bytes)
        {
            lock (quotaLock)
            {
                long excess = CurrentDiskUsage() + bytes - QuotaStorage;
                if (excess > 0)
                    throw new QuotaException(string.Format("Storage quota of {0} bytes reached", QuotaStorage), excess);
                quotaUsed += bytes;
            }
        }

        /// <summary>
        /// A stream that counts what is written through it against the quota.
        /// </summary>
        internal Stream LimitToQuota(Stream stream)
        {
            return new QuotaStream(this, stream);
        }

        private class QuotaStream : Stream
        {
            private IUserSession session;
            private Stream stream;

            internal QuotaStream(IUserSession session, Stream stream)
            {
                this.session = session;
                this.stream = stream;
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                session.ReserveQuota(count);
                stream.Write(buffer, offset, count);
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                return stream.Read(buffer, offset, count);
            }

            public override void Flush()
            {
                stream.Flush();
            }

            public override long Seek(long offset, SeekOrigin origin)
            {
                return stream.Seek(offset, origin);
            }

            public override void SetLength(long value)
            {
                stream.SetLength(value);
            }

            public override bool CanRead
            {
                get { return stream.CanRead; }
            }

            public override bool CanSeek
            {
                get { return stream.CanSeek; }
            }

            public override bool CanWrite
            {
                get { return stream.CanWrite; }
            }

            public override long Length
            {
                get { return stream.Length; }
            }

            public override long Position
            {
                get { return stream.Position; }
                set { stream.Position = value; }
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                    stream.Dispose();
                base.Dispose(disposing);
            }
        }

        internal long GetFolderSize(VirtualFile folder)
        {
            long size = 0;
            foreach (VirtualFileInfo info in folder.GetFileInfos(this, null))
            {
                if (info.IsDirectory)
                    size += GetFolderSize(folder.NewChild(this, info.Name));
                else
                    size += info.Length;
            }
            return size;
        }

        #endregion

        public virtual object GetObject(string name)
        {
            switch (name.ToLower())
            {
                case "session":
                    return this;
                case "site":
                    return site;
                case "server":
                    return site.Server;
                case "connection":
                    return connection;
                case "user":
                    return user;
                case "filesystem":
                    return site.FileSystem;
            }
            return site.Server.GetObject(name);
        }
    }
}
