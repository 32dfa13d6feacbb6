/*
 * Compares a local directory tree with a server directory tree and brings the target side in line
 * with the source side by uploading, downloading or deleting files over one shared FTP connection.
 * BeginSynchronize checks the arguments, resolves both directories and starts an asynchronous
 * check that the server directory exists. From there control runs through callbacks: the server is
 * listed, the local side is listed, entries are paired by relative path, an action is chosen for
 * each pair, missing directories are created and transfers are started. A TransferCounter on each
 * SyncTask counts outstanding operations and calls OnSynchronized when it reaches zero, which
 * records failures and completes the task. Started operations are kept in RunningTasks so Cancel
 * can cancel them, and EndSynchronize blocks until the task completes.
 */
using System;
using System.IO;
using System.Collections;
using System.Text.RegularExpressions;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.Ftp;

namespace FtpSynchronization
{
	/// <summary>
	/// Implements the key synchronization functionality
	/// </summary>
	class FtpSynchronizer
	{
		/// <summary>
		/// Logger used by every step of the run, including the asynchronous callbacks.
		/// </summary>
		private Logger log = Logger.GetLogger("FTPSynchronizer");
		/// <summary>
		/// Connection used by every run of this synchronizer; the transfer completion callbacks end
		/// their operations on this field rather than on the task's connection.
		/// </summary>
		private ExFTPConnection connection;
        /// <summary>
        /// Set by Cancel and reset by each BeginSynchronize; CreatePairs checks it while choosing
        /// actions, and OnSynchronized reports it as the run's cancelled state.
        /// </summary>
        private bool cancelled = false;
        /// <summary>
        /// Guards the cancelled flag so Cancel and the per-pair check in CreatePairs do not
        /// interleave.
        /// </summary>
        private object lockObject = new object();
        /// <summary>
        /// Async results of downloads, uploads and remote deletes that have been started and not
        /// yet finished; it is always accessed under its SyncRoot because completion callbacks
        /// remove entries from other threads.
        /// </summary>
        public ArrayList RunningTasks = new ArrayList();

		/// <summary>
		/// Stores the connection only; no listing or transfer happens until BeginSynchronize is
		/// called.
		/// </summary>
		public FtpSynchronizer(ExFTPConnection ftp)
		{
			connection = ftp;
		}

		/// <summary>
		/// Starts the synchronize operation.
		/// </summary>
		/// <param name="rules">Rules to use.</param>
		/// <param name="localDirectory">Locally synchronized directory. Can be absolute or relative to current directory.</param>
		/// <param name="serverDirectory">Server-side synchronized directory.</param>
		/// <param name="callback">Callback method.</param>
		/// <param name="state">State object</param>
		/// <returns>An IAsyncResult representing the transfer.</returns>
		public IAsyncResult BeginSynchronize(FTPSyncRules rules, string localDirectory, string serverDirectory, AsyncCallback callback, object state)
		{
			log.Info("Synchronize "+localDirectory+" with "+serverDirectory);

			// A Callback filter needs a delegate, because MatchesFilter calls it for every
			// non-directory entry and would otherwise fail partway through the run.
			if (rules.FilterType == FTPFilterType.Callback && rules.FilterCallback == null)
			{
				throw new ArgumentNullException("SyncRules.FilterCallback");
			}
			// Only null is rejected here; an empty, blank or "." directory is accepted and
			// resolves to the connection's current local directory.
			if (localDirectory == null)
			{
				throw new ArgumentNullException("localDirectory");
			}
			if (serverDirectory == null)
			{
				throw new ArgumentNullException("serverDirectory");
			}

			// clear cancelled state
			cancelled = false;

			// create a new SyncTask object
			SyncTask task = new SyncTask(this, connection, callback, state, MethodIdentifier.Synchronize, new object[] {rules, localDirectory, serverDirectory});

			// set rules
			task.rules = rules;

			// resolve local directory and server directory
			task.localDirectory = ResolveLocalDirectory(connection.LocalDirectory, localDirectory);
			// The resolved server directory always ends with "/", e.g. current "/home/u" with
			// "site" gives "/home/u/site/", and the path-building code later relies on that slash.
			task.serverDirectory = ResolveServerDirectory(connection.ServerDirectory, serverDirectory);

			// Results start empty and are filled by the loop in Synchronize and by the completion
			// callbacks, possibly on several threads.
			task.results = new FTPSyncResults();

			// counter that invokes the on-synchronization callback once all transfers have completed
			task.counter = new TransferCounter(new AsyncCallback(OnSynchronized), task);

			// check if the server dir exists..
			connection.BeginDirectoryExists(task.serverDirectory, new AsyncCallback(OnServerDirExists), task);

			// return the task object as it also implements IAsyncResult
			return task;
		}
		/// <summary>
		/// Ends a call to BeginSynchronize().
		/// </summary>
		/// <param name="ar">Asynchronous result object returned from BeginSynchronize.</param>
		public FTPSyncResults EndSynchronize(IAsyncResult ar)
		{
			// ensure it's the correct task executing end transfer
            connection.CheckAsyncResult(ar, MethodIdentifier.Synchronize);
			// The cast assumes ar is the SyncTask returned by BeginSynchronize; GetResult waits
			// for completion, so this call blocks.
			return (FTPSyncResults) ((FTPTask)ar).GetResult();
		}

		/// <summary>
		/// Ties this blocking method to the same method identifier the SyncTask is created with and
		/// EndSynchronize checks.
		/// </summary>
		[MethodIdentifierAttribute(MethodIdentifier.Synchronize, typeof(FTPSyncRules), typeof(string), typeof(string))]
		public FTPSyncResults Synchronize(FTPSyncRules rules, string localDirectory, string serverDirectory)
		{
			// With no callback and no state, the caller simply waits in EndSynchronize for the
			// asynchronous chain to finish.
			return EndSynchronize (BeginSynchronize(rules, localDirectory, serverDirectory,
				null, null));
		}

		/// <summary>
		/// Force a synchronization operation to cancel.
		/// </summary>
		public void Cancel()
		{
			// The flag is set and outstanding operations are cancelled under one lock, so a
			// CreatePairs loop running at the same time stops at its next pair. Every error
			// handler in the callbacks also calls this, so any failed step cancels all started
			// operations.
			lock (lockObject)
			{
				cancelled = true;
				CancelOutstandingTasks();
			}
		}

