/*
 * Lets server-side JavaScript run by the Jint engine work with .NET code. JavaScript values are
 * converted into plain dictionaries, lists and values, and CLR members marked with
 * JavascriptInvokableAttribute are exposed as global script objects. It also sends HTTP requests
 * for scripts and returns a script object holding the status and body, and sends script log calls
 * to their own logger. FileEntryWrapper gives scripts access to virtual files, running each
 * operation in a session for the file's owner. ConvertJsToClr and ConvertJsValue call each other
 * recursively and share one dictionary that tracks the objects being converted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.Text;
using System.Web;
using App.Converters;
using App.ScriptBinding;
using ClientSessions;
using VirtualFiles;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Net.FtpServer.Http.Javascript;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Util.Json;
using UserSessionContexts;
using Jint;
using Jint.Native;
using SessionContracts;
using Transports;

#pragma warning disable 1591
namespace App.Scripting
{

	/// <summary>
	/// Processes Javascript files for the web server
	/// </summary>
	internal partial class FtpJavascriptBridge
	{
		/// <summary>
		/// Two loggers are used: log for the bridge's own diagnostics, and ScriptLog for the
		/// messages that scripts send through LogDebug, LogInfo, LogWarn and LogError.
		/// </summary>
		static FtpJavascriptBridge ()
		{
			log = Logger.GetLogger ("JavascriptProcessor");
			ScriptLog = Logger.GetLogger ("JSS");
		}

		/// <summary>
		/// Convert any js structure to a serializable structure
		/// consisting of dictionaries, lists and values.
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		internal static object ConvertJsToClr(object item, Dictionary<JsInstance, object> dictionary)
		{
			// A null argument passes the cast and returns null below; any other non-JsObject
			// argument makes the cast throw.
			JsObject jsObject = ((JsObject)item);

			if (jsObject == null || jsObject is JsUndefined || jsObject is JsNull)
			{
				return null;
			}

			object existingEquivalent;
			// While a list or dictionary is being filled, its source object stays in the
			// dictionary. Finding one of these again means a cycle, so null is returned to stop
			// the recursion; for example a = {self: a} becomes {"self": null}. Wrapped values
			// stored at the Value branch are returned as they are.
			if (dictionary.TryGetValue(jsObject, out existingEquivalent))
			{
				if (!(existingEquivalent is List<object>) && 
					!(existingEquivalent is Dictionary<string, object>))
				{
					return existingEquivalent;
				}
				return null;
			}
			if (jsObject is JsArray)
			{
				List<object> a = new List<object>();
				// Registering the list before recursing is what makes self-references detectable.
				// The entry is removed afterwards, so an array that two siblings share is
				// converted twice rather than turned into null.
				dictionary[jsObject] = a;
				JsArray javascriptObjectAsArray = (JsArray)jsObject;
				for (int i = 0; i < javascriptObjectAsArray.Length; i++)
				{
					// Elements are read by their string index, from "0" to Length-1. Functions are
					// skipped, so the list gets shorter: [1, f, 2] becomes [1, 2].
					var value = jsObject[i.ToString()];
					if (!(value is JsFunction))
					{
						a.Add(ConvertJsValue(value, dictionary));
					}
				}
				dictionary.Remove(jsObject);
				return a;
			}
			else 
			{
				// An object that wraps an underlying value converts to that value. It stays cached
				// in the dictionary for the rest of the conversion.
				if (jsObject.Value != null)
				{
					dictionary[jsObject] = jsObject.Value;
					return jsObject.Value;
				}
				Dictionary<string, object> o = new Dictionary<string, object>();
				dictionary[jsObject] = o;

				foreach (var key in jsObject.GetKeys())
				{
					var value = jsObject[key];
					// Properties whose values are functions are left out of the resulting
					// dictionary.
					if (!(value is JsFunction))
					{
						o[key] = ConvertJsValue(value, dictionary);
					}
				}
				dictionary.Remove(jsObject);
				return o;
			}
		}

		private static object ConvertJsValue(object o, Dictionary<JsInstance, object> dictionary)
		{
			if (o is JsObject)
			{
				JsObject jsInstance = (JsObject)o;
				// CLR-wrapped objects and literals give their underlying Value. Values that are
				// not JsObject are returned unchanged.
				if (jsInstance.IsClr || jsInstance is JsLiteral)
				{
					o = jsInstance.Value;
				}
				else
				{
					o = ConvertJsToClr(jsInstance, dictionary);
				}
			}
			return o;
		}

		/// <summary>
		/// Defines a global script object named name and attaches every public property and method
		/// that carries JavascriptInvokableAttribute. The returned object forwards calls and
		/// property access to clrObject.
		/// </summary>
		private static JsObject RegisterClrObject (string name,
			object clrObject, ScriptEngineHost engine)
		{
			var jso = engine.DefineGlobalObject (name);

			if (clrObject == null)
				throw new ArgumentNullException ();

			var ot = clrObject.GetType ();

			foreach (var prop in ot.GetProperties ()) {
				var attrs = prop.GetCustomAttributes (typeof(JavascriptInvokableAttribute), true);
				if (attrs != null && attrs.Length > 0) {
					// A Name set on the attribute becomes the script-side name; if it is null, the
					// CLR member name is used.
					var jsName = ((JavascriptInvokableAttribute)attrs[0]).Name;
					if (jsName == null)
						jsName = prop.Name;
					// The property is copied into a local so that each getter and setter lambda
					// captures its own property, not the shared loop variable.
					var property = prop;
					jso.AddProperty<object> (jsName,
						new Jint.Delegates.Func<object> (() => property.GetValue (clrObject, null)),
						new Jint.Delegates.Action<object> (value => property.SetValue (clrObject, value, null)));
				}
			}

			foreach (var method in ot.GetMethods ()) {
				var attrs = method.GetCustomAttributes (typeof(JavascriptInvokableAttribute), true);
				if (attrs != null && attrs.Length > 0) {
					var jsName = ((JavascriptInvokableAttribute)attrs[0]).Name;
					if (jsName == null)
						jsName = method.Name;
					jso.AddMethod (jsName, method, clrObject);
				}
			}
			return jso.GetScriptObject();
		}

		private static JsObject SendHttpRequest (ScriptEngineHost engine, 
			JsString uri, string method, JsInstance data, JsObject config)
		{
			// String data for a POST could be JSON or raw string data like XML
			// Object data is JSON encoded
			// If posting a object then soft contentType = 'application/json' unless one is present in config

			try {
				string p = uri.ToString ();
				// Only absolute http and https URIs are accepted.
				if (!p.StartsWith ("http://") && !p.StartsWith ("https://"))
					throw new JsException (engine.ToJsValue ("URI must start with http:// or https://"));

				if (config != null && !(config ["params"] is JsUndefined)) {
					if (!(config ["params"] is JsObject))
						throw new JsException (engine.ToJsValue ("http config.params must be an object"));
					var p1 = (JsObject)config ["params"];
					foreach (string key in p1.GetKeys()) {
						var val = p1 [key];
						if (!(val is JsLiteral))
							throw new JsException (engine.ToJsValue ("Values of http config.params must be an object"));
						p += p.Contains ("?") ? "&" : "?";
						p += HttpUtility.UrlEncode (key) + "=" + HttpUtility.UrlEncode (val.ToString ());
					}
				}

				log.Debug ("Creating HTTP {0} request: {1}", method, p);

				var request = (HttpWebRequest)WebRequest.Create (p);
				request.Method = method;
				// config.timeout goes straight to HttpWebRequest.Timeout, which is in
				// milliseconds.
				if (config != null && config ["timeout"] is JsNumber)
					request.Timeout = (int)config ["timeout"].ToNumber ();
				if (config != null && config ["headers"] is JsObject) {
					var headers = (JsObject)config ["headers"];
					foreach (string header in headers.GetKeys()) {
						var val = headers [header];
						if (val != null)
							request.Headers.Add (header, val.ToString ());
					}
				}
					
				// Write the POST data, if any
				if (data != null && !(data is JsNull) && !(data is JsUndefined)) {
					// The comparison is case-sensitive, so a body is allowed only when method is
					// exactly "post" or "put".
					if ((method != "post") && (method != "put"))
						throw new JsException (engine.ToJsValue ("data argument must be null unless method is POST or PUT"));

					string n = null;
					if (config != null && config ["contentType"] != null)
						n = config ["contentType"].ToString ();
					string body = null;

					// For simple types convert to JSON; a string is a JsObject too, but is sent as it is
					if (data is JsObject && !(data is JsString) && n != null && n.ToLower().Contains("x-www-form-urlencoded")) {
						var o = (JsObject)data;
						body = "";
						foreach (string name in o.GetKeys()) {
							if (body != "")
								body += "&";
							var val = o [name];
							if (val != null)
								body += HttpUtility.UrlEncode (name) + "=" + 
									HttpUtility.UrlEncode (val.ToString ());
						}
					} else if (!(data is JsString) && (data is JsObject || data is JsBoolean || data is JsNumber || !(n == null) && n.ToLower().Contains ("json"))) {
						var o = ToJsonValue (data);
						body = JsonSerializer.SerializeObject (o);
						if (n == null)
							n = "application/json";
					} else if (data is JsString) {
						body = data.ToString ();
						// For strings with no content type, one is guessed from the start of the
						// text. "<html>..." gives text/html, "<?xml ...>" gives text/xml, and
						// "hello" gives text/plain.
						if (n == null) {
							if (!body.StartsWith ("<"))
								n = "text/plain";
							else if (body.Contains ("<html"))
								n = "text/html";
							else
								n = "text/xml";
						}
					} else {
						throw new JsException (engine.ToJsValue ("Only the following types can be HTTP posted: string, bool, number, object"));
					}

					// ContentLength is set from the UTF-8 byte count, which can be larger than the
					// character count that the debug line logs.
					var buffer = Encoding.UTF8.GetBytes (body);

					if (n != null)
						request.ContentType = n;

					request.ContentLength = buffer.Length;

					log.Debug ("Sending HTTP content - {0} chars", body.Length);

					using (var stream = request.GetRequestStream ()) {
						stream.Write (buffer, 0, buffer.Length);
					}
				}

				// Get the response
				log.Debug ("Getting HTTP response");

				HttpWebResponse response;
				// Error statuses such as 404 raise WebException. Taking ex.Response lets the
				// script still see the code and body. When there is no response at all, the later
				// access fails and ends up in the outer catch.
				try {
					response = (HttpWebResponse)request.GetResponse ();
				} catch (WebException ex) {
					log.Error (ex.Message);
					response = (HttpWebResponse)ex.Response;
				}
				// Read the body out as a string
				using (var reader = new StreamReader (response.GetResponseStream (), Encoding.UTF8)) {
					var body = reader.ReadToEnd ();
					log.Debug ("Read HTTP response body - {0} chars", body.Length);
					// The result has the shape {status: {code, description}, body, toString()}.
					// toString returns the body, so the result can be used directly as a string.
					return engine.CreateObjectBuilder ().AddValue ("status", engine.CreateObjectBuilder ().AddValue ("code", engine.ToJsValue ((int)response.StatusCode)).AddValue ("description", engine.ToJsValue (response.StatusDescription)).GetScriptObject()).AddValue ("body", engine.ToJsValue (body)).AddFunction ("toString", new Jint.Delegates.Func<JsString> (delegate {
							return (JsString)engine.ToJsValue (body);
						})).GetScriptObject();
				}
			} catch (Exception x) {
				// Every failure, including the validation JsExceptions thrown above inside this
				// try, is rethrown with an "HTTP error: " prefix.
				throw new JsException (engine.ToJsValue ("HTTP error: " + x.Message));
			}
		}

		/// <summary>
		/// This method and the three after it write script messages to the JSS logger, each
		/// prefixed with its level.
		/// </summary>
		private static void LogDebug (string message)
		{
			ScriptLog.Debug ("Javascript (debug): " + message);
		}

		private static void LogInfo (string message)
		{
			ScriptLog.Info ("Javascript (info): " + message);
		}

		private static void LogWarn (string message)
		{
			ScriptLog.Warn ("Javascript (warn): " + message);
		}

		private static void LogError (string message)
		{
			ScriptLog.Error ("Javascript (error): " + message);
		}

		/// <summary>
		/// Wraps one virtual file for scripts. It is built either from a parent directory plus a
		/// file info entry, in which case the path is resolved lazily, or from a path given
		/// directly.
		/// </summary>
		internal class FileEntryWrapper {
			private ScriptEngineHost engine2;
			private IClientSession context2;
			private VirtualFile path;
			private VirtualFile parentPath;
			private VirtualFileInfo fileInfo;

			public FileEntryWrapper (IClientSession context, VirtualFile parentPath, VirtualFileInfo info, ScriptEngineHost engine) {
				if (context == null)
					throw new ArgumentNullException ("context");
				if (parentPath == null)
					throw new ArgumentNullException ("parentPath");
				if (info == null)
					throw new ArgumentNullException ("info");

				this.context2 = context;
				this.parentPath = parentPath;
				this.fileInfo = info;
				this.engine2 = engine;
			}

			public FileEntryWrapper (IClientSession context, VirtualFile path, ScriptEngineHost engine) {
				if (context == null)
					throw new ArgumentNullException ("context");
				if (path == null)
					throw new ArgumentNullException ("path");

				this.context2 = context;
				this.path = path;
				this.engine2 = engine;
			}

			public VirtualFile Path {
				get {
					// The child path is created on first access and cached. The second constructor
					// leaves parentPath and fileInfo null, but there path is already set.
					if (path == null)
						path = parentPath.NewChild(context2.UserSession, fileInfo.Name);
					return path;
				}
			}

			public ISessionContext UserSession {
				get {
					// This is evaluated on every access. It looks up the owner in the file's
					// applied permissions and builds a session for that user, so each file
					// operation runs as the file's owner.
					Guid ownerId = Path.Node.GetAppliedPermissions (context2.UserSession).OwnerID;
					var user = context2.UserSession.UserManager.GetUserByID(ownerId);
					return new UserSessionContext (context2.UserSession, user);
				}
			}

			public bool Exists () {
				var us = UserSession;
				return Path.FileExists(us) || Path.DirectoryExists(us);
			}

			public string ReadAllText () {
				var us = UserSession;
				var size = Path.Length(us);
				// Limit the file size read into a string to 1 MB
				if (size > 1048576)
					throw new JsException (engine2.ToJsValue ("File too big to read into string: " + size + " bytes (limit is 1MB)"));
				using (var reader = new StreamReader (Path.GetReadStream(us))) {
					return reader.ReadToEnd ();
				}
			}

			public void WriteAllText (string value) {
				var us = UserSession;
				using (var writer = new StreamWriter (Path.GetWriteStream(us, VirtualFileMode.Create))) {
					writer.Write (value.ToString ());
				}
			}

			internal void AppendText (string value) {
				var us = UserSession;
				using (var writer = new StreamWriter (Path.GetWriteStream(us, VirtualFileMode.OpenOrCreate))) {
					// The write stream is opened with OpenOrCreate, so seeking to the end appends
					// the text instead of overwriting from the start.
					writer.BaseStream.Seek(0, SeekOrigin.End);
					writer.Write (value.ToString ());
				}
			}

			public object ReadJson () {
				try {
					// Any failure, including the size limit or a missing file, is reported as a
					// JSON error naming the path.
					return JsonSerializer.DeserializeObject (ReadAllText (), true);
				} catch (Exception) {
					throw new JsException (engine2.ToJsValue ("JSON error in " + path));
				}
			}

			public void WriteJson (JsInstance value) {
				var us = UserSession;
				var o = ToJsonValue (value);
				// The value goes through ToJsonValue before serialization, and the file is
				// replaced with pretty-printed JSON.
				WriteAllText (JsonSerializer.SerializeObject (o, JsonFormat.Pretty));
			}

			/// <summary>
			/// Unlike the other operations, this takes the session from the caller. Files and
			/// directories are both deleted, and when neither exists the full path is reported in a
			/// not-found exception.
			/// </summary>
			internal void Delete2 (ISessionContext us) {
				if (Path.FileExists(us))
					Path.DeleteFile(us);
				else if (Path.DirectoryExists(us))
					Path.DeleteDirectory(us, true);
				else
					throw new VirtualFileNotFoundException (Path.GetFullPath());
			}

			public string ReadAllBase64 () {
				var us = UserSession;
				var size = Path.Length(us);
				// Limit the file size read into a string to 1 MB
				if (size > 1048576)
					throw new JsException (engine2.ToJsValue ("File too big to read into string: " + size + " bytes (limit is 1MB)"));
				using (Stream stream = Path.GetReadStream(us)) {
					// Read the whole file contents in one hit.
					byte[] buffer = new byte[size];
					// Reads repeat until the buffer is full or the stream ends; only the count
					// actually read is encoded.
					var count = 0;
					int read;
					// Stream.Read may return fewer bytes than asked for, so reading repeats. Only
					// the bytes actually read are encoded if the file turns out shorter than its
					// reported length.
					while (count < buffer.Length && (read = stream.Read (buffer, count, buffer.Length - count)) > 0)
						count += read;
					var text = Convert.ToBase64String (buffer, 0, count);
					return text;
				}
			}

			internal void WriteBase64 (string value) {
				var us = UserSession;
				using (Stream stream = Path.GetWriteStream(us, VirtualFileMode.Create)) {
					// The whole Base64 string is decoded into one buffer, which is then written in
					// a single call.
					var buffer = Convert.FromBase64String (value.ToString ());
					stream.Write(buffer, 0, buffer.Length);
				}
			}
		}

		private partial class SmtpMailer {
			/// <summary>
			/// Holds SMTP connection settings that scripts can set through the accessors below. The
			/// port defaults to 25, and the SmtpClient is created at construction.
			/// </summary>
			private VirtualFileSystem fileStore;
			private GetWorkDirDelegate getWorkDir2;
			private ISessionContext session2;
			private SmtpClient smtpClient;
			private string smtpHost;
			private int smtpPort = 25;
			private string smtpUserName;
			private string smtpPassword;
			private bool enableSsl;
			private ScriptEngineHost engine3;
			/// <summary>
			/// This field is static, so one certificate validation callback is shared by every
			/// SmtpMailer instance.
			/// </summary>
			private static RemoteCertificateValidationCallback remoteCertificateCallback;

			internal SmtpMailer (VirtualFileSystem fileStore, GetWorkDirDelegate getWorkDir, ISessionContext session, ScriptEngineHost engine) {
				this.fileStore = fileStore;
				this.getWorkDir2 = getWorkDir;
				this.session2 = session;
				this.engine3 = engine;
				smtpClient = new SmtpClient ();
			}

			public string GetSmtpServer () {
				return smtpHost;
			}

			public void SetSmtpServer (string value) {
				smtpHost = value;
			}

			public int SmtpPort {
				get { return smtpPort; }
				set { smtpPort = value; }
			}

			public string SmtpUserName {
				get { return smtpUserName; }
				set { smtpUserName = value; }
			}

			public string SmtpPassword {
				get { return smtpPassword; }
				set { smtpPassword = value; }
			}

			public bool SmtpEnableSSL {
				get { return enableSsl; }
				set { enableSsl = value; }
			}
		}
	}
}
#pragma warning restore 1591
