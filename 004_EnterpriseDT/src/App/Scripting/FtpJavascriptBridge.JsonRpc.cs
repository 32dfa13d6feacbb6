using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using EnterpriseDT.Net.FtpServer.Http;
using EnterpriseDT.Util.Json;
using Jint;
using Jint.Native;

namespace App.Scripting
{
	/// <summary>
	/// The JSON-RPC half of the bridge: reading a call from a request, invoking it and writing
	/// the answer. It builds without the script engine, for the web apps that answer JSON-RPC
	/// themselves.
	/// </summary>
	internal partial class FtpJavascriptBridge
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsJsonRpcRequest(WebAppRequest request)
		{
			// Both "method" and "id" must be present. A form post that carries only "method" goes
			// to IsDispatchableRequest instead.
			return request["method"] != null && request["id"] != null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object InvokeJsonRpc(WebAppRequest request, MethodInvoker invoker)
		{
			string method = request["method"];
			object[] arguments;
			if (request["params"] != null)
			{
				object value = JsonSerializer.DeserializeObject(request["params"], true);
				if (value is JsonObject)
				{
					var jsonObject = (JsonObject)value;
					// Named params are passed by position in the object's order, and the names
					// themselves are dropped. For example, {"x":1,"y":2} calls f(1, 2).
					arguments = new object[jsonObject.Count];
					for (int i = 0; i < jsonObject.Count; i++)
					{
						arguments[i] = jsonObject[i];
					}
				}
				else if (value is JsonArray)
				{
					var jsonArray = (JsonArray)value;
					arguments = new object[jsonArray.Count];
					for (int j = 0; j < jsonArray.Count; j++)
					{
						arguments[j] = jsonArray[j];
					}
				}
				else
				{
					// A single scalar value, such as "5", becomes the one argument.
					arguments = new object[]
					{
						value
					};
				}
			}
			else
			{
				// Missing "params" means a call with no arguments.
				arguments = new object[0];
			}
			try
			{
				return invoker(method, arguments);
			}
			catch (Exception ex)
			{
				// Reflection wraps errors from the called method. Unwrapping reports the script's
				// own error rather than the wrapper.
				while (ex is TargetInvocationException)
				{
					ex = ex.InnerException;
				}
				// Errors are returned, not thrown, so callers tell failure from success by
				// checking the result's type.
				return ex;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void WriteJsonRpcResponse(WebAppResponse response, object result, bool includeSource)
		{
			if (result is JsInstance)
			{
				// Script values are converted to plain values before serialising.
				result = ToJsonValue(result);
			}
			JsonRpcResponse jsonRpcResponse;
			if (result is JsonRpcResponse)
			{
				jsonRpcResponse = (JsonRpcResponse)result;
			}
			else
			{
				if (result is JintException)
				{
					var ex = (JintException)result;
					JsonObject jsonObject = null;
					// A data object is built only when there is user data or source to include.
					// The source location is included only when CLR access is allowed for the
					// engine.
					if (ex.Data != null || (includeSource && ex.SourceCode != null))
					{
						jsonObject = new JsonObject();
						if (includeSource && ex.SourceCode != null)
						{
							var sourceObject = new JsonObject();
							jsonObject.Add("source", sourceObject);
							if (ex.SourceCode.Start != null)
							{
								sourceObject.Add("file", ex.SourceCode.Start.SourceName);
								sourceObject.Add("line", ex.SourceCode.Start.Line);
								sourceObject.Add("char", ex.SourceCode.Start.Char);
							}
							sourceObject.Add("code", ex.SourceCode.Code);
						}
						// Keys of a script object thrown as user data become top-level fields of
						// "data". Any other value goes under "arguments".
						if (ex.UserData is JsObject)
						{
							var jsObject = (JsObject)ex.UserData;
							foreach (string key in jsObject.GetKeys())
							{
								jsonObject.Add(key, ToJsonValue(jsObject[key]));
							}
						}
						else
						{
							jsonObject.Add("arguments", ToJsonValue(ex.UserData));
						}
					}
					// The script error's own code and message are kept in the JSON-RPC error.
					jsonRpcResponse = new JsonRpcError(ex.Code, ex.Message, jsonObject);
				}
				else if (result is Exception)
				{
					jsonRpcResponse = new JsonRpcError((Exception)result);
				}
				else
				{
					jsonRpcResponse = new JsonRpcResult(ToSimpleType(result));
				}
			}
			response.SetResponseText(jsonRpcResponse.ToString());
		}

		/// <summary>
		/// A script value as a plain value for JSON: objects become JsonObject, arrays JsonArray,
		/// other values their CLR value; anything else is returned as it is.
		/// </summary>
		static object ToJsonValue(object value)
		{
			if (value is JsArray)
			{
				var array = new JsonArray();
				foreach (JsInstance item in ((JsArray)value).GetValues())
					array.Add(ToJsonValue(item));
				return array;
			}
			if (value is JsFunction)
				return null;
			if (value is JsObject && !(value is JsLiteral) && !(value is JsDate))
			{
				var jsObject = (JsObject)value;
				var members = new JsonObject();
				foreach (string key in jsObject.GetKeys())
					members[key] = ToJsonValue(jsObject[key]);
				return members;
			}
			if (value is JsNull || value is JsUndefined)
				return null;
			if (value is JsInstance)
				return ((JsInstance)value).Value;
			return value;
		}

		public delegate object MethodInvoker(string method, object[] arguments);
	}
}
