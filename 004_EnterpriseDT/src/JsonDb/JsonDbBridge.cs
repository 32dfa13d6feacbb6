/*
 * Exposes a folder of JSON files to script code as a small document database: each query names a
 * file, or a folder whose entries become an object, then walks its properties and array indexers.
 * Queries are parsed by a regular expression into ordered parts, and Find resolves them step by
 * step, collecting every intermediate value so that callers can edit the target and then save the
 * whole file. Index databases and their file scanners are kept in static dictionaries keyed by the
 * real folder path, so every bridge on the same folder shares them. Writes and deletes take a
 * per-name lock, and each save asks every scanner to reindex the written file. Dereference copies
 * an object graph and replaces fields ending in "_ref" with the documents they name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using App.Converters;
using App.ScriptBinding;
using App.Scripting;
using ClientSessions;
using VirtualFiles;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Net.FtpServer.Http.Javascript;
using EnterpriseDT.Util;
using EnterpriseDT.Util.Debug;
using Indexing;
using JsonDbIndexing;
using JsonIndexing;
using Jint.Native;

namespace JsonDb
{
    internal class JsonDbBridge
    {
        /// <summary>
        /// Shared by every bridge instance and keyed by the resolved folder path; entries are
        /// created lazily by GetIndex and never removed.
        /// </summary>
        private static Dictionary<string, IndexDatabase> indexes = new Dictionary<string, IndexDatabase>();
        /// <summary>
        /// One scanner per folder path, shared across instances; it is created by UpdateIndex or
        /// QueryIndex, and SaveDocument notifies every entry, including those for other folders.
        /// </summary>
        private static Dictionary<string, JsonFileIndexer> scanners = new Dictionary<string, JsonFileIndexer>();
        private Logger log = Logger.GetLogger("JsonDB");
        private string relativePath;
        private string basePath;
        private string path;
        private ScriptEngineHost engine;
        private IClientSession jsonUser;
        /// <summary>
        /// Per-bridge map from a source instance to its dereferenced copy. The copy is registered
        /// before its children are visited, so a cycle gets back the partly built copy instead of
        /// recursing forever. The map is never cleared, so dereferencing the same instance again
        /// returns the first result.
        /// </summary>
        private Dictionary<JsInstance, JsInstance> dereferencedInstances = new Dictionary<JsInstance, JsInstance>();
        /// <summary>
        /// One lock object per document name for the whole process, so the same name in two
        /// different databases shares a lock; entries are never removed.
        /// </summary>
        private static Dictionary<string, object> locks = new Dictionary<string, object>();

        internal JsonDbBridge(string relativePath, ScriptEngineHost engine, string basePath, IClientSession jsonUser)
        {
            this.relativePath = relativePath;
            this.engine = engine;
            this.basePath = basePath;
            this.jsonUser = jsonUser;
            // The script-facing relative path is resolved through the user's virtual file system
            // to a real directory; that directory keys the static dictionaries and is the root for
            // wildcard expansion.
            VirtualFile file = jsonUser.UserSession.Site.FileSystem.GetFile(jsonUser.UserSession, relativePath);
            this.path = file.GetRealPath(jsonUser.UserSession);
        }

        /// <summary>
        /// Get the actual directory this object references in the database.
        /// </summary>
        public string GetDirectory()
        {
            return path;
        }

        /// <summary>
        /// Rebuilds the indexes within the database.
        /// </summary>
        internal void UpdateIndex()
        {
            // The index is emptied first and every stored definition is rebuilt from the files. An
            // existing scanner is stopped during the rebuild, while a new one is only created
            // here, and in both cases it is started after all definitions are done.
            IndexDatabase index = GetIndex();
            index.Clear();

            JsonFileIndexer scanner;
            if (scanners.TryGetValue(path, out scanner))
            {
                scanner.Stop();
            }
            else
            {
                scanners[path] = scanner = new JsonFileIndexer(this, index, engine, jsonUser.UserSession.LogTag);
            }

            log.Info("Scanning {0}", path);

            foreach (JsonIndexDefinition found in index.GetIndices())
            {
                scanner.IndexByPath(found);
            }

            log.Info("Scanned {0} successfully", path);
            scanner.Start();
        }

        /// <summary>
        /// A fresh lookup cache is used for each call. With fullTree false, Find throws on any
        /// miss, so the target returned is never a failure; with fullTree true, failures come back
        /// in the "error" field together with the path, the chain of containers and a null target.
        /// </summary>
        internal JsInstance QueryDocument(string query, bool fullTree)
        {
            Dictionary<string, QueryResult> objects = new Dictionary<string, QueryResult>();
            QueryResult existingFoundObject = Find(query, fullTree, objects);

            if (!fullTree)
            {
                return existingFoundObject.GetTarget();
            }
            else
            {
                return engine.CreateObjectBuilder()
                    .AddValue("path", engine.ConvertToJsInstance(existingFoundObject.GetPath()))
                    .AddValue("containers", existingFoundObject.GetContainers())
                    .AddValue("target", existingFoundObject.GetTarget())
                    .AddValue("error", engine.ToJsValue(existingFoundObject.Error))
                    .GetScriptObject();
            }
        }

        /// <summary>
        /// Find the object (and all containing objects) at the query path.
        /// </summary>
        private QueryResult Find(string query, bool fullTree, Dictionary<string, QueryResult> objects)
        {
            QueryResult found;
            // The cache is keyed by the exact query text, so "a.b" and "a .b" are distinct
            // entries; a cached result is returned even if it holds an error.
            if (objects.TryGetValue(query, out found))
            {
                // This is set when we already found this object as part of another search
                return found;
            }

            List<QueryPart> parts = Parse(query);

            JsArray containers = engine.CreateJsArray();
            string path = null;
            string prefix = null;
            JsInstance json = null;
            string error = null;

            // Parts arrive sorted by position; the first is always the File part, because the
            // query pattern requires it, so json is set before any Property or Indexer step reads
            // it.
            foreach (QueryPart part in parts)
            {
                switch (part.Type)
                {
                    case QueryPart.PartType.File:
                        path = part.GetValue();
                        // The file part may hold slashes but no dots or brackets, so
                        // "users/bob.address" reads users/bob.json and then its "address"
                        // property.
                        prefix = relativePath + path;
                        FtpJavascriptBridge.FileEntryWrapper refFile = FtpJavascriptBridge.CreateFileEntry(prefix + ".json", jsonUser, engine, basePath);
                        if (refFile.Path.Exists(refFile.UserSession))
                        {
                            json = engine.ConvertToJsInstance(refFile.ReadJson());
                        }
                        else
                        {
                            // Without a .json file, a folder of the same name is read as an
                            // object: each entry becomes a key with ".json" removed and is loaded
                            // through a non-full-tree query, so one unreadable entry throws for
                            // the whole folder.
                            refFile = FtpJavascriptBridge.CreateFileEntry(prefix, jsonUser, engine, basePath);
                            if (refFile.Path.DirectoryExists(refFile.UserSession))
                            {
                                ScriptObjectBuilder ob = engine.CreateObjectBuilder();
                                foreach (VirtualFileInfo vfi in refFile.Path.GetFileInfos(refFile.UserSession, null))
                                {
                                    string name = vfi.Name.Replace(".json", "");
                                    ob.AddValue(name, QueryDocument(PathUtil.Combine(path, name), false));
                                }
                                json = ob.GetScriptObject();
                            }
                            else
                            {
                                json = null;
                                error = string.Format("Object {0} not found in database {1}", path, relativePath);
                            }
                        }
                        break;

                    case QueryPart.PartType.Property:
                        if (!(json is JsObject))
                        {
                            json = null;
                            // GetEndOffset points just past the failing part, so the message shows
                            // the query up to and including the step that failed.
                            error = "JsonDb query error - parent is not an object: " + query.ToString().Substring(0, part.GetEndOffset());
                        }
                        else
                        {
                            json = ((JsObject) json)[engine.ToJsValue(part.GetValue())];
                        }
                        break;

                    case QueryPart.PartType.Indexer:
                        if (!(json is JsArray))
                        {
                            json = null;
                            error = "JsonDb query error - parent is not an array: " + query.ToString().Substring(0, part.GetEndOffset());
                        }
                        else if (part.GetQuotedValue() == null)
                        {
                            json = ((JsObject) json)[engine.ToJsValue(part.GetValue())];
                        }
                        else
                        {
                            json = GetMatch(query, json, part);
                        }
                        break;
                }

                if (json == null)
                {
                    if (error == null)
                    {
                        error = "JsonDb query error - no match at: " + query.ToString().Substring(0, part.GetEndOffset());
                    }
                    // A full-tree query keeps the error and stops walking, so later parts are not
                    // visited; a target-only query fails at once.
                    if (fullTree)
                    {
                        break;
                    }
                    else
                    {
                        throw new JsException(engine.ToJsValue(error));
                    }
                }

                // Each successful step is appended, so containers[0] is the whole document read
                // from the file and the last entry is the target; ForEachMatch relies on index 0
                // to save the file after editing.
                containers[engine.ToJsValue(containers.Length)] = json;
            }

            // Caching the result under the query lets later references to the same query within
            // one Dereference or QueryDocument call reuse it.
            return objects[query] = new QueryResult(path, containers, json, error);
        }

        /// <summary>
        /// Expands a path that may hold wildcards into the names of the matching objects.
        /// </summary>
        internal List<string> ExpandWildcardPaths(string query)
        {
            List<string> parts = new List<string>();
            foreach (string item in query.Split('/'))
            {
                if (!string.IsNullOrEmpty(item))
                {
                    parts.Add(item);
                }
            }

            List<string> names = new List<string>();
            FindFiles(path, parts, 0, names);
            return names;
        }

        /// <summary>
        /// Finds all files matching the query.
        /// </summary>
        private void FindFiles(string path, List<string> parts, int index, List<string> found)
        {
            // Only the last part names files: it becomes a search pattern with ".json" appended,
            // so "*" lists every document in the folder reached so far.
            string part = parts[index];
            if (index == parts.Count - 1)
            {
                if (Directory.Exists(path))
                {
                    foreach (string file in Directory.GetFiles(path, part + ".json"))
                    {
                        found.Add(file.Replace(this.path, "").Replace(".json", "").Replace('\\','/'));
                    }
                }
            }
            else if (!part.Contains("*"))
            {
                string next = Path.Combine(path, part);
                if (IsInsideDatabase(next))
                {
                    FindFiles(next, parts, index + 1, found);
                }
            }
            else if (Directory.Exists(path))
            {
                // A middle part containing "*" is used as a folder search pattern, and every
                // matching subfolder is expanded with the remaining parts.
                foreach (string dir in Directory.GetDirectories(path, part))
                {
                    FindFiles(dir, parts, index + 1, found);
                }
            }
        }

        /// <summary>
        /// Checks whether a directory lies within the database folder.
        /// </summary>
        private bool IsInsideDatabase(string dir)
        {
            char[] separators = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            string root = Path.GetFullPath(this.path).TrimEnd(separators);
            string full = Path.GetFullPath(dir).TrimEnd(separators);
            return full.Equals(root, StringComparison.OrdinalIgnoreCase)
                || full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Runs a query over an index.
        /// </summary>
        internal JsArray QueryIndex(string objectPath, string type, string indexPath, JsInstance subQuery, JsFunction map)
        {
            // If no scanner exists for this folder, one is created and started at once, unlike
            // UpdateIndex, which rebuilds the definitions before starting it.
            IndexDatabase index = GetIndex();

            JsonFileIndexer dtIndex;
            if (!scanners.TryGetValue(path, out dtIndex))
            {
                scanners[path] = dtIndex = new JsonFileIndexer(this, index, engine, jsonUser.UserSession.LogTag);
                dtIndex.Start();
            }

            JsonDBIndexDataType datatatype;
            // The type name is matched case-insensitively, so "Number" and "number" select the
            // same index type; any other name throws before the index is touched.
            switch (type.ToLower())
            {
                case "string":  datatatype = JsonDBIndexDataType.String; break;
                case "number":  datatatype = JsonDBIndexDataType.Number; break;
                case "date":    datatatype = JsonDBIndexDataType.Date; break;
                case "boolean": datatatype = JsonDBIndexDataType.Boolean; break;
                default: throw new ArgumentException("Unsupported query type: " + type);
            }

            // The body of the map function, if given, is passed with the definition. Only when
            // AddIndex returns a definition are the files scanned for it, and that scan runs
            // before the lookup below.
            JsonIndexDefinition foundIndex = index.AddIndex(objectPath, datatatype, map != null ? map.GetBody() : null);
            if (foundIndex != null)
            {
                dtIndex.IndexByPath(foundIndex);
            }

            JsArray results = engine.CreateJsArray();
            // The index returns matching document names as strings, and they are copied in order
            // into a script array.
            IEnumerable<string> found = index.Find(objectPath, indexPath, subQuery);
            foreach (string item in found)
            {
                results.put(results.Length, engine.ToJsValue(item));
            }

            return results;
        }

        private IndexDatabase GetIndex()
        {
            IndexDatabase index;
            if (!indexes.TryGetValue(path, out index))
            {
                // The index database file lives inside the database folder itself as index.sdf and
                // is opened once per folder path.
                indexes[path] = index = new IndexDatabase(Path.Combine(path, "index.sdf"), jsonUser.UserSession.LogTag);
            }
            return index;
        }

        /// <summary>
        /// Replaces the references (_ref fields and reference arrays) in an object by the objects they point to.
        /// </summary>
        internal JsInstance Dereference(JsInstance instance)
        {
            // A fresh query cache is used for each top-level call, while the instance cache below
            // lives as long as the bridge.
            Dictionary<string, QueryResult> objects = new Dictionary<string, QueryResult>();
            return Dereference(instance, objects, "");
        }

        private JsInstance Dereference(JsInstance instance, Dictionary<string, QueryResult> objects, string refPath)
        {
            JsInstance dereferenced;
            if (dereferencedInstances.TryGetValue(instance, out dereferenced))
            {
                return dereferenced;
            }

            // refPath is "" only for the top-level value, so plain strings are read as reference
            // queries only in a top-level array; strings in nested arrays are copied unchanged.
            if (instance is JsArray)
            {
                dereferenced = engine.CreateJsArray();
                dereferencedInstances[instance] = dereferenced;

                JsArray array = (JsArray) instance;
                for (int i = 0; i < array.Length; i++)
                {
                    JsInstance item = array.get(i);
                    if (item is JsString && refPath == "")
                    {
                        string query = item.ToString();
                        QueryResult foundObject = Find(query, true, objects);
                        if (foundObject.GetTarget() != null)
                        {
                            item = foundObject.GetTarget();
                        }
                        else
                        {
                            // A missing target in a top-level reference array throws, whereas a
                            // missing _ref target inside an object just becomes null.
                            throw new JsException(engine.ToJsValue(string.Format("JsonDb query error - no match for reference {0}[{1}]: {2}", refPath, i, query)));
                        }
                        item = Dereference(item, objects, string.Format("{0}[{1}]", refPath, i));
                    }
                    else if (item is JsObject)
                    {
                        item = Dereference(item, objects, string.Format("{0}[{1}]", refPath, i));
                    }
                    ((JsArray)dereferenced).put(i, item);
                }
            }
            else if (instance is JsObject)
            {
                dereferenced = engine.CreateObjectBuilder().GetScriptObject();
                dereferencedInstances[instance] = dereferenced;

                JsObject obj = (JsObject) dereferenced;
                foreach (string key in ((JsObject)instance).GetKeys())
                {
                    JsInstance jsInstance = ((JsObject) instance)[key];
                    // Null and undefined values match no later branch, so those keys are left out
                    // of the copy.
                    if (jsInstance is JsNull || jsInstance is JsUndefined)
                    {
                        jsInstance = null;
                    }
                    else if (key.EndsWith("_ref"))
                    {
                        if (jsInstance == null || jsInstance is JsNull)
                        {
                            jsInstance = JsNull.Instance;
                        }
                        else if (jsInstance is JsString)
                        {
                            // A blank reference string is stored as null rather than queried,
                            // because an empty query would fail to parse.
                            if (jsInstance.ToString().Trim() == "")
                            {
                                jsInstance = JsNull.Instance;
                            }
                            else
                            {
                                // The referenced document is fetched through the shared query
                                // cache and is itself dereferenced, so references found inside
                                // referenced documents are replaced too.
                                jsInstance = Find(jsInstance.ToString(), true, objects).GetTarget();
                                if (jsInstance != null)
                                {
                                    jsInstance = Dereference(jsInstance, objects, refPath + "." + key);
                                }
                            }
                        }
                        else if (jsInstance is JsArray)
                        {
                            JsArray array = (JsArray) jsInstance;
                            JsArray newArray = engine.CreateJsArray();
                            for (int i = 0; i < array.Length; i++)
                            {
                                JsInstance elem = array.get(i);
                                if (!(elem is JsString))
                                {
                                    throw new JsException(engine.ToJsValue("Elements of an array of references must be strings: " + key + "[" + i + "]"));
                                }
                                // Each element must be a query string; an element whose target is
                                // missing is kept as null, so the array keeps its length.
                                elem = Find(elem.ToString(), true, objects).GetTarget();
                                if (elem != null)
                                {
                                    elem = Dereference(elem, objects, refPath + "." + key);
                                }
                                newArray.put(i, elem);
                            }
                            jsInstance = newArray;
                        }
                        else
                        {
                            throw new JsException(engine.ToJsValue("A reference (_ref) field must be a string or an array of strings: " + refPath));
                        }

                        // The copy uses the key cut at the first "_ref", so "author_ref" becomes
                        // "author", and "x_refs_ref" becomes "x".
                        obj[key.Substring(0, key.IndexOf("_ref"))] = jsInstance;
                    }
                    else if (jsInstance is JsLiteral || jsInstance is JsDate)
                    {
                        obj[key] = jsInstance;
                    }
                    else if (jsInstance is JsObject)
                    {
                        obj[key] = Dereference(jsInstance, objects, refPath + "." + key);
                    }
                }
            }
            else
            {
                throw new JsException(engine.ToJsValue("Only arrays and objects can be dereferenced."));
            }

            return dereferenced;
        }

        /// <summary>
        /// Gets the lock for an object being read or written to/from the database
        /// </summary>
        public object GetLock(string id)
        {
            object o;
            // The check and the insert happen under one monitor, so two threads asking for a new
            // name at the same time receive the same object.
            lock (locks)
            {
                if (!locks.ContainsKey(id))
                {
                    return locks[id] = new object();
                }
                else
                {
                    o = locks[id];
                }
            }
            return o;
        }

        /// <summary>
        /// Saves a JavaScript object to the database.
        /// </summary>
        internal void SaveDocument(string name, JsInstance instance)
        {
            // The write, any folder creation and the index updates all happen under the name's
            // lock, so a second save or delete of the same name waits until the indexes are
            // updated.
            lock (GetLock(name))
            {
                FtpJavascriptBridge.FileEntryWrapper file = FtpJavascriptBridge.CreateFileEntry(relativePath + name + ".json", jsonUser, engine, basePath);
                // Missing parent folders are created first, so a name such as "orders/2024/a" can
                // be saved into folders that do not exist yet.
                MakeDirs(VirtualFile.GetFolderPath(file.Path.GetFullPath()));
                file.WriteJson(instance);

                // Every scanner in the process is told about the file, not only the one for this
                // folder, and each receives the file's full virtual path.
                foreach (JsonFileIndexer index in scanners.Values)
                {
                    index.UpdateIndexForFile(file.Path.GetFullPath());
                }
            }
        }

        internal void ForEachMatch(string query, JsFunction func)
        {
            // Each wildcard match is loaded, passed to the callback and then saved, one at a time,
            // so if a later match fails the documents handled before it stay saved.
            foreach (string name in ExpandWildcardPaths(query))
            {
                JsObject result = (JsObject) QueryDocument(name, true);
                if (!(result["error"] is JsNull))
                {
                    throw new JsException(engine.ToJsValue(result["error"].ToString()));
                }

                string path = result["path"].ToString();

                engine.CallFunction(func, result["target"]);
                // Saving containers[0] writes back the whole document that the callback's target
                // lives in, so changes made to the target in place are persisted.
                SaveDocument(path, ((JsArray)result["containers"]).get(0));
            }
        }

        /// <summary>
        /// Deletes an object in the database.
        /// </summary>
        internal void DeleteDocument(string name)
        {
            lock (GetLock(name))
            {
                FtpJavascriptBridge.FileEntryWrapper file = FtpJavascriptBridge.CreateFileEntry(relativePath + name + ".json", jsonUser, engine, basePath);
                // The .json file is tried first; only if it is missing is an entry with the bare
                // name, such as a folder, deleted instead.
                if (file.Exists())
                {
                    file.Delete2(file.UserSession);
                }
                else
                {
                    file = FtpJavascriptBridge.CreateFileEntry(relativePath + name, jsonUser, engine, basePath);
                    if (file.Exists())
                    {
                        file.Delete2(file.UserSession);
                    }
                }
            }
        }

        /// <summary>
        /// Ensures all the directories up to the path exist.
        /// </summary>
        private void MakeDirs(string path)
        {
            // Folders are created from the top down: for "a/b/c" with only "a" present, the
            // recursion climbs to "a", then "b" and then "c" are created as it unwinds.
            FtpJavascriptBridge.FileEntryWrapper fileRef = FtpJavascriptBridge.CreateFileEntry(path, jsonUser, engine, basePath);
            if (fileRef.Path.DirectoryExists(fileRef.UserSession))
            {
                return;
            }
            MakeDirs(fileRef.Path.GetParent(fileRef.UserSession).GetFullPath());
            fileRef.Path.CreateDirectory(fileRef.UserSession);
        }

        /// <summary>
        /// Gets the created-at and last-updated timestamps for the object.
        /// </summary>
        internal JsObject GetTimestamps(string name)
        {
            // Only the File part of the name is used; any property or indexer parts are ignored,
            // so "bob.address" gives the timestamps of bob.json.
            foreach (QueryPart part in Parse(name))
            {
                if (part.Type == QueryPart.PartType.File)
                {
                    FtpJavascriptBridge.FileEntryWrapper refFile = FtpJavascriptBridge.CreateFileEntry(relativePath + part.GetValue() + ".json", jsonUser, engine, basePath);
                    if (!refFile.Path.Exists(refFile.UserSession))
                    {
                        refFile = FtpJavascriptBridge.CreateFileEntry(relativePath + part.GetValue(), jsonUser, engine, basePath);
                        if (!refFile.Path.DirectoryExists(refFile.UserSession))
                        {
                            throw new JsException(engine.ToJsValue("JsonDb timestamp error - no object returned: " + part.GetValue()));
                        }
                    }
                    // The creation time is read from the parent folder's listing filtered to this
                    // entry's name, taking the first entry, while the modified time comes directly
                    // from the entry.
                    return engine.CreateObjectBuilder()
                        .AddValue("created", engine.ToJsValue(refFile.Path.GetParent(refFile.UserSession).GetFileInfos(refFile.UserSession, refFile.Path.Name)[0].CreationTime))
                        .AddValue("modified", engine.ToJsValue(refFile.Path.GetModifiedTime(refFile.UserSession)))
                        .GetScriptObject();
                }
            }
            return JsNull.Instance;
        }

        /// <summary>
        /// Parse the query which represents the path to the object in the database. This is a simple
        /// path-like structure. The first part is the name of the object in the database. The remainder
        /// of the parts can be separated either by dots (.) or bracket indexers ([]).
        /// </summary>
        private List<QueryPart> Parse(string fullQuery)
        {
            // The file part is a run of characters other than dots and brackets; after it, any
            // number of ".property" or "[indexer]" parts follow, and the whole query must match.
            Regex regex = new Regex(@"^(?<file>[^.\[\]]+)(?:(?:\.(?<property>[^\.\[]+))|(?:\[(?<indexer>[^\]]+)\]))*$");
            Match m = regex.Match(fullQuery);
            if (!m.Success)
            {
                throw new JsException(engine.ToJsValue("Invalid query syntax"));
            }

            List<QueryPart> parts = new List<QueryPart>();
            // Group 0 is the whole match and the three named groups are numbered 1 to 3, so every
            // capture of each named group becomes a part.
            for (int i = 1; i < m.Groups.Count; i++)
            {
                Group g = m.Groups[i];
                foreach (Capture capture in g.Captures)
                {
                    parts.Add(new QueryPart(regex.GroupNameFromNumber(i), capture));
                }
            }
            // Captures come out grouped by name, not in query order, so they are sorted by
            // position. For "orders/1.items[sku='A1'].qty", the parts become File at 0, Property
            // "items" at 9, Indexer "sku='A1'" at 15 and Property "qty" at 25.
            parts.Sort(QueryPart.CompareByPosition);
            return parts;
        }

        /// <summary>
        /// Finds the single match for an indexer query.
        /// </summary>
        private JsInstance GetMatch(string fullQuery, JsInstance json, QueryPart part)
        {
            IEnumerable<JsInstance> values = ((JsArray) json).GetValues();
            json = null;
            // Every element must be an object. For "[sku='A1']", the key is "sku" and each
            // element's value is compared as a string with "A1"; a second match throws.
            foreach (JsInstance item in values)
            {
                if (!(item is JsObject))
                {
                    throw new JsException(engine.ToJsValue("JsonDb query error - child is not an object: " + fullQuery.Substring(0, part.GetEndOffset())));
                }

                JsObject obj = (JsObject) item;
                JsInstance prop = obj[engine.ToJsValue(part.GetKeyName())];
                // The scan stops at the first element lacking the key, returning any match found
                // before it, or null.
                if (prop == null || prop is JsNull || prop is JsUndefined || prop.Value == null)
                {
                    break;
                }
                if (prop.Value.ToString() == part.GetQuotedValue())
                {
                    if (json != null)
                    {
                        throw new JsException(engine.ToJsValue("JsonDb query error - multiple matches: " + fullQuery.Substring(0, part.GetEndOffset())));
                    }
                    json = obj;
                }
            }
            return json;
        }

        /// <summary>
        /// A part of a JSON query path.
        /// </summary>
        private class QueryPart
        {
            /// <summary>
            /// Parse builds parts only from the three named groups, so None is set only when the
            /// constructor receives some other name.
            /// </summary>
            public enum PartType { None, File, Property, Indexer };
            private PartType type;
            private Capture capture;

            public QueryPart(string type, Capture capture)
            {
                switch (type)
                {
                    case "file":     this.type = PartType.File;     break;
                    case "property": this.type = PartType.Property; break;
                    case "indexer":  this.type = PartType.Indexer;  break;
                }
                this.capture = capture;
            }

            public PartType Type
            {
                get { return type; }
            }

            public int GetStart()
            {
                return capture.Index;
            }

            public int GetEndOffset()
            {
                // A type of 3 is Indexer in the enum above; the extra 1 covers the closing
                // bracket, so for "a[x='1']" the end offset is 8, the full length.
                return capture.Index + capture.Length + ((int) this.Type == 3 ? 1 : 0);
            }

            public string GetValue()
            {
                return capture.Value;
            }

            public string GetText()
            {
                return GetValue();
            }

            public string GetKeyName()
            {
                // The key is the text before the first "=", so "sku='A1'" gives "sku".
                return GetValue().Substring(0, GetValue().IndexOf("="));
            }

            public string GetQuotedValue()
            {
                if (GetValue().IndexOf('\'') < 0) return null;
                // Everything from the first apostrophe is taken and apostrophes are trimmed from
                // both ends, so "sku='A1'" gives "A1"; without an apostrophe, null marks a plain
                // indexer.
                return GetValue().Substring(GetValue().IndexOf("'")).Trim(new char[] { '\'' });
            }

            public static int CompareByPosition(QueryPart x, QueryPart y)
            {
                return x.GetStart().CompareTo(y.GetStart());
            }

            public override string ToString()
            {
                return string.Format("{0} ({1}-{2})", GetValue(), GetStart(), GetEndOffset());
            }
        }

        /// <summary>
        /// Holds the outcome of one query: the file part that was read, the values walked through,
        /// the final value (null on failure) and the error text (null on success).
        /// </summary>
        internal class QueryResult
        {
            private string path;
            private JsArray containers;
            private JsInstance instance;
            private string error;

            internal QueryResult(string path, JsArray containers, JsInstance instance, string error)
            {
                this.path = path;
                this.containers = containers;
                this.instance = instance;
                this.error = error;
            }

            internal string GetPath()
            {
                return path;
            }

            internal JsArray GetContainers()
            {
                return containers;
            }

            internal JsInstance GetTarget()
            {
                return instance;
            }

            internal string Error
            {
                get { return error; }
            }
        }
    }
}