		/// <summary>
		/// Takes a snapshot of RunningTasks and clears it under SyncRoot; completion callbacks that
		/// later remove their entry find nothing, and removing a missing item from an ArrayList
		/// does nothing.
		/// </summary>
		private void CancelOutstandingTasks()
		{
			if (this.RunningTasks != null)
			{
				FTPTask[] tasks;
				lock (this.RunningTasks.SyncRoot)
				{
					log.Debug("Cancelling {0} tasks", this.RunningTasks.Count);
					// ToArray with typeof(FTPTask) needs every entry to be an FTPTask, which holds
					// for the results added by the three transfer-start methods.
					tasks = (FTPTask[]) this.RunningTasks.ToArray(typeof(FTPTask));
					this.RunningTasks.Clear();

					foreach (FTPTask task in tasks)
					{
						// Each Cancel is tried on its own, so one failing operation is logged and
						// the rest are still cancelled.
						try
						{
							task.Cancel();
						}
						catch (Exception e)
						{
							log.Error(e);
						}
					}
					log.Debug("All tasks cancelled");
				}
			}
		}

		/// <summary>
		/// Callback invoked when the directory exists check has returned
		/// </summary>
		/// <param name="ar"></param>
		private void OnServerDirExists(IAsyncResult ar)
		{
			// The SyncTask is carried as the state of the existence check started in
			// BeginSynchronize.
			SyncTask task = (SyncTask) ar.AsyncState;
			ExFTPConnection connection = task.Connection;
			try
			{
				bool exists = connection.EndDirectoryExists(ar);
                if (exists)
                {
                    // The file-name mask is sent to the server only when FilterOnServer is set;
                    // otherwise the full listing is fetched and the filter is applied later per
                    // entry by MatchesFilter.
                    string mask = task.rules.FilterOnServer ? task.rules.FileNameFilter : null;
                    if (mask != null)
                    {
                        connection.BeginGetFileInfos(task.serverDirectory, mask, task.rules.IncludeSubdirectories, new AsyncCallback(OnServerDirList), task);
                    }
                    else
                    {
                        connection.BeginGetFileInfos(task.serverDirectory, task.rules.IncludeSubdirectories, new AsyncCallback(OnServerDirList), task);
                    }
                }
                else
                {
                    // A missing server directory is treated as an empty listing, so every local
                    // entry pairs with no server file and directories are created later where
                    // uploads need them.
                    OnServerDirList(task, new FTPFile[0]);
                }
			}
			catch (Exception e)
			{
                // On failure the task is failed and completed here directly; the counter has no
                // hold yet, so OnSynchronized is never raised on this path.
                Cancel();
                connection.TaskProcessor.FailTask(task, e);
                connection.TaskProcessor.CompleteTask(task, connection);
			}
		}

		/// <summary>
		/// Asynchronous form: ends the listing, then passes the files to the overload that takes
		/// the array, which the missing-directory path also calls directly.
		/// </summary>
		private void OnServerDirList(IAsyncResult ar)
		{
			SyncTask task = (SyncTask) ar.AsyncState;
            FTPFile[] serverFiles;
            try
            {
                serverFiles = task.Connection.EndGetFileInfos(ar);
            }
            catch (Exception e)
            {
                Cancel();
                task.Connection.TaskProcessor.FailTask(task, e);
                task.Connection.TaskProcessor.CompleteTask(task, task.Connection);
                return;
            }
            OnServerDirList(task, serverFiles);
        }

        /// <summary>
        /// Does the rest of the preparation synchronously on the callback thread: local listing,
        /// pairing, action choice, directory creation and starting the transfers.
        /// </summary>
        private void OnServerDirList(SyncTask task, FTPFile[] serverFiles)
        {
            ExFTPConnection connection = task.Connection;

            try
			{
				// Receives every pair built by CreateFTPFilePairs, in sorted order, and is later
				// walked by Synchronize.
				ArrayList updates = new ArrayList();
				// Receives the full paths of directories in the server listing;
				// CreateServerDirIfNecessary treats it as the set of server directories it need
				// not check or create, and adds each one it handles.
				ArrayList deletions = new ArrayList();
				
				// get a listing for the local directory
                FTPFile[] localFiles = GetLocalDir(connection, task.localDirectory, task.rules.IncludeSubdirectories);

				// but create a new list accounting for dot files
				Hashtable pairs = CreatePairs(task, localFiles, serverFiles, updates, deletions);

				// If the OnSynchronizing notification returns false, nothing is transferred and
				// the run is reported as cancelled with empty results.
				if (connection.OnSynchronizing(task.localDirectory, task.serverDirectory))
				{
					// create all missing dirs
					Hashtable parentDirStatus = new Hashtable(); // path -> exception containing error
					// Directories are created synchronously before any transfer starts, so uploads
					// and downloads find their parent folders; failures are recorded by relative
					// path instead of stopping the run unless StopOnError is set.
					CreateMissingDirs(connection, task, deletions, pairs, parentDirStatus);

					Synchronize(task, updates, pairs, parentDirStatus);
				}
				else
				{
                    // The counter is never used on this path, so completion has to be raised and
                    // the task completed here.
                    connection.OnSynchronized(task.localDirectory, task.serverDirectory, true, task.Exception, task.results);
                    connection.TaskProcessor.CompleteTask(task, connection);
                }
			}
			catch (Exception e)
			{
                // Reached by a cancellation thrown from CreatePairs, by errors rethrown under
                // StopOnError from directory creation or the transfer loop, and by listing errors;
                // all of these cancel any operations already started.
                Cancel();
                connection.TaskProcessor.FailTask(task, e);
                connection.TaskProcessor.CompleteTask(task, connection);
			}
        }

		/// <summary>
		/// Callback executed when all pending file transfers have completed.
		/// </summary>
		/// <param name="ar"></param>
		private void OnSynchronized(System.IAsyncResult ar)
		{
            // The counter passes the SyncTask itself to this callback, so ar is the task and not
            // the result of a single operation.
            SyncTask task = (SyncTask) ar;
			ExFTPConnection connection = task.Connection;
        
            // Any failed result marks the whole run as failed, e.g. 2 failures out of 10 results
            // gives "2 out of 10 transfers failed", and the FTPSyncException carries the full
            // results.
            if (task.results.FailureCount > 0)
            {
                string message = String.Format("{0} out of {1} transfers failed", task.results.FailureCount, task.results.TotalCount);
                task.Exception = new FTPSyncException(message, task.results);
            }
            // Reports the shared cancelled flag, so a Cancel made at any time during the run shows
            // up here.
            connection.OnSynchronized(task.localDirectory, task.serverDirectory, cancelled, task.Exception, task.results);
            connection.TaskProcessor.CompleteTask(task, connection);
        }

