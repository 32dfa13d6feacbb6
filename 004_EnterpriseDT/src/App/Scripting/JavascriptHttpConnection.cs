/*
 * Exposes server-side operations to Jint scripts through four binding classes: virtual file and
 * folder access, script include and publish, factories for databases, files, FTP clients and data
 * stores, and an FTP client. The file bindings act on wrapper.Path with the wrapper's own user
 * session. Their folder, file and size checks log errors and return false or zero instead of
 * throwing. Include keeps two stacks, the resolved paths of running includes and their detached
 * scopes, pushed on entry and popped in a finally block, so GetCurrentFolder and Publish see the
 * innermost include. The FTP bindings call the connect delegate when hasConnected is false, and
 * Open, Close4, Upload, Download and Delete4 return the same ftp script object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EnterpriseDT.Util;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Net.FtpServer.Http.Javascript;
using Jint.Native;
using App.ScriptBinding;
using App.Converters;
using PlugInHosts;
using DatabaseAccess;
using SessionContracts;
using ClientSessions;

namespace App.Scripting
{

	internal partial class FtpJavascriptBridge
	{

	#region Virtual file methods

	/// <summary>
	/// Script-callable operations on a virtual file or folder.
	/// </summary>
	private sealed partial class FileBindings
	{
		public bool CanRead()
		{
			// Permissions are looked up by full path, and the bit tested depends on what the path
			// is: DirList for a folder, FileRead for anything else, including a path that does not
			// exist.
			return wrapper.UserSession.GetFilePermissions(wrapper.Path.GetFullPath())[wrapper.Path.DirectoryExists(wrapper.UserSession) ? PermissionBits.DirList : PermissionBits.FileRead];
		}

		public bool CanWrite()
		{
			ISessionContext session = wrapper.UserSession;
			// A folder needs DirCreate and anything else needs FileWrite, so a missing path is
			// judged by the file-write bit.
			return session.GetFilePermissions(wrapper.Path.GetFullPath())[wrapper.Path.DirectoryExists(session) ? PermissionBits.DirCreate : PermissionBits.FileWrite];
		}

		public JsBoolean ExistsAsJsBoolean()
		{
			ISessionContext session = wrapper.UserSession;
			// True when the path is either a file or a folder for this session; the bool is
			// converted to a script boolean.
			return (JsBoolean) engine.ToJsValue<bool>(wrapper.Path.FileExists(session) || wrapper.Path.DirectoryExists(session));
		}

		/// <summary>
		/// Errors are logged and reported as false, so a path that cannot be checked counts as no
		/// folder. A path that is neither file nor folder throws into the same catch and also
		/// yields false.
		/// </summary>
		public bool FolderExists()
		{
			try
			{
				ISessionContext session = wrapper.UserSession;
				if (wrapper.Path.DirectoryExists(session))
					return true;
				if (wrapper.Path.FileExists(session))
					return false;
				throw new JsException(engine.ToJsValue<string>("Folder does not exist"));
			} catch (Exception e)
			{
				log.Warn("Could not access file/folder, {0}: {1}", new object[] { wrapper.Path, e.Message });
				return false;
			}
		}

		/// <summary>
		/// Like FolderExists, any failure or a missing path yields false.
		/// </summary>
		public bool FileExists()
		{
			try
			{
				ISessionContext session = wrapper.UserSession;
				if (wrapper.Path.FileExists(session))
					return true;
				if (wrapper.Path.DirectoryExists(session))
					return false;
				throw new JsException(engine.ToJsValue<string>("File does not exist"));
			} catch (Exception e)
			{
				log.Warn("Could not access file/folder, {0}: {1}", new object[] { wrapper.Path, e.Message });
				return false;
			}
		}

		public bool IsRootPath()
		{
			return wrapper.Path.IsExecutable;
		}

		public bool IsHidden()
		{
			return wrapper.Path.Node.NodeType.GetFileSystemAdapter(wrapper.UserSession).IsFileLengthKnown(wrapper.UserSession, wrapper.Path.Node, wrapper.Path.RelativePath);
		}

		public bool IsReadOnly()
		{
			// Reports whether the path is a virtual folder.
			return wrapper.Path.IsVirtualFolder();
		}

		public long GetFileSize()
		{
			try
			{
				// Any error is logged and reported as 0, so an unreadable file cannot be told
				// apart from an empty one.
				return wrapper.Path.Length(wrapper.UserSession);
			} catch (Exception e)
			{
				log.Warn("Could not access file/folder, {0}: {1}", new object[] { wrapper.Path, e.Message });
				return 0L;
			}
		}

		public string GetExtension()
		{
			// The extension comes from the name alone, not the full path.
			return PathUtil.GetExtension(wrapper.Path.Name);
		}

		public string GetFullPath()
		{
			return wrapper.Path.GetFullPath();
		}

		public string GetMimeType()
		{
			// Returns the session's real path for this virtual path.
			return wrapper.Path.GetRealPath(wrapper.UserSession);
		}

		public string GetName()
		{
			return wrapper.Path.Name;
		}

		public string GetNameWithoutExtension()
		{
			return PathUtil.GetFileNameWithoutExtension(wrapper.Path.Name);
		}

		public void CopyTo(string toPath)
		{
			ISessionContext session = wrapper.UserSession;
			// The destination is resolved through the same file system and session as the source,
			// and toPath is passed on unchanged.
			wrapper.Path.CopyTo(session, fileSystem.GetFile(session, toPath));
		}

		public void Delete3()
		{
			// Creates a directory at this path for the current session.
			wrapper.Path.CreateDirectory(wrapper.UserSession);
		}

		public void Invalidate()
		{
			wrapper.Delete2(wrapper.UserSession);
		}

		public void Create()
		{
			// Removes the directory at this path, using the overload without a recursive flag.
			wrapper.Path.DeleteDirectory(wrapper.UserSession);
		}

		public void DeleteDirectory(bool recursive)
		{
			wrapper.Path.DeleteDirectory(wrapper.UserSession, recursive);
		}

		public void Sync()
		{
			// Removes the file at this path for the current session.
			wrapper.Path.DeleteFile(wrapper.UserSession);
		}

		public JsObject GetParent()
		{
			// Builds a fresh script file object from the parent's full path rather than reusing
			// this one, passing the current work directory along.
			return FtpJavascriptBridge.CreateFileObjectFromPath(wrapper.Path.GetParent(wrapper.UserSession).GetFullPath(),
				context, engine, workDir);
		}

		public void MoveTo(string toPath)
		{
			ISessionContext session = wrapper.UserSession;
			wrapper.Path.MoveTo(session, fileSystem.GetFile(session, toPath));
		}

		public JsObject ListFiles(string pattern)
		{
			JsArray result = engine.CreateJsArray();
			// The pattern is passed straight to the virtual path, and results fill the array at
			// indices 0 to Count-1 in the order returned.
			List<VirtualFileInfo> files = wrapper.Path.GetFileInfos(wrapper.UserSession, pattern);
			for (int i = 0; i < files.Count; i++)
			{
				// Each entry is wrapped together with the listed folder's path so the built file
				// object knows its parent.
				FileEntryWrapper entry = new FileEntryWrapper(context, wrapper.Path, files[i], engine);
				result.put(i, FtpJavascriptBridge.BuildFileObject(entry, context, engine, workDir));
			}
			return result;
		}

		public JsObject Rename(string newName)
		{
			ISessionContext session = wrapper.UserSession;
			// Rejecting '/' keeps the renamed file in the same parent folder; a name like
			// "sub/a.txt" throws instead of moving the file elsewhere.
			if (newName.Contains("/"))
				throw new JavascriptException("New file-name must not contain '/'");
			VirtualFiles.VirtualFile newFile = wrapper.Path.GetParent(session).NewChild(session, newName);
			wrapper.Path.MoveTo(session, newFile);
			// The returned object is built from the new file's path after the move.
			return FtpJavascriptBridge.CreateFileObjectFromPath(newFile.GetFullPath(), context, engine, workDir);
		}

		public JsString ReadText()
		{
			return (JsString) engine.ToJsValue<string>(wrapper.ReadAllText());
		}

		public JsArray ReadLines(int numLines)
		{
			ISessionContext session = wrapper.UserSession;
			JsArray result = engine.CreateJsArray();
			// Disposing the reader also closes the read stream. A numLines of zero or less reads
			// every line; 3 reads at most three lines and stops early at end of stream.
			using (StreamReader reader = new StreamReader(wrapper.Path.GetReadStream(session)))
				for (int i = 0; numLines <= 0 || i < numLines; i++)
				{
					string line = reader.ReadLine();
					if (line == null)
						break;
					result.put(i, engine.ToJsValue<string>(line));
				}
			return result;
		}

		public void CreateEmptyFile()
		{
			ISessionContext session = wrapper.UserSession;
			// Opens in Create mode and closes at once without writing anything.
			wrapper.Path.Open(session, VirtualFileMode.Create).Close();
		}

		public void AppendText(JsLiteral text)
		{
			// Passes the text to the wrapper's WriteAllText.
			wrapper.WriteAllText(text.ToString());
		}

		public void WriteText(JsLiteral text)
		{
			// Passes the text to the wrapper's AppendText.
			wrapper.AppendText(text.ToString());
		}

		public JsString GetUrl()
		{
			// For an https request on port 8443 and a file at /docs/a.txt, the result is the
			// request's scheme, host and port followed by /docs/a.txt; the request's own path and
			// query are dropped.
			Uri uri = context.GetUri();
			// The current request URI's path is replaced with this file's full path, so scheme,
			// host and port come from the current request.
			return (JsString) engine.ToJsValue<string>(uri.GetLeftPart(UriPartial.Authority) + wrapper.Path.GetFullPath());
		}

		public JsInstance GetMetadata()
		{
			// Metadata is read as JSON by the wrapper and converted into a script value.
			return engine.ConvertToJsInstance(wrapper.ReadJson());
		}

		public void SetMetadata(JsInstance obj)
		{
			wrapper.WriteJson(obj);
		}

		public JsString ReadBase64()
		{
			return (JsString) engine.ToJsValue<string>(wrapper.ReadAllBase64());
		}

		public void WriteBase64(JsString base64)
		{
			wrapper.WriteBase64(base64.ToString());
		}
	}

	#endregion

	#region Include methods

	/// <summary>
	/// Script-callable include and publish operations.
	/// </summary>
	private sealed class IncludeBindings
	{
		/// <summary>
		/// Resolved paths of the include files currently running, innermost on top; empty while the
		/// top-level script runs.
		/// </summary>
		public Stack<string> includeFiles;
		/// <summary>
		/// Scopes detached by Include, pushed and popped in step with includeFiles; Publish defines
		/// names in the top one.
		/// </summary>
		public Stack<JsScope> includeScopes;
		public GetWorkDirDelegate getScopeWorkDir;
		public ScriptEngineHost engine;
		public Dictionary<string, int> apiThrottleRates;
		public IClientSession context;
		public GetWorkDirDelegate getWorkDir;

		/// <summary>
		/// Gets the directory of the javascript file currently being executed.
		/// </summary>
		/// <returns></returns>
		public string GetCurrentFolder()
		{
			// With no include running, the work directory is used; otherwise the folder of the
			// innermost include, so for /scripts/lib/util.js it is the /scripts/lib folder.
			return (includeFiles.Count == 0) ? getWorkDir() : PathUtil.GetFolderPath(includeFiles.Peek());
		}

		/// <summary>
		/// Executes an included file, returning its result, which may not be what's returned from this method
		/// </summary>
		public JsObject Include(JsString jsPath)
		{
			// Get path
			string path = jsPath.ToString();
			// Get client for configured file system
			IUserSession session = context.UserSession;
			Transports.VirtualFileSystem fileSystem = session.Site.FileSystem;
			// Get a stream
			StreamReader reader;
			// A base directory that exists on the local disk switches to reading through
			// System.IO; otherwise the path is treated as virtual and read through the site's file
			// system.
			string baseDir = getScopeWorkDir();
			if (Directory.Exists(baseDir))
			{
				if (!Path.IsPathRooted(path))
					path = Path.Combine(baseDir, path);
				long size = new FileInfo(path).Length;
				// The limit is 1048576 bytes, so a file of exactly 1048576 bytes is still included
				// and one byte more throws.
				if (size > 1048576)
					throw new JsException(engine.ToJsValue<string>("File too big to include: " + size + " bytes (limit is 1MB)"));
				reader = File.OpenText(path);
			} else
			{
				if (PathUtil.IsRelative(path))
					path = PathUtil.Combine(baseDir, path);
				VirtualFiles.VirtualFile file = fileSystem.GetFile(session, path);
				// Limit size of included files
				long size = file.Length(session);
				if (size > 1048576)
					throw new JsException(engine.ToJsValue<string>("File too big to include: " + size + " bytes (limit is 1MB)"));
				reader = new StreamReader(file.GetReadStream(session));
			}
			// Test for circular references
			if (includeFiles.Contains(path))
			{
				reader.Close();
				string[] causes = includeFiles.ToArray();
				// The stack lists the innermost include first, so reversing gives the chain in
				// call order: when a.js includes b.js and b.js includes a.js again, the message
				// reads "a.js -> b.js -> a.js".
				Array.Reverse(causes);
				throw new JsException(engine.ToJsValue<string>("Circular include sequence: " + CommaSeparatedList.ToString(causes, " -> ") + " -> " + path));
			}
			// The path is pushed before the script runs, so nested includes and GetCurrentFolder
			// see it as the innermost file.
			includeFiles.Push(path);
			try
			{
				// Push a new scope, so each include file executes in its own environment
				includeScopes.Push(engine.DetachCurrentScope());
				// Execute the js file
				string text = reader.ReadToEnd();
				// Runs without creating a new scope.
				object result = engine.RunWithoutScope(text, path);
				// A null result stays null; anything else is converted to a script value.
				return result == null ? null : engine.ToJsValue<object>(result);
			} finally
			{
				// The reader is closed and both stacks are popped even when the script throws,
				// keeping the stacks balanced for the caller.
				reader.Close();
				includeScopes.Pop();
				includeFiles.Pop();
			}
		}

		public void Publish(JsString jsName, JsInstance obj, JsObject config)
		{
			if (jsName == null)
				throw new JsException(engine.ToJsValue<string>("No name provided in publish statement"));
			if (obj == null)
				throw new JsException(engine.ToJsValue<string>("No target provided in publish statement"));
			string name = jsName.ToString();
			// With no include running, names are published to the global scope.
			JsScope currentScope = includeScopes.Count > 0 ? includeScopes.Peek() : engine.GetGlobalScope();
			if (obj is JsFunction)
				// All Javascript functions are callable from external code as they are not scope-sensitive
				currentScope.DefineOwnProperty(name, obj);
			else
			{
				// Copy object
				ScriptObjectBuilder target = engine.CreateObjectBuilder();
				// The new object is registered first and filled afterwards; its value and each own
				// key of the source are set on it, so a property's value is the same one the
				// source holds.
				currentScope.DefineOwnProperty(name, target.GetScriptObject());
				target.GetScriptObject().Value = obj.Value;
				// Publish all its properties too
				JsObject sourceObj = (JsObject) obj;
				foreach (string key in sourceObj.GetKeys())
					target.GetScriptObject().DefineOwnProperty(key, sourceObj[key]);
			}
			// serverOnly marks the name in the engine flags, and such names never get a throttle
			// rate. Without a config, neither a flag nor a rate is set.
			if (config != null && config["serverOnly"] != null && config["serverOnly"].ToBoolean())
				engine.GetFlags()[name] = true;
			else
			{
				// Now add throttling
				if (apiThrottleRates != null && config != null && config["maxCallsPerMinute"] != null && config["maxCallsPerMinute"].ToNumber() > 0)
					apiThrottleRates[name] = (int) config["maxCallsPerMinute"].ToNumber();
			}
		}
	}

	#endregion

	#region File system methods

	/// <summary>
	/// Script-callable factories for databases, files, FTP clients and data stores.
	/// </summary>
	private sealed class DataSourceBindings
	{
		public ScriptEngineHost engine;
		public DatabaseConnectionManager databases;
		public IClientSession context;
		public GetWorkDirDelegate getWorkDir;

		/// <summary>
		/// Creates the database object.
		/// </summary>
		/// <param name="connStr">The conn string.</param>
		/// <param name="version">The version.</param>
		/// <returns></returns>
		public JsObject OpenDatabase(JsString connStr, JsString version)
		{
			// A null, empty or whitespace-only connection string is rejected before any database
			// object is created.
			if (connStr == null || connStr.ToString().Trim() == "")
				throw new ArgumentNullException("connectionString");
			return FtpJavascriptBridge.CreateDatabaseObject(engine, databases, connStr, version);
		}

		/// <summary>
		/// Creates the file object.
		/// </summary>
		/// <param name="path">The path.</param>
		/// <returns></returns>
		public JsObject GetFile(JsString path)
		{
			// The current work directory is passed with the path so the file factory has a base to
			// resolve against.
			return FtpJavascriptBridge.CreateFileObjectFromPath(path.ToString(), context, engine, getWorkDir());
		}

		/// <summary>
		/// Creates an FTP client object.
		/// </summary>
		/// <param name="serverAddress">The server address.</param>
		/// <param name="userName">Name of the user.</param>
		/// <param name="password">The password.</param>
		/// <param name="protocol">The protocol.</param>
		/// <param name="port">The port.</param>
		/// <returns></returns>
		public JsObject ConnectFtp(JsString serverAddress, JsString userName, JsString password, JsString protocol, JsNumber port)
		{
			return FtpJavascriptBridge.CreateFtpObject(engine, context, getWorkDir, serverAddress, userName, password, protocol, port);
		}

		/// <summary>
		/// Creates a data store object.
		/// </summary>
		/// <param name="dbRoot">The dbRoot</param>
		/// <returns></returns>
		public JsObject OpenDataStore(JsString dbRoot)
		{
			// Uses the CreateDatabaseObject overload that takes the client session and
			// work-directory delegate instead of the connection manager.
			return FtpJavascriptBridge.CreateDatabaseObject(engine, context, getWorkDir, dbRoot);
		}
	}

	#endregion

	#region FTPClient methods

	/// <summary>
	/// Script-callable FTP client operations.
	/// </summary>
	private sealed partial class FtpBindings
	{
		public Transports.VirtualFileSystem fileSystem;
		public ISession session;
		public SecureFTPConnection ftp;
		/// <summary>
		/// Set only by ConnectClient; Close4 leaves it unchanged.
		/// </summary>
		public bool hasConnected;
		/// <summary>
		/// Base directory that Upload and Download resolve local paths against.
		/// </summary>
		public string localDirectory;
		public string privateKeyFile;
		/// <summary>
		/// Called whenever an operation finds hasConnected false.
		/// </summary>
		public Jint.Delegates.Action connect;
		public ScriptObjectBuilder ftpObject;
		public ScriptEngineHost engine;
		public IClientSession context;
		public GetWorkDirDelegate getWorkDir;

		public void ConnectClient()
		{
			ftp.Connect();
			hasConnected = true;
			// Connecting resets the local directory to the current work directory, replacing any
			// value set earlier with SetLocalDirectory.
			localDirectory = getWorkDir();
		}

		public string GetServerAddress()
		{
			return ftp.ServerAddress;
		}

		public void SetServerAddress(string s)
		{
			ftp.ServerAddress = s;
		}

		public string GetProtocol()
		{
			return ftp.Protocol.ToString();
		}

		public void SetProtocol(string s)
		{
			ftp.Protocol = FtpJavascriptBridge.ParseProtocol(s);
		}

		public int GetServerPort()
		{
			return ftp.ServerPort;
		}

		public void SetServerPort(int s)
		{
			ftp.ServerPort = s;
		}

		public string GetUserName()
		{
			return ftp.UserName;
		}

		public void SetUserName(string s)
		{
			ftp.UserName = s;
		}

		public string GetPassword()
		{
			return ftp.Password;
		}

		public void SetPassword(string s)
		{
			ftp.Password = s;
		}

		public string GetPrivateKeyFile()
		{
			return privateKeyFile;
		}

		public void SetPrivateKeyFile(string s)
		{
			// The key file is looked up through the client session's transport, not the site file
			// system held in fileSystem.
			VirtualFiles.VirtualFile file = context.GetTransport().GetFile(session, s);
			// Load the private key
			if (!file.FileExists(session))
				throw new VirtualFileNotFoundException(s);
			// The path is stored only after the file is found, so a missing file leaves the
			// previous key file and key bytes in place.
			privateKeyFile = s;
			using (Stream stream = file.GetReadStream(session))
			using (MemoryStream bytes = new MemoryStream())
			{
				stream.CopyTo(bytes);
				// The whole key file is read into memory and given to the client as bytes;
				// GetPrivateKeyFile returns only the stored path.
				ftp.ClientPrivateKeyBytes = bytes.ToArray();
			}
		}

		public string GetClientPrivateKeyPassphrase()
		{
			return ftp.ClientPrivateKeyPassphrase;
		}

		public void SetClientPrivateKeyPassphrase(string s)
		{
			ftp.ClientPrivateKeyPassphrase = s;
		}

		public string GetLocalDirectory()
		{
			return localDirectory;
		}

		public void SetLocalDirectory(string s)
		{
			localDirectory = s.ToString();
		}

		public string GetServerDirectory()
		{
			return ftp.ServerDirectory;
		}

		public void SetServerDirectory(string s)
		{
			ftp.ServerDirectory = s;
		}

		public JsObject Open()
		{
			connect();
			return ftpObject.GetScriptObject();
		}

		public JsObject Close4()
		{
			// Close is skipped when no connection was ever made.
			if (hasConnected)
				ftp.Close();
			return ftpObject.GetScriptObject();
		}

		public JsObject Upload(JsString localPath, JsString remotePath)
		{
			if (localPath == null)
				throw new ArgumentNullException("localPath");
			if (!hasConnected)
				connect();
			// Open local file as an input stream
			VirtualFiles.VirtualFile localFile = FtpJavascriptBridge.ResolveFile(fileSystem, session, localDirectory, localPath);
			// Default the remote filename if not set
			if (remotePath == null)
				remotePath = (JsString) engine.ToJsValue<string>(PathUtil.GetFileName(localPath.ToString()));
			// Put the data
			ftp.UploadStream(localFile.GetReadStream(session), remotePath.ToString());
			return ftpObject.GetScriptObject();
		}

		public JsObject Download(JsString remotePath, JsString localPath)
		{
			if (remotePath == null)
				throw new ArgumentNullException("remotePath");
			// Default the local filename if not set
			if (localPath == null)
				localPath = (JsString) engine.ToJsValue<string>(PathUtil.GetFileName(remotePath.ToString()));
			if (!hasConnected)
				connect();
			// Open local file as an output stream
			VirtualFiles.VirtualFile localFile = FtpJavascriptBridge.ResolveFile(fileSystem, session, localDirectory, localPath);
			// Get the data
			ftp.DownloadStream(localFile.Open(session, VirtualFileMode.Create), remotePath.ToString());
			return ftpObject.GetScriptObject();
		}

		public JsInstance GetEntryType(JsString remotePath)
		{
			if (remotePath == null)
				throw new ArgumentNullException("remotePath");
			// Connect if necessary
			if (!hasConnected)
				connect();
			// Check remote type
			if (ftp.DirectoryExists(remotePath.ToString()))
				return engine.ToJsValue<string>("directory");
			if (ftp.Exists(remotePath.ToString()))
				return engine.ToJsValue<string>("file");
			else
				return engine.ToJsValue<bool>(false);
		}

		public JsObject Delete4(JsString remotePath)
		{
			if (remotePath == null)
				throw new ArgumentNullException("remotePath");
			// Connect if necessary
			if (!hasConnected)
				connect();
			// Determine type of remote item and delete appropriately
			if (ftp.DirectoryExists(remotePath.ToString()))
				ftp.DeleteDirectory(remotePath.ToString());
			else if (ftp.Exists(remotePath.ToString()))
				ftp.DeleteFile(remotePath.ToString());
			else
				throw new VirtualFileNotFoundException(remotePath.ToString());
			return ftpObject.GetScriptObject();
		}
	}

	#endregion
	}
}
