/*
 * Links the admin client to the server's admin API over a secure FTP connection, and makes each
 * remote operation a call by plug-in and method name that reconnects and retries once on failure.
 * The configuration dataset is fetched once at start-up, edited locally and sent back as a change
 * set. Row edits are re-raised through ConfigRowChanged. Apply progress is reported through
 * ConfigApplying and ConfigApplied, both posted to the main form's thread. A nested session object
 * and GetObject expose the file system, the link itself and the session by name.
 */
namespace ServerHost {
	using System;
	using System.Data;
	using System.Reflection;
	using System.Security.AccessControl;
	using EnterpriseDT.Net.Ftp;
	using EnterpriseDT.Net.Ssh;
	using EnterpriseDT.Net.FtpServer;
	using EnterpriseDT.Net.FtpServer.Admin;
	using EnterpriseDT.Net.FtpServer.Config;
	using EnterpriseDT.Net.FtpServer.Core;
	using EnterpriseDT.Net.FtpServer.FileSystem;
	using EnterpriseDT.Net.FtpServer.Manager;
	using EnterpriseDT.Net.FtpServer.Utility;
	using EnterpriseDT.Util.Debug;
	using Transports;

	internal class AdminServerLink : PlugInProxyBase, IRemoteAccess, IObjectProvider {
		/// <summary>
		/// The session object given to admin-side code. Its user name comes from the admin
		/// connection, and it reports a non-anonymous Windows user with no domain parts. It keeps
		/// its own plug-in and plug-in editor registries, and it throws NotSupportedException for
		/// the members that belong to a user's session on a site.
		/// </summary>
		private class SessionProxy : IObjectProvider, ISession {
			private AdminServerLink serverLink;
			private System.Collections.Generic.Dictionary<string, IPlugIn> plugIns = new System.Collections.Generic.Dictionary<string, IPlugIn>();
			private System.Collections.Generic.Dictionary<string, IPlugIn> plugInEditors = new System.Collections.Generic.Dictionary<string, IPlugIn>();
			public SessionProxy(AdminServerLink serverLink) {
				this.serverLink = serverLink;
			}
			public System.Collections.Generic.Dictionary<string, object> Tags {
				get {
					throw new System.NotSupportedException();
				}
			}
			public System.Net.IPEndPoint RemoteEndPoint {
				get {
					throw new System.NotSupportedException();
				}
			}
			public String HomeDirectoryPath{
				get{
					throw new System.NotSupportedException();
				}
			}
			public String SessionPassword{
				get{
					throw new System.NotSupportedException();
				}
			}
			public String GetUserRootRelativePath(string absolutePath){
				throw new System.NotSupportedException();
			}
			public EffectivePermissions GetFilePermissions(string userPath){
				throw new System.NotSupportedException();
			}
			public void LoadWindowsUserProfile(){
				throw new System.NotSupportedException();
			}
			/// <summary>
			/// Returns null rather than throwing when no plug-in is registered under the name.
			/// </summary>
			public IPlugIn GetPlugIn(string name){
				if (!plugIns.ContainsKey(name))
					return null;
				return (IPlugIn)plugIns[name];
			}
			public void AddPlugIn(string name, IPlugIn plugIn){
				// Names are unique in each registry: a second registration throws
				// PlugInExistsException and the first plug-in stays in place.
				if (plugIns.ContainsKey(name)){
					throw new PlugInExistsException("Session already has a plug-in with the name {0} of type {1}", name,
						plugIn.GetType().FullName);
				}
				plugIns[name] = plugIn;
			}
			public IPlugIn GetPlugInEditor(string name){
				if (!plugInEditors.ContainsKey(name))
					return null;
				return (IPlugIn)plugInEditors[name];
			}
			public void AddPlugInEditor(string name, IPlugIn plugIn){
				if (plugInEditors.ContainsKey(name)){
					throw new PlugInExistsException("Session already has a plug-in with the name {0} of type {1}", name,
						plugIn.GetType().FullName);
				}
				plugInEditors[name] = plugIn;
			}
			public bool IsWindowsUser{
				get{
					return true;
				}
			}
			/// <summary>
			/// The administrator is the user of the admin connection; the members of a user's
			/// session on a site that the manager's file system does not ask for are not supported.
			/// </summary>
			public String UserName {
				get {
					return serverLink.GetConnection().UserName;
				}
			}
			public bool IsAnonymous {
				get {
					return false;
				}
			}
			public EffectivePermissions GetFilePermissions(Guid nodeId, string relPath) { throw new System.NotSupportedException(); }
			public int GetSessionId() { throw new System.NotSupportedException(); }
			public String FullHomePath { get { throw new System.NotSupportedException(); } }
			public String ExtHomePath { get { throw new System.NotSupportedException(); } }
			public String Password { get { throw new System.NotSupportedException(); } set { throw new System.NotSupportedException(); } }
			public String[] Groups { get { throw new System.NotSupportedException(); } }
			public bool IsHomeRoot { get { throw new System.NotSupportedException(); } }
			public String DefaultHomePath { get { throw new System.NotSupportedException(); } }
			public Guid HomeNodeID { get { throw new System.NotSupportedException(); } }
			public String GetAdapterFilePath(string vpath) { throw new System.NotSupportedException(); }
			public String SiteName { get { throw new System.NotSupportedException(); } }
			public Guid SiteID { get { throw new System.NotSupportedException(); } }
			public SessionToken SessionToken { get { throw new System.NotSupportedException(); } set { throw new System.NotSupportedException(); } }
			public String UserNameWithoutDomain {
				get {
					return null;
				}
			}
			public String DomainName {
				get {
					return null;
				}
			}
			/// <summary>
			/// Answers "session" with itself and hands every other name to the server link, which
			/// knows "filesystem" and "remoteaccess" and returns null for anything else.
			/// </summary>
			public object GetObject(string name) {
				switch(name) {
					case "session": return this;
				}
				return serverLink.GetObject(name);
			}
		}

