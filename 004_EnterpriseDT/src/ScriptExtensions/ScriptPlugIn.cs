using System;
using System.IO;
using System.Threading;
using App.Converters;
using App.Scripting;
using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Net.FtpServer.Utility;
using EnterpriseDT.Util.Debug;
using Jint;
using Jint.Native;

namespace ScriptExtensions
{
	/// <summary>
	/// Helper object containing the script that gets compiled by the Jint JS parser,
	/// the parser engine, and the FileSystemWatcher that watches for changes to the
	/// JavaScript file on disk.
	/// </summary>
	internal class ScriptPlugIn : IDisposable
	{
		private Logger logger;
		private Guid extensionId;
		private string displayName;
		private string currentConfig;
		private string path;
		private string relativePath;
		private ScriptEngineHost engine;
		private FileSystemWatcher watcher;
		private JsHostBridge session;
		private bool running;
		private AutoResetEvent disposeEvent;
		private string lastConfig;
		private EngineCreatedHandler initHandler;
		private EventHandler reloadingEvt;
		private EventHandler reloadedEvt;

		/// <summary>
		/// Adds a handler that is called before running a script.
		/// </summary>
		public void AddScriptPreparing(EventHandler handler)
		{
			reloadingEvt += handler;
		}

		/// <summary>
		/// Removes a handler that is called before running a script.
		/// </summary>
		public void RemoveScriptPreparing(EventHandler handler)
		{
			reloadingEvt -= handler;
		}

		/// <summary>
		/// Adds a handler that is called after running a script.
		/// </summary>
		public void AddScriptExecuted(EventHandler handler)
		{
			reloadedEvt += handler;
		}

		/// <summary>
		/// Removes a handler that is called after running a script.
		/// </summary>
		public void RemoveScriptExecuted(EventHandler handler)
		{
			reloadedEvt -= handler;
		}

		/// <summary>
		/// Gets the Jint parser engine for scripts managed by this object.
		/// </summary>
		internal ScriptEngineHost GetEngine()
		{
			return engine;
		}

		/// <summary>
		/// Gets the current session.
		/// </summary>
		internal PlugInHosts.IUserSession UserSession
		{
			get { return session.UserSession; }
		}

		/// <summary>
		/// Gets the full path of the script file.
		/// </summary>
		internal string GetScriptPath()
		{
			return path;
		}

		/// <summary>
		/// Gets the path of the script file, relative to the installation directory
		/// if the file lies within it.
		/// </summary>
		internal string GetRelativeScriptPath()
		{
			return relativePath;
		}

		/// <summary>
		/// Gets the function called after the engine has been created.
		/// </summary>
		internal EngineCreatedHandler GetEngineCreated()
		{
			return initHandler;
		}

		/// <summary>
		/// Sets the function called after the engine has been created.
		/// </summary>
		internal void SetEngineCreated(EngineCreatedHandler value)
		{
			initHandler = value;
		}

