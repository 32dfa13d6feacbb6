/*
 * Forwards administration calls to the "Admin API" plug-in of a remote server over an FTP
 * connection and keeps a local ConfigDataSet in step with the server's configuration by comparing
 * change-set IDs. SaveConfiguration sends local edits and then pulls the server's newer changes,
 * while RefreshConfigAsync only pulls. Both merge the pulled changes into the local data set on
 * the GUI thread through AsyncRunner. The flags isSaving and updateInProgress stop saves and
 * refreshes from overlapping, and configSaveEnabled, once cleared by a failed save, makes later
 * saves throw at once. Contact times reported by the server are cached in a dictionary guarded by
 * its own lock, and a nested session object lets plug-in code look up objects by name.
 */
using System;
using System.Runtime.CompilerServices;
using System.Security.Principal;

using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Net.FtpServer.Admin;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Net.FtpServer.Utility;

using RealtimeLogging;
using RemoteFiles;
using Transports;

namespace RemoteAdmin
{

	/// <summary>
	/// Client-side proxy that forwards administration calls to a
	/// server and keeps a local copy of its configuration in sync.
	/// </summary>
    internal class RemoteAdminProxy : PlugInProxyBase,
			IRemoteAccess, IObjectProvider, IDisposable
	{
		/// <summary>
		/// Logger named "RemoteAdminProxy"; every caught error in this class is written to it.
		/// </summary>
		Logger    log;

		/// <summary>
		/// Tag taken from the connection at construction; the nested session exposes it, and
		/// background refreshes put it on their thread so their log lines carry it.
		/// </summary>
		ILogTag  logTag;
		/// <summary>
		/// Local copy of the server configuration; null until loaded, which IsConfigLoaded reports
		/// and GetConfigData turns into an ApplicationException.
		/// </summary>
		ConfigDataSet  config;
		/// <summary>
		/// Returned as is by GetFileSystem and by GetObject("filesystem"), so both give the same
		/// instance or both give null.
		/// </summary>
		VirtualFileSystem  fileSystem;

        /// <summary>
        /// Session object for code that expects a server session; identity members mostly throw
        /// NotSupportedException, the rest report fixed values, and file-access members report that
        /// nothing exists.
        /// </summary>
        class ProxySession : ISession, IObjectProvider, IPlugInProvider
        {
            /// <summary>
            /// Owning proxy; LogTag and every name GetObject does not handle itself are answered
            /// through it.
            /// </summary>
            RemoteAdminProxy proxy;

            /// <summary>
            /// Plug-ins keyed by name; AddPlugIn refuses a name already present, so an entry is
            /// never replaced.
            /// </summary>
            System.Collections.Generic.Dictionary<string, IPlugIn> plugIns;
            /// <summary>
            /// Kept apart from plugIns, so the same name may be registered once as a plug-in and
            /// once as an editor.
            /// </summary>
            System.Collections.Generic.Dictionary<string, IPlugIn> plugInEditors;

            //-----------------------------------------------------
            public ProxySession(RemoteAdminProxy owner)
            {
                plugIns = new System.Collections.Generic.Dictionary<string, IPlugIn>();
                plugInEditors = new System.Collections.Generic.Dictionary<string, IPlugIn>();
                proxy = owner;
            }

            //-----------------------------------------------------
            public int GetSessionId()
            {
                throw new NotSupportedException();
            }

            //-----------------------------------------------------
            public SessionToken SessionToken
            {
                get { throw new NotSupportedException(); }
                // Assignments are accepted and discarded while reads throw, so a caller can set
                // the token without failing but can never read it back.
                set { }
            }

            //-----------------------------------------------------
            public System.Collections.Generic.Dictionary<string, object> Tags
            {
                get { throw new NotSupportedException(); }
            }
            
            //-----------------------------------------------------
            public System.Net.IPEndPoint RemoteEndPoint
            {
                get { throw new NotSupportedException(); }
            }
            
            //-----------------------------------------------------
            public string FullHomePath
            {
                get { throw new NotSupportedException(); }
            }

            //-----------------------------------------------------
            public string ExtHomePath
            {
                // Returns null instead of throwing, unlike FullHomePath, so callers that only
                // probe for an external home path get an empty answer.
                get { return null; }
            }

            //-----------------------------------------------------
            public string Password
            {
                get { throw new NotSupportedException(); }
                set { }
            }
            
            //-----------------------------------------------------
            public string[] Groups
            {
                get { throw new NotSupportedException(); }
            }

            //-----------------------------------------------------
            public ILogTag LogTag
            {
                // Shares the proxy's tag, so anything logged through this session is tagged like
                // the connection.
                get { return proxy.logTag; }
            }

            //-----------------------------------------------------
            public string GetUserRootRelativePath(string path)
            {
                throw new NotSupportedException();
            }

            //-----------------------------------------------------
            public EffectivePermissions GetFilePermissions(string path)
            {
                throw new NotSupportedException();
            }

            //-----------------------------------------------------
            public EffectivePermissions GetFilePermissions(Guid userID, string path)
            {
                throw new NotSupportedException();
            }

            //-----------------------------------------------------
            public void LoadWindowsUserProfile()
            {
                throw new NotSupportedException();
            }

            //-----------------------------------------------------
            public IPlugIn GetPlugIn(string name)
            {
                // Unknown names give null rather than an exception; a null name makes the
                // dictionary throw ArgumentNullException.
                if (!plugIns.ContainsKey(name))
                    return null;

                return plugIns[name];
            }

            //-----------------------------------------------------
            public void AddPlugIn(string name, IPlugIn plugin)
            {
                // A second registration under the same name throws PlugInExistsException and
                // leaves the first plug-in in place.
                if (plugIns.ContainsKey(name))
                    throw new PlugInExistsException("Session already has a plug-in with the name {0} of type {1}", name, plugin.GetType().FullName);

                plugIns[name] = plugin;
            }

            //-----------------------------------------------------
            public IPlugIn GetPlugInEditor(string name)
            {
                // Same lookup rule as GetPlugIn but over the separate editor dictionary.
                if (!plugInEditors.ContainsKey(name))
                    return null;

                return plugInEditors[name];
            }

            //-----------------------------------------------------
            public void AddPlugInEditor(string name, IPlugIn plugin)
            {
                // Duplicate names are refused exactly as in AddPlugIn, but only within the editor
                // dictionary.
                if (plugInEditors.ContainsKey(name))
                    throw new PlugInExistsException("Session already has a plug-in with the name {0} of type {1}", name, plugin.GetType().FullName);

                plugInEditors[name] = plugin;
            }
    
            //-----------------------------------------------------
            public bool IsWindowsUser
            {
                // These flags and the identity properties below are constants: the session reports
                // itself as an anonymous Windows user at its home root, with null names and
                // Guid.Empty IDs.
                get { return true; }
            }

            //-----------------------------------------------------
            public bool IsAnonymous
            {
                get { return true; }
            }

            //-----------------------------------------------------
            public bool IsHomeRoot
            {
                get { return true; }
            }

            //-----------------------------------------------------
            public string UserName
            {
                get { return null; }
            }

            //-----------------------------------------------------
            public string DomainName
            {
                get { return null; }
            }

            //-----------------------------------------------------
            public string DefaultHomePath
            {
                get { return null; }
            }

            //-----------------------------------------------------
            public Guid HomeNodeID
            {
                get { return Guid.Empty; }
            }

            //-----------------------------------------------------
            public string SiteName
            {
                get { return null; }
            }

            //-----------------------------------------------------
            public Guid SiteID
            {
                get { return Guid.Empty; }
            }

        	//-----------------------------------------------------
			public string GetAdapterFilePath(string filePath)
        	{
        		// File helpers report nothing: null paths and streams, and false for every
        		// existence check, whatever path is given.
        		return null;
			}

		    //-----------------------------------------------------
			public bool FileExists(string path)
		    {
		        return false;
		    }

		    //-----------------------------------------------------
			public bool DirectoryExists(string path)
		    {
		        return false;
		    }

        	//-----------------------------------------------------
			public System.IO.Stream GetReadStream(string path)
        	{
        		return null;
			}

		    //-----------------------------------------------------
			public System.IO.Stream GetWriteStream(string path)
        	{
        		return null;
			}

        	//-----------------------------------------------------
			public object GetObject(string name)
        	{
				// "session" resolves to this object; every other name goes to the proxy, whose
				// GetObject also maps "session" to this same instance.
				switch (name)
				{
					case "session":
						return this;
				}

				return proxy.GetObject(name);
			}
		}

		/// <summary>
		/// Created once in the constructor and handed out by Session and by GetObject("session").
		/// </summary>
		ProxySession     session;
		/// <summary>
		/// Released in Dispose only when it has been set.
		/// </summary>
		IIpFilterResolver           ipFilterResolver;


		/// <summary>
		/// Set when a refresh or the fetch step of a save starts and cleared on the GUI thread
		/// after the merge, so RefreshConfigAsync returns at once while it is true.
		/// </summary>
		bool                   updateInProgress;
		/// <summary>
		/// Makes a second SaveConfiguration return without doing anything until the first save's
		/// GUI-thread step has run.
		/// </summary>
		bool                   isSaving;

		/// <summary>
		/// Becomes true the first time UpdateContactTimes runs and is never reset; read and written
		/// only under the lastContactTimes lock.
		/// </summary>
		bool                   contactTimesRefreshed;
		/// <summary>
		/// Server ID to last contact time; the dictionary object itself is the lock for this map
		/// and for contactTimesRefreshed.
		/// </summary>
		System.Collections.Generic.Dictionary<Guid, DateTime> lastContactTimes;

		/// <summary>
		/// Null until IsServerLocal first runs; the answer is then cached for the proxy's lifetime.
		/// </summary>
		bool?                  isLocal;
		/// <summary>
		/// Starts true; cleared when a save fails after changes may already have gone to the
		/// server, after which SaveConfiguration always throws.
		/// </summary>
		bool                   configSaveEnabled;

		/// <summary>
		/// Built with this proxy as its owner, so it reaches the server through the same
		/// connection.
		/// </summary>
		SourceCodeManager      sourceCodeManager;

		/// <summary>
		/// Created lazily by the LogChannel property on its own connection.
		/// </summary>
		RealtimeLogChannel    logChannel;

		/// <summary>
		/// Backing delegates for the four events; they are only changed inside the Synchronized add
		/// and remove methods below.
		/// </summary>
		EventHandler       configUpdated;
		EventHandler       configReloaded;
		EventHandler       serverInfoUpdated;
		ConfigSaveErrorEventHandler    configSaveError;

		//-----------------------------------------------------
		// A proxy for the "Admin API" plug-in of the server that
		// the connection reaches; nothing is sent until the
		// first call.
		//-----------------------------------------------------
		public RemoteAdminProxy(SecureFTPConnection ftp)
			: base(ftp, typeof(RemoteAccess))
		{
			log = Logger.GetLogger("RemoteAdminProxy");
			logTag = ftp.LogTag;
			session = new ProxySession(this);
			lastContactTimes = new System.Collections.Generic.Dictionary<Guid, DateTime>();
			configSaveEnabled = true;
			// Nothing is loaded here: config stays null until set, and configSaveEnabled starts
			// true so the first save is allowed.
			sourceCodeManager = new SourceCodeManager(this);
		}

		//----------------------------------------------------------
		#region Event handlers

		//-----------------------------------------------------
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddConfigUpdatedHandler(EventHandler handler)
		{
			// MethodImplOptions.Synchronized locks the instance for the call, so concurrent adds
			// and removes cannot lose a handler during the read-modify-write of the delegate.
			configUpdated += handler;
		}

		//-----------------------------------------------------
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveConfigUpdatedHandler(EventHandler handler)
		{
			configUpdated -= handler;
		}

		//-----------------------------------------------------
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddConfigReloadedHandler(EventHandler handler)
		{
			configReloaded += handler;
		}

		//-----------------------------------------------------
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveConfigReloadedHandler(EventHandler handler)
		{
			configReloaded -= handler;
		}

		//-----------------------------------------------------
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddServerInfoUpdatedHandler(EventHandler handler)
		{
			serverInfoUpdated += handler;
		}

		//-----------------------------------------------------
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveServerInfoUpdatedHandler(EventHandler handler)
		{
			serverInfoUpdated -= handler;
		}

		//-----------------------------------------------------
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddConfigSaveErrorHandler(ConfigSaveErrorEventHandler handler)
		{
			configSaveError += handler;
		}

		//-----------------------------------------------------
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveConfigSaveErrorHandler(ConfigSaveErrorEventHandler handler)
		{
			configSaveError -= handler;
		}

		#endregion // Event handlers
		//----------------------------------------------------------


		//-----------------------------------------------------
		public void Dispose()
		{
			// Only the resolver is released; the connection and the log channel are left to their
			// owners.
			if (ipFilterResolver != null)
				ipFilterResolver.Release();
		}

		//-----------------------------------------------------
		public SecureFTPConnection Connection
		{
			// The connection passed to the constructor, held by the base class.
			get { return ftp; }
		}

		//-----------------------------------------------------
		public RealtimeLogChannel LogChannel
		{
			get
			{
				// First access builds a second connection so log streaming does not share the main
				// one; later accesses return the same channel.
				if (logChannel == null)
				{
					SecureFTPConnection logChannelConnection =
						new SecureFTPConnection();

					// Copying properties gives the log connection the same server and credentials
					// as the main connection.
					logChannelConnection.CopyProperties(ftp);

					// No timeout
					logChannelConnection.Timeout = 0;

					// Close this connection when the main one is closed
					ftp.Closing += delegate(object sender, FTPConnectionEventArgs e)
						{
							// Runs when the main connection starts closing; the log connection is
							// closed only if it is still connected, so a channel that never
							// connected is skipped.
							try
							{
								if (logChannelConnection.IsConnected)
									logChannelConnection.Close(true);
							}
							catch (Exception ex)
							{
								// A failure here is logged and swallowed so it cannot interrupt
								// the main connection's Closing event.
								log.Error("Error closing the logChannel connection", ex);
							}
						};

					logChannel = new RealtimeLogChannel(logChannelConnection);
				}

				return logChannel;
			}
		}

		//-----------------------------------------------------
		public bool IsConfigLoaded()
		{
			// True once config has been set; nothing here checks whether it holds any rows.
			return (config != null);
		}

		//-----------------------------------------------------
		public bool IsUpdateInProgress()
		{
			return updateInProgress;
		}
		
		//-----------------------------------------------------
		public bool IsSaving()
		{
			return isSaving;
		}
		
		//-----------------------------------------------------
		public ConfigDataSet GetConfigData()
		{
			// Callers that need the data set go through here so a missing configuration fails with
			// a clear message rather than a NullReferenceException.
			if (config == null)
				throw new ApplicationException
					("Server-link not initialized");

			return config;
		}

		//-----------------------------------------------------
		public VirtualFileSystem GetFileSystem()
		{
			return fileSystem;
		}

		//-----------------------------------------------------
		public bool IsServerLocal()
		{
			// The server address is checked only on the first call; a later change of
			// ftp.ServerAddress is not seen.
			if (!isLocal.HasValue)
				isLocal = new Nullable<bool>(LocalAddress.IsAddressLocal(ftp.ServerAddress));

			return isLocal.Value;
		}

		//-----------------------------------------------------
		public ISession Session
		{
			get { return session; }
		}

		//-----------------------------------------------------
		public IIpFilterResolver IPFilterNameResolver
		{
			get { return ipFilterResolver; }
		}

		//-----------------------------------------------------
		public bool IsConfigSaveEnabled()
		{
			return configSaveEnabled;
		}

		//-----------------------------------------------------
		public SourceCodeManager SourceCodeManager
		{
			get { return sourceCodeManager; }
		}

		//-----------------------------------------------------
		// Raises the config-updated event if it has any
		// registered listeners.
		//-----------------------------------------------------
		public void RaiseConfigUpdated(object sender, EventArgs e)
		{
			// Unlike InvokeConfigHandler, exceptions from listeners are not caught and reach the
			// caller.
			if (configUpdated != null)
                configUpdated(sender, e);
		}

        //-----------------------------------------------------
        void OnConfigUpdated(object o, EventArgs e)
        {
            // Raises configUpdated with the given sender and arguments, the same as
            // RaiseConfigUpdated.
            if (configUpdated != null)
                configUpdated(o, e);
        }

        //-----------------------------------------------------
        void OnConfigRefreshed(object o, EventArgs e)
        {
            // Also raises configUpdated, so listeners cannot tell a refresh from an update by the
            // event alone.
            if (configUpdated != null)
                configUpdated(o, e);
        }

		//-----------------------------------------------------
		//-----------------------------------------------------
		private void AcceptSrvConfigChanges()
		{
			// DataSet changes are accepted on the GUI thread, where the other merges into config
			// also run.
			AsyncRunner.RunGUI(delegate
			{
				config.AcceptChanges();
			});
		}


		//-----------------------------------------------------
		//-----------------------------------------------------
		// Sends the local configuration changes to the server,
		// pulls down any changes made on the server and merges
		// them asynchronously into the local configuration.
		//-----------------------------------------------------
		public void SaveConfiguration()
		{
			// After an earlier failed save the method refuses at once; the first argument true
			// marks this as the disabled-save case.
			if (!configSaveEnabled)
				throw new ConfigSaveException(true, null,
					"Configuration cannot be saved due to a previous error.");

			EnterpriseDT.Net.FtpServer.Config.ConfigDataSet changes;

			//-----------------------------------------------------
			// First detect any changes
			//-----------------------------------------------------
			try
			{
				// Prevent multiple saves from running at one time
				if (isSaving)
					return;
				// Set before any work so an overlapping call returns at the check above.
				isSaving = true;

				// DataSet.GetChanges returns null when no row is added, changed or deleted, which
				// ends the save early.
				changes = (ConfigDataSet)config.GetChanges();

				// If no changes, then return
				if (changes == null)
				{
					// Cleared here because this early return skips the GUI-thread step that
					// normally resets it.
					isSaving = false;
					return;
				}

				// Reconnects only when the connection test fails, so a live connection is reused.
				if (!ftp.TestConnection())
					ftp.Connect();
			}
			catch (Exception ex)
			{
				// Nothing has been sent to the server at this point, so only isSaving is reset and
				// saves stay enabled.
				log.Error(ex);
				// This path throws before anything is sent to the server, so configSaveEnabled
				// stays true and the user can retry. The isSaving flag is cleared here.
				isSaving = false;
				throw new ConfigSaveException(false, ex,
					"Error while preparing to save configuration changes");
			}

			//-----------------------------------------------------
			// Save the changes, then fetch the changes that the
			// server holds since our last change-set
			//-----------------------------------------------------
			try
			{
				// Save the changes to the database
				SaveConfigChanges(changes, config.LatestChangeSetID);

				// change update status
				ServerInfo si = null;

				// Stays null when the server's change-set ID already equals the local one, which
				// skips the merge below.
				EnterpriseDT.Net.FtpServer.Config.ConfigDataSet serverChanges = null;
				// This is set before fetching server changes so a RefreshConfigAsync started
				// meanwhile returns at once. Both flags are cleared in the GUI delegate's
				// finally block, after the merge has run or failed.
				updateInProgress = true;

				// Get the changes from the database
				serverChanges = GetConfigChangesAndInfo(out si);

				//-----------------------------------------------------
				// Start an asynchronous process to refresh the
				// local configuration
				//-----------------------------------------------------

				AsyncRunner.RunGUI(
					// The runner
					delegate
                    {
                        // Mark changes as locally committed
						try
						{
                            // Local edits were just sent, so they are marked committed first;
                            // otherwise they would be picked up again by the next GetChanges.
                            GetConfigData().AcceptChanges();

                            // Example: if the server reports a different sync change-set ID, the
                            // changes since the local LatestChangeSetID are merged here, then
                            // accepted so they do not count as pending local edits.
                            if (serverChanges != null)
                            {
                                // Integrate the changes into the local store
                                // and trash the changed rows
                                GetConfigData().MergeAndTrash(serverChanges, GetConfigData().LatestChangeSetID);

                                // Mark the merged changes as locally committed
                                GetConfigData().AcceptChanges();

                                // Notify the UI that there are new changes
                                // since our last save.
                                InvokeConfigHandler(configUpdated,
                                    config);
                            }

                            // Raise the event that we successfully updated the
                            // configuration.  We do this still if there are
                            // no changes so that the save can be re-enabled.
                            InvokeConfigHandler(configReloaded,
                                config);
                        }
                        finally
                        {
                            // Runs whether the merge succeeded or threw, so neither flag stays set
                            // after the GUI step.
                            isSaving = false;
                            updateInProgress = false;
                        }
                    },

					// the error handler
                    delegate(Exception ex)
                    {
                        // Handles an exception passed in by the runner: saves are disabled and
                        // listeners learn through configSaveError, with the second argument true.
                        configSaveEnabled = false;
                        log.Error(ex);

                        // Raise the save-error event
                        if (configSaveError != null)
                            configSaveError(
                                this,
                                new ConfigSaveErrorEventArgs(ex, true));
                    });
			}
			catch (EnterpriseDT.Util.License.NORREMEXLicenseException ex)
			{
				// Activation errors are rethrown with the first argument false, and
				// configSaveEnabled is left as it was.
				log.Error(ex);
				throw new ConfigSaveException(false, ex,
					"Activation error");
			}
			catch (Exception ex)
			{
				// Since saves are now disabled, any later call throws at the first check before
				// isSaving is looked at.
				configSaveEnabled = false;
				updateInProgress = false;
				log.Error(ex);

				throw new ConfigSaveException(true, ex,
					"Error while saving configuration changes");
			}
		}

		//-----------------------------------------------------
		// A safe (exception-free) way of calling EventHandler
		// delegate invocation lists.
		//-----------------------------------------------------
		void InvokeConfigHandler(EventHandler handler, ConfigDataSet data)
		{
			// Passes the data set as the sender; if one listener throws, the exception is logged
			// and the listeners after it in the multicast list are not called.
			try
			{
				if (handler != null)
					handler(data, new EventArgs());
			}
			catch (Exception ex)
			{
				log.Error(
					"Error in config event-handler", ex);
			}
		}

		//-----------------------------------------------------
		//-----------------------------------------------------
		public void RefreshConfig(bool useSeparateThread)
		{
			// Same as RefreshConfigAsync with no completion callback.
			RefreshConfigAsync(useSeparateThread, null);
		}	
     
		//-----------------------------------------------------
		//-----------------------------------------------------
		// Checks for updated configurations that are pushed
		// to us by other servers.
		// callback:
		// Called on the GUI thread once the check is done.
		//-----------------------------------------------------
		public void RefreshConfigAsync(bool useSeparateThread, UpdateCompleteCallback callback)
		{
			// Prevent multiple updates from occuring at the same time
			if (updateInProgress)
				return;
			// Set on the calling thread before any work, so a second call made before this one
			// finishes returns at the check above.
			updateInProgress = true;

			// Execute
			if (useSeparateThread)
			{
				// Only the server fetch runs in the background; CheckForConfigUpdate still posts
				// its merge to the GUI thread.
				AsyncRunner.RunBackground(delegate
				{
					try
					{
						// The thread gets the connection's log tag for the fetch and loses it in
						// the finally, so the tag does not stay on the thread.
						Logger.SetTag(logTag);
						// Without a separate thread the server call blocks the caller, but the
						// merge is still posted to the GUI thread.
						CheckForConfigUpdate(callback);
					}
					finally
					{
						Logger.ClearTag();
					}
				});
			}
			else
				CheckForConfigUpdate(callback);
		}

		//-----------------------------------------------------
		//-----------------------------------------------------
		private void CheckForConfigUpdate(UpdateCompleteCallback callback)
		{
			// Filled by the fetch and read later inside the GUI delegate; exc may be set by either
			// the fetch or the merge, and the merge's error replaces the fetch's.
			ServerInfo newServerInfo = null;
			ConfigDataSet newChanges = null;
			Exception exc = null;

			try
			{
				// Retrieve the configuration changes from the server
				newChanges = GetConfigChangesAndInfo(out newServerInfo);
			}
			catch (Exception ex)
			{
				// The error is kept for the callback instead of being thrown, so the GUI step
				// below still runs and clears updateInProgress.
				log.Error(ex);
				exc = ex;
			}

			AsyncRunner.RunGUI(delegate
			{
				// Stays false when there was nothing to merge or the merge threw, and is passed to
				// the callback.
				bool merged = false;

				try
				{
					// If there are any new changes, then merge them into
					// the local data set
					if (newChanges != null)
					{
						// The trashed rows wil be rows that lose their relation
						// with the other parent rows due to the change.
						System.Collections.Generic.List<System.Data.DataRow> trashedRows
							= GetConfigData().MergeAndTrash(newChanges,
								GetConfigData().LatestChangeSetID);

						// Mark the changes as locally accepted
						foreach (System.Data.DataRow row in trashedRows)
							row.AcceptChanges();

						// Set only after the merge and the AcceptChanges calls on trashed rows
						// have all succeeded.
						merged = true;
					}
				}
				catch (Exception ex)
				{
					log.Error(ex);
					exc = ex;
				}

				// Update status
				updateInProgress = false;

				// Example: server already in sync gives (false, null); a merge gives (true, null);
				// a failed fetch gives (false, the exception).
				if (callback != null)
					callback(
						merged,
						exc
						);


				// Update the local copy of server info (if not null)
				// after the callback has run.
				if (newServerInfo != null)
					UpdateContactTimes(newServerInfo);
			});
		}


		//-----------------------------------------------------
		//-----------------------------------------------------
		private ConfigDataSet GetConfigChangesAndInfo(out ServerInfo si)
		{
			// Any failure below closes the connection and rethrows, so the next call reconnects
			// from a clean state.
			try
			{
				// Get serverInfo which contains change-set IDs
				si = GetServerInfo();

				// Our latest change-set ID
				Guid g = GetConfigData().LatestChangeSetID;

				// If our latest change-set ID is the same as the server's
				// then there is nothing to do
				if (si.SyncChangeSetID == g)
					return null;

				// Otherwise, get the configuration changes from the server
				EnterpriseDT.Net.FtpServer.Config.ConfigDataSet srvChanges;

				try
				{
					// Asks the server for everything after the local change-set ID.
					srvChanges = GetConfigChanges(g);
				}
				catch (ServerException ex)
				{
					// If the server refuses the incremental request, the full configuration is
					// fetched and compared locally, so the caller still gets a change set.
					log.Error(ex);
					return GetConfigData().GetDifferences(GetConfig());
				}

				return srvChanges;
			}
			catch (Exception)
			{
				try
				{
					// Close errors are ignored so that the original exception, not a close
					// failure, reaches the caller.
					ftp.Close(true);
				}
				catch
				{ }

				// A bare throw keeps the original stack trace.
				throw;
			}
		}

		//-----------------------------------------------------
		//-----------------------------------------------------
		public void UpdateContactTimes(ServerInfo si)
		{
			// Built only when there are listeners and handed to the GUI thread.
			Runner f = null;

			try
			{
				lock (lastContactTimes)
				{
					// The flag and the map are changed under the same lock, so
					// IsContactTimesRefreshed and GetLastContactTime see both together.
					contactTimesRefreshed = true;

					// Clear the dictionary
					lastContactTimes.Clear();

					// Assume that we just made contact
					lastContactTimes[GetConfigData().MachineServerRow.ServerID] = DateTime.Now;

					// Now add the other values
					foreach (Guid g in si.LastContactTimes.Keys)
						lastContactTimes[g] = si.LastContactTimes[g];
				}

				// Notify the UI of the updated server info
				if (serverInfoUpdated != null)
				{
					// The event is raised on the GUI thread and outside the lock, so listeners can
					// call GetLastContactTime without blocking.
					if (f == null)
						f = delegate
						{
							serverInfoUpdated(this, new EventArgs());
						};

					AsyncRunner.RunGUI(f);
				}
			}
			catch (Exception ex)
			{
				// Errors, including a null config from GetConfigData, are logged and not rethrown,
				// so callers never see a failure here.
				log.Error(ex);
			}
		}

		//-----------------------------------------------------
		//-----------------------------------------------------
		object InvokeMethod
			(bool ifDisconnectThenReconnect, string plugIn, string methodName, params object[] methodArguments)
		{
			// All remote calls except GetVersionNumber pass through here; arguments are sent
			// positionally to the named plug-in method.
			try
			{
				return InvokeBySOAP(plugIn, methodName, methodArguments);
			}
			catch (Exception ex)
			{
				// A socket error means the connection is unusable, so it is closed to force the
				// reconnect below. When the connection is down it is reopened, and the call is
				// retried once only if ifDisconnectThenReconnect is set.
				if (ex is System.Net.Sockets.SocketException)
				{
					// A socket error means the connection is unusable, so it is closed to force
					// the reconnect below; close errors are ignored.
					try
					{ ftp.Close(true); }
					catch (Exception)
					{ }
				}

				// Any failure that leaves the connection down triggers a reconnect, whether or not
				// a retry follows.
				if (!ftp.IsConnected)
				{
					try
					{
						ftp.Connect();
						// Example: with true, a call broken by a dropped socket reconnects and is
						// sent once more; with false, it reconnects and then rethrows the original
						// error.
						if (ifDisconnectThenReconnect)
							return InvokeBySOAP(plugIn, methodName, methodArguments);
					}
					catch
					{
						// A failed reconnect or a failed retry replaces the original error.
						throw;
					}
				}

				// Reached when the connection was still up or when retry is off, and rethrows the
				// original error.
				throw;
			}
		}

		//-----------------------------------------------------
		public string GetVersionNumber()
		{
			// Uses a text invocation directly, so there is no reconnect or retry here.
			return (string)RemoteMethodInvoker.InvokeByText(ftp, "Admin API", "GetVersionNumber", new object[0]);
		}

		//-----------------------------------------------------
		public Guid GetServerID()
		{
			// Passes true, so a broken connection is reopened and the call is sent once more.
			return (Guid)InvokeMethod(true, "Admin API", "GetServerID");
		}

		//-----------------------------------------------------
		public ConfigDataSet GetConfig()
		{
			ConfigDataSet ds1 =
				(ConfigDataSet)InvokeMethod(true, "Admin API", "GetConfig");

			return ds1;
		}

		//-----------------------------------------------------
		public ConfigDataSet GetDefaultConfig()
		{
			ConfigDataSet ds1 =
				(ConfigDataSet)InvokeMethod(true, "Admin API", "GetDefaultConfig");

			return ds1;
		}

        //-----------------------------------------------------
        public ConfigDataSet GetConfigChanges(Guid guid)
        {
            return (ConfigDataSet)InvokeMethod(true, "Admin API",
                "GetConfigChanges", guid);
        }

		//-----------------------------------------------------
		public void CheckPrimaryServer(Guid desiredPrimaryServerID)
		{
			InvokeMethod(true, "Admin API",
				"CheckPrimaryServer", desiredPrimaryServerID);
		}

		//-----------------------------------------------------
		public Guid GetSyncChangeSetID()
		{
			return (Guid)InvokeMethod(true, "Admin API",
				"GetSyncChangeSetID");
		}

		//-----------------------------------------------------
		public ServerInfo GetServerInfo()
		{
			return (ServerInfo)InvokeMethod(true, "Admin API",
				"GetServerInfo");
		}

		//-----------------------------------------------------
		public bool HasChangedSince(Guid guid)
		{
			return (bool)InvokeMethod(true, "Admin API",
				"HasChangedSince", guid);
		}

		//-----------------------------------------------------
		public void UpdateConfig(ConfigDataSet ds1)
		{
			// Passes false, so after a broken connection the update is not sent again.
			InvokeMethod(false, "Admin API",
				"UpdateConfig", ds1);
		}

		//-----------------------------------------------------
		public void RequestSynchronization(Guid serverID)
		{
			InvokeMethod(false, "Admin API",
				"RequestSynchronization", serverID);
		}

		//-----------------------------------------------------
		public void SaveConfigChanges(ConfigDataSet changes, Guid latestChangeSetID)
		{
			// Passes false so the changes are not sent a second time; SaveConfiguration relies on
			// any failure here reaching its general catch.
			InvokeMethod(false, "Admin API",
				"SaveConfigChanges", changes, latestChangeSetID);
		}

		//-----------------------------------------------------
		public string GetCallingIPAddress()
		{
			return (string)InvokeMethod(false, "Admin API",
				"GetCallingIPAddress");
		}
	
		//-----------------------------------------------------
		public void OverwriteConfig(ConfigDataSet ds1)
		{
			InvokeMethod(false, "Admin API",
				"OverwriteConfig", ds1);
		}

		//-----------------------------------------------------
		public void ForceOverwrite(Guid serverID)
		{
			InvokeMethod(false, "Admin API",
				"ForceOverwrite", serverID);
		}

		//-----------------------------------------------------
		public void RemoveFromCluster(Guid serverID)
		{
			InvokeMethod(false, "Admin API",
				"RemoveFromCluster", serverID);
		}

		//-----------------------------------------------------
		public void PromoteToPrimary()
		{
			InvokeMethod(false, "Admin API",
				"PromoteToPrimary");
		}

		//-----------------------------------------------------
		public ConfigDataSet DemoteToSecondary(Guid serverID)
		{
			return (ConfigDataSet)InvokeMethod(false, "Admin API",
				"DemoteToSecondary", serverID);
		}

		//-----------------------------------------------------
		public void StartSites()
		{
			InvokeMethod(true, "Admin API",
				"StartSites");
		}

		//-----------------------------------------------------
		public void StartConflictingProtocols()
		{
			InvokeMethod(true, "Admin API",
				"StartConflictingProtocols");
		}

		//-----------------------------------------------------
		public void StopSites()
		{
			InvokeMethod(true, "Admin API",
				"StopSites");
		}

		//-----------------------------------------------------
		public void StartSite(Guid siteID)
		{
			InvokeMethod(true, "Admin API",
				"StartSite", siteID);
		}

		//-----------------------------------------------------
		public void StopSite(Guid siteID)
		{
			InvokeMethod(true, "Admin API",
				"StopSite", siteID);
		}

		//-----------------------------------------------------
		public ConnectionInfo[] GetAllConnections()
		{
			// Passes false while GetConnections for one server passes true, so only the latter is
			// retried after a reconnect.
			return (ConnectionInfo[])InvokeMethod(false, "Admin API", "GetAllConnections");
		}

		//-----------------------------------------------------
		public ConnectionInfo[] GetConnections(Guid serverID)
		{
			return (ConnectionInfo[])InvokeMethod(true, "Admin API", "GetConnections", serverID);
		}

		//-----------------------------------------------------
		public void KillSession(Guid serverID, int sessionID)
		{
			InvokeMethod(true, "Admin API", "KillSession", serverID, sessionID);
		}

		//-----------------------------------------------------
		public WindowsUserInfo[] GetLocalMachineUsers()
		{
			return (WindowsUserInfo[])InvokeMethod(true, "Admin API", "GetLocalMachineUsers");
		}

		//-----------------------------------------------------
		public WindowsUserInfo[] GetDomainUsers(string domain, string path, int maxEntries, string username, string password)
		{
			return (WindowsUserInfo[])InvokeMethod(true, "Admin API", "GetDomainUsers", domain, path, 
				maxEntries, username, password);
		}

		//-----------------------------------------------------
		public FileSystemEntry[] GetFileSystemEntries(string cwd, System.IO.FileAttributes include, System.IO.FileAttributes exclude)
		{
			return (FileSystemEntry[])InvokeMethod(true, "Admin API", "GetFileSystemEntries", cwd, include, exclude);
		}

		//-----------------------------------------------------
		public SiteStatus[] GetSiteStatuses()
		{
			return (SiteStatus[])InvokeMethod(false, "Admin API", "GetSiteStatuses");
		}

		//-----------------------------------------------------
		public ConfigDataSet GetConfigDataSet()
		{
			return (ConfigDataSet)InvokeMethod(true, "Admin API", "GetConfigDataSet");
		}

		//-----------------------------------------------------
		public void SaveConfigDataSet(ConfigDataSet ds1)
		{
			InvokeMethod(false, "Admin API", "SaveConfigDataSet", ds1);
		}

		//-----------------------------------------------------
		public SessionInfo[] GetAllActiveSessions()
		{
			return (SessionInfo[])InvokeMethod(false, "Admin API", "GetAllActiveSessions");
		}

		//-----------------------------------------------------
		public SessionInfo[] GetActiveSessions(Guid siteID)
		{
			return (SessionInfo[])InvokeMethod(true, "Admin API", "GetActiveSessions", siteID);
		}

		//-----------------------------------------------------
		public WindowsUserInfo[] GetDomainUsers(string domain, string filter, int maxEntries)
		{
			return (WindowsUserInfo[])InvokeMethod(true, "Admin API", "GetDomainUsers", domain, filter, maxEntries);
		}

		//-----------------------------------------------------
		public string[] GetServerInterfaces()
		{
			return (string[])InvokeMethod(true, "Admin API", "GetServerInterfaces");
		}

		//-----------------------------------------------------
		public bool AreSitesRunning()
		{
			return (bool)InvokeMethod(false, "Admin API", "AreSitesRunning");
		}

		//-----------------------------------------------------
		public byte[] ImportSSHKeyPair(Guid siteID, EnterpriseDT.Net.Ssh.SSHPublicKeyAlgorithm type, byte[] privateKey, string password)
		{
			return (byte[])InvokeMethod(false, "Admin API", "ImportSSHKeyPair", siteID, type, privateKey, password);
		}

		//-----------------------------------------------------
		public byte[] GenerateSSHKeyPairRSA(Guid siteID, int keySize)
		{
			return (byte[])InvokeMethod(false, "Admin API", "GenerateSSHKeyPairRSA", siteID, keySize);
		}

		//-----------------------------------------------------
		public byte[] GenerateSSHKeyPairDSA(Guid siteID)
		{
			return (byte[])InvokeMethod(false, "Admin API", "GenerateSSHKeyPairDSA", siteID);
		}

		//-----------------------------------------------------
		public byte[] GenerateSSLCertificate(Guid siteID, CertificateInfo info)
		{
			return (byte[])InvokeMethod(false, "Admin API", "GenerateSSLCertificate", siteID, info);
		}

		//-----------------------------------------------------
		public void ImportSSLCertificate(Guid siteID, byte[] bytes)
		{
			InvokeMethod(false, "Admin API", "ImportSSLCertificate", siteID, bytes);
		}

		//-----------------------------------------------------
		//-----------------------------------------------------
		public object GetObject(string o)
		{
			// Only "filesystem", "remoteaccess" and "session" are known; any other name gives
			// null, and the nested session's lookups end here.
			switch (o)
			{
				case "filesystem":
					return fileSystem;
				case "remoteaccess":
					return this;
				case "session":
					return Session;
			}

			return null;
		}

		//-----------------------------------------------------
		public void CreateDirectory(string path)
		{
			InvokeMethod(true, "Admin API", "CreateDirectory", path);
		}

		//-----------------------------------------------------
		public void AddWindowsACE(string file, string userName,
			System.Security.AccessControl.FileSystemRights accessMask,
			System.Security.AccessControl.AccessControlType type)
		{
			InvokeMethod(true, "Admin API", "AddWindowsACE", file, userName,
				accessMask, type);
		}

		//-----------------------------------------------------
		public WindowsEffectivePermissions[] GetWindowsPermissions(string file)
		{
			return (WindowsEffectivePermissions[])InvokeMethod
				(true, "Admin API", "GetWindowsPermissions", file);
		}

		//-----------------------------------------------------
		public TemporaryBan[] GetCurrentAutoBans(Guid serverID)
		{
			return (TemporaryBan[])InvokeMethod
				(true, "Admin API", "GetCurrentAutoBans", serverID);
		}

		//-----------------------------------------------------
		public void UnbanAddress(Guid serverID, string a)
		{
			InvokeMethod
				(true, "Admin API", "UnbanAddress", serverID, a);
		}

		//-----------------------------------------------------
		public void UnbanAllAddresses(Guid serverID)
		{
			InvokeMethod
				(true, "Admin API", "UnbanAllAddresses", serverID);
		}

		//-----------------------------------------------------
		public MonitorData GetMonitorData(long utc, SiteMonitorSpec[] sa)
		{
			return (MonitorData)InvokeMethod(true, "Admin API",
				"GetMonitorData", utc, sa);
		}

		//-----------------------------------------------------
		public TcpMonitorDataSet GetTcpUsage()
		{
			return (TcpMonitorDataSet)InvokeMethod
				(true, "Admin API", "GetTcpUsage");
		}

		//-----------------------------------------------------
		public void TestConnectionString(string s1, string s2)
		{
			InvokeMethod(true, "Admin API", "TestConnectionString", s1, s2);
		}

		//-----------------------------------------------------
		public DatabaseProviderInfo[] GetDatabaseProviders()
		{
			return (DatabaseProviderInfo[])InvokeMethod
				(true, "Admin API", "GetDatabaseProviders");
		}

		//-----------------------------------------------------
		public string ExecuteAdHocQuery(string connString, string databaseType, string sql)
		{
			return (string)InvokeMethod
				(true, "Admin API", "ExecuteAdHocQuery", connString, databaseType, sql);
		}

		//-----------------------------------------------------
		public void ClusterNodeBuildPrepare(SecureFTPConnection good)
		{
			// Serializes both connections to XML, the given good connection first and this proxy's
			// own connection as the second argument.
			ClusterNodeBuildPrepare(good.GetXml(), ftp.GetXml());
		}

		//-----------------------------------------------------
		public void ClusterNodeBuildPrepare
			(string goodNodeConnXml, string badNodeConnXml)
		{
			InvokeMethod(true, "Admin API",
				"ClusterNodeBuildPrepare",
				goodNodeConnXml, badNodeConnXml);
		}

		//-----------------------------------------------------
		public string ClusterNodeBuildNext()
		{
			return (string)InvokeMethod(true, "Admin API",
				"ClusterNodeBuildNext");
		}

		//-----------------------------------------------------
		public void ClusterNodeBuildAbort()
		{
			InvokeMethod(true, "Admin API",
				"ClusterNodeBuildAbort");
		}

		//-----------------------------------------------------
		public void SetTestMode(bool b)
		{
			InvokeMethod(true, "Admin API",
				"SetTestMode", b);
		}

		//-----------------------------------------------------
		public string[] GetPlugInClassesInAssembly(string s1, int i1)
		{
			return (string[])InvokeMethod(true, "Admin API",
				"GetPlugInClassesInAssembly", s1, i1);
		}

		//-----------------------------------------------------
		public PlugInLoadInfo GetPlugInLoadInfo(Guid serverID)
		{
			return (PlugInLoadInfo)InvokeMethod(true, "Admin API",
				"GetPlugInLoadInfo", serverID);
		}

		//-----------------------------------------------------
		public string GetVariableValue(string s1)
		{
			return (string)InvokeMethod(true, "Admin API",
				"GetVariableValue", s1);
		}

		//-----------------------------------------------------
		public string Deactivate(string s1)
		{
			return (string)InvokeMethod(true, "Admin API",
				"Deactivate", s1);
		}

		//-----------------------------------------------------
		public bool IsContactTimesRefreshed()
		{
			// Read under the same lock that UpdateContactTimes holds while it sets the flag.
			lock (lastContactTimes)
				return contactTimesRefreshed;
		}

		//-----------------------------------------------------
		public Nullable<DateTime> GetLastContactTime(Guid serverID)
		{
			DateTime d;
			lock (lastContactTimes)
			{
				// Returns null for a server ID that has no recorded contact time, including before
				// the first UpdateContactTimes call.
				if (lastContactTimes.TryGetValue(serverID, out d))
					return d;
				else
					return null;
			}
		}
	}
}
