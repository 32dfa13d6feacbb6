/*
 * The file holds two classes. PathHandler lets a subclass decide whether it serves a request URI,
 * by URL prefix and by a list of forbidden substrings, and turns that URI into a path under a
 * local root. JsonIndexer keeps index entries in step with the .json files under a root directory.
 * Two FileSystemWatchers, enabled only by Start, pass each file or directory event to an
 * IndexWorker. The queued work reads the file, follows each index's dotted member path through the
 * parsed JSON and stores the value it reaches. IndexByQueryPath fills one index from scratch by
 * walking slash-separated path components and expanding those that contain '*'.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EnterpriseDT.Net.FtpServer.Http;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Util.Json;

namespace HttpHandlers
{
    internal abstract class PathHandler 
    {
               /// <summary>
               /// Filled by the static constructor, which runs before any instance constructor, so
               /// each new handler starts from this list.
               /// </summary>
               protected static readonly string[] ForbiddenSegments;
               
                 protected readonly string UrlPrefix;
      protected readonly string LocalRoot;
            protected string[] ExcludedTokens;
                          
      internal PathHandler(string urlPrefix, string localRoot)
      {
      UrlPrefix = urlPrefix;
      LocalRoot = localRoot;
        // The instance holds the same array reference as the static field, not a copy of it.
        SetExcludedTokens(ForbiddenSegments);
      }

      public string[] GetExcludedTokens() {
 return ExcludedTokens;
 }


      /// <summary>
      /// The list is read by both CanHandle and MapToLocalPath. A null list makes both throw at the
      /// foreach in ContainsAny.
      /// </summary>
      public void SetExcludedTokens(string[] tokens)
      {
      ExcludedTokens = tokens;
      }
      
      /// <summary>
      /// Forbidden substrings are checked before the prefix. For example, with UrlPrefix "/files",
      /// the path "/files/a..b" is refused because ".." appears anywhere in it.
      /// </summary>
      public bool CanHandle(Uri uri)
      {
        if (ContainsAny(uri.AbsolutePath, ExcludedTokens))

          return false;

        return uri.AbsolutePath.StartsWith(UrlPrefix);
      }

      /// <summary>
      /// Expects AbsolutePath to start with UrlPrefix, as CanHandle checks. The prefix is cut off
      /// by length, and the rest is appended to LocalRoot with no separator added. For example,
      /// prefix "/files", root "C:\data" and path "/files/a%20b.txt" give "C:\data/a b.txt".
      /// </summary>
      protected string MapToLocalPath(Uri uri)
      {
        if (ContainsAny(uri.AbsolutePath, ExcludedTokens))

          throw new BadRequestException("Illegal path");

        // The token check is made on the still-escaped AbsolutePath and again on the unescaped
        // text that the mapping uses, so an encoded form such as %252e%252e is caught too.
        var text = Uri.UnescapeDataString(uri.LocalPath);
        if (ContainsAny(text, ExcludedTokens))
          throw new BadRequestException("Illegal path");
        return LocalRoot + text.Substring(UrlPrefix.Length);
      }

      /// <summary>
      /// Uses string.Contains, an ordinal, case-sensitive substring test; the first hit ends the
      /// loop.
      /// </summary>
      private static bool ContainsAny(string value, IEnumerable<string> 
          chars)
      {
        foreach (var text in chars)
        {
          if (value.Contains(text))
            return true;
        }

        return false;
      }

      public virtual bool AllowsSubdirectories()
      {
        return false;
      }

      static PathHandler() {
      ForbiddenSegments = new[]
      {
        "\\",
        "..",
        ":"
      };
      }
      
      /// <summary>
      /// Each subclass supplies its own handling and may use MapToLocalPath to reach files under
      /// LocalRoot.
      /// </summary>
      public abstract bool Process(HttpRequestInfo request, HttpResponseInfo response, HttpContextInfo context);

    }
}

namespace t6UL97GItgGv7E4twEa
{
            /// <summary>
            /// The watchers and the worker are created idle. No event is handled until Start
            /// enables both watchers and calls worker.lOa9h2e6yI; Stop turns both off again.
            /// </summary>
            internal class JsonIndexer
      {
                  private Logger log;

                  /// <summary>
                  /// ToRelativePath cuts every watcher path by this string's length, so it must be
                  /// the exact prefix of the paths the watchers report.
                  /// </summary>
                  private readonly string rootDirectory;
      private       FileSystemWatcher fileWatcher;
      private       FileSystemWatcher directoryWatcher;
      private readonly JsonIndexStore indexStore;
      private readonly ScriptEngine scriptEngine;
                  private IndexWorker worker;
      private readonly ILogTag logTag;
                  
      public JsonIndexer(string directory, JsonIndexStore store, ScriptEngine engine, ILogTag tag)
      {
      log = Logger.GetLogger("Indexer");
      worker = new IndexWorker(new LogTag("JsonDbIndexer"));
      rootDirectory = directory;
      indexStore = store;
      scriptEngine = engine;
      logTag = tag;
      fileWatcher = new FileSystemWatcher(directory);
      // Only .json files, in all subdirectories, raise events, and only for file-name and
      // last-write changes.
      fileWatcher.Filter = "*.json";
      fileWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite;
      fileWatcher.IncludeSubdirectories = true;
      fileWatcher.EnableRaisingEvents = false;
      fileWatcher.Changed += OnJsonFileChanged;
      fileWatcher.Created += OnJsonFileCreated;
      fileWatcher.Deleted += OnJsonFileDeleted;
      fileWatcher.Renamed += OnJsonFileRenamed;
      // Directory events come from a separate watcher that has no name filter and reports only
      // DirectoryName changes.
      directoryWatcher = new FileSystemWatcher(directory);
      directoryWatcher.IncludeSubdirectories = true;
      directoryWatcher.EnableRaisingEvents = false;
      directoryWatcher.NotifyFilter = NotifyFilters.DirectoryName;
      directoryWatcher.Created += OnDirectoryCreated;
      directoryWatcher.Deleted += OnDirectoryDeleted;
      directoryWatcher.Renamed += OnDirectoryRenamed;
      }

      public void Start()
      {
        log.Debug("Starting indexer for {0}", rootDirectory);
      fileWatcher.EnableRaisingEvents = true;
      directoryWatcher.EnableRaisingEvents = true;
      worker.lOa9h2e6yI();
      }

      public void Stop()
      {
        log.Debug("Stopping indexer for {0}", rootDirectory);
      fileWatcher.EnableRaisingEvents = false;
      directoryWatcher.EnableRaisingEvents = false;
      worker.mqTbapXg1qr();
      }

      /// <summary>
      /// Each handler sets the log tag, passes 1000, the full path and a lambda to
      /// worker.uNF9fsPhDR, then clears the tag. The lambda sets and clears the tag on its own.
      /// Errors inside it are logged and not rethrown.
      /// </summary>
      private void OnJsonFileChanged(object sender, FileSystemEventArgs e)
      {
      Logger.SetTag(logTag);
      
      try
      {
        log.Debug("JSON file change: {0}", e.FullPath);
      worker.uNF9fsPhDR(1000, e.FullPath, () =>
      {
        try
        {
          Logger.SetTag(logTag);
          IndexFile(e.FullPath);
        }
        catch (Exception ex)
        {
          log.Error("Error while updating JSON index for file-change {0}", ex, e.FullPath);
        }
        finally
        {
          Logger.ClearTag();
        }
      });
      }
      catch (Exception ex)
      {
        log.Error("Error while adding event in OnJsonFileChanged", ex);
      }
      finally
      {
        Logger.ClearTag();
      }
      
      }

      private void OnJsonFileCreated(object sender, FileSystemEventArgs e)
      {
      Logger.SetTag(logTag);
      
      try
      {
        log.Debug("JSON file created: {0}", e.FullPath);
      // Creation is handled like a change: the whole file is indexed again.
      worker.uNF9fsPhDR(1000, e.FullPath, () =>
      {
        try
        {
          Logger.SetTag(logTag);
          IndexFile(e.FullPath);
        }
        catch (Exception ex)
        {
          log.Error("Error while updating JSON index for file-creation {0}", ex, e.FullPath);
        }
        finally
        {
          Logger.ClearTag();
        }
      });
      }
      catch (Exception ex)
      {
        log.Error("Error while adding event in OnJsonFileCreated", ex);
      }
      finally
      {
        Logger.ClearTag();
      }
      
      }

      /// <summary>
      /// A deleted file can't be read, so only its relative path, with the extension removed, goes
      /// to indexStore.jAPJjQHFetb.
      /// </summary>
      private void OnJsonFileDeleted(object sender, FileSystemEventArgs e)
      {
      Logger.SetTag(logTag);
      
      try
      {
        log.Debug("JSON file deleted: {0}", e.FullPath);
      worker.uNF9fsPhDR(1000, e.FullPath, () =>
      {
        try
        {
          Logger.SetTag(logTag);
          indexStore.jAPJjQHFetb(ToRelativePath(e.FullPath));
        }
        catch (Exception ex)
        {
          log.Error("Error while updating JSON index for file-deletion {0}", ex, e.FullPath);
        }
        finally
        {
          Logger.ClearTag();
        }
      });
      }
      catch (Exception ex)
      {
        log.Error("Error while adding event in OnJsonFileChanged", ex);
      }
      finally
      {
        Logger.ClearTag();
      }
      
      }

      private void OnJsonFileRenamed(object sender, RenamedEventArgs e)
      {
      Logger.SetTag(logTag);
      
      try
      {
        log.Debug("JSON file renamed: {0} -> {1}", e.OldFullPath, e.FullPath);
      // The new full path is passed to the worker. Inside the lambda, the old relative path goes
      // to jAPJjQHFetb before the new file is indexed.
      worker.uNF9fsPhDR(1000, e.FullPath, () =>
      {
        try
        {
          Logger.SetTag(logTag);
          indexStore.jAPJjQHFetb(ToRelativePath(e.OldFullPath));
          IndexFile(e.FullPath);
        }
        catch (Exception ex)
        {
          log.Error("Error while updating JSON index for file-rename {0}", ex, e.FullPath);
        }
        finally
        {
          Logger.ClearTag();
        }
      });
      }
      catch (Exception ex)
      {
        log.Error("Error while adding event in OnJsonFileRenamed", ex);
      }
      finally
      {
        Logger.ClearTag();
      }
      
      }

      private void OnDirectoryCreated(object sender, FileSystemEventArgs e)
      {
      Logger.SetTag(logTag);
      
      try
      {
        log.Debug("Directory created: {0}", e.FullPath);
      worker.uNF9fsPhDR(1000, e.FullPath, () =>
      {
        try
        {
          // If the directory is gone by the time the work runs, nothing is done; otherwise the
          // whole tree below it is indexed.
          if (!Directory.Exists(e.FullPath))
            return;
          IndexDirectory(e.FullPath);
        }
        catch (Exception ex)
        {
          log.Error("Error in OnDirectoryCreated", ex);
        }
      });
      }
      catch (Exception ex)
      {
        log.Error("Error while adding event in OnDirectoryCreated", ex);
      }
      finally
      {
        Logger.ClearTag();
      }
      
      }

      private void OnDirectoryDeleted(object sender, FileSystemEventArgs e)
      {
      Logger.SetTag(logTag);
      
      try
      {
        log.Debug("Directory deleted: {0}", e.FullPath);
      worker.uNF9fsPhDR(1000, e.FullPath, () =>
      {
        try
        {
          if (Path.GetExtension(e.FullPath) == ".json")
            return;
          var path = ToRelativePath(e.FullPath);
          if (!path.EndsWith("/"))
            path += "/";
          indexStore.TYpJjATkSl3(path);
        }
        catch (Exception ex)
        {
          log.Error("Error in OnDirectoryDeleted", ex);
        }
      });
      }
      catch (Exception ex)
      {
        log.Error("Error while adding event in OnDirectoryDeleted", ex);
      }
      finally
      {
        Logger.ClearTag();
      }
      
      }

      private void OnDirectoryRenamed(object sender, RenamedEventArgs e)
      {
      Logger.SetTag(logTag);
      
      try
      {
        log.Debug("Directory renamed: {0} -> {1}", e.OldFullPath, e.FullPath);
      worker.uNF9fsPhDR(1000, e.FullPath, () =>
      {
        try
        {
          // If the new directory no longer exists, neither step runs. Otherwise old entries go
          // under the old path with a trailing slash, then the new tree is indexed from disk.
          if (!Directory.Exists(e.FullPath))
            return;
          var oldPath = ToRelativePath(e.OldFullPath);
          if (!oldPath.EndsWith("/"))
            oldPath += "/";
          indexStore.TYpJjATkSl3(oldPath);
          IndexDirectory(e.FullPath);
        }
        catch (Exception ex)
        {
          log.Error("Error in OnDirectoryRenamed", ex);
        }
      });
      }
      catch (Exception ex)
      {
        log.Error("Error while adding event in OnDirectoryRenamed", ex);
      }
      finally
      {
        Logger.ClearTag();
      }
      
      }

      private void IndexFile(string filePath)
      {
        var relativePath = ToRelativePath(filePath);
      
      try
      {
        // With no index for this path, the file is not even read. Read or parse failures are
        // logged as warnings with the message only.
        var indexes = indexStore.p1OJjcmGB1F(relativePath);
        if (indexes.Count == 0)
          return;
        // Parsed once and shared by every index in the loop.
        object document = JsonSerializer.DeserializeObject(File.ReadAllText(filePath), true);

        foreach (var index in indexes)
        {
          // Each index gets a fresh queue, because IndexValue consumes it. For example,
          // "address.city" gives [address, city], and null gives an empty queue.
          var memberRefList = new Queue<string>(index.YE2JGxF98jZ()?.Split('.') ?? new string[0]);
          IndexValue(index, relativePath, index.YE2JGxF98jZ(), document, memberRefList);
        }
      }
      catch (Exception ex)
      {
        log.Warn("Error while updating index for {0}: {1}", null, relativePath, ex.Message);
      }
      }

      /// <summary>
      /// Works like IndexFile for one given index, without asking the store which indexes apply.
      /// </summary>
      private void IndexFileForIndex(IndexDefinition index, string filePath)
      {
        var relativePath = ToRelativePath(filePath);
      
      try
      {
        object document = JsonSerializer.DeserializeObject(File.ReadAllText(filePath), true);
        var memberRefList = new Queue<string>(index.YE2JGxF98jZ()?.Split('.') ?? new string[0]);
        IndexValue(index, relativePath, index.YE2JGxF98jZ(), document, memberRefList);
      }
      catch (Exception ex)
      {
        log.Warn("Error while updating index for {0}: {1}", null, relativePath, ex.Message);
      }
      }

      /// <summary>
      /// Walks the queue one member per call. Trace: "address.city" on {"address":{"city":"X"}}
      /// dequeues "address", then "city", and reaches "X" with an empty queue, so "X" is stored. A
      /// missing member yields null, which is stored as null if the queue is empty. With names
      /// still queued, a null or scalar falls through to the final warning. An array at any step
      /// stops with a warning.
      /// </summary>
      private void IndexValue(IndexDefinition index, string relativePath, string memberRef, object value, Queue<string> memberRefList)
      {
        if (value is JsonArray)
      {
        log.Warn("Can't index arrays");
        return;
      }

      if (value is JsonObject && memberRefList.Count > 0)
      {
        var jsonObject = (JsonObject)value;
        var text = memberRefList.Dequeue();
        object member = null;
        jsonObject.TryGetValue(text, out member);
        IndexValue(index, relativePath, memberRef, member, memberRefList);
        return;
      }

      if (memberRefList.Count == 0)
      {
        // Only an object reached at the end goes through the evaluator. The evaluator text is
        // defined once, as a script variable named "evaluator" plus IndexID, when DG6JRlewxHX
        // returns null for that name. The function's result replaces the value that is stored.
        if (index.Evaluator != null && value is JsonObject)
        {
          var jsInstance = scriptEngine.XrfJROESP9a(value);
          var funcName = "evaluator" + index.IndexID;
          if (scriptEngine.DG6JRlewxHX(funcName) == null)
            scriptEngine.Run("var " + funcName + " = " + index.Evaluator, null);
          value = scriptEngine.CallFunction(funcName, jsInstance);
        }

        indexStore.xM8Jj9Km6RJ(index, relativePath, memberRef, value);
        
        return;
      }
      
      log.Warn("Query doesn't match object");
      }

      private string ToRelativePath(string fullPath)
      {
        var text = fullPath.Substring(rootDirectory.Length).Replace("\\", "/");
      if (!text.StartsWith("/"))
        text = "/" + text;
      if (text.EndsWith(".json"))
        text = text.Substring(0, text.Length - ".json".Length);
      return text;
      }

      /// <summary>
      /// Depth-first: the files in this directory go first, then each subdirectory in turn. Every
      /// file goes through IndexFile, so only files that have indexes are read.
      /// </summary>
      private void IndexDirectory(string directory)
      {
        foreach (var text in Directory.GetFiles(directory, "*.json"))
        IndexFile(text);
      foreach (var text2 in Directory.GetDirectories(directory))
        IndexDirectory(text2);
      }

      internal void IndexByQueryPath(IndexDefinition index)
      {
        var list = new List<string>();
      var array = index.JvKJGjT8pI6().Split('/');
      foreach (var text in array)
      {
        if (!string.IsNullOrEmpty(text))
          list.Add(text);
      }

      IndexMatchingPaths(index, rootDirectory, list, 0);
      }

      /// <summary>
      /// The last component is a file-name pattern searched with ".json" appended. Earlier
      /// components without '*' are joined as they are, and those with '*' are matched against
      /// subdirectory names. Trace for [users, *, profile]: join "users", list its subdirectories
      /// matching "*", and look for "profile.json" in each.
      /// </summary>
      internal void IndexMatchingPaths(IndexDefinition index, string directory, List<string> pathComponents, int position)
      {
        var text = pathComponents[position];
      if (position == pathComponents.Count - 1)
      {
        if (Directory.Exists(directory))
        {
          foreach (var text2 in Directory.GetFiles(directory, text + ".json"))
            IndexFileForIndex(index, text2);
        }

        return;
      }

      if (!text.Contains("*"))
      {
        // A missing directory is only caught at a wildcard step or the last step, where
        // Directory.Exists ends the walk.
        IndexMatchingPaths(index, Path.Combine(directory, text), pathComponents, position + 1);
        return;
      }

      if (Directory.Exists(directory))
      {
        foreach (var text3 in Directory.GetDirectories(directory, text))
          IndexMatchingPaths(index, text3, pathComponents, position + 1);
      }
      }

      }
}