		/// <summary>
		/// Initializes the object with a script. Calls SetConfiguration().
		/// </summary>
		internal void Initialize(PlugInHosts.IUserSession session, Guid extensionId, string name, string configuration, string filename)
		{
			this.session = new JsHostBridge(session);

			this.extensionId = extensionId;
			this.displayName = name;
			SetConfiguration(configuration, filename);
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public ScriptPlugIn()
		{
			logger = Logger.GetLogger("ExtensionScriptHelper");
			running = true;
			disposeEvent = new AutoResetEvent(false);
			lastConfig = "";
		}

		private void SetConfiguration(string configuration, string configurationPath)
		{
			currentConfig = configuration;
			// The previous watcher is unhooked before paths are recomputed, so a change to the old
			// file cannot reload the script after the configuration has switched.
			if (this.watcher != null) {
				this.watcher.Changed -= watcher_Changed;
				this.watcher.Deleted -= watcher_Deleted;
				watcher = null;
			}
			if (configurationPath != null) {
				if (Path.IsPathRooted(configurationPath)) {
					path = configurationPath;
					// A rooted path under the install directory is stored without that prefix and
					// its leading backslashes. For example, "C:\\Srv\\ext\\a.js" with InstallDir
					// "C:\\Srv" gives "ext\\a.js".
					if (configurationPath.StartsWith(PlugIns.PlugInManager.InstallDir)) {
						relativePath = configurationPath.Substring(PlugIns.PlugInManager.InstallDir.Length).TrimStart('\\');
					} else {
						relativePath = configurationPath;
					}
				} else {
					// A relative path is resolved against the install directory, and relativePath
					// keeps the text as given.
					path = Path.Combine(PlugIns.PlugInManager.InstallDir, configurationPath);
					relativePath = configurationPath;
				}
			} else {
				path = relativePath = null;
			}

			// A file that exists takes precedence over the script text in the configuration. The
			// text is used only when the path is null or the file is missing.
			if (path != null && File.Exists(path)) { //watch a file:
				watcher = new FileSystemWatcher();
				// Only LastWrite is watched, so a rename does not trigger a reload.
				watcher.NotifyFilter = NotifyFilters.LastWrite;
				watcher.Path = Path.GetDirectoryName(path);
				watcher.Filter = Path.GetFileName(path);
				watcher.Changed += watcher_Changed;
				watcher.Deleted += watcher_Deleted;
				watcher.EnableRaisingEvents = true;
				// The watcher is enabled before the first read, so a write made during the initial
				// load still raises Changed.
				ReloadFromFile();
			} else {
				if (configuration != null) {   //run the script stored in the configuration
					LoadScript(configuration);
				} else { //no script
					// With no script, a bare engine is still created so GetEngine never returns
					// null after initialization.
					engine = new ScriptEngineHost();
				}
			}
		}

		/// <summary>
		/// Disposes.
		/// </summary>
		public void Dispose()
		{
			if (watcher != null) {
				watcher.Changed -= watcher_Changed;
				watcher.Deleted -= watcher_Deleted;
				watcher = null;
			}
			// Setting the event wakes any ReadScriptFile waiting on it. The running flag makes a
			// second Dispose call do nothing.
			if (running) {
				running = false;
				disposeEvent.Set();
			}
		}

		/// <summary>
		/// Processes the Updated event of a loaded PlugIn by applying the new configuration.
		/// </summary>
		public void OnPlugInUpdated(object sender, PlugInUpdateEventArgs e)
		{
			string configuration = e.PlugInConfiguration, configurationPath = e.PlugInConfigurationPath;
			// The log tag is captured on the calling thread and set on the worker, so entries from
			// the background update keep the caller's context.
			var logTag = Logger.GetTag();
			//Execute in a background thread.
			AsyncRunner.RunBackground(() => {
				try {
					Logger.SetTag(logTag);
					SetConfiguration(configuration, configurationPath);
				} catch (Exception ex) {
					logger.Error("Error while updating extension {0}", ex, displayName);
				} finally {
					Logger.ClearTag();
				}
			});
		}

		private void ReloadFromFile()
		{
			string content = ReadScriptFile();
			// A null result means the object was disposed during the retry loop, so the reload is
			// dropped without touching the engine.
			if (content == null) {  //wait timeout for disposed, exit operation :
				return;
			}
			// The watcher often raises several Changed events for one save, so unchanged text is
			// ignored to avoid running the script twice.
			if (content == lastConfig) {  //no changes, do not reload
				return;
			}
			LoadScript(content);
		}

		private void LoadScript(string script)
		{
			ScriptRunState info;
			ScriptEngineHost previous = engine;
			// The state table is shared with other plug-ins, so lookups take its lock. The indexer
			// expects an entry for extensionId to exist already.
			lock (PlugIns.PlugInManager.GetPlugInStates()) {
				info = PlugIns.PlugInManager.GetPlugInStates()[extensionId];
			}
			try {
				// Recorded before running, so a script that fails to compile or run is still
				// treated as current and is not retried until its text changes.
				lastConfig = script;
				info.SetLastCheckedTime(DateTime.Now);
				engine = new ScriptEngineHost();
				EnterpriseDT.Net.FtpServer.Http.Javascript.GetWorkDirDelegate GetWorkDirDelegate = () => Path.GetDirectoryName(path);
				FtpJavascriptBridge.ConfigureEngine(engine, GetWorkDirDelegate, null, session, null);
				// The creation callback runs after the bridge objects are configured and before
				// the script, so it can add or replace globals the script uses.
				if (initHandler != null) {
					initHandler(engine);
				}
				engine.AllowClr(true);
				engine.DisableSecurity();
				// Preparing handlers fire only once the engine is fully configured. Executed
				// handlers fire only when Run completes without throwing.
				OnScriptPreparing();
				engine.Run(script, null);
				OnScriptExecuted();
				info.Exception = null;
				logger.Info("{0} - parsed OK", relativePath != null ? relativePath : "script stored in server configuration");
			} catch (JintCompileException ex) {
				info.Exception = ex;
				foreach (JintCompileError error in ex.Errors) {
					logger.Error("JSS compile error: " + error.Message + " (line " + error.LineNumber + ", column " + error.CharNumber + ")");
				}
			} catch (JintRuntimeException ex) {
				info.Exception = ex;
				logger.Error("{0}: {1}", null, ex.Message, GetEngine().CurrentSourceCode);
			} catch (Exception ex) {
				info.Exception = ex;
				logger.Error("Error initializing plug-in {0}", ex, displayName);
			} finally {
				// The replaced engine is disposed on every path, so the engine field keeps the
				// instance created by this load.
				if (previous != null && previous != engine) {
					previous.Dispose();
				}
			}
		}

		private void OnScriptPreparing()
		{
			if (reloadingEvt != null) {
				reloadingEvt(this, new EventArgs());
			}
		}

		private void OnScriptExecuted()
		{
			if (reloadedEvt != null) {
				reloadedEvt(this, new EventArgs());
			}
		}

		private string ReadScriptFile()
		{
			DateTime start = DateTime.Now;
			// Retries for up to 10 seconds because a Changed event can arrive while the writer
			// still holds the file open. Each failed read waits 100 ms on the dispose event, so
			// disposing ends the wait at once and yields null.
			while ((DateTime.Now - start).TotalSeconds < 10) {
				try {
					return File.ReadAllText(path);
				} catch (IOException) {
					if (disposeEvent.WaitOne(100, false)) {
						return null;
					}
				}
			}
			throw new IOException("Could not read file for 10 seconds after it was changed");
		}

		#region file watching & updating
		/// <summary>
		/// Set on the watcher thread and cleared on the background thread after the reload
		/// finishes. Events that arrive while a reload is pending are ignored, and lastConfig
		/// filters a repeat once it completes.
		/// </summary>
		private bool observedChange; //flag to not monitor a file twice 
		private void watcher_Changed(object sender, FileSystemEventArgs e)
		{
			if (observedChange) {
				return;
			}
			observedChange = true;
			// Runs on a background thread so the watcher's event thread is not held for up to 10
			// seconds by ReadScriptFile.
			EnterpriseDT.Net.FtpServer.Utility.AsyncRunner.RunBackground(() => {
				try {
					ReloadFromFile();
				} catch (Exception ex) {
					logger.Error(ex);
				} finally {
					observedChange = false;
				}
			});
		}

		private void watcher_Deleted(object sender, FileSystemEventArgs e)
		{
			// Deleting the file only swaps in an empty engine. lastConfig is kept, so re-creating
			// the file with the same text will not rerun it.
			engine = new ScriptEngineHost();
		}
		#endregion

		#region converters

		/// <summary>
		/// Converts session to JsObject.
		/// </summary>
		/// <param name="session">The session.</param>
		internal JsObject BuildSessionObject(EnterpriseDT.Net.FtpServer.Core.ISession session)
		{
			JsArray groups = null;
			// Null groups become JS null rather than an empty array, so scripts can tell the two
			// cases apart.
			if (session.Groups != null) {
				groups = engine.CreateJsArray();
				foreach (string g in session.Groups) {
					groups.put(groups.Length, engine.ToJsValue<string>(g));
				}
			}
			return engine.CreateObjectBuilder()
				.AddValue("defaultHomePath", engine.ToJsValue<string>(session.DefaultHomePath))
				.AddValue("domainName", engine.ToJsValue<string>(session.DomainName))
				.AddValue("extHomePath", engine.ToJsValue<string>(session.ExtHomePath))
				.AddValue("fullHomePath", engine.ToJsValue<string>(session.FullHomePath))
				.AddValue("groups", groups ?? (JsInstance)JsNull.Instance)
				.AddValue("homeNodeID", engine.ToJsValue<string>(session.HomeNodeID.ToString()))
				.AddValue("isAnonymous", engine.ToJsValue<bool>(session.IsAnonymous))
				.AddValue("isHomeRoot", engine.ToJsValue<bool>(session.IsHomeRoot))
				.AddValue("isWindowsUser", engine.ToJsValue<bool>(session.IsWindowsUser))
				.AddValue("password", engine.ToJsValue<string>(session.Password))
				.AddValue("remoteEndPoint", BuildEndPointObject(session.RemoteEndPoint))
				.AddValue("siteID", engine.ToJsValue<string>(session.SiteID.ToString()))
				.AddValue("siteName", engine.ToJsValue<string>(session.SiteName))
				.AddValue("userName", engine.ToJsValue<string>(session.UserName))
				.GetScriptObject();
		}

		/// <summary>
		/// Converts session end point to JsObject.
		/// </summary>
		/// <param name="endPoint">The endPoint.</param>
		internal JsObject BuildEndPointObject(System.Net.IPEndPoint endPoint)
		{
			return GetEngine().CreateObjectBuilder()
				.AddValue("ip", GetEngine().ToJsValue<string>(endPoint.Address.ToString()))
				.AddValue("port", GetEngine().ToJsValue<int>(endPoint.Port))
				.GetScriptObject();
		}

		/// <summary>
		/// Converts node to JsObject.
		/// </summary>
		/// <param name="node">The node.</param>
		/// <param name="session">The session.</param>
		internal JsObject BuildNodeObject(IFileSystemNode node, EnterpriseDT.Net.FtpServer.Core.ISession session, UserStores.PermissionNameResolver permLib)
		{
			// The applied permissions may be inherited. isInherited is true when the node has no
			// permissions of its own.
			NodePermissions perms = node.GetAppliedPermissions(session);
			return GetEngine().CreateObjectBuilder()
				.AddValue("configuration", GetEngine().ToJsValue<string>(node.Configuration))
				.AddValue("creationTime", GetEngine().ToJsValue<DateTime>(node.CreationTime))
				.AddValue("nodeID", GetEngine().ToJsValue<string>(node.Identifier.ToString()))
				.AddValue("isDeleted", GetEngine().ToJsValue<bool>(node.IsDeleted))
				.AddValue("isHidden", GetEngine().ToJsValue<bool>(node.IsHidden))
				.AddValue("isNew", GetEngine().ToJsValue<bool>(node.IsNew))
				.AddValue("modifiedTime", GetEngine().ToJsValue<DateTime>(node.ModifiedTime))
				.AddValue("name", GetEngine().ToJsValue<string>(node.Name))
				.AddValue("path", GetEngine().ToJsValue<string>(node.GetPath(session)))
				.AddValue("permissions", GetEngine().CreateObjectBuilder()
					.AddValue("isInherited", GetEngine().ToJsValue<bool>(node.Permissions == null))
					.AddValue("group", GetEngine().ToJsValue<string>(permLib.GetGroupNameByID(perms.GroupID)))
					.AddValue("owner", GetEngine().ToJsValue<string>(permLib.GetUserNameByID(perms.OwnerID)))
					.AddValue("groupPermissionBits", GetEngine().ToJsValue<string>(perms.GroupPermissionBits.ToString()))
					.AddValue("ownerPermissionBits", GetEngine().ToJsValue<string>(perms.OwnerPermissionBits.ToString()))
					.AddValue("worldPermissionBits", GetEngine().ToJsValue<string>(perms.WorldPermissionBits.ToString()))
					.AddValue("permissionCode", GetEngine().ToJsValue<string>(perms.PermissionCode))
					.GetScriptObject()
					).GetScriptObject();
		}
		#endregion

		internal delegate void EngineCreatedHandler(ScriptEngineHost engine);
	}
}
