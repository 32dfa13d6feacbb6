/*
 * Turns an authenticated HTTP request into a site command call and writes the outcome back as a
 * JSON-RPC response. Initialize takes the plug-in manager and the HTTP user session from the
 * plug-in's object provider, and Process uses both, so Initialize must run first. Process takes
 * the method name and arguments from a JSON-RPC body, from a "method" argument, or from the
 * request path. It passes each call to the site's API throttling, keyed by path and method, and
 * then runs it through a new command processor. An exception becomes the result, is logged, and is
 * written in place of a value.
 */
using System;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Util.Debug;
using System.Collections.Generic;
using System.IO;
using PlugIns;
using UserSessions;
using SiteCommandProcessing;
using App.Scripting;

namespace EnterpriseDT.Net.FtpServer.Http.WebApps
{
	/// <summary>
	/// A web application for processing custom commands through Http protocol.
	/// </summary>
	public class CustomCommandWebApp : WebAppExtension
	{
		private Logger logger;
		private PlugInManager plugInManager;
		private HttpUserSession session;

		/// <summary>
		/// Creates a new instance of <see cref="CustomCommandWebApp"/>.
		/// </summary>
		public CustomCommandWebApp()
		{
			logger = Logger.GetLogger("CustomCommandWebApp");
		}

		/// <summary>
		/// Initializes the plug-in instance from the specified implementation info.
		/// </summary>
		/// <param name="info">Plug-in info.</param>
		public override void Initialize(IPlugInInfo info)
		{
			base.Initialize(info);
			Server server = (Server) info.ObjectProvider.GetObject("server");
			Site site = (Site) info.ObjectProvider.GetObject("site");
			this.plugInManager = server.PlugInManager;
			this.session = (HttpUserSession) info.ObjectProvider.GetObject("session");
		}

		/// <summary>
		/// Returns true when the specified path requires authentication.
		/// </summary>
		/// <param name="path">Uri path.</param>
		/// <returns>True when authentication is required.</returns>
		public override bool RequiresAuthentication(string path)
		{
			return true;
		}

		/// <summary>
		/// Process the specified request and write the response.
		/// </summary>
		public override void Process(WebAppRequest request, WebAppResponse response)
		{
			object result;
			try
			{
				// Removes the web app's mount path and leading slashes, then turns the remaining
				// slashes into dots. For example, "/api/user/list" under the mount "/api" gives
				// "user.list", which is used as the method name when there is no "method"
				// argument.
				string path = request.Uri.AbsolutePath.Replace(SiteWebAppRow.Path, "").TrimStart('/').Replace("/", ".");

				// A non-empty remainder marks the path-based (version 3) style.
				bool isVersion3 = path.Length > 0;
				bool isJsonRpc = FtpJavascriptBridge.IsJsonRpcRequest(request);
				bool hasMethod = request.AllArguments.ContainsKey("method");

				if (!isJsonRpc && !hasMethod && !isVersion3)
					throw new WebAppException("Request does not specify method.");

				SiteCommandProcessor commandProcessor = new SiteCommandProcessor(plugInManager);

				if (isJsonRpc)
				{
					result = FtpJavascriptBridge.InvokeJsonRpc(
						request,
						(method, arguments) =>
							{
								// Throttling happens before each JSON-RPC invocation, keyed the
								// same way as in the non-JSON branch.
								session.Site.ThrottleAPICall(request.Uri.AbsolutePath + "." + method, -1);
								return ExecuteCommand(
									commandProcessor,
									method,
									arguments);
							});

				}
				else
				{
					string method;
					object[] commandArgs;

					// POST arguments take priority over GET ones. In the path style, any POST body
					// supplies the arguments even without a "method" field.
					if (request.PostArguments.ContainsKey("method")
						|| (isVersion3 && request.PostArguments.Count > 0)) // v3 specifies method in path, args are in body
					{
						method = request.PostArguments.ContainsKey("method")
							? request.PostArguments["method"].Value
							: path;

						List<object> arguments = new List<object>();
						// Each argument except "method" is passed by position, in the order the
						// dictionary enumerates its values.
						foreach (WebAppArgument webarg in request.PostArguments.Values)
						{
							if ("method" != webarg.Name)
							{
								arguments.Add(webarg.Value);
							}
						}
						commandArgs = arguments.ToArray();
					}
					else
					{
						method = request.GetArguments.ContainsKey("method")
							? request.GetArguments["method"].Value
							: path;

						List<object> arguments = new List<object>();
						foreach (WebAppArgument webarg in request.GetArguments.Values)
						{
							if ("method" != webarg.Name)
							{
								arguments.Add(webarg.Value);
							}
						}
						commandArgs = arguments.ToArray();
					}

					session.Site.ThrottleAPICall(request.Uri.AbsolutePath + "." + method, -1);
					result = ExecuteCommand(
						commandProcessor,
						method,
						commandArgs);
				}
			}
			catch (Exception x)
			{
				// Catching here means a failure still produces a JSON-RPC reply instead of
				// escaping Process.
				result = x;
			}
			if (result is Exception)
			{
				logger.Error((Exception) result);
			}
			FtpJavascriptBridge.WriteJsonRpcResponse(response, result, false);
		}

		private object ExecuteCommand(SiteCommandProcessor commandProcessor, string method, object[] arguments)
		{
			return commandProcessor.InvokeWithProtocol(session, RPCProtocol.JsonRpc, method, arguments);
		}
	}
}
