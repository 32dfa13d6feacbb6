/*
 * Exposes server-side services to JavaScript running in a Jint engine host: response output,
 * template rendering, JSON, HTTP, include/publish, the DatabaseSync/File/Ftp/JsonDB constructors
 * and plug-ins. Each Register or Create method builds a small binding object that holds the
 * engine, the client session and a work-directory delegate or string. It then hands that binding's
 * methods to a script object as function or property delegates, so the binding lives as long as
 * the script can reach it. Relative paths are combined with the current work directory before they
 * are looked up through the session user's site file system or transport. ToClrObject and
 * ConvertArgument convert values between the two worlds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Web;
using App.Converters;
using App.ScriptBinding;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Net.FtpServer.Http;
using EnterpriseDT.Net.FtpServer.Http.Javascript;
using EnterpriseDT.Util;
using Jint.Native;
using Nustache.Core;

namespace App.Scripting
{
	internal partial class FtpJavascriptBridge
	{
		/// <summary>
		/// Recursively turns a WebAppArgument tree into a JS value. A scalar Value is used first;
		/// otherwise named sub-items become object properties, unnamed sub-items become array
		/// elements, and an argument with none of these yields null. For example, an argument with
		/// no value and named children a=1 and b=2 becomes {a:1, b:2}.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static JsInstance ConvertArgument(ScriptEngineHost engine, WebAppArgument argument)
		{
			JsInstance jsInstance = null;
			if (argument.Value != null)
			{
				// A non-null Value wins even if the argument also has sub-items, which are then
				// ignored.
				jsInstance = engine.ToJsValue(argument.Value);
			}
			else
			{
				// Named sub-items are checked before unnamed ones, so an argument that has both
				// becomes an object and its unnamed children are dropped.
				if (argument.NamedSubItemCount > 0)
				{
					ScriptObjectBuilder builder = engine.CreateObjectBuilder();
					foreach (WebAppArgument item in argument.GetNamedSubItems())
					{
						// Recursion depth follows the nesting of the argument tree; each child is
						// converted with the same rules.
						builder.AddValue(item.Name, FtpJavascriptBridge.ConvertArgument(engine, item));
					}
					jsInstance = builder.GetScriptObject();
				}
				else if (argument.UnnamedSubItemCount > 0)
				{
					JsArray jsArray = engine.CreateJsArray();
					foreach (WebAppArgument item2 in argument.GetUnnamedSubItems())
					{
						// Putting at the current Length appends, so three unnamed items land at
						// indices 0, 1 and 2 in enumeration order.
						jsArray.put(jsArray.Length, FtpJavascriptBridge.ConvertArgument(engine, item2));
					}
					jsInstance = jsArray;
				}
			}
			// Still null here when there is no value and no children of either kind, so callers
			// receive a C# null rather than a JS null object.
			return jsInstance;
		}

		/// <summary>
		/// Defines the global "response" object. Its functions and property accessors are delegates
		/// to one ResponseBinding that captures the response, engine, work-directory delegate and
		/// session. A script assignment such as response.redirectUrl = "x" therefore runs
		/// SetRedirectUrl on that binding. The work directory is stored as a delegate, not as a
		/// resolved string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RegisterResponseApi(WebAppResponse response, ScriptEngineHost engine, GetWorkDirDelegate getWorkDir, ClientSessions.IClientSession context)
		{
			FtpJavascriptBridge.ResponseBinding bindings = new FtpJavascriptBridge.ResponseBinding();
			bindings.response = response;
			bindings.engine = engine;
			bindings.getWorkDir = getWorkDir;
			bindings.context = context;
			// Each Add call returns the builder, which lets the whole object be defined in one
			// chain; properties pair a getter delegate with a setter delegate so scripts can both
			// read and assign them.
			bindings.engine.DefineGlobalObject("response").AddFunction("write", new Jint.Delegates.Action<string>(bindings.AppendText)).AddFunction("writeUsingTemplateFile", new Jint.Delegates.Action<string, JsInstance>(bindings.AppendRenderedFile)).AddFunction("writeUsingTemplateString", new Jint.Delegates.Action<string, JsInstance>(bindings.AppendRenderedTemplate)).AddProperty<string>("downloadFile", new Jint.Delegates.Func<string>(bindings.GetDownloadFile), new Jint.Delegates.Action<string>(bindings.SetDownloadFile)).AddProperty<string>("downloadName", new Jint.Delegates.Func<string>(bindings.GetDownloadName), new Jint.Delegates.Action<string>(bindings.SetDownloadName)).AddProperty<bool>("forceDownload", new Jint.Delegates.Func<bool>(bindings.GetForceDownload), new Jint.Delegates.Action<bool>(bindings.SetForceDownload)).AddProperty<string>("redirectUrl", new Jint.Delegates.Func<string>(bindings.GetRedirectUrl), new Jint.Delegates.Action<string>(bindings.SetRedirectUrl));
		}

		/// <summary>
		/// Defines the global "templater" object, whose two functions return rendered output to the
		/// script as a JsString instead of writing it to the response.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RegisterTemplaterApi(ScriptEngineHost engine, ClientSessions.IClientSession context, GetWorkDirDelegate getWorkDir)
		{
			FtpJavascriptBridge.TemplateBinding bindings = new FtpJavascriptBridge.TemplateBinding();
			bindings.engine = engine;
			bindings.context = context;
			bindings.getWorkDir = getWorkDir;
			bindings.engine.DefineGlobalObject("templater").AddFunction("renderFile", new Jint.Delegates.Func<string, JsInstance, JsString>(bindings.RenderFile)).AddFunction("renderString", new Jint.Delegates.Func<string, JsInstance, JsString>(bindings.RenderTemplate));
		}

		/// <summary>
		/// Renders a template file for script code. A relative path is combined with the current
		/// work directory, the file is fetched through the session's transport, its whole text is
		/// read, and it is rendered with Nustache against the data converted to CLR form. The
		/// output is then HTML-decoded.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string RenderTemplate(GetWorkDirDelegate getWorkDir, string path, JsInstance data, ClientSessions.IClientSession context)
		{
			if (PathUtil.IsRelative(path))
			{
				path = PathUtil.Combine(getWorkDir(), path);
			}
			VirtualFiles.VirtualFile virtualFile = context.UserSession.GetTransport().GetFile(context.UserSession, path);
			// Nustache reads CLR values, so JS data is converted first; a null data argument
			// becomes JsNull.Instance rather than null.
			object dataObject = (data != null) ? FtpJavascriptBridge.ToClrObject(data) : JsNull.Instance;
			string result;
			// The using block disposes the reader, and the read stream it wraps, even if reading
			// or rendering throws.
			using (StreamReader streamReader = new StreamReader(virtualFile.GetReadStream(context.UserSession)))
			{
				// HtmlDecode runs on the whole rendered output, so entities from the template text
				// and from the data are both decoded; for example "&amp;" becomes "&".
				result = HttpUtility.HtmlDecode(Render.StringToString(streamReader.ReadToEnd(), dataObject));
			}
			return result;
		}

		/// <summary>
		/// Defines a global named "JSON" with parse and stringify, so scripts use the familiar
		/// JSON.parse(text) and JSON.stringify(value) call forms, backed by a binding that holds
		/// only the engine.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RegisterJsonApi(ScriptEngineHost engine)
		{
			FtpJavascriptBridge.JsonBinding bindings = new FtpJavascriptBridge.JsonBinding();
			bindings.engine = engine;
			bindings.engine.DefineGlobalObject("JSON").AddFunction("parse", new Jint.Delegates.Func<JsString, JsInstance>(bindings.ParseJson)).AddFunction("stringify", new Jint.Delegates.Func<JsInstance, JsString>(bindings.ToJson));
		}

		/// <summary>
		/// Builds a per-call database object for script code and returns it instead of registering
		/// a global. Each call gets its own DatabaseBinding and JsonDbBridge.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static JsObject CreateDatabaseObject(ScriptEngineHost engine, ClientSessions.IClientSession context, GetWorkDirDelegate getWorkDir, JsString path)
		{
			FtpJavascriptBridge.DatabaseBinding bindings = new FtpJavascriptBridge.DatabaseBinding();
			bindings.engine = engine;
			bindings.context = context;
			// getWorkDir is called once here, so the captured work directory stays fixed for this
			// object even if the current folder changes later.
			bindings.workDir = getWorkDir();
			// A path that is not absolute is taken relative to the captured work directory; an
			// absolute path is used as given.
			if (!PathUtil.IsAbsolute(path.ToString()))
			{
				bindings.dbRootPath = PathUtil.Combine(bindings.workDir, path.ToString());
			}
			else
			{
				bindings.dbRootPath = path.ToString();
			}
			// TrimEnd strips every trailing slash, so "data/" and "data//" give the same root as
			// "data" once combined.
			bindings.dbRootPath = bindings.dbRootPath.TrimEnd(new char[]
			{
				'/'
			});
			// The bridge receives the trimmed root, the engine, the captured work directory and
			// the session, which is all the state it shares with the binding.
			bindings.db = new JsonDb.JsonDbBridge(bindings.dbRootPath, bindings.engine, bindings.workDir, bindings.context);
			// Each script function delegates to a method on this call's binding, so two databases
			// opened with different paths do not share state.
			return bindings.engine.CreateObjectBuilder().AddFunction("reindex", new Jint.Delegates.Action(bindings.CommitDatabase)).AddFunction("read", new Jint.Delegates.Func<JsString, JsBoolean, JsInstance>(bindings.ReadValue)).AddFunction("list", new Jint.Delegates.Func<JsString, JsArray>(bindings.FindKeys)).AddFunction("query", new Jint.Delegates.Func<JsString, JsString, JsInstance, JsString, JsFunction, JsFunction, JsArray>(bindings.QueryValues)).AddFunction("write", new Jint.Delegates.Action<JsString, JsInstance>(bindings.WriteValue)).AddFunction("update", new Jint.Delegates.Action<JsString, JsFunction>(bindings.Subscribe)).AddFunction("remove", new Jint.Delegates.Action<JsString>(bindings.RemoveValue)).AddFunction("dereference", new Jint.Delegates.Func<JsInstance, JsInstance>(bindings.ResolveValue)).AddFunction("writeText", new Jint.Delegates.Action<JsString, JsLiteral>(bindings.AppendToFile)).AddFunction("appendText", new Jint.Delegates.Action<JsString, JsLiteral>(bindings.WriteToFile)).AddFunction("readText", new Jint.Delegates.Func<JsString, JsString>(bindings.ReadFromFile)).AddFunction("writeBase64", new Jint.Delegates.Action<JsString, JsString>(bindings.OverwriteFile)).AddFunction("readBase64", new Jint.Delegates.Func<JsString, JsString>(bindings.ReadFileLines)).AddFunction("getTimestamps", new Jint.Delegates.Func<JsString, JsObject>(bindings.SelectObjects)).GetScriptObject();
		}

		/// <summary>
		/// Defines the global "http" object; its binding holds only the engine, so requests carry
		/// no session or work-directory state from here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RegisterHttpApi(ScriptEngineHost engine)
		{
			FtpJavascriptBridge.HttpBinding bindings = new FtpJavascriptBridge.HttpBinding();
			bindings.engine = engine;
			bindings.engine.DefineGlobalObject("http").AddFunction("post", new Jint.Delegates.Func<JsString, JsInstance, JsObject, JsObject>(bindings.PostRequest)).AddFunction("get", new Jint.Delegates.Func<JsString, JsObject, JsObject>(bindings.GetRequest)).AddFunction("request", new Jint.Delegates.Func<JsString, JsString, JsInstance, JsObject, JsObject>(bindings.SendRequest)).AddFunction("json", new Jint.Delegates.Func<JsString, JsInstance, JsObject, JsInstance>(bindings.PostJson));
		}

		/// <summary>
		/// Loads server plug-ins into the script engine in two passes. In the first pass each
		/// plug-in is created and registered under its own name. In the second pass plug-ins are
		/// created only if the session user has permission. A failure in one plug-in is logged and
		/// the loop moves on, so one bad plug-in does not block the others.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RegisterPlugIns(ScriptEngineHost engine, ClientSessions.IClientSession context)
		{
			FtpJavascriptBridge.ObjectResolver resolver = new FtpJavascriptBridge.ObjectResolver();
			resolver.engine = engine;
			resolver.context = context;
			// The manager is cached on the resolver so that the resolver callbacks handed to each
			// plug-in can reach it along with the engine and session.
			resolver.plugInManager = resolver.context.UserSession.Site.Server.PlugInManager;
			foreach (string text in resolver.plugInManager.GetPlugInNamesOfType(5))
			{
				try
				{
					PlugIns.PlugInManager plugInManager = resolver.plugInManager;
					// The plug-in receives a callback to resolver.ResolveObjectByName, which gives
					// it a way back into the resolver's engine and session.
					object plugIn = plugInManager.CreatePlugIn(new Callbacks.CallbackHandle(new ProviderResolution.ResolveProviderHandler(resolver.ResolveObjectByName)), text, false);
					// The plug-in name becomes the global name in the script, so a plug-in named
					// "x" is visible to scripts as x.
					FtpJavascriptBridge.RegisterClrObject(text, plugIn, resolver.engine);
				}
				catch (Exception ex)
				{
					log.Error("Could not create JSS wrapper plug-in {0}", ex, new object[]
					{
						text
					});
				}
			}
			// The second pass uses a different resolver callback, ResolveObject, and checks
			// permission before any plug-in is created.
			foreach (string text2 in resolver.plugInManager.GetPlugInNamesOfType(6))
			{
				try
				{
					// Permission is checked against the current session user's ID; plug-ins the
					// user may not use are skipped and logged at debug level only.
					if (resolver.plugInManager.GetPlugInRow(text2).UserHasPermission(resolver.context.UserSession.User.UserID))
					{
						log.Debug("Adding JSS API plug-in {0}", new object[]
						{
							text2
						});
						// Unlike in the first pass, the returned instance is not kept or
						// registered here.
						resolver.plugInManager.CreatePlugIn(new Callbacks.CallbackHandle(new ProviderResolution.ResolveProviderHandler(resolver.ResolveObject)), text2, false);
					}
					else
					{
						log.Debug("Skipping JSS API plug-in {0} as user has no permission", new object[]
						{
							text2
						});
					}
				}
				catch (Exception ex2)
				{
					log.Error("Could not create JSS API plug-in {0}", ex2, new object[]
					{
						text2
					});
				}
			}
		}

		/// <summary>
		/// Wraps a file-system entry for script use. A relative path is combined with the given
		/// work-directory string, and the entry is fetched from the site's file system rather than
		/// from the session transport used in RenderTemplate.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static FtpJavascriptBridge.FileEntryWrapper CreateFileEntry(string path, ClientSessions.IClientSession context, ScriptEngineHost engine, string workDir)
		{
			Transports.VirtualFileSystem fileSystem = context.UserSession.Site.FileSystem;
			if (PathUtil.IsRelative(path))
			{
				path = PathUtil.Combine(workDir, path);
			}
			return new FtpJavascriptBridge.FileEntryWrapper(context, fileSystem.GetFile(context.UserSession, path), engine);
		}

		/// <summary>
		/// Path-based entry point that builds the wrapper first and then hangs the script-facing
		/// members on it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static JsObject CreateFileObjectFromPath(string path, ClientSessions.IClientSession context, ScriptEngineHost engine, string workDir)
		{
			return FtpJavascriptBridge.BuildFileObject(FtpJavascriptBridge.CreateFileEntry(path, context, engine, workDir), context, engine, workDir);
		}

		/// <summary>
		/// Builds the same script object from an existing VirtualFile and its VirtualFileInfo, so
		/// no path lookup is needed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static JsObject CreateFileObjectFromInfo(VirtualFiles.VirtualFile virtualFile, VirtualFileInfo vfi, ClientSessions.IClientSession context, ScriptEngineHost engine, string workDir)
		{
			_ = context.UserSession.Site.FileSystem;
			FtpJavascriptBridge.FileEntryWrapper fileInfo = new FtpJavascriptBridge.FileEntryWrapper(context, virtualFile, vfi, engine);
			return FtpJavascriptBridge.BuildFileObject(fileInfo, context, engine, workDir);
		}

		/// <summary>
		/// Creates the script object for one file or folder. The FileBindings instance holds the
		/// wrapper, session, engine and work directory, and takes the file system from the
		/// wrapper's own user session. Read-only members are backed by getter delegates with no
		/// setter, and actions are function delegates on the same binding, so every member of one
		/// object acts on the same wrapped entry.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static JsObject BuildFileObject(FtpJavascriptBridge.FileEntryWrapper wrapper, ClientSessions.IClientSession context, ScriptEngineHost engine, string workDir)
		{
			FtpJavascriptBridge.FileBindings bindings = new FtpJavascriptBridge.FileBindings();
			bindings.wrapper = wrapper;
			bindings.context = context;
			bindings.engine = engine;
			bindings.workDir = workDir;
			bindings.fileSystem = bindings.wrapper.UserSession.Site.FileSystem;
			return bindings.engine.CreateObjectBuilder().AddReadOnlyProperty<DateTime>("modifiedTime", new Jint.Delegates.Func<DateTime>(bindings.GetPathTimestamp)).AddReadOnlyProperty<bool>("canList", new Jint.Delegates.Func<bool>(bindings.PathExists)).AddReadOnlyProperty<bool>("canRead", new Jint.Delegates.Func<bool>(bindings.CanRead)).AddReadOnlyProperty<bool>("canWrite", new Jint.Delegates.Func<bool>(bindings.CanWrite)).AddFunction("exists", new Jint.Delegates.Func<JsBoolean>(bindings.ExistsAsJsBoolean)).AddReadOnlyProperty<bool>("isFolder", new Jint.Delegates.Func<bool>(bindings.FolderExists)).AddReadOnlyProperty<bool>("isFile", new Jint.Delegates.Func<bool>(bindings.FileExists)).AddReadOnlyProperty<bool>("isExecutable", new Jint.Delegates.Func<bool>(bindings.IsRootPath)).AddReadOnlyProperty<bool>("isLengthKnown", new Jint.Delegates.Func<bool>(bindings.IsHidden)).AddReadOnlyProperty<bool>("isVirtualFileSystemFolder", new Jint.Delegates.Func<bool>(bindings.IsReadOnly)).AddReadOnlyProperty<long>("length", new Jint.Delegates.Func<long>(bindings.GetFileSize)).AddReadOnlyProperty<string>("extension", new Jint.Delegates.Func<string>(bindings.GetExtension)).AddReadOnlyProperty<string>("fullPath", new Jint.Delegates.Func<string>(bindings.GetFullPath)).AddReadOnlyProperty<string>("adapterAbsolutePath", new Jint.Delegates.Func<string>(bindings.GetMimeType)).AddReadOnlyProperty<string>("name", new Jint.Delegates.Func<string>(bindings.GetName)).AddReadOnlyProperty<string>("nameWithoutExtension", new Jint.Delegates.Func<string>(bindings.GetNameWithoutExtension)).AddFunction("copyTo", new Jint.Delegates.Action<string>(bindings.CopyTo)).AddFunction("createFolder", new Jint.Delegates.Action(bindings.Delete3)).AddFunction("remove", new Jint.Delegates.Action(bindings.Invalidate)).AddFunction("removeFolder", new Jint.Delegates.Action(bindings.Create)).AddFunction("removeFolder", new Jint.Delegates.Action<bool>(bindings.DeleteDirectory)).AddFunction("removeFile", new Jint.Delegates.Action(bindings.Sync)).AddFunction("getParent", new Jint.Delegates.Func<JsObject>(bindings.GetParent)).AddFunction("moveTo", new Jint.Delegates.Action<string>(bindings.MoveTo)).AddFunction("getFiles", new Jint.Delegates.Func<string, JsObject>(bindings.ListFiles)).AddFunction("rename", new Jint.Delegates.Func<string, JsObject>(bindings.Rename)).AddFunction("readText", new Jint.Delegates.Func<JsString>(bindings.ReadText)).AddFunction("readLines", new Jint.Delegates.Func<int, JsArray>(bindings.ReadLines)).AddFunction("createFile", new Jint.Delegates.Action(bindings.CreateEmptyFile)).AddFunction("writeText", new Jint.Delegates.Action<JsLiteral>(bindings.AppendText)).AddFunction("appendText", new Jint.Delegates.Action<JsLiteral>(bindings.WriteText)).AddFunction("toURL", new Jint.Delegates.Func<JsString>(bindings.GetUrl)).AddFunction("readObject", new Jint.Delegates.Func<JsInstance>(bindings.GetMetadata)).AddFunction("writeObject", new Jint.Delegates.Action<JsInstance>(bindings.SetMetadata)).AddFunction("readBase64", new Jint.Delegates.Func<JsString>(bindings.ReadBase64)).AddFunction("writeBase64", new Jint.Delegates.Action<JsString>(bindings.WriteBase64)).GetScriptObject();
		}

		/// <summary>
		/// Registers the global include and publish functions. The binding gets fresh, empty stacks
		/// of include files and scopes, so nested-include state is never shared with another engine
		/// registration. The API throttle rates are passed through unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RegisterIncludeApi(ScriptEngineHost engine, Dictionary<string, int> apiThrottleRates, ClientSessions.IClientSession context, GetWorkDirDelegate getWorkDir)
		{
			FtpJavascriptBridge.IncludeBindings bindings = new FtpJavascriptBridge.IncludeBindings();
			bindings.engine = engine;
			bindings.apiThrottleRates = apiThrottleRates;
			bindings.context = context;
			bindings.getWorkDir = getWorkDir;
			bindings.includeFiles = new Stack<string>();
			bindings.includeScopes = new Stack<JsScope>();
			// getScopeWorkDir points at the binding's own GetCurrentFolder, which is kept separate
			// from the caller-supplied getWorkDir delegate that is also stored.
			bindings.getScopeWorkDir = new GetWorkDirDelegate(bindings.GetCurrentFolder);
			bindings.engine.SetFunction("include", new Jint.Delegates.Func<JsString, JsObject>(bindings.Include));
			bindings.engine.SetFunction("publish", new Jint.Delegates.Action<JsString, JsInstance, JsObject>(bindings.Publish));
		}

		/// <summary>
		/// Registers global constructor-style functions. Ftp takes four strings and a number,
		/// matching the server, user, password, protocol and port parameters of CreateFtpObject.
		/// JsonDB and File each take one path string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RegisterModuleApi(ScriptEngineHost engine, DatabaseAccess.DatabaseConnectionManager databases, ClientSessions.IClientSession context, GetWorkDirDelegate getWorkDir)
		{
			FtpJavascriptBridge.DataSourceBindings bindings = new FtpJavascriptBridge.DataSourceBindings();
			bindings.engine = engine;
			bindings.databases = databases;
			bindings.context = context;
			bindings.getWorkDir = getWorkDir;
			bindings.engine.SetFunction("DatabaseSync", new Jint.Delegates.Func<JsString, JsString, JsObject>(bindings.OpenDatabase)).SetFunction("File", new Jint.Delegates.Func<JsString, JsObject>(bindings.GetFile)).SetFunction("Ftp", new Jint.Delegates.Func<JsString, JsString, JsString, JsString, JsNumber, JsObject>(bindings.ConnectFtp)).SetFunction("JsonDB", new Jint.Delegates.Func<JsString, JsObject>(bindings.OpenDataStore));
		}

		/// <summary>
		/// Creates a script object around a new SecureFTPConnection that is not yet connected. Each
		/// argument is optional: a null leaves that connection setting at its default. Scripts can
		/// then change settings through the properties before calling connect, and the transfer
		/// functions delegate to the same FtpBindings instance.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static JsObject CreateFtpObject(ScriptEngineHost engine, ClientSessions.IClientSession context, GetWorkDirDelegate getWorkDir, JsString serverAddress, JsString userName, JsString password, JsString protocol, JsNumber serverPort)
		{
			FtpJavascriptBridge.FtpBindings bindings = new FtpJavascriptBridge.FtpBindings();
			bindings.engine = engine;
			bindings.context = context;
			bindings.getWorkDir = getWorkDir;
			bindings.fileSystem = bindings.context.UserSession.Site.FileSystem;
			bindings.session = bindings.context.UserSession;
			bindings.ftp = new SecureFTPConnection();
			// hasConnected starts false and the key file and local directory start null; these
			// fields live on the binding, so every script function of this object sees the same
			// values.
			bindings.hasConnected = false;
			bindings.localDirectory = null;
			bindings.privateKeyFile = null;
			// ConnectClient is stored as an Action on the binding so its other methods can reach
			// it.
			bindings.connect = new Jint.Delegates.Action(bindings.ConnectClient);
			// The connection is handed to the engine's disposable tracking right after
			// construction, before any argument is applied, so it is tracked even if a later step
			// such as ParseProtocol throws.
			bindings.engine.TrackDisposable(bindings.ftp);
			if (serverAddress != null)
			{
				bindings.ftp.ServerAddress = serverAddress.ToString();
			}
			if (userName != null)
			{
				bindings.ftp.UserName = userName.ToString();
			}
			if (password != null)
			{
				bindings.ftp.Password = password.ToString();
			}
			if (protocol != null)
			{
				// ParseProtocol throws for a name it cannot map, and that exception leaves this
				// method before the script object is built.
				bindings.ftp.Protocol = FtpJavascriptBridge.ParseProtocol(protocol.ToString());
			}
			if (serverPort != null)
			{
				// The JS number is converted with ToInteger before it is assigned as the port.
				bindings.ftp.ServerPort = serverPort.ToInteger();
			}
			if (serverAddress != null)
			{
				bindings.ftp.ServerAddress = serverAddress.ToString();
			}
			// The builder is kept on the binding itself, not just in a local, so binding methods
			// can reach the same object being built.
			bindings.ftpObject = bindings.engine.CreateObjectBuilder();
			bindings.ftpObject.AddProperty<string>("hostName", new Jint.Delegates.Func<string>(bindings.GetServerAddress), new Jint.Delegates.Action<string>(bindings.SetServerAddress));
			bindings.ftpObject.AddProperty<string>("protocol", new Jint.Delegates.Func<string>(bindings.GetProtocol), new Jint.Delegates.Action<string>(bindings.SetProtocol));
			bindings.ftpObject.AddProperty<int>("serverPort", new Jint.Delegates.Func<int>(bindings.GetServerPort), new Jint.Delegates.Action<int>(bindings.SetServerPort));
			bindings.ftpObject.AddProperty<string>("userName", new Jint.Delegates.Func<string>(bindings.GetUserName), new Jint.Delegates.Action<string>(bindings.SetUserName));
			bindings.ftpObject.AddProperty<string>("password", new Jint.Delegates.Func<string>(bindings.GetPassword), new Jint.Delegates.Action<string>(bindings.SetPassword));
			bindings.ftpObject.AddProperty<string>("privateKeyFile", new Jint.Delegates.Func<string>(bindings.GetPrivateKeyFile), new Jint.Delegates.Action<string>(bindings.SetPrivateKeyFile));
			bindings.ftpObject.AddProperty<string>("privateKeyPassword", new Jint.Delegates.Func<string>(bindings.GetClientPrivateKeyPassphrase), new Jint.Delegates.Action<string>(bindings.SetClientPrivateKeyPassphrase));
			bindings.ftpObject.AddProperty<string>("localDirectory", new Jint.Delegates.Func<string>(bindings.GetLocalDirectory), new Jint.Delegates.Action<string>(bindings.SetLocalDirectory));
			bindings.ftpObject.AddProperty<string>("serverDirectory", new Jint.Delegates.Func<string>(bindings.GetServerDirectory), new Jint.Delegates.Action<string>(bindings.SetServerDirectory));
			// connect and close return a JsObject rather than void.
			bindings.ftpObject.AddFunction("connect", new Jint.Delegates.Func<JsObject>(bindings.Open));
			bindings.ftpObject.AddFunction("close", new Jint.Delegates.Func<JsObject>(bindings.Close4));
			bindings.ftpObject.AddFunction("upload", new Jint.Delegates.Func<JsString, JsString, JsObject>(bindings.Upload));
			bindings.ftpObject.AddFunction("download", new Jint.Delegates.Func<JsString, JsString, JsObject>(bindings.Download));
			bindings.ftpObject.AddFunction("exists", new Jint.Delegates.Func<JsString, JsInstance>(bindings.GetEntryType));
			bindings.ftpObject.AddFunction("remove", new Jint.Delegates.Func<JsString, JsObject>(bindings.Delete4));
			bindings.ftpObject.AddFunction("move", new Jint.Delegates.Func<JsString, JsString, JsObject>(bindings.RenameRemoteFile));
			bindings.ftpObject.AddFunction("list", new Jint.Delegates.Func<JsString, JsArray>(bindings.ListDirectoryDetails));
			bindings.ftpObject.AddFunction("listNames", new Jint.Delegates.Func<JsString, JsArray>(bindings.ListFileNames));
			bindings.ftpObject.AddFunction("setAdvancedProperty", new Jint.Delegates.Action<JsString, JsInstance>(bindings.SetProperty));
			bindings.ftpObject.AddFunction("getAdvancedProperty", new Jint.Delegates.Func<JsString, JsInstance>(bindings.GetProperty2));
			return bindings.ftpObject.GetScriptObject();
		}

		/// <summary>
		/// Resolves a script path to a virtual file: a relative path is combined with workDir, then
		/// looked up in the given file system for the given session. A null path throws
		/// NullReferenceException at ToString.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static VirtualFiles.VirtualFile ResolveFile(Transports.VirtualFileSystem fileSystem, ISession session, string workDir, JsString path)
		{
			string text = path.ToString();
			if (PathUtil.IsRelative(text))
			{
				text = PathUtil.Combine(workDir, text);
			}
			VirtualFiles.VirtualFile virtualFile = fileSystem.GetFile(session, text);
			return virtualFile;
		}

		/// <summary>
		/// Maps a user-typed protocol name to FileTransferProtocol. The name is lowercased and
		/// stripped of '-', ' ' and '/' to match the FTPS aliases; for example "FTP-ES" becomes
		/// "ftpes" and maps to FTPSExplicit, and "Implicit FTPS" becomes "implicitftps" and maps to
		/// FTPSImplicit. Plain "ftps" is treated as explicit.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static FileTransferProtocol ParseProtocol(string protocol)
		{
			if (protocol == null)
			{
				throw new ArgumentNullException("protocol");
			}
			// Only the switch uses the stripped form; any name that is not an alias is parsed from
			// this lowercased text with its separators still in place.
			string text = protocol.ToLower();
			switch (text.Replace("-", "").Replace(" ", "").Replace("/", ""))
			{
				case "ftpes":
				case "ftpse":
				case "ftpsexplicit":
				case "explicitftps":
				case "ftps":
					text = "FTPSExplicit";
					break;
				case "ftpis":
				case "ftpsimplicit":
				case "implicitftps":
				case "ftpsi":
					text = "FTPSImplicit";
					break;
			}
			// The parse ignores case, so "sftp" or "SFTP" matches an enum member of that name; a
			// name that matches no member throws ArgumentException.
			return (FileTransferProtocol)Enum.Parse(typeof(FileTransferProtocol), text, true);
		}

		/// <summary>
		/// Converts a JS value to CLR form through ConvertJsToClr with a new JsInstance-to-object
		/// map. The map is created fresh for each top-level call, so no conversion state carries
		/// over between calls.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ToClrObject(object value)
		{
			return FtpJavascriptBridge.ConvertJsToClr(value, new Dictionary<JsInstance, object>());
		}
	}
}