		static readonly object instanceLock = new object();
		static AdminServerLink instance = null;

		/// <summary>
		/// Creates the single instance lazily under a lock, and registers the assembly resolver in
		/// the same step so the handler is added exactly once.
		/// </summary>
		public static AdminServerLink GetInstance() {
			lock(instanceLock) {
				if(instance==null) {
					instance = new AdminServerLink();
					AppDomain.CurrentDomain.AssemblyResolve += 
						new ResolveEventHandler(ResolveAssembly);
				}
				return instance;
			}
		}

		/// <summary>
		/// Maps any requested assembly whose name contains the substring below to the running
		/// assembly; other names return null, so normal resolution goes on.
		/// </summary>
		private static Assembly ResolveAssembly(object sender, ResolveEventArgs args) {
			if (args.Name.Contains("CompleteFTPServer")) {
				return Assembly.GetExecutingAssembly();				
			}
			return null;
		}

		private Logger log = Logger.GetLogger("ServerLink");
		private ConfigDataSet configData;
		private VirtualFileSystem fileSystem;
		private SessionProxy session;

		/// <summary>
		/// Loads the saved connection settings. If reading them throws, the error is logged and, as
		/// when the setting is null, a new connection with a fixed default port and compression
		/// preferred is used. Idle keep-alive is switched off in every case.
		/// </summary>
		private AdminServerLink():
			base(null, typeof(IRemoteAccess)) {
				try {
					ftp = EnterpriseDT.Net.FtpServer.Properties.Settings.Default.ConnectionSettings;
				} catch (Exception e) {
					log.Error("Could not deserialize connection settings.", e);
				}
				if (ftp == null) {
					ftp = new SecureFTPConnection();
					ftp.ServerPort = 14982;
					ftp.CompressionPreferred = true;
				}
				ftp.KeepAliveIdle = false;
				session = new SessionProxy(this);
			}