        /// <summary>
        /// Compares local and server FTPFile listings
        /// </summary>
        /// <param name="task"></param>
        /// <param name="localFiles"></param>
        /// <param name="serverFiles"></param>
        /// <param name="creations"></param>
        /// <param name="deletions"></param>
        private Hashtable CreatePairs(SyncTask task, FTPFile[] localFiles, FTPFile[] serverFiles, ArrayList creations, ArrayList deletions)
        {
            // filter out "." and ".." entries
            if (serverFiles.Length > 0)
            {
                // Besides "." and "..", this drops server directories when subdirectories are
                // excluded, matching what GetLocalDir does for the local side.
                serverFiles = FilterDotDirs(task.rules.IncludeSubdirectories, serverFiles);
            }

            // create pairs of local and server file objects for comparison
            // based on the relative path to synchronized dir
            CreateFTPFilePairs(task.localDirectory, localFiles, task.serverDirectory, serverFiles, creations, deletions);
            // Every pair in creations gets an entry here, so the lookups in CreateMissingDirs and
            // Synchronize always find an action.
            Hashtable actions = new Hashtable(); // SyncPair -> FTPSyncFileAction
            foreach (FTPFileSyncPair pair in creations)
            {
                // Cancellation is checked before each pair, because GetSyncAction raises an event
                // per pair and large listings can take a while; the exception ends the run through
                // OnServerDirList's catch.
                lock (lockObject)
				{
					if (cancelled)
					{
						throw new FTPTransferCancelledException("Synchronize operation cancelled.");
					}
				}
                // Seconds are compared only when the connection says its listing times include
                // them.
                actions[pair] = GetSyncAction(task.rules, pair, task.Connection.TimeIncludesSeconds);
            }

            return actions;
        }

        private void CreateFTPFilePairs(string localDir, FTPFile[] localFiles, string serverDir, FTPFile[] serverFiles, ArrayList pairs, ArrayList dirPaths)
        {
            // Maps a relative path to the local FTPFile; keys use "/" separators so they match the
            // server keys.
            Hashtable localFilesMap = new Hashtable();
            ArrayList missingLocalDirs = new ArrayList(); // of strings
            // The local prefix must end in the directory separator so the relative keys don't start with a
            // separator and match the server keys, which have no leading slash.
            if (!localDir.EndsWith(Path.DirectorySeparatorChar.ToString())) localDir += Path.DirectorySeparatorChar;
            ProcessFilesForPair(localDir, localFiles, localFilesMap, missingLocalDirs);

            Hashtable serverFilesMap = new Hashtable();
            serverDir = AppendSlash(serverDir);
            // Server directory paths go into dirPaths, which becomes the set of known server
            // directories used during directory creation.
            ProcessFilesForPair(serverDir, serverFiles, serverFilesMap, dirPaths);

            // Each local path gets one pair, with the server file or null; matched server entries
            // are removed so the next loop adds only server-only pairs. E.g. local {a, b} and
            // server {b, c} give a(local, none), b(local, server) and c(none, server).
            foreach (string path in localFilesMap.Keys)
            {
                pairs.Add(new FTPFileSyncPair(path, (FTPFile) localFilesMap[path], (FTPFile) serverFilesMap[path]));
                serverFilesMap.Remove(path);
            }
            foreach (string path in serverFilesMap.Keys)
            {
                pairs.Add(new FTPFileSyncPair(path, null, (FTPFile) serverFilesMap[path]));
            }
            
            // sort - needed for deleting server-side subdirs before parent dirs..
            pairs.Sort();

            // The full pair list is written only at the most detailed log level, since it can be
            // long.
            if (log.IsEnabledFor(Level.ALL))
            {
                log.Log(Level.ALL, "Pairs:");
                foreach (FTPFileSyncPair pair in pairs)
                {
                    log.Log(Level.ALL, "  {0}: {1} <-> {2}", pair.RelativePath, 
                        (pair.LocalFile != null ? pair.LocalFile.Path : "(none)"), 
                        (pair.RemoteFile != null ? pair.RemoteFile.Path : "(none)"));
                }
            }
        }

        /// <summary>
        /// Flattens a possibly nested listing into one map, recursing into directory children.
        /// </summary>
        private void ProcessFilesForPair(string prefix, FTPFile[] files, Hashtable filesMap, ArrayList dirPaths)
        {
            if (files != null)
            {
                foreach (FTPFile file in files)
                {
                    // Relative keys come from removing the prefix from the start of the path and turning
                    // backslashes into slashes, e.g. prefix "/site/" and path "/site/img/a.gif"
                    // give "img/a.gif", so local and server entries pair on the same key.
                    string relativePath = (file.Path.StartsWith(prefix) ? file.Path.Substring(prefix.Length) : file.Path).Replace("\\", "/");
                    // A later entry with the same relative key replaces an earlier one.
                    filesMap[relativePath] = file;
                    if (file.Dir)
                    {
                        // The full path is stored here, not the relative key.
                        dirPaths.Add(file.Path);
                        // Children are stripped of the same root prefix, so nested keys stay
                        // relative to the synchronized directory, e.g. "img/icons/b.gif".
                        ProcessFilesForPair(prefix, file.Children, filesMap, dirPaths);
                    }
                }
            }
        }

