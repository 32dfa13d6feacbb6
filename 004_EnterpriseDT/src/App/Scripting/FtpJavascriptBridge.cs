/*
 * Runs server-side JavaScript files (".jss") for HTTP requests and exposes the functions each
 * script defines to browser code. IsJavascriptAccessAllowed decides whether a file may run at all.
 * ExecuteScript then builds a script engine host, records the functions that exist before the
 * script body runs, runs the script, and treats any new functions as the script's exports.
 * Depending on the request, it answers a JSON-RPC call, dispatches a call named by a "method"
 * parameter (or "processRequest"), or returns a generated client proxy whose wrappers POST back to
 * the same URL. InvokeScriptFunction runs one named function directly for other server code.
 */
using App.Converters;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Http;
using EnterpriseDT.Net.FtpServer.Http.Javascript;
using EnterpriseDT.Util;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Util.Json;
using Jint;
using Jint.Native;
using ServerCore;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace App.Scripting
{
	internal partial class FtpJavascriptBridge
	{
		/// <summary>
		/// Receives the error output from script runs and JSON-RPC processing.
		/// </summary>
		static Logger log;

		static Logger ScriptLog;

		/// <summary>
		/// Context supplied at construction and kept for the life of this bridge.
		/// </summary>
		WebAppContext host;

		/// <summary>
		/// Per-instance name-to-number table; GetIndexOf maps a name that is absent here to -1.
		/// </summary>
		Dictionary<string, int> callLimits;

		static Jint.Delegates.Action<string> debugAction;

		static Jint.Delegates.Action<string> infoAction;

		static Jint.Delegates.Action<string> warnAction;

		static Jint.Delegates.Action<string> errorAction;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public FtpJavascriptBridge(WebAppContext context)
		{
			callLimits = new Dictionary<string, int>();
			host = context;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsJavascriptFile(string path)
		{
			// The extension is compared case-insensitively, so "index.JSS" matches and "index.js"
			// does not. A null path gives false instead of throwing.
			return (path != null && PathUtil.GetExtension(path).ToLower() == ".jss");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsJavascriptAccessAllowed(PlugInHosts.IUserSession session, VirtualFiles.VirtualFile file, string path)
		{
			var site = session.Site;
			// Editions below Professional never run scripts, whatever the path or user settings.
			if (site.Server.Config.ConfigEdition < EnterpriseDT.Util.License.Edition.Professional)
				return false;
			// The extension is checked on the file's real path, not on the requested path.
			if (!IsJavascriptFile(file.GetRealPath(session)))
				return false;

			var configEngineScriptPath = site.HTTPConfiguration.ExtensionFolderPath;
			// The configured extension folder itself, or anything below it, is allowed without the
			// site or owner checks below; StartsWith ignores case here. Adding the trailing
			// separator keeps sibling names from matching: for folder "/ext", "/ext/a.jss" passes
			// but "/extra/a.jss" does not.
			if (path == configEngineScriptPath || path.StartsWith(PathUtil.EnsureTrailingSeparator(configEngineScriptPath), true, null))
				return true;

			// Outside the extension folder, scripts also need JSS enabled for the whole site.
			if (!site.HTTPConfiguration.IsJssEnabled())
				return false;

			// The final decision belongs to the file's owner, taken from the permissions applied
			// for this session, and that user's JSSEnabled flag is the result.
			var ownerId = file.Node.GetAppliedPermissions(session).OwnerID;
			var user = site.UserManager.GetUserByID(ownerId);
			return user.JSSEnabled;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ExecuteScript(WebAppRequest request, WebAppResponse response, VirtualFiles.VirtualFile file)
		{
			// Becomes true only when the whole pipeline finishes. A Jint error caught below writes
			// the response text and leaves it false, and other exceptions propagate after the
			// finally block.
			bool flag = false;
			// Cleared before the script runs, so a download is set only if this run sets one.
			response.DownloadFile = null;

			ScriptEngineHost sx = null;
			try
			{
				// The host created here is disposed in the finally block.
				sx = RunScript(request, response, file.GetFullPath());

				// Snapshot taken before the script body runs. Every function present at this point
				// counts as predefined and is never exported.
				var functions = IndexFunctionsByName(sx);

				string str = ReadScriptFile(file);
				// A non-null result is the script's global return value; it stops all dispatching
				// below.
				object result = sx.Run(str, file.GetFullPath());

				// Exports are the functions the run added, minus names that start with "_" and
				// names flagged true in the engine's flags.
				var localFunctions = GetExportedFunctions(sx, functions);

				// Dispatching happens only when the script neither returned a value nor wrote
				// content itself, so a script that handles the request on its own is left alone.
				if (result == null && !response.HasContent())
				{
					if (IsJsonRpcRequest(request))
					{
						result = ProcessJsonRpc(sx, request, file);
						// ProcessJsonRpc hands failures back as a value rather than throwing them.
						// They are logged here, with the JavaScript stack trace and current source
						// when available, and then still serialized as the reply.
						if (result is Exception)
						{
							var ex = (Exception)result;
							log.Error(ex.Message);
							if (ex is JintException)
							{
								var jintException = (JintException)ex;
								string[] jsStackTrace = jintException.JintStackTrace;
								if (jsStackTrace != null && jsStackTrace.Length > 0)
								{
									log.Error("Stack-trace:");
									foreach (string v in jsStackTrace)
									{
										log.Error("  " + v);
									}
								}
							}
							if (sx.CurrentSourceCode != null)
							{
								log.Error(sx.CurrentSourceCode.ToString());
							}
						}

						// The reply is written only if the called function did not write its own
						// content.
						if (!response.HasContent())
							WriteJsonRpcResponse(response, result, sx.IsClrAccessAllowed());
					}
					else
					{
						bool directoryWideProcessing;
						// A request without a "method" parameter falls back to "processRequest"
						// and is marked directory-wide.
						if (IsDispatchableRequest(request, localFunctions, out directoryWideProcessing))
						{
							result = HandlePostRequest(sx, request, file);
							// Directory-wide failures are rethrown instead of returned as JSON.
							// Jint exception types are still caught by the handlers below; any
							// other exception leaves this method after the host is disposed.
							if (directoryWideProcessing && result is Exception)
							{
								throw (Exception)result;
							}
							if (!response.HasContent())
								WriteJsonRpcResponse(response, result, sx.IsClrAccessAllowed());
						}
						else if (request.PostArguments.Count == 0)
						{
							// The proxy script is served only to requests without POST arguments.
							// A POST that matches no exported function gets no content from this
							// method.
							WriteProxyScript(request, response, sx, localFunctions);
						}
					}
				}
				flag = true;
			}
			catch (JintRuntimeException runtimeException)
			{
				// Runtime errors send the full exception text to the client as the response.
				log.Error(runtimeException.ToString(), runtimeException);
				if (sx.CurrentSourceCode != null)
				{
					log.Error(sx.CurrentSourceCode.ToString());
				}
				response.SetResponseText(runtimeException.ToString());
			}
			catch (JintCompileException compileException)
			{
				// Each compile error is logged as "path (line, char): message" with trailing
				// slashes trimmed from the path, for example "/site/app.jss (12, 5): ...". The
				// client gets only a generic message.
				foreach (var error in compileException.Errors)
				{
					log.Error(file.GetFullPath().TrimEnd(new char[]
					{
						'/'
					}) + " (" + error.LineNumber + ", " + error.CharNumber + "): " + error.Message);
				}
				response.SetResponseText("Compile error - check log");
			}
			catch (JintException ex)
			{
				// Remaining Jint errors send only their message to the client.
				log.Error(ex.Message, ex);
				if (sx.CurrentSourceCode != null)
				{
					log.Error("Source-code: " + sx.CurrentSourceCode);
				}
				response.SetResponseText(ex.Message);
			}
			finally
			{
				sx.Dispose();
			}
			return flag;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal object InvokeScriptFunction(WebAppRequest request, WebAppResponse response, VirtualFiles.VirtualFile file, bool mustExist, string functionName, params string[] parameters)
		{
			// Uses the same load sequence as ExecuteScript but calls one function with string
			// arguments and returns its value. The using block disposes the host on every exit.
			using (ScriptEngineHost sx = RunScript(request, response, file.GetFullPath()))
			{
				IndexFunctionsByName(sx);

				string str = ReadScriptFile(file);
				object obj = sx.Run(str, file.GetFullPath());

				// A missing function throws only when mustExist is set and otherwise yields null.
				// This check comes before the two rules below, so a script without the function
				// never trips them.
				if (sx.GetGlobalFunction(functionName) == null)
				{
					if (mustExist)
					{
						throw new JavascriptException("Script in {0} does not contain function {1}.", file.GetFullPath(), functionName);
					}
					return null;
				}
				// Scripts called this way may only define functions: a global return value or any
				// written response is an error.
				if (obj != null)
				{
					throw new JavascriptException("Script in {0} must not have a global return.", file.GetFullPath());
				}
				if (response.HasContent())
				{
					throw new JavascriptException("Script in {0} must not write a response.", file.GetFullPath());
				}
				return sx.CallFunction(functionName, parameters);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		Dictionary<string, JsFunction> GetExportedFunctions(ScriptEngineHost engine, Dictionary<string, JsFunction> predefinedFunctions)
		{
			// Example: the predefined functions are {print}, and the script defines print,
			// handler, _util and hidden, with hidden flagged true. Only handler is exported,
			// because a redefined predefined name is excluded as well.
			var dictionary = new Dictionary<string, JsFunction>();
			foreach (JsFunction function in engine.GetGlobalFunctions())
			{
				if (!predefinedFunctions.ContainsKey(function.Name) && !function.Name.StartsWith("_"))
				{
					if (!engine.GetFlags().ContainsKey(function.Name) || !engine.GetFlags()[function.Name])
					{
						dictionary.Add(function.Name, function);
					}
				}
			}
			return dictionary;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		Dictionary<string, JsFunction> IndexFunctionsByName(ScriptEngineHost engine)
		{
			// Duplicate names do not throw: the later entry replaces the earlier one.
			var dictionary = new Dictionary<string, JsFunction>();
			foreach (JsFunction value in engine.GetGlobalFunctions())
			{
				dictionary[value.Name] = value;
			}
			return dictionary;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void WriteProxyScript(WebAppRequest request, WebAppResponse response, ScriptEngineHost engine, Dictionary<string, JsFunction> functions)
		{
			// With no exports the body stays empty, but the JavaScript content type is still set.
			if (functions.Count > 0)
			{
				// Each option also has a one-letter alias made from its first character ("u", "p",
				// "c"). "proxy=uncompressed" also selects the readable helper. With no class
				// option, className stays null and the wrappers become globals.
				bool uncompressed = "uncompressed".Equals(request["proxy"]) || request["uncompressed"] != null || request["uncompressed".Substring(0, 1)] != null;
				bool promises = request["promises"] != null || request["promises".Substring(0, 1)] != null;
				string className = request["class"] != null ? request["class"] : request["class".Substring(0, 1)];
				response.SetResponseText(BuildProxyScript(request.Uri.AbsolutePath, functions, uncompressed, className, promises));
			}
			response.ContentType = "application/javascript";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		string BuildProxyScript(string path, Dictionary<string, JsFunction> functions, bool uncompressed, string className, bool usePromises)
		{
			var stringBuilder = new StringBuilder();
			// An invalid class name is replaced by "", and "" is replaced by the script's file
			// name. Null means no wrapper at all. For path "/app/tools.jss", class "" gives
			// "tools".
			if (className != null && className != "" && !IsScriptIdentifier(className))
			{
				className = "";
			}
			if (className == "")
			{
				className = PathUtil.GetFileNameWithoutExtension(path);
			}
			// Module names are "_" + file name + "Helper", for example "_toolsHelper"; the helper
			// object is assigned to this name.
			string module_NAME = "_" + PathUtil.GetFileNameWithoutExtension(path) + "Helper";
			string indent = "";
			if (className != null)
			{
				stringBuilder.AppendFormat("var {0} = function() {{\n", className);
				indent = "\t";
			}
			// Callback mode puts successCallback and errorCallback before useJsonRpc. Promise mode
			// leaves them out and goes through the helper that wraps the same call in a Promise.
			string callbackArguments = usePromises ? "" : "successCallback, errorCallback, ";
			string invokeMethod = usePromises ? "_invokeJsonRpcPromise" : "_invokeJsonRpc";
			foreach (JsFunction function in functions.Values)
			{
				string argumentList = CommaSeparatedList.ToString(function.Arguments, ", ");
				var paramsBuilder = new StringBuilder();
				paramsBuilder.Append("{");
				foreach (string argument in function.Arguments)
				{
					// The separator test works because the builder already holds "{" (length 1),
					// so only arguments after the first get ", ". add(a, b) becomes "{a: a, b:
					// b}".
					paramsBuilder.Append(paramsBuilder.Length > 1 ? ", " : "").Append(argument).Append(": ").Append(argument);
				}
				paramsBuilder.Append("}");
				// For add(a, b) in callback mode this emits "function add(a, b, successCallback,
				// errorCallback, useJsonRpc) { return _toolsHelper._invokeJsonRpc('add', {a: a, b:
				// b}, successCallback, errorCallback, useJsonRpc); }" followed by "add.serverSide
				// = true;".
				StringBuilder line = stringBuilder.Append(indent).AppendFormat("function {0}({1}{2}{3}useJsonRpc) {{\n", new object[]
				{
					function.Name,
					argumentList,
					(argumentList.Length > 0) ? ", " : "",
					callbackArguments
				}).Append(indent);
				line.AppendFormat("\treturn {0}.{1}('{2}', {3}, {4}useJsonRpc);\n", new object[]
				{
					module_NAME,
					invokeMethod,
					function.Name,
					paramsBuilder,
					callbackArguments
				}).Append(indent).Append("}\n").Append(indent).AppendFormat("{0}.serverSide = true;\n", function.Name).AppendLine();
			}

			// Both variants are the same runtime. It defines a small Promise, an error handler
			// that alerts, the jssInvokeBegin and jssInvokeEnd hooks, and the module object. That
			// object POSTs a JSON-RPC body (default) or a form-encoded body to its URL, and
			// window.jssUrl overrides that URL.
			string xx = uncompressed ?
"\r\n" +
"function Promise () {\r\n" +
"\tvar thens = [];\t\r\n" +
"\tfunction done(action, val) { \r\n" +
"\t\tvar then = thens.shift();\r\n" +
"\t\tif (then && then[action])\r\n" +
"\t\t\treturn then[action](val);\r\n" +
"\t};\t\r\n" +
"\treturn {\r\n" +
"\t\tthen : function (onResolve, onReject) {\r\n" +
"\t\t\tthens.push({ yes: onResolve, no: onReject });\r\n" +
"\t\t\treturn this;\r\n" +
"\t\t},\r\n" +
"\t\tresolve : function (val) {\r\n" +
"\t\t\tvar next = done('yes', val);\r\n" +
"\t\t\tif (next && next.then)\r\n" +
"\t\t\t\tfor (var t=thens.shift(); t; t=thens.shift())\r\n" +
"\t\t\t\t\tnext.then(t.yes, t.no);\r\n" +
"\t\t},\r\n" +
"\t\treject : function (err) { \r\n" +
"\t\t\tdone('no', err);\r\n" +
"\t\t}\r\n" +
"\t};\r\n" +
"};\r\n" +
"\r\n" +
"function MODULE_NAMEErrorHandler(err) {\r\n" +
"\tvar message = null;\r\n" +
"\tif (err == null)\r\n" +
"\t\tmessage = 'Check Javascript console';\r\n" +
"\telse if (err.message !== undefined) {\r\n" +
"\t\tmessage = err.message;\r\n" +
"\t\tif (err.code !== undefined && err.code !== '')\r\n" +
"\t\t\tmessage += ' [' + err.code + ']';\r\n" +
"\t} else\r\n" +
"\t\tmessage = '' + err;\r\n" +
"\talert('Error: ' + message);\r\n" +
"}\r\n" +
"\r\n" +
"var jssInvokeBegin = function() {};\r\n" +
"\r\n" +
"var jssInvokeEnd = function() {};\r\n" +
"\r\n" +
"MODULE_NAME = {\r\n" +
"\r\n" +
"\t_url: 'SERVER_URL',\r\n" +
"\t\r\n" +
"\t_invokeJsonRpcPromise: function(method, params, isJsonRpc) {\r\n" +
"\t\tvar promise = new Promise();\r\n" +
"\t\tthis._invokeJsonRpc(method, params, function(val) { promise.resolve(val); }, function(ex) { promise.reject(ex); }, isJsonRpc);\r\n" +
"\t\treturn promise;\r\n" +
"\t},\r\n" +
"\r\n" +
"\t_invokeJsonRpc: function(method, params, successCallback, errorCallback, isJsonRpc) {\r\n" +
"\t\tvar body;\r\n" +
"\t\tvar contentType;\r\n" +
"\t\tif (isJsonRpc || isJsonRpc === undefined) {\r\n" +
"\t\t\tvar jsonRpcRequest = { method: method, params: params, id: 1, jsonrpc: '1.1' };\r\n" +
"\t\t\tbody = JSON.stringify(jsonRpcRequest);\r\n" +
"\t\t\tcontentType = 'application/json';\r\n" +
"\t\t} else {\r\n" +
"            body = 'method=' + escape(method);\r\n" +
"\t\t\tif (params !== undefined && params !== null)\r\n" +
"\t\t\t\tfor (var p in params)\r\n" +
"\t\t\t\t\tbody += '&' + escape(p) + '=' + escape(params[p]);\r\n" +
"\t\t\tcontentType = 'application/x-www-form-urlencoded';\r\n" +
"\t\t}\r\n" +
"\t\tvar httpRequest = this._createXMLHttpRequest();\r\n" +
"\t\tvar isAsync = (successCallback !== undefined && successCallback !== null);\r\n" +
"\t\tif (isAsync) {\r\n" +
"\t\t\tvar call = { httpRequest: httpRequest, successCallback: successCallback, errorCallback: errorCallback };\r\n" +
"\t\t\thttpRequest.addEventListener('load', function() {\r\n" +
"\t\t\t\tMODULE_NAME._onResponseStateChange(call);\r\n" +
"\t\t\t});\r\n" +
"\t\t\thttpRequest.addEventListener('error', function(err) {\r\n" +
"\t\t\t\tMODULE_NAME._onError(call, {code: 9999, message: 'Network error'});\r\n" +
"\t\t\t});\r\n" +
"\t\t}\r\n" +
"\t\ttry {\r\n" +
"            var url = this._url;\r\n" +
"            if (window['jssUrl'] != undefined)\r\n" +
"                url = jssUrl;\r\n" +
"            try {\r\n" +
"                jssInvokeBegin();\r\n" +
"            } catch (err) {\r\n" +
"                MODULE_NAMEErrorHandler(err);\r\n" +
"            }\r\n" +
"\t\t\thttpRequest.open('POST', url, isAsync);\r\n" +
"\t\t\thttpRequest.setRequestHeader('Content-Type', contentType);\r\n" +
"\t\t\thttpRequest.send(body);\r\n" +
"\t\t} catch (err) {\r\n" +
"\t\t\tthrow 'Network error';\r\n" +
"\t\t}\r\n" +
"\t\tif (!isAsync) {\r\n" +
"\t\t\treturn this._onResponseReceived(httpRequest.responseText);\r\n" +
"\t\t} else {\r\n" +
"\t\t\treturn undefined;\r\n" +
"\t\t}\r\n" +
"\t},\r\n" +
"\r\n" +
"\t_onResponseStateChange: function(call) {\r\n" +
"\t\tvar httpRequest = call.httpRequest;\r\n" +
"\t\tif (httpRequest.readyState < 4)  // keep waiting\r\n" +
"\t\t\treturn;\r\n" +
"\t\tif (httpRequest.readyState == 4) {\r\n" +
"\t\t\tif (!call.successCallback) {\r\n" +
"\t\t\t\tsetTimeout(function() {\r\n" +
"\t\t\t\t\tMODULE_NAME._onResponseStateChange(call.successCallback);\r\n" +
"\t\t\t\t}, 100);\r\n" +
"\t\t\t}\r\n" +
"            try {\r\n" +
"                jssInvokeEnd();\r\n" +
"            } catch (err) {\r\n" +
"                MODULE_NAMEErrorHandler(err);\r\n" +
"            }\r\n" +
"\t\t\ttry {\r\n" +
"\t\t\t\tcall.successCallback(MODULE_NAME._onResponseReceived(httpRequest.responseText));\r\n" +
"\t\t\t} catch (err) {\r\n" +
"                MODULE_NAME._onError(call, err);\r\n" +
"\t\t\t}\r\n" +
"\t\t}\r\n" +
"\t},\r\n" +
"\r\n" +
"    _onError: function(call, err) {\r\n" +
"        try {\r\n" +
"\t\t\tif (call.errorCallback !== undefined)\r\n" +
"\t\t\t\tcall.errorCallback(err);\r\n" +
"\t\t\telse\r\n" +
"\t\t\t\tMODULE_NAMEErrorHandler(err);\r\n" +
"        } catch (callbackError) {\r\n" +
"            console.log(callbackError);\r\n" +
"        }\r\n" +
"   },\r\n" +
"\t\r\n" +
"\t_onResponseReceived: function(responseText) {\r\n" +
"\t\ttry {\r\n" +
"\t\t\tjsonResponse = JSON.parse(responseText);\r\n" +
"\t\t} catch (err) {\r\n" +
"\t\t\tthrow 'Response parsing error! (' + err + ')';\r\n" +
"\t\t}\r\n" +
"\t\tif (jsonResponse.result !== undefined)\r\n" +
"\t\t\treturn jsonResponse.result;\r\n" +
"\t\telse if (jsonResponse.error !== undefined)\r\n" +
"\t\t\tthrow jsonResponse.error;\r\n" +
"\t\telse\r\n" +
"\t\t\tthrow jsonResponse;\r\n" +
"\t},\r\n" +
"\r\n" +
"\t_createXMLHttpRequest: function() {\r\n" +
"\t\tif (window.XMLHttpRequest) {\r\n" +
"\t\t\treturn new XMLHttpRequest();\r\n" +
"\t\t} else if (window.ActiveXObject) {\r\n" +
"\t\t\treturn new ActiveXObject('Microsoft.XMLHTTP');\r\n" +
"\t\t} else {\r\n" +
"\t\t\t_error('Could not create XMLHttpRequest on this browser');\r\n" +
"\t\t\treturn null;\r\n" +
"\t\t}\r\n" +
"\t}\r\n" +
"};" :
"\r\n" +
"// For uncompressed code go to SERVER_URL?uncompressed\r\n" +
"function Promise(){function e(e,o){var r=n.shift();return r&&r[e]?r[e](o):void 0}var n=[];return{then:function(e,o)\r\n" +
"{return n.push({yes:e,no:o}),this},resolve:function(o){var r=e('yes',o);if(r&&r.then)for(var t=n.shift();t;t=n.shift())\r\n" +
"r.then(t.yes,t.no)},reject:function(n){e('no',n)}}}function MODULE_NAMEErrorHandler(e){var n=null;null==e?\r\n" +
"n='Check Javascript console':void 0!==e.message?(n=e.message,void 0!==e.code&&''!==e.code&&(n+=' ['+e.code+']')):\r\n" +
"n=''+e,alert('Error: '+n)}var jssInvokeBegin=function(){},jssInvokeEnd=function(){};MODULE_NAME={_url:'SERVER_URL',\r\n" +
"_invokeJsonRpcPromise:function(e,n,o){var r=new Promise;return this._invokeJsonRpc(e,n,function(e){r.resolve(e)},\r\n" +
"function(e){r.reject(e)},o),r},_invokeJsonRpc:function(e,n,o,r,t){var s,c;if(t||void 0===t){var i={method:e,params:n\r\n" +
",id:1,jsonrpc:'1.1'};s=JSON.stringify(i),c='application/json'}else{if(s='method='+escape(e),void 0!==n&&null!==n)\r\n" +
"for(var a in n)s+='&'+escape(a)+'='+escape(n[a]);c='application/x-www-form-urlencoded'}var u=this._createXMLHttpRequest(),\r\n" +
"l=void 0!==o&&null!==o;if(l){var d={httpRequest:u,successCallback:o,errorCallback:r};u.addEventListener('load',function()\r\n" +
"{MODULE_NAME._onResponseStateChange(d)}),u.addEventListener('error',function(e){MODULE_NAME._onError(d,{code:9999,\r\n" +
"message:'Network error'})})}try{var v=this._url;void 0!=window.jssUrl&&(v=jssUrl);try{jssInvokeBegin()}catch(p){\r\n" +
"MODULE_NAMEErrorHandler(p)}u.open('POST',v,l),u.setRequestHeader('Content-Type',c),u.send(s)}catch(p){\r\n" +
"throw'Network error'}return l?void 0:this._onResponseReceived(u.responseText)},_onResponseStateChange:\r\n" +
"function(e){var n=e.httpRequest;if(!(n.readyState<4)&&4==n.readyState){e.successCallback||setTimeout(function(){\r\n" +
"MODULE_NAME._onResponseStateChange(e.successCallback)},100);try{jssInvokeEnd()}catch(o){MODULE_NAMEErrorHandler(o)}\r\n" +
"try{e.successCallback(MODULE_NAME._onResponseReceived(n.responseText))}catch(o){MODULE_NAME._onError(e,o)}}},_onError:function(e,n)\r\n" +
"{try{void 0!==e.errorCallback?e.errorCallback(n):MODULE_NAMEErrorHandler(n)}catch(o){console.log(o)}},_onResponseReceived\r\n" +
":function(e){try{jsonResponse=JSON.parse(e)}catch(n){throw'Response parsing error! ('+n+')'}if(void 0!==jsonResponse.result)\r\n" +
"return jsonResponse.result;throw void 0!==jsonResponse.error?jsonResponse.error:jsonResponse},_createXMLHttpRequest:function()\r\n" +
"{return window.XMLHttpRequest?new XMLHttpRequest:window.ActiveXObject?new ActiveXObject('Microsoft.XMLHTTP'):(\r\n" +
"_error('Could not create XMLHttpRequest on this browser'),null)}};";

			// MODULE_NAME also rewrites the handler name, so "MODULE_NAMEErrorHandler" becomes
			// "_toolsHelperErrorHandler". SERVER_URL becomes this request's path, so calls return
			// to the same script. Each CRLF becomes "\n" plus the indent, which nests the helper
			// inside the class function.
			stringBuilder.Append(indent).Append(xx.Replace("MODULE_NAME", module_NAME).Replace("SERVER_URL", path).Replace("\r\n", "\n" + indent)).AppendLine();
			// The class variable holds the function itself, not its result; calling it returns an
			// object that lists every export plus serverSide: true.
			if (className != null)
			{
				stringBuilder.AppendLine();
				stringBuilder.Append(indent).Append("return {\n");
				foreach (JsFunction function in functions.Values)
				{
					stringBuilder.Append(indent).Append("\t").AppendFormat("{0}: {0},\n", function.Name);
				}
				stringBuilder.Append(indent).Append("\t").Append("serverSide: true\n");
				stringBuilder.Append(indent).Append("};\n");
				stringBuilder.Append("};\n");
			}
			return stringBuilder.ToString();
		}

		static bool IsScriptIdentifier(string name)
		{
			// "_" and "$" are allowed anywhere, the first character must otherwise be a letter,
			// and later ones may be letters or digits, including non-ASCII ones. "my$Tool1"
			// passes, while "1tool" and "my-tool" fail.
			for (int i = 0; i < name.Length; i++)
			{
				char c = name[i];
				bool valid = c == '_' || c == '$' || (i == 0 ? char.IsLetter(c) : char.IsLetterOrDigit(c));
				if (!valid)
					return false;
			}
			// The empty string fails here because the loop never runs.
			return name.Length > 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		int GetIndexOf(string name)
		{
			int result;
			if (!callLimits.TryGetValue(name, out result))
			{
				result = -1;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		object ProcessJsonRpc(ScriptEngineHost engine, WebAppRequest request, VirtualFiles.VirtualFile file)
		{
			// Bundles the engine, request, file and this bridge, so InvokeRemote can reach them
			// when InvokeJsonRpc calls back for the requested method.
			FtpJavascriptBridge.InvocationState state = new FtpJavascriptBridge.InvocationState();
			state.engine = engine;
			state.req = request;
			state.scriptPath = file;
			state.owner = this;
			return InvokeJsonRpc(state.req, new FtpJavascriptBridge.MethodInvoker(state.InvokeRemote));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		bool IsDispatchableRequest(WebAppRequest request, Dictionary<string, JsFunction> functions, out bool directoryWideProcessing)
		{
			// A "proxy" parameter always means a proxy request, even when "method" is also
			// present.
			directoryWideProcessing = false;
			if (request["proxy"] != null)
			{
				return false;
			}
			string method = request["method"];
			if (method == null)
			{
				directoryWideProcessing = true;
				// directoryWideProcessing is set even if processRequest is not exported. In that
				// case this returns false and the flag goes unused.
				method = "processRequest";
			}
			// Only exported functions qualify. "method=_util" or a predefined name is refused, and
			// the caller then falls through to the proxy check.
			if (functions.ContainsKey(method))
			{
				return true;
			}
			return false;
		}
	}
}
