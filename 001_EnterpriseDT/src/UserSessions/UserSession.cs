/*
 * Holds the per-connection state of an FTP server session: a numbered identity, the authenticated
 * user and credential, the current virtual directory, timers and plug-ins. Setting User resolves
 * the home directory and changes the log prefix. Path, permission and authentication calls read
 * user and home_directory, so User must be set before them. Command paths pass through ResolvePath
 * and a permission check against the site's virtual file system before the current directory
 * changes. Idle and login timers are registered with a server-wide timer under keys built from the
 * session number, and Close raises SessionClosed, closes the connection and releases the user.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Security.Principal;

using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using EnterpriseDT.Util;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.Ssh;

using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Net.FtpServer.FileSystem.Adapters;

using System.Security;

using System.Runtime.CompilerServices;

namespace UserSessions {
	/// <summary>
	/// UserSession groups together the state of a single connection to the FTP server. 
	/// </summary>
	internal abstract class UserSession: IObjectProvider, ISession {
		
		/// <summary>
		/// Static, so every session reports the same folder name through UsersFolderName.
		/// </summary>
		private static string user_object_path = "users";


		/********************************/
		/* INTERNAL SESSION DATA FIELDS */
		/********************************/

		private Logger debug = Logger.GetLogger("UserSession");

		/// <summary>
		/// Guards nextSessionNumber so that sessions built on different threads each get a distinct
		/// number.
		/// </summary>
		static private object sessionCounterLock = new object();
		static private int nextSessionNumber = 0;

		/// <summary>
		/// Set once in the constructor; it feeds the log prefix and both timer keys.
		/// </summary>
		private int sessionNumber;
		private Sites.SiteRunner site;
		private System.DateTime lastTransferTime;
		private bool loggedIn;

		private DateTime startTime = DateTime.Now;
		private DateTime closureTime;
		private DateTime lastActivityTime = DateTime.Now;

		private Ftp.Users.FtpUserBase user;
		private KPbTmZJ3l540Ks5Re4E.UserCredential credential;
		private Dictionary<string, object> tags = new Dictionary<string, object>();


		/// <summary>
		/// Log prefix: "[n]" until a user is set, then "[n:name]".
		/// </summary>
		private string sessionID;
		/// <summary>
		/// Set only after user.Authenticate returns without throwing; exposed as SessionPassword.
		/// </summary>
		private string password;
		private int transferCount;
		/// <summary>
		/// Set to the home directory whenever User is assigned, then replaced by ChangeDirectory,
		/// so it holds the current directory.
		/// </summary>
		private VirtualPath home_directory;


		/********************/
		/* CONN DATA FIELDS */
		/********************/
		protected al.ClientConnection connection;
		private System.Security.Principal.WindowsIdentity user_identity;




		/**************************/
		/* SESSION CLOSED NOTIFY  */
		/**************************/

		private SessionClosedEventHandler SessionClosedListner;


		/// <summary>
		/// Numbers are handed out from 0 under the lock, so the first session logs as "[0]".
		/// </summary>
		internal UserSession(Sites.SiteRunner site, al.ClientConnection connection) {
			lock(sessionCounterLock) {
				sessionNumber = nextSessionNumber++;
			}
			sessionID = "[" + sessionNumber + "]";
			this.site = site;
			this.connection = connection;
			startTime = DateTime.Now;
			user_identity = site.Server.LaunchUserIdentity;
		}

		internal abstract void ReleaseResources();

		#region Internal Session Api
		/****************************/
		/* INTERNAL SESSION API     */
		/****************************/

		internal DateTime CreatedTime {
			get { return startTime; }
		}

		internal bool IsLoggedIn {
			get { return loggedIn; }
			set { loggedIn = value; }
		}


		internal DateTime LastTransferTime {
			get { return lastTransferTime; }
			set { lastTransferTime = value; }
		}


		internal int SessionId {
			get { return sessionNumber; }
		}

		internal string LogPrefix {
			get { return sessionID; }
		}


		internal DateTime LastCommandTime {
			get { return lastActivityTime; }
			set { lastActivityTime = value; }
		}


		internal int TransferCount {
			get { return transferCount; }
			set { transferCount = value; }
		}


		internal DateTime ClosedTime {
			get { return closureTime; }
		}


		internal string UsersFolderName {
			get { return user_object_path; }
		}


		internal Ftp.Users.FtpUserBase User {
			get { return user; }
			// Needs a non-null value, because it reads UserName and resolves the home node. Each
			// assignment also resets the current directory to home.
			set {
				user = value;
				// Establish the home directory (also the current directory)
				home_directory = ResolveHomeDirectory();
				sessionID = "[" + sessionNumber + ":" + user.UserName + "]";
				debug.Debug("Session user set to '" + user.UserName + "'");
			}
		}




		/// <summary>
		/// Looks up the user's home node by its access id on this site and returns the "." path
		/// within that node.
		/// </summary>
		internal EnterpriseDT.Net.FtpServer.FileSystem.VirtualPath ResolveHomeDirectory() {
			FileSystemNode homeNode = site.FileSystem.GetNode(this, user.GetAccessId(site));
			return site.FileSystem.GetFile((ISession)this, homeNode, ".");
		}


		/// <summary>
		/// The current directory relative to the user root when Site.AccountPolicy.hj() is true;
		/// otherwise the full path.
		/// </summary>
		internal string CurrentRelativePath {
			get { return this.GetUserRootRelativePath(home_directory.FullPath); }
		}


		internal VirtualPath CurrentDirectory {
			get { return home_directory; }
			set { home_directory = value; }
		}


		internal Sites.SiteRunner Site {
			get { return site; }
		}


		internal VirtualFileSystem FileSystem {
			get { return site.FileSystem; }
		}


		internal ConEwRJUcUyRC4357cu.SecurityPolicy UserManager {
			get { return site.SecurityPolicy; }
		}



		/*****************/
		/* CONNECTION API */
		/*****************/

		internal al.ClientConnection Connection {
			get { return connection; }
		}

		/// <summary>
		/// Get the session password, which may be used to establish encrypted
		/// sessions using SSL or SSH
		/// </summary>
		public string SessionPassword {
			get { return password; }
		}

		#endregion


		#region Internal Session API

		/// <summary>
		/// The closure time is stamped first so listeners can read ClosedTime, and listeners run
		/// before the connection is closed. OnIdleTimeout also calls this.
		/// </summary>
		internal virtual void Close() {
			closureTime = DateTime.Now;
			// Raise the session closed notification
			if (SessionClosedListner != null) {
				SessionClosedListner(this, new SessionClosedEventArgs(this));
			}
			// Close the connection
			connection.Close();
			// Free the user object
			ReleaseUser();
		}

		/// <summary>
		/// A session that never had a user set skips the OnLoaded call.
		/// </summary>
		internal virtual void ReleaseUser() {
			if (user != null) {
				user.OnLoaded();
			}
		}

		#endregion Internal Session API


		#region FTP Commands Internal Session API

		/// <summary>
		/// Permission is checked before existence, so a forbidden directory reports a permission
		/// error rather than not-found. CurrentDirectory changes only if both checks pass.
		/// </summary>
		internal void ChangeDirectory(string path) {
			debug.Debug("Change directory to '" + path + "'");
			EnterpriseDT.Net.FtpServer.FileSystem.VirtualPath newDirectory = this.ResolvePath(path);
			if (!GetEffectivePermissions(newDirectory)[EnterpriseDT.Net.FtpServer.FileSystem.PermissionBits.DirChange]) {
				throw new EnterpriseDT.Net.FtpServer.FileSystem.VirtualFilePermissionException(EnterpriseDT.Net.FtpServer.FileSystem.PermissionBits.DirChange, this.GetUserRootRelativePath(newDirectory.FullPath));
			}
			if (!newDirectory.DirectoryExists(this)) {
				string message = "Failed to find directory " + newDirectory.FullPath;
				debug.Error(message);
				throw new EnterpriseDT.Net.FtpServer.FileSystem.VirtualDirectoryNotFoundException(message);
			}
			this.CurrentDirectory = newDirectory;
		}

		/// <summary>
		/// Null or blank input returns the current directory. A path starting with "/" is resolved
		/// from the file system root when hj() is false and from the user's home when it is true.
		/// For example, "/docs" with hj() true resolves under home. Other paths resolve from the
		/// current directory.
		/// </summary>
		internal EnterpriseDT.Net.FtpServer.FileSystem.VirtualPath ResolvePath(string path) {
			if (path == null || path.Trim() == string.Empty) {
				return CurrentDirectory;
			}
			if (path.StartsWith("/")) {
				if (!this.Site.AccountPolicy.hj()) {
					return this.Site.FileSystem.GetFile((ISession)this, path);
				}
				return ResolveHomeDirectory().GetRelativeVirtualPath(this, path);
			}
			return CurrentDirectory.GetRelativeVirtualPath(this, path);
		}

		/// <summary>
		/// Resolves the path the same way as ChangeDirectory, creates the directory and returns its
		/// path.
		/// </summary>
		internal EnterpriseDT.Net.FtpServer.FileSystem.VirtualPath CreateDirectory(string path) {
			EnterpriseDT.Net.FtpServer.FileSystem.VirtualPath directory = ResolvePath(path);
			// Create directory
			directory.CreateDirectory(this);
			debug.Debug("Create directory '{0}'", new object[] { directory.FullPath });
			return directory;
		}

		internal EnterpriseDT.Net.FtpServer.FileSystem.EffectivePermissions GetEffectivePermissions(EnterpriseDT.Net.FtpServer.FileSystem.VirtualPath path) {
			return GetNodePermissions(path.Node);
		}

		internal EnterpriseDT.Net.FtpServer.FileSystem.EffectivePermissions GetNodePermissions(EnterpriseDT.Net.FtpServer.FileSystem.FileSystemNode node) {
			// Grants every permission bit when the user's Limits equals the drCTTWPQi value and
			// the node's adapter handles permissions itself. Otherwise the node's applied owner
			// and group rules decide.
			if (User.Limits == ay.DataSetInitializer.drCTTWPQi() && node.NodeType.GetFileSystemAdapter(this).HandlesPermissions) {
				return new EnterpriseDT.Net.FtpServer.FileSystem.EffectivePermissions(EnterpriseDT.Net.FtpServer.FileSystem.PermissionBits.All);
			}
			EnterpriseDT.Net.FtpServer.FileSystem.NodePermissions permissions = node.GetAppliedPermissions(this);
			// Ownership is a UniqueId match. Group membership is the user's AcceptVisitor result
			// for what the security policy's oDSpNpQ80 returns for the group id.
			bool isOwner = permissions.OwnerID == User.UniqueId;
			bool isGroupMember = User.AcceptVisitor(site.SecurityPolicy.oDSpNpQ80(permissions.GroupID));
			return permissions.GetEffectivePermissions(isOwner, isGroupMember);
		}

		/// <summary>
		/// Both activity times are reset to now, so they count from the login moment.
		/// </summary>
		internal void OnLoggedIn() {
			debug.Log(EnterpriseDT.Util.Debug.Level.INFO, "Logged in {0}", new object[] { LogPrefix });
			loggedIn = true;
			LastTransferTime = DateTime.Now;
			LastCommandTime = DateTime.Now;
		}

		/// <summary>
		/// The first credential obtained is kept and later calls do not replace it. If no user is
		/// set, this throws ServerException.
		/// </summary>
		internal void AuthenticatePassword(string userPassword) {
			if (user != null) {
				KPbTmZJ3l540Ks5Re4E.UserCredential userCredential = user.Authenticate(userPassword);
				if (credential == null) {
					credential = userCredential;
				}
				password = userPassword;
			} else {
				throw new EnterpriseDT.Net.FtpServer.Core.ServerException("Can't authenticate since no user has been set.");
			}
		}

		/// <summary>
		/// Returns true whenever any credential is held, including one from an earlier call, not
		/// only when this key check succeeds.
		/// </summary>
		internal bool AuthenticatePublicKey(PublicKeyAlgorithm algorithm, byte[] keyData, byte[] signature) {
			if (user != null) {
				KPbTmZJ3l540Ks5Re4E.UserCredential userCredential = user.VerifyPublicKey(algorithm, keyData, signature);
				if (credential == null) {
					credential = userCredential;
				}
				return credential != null;
			} else {
				throw new EnterpriseDT.Net.FtpServer.Core.ServerException("Can't authenticate since no user has been set.");
			}
		}

		/// <summary>
		/// Returns null when there is no credential; a using block accepts null.
		/// </summary>
		internal IDisposable Impersonate() {
			// If there is security context, impersonate the user and return the impersonation context object
			if (credential != null) {
				return credential.BeginImpersonation();
			}
			return null;
		}

		/// <summary>
		/// Plug-ins and plug-in editors are kept in separate maps, so the same name can be used in
		/// each.
		/// </summary>
		private Dictionary<string, IPlugIn> plugIns = new Dictionary<string, IPlugIn>();

		private Dictionary<string, IPlugIn> plugInEditors = new Dictionary<string, IPlugIn>();

		/// <summary>
		/// An unknown name returns null instead of throwing.
		/// </summary>
		public IPlugIn GetPlugIn(string name) {
			if (!plugIns.ContainsKey(name)) {
				return null;
			}

			return plugIns[name];
		}

		/// <summary>
		/// Each name can be added once; a second add throws, even for the same plug-in object.
		/// </summary>
		public void AddPlugIn(string name, IPlugIn plugIn) {
			if (plugIns.ContainsKey(name)) {
				throw new PlugInExistsException("Session already has a plug-in with the name {0} of type {1}", name, plugIn.GetType().FullName);
			}

			plugIns[name] = plugIn;
		}

		public IPlugIn GetPlugInEditor(string name) {
			if (!plugInEditors.ContainsKey(name)) {
				return null;
			}

			return plugInEditors[name];
		}

		public void AddPlugInEditor(string name, IPlugIn plugIn) {
			if (plugInEditors.ContainsKey(name)) {
				throw new PlugInExistsException("Session already has a plug-in with the name {0} of type {1}", name, plugIn.GetType().FullName);
			}

			plugInEditors[name] = plugIn;
		}

		/// <summary>
		/// A zero or negative timeout from the policy disables the idle timer. The timer is keyed
		/// by IdleTimerKey so CancelIdleTimeout can remove it, and when it fires OnIdleTimeout
		/// closes the session.
		/// </summary>
		internal void StartIdleTimeout() {
			int idle_timeout = site.AccountPolicy.RhSJeLAUv();
			if (idle_timeout > 0) {
				debug.Log(EnterpriseDT.Util.Debug.Level.DEBUG, "Launching idle timeout ({0} ms): {1}", new object[] {
					idle_timeout,
					LogPrefix
				});
				site.Server.x8dLDoyak().afo(idle_timeout, new gIG97mJmKEUdZyMivwT.TimeoutCallback(OnIdleTimeout), IdleTimerKey);
			}
		}

		internal void CancelIdleTimeout() {
			debug.Log(EnterpriseDT.Util.Debug.Level.DEBUG, "Cancelling idle timeout for {0}", new object[] { LogPrefix });
			site.Server.x8dLDoyak().afp(IdleTimerKey);
		}

		private string IdleTimerKey {
			get { return "Idle-" + SessionId; }
		}

		/// <summary>
		/// Runs from the timer, so exceptions from Close are logged here rather than passed on.
		/// </summary>
		private void OnIdleTimeout(object state) {
			debug.Log(EnterpriseDT.Util.Debug.Level.DEBUG, "OnIdleTimeout: {0}", new object[] { LogPrefix });
			try {
				Close();
			} catch (Exception ex) {
				debug.Error("OnIdleTimeout", ex);
			}
		}

		/// <summary>
		/// Removes the timer registered under LoginTimerKey; for example, session 7 uses "Login-7".
		/// </summary>
		internal void CancelLoginTimeout() {
			debug.Log(EnterpriseDT.Util.Debug.Level.DEBUG, "Cancelling login timeout for {0}", new object[] { LogPrefix });
			site.Server.x8dLDoyak().afp(LoginTimerKey);
		}

		internal string LoginTimerKey {
			get { return "Login-" + SessionId; }
		}

		#endregion

		#region IObjectProvider Members

		/// <summary>
		/// The three session-level names match case-insensitively; any other name is passed to the
		/// server's GetObject.
		/// </summary>
		public object GetObject(string name) {
			switch (name.ToLower()) {
				case "session":
					return this;
				case "user":
					return user;
				case "site":
					return site;
				default:
					return site.Server.GetObject(name);
			}
		}

		#endregion

		#region ISession Members

		/// <summary>
		/// Raised when the session is closed.
		/// </summary>
		public event SessionClosedEventHandler SessionClosed {
			// Synchronized accessors lock on the instance while they change the private delegate
			// that Close invokes.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				SessionClosedListner += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				SessionClosedListner -= value;
			}
		}

		/// <summary>
		/// Tags associated with this session. This can be used as a temporary/ad-hoc
		/// storage mechanism where required.
		/// </summary>
		public Dictionary<string, object> Tags {
			get { return tags; }
		}

		/// <summary>
		/// Get the remote address and port of the connection
		/// </summary>
		public IPEndPoint RemoteEndPoint {
			get {
				// Returns null when there is no connection instead of throwing.
				if (Connection == null) {
					return null;
				}
				return Connection.msBt3v0qP();
			}
		}

		/// <summary>
		/// Obtain the effective user permissions given a path on 
		/// the filesystem
		/// </summary>
		/// <param name="path">The target path</param>
		/// <returns>The permissions of the current user (or default user if not authenticated)</returns>
		public EnterpriseDT.Net.FtpServer.FileSystem.EffectivePermissions GetFilePermissions(string path) {
			// Unlike ResolvePath, this passes the path straight to the file system, without the
			// current-directory or home-directory handling.
			return GetEffectivePermissions(site.FileSystem.GetFile((ISession)this, path));
		}

		/// <summary>
		/// Full path of the session's current directory
		/// </summary>
		public string HomeDirectoryPath {
			// Returns the current directory, which equals the home path only until ChangeDirectory
			// runs.
			get {
				return this.CurrentDirectory.FullPath;
			}
		}

		public bool IsWindowsUser {
			get { return User.Permissions == ZEtghOLbIqaV1ixBaIV.DataSetBinder.drCTTWPQi(); }
		}

		/// <summary>
		/// With hj() false the path is returned unchanged. Otherwise the home root maps to "/", and
		/// paths under it lose the root prefix and get forward slashes; for example, root
		/// "\ftp\bob" and path "\ftp\bob\in\a" give "/in/a". Paths outside the root return the
		/// current directory's full path.
		/// </summary>
		public string GetUserRootRelativePath(string path) {
			if (!this.Site.AccountPolicy.hj()) {
				return path;
			}
			string rootPath = ResolveHomeDirectory().FullPath;
			if (path == rootPath) {
				return "/";
			} else if (path.StartsWith(rootPath)) {
				return path.Substring(rootPath.Length).Replace("\\", "/");
			}
			return this.CurrentDirectory.FullPath;
		}

		public void LoadWindowsUserProfile() {
			User.LoadProfile();
		}

		public string UserNameWithoutDomain {
			get {
				return WindowsUsers.WindowsUserHelper.WyckSTrQU(User.UserName);
			}
		}

		public string DomainName {
			get {
				return WindowsUsers.WindowsUserHelper.GetDomainFromUserName(User.UserName);
			}
		}



		#endregion
	}
}