        /// <summary>
        /// Only Download and Upload pairs lead to directory work; deletions and skipped pairs are
        /// passed over.
        /// </summary>
        private void CreateMissingDirs(ExFTPConnection connection, SyncTask task, ArrayList serverDirsToDelete, Hashtable pairSyncActions, Hashtable parentDirCreationStatus)
        {
            // The connection's server directory is restored in the finally block, so after this
            // step it is what it was before, even when an error is rethrown.
            string ftpOriginalServerDir = connection.ServerDirectory;
            try
            {
                foreach (FTPFileSyncPair pair in pairSyncActions.Keys)
                {
                    FTPSyncFileAction action = (FTPSyncFileAction)pairSyncActions[pair];
                    switch (action)
                    {
                        case FTPSyncFileAction.Download:
                            string localPath = null;
                            try
                            {
                                // The relative key is turned into local separators, and
                                // GetLocalPath throws if it leads outside the local directory;
                                // that error is handled like a failed directory creation.
                                localPath = GetLocalPath(task.localDirectory, pair.RelativePath.Replace('/', Path.DirectorySeparatorChar));
                                // Creates the folder that holds the target path, together with any
                                // missing ancestors.
                                CreateLocalDirIfNecessary(Path.GetDirectoryName(localPath));
                            }
                            catch (Exception e)
                            {
                                // Under StopOnError the error leaves through the finally block to
                                // OnServerDirList's catch, which fails the run.
                                if (task.rules.StopOnError) throw;
                                log.Error("Error while creating {0}", e, localPath != null ? localPath : pair.RelativePath);
                                // Recorded under the pair's relative path; Synchronize checks this
                                // map with FindSubPath before starting each transfer.
                                parentDirCreationStatus[pair.RelativePath] = e;
                            }
                            break;
                        case FTPSyncFileAction.Upload:
                            // The server directory ends with "/", e.g. "/site/" + "img/a.gif" =
                            // "/site/img/a.gif"; for a file the next lines keep "/site/img/" and
                            // "img/", and a file in the root yields "/site/" and "".
                            string fullServerPath = task.serverDirectory + pair.RelativePath;
                            string serverPath = pair.LocalFile.Dir ? fullServerPath : fullServerPath.Substring(0, fullServerPath.LastIndexOf("/")+1);
                            string relativePath = pair.LocalFile.Dir ? pair.RelativePath : pair.RelativePath.Substring(0, pair.RelativePath.LastIndexOf("/")+1);
                            try
                            {
                                // Directory creation is skipped when FindSubPath finds an entry in
                                // the failure map that matches this relative directory.
                                if (FindSubPath(relativePath, parentDirCreationStatus.Keys) == null)
                                {
                                    CreateServerDirIfNecessary(connection, serverPath, serverDirsToDelete, parentDirCreationStatus, task.serverDirectory);
                                }
                            }
                            catch (Exception e)
                            {
                                if (task.rules.StopOnError) throw;
                                log.Error("Error while creating {0}", e, relativePath);
                                // Recorded under the relative directory, e.g. "img/", and not
                                // under the file's own path.
                                parentDirCreationStatus[relativePath] = e;
                            }
                            break;
                    }
                }
            }
            finally
            {
                connection.ServerDirectory = ftpOriginalServerDir;
            }
        }

        /// <summary>
        /// Recurses up to the first existing ancestor and then creates folders from the top down.
        /// </summary>
        private void CreateLocalDirIfNecessary(string localPath)
        {
            if (!Directory.Exists(localPath))
            {
                CreateLocalDirIfNecessary(Path.GetDirectoryName(localPath));
                log.Debug("Creating local directory {0}", localPath);
                Directory.CreateDirectory(localPath);
            }
            else
            {
                log.Debug("Local directory {0} exists", localPath);
            }
        }

        /// <summary>
        /// Trailing slashes are trimmed except on the root "/", so "/site/img/" and "/site/"
        /// compare as "/site/img" and "/site".
        /// </summary>
        private void CreateServerDirIfNecessary(ExFTPConnection connection, string serverPath, ArrayList serverDirsToDelete, Hashtable parentDirCreationStatus, string serverBase)
        {
            if (serverPath.Length > 1 && serverPath.EndsWith("/"))
                serverPath = serverPath.Substring(0, serverPath.Length-1);
            if (serverBase.Length > 1 && serverBase.EndsWith("/"))
                serverBase = serverBase.Substring(0, serverBase.Length-1);

            // A path that is already known, either from the server listing or handled earlier in
            // this run, costs no server round trip.
            if (serverDirsToDelete.Contains(serverPath))
            {
                return;
            }
            else
            {
                // The base directory is created if missing but is not added to the known set, so
                // it is checked again each time it is reached.
                if (serverPath == serverBase)
                {
                    if (!connection.DirectoryExists(serverBase))
                    {
                        log.Debug("Creating remote base directory {0}", serverBase);
                        connection.CreateDirectory(serverBase);
                    }
                }
                else
                {
                    // Parents are handled first, e.g. "/site/img/x" recurses to "/site/img", then
                    // "/site", which equals the base; LastIndexOf > 0 stops the climb at a
                    // top-level path.
                    if (serverPath.LastIndexOf("/") > 0)
                    {
                        string parentPath = serverPath.Substring(0, serverPath.LastIndexOf("/"));
                        CreateServerDirIfNecessary(connection, parentPath, serverDirsToDelete, parentDirCreationStatus, serverBase);
                    }
                    // These are blocking calls on the connection, made on the callback thread.
                    if (!connection.DirectoryExists(serverPath))
                    {
                        log.Debug("Creating remote directory {0}", serverPath);
                        connection.CreateDirectory(serverPath);
                    }
                    // Added whether it was created or found, so later files in the same folder
                    // skip the server check.
                    serverDirsToDelete.Add(serverPath);
                }
            }
        }