		public event DataRowChangeEventHandler ConfigRowChanged;

		/// <summary>
		/// Both row handlers forward the event with the whole dataset as sender, whichever table
		/// raised it.
		/// </summary>
		private void OnRowDeleted(object sender, DataRowChangeEventArgs e) {
			if (ConfigRowChanged != null) {
				ConfigRowChanged(configData, e);
			}
		}


		private void OnRowChanged(object sender, DataRowChangeEventArgs e) {
			if (ConfigRowChanged != null) {
				ConfigRowChanged(configData, e);
			}
		}

		/// <summary>
		/// Posts the applying event to the main form's thread without waiting for it; with no main
		/// form nothing is raised. The false argument is ignored by RaiseConfigApplying.
		/// </summary>
		private void BeginProgress() {
			if (App.Launcher.AsyncMessageService.GetMainForm() != null) {
				App.Launcher.AsyncMessageService.GetMainForm().BeginInvoke(new Action<bool>(RaiseConfigApplying), false);
			}
		}

		/// <summary>
		/// Posts ConfigApplied to the main form's thread. With accept true, RaiseConfigApplied also
		/// calls AcceptChanges there, later and asynchronously. With no main form neither happens,
		/// so saved rows stay marked as changed.
		/// </summary>
		private void EndProgress(bool accept) {
			if (App.Launcher.AsyncMessageService.GetMainForm() != null) {
				App.Launcher.AsyncMessageService.GetMainForm().BeginInvoke(
					new Action<bool>(RaiseConfigApplied), accept);
			}
		}


		public event EventHandler ConfigApplying;

		private void RaiseConfigApplying(bool accept) {
			if (ConfigApplying != null) {
				ConfigApplying(this, new EventArgs());
			}
		}


		public event EventHandler ConfigApplied;

		private void RaiseConfigApplied(bool accept) {
			if (ConfigApplied != null) {
				ConfigApplied(this, new EventArgs());
			}
			if (accept) {
				configData.AcceptChanges();
			}
		}

		/// <summary>
		/// Must run before GetConfigData or the "filesystem" object is used. The fetched dataset is
		/// accepted first, so later GetChanges holds only local edits. For SFTP with public-key
		/// authentication the admin password passed on is null. The row handlers are attached only
		/// afterwards, so any edits made by Initialize or SetAdminPassword raise no
		/// ConfigRowChanged but stay pending for the next Save.
		/// </summary>
		public void InitializeConfig() {
			configData = GetConfigDataSet();
			configData.AcceptChanges();

			string pass = ftp.Password;
			if (ftp.Protocol == FileTransferProtocol.SFTP && 
				ftp.AuthenticationMethod == AuthenticationType.PublicKey) {
				pass = null;
			}
			configData.Initialize();
			configData.SetAdminPassword(pass);

			foreach (DataTable d in configData.Tables) {
				d.RowChanged += OnRowChanged;
				d.RowDeleted += OnRowDeleted;
			}

			fileSystem = new VirtualFileSystem(configData, null);
		}

