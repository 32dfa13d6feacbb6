/*
 * Keeps an index database in step with the JSON files under the bridge's directory. Two file
 * system watchers, one for *.json files and one for every entry, turn each change into a job that
 * a TimedEventThread runs about 1000 ms later. Each job reindexes a file, removes index entries,
 * or reindexes a whole directory tree. UpdateIndexForFile and IndexFile parse a file under the
 * bridge's per-path lock. They walk an index definition's dotted remaining path through the parsed
 * JSON with IndexValue, which can run a script evaluator before storing the value. IndexByPath
 * builds one index by matching its slash-separated root segment against directories and file
 * names, and no events arrive until Start enables the watchers and event thread.
 */
namespace JsonIndexing {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.CompilerServices;
    using EnterpriseDT.Net.FtpServer.Utility;
    using EnterpriseDT.Util.Debug;
    using EnterpriseDT.Util.Json;
    using Jint;
    using Jint.Native;
    using JsonDb;
    using Indexing;
    using ScriptEngineHost = App.Converters.ScriptEngineHost;
    using TimedEventThread = Scheduling.TimedEventThread;
    using JsonIndexDefinition = JsonDbIndexing.JsonIndexDefinition;

    internal class JsonFileIndexer {
        private Logger log;
        private JsonDbBridge bridge;
        private FileSystemWatcher jsonFileWatcher;
        private FileSystemWatcher directoryWatcher;
        private IndexDatabase indexDatabase;
        private ScriptEngineHost scriptEngine;
        private TimedEventThread eventThread;
        private ILogTag logTag;
        /// <summary>
        /// FIFO of full paths indexed by IndexFile, used only to cap lastWriteTimes: once it holds
        /// more than 1000 entries, the oldest path's cached time is dropped.
        /// </summary>
        private Queue<string> recentFiles;
        /// <summary>
        /// Last write time recorded per full path after a successful IndexFile, letting a later
        /// IndexFile call skip a file whose write time is unchanged.
        /// </summary>
        private Dictionary<string, DateTime> lastWriteTimes;