        /// <summary>
        /// Starts one operation per pair; local deletions happen synchronously here, while remote
        /// deletes, downloads and uploads are started asynchronously and finish in the callbacks.
        /// </summary>
        private void Synchronize(SyncTask task, ArrayList updates, Hashtable actions, Hashtable parentDirCreationStatus)
        {
            // An extra count is held while the loop starts transfers, so the counter can't reach
            // zero before every transfer has been started.
            task.counter.Increment();
            foreach (FTPFileSyncPair pair in updates)
            {
                FTPSyncFileAction syncAction = (FTPSyncFileAction) actions[pair];
                // A pair whose path matches an entry in the directory-failure map is reported as
                // failed with that entry's exception, and no operation is started for it.
                string failurePath = FindSubPath(pair.RelativePath, parentDirCreationStatus.Keys);
                if (failurePath != null)
                {
                    log.Debug("Skipping {0} since creation of parent directory failed", pair.RelativePath);
                    task.results.AddResult(pair, syncAction, false, (Exception) parentDirCreationStatus[failurePath]);
                    continue;
                }
                log.Debug("Applying action {0} to {1} <=> {2}", syncAction,
                    pair.LocalFile != null ? pair.LocalFile.Path : "null", 
                    pair.RemoteFile != null ? pair.RemoteFile.Path : "null");

                try
                {
                    switch (syncAction)
                    {
                        case FTPSyncFileAction.DeleteLocal:
                            // Directory pairs get no action here; only files are deleted or
                            // transferred.
                            if (!pair.LocalFile.Dir)
                            {
                                File.Delete(pair.LocalFile.Path);
                                // A local delete is recorded at once and never touches the
                                // counter.
                                task.results.AddResult(pair, syncAction, true, null);
                                log.Debug("DeleteLocalFile {0} {1}", task.localDirectory, pair);
                            }
                            break;

                        case FTPSyncFileAction.DeleteRemote:
                            if (!pair.RemoteFile.Dir)
                            {
                                // The helper increments the counter itself before starting the
                                // operation.
                                DeleteRemoteFile(task, pair, syncAction);
                            }
                            break;

                        case FTPSyncFileAction.Download:
                            if (!pair.RemoteFile.Dir)
                            {
                                DownloadFile(task, pair, syncAction);
                            }
                            break;

                        case FTPSyncFileAction.Upload:
                            if (!pair.LocalFile.Dir)
                            {
                                UploadFile(task, pair, syncAction);
                            }
                            break;
                    }
                }
                catch (Exception e)
                {
                    // Covers errors in starting an operation or deleting locally; under
                    // StopOnError the rethrow reaches OnServerDirList's catch, which cancels what
                    // was already started.
                    task.results.AddResult(pair, syncAction, false, e);
                    if (task.rules.StopOnError) 
                        throw;
                }
            }
            // The extra count is released here, so completion is raised once, either now when no
            // transfers are still running or when the last one ends.
            task.counter.Decrement();
        }

		#region Transfer methods

		private void DownloadFile(SyncTask task, FTPFileSyncPair pair, FTPSyncFileAction action)
		{
			log.Debug("DownloadFile {0} {1}", task.localDirectory, pair);
			// GetLocalPath throws for a path that leads outside the local directory; that happens
			// before the counter is incremented, and Synchronize's loop records it.
			string destFile = GetLocalPath(task.localDirectory, pair.RelativePath);

			// Incremented before the operation starts, so even a very fast completion callback
			// cannot bring the count to zero early; OnDownloaded always decrements once.
			task.counter.Increment();
			// initiate async download
			IAsyncResult iar = task.Connection.BeginDownloadFile(destFile, pair.RemoteFile.Path, new AsyncCallback(OnDownloaded), new FileTransferState(task, pair, action));
			// The entry stays until OnDownloaded removes it or CancelOutstandingTasks clears the
			// list.
			lock (this.RunningTasks.SyncRoot) // need to keep track of these
			{
				this.RunningTasks.Add(iar);
			}
		}

		private void UploadFile(SyncTask task, FTPFileSyncPair pair, FTPSyncFileAction action)
		{
			log.Debug("UploadFile {0} {1}", task.serverDirectory, pair);
			// The server directory already ends with "/", so this gives e.g. "/site/" +
			// "img/a.gif" = "/site/img/a.gif".
			string destFile = AppendSlash(task.serverDirectory) + pair.RelativePath;

			// Same order as in DownloadFile: count first, so the matching decrement in OnUploaded
			// cannot bring the count to zero too soon.
			task.counter.Increment();
			// initiate async upload
			IAsyncResult iar = task.Connection.BeginUploadFile(pair.LocalFile.Path, destFile, new AsyncCallback(OnUploaded), new FileTransferState(task, pair, action));
			lock (this.RunningTasks.SyncRoot) // need to keep track of these
			{
				this.RunningTasks.Add(iar);
			}
		}

		private void DeleteRemoteFile(SyncTask task, FTPFileSyncPair pair, FTPSyncFileAction action)
		{
			log.Debug("DeleteRemoteFile {0} {1}", task.serverDirectory, pair);
			// Builds the remote path the same way as UploadFile.
			string destFile = AppendSlash(task.serverDirectory) + pair.RelativePath;

			task.counter.Increment();
			// initiate async delete
			IAsyncResult iar = task.Connection.BeginDeleteFile(destFile, new AsyncCallback(OnDeleteFile), new FileTransferState(task, pair, action));
			lock (this.RunningTasks.SyncRoot) // need to keep track of these
			{
				this.RunningTasks.Add(iar);
			}
		}

		/// <summary>
		/// Runs on the connection's callback thread when a download ends, whether it succeeded,
		/// failed or was cancelled.
		/// </summary>
		private void OnDownloaded(IAsyncResult ar)
		{
			FileTransferState state = (FileTransferState)ar.AsyncState;
			log.Log(Level.ALL, "OnDownloaded {0}", state.Pair);
			try
			{
				connection.EndDownloadFile(ar);
				state.task.results.AddResult(state.Pair, state.Action, true, null);
			}
			catch (Exception e)
			{
                state.task.results.AddResult(state.Pair, state.Action, false, e);
                // The failure is kept in the results and in the counter's map, here keyed by the
                // remote path.
                state.task.counter.RecordFailure(state.Pair.RemoteFile.Path, e);
                // Failures caused by cancellation do not start another cancel; under StopOnError
                // any other failure cancels all remaining operations.
                if (!(e is FTPTaskCancelledException) && state.task.rules.StopOnError)
                    CancelOutstandingTasks();
                lock (this.RunningTasks.SyncRoot)
                {
                    this.RunningTasks.Remove(ar);
                }
                // The failure path removes its entry, decrements and returns on its own, so the
                // date step below runs only after a successful download.
                state.task.counter.Decrement();
                return;
			}

            try
            {
                // Setting the local write time to the server time makes later runs compare equal
                // dates and skip the file; a failure here is kept only in the counter's map, and
                // the results still show a success.
                if (state.task.rules.SyncLocalDateAfterDownload)
                {
                    FileInfo localFile = new FileInfo(GetLocalPath(state.task.localDirectory, state.Pair.RelativePath));
                    localFile.LastWriteTime = state.Pair.RemoteFile.LastModified;
                }
            }
            catch (Exception e)
            {
                state.task.counter.RecordFailure(state.Pair.RelativePath, e);
            }

            lock (this.RunningTasks.SyncRoot) // no longer need to keep track of this
			{
				this.RunningTasks.Remove(ar);
            }

			// The last decrement of the run invokes OnSynchronized on this thread.
			state.task.counter.Decrement();
		}