		public ConfigDataSet GetConfigDataSet() {
			return (ConfigDataSet)InvokeAdmin(true,"Admin API", "GetConfigDataSet");
		}
		public void SaveConfigDataSet(ConfigDataSet configDataSet) {
			InvokeAdmin(false, "Admin API", "SaveConfigDataSet", configDataSet);
		}
		public void StartSites() {
			InvokeAdmin(true,"Admin API", "StartSites");
		}
		public void StopSites() {
			InvokeAdmin(true,"Admin API", "StopSites");
		}
		public void StartSite(Guid siteId) {
			InvokeAdmin(true,"Admin API", "StartSite", siteId);
		}
		public void StopSite(Guid siteId) {
			InvokeAdmin(true,"Admin API", "StopSite", siteId);
		}
		/// <summary>
		/// Runs without progress events, as do AreSitesRunning and SaveConfigDataSet.
		/// </summary>
		public SessionInfo[] GetAllActiveSessions() {
			return (SessionInfo[])InvokeAdmin(false,"Admin API", "GetAllActiveSessions");
		}
		public SessionInfo[] GetActiveSessions(Guid siteId) {
			return (SessionInfo[])InvokeAdmin(true,"Admin API", "GetActiveSessions", siteId);
		}
		public void KillSession(Guid siteId, int sessionId) {
			InvokeAdmin(true,"Admin API", "KillSession", siteId, sessionId);
		}
		public WindowsUserInfo[] GetLocalMachineUsers() {
			return (WindowsUserInfo[])InvokeAdmin(true,"Admin API", "GetLocalMachineUsers");
		}
		public WindowsUserInfo[] GetDomainUsers(string domainName, string serverName, int serverType) {
			return (WindowsUserInfo[])InvokeAdmin(true, "Admin API", "GetDomainUsers", 
				domainName, serverName, serverType);
		}
		public string[] GetServerInterfaces() {
			return (string[])InvokeAdmin(true, "Admin API", "GetServerInterfaces");
		}
		public FileSystemEntry[] GetFileSystemEntries(string path, System.IO.FileAttributes includeMask, 
			System.IO.FileAttributes excludeMask) {
			return (FileSystemEntry[])InvokeAdmin(true,"Admin API", "GetFileSystemEntries", 
				path, includeMask, excludeMask);
		}
		public bool AreSitesRunning() {
			return (bool)InvokeAdmin(false,"Admin API", "AreSitesRunning");
		}
		/// <summary>
		/// Returns a null file system before InitializeConfig has run, and null for unknown names.
		/// </summary>
		public object GetObject(string objectName) {
			switch(objectName) {
				case "filesystem": return fileSystem;
				case "remoteaccess": return this;
				case "session": return GetSession();
			}
			return null;
		}
		public SecureFTPConnection GetConnection() {
			return ftp;
		}
		/// <summary>
		/// Throws until InitializeConfig has run.
		/// </summary>
		public ConfigDataSet GetConfigData() {
			if (configData == null) {
				throw new ApplicationException("Server-link not initialized");
			}
			return configData;
		}
		public void SaveChanges() {
			Save(true);
		}
		/// <summary>
		/// Connects if needed, then sends only the changed rows; GetChanges returns null when
		/// nothing changed, and then no call is made. After that, ConfigRowChanged is raised with a
		/// null row and DataRowAction.Nothing as a general refresh. On success, EndProgress(true)
		/// later accepts the changes. On failure the changes stay pending and the exception is
		/// rethrown.
		/// </summary>
		private void Save(bool windowProgress) {
			try {
				if (windowProgress) {
					BeginProgress();
				}
				if (!ftp.IsConnected) {
					ftp.Connect();
				}
				var da = (ConfigDataSet)configData.GetChanges();
				if (da != null) {
					SaveConfigDataSet(da);
				}
				if (ConfigRowChanged != null) {
					ConfigRowChanged(configData, new DataRowChangeEventArgs(null,DataRowAction.Nothing));
				}
				if (windowProgress) {
					EndProgress(true);
				}
			} catch (Exception) {
				if (windowProgress) {
					EndProgress(false);
				}
				throw;
			}
		}
		/// <summary>
		/// If the call throws while the connection is down, the link connects and retries once, and
		/// any error from the retry propagates; if the connection is still up, the first error is
		/// rethrown. With windowProgress set, the applying and applied events bracket the call, but
		/// EndProgress(false) never accepts local changes.
		/// </summary>
		private object InvokeAdmin(bool windowProgress, string plugInName, string methodName, params object[] args) {
			try {
				if (windowProgress) {
					BeginProgress();
				}
				return InvokeBySOAP(plugInName, methodName, args);
			} catch (Exception) {
				if (!ftp.IsConnected) {
					ftp.Connect();
					return InvokeBySOAP(plugInName, methodName, args);
				}
				throw;
			} finally {
				if (windowProgress) {
					EndProgress(false);
				}
			}
		}
		/// <summary>
		/// Sends pending edits with Save(false) before the remote call, so the server works on the
		/// current configuration. One BeginProgress and EndProgress pair covers both steps, and
		/// only success accepts the local changes. The four methods below follow the same pattern.
		/// </summary>
		public byte[] ImportSSHKeyPair(Guid siteId, SSHPublicKeyAlgorithm type, byte[] privateKey, string password) {
			try {
				BeginProgress();
				Save(false);
				byte[] res = (byte[])InvokeAdmin(false,"Admin API", "ImportSSHKeyPair", siteId, type, privateKey, password);
				EndProgress(true);
				return res;
			} catch (Exception) {
				EndProgress(false);
				throw;
			}
		}
		public byte[] GenerateSSHKeyPairRSA(Guid siteId, int keySize) {
			try {
				BeginProgress();
				Save(false);
				byte[] res = (byte[])InvokeAdmin(false,"Admin API", "GenerateSSHKeyPairRSA", siteId, keySize);
				EndProgress(true);
				return res;
			} catch (Exception) {
				EndProgress(false);
				throw;
			}
		}
		public byte[] GenerateSSHKeyPairDSA(Guid siteId) {
			try {
				BeginProgress();
				Save(false);
				byte[] res = (byte[])InvokeAdmin(false,"Admin API", "GenerateSSHKeyPairDSA", siteId);
				EndProgress(true);
				return res;
			} catch (Exception) {
				EndProgress(false);
				throw;
			}
		}
		public byte[] GenerateSSLCertificate(Guid siteId, CertificateInfo info) {
			try {
				BeginProgress();
				Save(false);
				byte[] res = (byte[])InvokeAdmin(false,"Admin API", "GenerateSSLCertificate", siteId, info);
				EndProgress(true);
				return res;
			} catch (Exception) {
				EndProgress(false);
				throw;
			}
		}
		public void ImportSSLCertificate(Guid siteId, byte[] bytes) {
			try {
				BeginProgress();
				Save(false);
				InvokeAdmin(false,"Admin API", "ImportSSLCertificate", siteId, bytes);
				EndProgress(true);
			} catch (Exception) {
				EndProgress(false);
				throw;
			}
		}
		public void CreateDirectory(String path){
			InvokeAdmin(true,"Admin API", "CreateDirectory", path);
		}
		public void AddWindowsACE(string path, string user, FileSystemRights rights, 
			AccessControlType type){
			InvokeAdmin(true,"Admin API", "AddWindowsACE", path, user, rights, type);
		}
		public WindowsEffectivePermissions[] GetWindowsPermissions(string path){
			return (WindowsEffectivePermissions[])InvokeAdmin(true,"Admin API", "GetWindowsPermissions", path);
		}
		public ISession GetSession() {
			return session;
		}
		public TemporaryBan[] GetCurrentAutoBans(Guid siteId){
			return (TemporaryBan[])InvokeAdmin(true,"Admin API", "GetCurrentAutoBans", siteId);
		}
		public void UnbanAddress(Guid siteId, string address){
			InvokeAdmin(true,"Admin API", "UnbanAddress", siteId, address);
		}
		public void UnbanAllAddresses(Guid siteId){
			InvokeAdmin(true,"Admin API", "UnbanAllAddresses", siteId);
		}
		public VirtualFileSystem GetFileSystem() {
			return fileSystem;
		}
		/// <summary>
		/// Decided only by the connection's server address.
		/// </summary>
		public bool IsLocalServer() {
			return LocalAddress.IsAddressLocal(ftp.ServerAddress);
		}
	}
}