        /// <summary>
        /// Both watchers are created with events disabled and handlers attached, so nothing is
        /// raised until Start enables them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public JsonFileIndexer(
            JsonDbBridge bridge,
            IndexDatabase indexDatabase,
            ScriptEngineHost scriptEngine,
            ILogTag logTag
        ) {
            log = Logger.GetLogger("Indexer");
            eventThread = new TimedEventThread(new LogTag("JsonDbIndexer"));
            recentFiles = new Queue<string>();
            lastWriteTimes = new Dictionary<string, DateTime>();
            this.bridge = bridge;
            this.indexDatabase = indexDatabase;
            this.scriptEngine = scriptEngine;
            this.logTag = logTag;
            jsonFileWatcher = new FileSystemWatcher(bridge.GetDirectory());
            jsonFileWatcher.Filter = "*.json";
            jsonFileWatcher.IncludeSubdirectories = true;
            jsonFileWatcher.EnableRaisingEvents = false;
            jsonFileWatcher.Changed += new FileSystemEventHandler(OnJsonFileChanged);
            jsonFileWatcher.Created += new FileSystemEventHandler(OnJsonFileCreated);
            jsonFileWatcher.Deleted += new FileSystemEventHandler(OnJsonFileDeleted);
            jsonFileWatcher.Renamed += new RenamedEventHandler(OnJsonFileRenamed);
            // This watcher has no filter, so it also reports JSON files; its handlers screen them
            // out with Directory.Exists or the .json extension.
            directoryWatcher = new FileSystemWatcher(bridge.GetDirectory());
            directoryWatcher.IncludeSubdirectories = true;
            directoryWatcher.EnableRaisingEvents = false;
            directoryWatcher.Created += new FileSystemEventHandler(OnDirectoryCreated);
            directoryWatcher.Deleted += new FileSystemEventHandler(OnDirectoryDeleted);
            directoryWatcher.Renamed += new RenamedEventHandler(OnDirectoryRenamed);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Start() {
            log.Debug("Starting indexer for {0}", bridge.GetDirectory());
            jsonFileWatcher.EnableRaisingEvents = true;
            directoryWatcher.EnableRaisingEvents = true;
            eventThread.Start();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Stop() {
            log.Debug("Stopping indexer for {0}", bridge.GetDirectory());
            jsonFileWatcher.EnableRaisingEvents = false;
            directoryWatcher.EnableRaisingEvents = false;
            eventThread.Stop();
        }

        #region FileWatcher

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnJsonFileChanged(Object sender, FileSystemEventArgs args) {
            // The tag is set for logging on the watcher's callback thread and cleared in finally,
            // because that thread is not owned by this class.
            Logger.SetTag(logTag);
            try {
                log.Debug("JSON file change: {0}", args.FullPath);
                // The index is not updated here; a job keyed by the full path is handed to the
                // event thread with a 1000 ms delay, and scheduling failures are only logged.
                eventThread.Schedule(1000, args.FullPath, () => {
                    try {
                        // The job runs later on the event thread, so the tag must be set again
                        // there.
                        Logger.SetTag(logTag);
                        UpdateIndexForFile(args.FullPath);
                    } catch (Exception e) {
                        log.Error("Error while updating JSON index for file-change {0}", e, args.FullPath);
                    } finally {
                        Logger.ClearTag();
                    }
                });
            } catch (Exception e) {
                log.Error("Error while adding event in OnJsonFileChanged", e);
            } finally {
                Logger.ClearTag();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnJsonFileCreated(Object sender, FileSystemEventArgs args) {
            Logger.SetTag(logTag);
            try {
                log.Debug("JSON file created: {0}", args.FullPath);
                eventThread.Schedule(1000, args.FullPath, () => {
                    try {
                        Logger.SetTag(logTag);
                        UpdateIndexForFile(args.FullPath);
                    } catch (Exception e) {
                        log.Error("Error while updating JSON index for file-creation {0}", e, args.FullPath);
                    } finally {
                        Logger.ClearTag();
                    }
                });
            } catch (Exception e) {
                log.Error("Error while adding event in OnJsonFileCreated", e);
            } finally {
                Logger.ClearTag();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnJsonFileDeleted(Object sender, FileSystemEventArgs args) {
            Logger.SetTag(logTag);
            try {
                log.Debug("JSON file deleted: {0}", args.FullPath);
                eventThread.Schedule(1000, args.FullPath, () => {
                    try {
                        Logger.SetTag(logTag);
                        // A deleted file cannot be read, so only its entries are removed by
                        // relative path, e.g. "/users/42" for users\42.json under the root.
                        indexDatabase.RemoveFile(GetRelativePath(args.FullPath));
                    } catch (Exception e) {
                        log.Error("Error while updating JSON index for file-deletion {0}", e, args.FullPath);
                    } finally {
                        Logger.ClearTag();
                    }
                });
            } catch (Exception e) {
                log.Error("Error while adding event in OnJsonFileChanged", e);
            } finally {
                Logger.ClearTag();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnJsonFileRenamed(Object sender, RenamedEventArgs args) {
            Logger.SetTag(logTag);
            try {
                log.Debug("JSON file renamed: {0} -> {1}", args.OldFullPath, args.FullPath);
                // The old path's entries are removed before the new path is indexed, so a file
                // renamed to a path with no matching index simply leaves the index.
                eventThread.Schedule(1000, args.FullPath, () => {
                    try {
                        Logger.SetTag(logTag);
                        indexDatabase.RemoveFile(GetRelativePath(args.OldFullPath));
                        UpdateIndexForFile(args.FullPath);
                    } catch (Exception e) {
                        log.Error("Error while updating JSON index for file-rename {0}", e, args.FullPath);
                    } finally {
                        Logger.ClearTag();
                    }
                });
            } catch (Exception e) {
                log.Error("Error while adding event in OnJsonFileRenamed", e);
            } finally {
                Logger.ClearTag();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDirectoryCreated(object sender, FileSystemEventArgs args) {
            Logger.SetTag(logTag);
            try {
                log.Debug("Directory created: {0}", args.FullPath);
                eventThread.Schedule(1000, args.FullPath, () => {
                    try {
                        // The watcher also reports created files, and a directory may be gone by
                        // the time the job runs; both cases are dropped by this check.
                        if (!Directory.Exists(args.FullPath)) {
                            return;
                        }
                        IndexDirectory(args.FullPath);
                    } catch (Exception e) {
                        log.Error("Error in OnDirectoryCreated", e);
                    }
                });
            } catch (Exception e) {
                log.Error("Error while adding event in OnDirectoryCreated", e);
            } finally {
                Logger.ClearTag();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDirectoryDeleted(Object sender, FileSystemEventArgs args) {
            Logger.SetTag(logTag);
            try {
                log.Debug("Directory deleted: {0}", args.FullPath);
                eventThread.Schedule(1000, args.FullPath, () => {
                    try {
                        // A deleted path can no longer be tested with Directory.Exists, so JSON
                        // file deletions reported by this watcher are skipped by extension
                        // instead.
                        if (Path.GetExtension(args.FullPath) == ".json") {
                            return;
                        }
                        var p = GetRelativePath(args.FullPath);
                        // The relative path is given a trailing slash before removal, e.g.
                        // "/users" becomes "/users/".
                        if (!p.EndsWith("/")) {
                            p = p + "/";
                        }
                        indexDatabase.RemoveFilesUnder(p);
                    } catch (Exception e) {
                        log.Error("Error in OnDirectoryDeleted", e);
                    }
                });
            } catch (Exception e) {
                log.Error("Error while adding event in OnDirectoryDeleted", e);
            } finally {
                Logger.ClearTag();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDirectoryRenamed(object sender, RenamedEventArgs args) {
            Logger.SetTag(logTag);
            try {
                log.Debug("Directory renamed: {0} -> {1}", args.OldFullPath, args.FullPath);
                eventThread.Schedule(1000, args.FullPath, () => {
                    try {
                        // File renames also reach this handler; requiring the new path to exist as
                        // a directory skips them.
                        if (!Directory.Exists(args.FullPath)) {
                            return;
                        }
                        // Entries under the old directory prefix are removed first, then the tree
                        // is reindexed at its new location.
                        var p = GetRelativePath(args.OldFullPath);
                        if (!p.EndsWith("/")) {
                            p = p + "/";
                        }
                        indexDatabase.RemoveFilesUnder(p);
                        IndexDirectory(args.FullPath);
                    } catch (Exception e) {
                        log.Error("Error in OnDirectoryRenamed", e);
                    }
                });
            } catch (Exception e) {
                log.Error("Error while adding event in OnDirectoryRenamed", e);
            } finally {
                Logger.ClearTag();
            }
        }

        #endregion

        /// <summary>
        /// Looks up index definitions matching the file's relative path and returns without reading
        /// the file when none match. Errors are logged as warnings with only the message and are
        /// not rethrown.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateIndexForFile(string fullPath) {
            var relativePath = GetRelativePath(fullPath);
            try {
                var indices = indexDatabase.FindIndices(relativePath);
                if (indices.Count == 0) {
                    return;
                }
                object data;
                // Reading and evaluating all indices under the bridge's lock for this path keeps
                // the file from being read while the bridge holds that lock.
                lock (bridge.GetLock(fullPath)) {
                    data = JsonSerializer.DeserializeObject(File.ReadAllText(fullPath), true);
                    foreach (var index in indices) {
                        // Each index gets its own queue because IndexValue consumes it; a
                        // remaining path "address.city" gives [address, city], and null gives an
                        // empty queue so the whole document is indexed.
                        var segments = new Queue<string>(index.GetRemainingPath() != null ? index.GetRemainingPath().Split('.') : new string[] {});
                        IndexValue(index, relativePath, index.GetRemainingPath(), data, segments);
                    }
                }
            } catch (Exception e) {
                log.Warn("Error while updating index for {0}: {1}", null, relativePath, e.Message);
            }
        }

        /// <summary>
        /// Indexes one file for one definition, skipping it when the cached last write time equals
        /// the file's current one; a path not in the cache is always read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void IndexFile(JsonIndexDefinition index, string fullPath) {
            lock (bridge.GetLock(fullPath)) {
                // Determine last-modified time
                DateTime lastWrite;
                if (lastWriteTimes.TryGetValue(fullPath, out lastWrite)) {
                    var info = new FileInfo(fullPath);
                    if (info.LastWriteTime == lastWrite) {
                        return; // Not changed
                    }
                }
                // Read json data
                var relativePath = GetRelativePath(fullPath);
                try {
                    var data = JsonSerializer.DeserializeObject(File.ReadAllText(fullPath), true);
                    var segments = new Queue<string>(index.GetRemainingPath() != null ? index.GetRemainingPath().Split('.') : new string[] {});
                    // Run evaluator
                    IndexValue(index, relativePath, index.GetRemainingPath(), data, segments);
                    // Store last-modified time
                    lastWriteTimes[fullPath] = new FileInfo(fullPath).LastWriteTime;
                    // Keep last indexed files in memory
                    recentFiles.Enqueue(fullPath);
                    // Caps the cache: past 1000 queued paths, the oldest is dequeued and its time
                    // removed, so that file will be reread next time.
                    if (recentFiles.Count > 1000) {
                        lastWriteTimes.Remove(recentFiles.Dequeue());
                    }
                } catch (Exception e) {
                    // On failure no write time is stored, so the next call tries the file again.
                    log.Warn("Error while updating index for {0}: {1}", null, relativePath, e.Message);
                }
            }
        }

        /// <summary>
        /// Walks the parsed JSON one queued key at a time and stores the value reached when the
        /// queue empties. For example, [address, city] over {"address":{"city":"Oslo"}} recurses
        /// twice and stores "Oslo".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void IndexValue(
            JsonIndexDefinition index,
            string path,
            string query,
            object value,
            Queue<string> remaining
        ) {
            // An array anywhere on the path, including at the end, stops indexing with a warning
            // and stores nothing.
            if (value is JsonArray) {
                log.Warn("Can't index arrays");
                return;
            }
            if (value is JsonObject && remaining.Count > 0) {
                var obj = (JsonObject)value;
                var key = remaining.Dequeue();
                object child = null;
                // A missing key leaves child null; with keys still queued the null falls through
                // to the mismatch warning, with none left the null is stored.
                obj.TryGetValue(key, out child);
                IndexValue(index, path, query, child, remaining);
                return;
            }
            if ((remaining.Count == 0)) {
                // Value found
                if ((index.Evaluator != null) && (value is JsonObject)) {
                    var jsValue = scriptEngine.ConvertToJsInstance(value);
                    // One global script function per index, e.g. IndexID 7 gives "evaluator7"; it
                    // is defined from the evaluator text on first use and reused afterwards.
                    var functionName = "evaluator" + index.IndexID;
                    if (scriptEngine.GetGlobalFunction(functionName) == null) {
                        scriptEngine.Run("var " + functionName + " = " + index.Evaluator, null);
                    }
                    value = scriptEngine.CallFunction(functionName, jsValue);
                }

                indexDatabase.SetValue(index, path, query, value);
                return;
            }
            // Reached when a scalar or null value is met while keys remain.
            log.Warn("Query doesn't match object");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetRelativePath(
            string fullPath
        ) {
            var relative = fullPath.Substring(bridge.GetDirectory().Length).Replace("\\", "/");
            if (!relative.StartsWith("/")) {
                relative = "/" + relative;
            }
            if (relative.EndsWith(".json")) {
                relative = relative.Substring(0, relative.Length - (".json").Length);
            }
            return relative;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void IndexDirectory(
            string directory
        ) {
            // Every JSON file goes through UpdateIndexForFile, which checks for matching indices
            // and bypasses IndexFile's write-time cache.
            foreach (var file in Directory.GetFiles(directory, "*.json")) {
                UpdateIndexForFile(file);
            }
            foreach (var subDirectory in Directory.GetDirectories(directory)) {
                IndexDirectory(subDirectory);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void IndexByPath(
            JsonIndexDefinition index
        ) {
            var segments = new List<string>();
            foreach (var segment in index.GetRootSegment().Split(new char[] { '/' })) {
                if (!string.IsNullOrEmpty(segment)) {
                    segments.Add(segment);
                }
            }
            MatchPathSegments(index, bridge.GetDirectory(), segments, 0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void MatchPathSegments(
            JsonIndexDefinition index,
            string directory,
            List<string> segments,
            int position
        ) {
            // Each segment before the last names a directory, literally or by wildcard; the last
            // is a file-name pattern without its .json suffix.
            var segment = segments[position];
            if (position == segments.Count - 1) {
                if (Directory.Exists(directory)) {
                    // The last segment plus ".json" is used as the search pattern, so "*" selects
                    // every JSON file in the directory and "profile" selects only profile.json.
                    foreach (var file in Directory.GetFiles(directory, segment + ".json")) {
                        IndexFile(index, file);
                    }
                }
                return;
            }
            if (!segment.Contains("*")) {
                // A literal segment is combined without checking existence; a missing directory is
                // caught by the Directory.Exists checks further down.
                MatchPathSegments(index, Path.Combine(directory, segment), segments, position + 1);
                return;
            }
            if (Directory.Exists(directory)) {
                // A wildcard segment is passed as the GetDirectories pattern. For [users, *,
                // profile], every subdirectory of users is searched for profile.json.
                foreach (var subDirectory in Directory.GetDirectories(directory, segment)) {
                    MatchPathSegments(index, subDirectory, segments, position + 1);
                }
            }
        }
    }
}