		/// <summary>
		/// Works like OnDownloaded except that the entry is removed and the count decremented after
		/// both success and failure, with no step after the transfer.
		/// </summary>
		private void OnUploaded(IAsyncResult ar)
		{
			FileTransferState state = (FileTransferState)ar.AsyncState;
			try
			{
				log.Log(Level.ALL, "OnUploaded {0}", state.Pair);
				connection.EndUploadFile(ar);
				state.task.results.AddResult(state.Pair, state.Action, true, null);
			}
			catch (Exception e)
			{
                state.task.results.AddResult(state.Pair, state.Action, false, e);
                // Upload failures are keyed by relative path.
                state.task.counter.RecordFailure(state.Pair.RelativePath, e);
                if (!(e is FTPTaskCancelledException) && state.task.rules.StopOnError)
                    CancelOutstandingTasks();
			}
            lock (this.RunningTasks.SyncRoot) // no longer need to keep track of this
			{
				this.RunningTasks.Remove(ar);
			}

			state.task.counter.Decrement();
		}

		/// <summary>
		/// Works like OnUploaded for remote deletes.
		/// </summary>
		private void OnDeleteFile(IAsyncResult ar)
		{
			FileTransferState state = (FileTransferState)ar.AsyncState;
			try
			{
				log.Log(Level.ALL, "OnDeleteFile {0}", state.Pair);
				connection.EndDeleteFile(ar);
				state.task.results.AddResult(state.Pair, state.Action, true, null);
			}
			catch (Exception e)
			{
                state.task.results.AddResult(state.Pair, state.Action, false, e);
                state.task.counter.RecordFailure(state.Pair.RelativePath, e);
                if (!(e is FTPTaskCancelledException) && state.task.rules.StopOnError)
                    CancelOutstandingTasks();
			}
            lock (this.RunningTasks.SyncRoot) // no longer need to keep track of this
			{
				this.RunningTasks.Remove(ar);
			}

			state.task.counter.Decrement();
		}

		/// <summary>
		/// Carries the task, pair and action through an operation's AsyncState to its completion
		/// callback.
		/// </summary>
		class FileTransferState 
		{
			public SyncTask task;
			public FTPFileSyncPair Pair;
			public FTPSyncFileAction Action;

			public FileTransferState(SyncTask syncTask, FTPFileSyncPair pair, FTPSyncFileAction action)
			{
				this.task = syncTask;
				this.Pair = pair;
				this.Action = action;
			}
		}

		#endregion

		#region Helper methods

		/// <summary>
		/// Raises the SyncAction event to determine the required sync action to perform on two syncronized objects.
		/// </summary>
		/// <param name="rules"></param>
		/// <param name="pair"></param>
		/// <param name="timeIncludesSeconds"></param>
		private FTPSyncFileAction GetSyncAction(FTPSyncRules rules, FTPFileSyncPair pair, bool timeIncludesSeconds)
		{
			// ApplyRules chooses the default action; handlers of the connection's
			// OnSynchronizingFile event can change args.Action, and the value left there is used.
			FTPSyncFileEventArgs args = new FTPSyncFileEventArgs(rules, pair, ApplyRules(rules, pair, timeIncludesSeconds));
			connection.OnSynchronizingFile(args);
			return args.Action;
		}

		/// <summary>
		/// Applies the rules for determining the syncronization action for a sync pair.
		/// </summary>
		/// <param name="rules"></param>
		/// <param name="pair"></param>
		/// <param name="timeIncludesSeconds"></param>
		/// <returns></returns>
		private FTPSyncFileAction ApplyRules(FTPSyncRules rules, FTPFileSyncPair pair, bool timeIncludesSeconds)
		{
            // CreateFTPFilePairs gives every pair at least one side, so syncFile is the side that
            // exists and decides the directory and filter checks.
            FTPFile syncFile = pair.LocalFile != null ? pair.LocalFile : pair.RemoteFile;
			// For UPLOAD the source is the local file and the target is the server file; for
			// DOWNLOAD it is the other way round.
			FTPFile sourceFile = (rules.Direction == TransferDirection.UPLOAD) ? pair.LocalFile : pair.RemoteFile;
			FTPFile targetFile = (rules.Direction == TransferDirection.DOWNLOAD) ? pair.LocalFile : pair.RemoteFile;

			bool sourceNotExist			= (sourceFile == null);
			bool targetNotExist			= (targetFile == null);
			// Date and size tests are true only when both sides exist, so a missing side never
			// reaches a comparison.
			bool sourceNewerThanTarget	= (!(sourceNotExist || targetNotExist) && DateTimeCompare(sourceFile.LastModified, targetFile.LastModified, timeIncludesSeconds) > 0);
			bool sourceEqualsToTarget	= (!(sourceNotExist || targetNotExist) && DateTimeCompare(sourceFile.LastModified, targetFile.LastModified, timeIncludesSeconds) == 0);
			bool sizesAreDifferent		= (!(sourceNotExist || targetNotExist) && (sourceFile.Size != targetFile.Size));

			FTPSyncFileAction defaultSyncAction = (rules.Direction == TransferDirection.UPLOAD) ? FTPSyncFileAction.Upload : FTPSyncFileAction.Download;
			// The checks run in a fixed priority: filter, source absent, TransferAlways, target
			// absent, TransferNewOnly, size, IgnoreDate, date. E.g. UPLOAD with equal sizes, local
			// 10:05:30 and server 10:05:10: without seconds both become 10:05 and the result is
			// None; with seconds the source is newer and the result is Upload.
			if (!syncFile.Dir && !MatchesFilter(rules, syncFile))
			{
				log.Debug("Skipping since file-name filtered out: {0}", pair.RelativePath);
				return FTPSyncFileAction.None;
			}
			else if (sourceNotExist && !targetNotExist)
			{
				if (rules.DeleteIfSourceAbsent)
				{
					log.Debug("Deleting target since source absent: {0}", pair.RelativePath);
					// The delete always hits the target side: DOWNLOAD deletes locally, UPLOAD
					// deletes on the server.
					return (rules.Direction != TransferDirection.UPLOAD) ? FTPSyncFileAction.DeleteLocal : FTPSyncFileAction.DeleteRemote;
				}
				else
				{
					log.Debug("Skipping since source absent: {0}", pair.RelativePath);
					return FTPSyncFileAction.None;
				}
			}
			else if (rules.TransferAlways)
			{
				log.Debug("Transferring since TransferAlways: {0}", pair.RelativePath);
				return defaultSyncAction;
			}
			else if (!(sourceNotExist) && targetNotExist)
			{
				if (rules.TransferMatchingOnly)
				{
					log.Debug("Skipping since target absent and transferring matching only: {0}", pair.RelativePath);
					return FTPSyncFileAction.None;
				}
				else
				{
					log.Debug("Transferring since target absent: {0}", pair.RelativePath);
					return defaultSyncAction;
				}
			}
			else if (rules.TransferNewOnly)
			{
				log.Debug("Skipping since target present: {0}", pair.RelativePath);
				return FTPSyncFileAction.None;
			}
			else if (sizesAreDifferent)
			{
				log.Debug("Transferring since target has different size: {0} (local={1}, remote={2})", pair.RelativePath, pair.LocalFile.Size, pair.RemoteFile.Size);
				return defaultSyncAction;
			}
			else if (rules.IgnoreDate)
			{
				log.Debug("Skipping since target has same size and ignoring dates: {0}", pair.RelativePath);
				return FTPSyncFileAction.None;
			}
			else if (sourceNewerThanTarget)
			{
				log.Debug("Transferring since target older: {0} (local={1}, remote={2})", pair.RelativePath, pair.LocalFile.LastModified, pair.RemoteFile.LastModified);
				return defaultSyncAction;
			}
			else if (sourceEqualsToTarget)
			{
				log.Debug("Skipping since same date & size: {0} (local={1}, remote={2})", pair.RelativePath, pair.LocalFile.LastModified, pair.RemoteFile.LastModified);
				return FTPSyncFileAction.None;
			}
			else
			{	// source is older than target
				log.Debug("Skipping since source older: {0} (local={1}, remote={2})", pair.RelativePath, pair.LocalFile.LastModified, pair.RemoteFile.LastModified);
				return FTPSyncFileAction.None;
			}
		}

