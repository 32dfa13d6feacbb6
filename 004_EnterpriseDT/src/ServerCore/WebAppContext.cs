using System;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.FtpServer.Core;
using App.Scripting;
using ClientSessions;
using ClientConnections;
using VirtualFiles;
using Http.Connections;
using Requests;
using Transports;
using UserSessions;

namespace ServerCore
{
	/// <summary>
	/// The HTTP context that is passed as a parameter to your web application. This holds
	/// the HTTP request and response together with the user session information.
	/// </summary>
	internal class WebAppContext : IObjectProvider, IDisposable, IClientSession
	{
		// logger
		private static Logger logger = Logger.GetLogger("HttpContext");

		// specify the user session for this http context. This will be null
		// if there is no valid user-session in place (typically, the user 
		// hasn't logged in yet)
		private HttpUserSession _session;

		// the underlying connection
		private HttpConnection _conn;

		// the HTTP request
		private ConnectionState2 _request;

		// the HTTP response
		private HttpResponses.HttpResponse _response;

		// the session information associated with this HTTP context
		private HttpSessions.HttpSession _sessionState;

		// the web-app
		EnterpriseDT.Net.FtpServer.Http.WebAppExtension _webApp;

		// the web-app response
		EnterpriseDT.Net.FtpServer.Http.WebAppResponse _msgResponse;

		// the JavascriptProcessor
		FtpJavascriptBridge _processor;

		/// <summary>
		/// Releases resources held by this instance.
		/// </summary>
		/// <seealso cref="IDisposable"/>
		public void Dispose()
		{
			if (_webApp != null)
			{
				// A failing web-app Dispose is logged and swallowed, and the reference is still
				// cleared, so disposing twice does nothing.
				try
				{
					_webApp.Dispose();
				}
				catch (Exception ex)
				{
					logger.Error("Error disposing of web-app {0}", ex, _webApp.Name);
				}
				_webApp = null;
			}
		}

		internal HttpSessions.HttpSession GetSessionState()
		{
			return _sessionState;
		}

		internal void SetSessionState(HttpSessions.HttpSession sessionState)
		{
			_sessionState = sessionState;
		}

		public PlugInHosts.IUserSession UserSession
		{
			get { return _session; }
			// The setter casts, so any IUserSession that is not an HttpUserSession throws
			// InvalidCastException.
			set { _session = (HttpUserSession) value; }
		}

		/// <summary>
		/// The underlying connection over which the requests are coming over
		/// </summary>
		public ConnectionBase Connection
		{
			get { return _conn; }
			// Only an HttpConnection can be assigned; Login casts back to it.
			set { _conn = (HttpConnection) value; }
		}

		public VirtualFileSystem GetTransport()
		{
			return _session.GetTransport();
		}

		internal EnterpriseDT.Net.FtpServer.Http.WebAppExtension WebApp
		{
			get { return _webApp; }
			set { _webApp = value; }
		}

		internal EnterpriseDT.Net.FtpServer.Http.WebAppResponse GetWebAppResponse()
		{
			return _msgResponse;
		}

		internal void SetWebAppResponse(EnterpriseDT.Net.FtpServer.Http.WebAppResponse msgResponse)
		{
			_msgResponse = msgResponse;
		}

		internal FtpJavascriptBridge JavascriptProcessor
		{
			get
			{
				if (_processor == null)
				{
					// The bridge is created on first use and reused for the rest of this context's
					// life.
					_processor = new FtpJavascriptBridge(this);
				}
				return _processor;
			}
		}

		/// <summary>
		/// Returns an arbitrary object from this context
		/// </summary>
		/// <param name="name">The key for this object</param>
		/// <returns></returns>
		public object GetObject(string name)
		{
			// The key "context" in any letter case returns this context itself. Every other name
			// is looked up in the user session, which must not be null.
			if (name.ToLower() == "context")
				return this;
			else return _session.GetObject(name);
		}

		/// <summary>
		/// Gets the HTTP request
		/// </summary>
		public ConnectionState2 HttpRequest
		{
			get { return _request; }
			set { _request = value; }
		}

		/// <summary>
		/// Gets the HTTP response
		/// </summary>
		public HttpResponses.HttpResponse HttpResponse
		{
			get { return _response; }
			set { _response = value; }
		}

		/// <summary>
		/// Gets the root uri of the web-app.
		/// </summary>
		public Uri GetUri()
		{
			return _request.GetRootUri();
		}

		/// <summary>
		/// Requires an existing UserSession, because the path is resolved and the owner's user
		/// manager found through it. The user session is replaced only after the new session state
		/// and its login tag exist.
		/// </summary>
		public void Login(string username, string password, bool anonymousLogin, string path, bool rememberMe)
		{
			// make sure a username was supplied
			if (username == null)
				throw new AuthenticationException("No user-name provided");

			// resolve the requested path
			VirtualFile file = UserSession.GetTransport().GetFile(UserSession, path);

			// get the owner-id of the file-system
			Guid ownerid = file.Node.GetAppliedPermissions(UserSession).OwnerID;

			// get the user-manager corresponding to the owner-id
			Users.FtpUser mgr = UserSession.UserManager.GetUserByID(ownerid);

			// try login and retrieve/create the user session on successful login-attempt
			HttpUserSession newSession = ((HttpConnection) Connection).LoginWithContext(username, password, mgr);
			// A failed login returns null rather than throwing, so it becomes an
			// AuthenticationException here and no session state is created.
			if (newSession == null)
				throw new AuthenticationException("Unknown user - " + username);

			newSession.SetIsActive(anonymousLogin);

			// create the session information
			SetSessionState(UserSession.Site.HttpSessionManager.CreateSession());
			// The session state takes its secure flag from the connection that carried this login
			// request.
			GetSessionState().SetSecure(((HttpConnection) Connection).IsSecure());
			// Temporary is the inverse of rememberMe, the same flag that also picks the
			// persistent cookie below.
			GetSessionState().SetTemporary(!rememberMe);

			// save the login-tag
			GetSessionState()["__authtag"] = newSession;

			// user-session is ready
			UserSession = newSession;

			// save the session-cookie
			if (rememberMe)
				GetSessionState().AddPersistentCookie(UserSession.Site.HTTPConfiguration.TimeoutHTTP, _response);
			else
				GetSessionState().AddSessionCookie(_response);

			// register session in a site for cleanup when this connection gets closed
			((HttpConnection) Connection).RegisterSession(this);
		}

		public void Disconnect()
		{
			// There is no cookie to expire until Login or SetSessionState has supplied session
			// state.
			if (GetSessionState() != null)
			{
				GetSessionState().ExpireSessionCookie(HttpResponse);
			}
		}
	}
}
