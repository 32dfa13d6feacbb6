/*
 * Puts a JavaScript layer, run through Jint, in front of a primary file-system adapter, so a
 * script can take over or watch file operations. Most operations first register a no-argument
 * function on the script's global "base" object, which calls the primary adapter with the current
 * arguments. The class then calls the script's global function of the same name, if there is one,
 * and converts its result. When the script has no such function, the call falls back to the
 * primary adapter. For existence, length and time queries it first tries listings cached from the
 * script's getFileInfos. Initialize must run before any other member, since it creates the primary
 * adapter the rest depend on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Util;
using EnterpriseDT.Util.Debug;
using Jint;
using Jint.Native;
using App.Converters;
using App.ScriptBinding;
using CallbackStreams;
using VirtualFiles;
using FileSizeWatching;
using FtpServer.FileSystemHooks;
using FtpServer.WindowsFolders;
using PlugIns;
using PlugInHosts;
using ScriptExtensions;
using SessionContracts;

namespace EnterpriseDT.Net.FtpServer.Extensions.Javascript
{
	/// <summary>
	/// Filesystem plug-in for the CompleteFTP Server
    /// This plug-ins supports customizing file system behaviors and events via Javascript
	/// </summary>
	public class FileSystemScript : FileSystemAdapter
	{
        // Logger for this class
        Logger _logger = Logger.GetLogger("FileSystemScript");

        /// <summary>
        /// Owns the script engine for this plug-in instance; every script lookup and call goes
        /// through it.
        /// </summary>
        private ScriptPlugIn _scriptExecutor;

        /// <summary>
        /// Adapter that does the real file work whenever the script does not handle an operation,
        /// and that the base.* functions call into. It is null until Initialize runs.
        /// </summary>
        private FileSystemAdapter _primaryAdapter;

        /// <summary>
        /// Holds only listings produced by the script's getFileInfos, keyed by folder path alone.
        /// Session, node and pattern are not part of the key, and a later listing of the same path
        /// replaces the earlier one. A write, time change, delete, move or copy through this
        /// adapter clears it, so later queries list the folder again.
        /// </summary>
        private Dictionary<string, VirtualFileInfo[]> _getFileInfosCache = new Dictionary<string, VirtualFileInfo[]>();

        /// <summary>
        /// The script's global "base" object, replaced each time the executor reports a newly
        /// created engine (see OnScriptNewInstance), so base functions are always added to the
        /// current engine.
        /// </summary>
        private ScriptObjectBuilder _baseObject;
        /// <summary>
        /// Kept so Dispose can unregister the update handler that Initialize added.
        /// </summary>
        private PlugInManager _plugInManager;

        /// <summary>
        /// Always asks the executor for its current engine rather than caching one, so code here
        /// follows any engine the executor swaps in.
        /// </summary>
        private ScriptEngineHost Engine
        {
            get
            {
                return _scriptExecutor.GetEngine();
            }
        }
		
		/// <summary>
		/// Default constructor
		/// </summary>
		public FileSystemScript()
		{
			// The engine-created handler is wired here, before Initialize, so _baseObject is set
			// by the time any operation adds base functions.
			_scriptExecutor = new ScriptPlugIn();
		    _scriptExecutor.SetEngineCreated(new ScriptPlugIn.EngineCreatedHandler(OnScriptNewInstance));
        }

        /// <summary>
        ///  Initializes this instance.
        /// </summary>
        public override void Initialize(IPlugInInfo info)
        {
            base.Initialize(info);
            _logger.Debug("Initialize {0}", info.PlugInName);

            // The hosting session comes from the plug-in's object provider under the key "session"
            // and is cast without a check.
            var userSession = (IUserSession)info.ObjectProvider.GetObject("session");

            // The executor is initialized before Engine is used below to look for getBaseType.
            this._scriptExecutor.Initialize(userSession, info.PlugInIdentifier, info.PlugInName, info.PlugInConfiguration, info.PlugInConfigurationPath);

            this._plugInManager = userSession.Site.Server.PlugInManager;

            // Lets the executor react when this plug-in's configuration is updated; Dispose
            // removes the handler again.
            _plugInManager.AddPlugInUpdateEventHandler(Identifier, new PlugInUpdateEventHandler(_scriptExecutor.OnPlugInUpdated));

            // With no getBaseType function, or one that returns null, the primary adapter is a
            // RootDirectoryAdapter.
            Type primaryAdapterType = typeof(RootDirectoryAdapter);

            if(this.Engine.GetGlobalFunction("getBaseType") != null) {
                var baseType = this.Engine.CallFunction("getBaseType", new object[0]);
                if(baseType != null) {
                    // Matching ignores case, so "Gateway" and "GATEWAY" both select the gateway
                    // adapter, and "special" or "specialfolder" both select the special-folder
                    // adapter.
                    switch(baseType.ToString().ToLower()) {
                        case "gateway":
                            primaryAdapterType = typeof(EnterpriseDT.Net.FtpServer.Extensions.Gateway.GatewayFileSystemAdapter);
                            break;
                        case "special":
                        case "specialfolder":
                            primaryAdapterType = typeof(EnterpriseDT.Net.FtpServer.FileSystem.Windows.SpecialFolderAdapter);
                            break;
                        case "windows":
                        case "windowsfolder":
                            primaryAdapterType = typeof(FolderConfigAdapter);
                            break;
                        default:
                            // Any other string is treated as a type name for Type.GetType; the
                            // type found must be a FileSystemAdapter with a public parameterless
                            // constructor for the next step.
                            primaryAdapterType = Type.GetType(baseType.ToString());
                            break;
                    }
                }
            }

            // The adapter is built by reflection so the chosen type can come from the script.
            this._primaryAdapter = (FileSystemAdapter) Activator.CreateInstance(primaryAdapterType);
			
			if(_primaryAdapter is FolderConfigAdapter) {
                FolderConfigAdapter windowsFolderAdapter = (FolderConfigAdapter)this._primaryAdapter;
                // For folder-config adapters the script may override the Windows path for a node.
                // The callback runs on every resolution, with base.getWindowsPath giving the
                // adapter's own ResolvePath result.
                windowsFolderAdapter.ConfigurationCallback = delegate (ISession session, IFileSystemNode node, string path)
                {
                    Jint.Delegates.Func<JsString> executor = delegate() {
                        return (JsString)Engine.ToJsValue(windowsFolderAdapter.ResolvePath(session, node, path));
                    };

                    _baseObject.AddFunction("getWindowsPath", executor);

                    object result;

                    // Script signature is getWindowsPath(path, session, node); a string result is
                    // used as the path.
                    if(ExecuteJSGeneralFunc("getWindowsPath", session, out result, path, session, node)) {
                        return (string)result;
                    }

                    // Without a script override the node's configuration string is the path.
                    return node.Configuration;
                };
			}

            // The primary adapter is initialized only after the callback above is set, with the
            // same plug-in info as this adapter.
            this._primaryAdapter.Initialize(info);
        }

        /// <summary>
        ///  Disposes this instance.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            // Removes the update handler added in Initialize, using a new delegate for the same
            // executor method.
            _plugInManager.RemovePlugInUpdateEventHandler(Identifier, new PlugInUpdateEventHandler(_scriptExecutor.OnPlugInUpdated));
        }

        private void OnScriptNewInstance(ScriptEngineHost evaluator)
        {
            // Runs for each engine the executor creates, defining the global "base" object that
            // all base.* functions are added to.
            this._baseObject = evaluator.DefineGlobalObject("base");
        }

        /// <summary>
        ///  Gets the path within the adapter's source given a path within the adapter.
        ///  Delegates to base (native) adapter by default.
        /// </summary>
        /// <param name="session">Current session</param>
        /// <param name="node">Virtual node</param>
        /// <param name="path">Path within the virtual node</param>
        /// <returns>Path within the source</returns>
        public override string GetAdapterFilePath(ISession session, IFileSystemNode node, string path)
        {
            if (_logger.DebugEnabled)
            {
                _logger.Debug("GetAdapterFilePath {0} - {1}", node.GetPath(session), path);
            }

            // The closure captures session, node and path, so script code calls
            // base.getAdapterFilePath() with no arguments and gets the primary adapter's answer
            // for this exact request.
            Jint.Delegates.Func<JsString> executor = delegate() {
                return (JsString)Engine.ToJsValue(_primaryAdapter.GetAdapterFilePath(session, node, path));
            };

            _baseObject.AddFunction("getAdapterFilePath", executor);

            object result;

            // Script signature is getAdapterFilePath(path, session, node); a string return becomes
            // the adapter path.
            if(ExecuteJSGeneralFunc("getAdapterFilePath", session, out result, path, session, node)) {
                return (string)result;
            }

            // Reached only when the script defines no getAdapterFilePath.
            return _primaryAdapter.GetAdapterFilePath(session, node, path);
        }

        /// <summary>
        /// Gets the delimiter character used to separate directory levels in a file path
        /// string that reflects a hierarchical file system organization
        /// </summary>
        public override string PathDelimiter
        {
            get
            {
                object result;

                // Called with a null session and no arguments, and no base function is offered; a
                // string from getPathDelimiter replaces the primary delimiter.
                if(ExecuteJSGeneralFunc("getPathDelimiter", null, out result)) {
                    return (string)result;
                }

                return _primaryAdapter.PathDelimiter;
            }
        }

        /// <summary>
        ///  Checks if a file exists on the file system.
        /// </summary>
        public override bool FileExists(ISession session, IFileSystemNode node, string path)
        {
            if (_logger.DebugEnabled)
            {
                _logger.Debug("FileExists {0} - {1}", node.GetPath(session), path);
            }

            Jint.Delegates.Func<JsBoolean> executor = delegate() {
                return (JsBoolean)Engine.ToJsValue(_primaryAdapter.FileExists(session, node, path));
            };

            _baseObject.AddFunction("fileExists", executor);

            // A script fileExists(path, session, node) decides on its own; its result is cast
            // straight to bool.
            if (ExecuteJSGeneralFunc("fileExists", session, out var result, path, session, node))
            {
                return (bool) result;
            } else {
                VirtualFileInfo virtualFileInfo;
                // Without a script fileExists, a cached getFileInfos entry for the path answers:
                // it exists as a file only if it is not a folder. The lookup may run a listing of
                // the parent folder first.
                if (findCachedVirtualFileInfo(session, node, path, true, out virtualFileInfo)) {
                    // virtualFileInfo不会为空
                    return ! virtualFileInfo.IsDirectory;
                } else {
                    // Used when no cached listing knows the path, including when the script has no
                    // getFileInfos.
                    return _primaryAdapter.FileExists(session, node, path);
                }
            }
        }

        /// <summary>
        ///  Checks if a specific directory exists on the file system.
        /// </summary>
        public override bool DirectoryExists(ISession session, IFileSystemNode node, string path)
        {
            if (_logger.DebugEnabled)
            {
                _logger.Debug("DirectoryExists {0} - {1}", node.GetPath(session), path);
            }

            Jint.Delegates.Func<JsBoolean> executor = delegate() {
                return (JsBoolean)Engine.ToJsValue(_primaryAdapter.DirectoryExists(session, node, path));
            };

            _baseObject.AddFunction("directoryExists", executor);

            if (ExecuteJSGeneralFunc("directoryExists", session, out var result, path, session, node))
            {
                return (bool) result;
            } else {
                VirtualFileInfo virtualFileInfo;
                if (findCachedVirtualFileInfo(session, node, path, true, out virtualFileInfo)) {
                    // A cached entry answers directly: the path is a directory exactly when the
                    // listing marked it as a folder.
                    return virtualFileInfo.IsDirectory;
                } else {
                    return _primaryAdapter.DirectoryExists(session, node, path);
                }
            }
        }

        /// <summary>
        ///  Gets a readable stream to the file given.
        /// </summary>
        public override Stream GetReadStream(ISession session, IFileSystemNode node, string path)
        {
            if (_logger.DebugEnabled)
            {
                _logger.Debug("GetReadStream {0} - {1}", node.GetPath(session), path);
            }

            // base.read() does not open anything; it returns {file: path}, which, if the script
            // returns it, is turned into a file opened for reading with that path.
            Jint.Delegates.Func<JsObject> executor = delegate()
            {
                return Engine.CreateObjectBuilder()
                    .AddValue("file", Engine.ToJsValue(path))
                    .GetScriptObject();
            };

            _baseObject.AddFunction("read", executor);

            // A script read(path, session, node) that yields null falls through to the primary
            // adapter, so a script can handle only some files.
            if (ExecuteJSGeneralFunc("read", session, out var result, path, session, node) && result != null && ! (result is JsNull) && ! (result is JsUndefined))
            {
                // A string result is taken as a local file path and opened for reading; any other
                // result, such as the stream built by parseJsObject from {text}, {base64} or
                // {binary}, is used as the stream.
                return result is string ? System.IO.File.OpenRead((string)result) : (Stream)result;
            }
            else
            {
                return _primaryAdapter.GetReadStream(session, node, path);
            }
        }

        /// <summary>
        ///  Closes a read stream once transfer has completed.
        /// </summary>
        public override void OnReadStreamClosed(ISession session, IFileSystemNode node, string path, Stream stream)
        {
            if (_logger.DebugEnabled)
            {
                _logger.Debug("OnReadStreamClosed {0} - {1}", node.GetPath(session), path);
            }

            // base.onReadEnd() does nothing; it exists so scripts can call it without checking.
            Jint.Delegates.Action readEndExecutor = delegate() { };

            _baseObject.AddFunction("onReadEnd", readEndExecutor);

            // When the script defines onReadEnd, the primary adapter's close handling is skipped
            // entirely.
            if (!ExecuteJSGeneralFunc("onReadEnd", session, path, session, node))
            {
                _primaryAdapter.OnReadStreamClosed(session, node, path, stream);
            }
        }

        /// <summary>
        ///  Gets a writable stream to the file given.
        /// </summary>
        public override Stream GetWriteStream(ISession session, IFileSystemNode node, string path, VirtualFileMode mode)
        {
            if (_logger.DebugEnabled)
            {
                _logger.Debug("GetWriteStream {0} - {1}", node.GetPath(session), path);
            }

            Jint.Delegates.Func<JsObject> executor = delegate()
            {
                return Engine.CreateObjectBuilder()
                    .AddValue("file", Engine.ToJsValue(path))
                    .GetScriptObject();
            };

            // base.onWriteBegin() returns {file: path}, which opens that path for writing if the
            // script returns it.
            _baseObject.AddFunction("onWriteBegin", executor);

            // Any result counts as handled here, with no null check: a string is opened as a local
            // file for writing, otherwise the value must already be a Stream, for example the
            // in-memory stream from a {type: "text"} object.
            if (ExecuteJSGeneralFunc("onWriteBegin", session, out var result, path, session, node))
            {
                return result is string ? System.IO.File.OpenWrite((string)result) : (Stream)result;
            }
            else
            {
                return _primaryAdapter.GetWriteStream(session, node, path, mode);
            }
        }

        /// <summary>
        ///  Closes a write stream once transfer has completed.
        /// </summary>
        public override void OnWriteStreamClosed(ISession session, IFileSystemNode node, string path, Stream stream)
        {
            if (_logger.DebugEnabled)
            {
                _logger.Debug("OnWriteStreamClosed {0} - {1}", node.GetPath(session), path);
            }
            Jint.Delegates.Action writeEndExecutor = delegate() { };

            _baseObject.AddFunction("write", writeEndExecutor);
            // Cleared before the script runs because a finished write can change names, sizes and
            // times in any listing.
            _getFileInfosCache.Clear();

            // Only buffered streams from createWriteStreamFromObservable are CallbackStreams;
            // their bytes go to the script's write function instead of the primary adapter.
            if (stream is CallbackStream && this.Engine.GetGlobalFunction("write") != null)
            {
                CallbackStream sstream = (CallbackStream)stream;
                // The Tag set by createWriteStreamFromObservable holds "type" and the MemoryStream
                // that collected every written byte.
                Dictionary<string, object> obj = (Dictionary<string, object>)sstream.Tag;

                byte[] memoryBytes = ((MemoryStream)obj["stream"]).ToArray();
				
                object dataObject = null;
                long sizeAfterWrite = 0;

                // The type chosen in the script's onWriteBegin result decides how the buffered
                // bytes reach the script. A type not listed leaves the data null and the size 0.
                switch ((string) obj["type"])
                {
                    case "text":
                        string text = Encoding.UTF8.GetString(memoryBytes);
                        dataObject = text;
                        // The size is the character count of the decoded text, not the byte count:
                        // the UTF-8 bytes C3 A9 decode to one character, so the size is 1.
                        sizeAfterWrite = text.Length;
                        break;
                    case "base64":
                        dataObject = Convert.ToBase64String(memoryBytes);
                        sizeAfterWrite = memoryBytes.Length;
                        break;
                    case "binary":
                        // Binary data goes to the script as a value converted from the raw byte
                        // array.
                        dataObject = this.Engine.ToJsValue(memoryBytes);
                        sizeAfterWrite = memoryBytes.Length;
                        break;
                    case "file":
                        // For "file" no data is passed, and the size is read back from the primary
                        // adapter.
                        sizeAfterWrite = _primaryAdapter.GetFileLength(session, node, path);
                        break;
                }

                // Script signature is write(path, data, size, session, node). Returning here means
                // the primary adapter never sees this stream.
                ExecuteJSGeneralFunc("write", session, path, dataObject, sizeAfterWrite, session, node);
                return;
            }
			
			// Reached for ordinary streams, or when the script has no write function.
			_primaryAdapter.OnWriteStreamClosed(session, node, path, stream);
        }

        /// <summary>
        ///  Gets the files in a directory matching a found pattern.
        /// </summary>
        public override VirtualFileInfo[] GetFileInfos(ISession session, IFileSystemNode node, string path, string pattern)
        {
            if (_logger.DebugEnabled)
            {
                _logger.Debug("GetFileInfos {0} - {1}", node.GetPath(session), path);
            }

            // base.getFileInfos() returns the primary adapter's listing as an array of {name,
            // isFolder, length, createdTime, modifiedTime} objects, the same shape
            // parseJsObjectToVirtualFileInfo reads back.
            Jint.Delegates.Func<JsArray> executor = delegate()
            {
                JsArray entries = Engine.CreateJsArray();

                foreach (VirtualFileInfo entry in _primaryAdapter.GetFileInfos(session, node, path, pattern))
                {
                    // Appending at the current Length keeps entries in the primary adapter's
                    // order.
                    entries.put(((JsDictionaryObject)entries).Length, Engine.CreateObjectBuilder()
                        .AddValue("name", Engine.ToJsValue(entry.Name))
                        .AddValue("isFolder", Engine.ToJsValue(entry.IsDirectory))
                        .AddValue("length", Engine.ToJsValue(entry.Length))
                        .AddValue("createdTime", Engine.ToJsValue(entry.CreationTime))
                        .AddValue("modifiedTime", Engine.ToJsValue(entry.LastWriteTime))
                        .GetScriptObject());
                }

                return entries;
            };

            _baseObject.AddFunction("getFileInfos", executor);

            // Script signature is getFileInfos(path, pattern, session, node); a returned JS array
            // has already been converted into VirtualFileInfo entries by ExecuteJSGeneralFunc.
            if (ExecuteJSGeneralFunc("getFileInfos", session, out var result, path, pattern, session, node))
            {
                var files = (VirtualFileInfo[]) result;
                // Only non-null script listings are cached, keyed by path alone, which is what
                // findCachedVirtualFileInfo reads. A non-array result would fail this cast before
                // reaching the cache.
                if (files != null) _getFileInfosCache[path] = files;
                return files;
            }
            else
            {
                // Listings from the primary adapter are never cached.
                return _primaryAdapter.GetFileInfos(session, node, path, pattern);
            }
        }

        /// <summary>
        ///  Determines if a specific file's length is known.
        /// </summary>
        public override bool IsFileLengthKnown(ISession session, IFileSystemNode node, string path)
        {
            if (_logger.DebugEnabled)
            {
                _logger.Debug("IsFileLengthKnown {0} - {1}", node.GetPath(session), path);
            }

            Jint.Delegates.Func<JsBoolean> executor = delegate() {
                return (JsBoolean)Engine.ToJsValue(_primaryAdapter.IsFileLengthKnown(session, node, path));
            };

            _baseObject.AddFunction("isFileLengthKnown", executor);

            if (ExecuteJSGeneralFunc("isFileLengthKnown", session, out var result, path, session, node))
            {
                return (bool) result;
            } else {
                VirtualFileInfo virtualFileInfo;
                if (findCachedVirtualFileInfo(session, node, path, true, out virtualFileInfo)) {
                    // Any cached entry counts as a known length, folders included, since the
                    // listing supplied a length (0 if the script gave none).
                    return true;
                } else {
                    return _primaryAdapter.IsFileLengthKnown(session, node, path);
                }
            }
        }

        /// <summary>
        ///  Gets the length of the file specified.
        /// </summary>
        public override long GetFileLength(ISession session, IFileSystemNode node, string path)
        {
            if (_logger.DebugEnabled)
            {
                _logger.Debug("GetFileLength {0} - {1}", node.GetPath(session), path);
            }

            Jint.Delegates.Func<JsNumber> executor = delegate() {
                return (JsNumber)Engine.ToJsValue(_primaryAdapter.GetFileLength(session, node, path));
            };

            _baseObject.AddFunction("getFileLength", executor);

            if (ExecuteJSGeneralFunc("getFileLength", session, out var result, path, session, node))
            {
                // The script's number arrives as a long already, truncated from the JS double by
                // ExecuteJSGeneralFunc.
                return (long) result;
            } else {
                VirtualFileInfo virtualFileInfo;
                if (findCachedVirtualFileInfo(session, node, path, true, out virtualFileInfo)) {
                    // Length as the script's listing gave it, 0 when the entry had no length.
                    return virtualFileInfo.Length;
                } else {
                    return _primaryAdapter.GetFileLength(session, node, path);
                }
            }
        }

        /// <summary>
        ///  Gets the time a file was changed.
        /// </summary>
        public override DateTime GetModifiedTime(ISession session, IFileSystemNode node, string path)
        {
            if (_logger.DebugEnabled)
            {
                _logger.Debug("GetModifiedTime {0} - {1}", node.GetPath(session), path);
            }

            Jint.Delegates.Func<JsDate> executor = delegate() {
                return (JsDate)Engine.ToJsValue(_primaryAdapter.GetModifiedTime(session, node, path));
            };

            _baseObject.AddFunction("getModifiedTime", executor);

            if (ExecuteJSGeneralFunc("getModifiedTime", session, out var result, path, session, node))
            {
                return (DateTime) result;
            } else {
                VirtualFileInfo virtualFileInfo;
                if (findCachedVirtualFileInfo(session, node, path, true, out virtualFileInfo)) {
                    // Modified time from the script's listing, 1 January 2000 when the entry had
                    // no date.
                    return virtualFileInfo.LastWriteTime;
                } else {
                    return _primaryAdapter.GetModifiedTime(session, node, path);
                }
            }
        }

        /// <summary>
        ///  Sets the time a file changed.
        /// </summary>
        public override void SetModifiedTime(ISession session, IFileSystemNode node, string path, DateTime dateTime)
        {
            if (_logger.DebugEnabled)
            {
                _logger.Debug("SetModifiedTime {0} - {1}", node.GetPath(session), path);
            }

            Jint.Delegates.Action executor = delegate() {
                _primaryAdapter.SetModifiedTime(session, node, path, dateTime);
            };

            _baseObject.AddFunction("setModifiedTime", executor);
            // Cleared even when the script ignores the call, so the next query lists the folder
            // again.
            _getFileInfosCache.Clear();

            // When the script defines setModifiedTime, the primary adapter changes the time only
            // if the script calls base.setModifiedTime().
            if (!ExecuteJSGeneralFunc("setModifiedTime", session, path, dateTime, session, node))
            {
                _primaryAdapter.SetModifiedTime(session, node, path, dateTime);
            }
        }

        /// <summary>
        ///  Creates a directory.
        /// </summary>
        public override void CreateDirectory(ISession session, IFileSystemNode node, string path)
        {
            if (_logger.DebugEnabled)
            {
                _logger.Debug("CreateDirectory {0} - {1}", node.GetPath(session), path);
            }

            Jint.Delegates.Action executor = delegate() {
                _primaryAdapter.CreateDirectory(session, node, path);
            };

            _baseObject.AddFunction("createDirectory", executor);

            // Unlike the other changing operations, creating a directory does not clear the
            // listing cache.
            if (!ExecuteJSGeneralFunc("createDirectory", session, path, session, node))
            {
                _primaryAdapter.CreateDirectory(session, node, path);
            }
        }

        /// <summary>
        ///  Deletes a file.
        /// </summary>
        public override void DeleteFile(ISession session, IFileSystemNode node, string path)
        {
            if (_logger.DebugEnabled)
            {
                _logger.Debug("DeleteFile {0} - {1}", node.GetPath(session), path);
            }

            Jint.Delegates.Action executor = delegate() {
                _primaryAdapter.DeleteFile(session, node, path);
            };

            _baseObject.AddFunction("deleteFile", executor);
            // Deleting clears all cached listings, not only the parent folder's.
            _getFileInfosCache.Clear();

            if (!ExecuteJSGeneralFunc("deleteFile", session, path, session, node))
            {
                _primaryAdapter.DeleteFile(session, node, path);
            }
        }

        /// <summary>
        ///  Deletes a directory.
        /// </summary>
        public override void DeleteDirectory(ISession session, IFileSystemNode node, string path)
        {
            if (_logger.DebugEnabled)
            {
                _logger.Debug("DeleteDirectory {0} - {1}", node.GetPath(session), path);
            }

            Jint.Delegates.Action executor = delegate() {
                _primaryAdapter.DeleteDirectory(session, node, path);
            };

            _baseObject.AddFunction("deleteDirectory", executor);
            _getFileInfosCache.Clear();

            if (!ExecuteJSGeneralFunc("deleteDirectory", session, path, session, node))
            {
                _primaryAdapter.DeleteDirectory(session, node, path);
            }
        }

        /// <summary>
        ///  Move a file/directory.
        /// </summary>
        /// <param name="session">Current session</param>
        /// <param name="fromNode">Source node</param>
        /// <param name="fromPath">Source path, relative to node.</param>
        /// <param name="toAdapter">Target adapter</param>
        /// <param name="toNode">Target node</param>
        /// <param name="toPath">Target path, relative to node, and belonging to given target adapter.</param>
        public override bool MoveFile(ISession session, IFileSystemNode fromNode, string fromPath, FileSystemAdapter toAdapter, IFileSystemNode toNode, string toPath)
        {
            if (_logger.DebugEnabled)
            {
                _logger.Debug("MoveFile {0} - {1}", fromNode.GetPath(session), fromPath);
            }

            Jint.Delegates.Action executor = delegate() {
                _primaryAdapter.MoveFile(session, fromNode, fromPath, toAdapter, toNode, toPath);
            };

            _baseObject.AddFunction("moveFile", executor);
            // Both the source and target folders may change, so every cached listing is dropped.
            _getFileInfosCache.Clear();

            // Script signature is moveFile(fromPath, toPath, session, fromNode, toNode); toAdapter
            // is not passed to the script.
            if (ExecuteJSGeneralFunc("moveFile", session, out var result, fromPath, toPath, session, fromNode, toNode))
            {
                if (result == null)
                {
                    // A null result, such as from a script that returns no value, is logged and
                    // treated as a successful move.
                    _logger.Warn("{0}: moveFile returned null - assuming true", null, _scriptExecutor.GetRelativeScriptPath());
                    return true;
                }
                else
                {
                    return (bool) result;
                }
            }
            else
            {
                return _primaryAdapter.MoveFile(session, fromNode, fromPath, toAdapter, toNode, toPath);
            }
        }

        /// <summary>
        ///  Copy a file/directory.
        /// </summary>
        /// <param name="session">Current session</param>
        /// <param name="fromNode">Source node</param>
        /// <param name="fromPath">Source path, relative to node.</param>
        /// <param name="toAdapter">Target adapter</param>
        /// <param name="toNode">Target node</param>
        /// <param name="toPath">Target path, relative to node, and belonging to given target adapter.</param>
        public override bool CopyFile(ISession session, IFileSystemNode fromNode, string fromPath, FileSystemAdapter toAdapter, IFileSystemNode toNode, string toPath)
        {
            if (_logger.DebugEnabled)
            {
                _logger.Debug("CopyFile {0} - {1}", fromNode.GetPath(session), fromPath);
            }

            Jint.Delegates.Action executor = delegate() {
                _primaryAdapter.CopyFile(session, fromNode, fromPath, toAdapter, toNode, toPath);
            };

            _baseObject.AddFunction("copyFile", executor);
            _getFileInfosCache.Clear();

            if (ExecuteJSGeneralFunc("copyFile", session, out var result, fromPath, toPath, session, fromNode, toNode))
            {
                if (result == null)
                {
                    _logger.Warn("{0}: copyFile returned null - assuming true", null, _scriptExecutor.GetRelativeScriptPath());
                    return true;
                }
                else
                {
                    return (bool)result;
                }
            }
            else
            {
                return _primaryAdapter.CopyFile(session, fromNode, fromPath, toAdapter, toNode, toPath);
            }
        }

        /// <summary>
        ///  Gets a size-watcher instance that can be used to monitor file-size stats for the file given.
        /// </summary>
        public override ISizeWatcher GetSizeWatcher(ISession session, IFileSystemNode node, string path)
        {
            if (_logger.DebugEnabled)
            {
                _logger.Debug("GetSizeWatcher {0} - {1}", node.GetPath(session), path);
            }

            // Size watching is never offered to the script and always comes from the primary
            // adapter.
            return _primaryAdapter.GetSizeWatcher(session, node, path);
        }


        /// <summary>
        /// Overload for callers that need only whether the script handled the call.
        /// </summary>
        private bool ExecuteJSGeneralFunc(string name, ISession session, params object[] args)
        {
            object rtnJSResult;
            return ExecuteJSGeneralFunc(name, session, out rtnJSResult, args);
        }

        /// <summary>
        /// Central bridge to the script. It returns false without calling anything when the named
        /// global function is absent, and true after calling it otherwise. The result is converted
        /// into a .NET value the callers can cast.
        /// </summary>
        private bool ExecuteJSGeneralFunc(string name, ISession session, out object rtnJSResult, params object[] args)
        {
            try
            {
                rtnJSResult = null;
                // args are passed in order; sessions and nodes are turned into script objects by
                // parseDefToJsObjects.
                if (this.Engine.GetGlobalFunction(name) != null)
                {
                    JsInstance[] jsArgs = parseDefToJsObjects(session, args);
                    object rtnResult = this.Engine.CallFunction(name, jsArgs);
                    // Conversion table: null stays null, bool, DateTime and string pass through,
                    // and a double is truncated to long (3.7 becomes 3). A JS array becomes
                    // VirtualFileInfo[] and a JS object goes through parseJsObject; any other type
                    // leaves the result null.
                    if (rtnResult is JsNull)
                    {
                        rtnJSResult = null;
                    }
                    else if (rtnResult is bool)
                    {
                        rtnJSResult = (bool)rtnResult;
                    }
                    else if (rtnResult is double)
                    {
                        //这里需要将double类型转为long型，否则转换会报错
                        rtnJSResult = (long)(double)rtnResult;
                    }
                    else if (rtnResult is DateTime)
                    {
                        rtnJSResult = (DateTime)rtnResult;
                    }
                    else if (rtnResult is JsArray)
                    {
                        // Array elements that are not objects, or have no name, are dropped, so
                        // ["x", {name: "a"}] yields one entry.
                        rtnJSResult = parseJsArrayToList((JsArray)rtnResult).ToArray();
                    }
                    else if (rtnResult is string)
                    {
                        rtnJSResult = (string)rtnResult;
                    }
                    else if (rtnResult is JsObject)
                    {
                        // The function name is passed on because parseJsObject picks read or write
                        // mode from it.
                        rtnJSResult = parseJsObject(name, (JsObject)rtnResult);
                    }

                    // True means the function exists, not that it returned a usable value; callers
                    // still receive null for unconverted results.
                    return true;
                }

                return false;
            }
            catch (JintRuntimeException e)
            {
                // Script errors are logged with the current source and rethrown unchanged.
                this._logger.Error("{0}: {1}", null, e.Message, this.Engine.CurrentSourceCode);
                throw;
            }
            catch (Exception e)
            {
                // Any other failure, including conversion and file-open errors from parseJsObject,
                // is rethrown as a JintException at position 0 with the current source.
                throw new JintException(e.Message, 0, this.Engine.CurrentSourceCode);
            }
        }

        private JsInstance[] parseDefToJsObjects(ISession session, object[] args)
        {
            // One script argument per .NET argument, in the same order.
            JsInstance[] jsArgs = new JsInstance[args.Length];

            for (int i = 0; i < jsArgs.Length; i++)
            {
                object arg = args[i];
                if (arg is ISession)
                {
                    // Sessions become the executor's session object, so scripts never get the raw
                    // ISession.
                    jsArgs[i] = this._scriptExecutor.BuildSessionObject((ISession)arg);
                }
                else if (arg is IFileSystemNode)
                {
                    // Node objects need the caller's session as an ISessionContext to reach its
                    // user manager; this cast assumes every session passed in implements it.
                    var sessionImpl = (ISessionContext)session;
                    jsArgs[i] = this._scriptExecutor.BuildNodeObject((IFileSystemNode)arg, session, sessionImpl.UserManager);
                }
                else
                {
                    // Strings, numbers, dates and null use the engine's ordinary value conversion.
                    jsArgs[i] = this.Engine.ToJsValue<object>(arg);
                }
            }

            return jsArgs;
        }

        private static List<VirtualFileInfo> parseJsArrayToList(JsArray jsObj)
        {
            List<VirtualFileInfo> list = new List<VirtualFileInfo>();
            // Reads by index up to the array's Length, so index order is kept in the resulting
            // list.
            for (int i = 0; i < ((JsDictionaryObject)jsObj).Length; i++)
            {
                var item = jsObj.get(i);
                if (item is JsObject)
                {
                    parseJsObjectToVirtualFileInfo(list, (JsObject)item);
                }
            }

            return list;
        }

        private static void parseJsObjectToVirtualFileInfo(List<VirtualFileInfo> list, JsObject jsObj)
        {
            // An object without name is skipped; every other field is optional.
            if (jsObj.HasProperty("name"))
            {
                string name = jsObj["name"].ToString();
                bool isFolder = jsObj.HasProperty("isFolder") ? jsObj["isFolder"].ToBoolean() : false;
                // Missing length counts as 0, and the value passes through int before widening to
                // long.
                int length = (jsObj.HasProperty("length") ? (int)jsObj["length"].ToInteger() : 0);
                // Dates are used only when the property holds a JS Date; anything else, or no
                // property, gives 1 January 2000.
                DateTime createdTime = jsObj.HasProperty("createdTime") && jsObj["createdTime"] is JsDate ? (DateTime)((JsDate)jsObj["createdTime"]).Value : new DateTime(2000, 1, 1);
                DateTime modifiedTime = jsObj.HasProperty("modifiedTime") && jsObj["modifiedTime"] is JsDate ? (DateTime)((JsDate)jsObj["modifiedTime"]).Value : new DateTime(2000, 1, 1);

                // The last argument, null, is the same for every script-supplied entry.
                list.Add(new VirtualFileInfo(name, isFolder, (long)length, createdTime, modifiedTime, null));
            }
        }

        private static object parseJsObject(string name, JsObject jsObj)
        {
            // Properties are checked in a fixed order: file, text, base64, binary, then type, so
            // {file, text} opens the file and ignores the text.
            if (jsObj.HasProperty("file"))
            {
                string filePath = ((jsObj["file"]).ToString());
                // Mode comes from the calling function's name: "read" opens for reading, while
                // "onWriteBegin", which does not contain "read", opens for writing.
                if (name.ToLower().Contains("read"))
                {
                    return  System.IO.File.OpenRead(filePath);
                }
                else
                {
                   return System.IO.File.OpenWrite(filePath);
                }
            }
            else if(jsObj.HasProperty("text")) {
                // Text is encoded as UTF-8 into a readable in-memory stream.
                string text = (jsObj["text"]).ToString();
                return new MemoryStream(Encoding.UTF8.GetBytes(text));
            }
            else if(jsObj.HasProperty("base64")) {
                string str = (jsObj["base64"]).ToString();
                // Invalid base64 throws FormatException here, which ExecuteJSGeneralFunc rethrows
                // as a JintException.
                return new MemoryStream(Convert.FromBase64String(str));
            }
            else if(jsObj.HasProperty("binary")) {
                // The property's underlying value must already be a byte array.
                byte[] buffer = (byte[])jsObj["binary"].Value;
                return new MemoryStream(buffer);
            }
            else if(jsObj.HasProperty("type")) {
                // type objects describe write targets: "file" writes to the given path, and the
                // other three buffer in memory for OnWriteStreamClosed.
                switch((jsObj["type"]).ToString()) {
                    case "file":
                        // A file type without path is rejected before anything is opened.
                        if (!jsObj.HasProperty("path")) throw new ArgumentException("path");
                        return System.IO.File.OpenWrite((jsObj["path"]).ToString());
                    case "base64":
                        return createWriteStreamFromObservable("base64");
                    case "binary":
                        return createWriteStreamFromObservable("binary");
                    case "text":
                        return createWriteStreamFromObservable("text");
                }
            }

            // Reached for objects with none of the known properties or an unknown type value.
            throw new ServerErrorException("Could not parse object returned from " + name);
        }

        private static CallbackStream createWriteStreamFromObservable(string type) {
            // Holds everything the client writes until the stream is closed.
            MemoryStream memoryStream = new MemoryStream();

            CallbackStream mst = new CallbackStream(false, true, false);
            // Writes are appended to the memory stream in the order they arrive.
            mst.OnWrite = delegate (byte[] buffer, int offset, int count) { memoryStream.Write(buffer, offset, count); };
            Dictionary<string, object> obs = new Dictionary<string, object>();
            // OnWriteStreamClosed reads these two keys back from Tag to decide how to hand the
            // data to the script.
            obs["type"] = type;
            obs["stream"] = memoryStream;
            mst.Tag = obs;
            return mst;
        }

        //判断文件是否可以使用缓存的VirtualFileInfo中获得
        private bool findCachedVirtualFileInfo(ISession session, IFileSystemNode node, string path, bool findVirtualFileInfos, out VirtualFileInfo virtualFileInfo) {
            // Looks up path in the cached script listing of its parent folder. When allowed, it
            // lists that folder once and looks again.
            virtualFileInfo = null;
            // A path whose folder is itself is keyed under the empty string, matching how
            // GetFileInfos is then called for it.
            string fileInfoDir = PathUtil.GetFolderPath(path);
            if (fileInfoDir == path) fileInfoDir = "";
            
            //FileExists, DirectoryExists都会通过执行一次GetFileInfos来获得VirtualFileInfo
            //在打开文件之前，CompleteFTP会先执行FileExists/DirectoryExists来判断文件是否存在
            //因此在此处先去缓存中读取已有VirtualFileInfo
            if (_getFileInfosCache.ContainsKey(fileInfoDir)) {
                // Only the last path segment is compared, with exact case-sensitive string
                // equality.
                string fileName = VirtualFile.GetFileName(path);
                
                foreach (VirtualFileInfo fileInfo in _getFileInfosCache[fileInfoDir]) {
                    // The first entry with a matching name wins if a listing holds duplicates.
                    if (fileInfo.Name == fileName) {
                        virtualFileInfo = fileInfo;
                        return true;
                    }
                }
            }

            // Reached only when no cached entry matched, since a match returns early.
            if (virtualFileInfo != null) {
                return true;
            } else if (findVirtualFileInfos) {
                // Lists the parent folder through this class, so the script's getFileInfos fills
                // the cache if it exists; the result itself is discarded.
                GetFileInfos(session, node, fileInfoDir, null);
                // Retries with findVirtualFileInfos false, so the search recurses at most once and
                // a second miss returns false.
                return findCachedVirtualFileInfo(session, node, path, false, out virtualFileInfo);
            } else {
                return false;
            }
        }
    }
}