		/// <summary>
		///  Determines if the specified file should be synced based on the filter rules.
		/// </summary>
		/// <param name="rules"></param>
		/// <param name="file"></param>
		/// <returns></returns>
		private bool MatchesFilter(FTPSyncRules rules, FTPFile file)
		{
			// Directories never reach this method, since ApplyRules checks the filter only for
			// files.
			bool match;
			if (rules.FilterType == FTPFilterType.Callback)
			{
				// With a callback filter the delegate alone decides, and the patterns are not
				// used.
				match = rules.FilterCallback(file);
			}
			else if (rules.GetCompiledFilters() == null)
			{
				// No compiled patterns means every file matches.
				match = true;
            }
            else
            {
                match = false;
                bool excluded = false;
                foreach (Regex regex in rules.GetCompiledFilters())
                {
                    // A file matches when any pattern's result equals IncludeFilesInFilter; with
                    // exclusion (false), a file matched by any pattern is left out.
                    if (rules.IncludeFilesInFilter == regex.IsMatch(file.Name)) 
                    {	
                        match = true;	
                    }
                    else if (!rules.IncludeFilesInFilter)
                    {
                        excluded = true;
                    }
                }
                // Exclusion wins over any earlier match, e.g. with patterns {"\.tmp$", "\.bak$"}
                // excluded, "a.tmp" is matched by the first pattern and is left out, while "a.txt"
                // matches neither and is kept.
                if (excluded) match = false;
            }
			return match;
		}

		/// <summary>
		/// Resolves the local directory based on a base and current working directory.
		/// </summary>
		/// <param name="currentDirectory"></param>
		/// <param name="localDirectory"></param>
		/// <returns></returns>
		private string ResolveLocalDirectory(string currentDirectory, string localDirectory)
		{
			// A null, blank or "." value becomes the connection's current local directory, a
			// rooted path is kept, and a relative one is combined with the current directory.
			if (localDirectory == null || localDirectory.Trim() == "" || localDirectory == ".")
			{
				localDirectory = currentDirectory;
			}
			else if (!Path.IsPathRooted(localDirectory))
			{
				localDirectory = Path.Combine(currentDirectory, localDirectory);
			}
			return localDirectory;
		}

		/// <summary>
		/// Combines the local directory with a relative path, ensuring the result lies within the local directory.
		/// </summary>
		/// <param name="localDirectory"></param>
		/// <param name="relativePath"></param>
		/// <returns></returns>
		private string GetLocalPath(string localDirectory, string relativePath)
		{
			// GetFullPath resolves ".." segments, so with local "/data" a relative path "../etc/x"
			// ends up outside "/data/" and is rejected; the trailing separator keeps "/data2/x"
			// from counting as inside "/data". The prefix test ignores case.
			string path = Path.Combine(localDirectory, relativePath);
			string basePath = Path.GetFullPath(localDirectory == null || localDirectory.Length == 0 ? "." : localDirectory);
			if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
				basePath += Path.DirectorySeparatorChar;
			if (!Path.GetFullPath(path).StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
				throw new IOException("Path '" + relativePath + "' is outside the local directory");
			return path;
		}

		/// <summary>
		/// Gets a local directory listing
		/// </summary>
		/// <param name="connection"></param>
		/// <param name="localDirectory"></param>
		/// <param name="recurse"></param>
		/// <returns></returns>
		private FTPFile[] GetLocalDir(ExFTPConnection connection, string localDirectory, bool recurse)
		{
			// A missing local directory gives an empty listing, so every server entry pairs with
			// no local file.
			FTPFile[] localFiles = new FTPFile[0];
			if (Directory.Exists(localDirectory))
			{
                localFiles = connection.RecursiveOperations.LocalDirDetails(localDirectory, recurse);
            }
			// Without recursion local directories are dropped, matching FilterDotDirs on the
			// server side.
			if (!recurse)
			{	// filter out local directories since recurse=false
				ArrayList newLocalFiles = new ArrayList();
				foreach (FTPFile file in localFiles)
				{
					if (!file.Dir)
						newLocalFiles.Add(file);
				}
				localFiles = (FTPFile[]) newLocalFiles.ToArray(typeof(FTPFile));
			}
			return (localFiles);
		}

		/// <summary>
		/// Resolve the server directory based on the base and relative path
		/// </summary>
		/// <param name="currentDirectory"></param>
		/// <param name="serverDirectory"></param>
		/// <returns></returns>
		private string ResolveServerDirectory(string currentDirectory, string serverDirectory)
		{
			// A null, blank or "." value becomes the connection's current server directory, and a
			// path without a leading "/" is appended to it; e.g. current "/home/u" and "site" give
			// "/home/u/site/".
			if (serverDirectory == null || serverDirectory.Trim() == "" || serverDirectory == ".")
			{
				serverDirectory = currentDirectory;
			}
			else if (!serverDirectory.StartsWith("/"))
			{	// relative
				serverDirectory = AppendSlash(currentDirectory) + serverDirectory;
			}
			serverDirectory = AppendSlash(serverDirectory);
			return serverDirectory;
		}

		/// <summary>
		/// Locates any deleted sub path in a collection.
		/// </summary>
		/// <param name="path"></param>
		/// <param name="subpaths"></param>
		/// <returns></returns>
		private string FindSubPath(string path, System.Collections.IEnumerable subpaths)
		{
			// Appending "/" to both sides matches whole path segments only: "img/a.gif" matches
			// "img" because "img/a.gif/" starts with "img/", but it does not match "im".
			foreach (string subpath in subpaths)
			{
				if ((path + "/").StartsWith(subpath + "/"))
					return subpath;
			}
			return null;
		}

		/// <summary>
		/// Filters out entries ending with a dot, ie "." and "..", and directories if subdirectories are not included.
		/// </summary>
		/// <param name="IncludeSubdirectories"></param>
		/// <param name="serverFiles"></param>
		/// <returns></returns>
		private FTPFile[] FilterDotDirs(bool IncludeSubdirectories, FTPFile[] serverFiles)
		{
			ArrayList filteredFiles = new ArrayList();
			foreach (FTPFile serverFile in serverFiles)
			{
				// Any name ending in "." is dropped, which covers "." and "..".
				if (!serverFile.Name.EndsWith(".") &&
					!serverFile.Name.EndsWith(".."))
				{
					// Directories are dropped too when subdirectories are excluded; the log line
					// is the same for both cases.
					if (IncludeSubdirectories || !serverFile.Dir)
					{
						filteredFiles.Add(serverFile);
						continue;
					}
				}
				log.Debug("Filtered out dot dir {0}", serverFile.Name);
			}

			return (FTPFile[]) filteredFiles.ToArray(typeof(FTPFile));
		}

		/// <summary>
		/// Truncates dates to minute precision before comparison
		/// </summary>
		/// <param name="a"></param>
		/// <param name="b"></param>
		/// <param name="timeIncludesSeconds"></param>
		/// <returns></returns>
		private int DateTimeCompare(DateTime a, DateTime b, bool timeIncludesSeconds)
		{
			// Without seconds, both times are cut to whole minutes, so e.g. 10:05:59 and 10:05:01
			// compare as equal.
			if (!timeIncludesSeconds)
			{
                DateTime a2 = new System.DateTime (a.Year, a.Month, a.Day, a.Hour, a.Minute,  0);
                DateTime b2 = new System.DateTime (b.Year, b.Month, b.Day, b.Hour, b.Minute,  0);
                if (a2 < b2) return -1;
                else if (a2 > b2) return 1;
                else return 0;
			}
			else
			{
				return DateTime.Compare(a, b);
			}
		}

		/// <summary>
		/// Appends a trailing slash to a server path if not already present
		/// </summary>
		/// <param name="path"></param>
		/// <returns></returns>
		private string AppendSlash(string path)
		{
			// E.g. "/site" becomes "/site/", while "/" and "/site/" are returned unchanged.
			if (!path.EndsWith("/"))
				return path + "/";
			return path;
		}
		#endregion

		/// <summary>
		/// Counts operations for one run and calls the completion callback when the count returns
		/// to zero.
		/// </summary>
		class TransferCounter
		{
			/// <summary>
			/// Running operations plus the hold taken by Synchronize while it starts them.
			/// </summary>
			private int				count;
			/// <summary>
			/// Only ever grows; every Increment adds to it, including Synchronize's hold.
			/// </summary>
			private int				transferCount;
			private Logger          log = Logger.GetLogger("TransferCounter");
			private Hashtable       failures = new Hashtable();
			private AsyncCallback	callback;
			private SyncTask		task;

			#region Code specific to thread safety
			protected object LockObject = new object();
			#endregion

			public TransferCounter (AsyncCallback callback, SyncTask task)
			{
				this.callback = callback;
				this.task = task;
			}

			public void Increment()
			{
				lock (this.LockObject) 
				{
					count++;			// currenty active transfer count
					transferCount++;	// number of tranfers started
					log.Log(Level.ALL, "TransferCounter incremented to {0}", count);
				}
			}

			public void Decrement()
			{
				lock (this.LockObject) 
				{
					count--;
					log.Log(Level.ALL, "TransferCounter decremented to {0}", count);
					// The callback runs inside the lock, on whichever thread made the last
					// decrement.
					if (count == 0 && callback != null) 
					{
						log.Log(Level.ALL, "Invoking callback");
						callback(task);
					}
				}
			}

			/// <summary>
			/// A later failure with the same key replaces the earlier one.
			/// </summary>
			public void RecordFailure(string key, Exception e)
			{
				failures[key] = e;
			}

			/// <summary>
			/// Number of transfers started
			/// </summary>
			public int TotalCount
			{
				// Counts every Increment, including the hold taken by Synchronize, so it is one
				// more than the number of operations started.
				get { return transferCount; }
			}

			public Hashtable Failures
			{
				get { return failures; }
			}
		}

		/// <summary>
		/// Represents an asynchronous synchronization operation
		/// </summary>
		class SyncTask : FTPTask
		{
			/// <summary>
			/// These fields are set in BeginSynchronize before the asynchronous chain starts and
			/// are read by the callbacks.
			/// </summary>
			public FTPSyncRules		rules; // public for access from continuations in FtpSynchronizer
			public string			localDirectory;
			public string			serverDirectory;
			public TransferCounter	counter;
			public FTPSyncResults	results;
			private System.Exception exception;

			public SyncTask(object instance, ExFTPConnection connection, AsyncCallback callback, object state, MethodIdentifier methodIdentifier, params object[] arguments) 
				: base(instance, connection.NextTaskID(), false, null, callback, state, methodIdentifier, arguments)
			{
				conn = connection;
			}

			/// <summary>
			/// Returns the overall synchronization results
			/// </summary>
			internal override object GetResult()
			{
				// GetResult blocks until the run completes and rethrows its stored error, so
				// EndSynchronize and Synchronize are blocking calls.
				WaitForCompletion(); // Throws an exception if there is one.
				// The same results object that the transfer loop and callbacks filled while the
				// run went on.
				return results; 
			}
		}
	}
}
