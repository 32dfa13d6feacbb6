/*
 * Serves HTTP and HTTPS requests that arrive on one accepted socket and ties each request to
 * anonymous or logged-in user sessions. The constructor wraps the socket in a SecureSocket, using
 * TLS only when secure is set, and creates two anonymous sessions. Initialize registers the basic
 * authenticator, the file handlers and the request filters, and Open builds the HttpServerContext
 * whose RequestReceived event drives every request. A request passes restriction and
 * connection-limit checks, a cookie lookup of a stored HTTP session, the processor chain,
 * authentication, form decoding and then the handler chain. Transport byte events throttle
 * transfers by the current user's upload and download limits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using EnterpriseDT.Mentalis.Security.Ssl;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Http;
using EnterpriseDT.Net.FtpServer.Utility;
using EnterpriseDT.Util;
using EnterpriseDT.Util.Debug;
using App.Web.FileHandling;
using Authenticators;
using BandwidthControl;
using BasicAuthentication;
using BindingTemplates;
using JsonRpcForms;
using ClientConnections;
using App.Filters;
using FileHttpPut;
using FileServer.Handlers;
using UrlEncodedForms;
using Http.Handlers;
using HttpSessions;
using Processing;
using RequestPipelines;
using Requests;
using HttpResponses;
using MultipartForms;
using ServerContexts;
using ServerCore;
using App.Logout;
using Sockets;
using SocketStreams;
using StateEvents;
using Transports;
using UserSessions;
using Users;

namespace Http.Connections
{
    /// <summary>
    /// Represents a HTTP client connection.
    /// </summary>
    internal class HttpConnection : ConnectionBase
    {
        /// <summary>
        /// One logger is shared by every connection instance because the field is static.
        /// </summary>
        static private readonly Logger logger =
            Logger.GetLogger("HTTPConnection");

        /// <summary>
        /// Name of session cookie variable.
        /// </summary>
        internal static string SessionCookieName = "__cftp_sessid_http";
        /// <summary>
        /// Favicon file name.
        /// </summary>
        internal static string FaviconPath = "favicon.ico";
        /// <summary>
        /// Referer HTTP header.
        /// </summary>
        internal static string RefererHeader = "Referer";

        /// <summary>
        /// Filters are added in Initialize and run when DecodeFormData passes this pipeline to
        /// ProcessPost.
        /// </summary>
        private RequestPipeline requestPipeline = new RequestPipeline();
        /// <summary>
        /// ProcessRequest tries these handlers in list order. The loop stops at the first handler
        /// that processes the request unless that handler reports itself as a fallback.
        /// </summary>
        private readonly List<MappedPathHandler> handlerChain =
            new List<MappedPathHandler>();
        /// <summary>
        /// HandleRequest runs these processors before ProcessRequest. The first one that returns
        /// true ends the request after the site headers are added.
        /// </summary>
        private readonly List<IProcessor> processorChain =
            new List<IProcessor>();
        /// <summary>
        /// The list is locked whenever it is iterated. Entry 0 is the default used for challenges
        /// when no specific scheme applies.
        /// </summary>
        private readonly List<IAuthenticator> authenticators =
            new List<IAuthenticator>();

        /// <summary>
        /// Realm text that GetRealm returns unless the site hides its product version.
        /// </summary>
        private readonly string prodIdent = "CompleteFTP Server";
        /// <summary>
        /// Every read and write goes through this socket, so its Protocol decides IsSecure and its
        /// byte events drive bandwidth throttling.
        /// </summary>
        protected SecureSocket Transport;
        /// <summary>
        /// Created in Open. Close disconnects it only when it is non-null.
        /// </summary>
        private HttpServerContext httpContext;
        /// <summary>
        /// Anonymous session kept for the whole connection. Its idle timer runs only between
        /// requests. It is also the identity impersonated when checking whether a path needs login,
        /// and it is the session handed to SessionAttachFilter.
        /// </summary>
        private HttpUserSession initSession;
        /// <summary>
        /// Lock object for this connection instance.
        /// </summary>
        private object syncRoot = new object();
        /// <summary>
        /// Set once by Close, so later Close calls return early. IsClosed reports it.
        /// </summary>
        private bool disconnected;
        /// <summary>
        /// Passed by ref to BandwidthLimiter.SleepWhile from both byte handlers, so upload and
        /// download throttling share this one flag.
        /// </summary>
        private bool errorThrottlingRequest;
        /// <summary>
        /// One renderer serves all error pages of the connection, and each render overwrites the
        /// placeholder values set by the previous one.
        /// </summary>
        private TemplateRenderer errorRenderer;

        /// <summary>
        /// Convenience overload that always builds a plain, non-TLS connection by passing false for
        /// secure.
        /// </summary>
        internal HttpConnection(EnterpriseDT.Net.FtpServer.Core.Site site, ConnectionContext parent,
            Socket sock, bool helper, ILogTag tag) :
            this(site, parent, sock, false, helper, tag)
        {
        }

        /// <summary>
        /// Creates a new instance of the HttpConnection class.
        /// </summary>
        /// <param name="site">The site to which this client belongs.</param>
        /// <param name="parent">The parent connection.</param>
        /// <param name="sock">The socket with which to initialize the connection.</param>
        /// <param name="secure">Enable SSL/TLS</param>
        /// <param name="helper">Flag passed on to the base connection</param>
        /// <param name="tag">The log tag for this connection.</param>
        internal HttpConnection(EnterpriseDT.Net.FtpServer.Core.Site site, ConnectionContext parent,
            Socket sock, bool secure, bool helper,
            ILogTag tag)
            : base(site, parent, helper, tag)
        {
            // Either branch below assigns a context, so sp is never null once the if/else
            // completes.
            SslContext sp = null;

            // A secure connection uses the site's FTPS certificate as server identity, the site's
            // HTTP cipher suite list and certificate revocation checking.
            if (secure)
            {
                sp = new SslContext(site.GetServerFactory(),
                    site.FTPConfiguration.GetFtpsCertificate(), ConnectionEnd.Server);
                sp.SetCipherSuites(site.HTTPConfiguration.SSLCipherSuites);
                sp.CheckCertificateRevocation = true;
                // The check uses local time and only raises a trigger. The connection still
                // proceeds with the expired certificate, and the trigger fires again for each new
                // secure connection.
                if (site.FTPConfiguration.GetFtpsCertificate().GetValidUntil() < DateTime.Now)
                    site.Server.TriggerManager.RaiseCertificateExpired(site.Name);
            }
            else
            {
                // With SecureProtocol.None the SecureSocket passes bytes through unencrypted,
                // which makes IsSecure return false and GetProtocolName return HTTP.
                sp = new SslContext(SecureProtocol.None);
            }
            // Host-name resolution for the transport follows the site setting in both the plain
            // and the TLS case.
            sp.ResolveHostName = site.ResolveHostName;
            this.Transport = new SecureSocket(sock, sp,
                (ILogTag)this.LogTag);

            // Endpoints are cached on the base connection because RemoteSocketAddress is later
            // used for auto-ban registration after login failures.
            this.LocalSocketAddress = (IPEndPoint)this.Transport.LocalEndPoint;
            this.RemoteSocketAddress = (IPEndPoint)this.Transport.RemoteEndPoint;

            // These handlers sleep inside the transfer callback, and that delay is what enforces
            // per-user bandwidth limits.
            this.Transport.OnBytesReceived += new SocketTransferEventDelegate(
                OnBytesReceived);
            this.Transport.OnBytesSent += new SocketTransferEventDelegate(
                OnBytesSent);
            // Two distinct anonymous sessions are created. initSession stays fixed, while Session
            // is replaced on login and after each authenticated request.
            this.initSession = GetNewFTPConnection(site, this.Transport);
            this.Session = GetNewFTPConnection(site, this.Transport);

            // Cookie handling is registered before session tracking, so it runs first for every
            // request.
            processorChain.Add(new CookieSessionHandler());
            processorChain.Add(new SessionTrackingHandler());

            // Section processing is turned off, so only the %Name% placeholder values are
            // substituted into the error template.
            errorRenderer = new TemplateRenderer();
            errorRenderer.SectionsEnabled = false;
        }

        /// <summary>
        /// Gets the protocol prefix of the connection.
        /// </summary>
        public override string GetProtocolName()
        {
            // The result follows the transport protocol chosen in the constructor, not the port.
            if (IsSecure())
                return "HTTPS";
            else
                return "HTTP";
        }

        /// <summary>
        /// Compares the transport's negotiated protocol with None, so it stays valid even after
        /// Session is replaced.
        /// </summary>
        internal bool IsSecure()
        {
            return Transport.Protocol != SecureProtocol.None;
        }

        internal override bool IsClosed()
        {
            return disconnected;
        }

        /// <summary>
        /// The name of the session cookie.
        /// </summary>
        public string GetSessionCookieName()
        {
            // HTTP and HTTPS use different cookie names, so a session cookie issued over one
            // scheme is not looked up on the other.
            return BuildCookieName(IsSecure());
        }

        /// <summary>
        /// Sets up the chains that Open's request handling relies on. The basic authenticator
        /// checks credentials through OnUserValidationNeededUs and decides whether a request needs
        /// login through OnCanUserVisitHttpFS.
        /// </summary>
        internal override void Initialize()
        {
            BasicAuthenticator defaultAuth = new BasicAuthenticator(
                new AuthenticationHandler(OnUserValidationNeededUs),
                new RequestHandler(OnCanUserVisitHttpFS));
            authenticators.Add(defaultAuth);

            // Both handlers are mapped at the root. The static file handler is tried before the
            // PUT module.
            handlerChain.Add(
                new StaticFileHandler("/", "/"));
            handlerChain.Add(
                new PutFileModule("/", "/"));

            // Filters run in the order added: form decoding first, then session attach, then
            // response headers.
            requestPipeline.AddFilter(
                new FormDataDecoder());
            requestPipeline.AddFilter(
                new SessionAttachFilter(initSession));
            requestPipeline.AddFilter(
                new ResponseHeaderFilter());
        }

        /// <summary>
        /// Creates the HTTP context and starts idle tracking. Any failure closes the connection
        /// before the exception reaches the caller.
        /// </summary>
        internal override void Open()
        {
            try
            {
                // The context is tagged with the current Session's log tag, which RefreshSession
                // later replaces.
                this.httpContext = GetNewHttpContext(this.Transport,
                    this.Site, this.Session.LogTag);

                if (this.httpContext == null)
                    Close();

                // The idle timer runs until the first request arrives, when OnRequestReceived
                // stops it.
                this.initSession.StartIdleTimer();
            }
            catch (ObjectDisposedException)
            {
                // Reaching here means the socket was disposed during context setup. The exception
                // is rethrown after Close so the caller still sees it.
                logger.Debug("Socket abruptly closed. Could not create context");
                Close();
                throw;
            }
            catch (Exception e)
            {
                // Other setup failures are logged with the exception before the connection is
                // closed.
                logger.Error(
                    "Failed to create and start context: " + e.Message, e);
                Close();
                throw e;
            }
        }

        /// <summary>
        /// Wraps the secure socket in a buffered SocketStream and builds the server context over
        /// it. No client certificate is passed, and SSL status is taken from the socket's
        /// negotiated protocol.
        /// </summary>
        private HttpServerContext GetNewHttpContext(
            SecureSocket stream, EnterpriseDT.Net.FtpServer.Core.Site site,
            ILogTag tag)
        {
            SocketStream bufStream = new SocketStream(stream, true);
            IPEndPoint recEp = (IPEndPoint)stream.RemoteEndPoint;
            bool isSSL = stream.Protocol != SecureProtocol.None;
            ClientCertificate clientCert = null;

            HttpServerContext httpCtx = new HttpServerContext(this, isSSL,
                recEp, bufStream, clientCert, 16384, stream,
                site, tag);

            // These events are how the context drives this connection: each parsed request calls
            // OnRequestReceived, and a disconnect calls Close.
            httpCtx.RequestReceived += OnRequestReceived;
            httpCtx.Disconnected += OnContextDisconnected;
            // Keep-alive makes the context keep reading further requests on the same socket.
            httpCtx.KeepAlive = true;

            // The remote address and port are also stored as strings, which are derived from the
            // same endpoint passed to the constructor.
            httpCtx.Init(bufStream, (IPEndPoint)stream.LocalEndPoint);
            httpCtx.Secure = isSSL;
            httpCtx.RemotePort = recEp.Port.ToString();
            httpCtx.RemoteIP = recEp.Address.ToString();
            // The context prepares its initial response before it is returned for use.
            httpCtx.CreateResponse();

            return httpCtx;
        }

        /// <summary>
        /// Swaps in a fresh anonymous session and moves the context and the thread's log tag to
        /// that session. A disposed socket leaves Session null, which the byte handlers check for
        /// before throttling.
        /// </summary>
        internal void RefreshSession()
        {
            try
            {
                Session = GetNewFTPConnection(Site, Transport);
                httpContext.SetTag(Session.LogTag);
                Logger.ClearTag();
                Logger.SetTag(Session.LogTag);
            }
            catch (ObjectDisposedException)
            {
                Session = null;
            }
        }

        /// <summary>
        /// Idempotent: the disconnected flag makes repeat calls return after only the debug log
        /// line.
        /// </summary>
        internal override void Close()
        {
            logger.Debug("Closing connection");

            if (this.disconnected)
                return;
            this.disconnected = true;

            // The connection is removed from the server before the socket is closed.
            this.Server.RemoveConnection(this);

            try
            {
                // The transport closes first and the context is then told the disconnect ended
                // normally. Any exception is only logged, so Close never throws from this block.
                this.Transport.Close();
                if (this.httpContext != null)
                    this.httpContext.InternalDisconnect(
                        SocketError.Success);
            }
            catch (Exception e)
            {
                logger.Warn("Error calling Socket.Close()", e);
            }
        }

        /// <summary>
        /// Gets the name of the session cookie.
        /// </summary>
        /// <param name="isSecureConnection">If this is a secure connection</param>
        /// <returns>The cookie name</returns>
        public static string BuildCookieName(bool isSecureConnection)
        {
            // Appends "s" for secure connections, so each scheme gets its own cookie name: the
            // HTTPS name is the HTTP name followed by "s".
            return SessionCookieName + (isSecureConnection ? "s" : "");
        }

        /// <summary>
        /// Creates a new anonymous session that represents the connection from
        /// which a user connects.
        /// </summary>
        /// <param name="site">The site to which the connection belongs.</param>
        /// <param name="transport">The underlying transport.</param>
        /// <returns>A new session that represents the connection from
        /// which a user accesses the Web Interface.</returns>
        private HttpUserSession GetNewFTPConnection(EnterpriseDT.Net.FtpServer.Core.Site site,
            SecureSocket transport)
        {
            // Builds an anonymous session for the site, with the user name set to "anonymous".
            HttpUserSession connection = new HttpUserSession(site, this);
            connection.User = site.UserManager.GetAnonymousUser(site);
            connection.UserName = "anonymous";

            try
            {
                // ObjectDisposedException is rethrown so that Open and RefreshSession can handle a
                // closed socket. Any other endpoint failure is logged and leaves the endpoints
                // unset.
                connection.LocalEndPoint =
                    (IPEndPoint)this.Transport.LocalEndPoint;
                connection.RemoteEndPoint =
                    (IPEndPoint)this.Transport.RemoteEndPoint;
            }
            catch (ObjectDisposedException)
            {
                throw;
            }
            catch (Exception e)
            {
                logger.Debug(
                    "Failed to retrieve socket endpoints: " + e.Message);
            }

            return connection;
        }

        /// <summary>
        /// Returns true when the request must be authenticated. Paths are URL-decoded first, so
        /// "/a%20b" is checked as "/a b", and any path ending with the favicon name is always
        /// exempt.
        /// </summary>
        private bool OnCanUserVisitHttpFS(ConnectionState2 request,
            WebAppContext context)
        {
            string path = System.Web.HttpUtility.UrlDecode(request.Url.AbsolutePath);
            if (path.EndsWith(FaviconPath))
                return false;

            // The web app rule is checked while impersonating the connection's fixed anonymous
            // session, whoever the current Session is.
            using (initSession.Impersonate())
            {
                bool requiresAuth = context.WebApp.RequiresAuthentication(path);
                if (!requiresAuth)
                    return false;

                // A Referer header that cannot be parsed as a URI is logged and the request is
                // treated as requiring authentication.
                Uri referer;
                if (requiresAuth && request.Headers[RefererHeader] != null)
                {
                    try
                    {
                        referer = new Uri(request.Headers[RefererHeader]);
                        if (referer.Host == request.Url.Host)
                        {
                            path = System.Web.HttpUtility.UrlDecode(referer.AbsolutePath);
                            return requiresAuth || context.WebApp.RequiresAuthentication(path);
                        }
                    }
                    catch (Exception e)
                    {
                        logger.Debug("Anonymous could not view {0}: {1}",
                            request.Headers[RefererHeader], e.Message);
                        return true;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Basic-auth callback. authData receives the logged-in HttpUserSession, or null when login
        /// fails, and the password is left unchanged.
        /// </summary>
        private void OnUserValidationNeededUs(string scheme,
            string loginString, ref string password,
            out object authData)
        {
            authData = LoginUser(loginString, password);
        }

        /// <summary>
        /// Login without a permission-override account.
        /// </summary>
        internal HttpUserSession LoginUser(string loginString,
            string password)
        {
            return LoginWithContext(loginString, password, null);
        }

        /// <summary>
        /// Looks up the user, checks IsUserPermitted, then fills and authenticates the current
        /// Session. The result is that Session on success, and null when the user is missing,
        /// refused or fails authentication.
        /// </summary>
        internal HttpUserSession LoginWithContext(string loginString,
            string password, FtpUser account)
        {
            HttpUserSession authContext = null;
            FtpUser user =
                Site.UserManager.GetUser(Site, Session, loginString);
            if (user == null)
            {
                logger.Warn("User {0} not found", loginString);
            }
            else if (IsUserPermitted(user))
            {
                try
                {
                    try
                    {
                        // User and name are set on the shared Session before Authenticate runs,
                        // because authentication works on that session.
                        Session.User = user;
                        Session.UserName = loginString;
                        ((HttpUserSession)Session).SetPermissionOverride(account);
                        Session.Authenticate(password);
                        Session.SetLoggedIn(true);

                        authContext = (HttpUserSession)Session;
                    }
                    catch (Exception e)
                    {
                        // Authentication errors are caught here and reported to the trigger
                        // manager, so the caller only sees a null result.
                        Site.Server.TriggerManager.RaiseLogInWithException(Session, e);
                        logger.Warn("Authentication failed for user {0}", e, loginString);
                    }
                }
                finally
                {
                    ((HttpUserSession)Session).SetPermissionOverride(null);
                }
            }

            // Missing, refused and failed users all count as failed logins below.
            if (authContext != null)
            {
                this.Site.GetMonitor().Increment(
                    MonitorCounter.Logins, MonitorProtocol.HTTP);
            }
            else
            {
                this.Site.GetMonitor().Increment(
                    MonitorCounter.FailedLogins, MonitorProtocol.HTTP);

                // When auto-ban is on and RegisterFailure reports a ban for this remote address,
                // the connection is closed and null is returned at once.
                if (this.Site.AutoBanner.IsEnabled() &&
                    this.Site.AutoBanner.RegisterFailure(
                        this.RemoteSocketAddress.Address))
                {
                    this.Site.GetMonitor().Increment(
                        MonitorCounter.AutoBanBlocks, MonitorProtocol.HTTP);
                    logger.Warn(
                        "IP address {0} banned - disconnecting",
                        RemoteSocketAddress.Address.ToString());
                    Close();
                    return null;
                }
            }

            return authContext;
        }

        /// <summary>
        /// Runs the request pipeline over the body and converts errors to HTTP errors. Permission
        /// and invalid-path errors become 401, which ProcessRequest turns into a login challenge
        /// for anonymous users. Everything else becomes an internal server error, except that
        /// HttpException passes through unchanged.
        /// </summary>
        protected virtual void DecodeFormData(ConnectionState2 request, WebAppContext context)
        {
            try
            {
                request.ProcessPost(context, requestPipeline);
            }
            catch (EnterpriseDT.Net.FtpServer.FileSystem.VirtualFilePermissionException e)
            {
                throw new HttpException(
                    System.Net.HttpStatusCode.Unauthorized, e.Message, e);
            }
            catch (EnterpriseDT.Net.FtpServer.FileSystem.InvalidVirtualPathException e)
            {
                throw new HttpException(System.Net.HttpStatusCode.Unauthorized,
                    e.Message, e);
            }
            catch (EnterpriseDT.Net.FtpServer.FileSystem.InvalidOperationException e)
            {
                throw new InternalServerException("Failed to decode form data",
                    e);
            }
            catch (InvalidDataException e)
            {
                throw new InternalServerException("Form contains invalid format", e);
            }
            catch (HttpException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new InternalServerException(e.Message, e);
            }
        }

        /// <summary>
        /// Writes an HTML error page with the given status and detail message. ProcessRequest uses
        /// it for the 404 sent when no handler served the request.
        /// </summary>
        protected virtual void OnUploadFileAction(ConnectionState2 request,
            HttpResponse response, System.Net.HttpStatusCode statusCode,
            string message)
        {
            response.StatusDescription = "Internal server error";
            response.StatusCode = statusCode;
            response.ResponseContentType = "text/html";

            RenderUploadExceptionErrorPage(response.OutputStream,
                request.BasePath, "Internal server error", statusCode, message);
        }

        /// <summary>
        /// The status description is the exception's type name, so a BadRequestException produces
        /// the description "BadRequestException".
        /// </summary>
        protected virtual void OnUploadFileAction(ConnectionState2 request,
            HttpResponse response, HttpException e)
        {
            response.StatusDescription = e.GetType().Name;
            response.StatusCode = e.HttpStatusCode;
            response.ResponseContentType = "text/html";

            RenderUploadExceptionErrorPage(response.OutputStream,
                request.BasePath, e.Message, e.HttpStatusCode, null);
        }

        /// <summary>
        /// Fills the error template placeholders and writes the rendered page to the response
        /// stream.
        /// </summary>
        private void RenderUploadExceptionErrorPage(Stream stream,
            string basePath, string message,
            System.Net.HttpStatusCode statusCode, string errorDetails)
        {
            errorRenderer.SetValue("%ErrorCode%", (int)statusCode);
            errorRenderer.SetValue("%ErrorName%",
                PrettyName.GetPrettyName(statusCode.ToString()));
            errorRenderer.SetValue("%ErrorMessage%", message);

            // Only logged-in users get a home path, made relative to the user root with a trailing
            // separator. Anonymous users get an empty string.
            string folderPath = "";
            if (!Session.IsAnonymous)
            {
                folderPath = Session.GetUserRootRelativePath(Session.FullHomePath);
                folderPath = PathUtil.EnsureTrailingSeparator(folderPath);
            }

            errorRenderer.SetValue("%UserHomePath%", folderPath);
            errorRenderer.SetValue("%FolderPath%", basePath);
            errorRenderer.SetValue("%FolderName%", PathUtil.GetFileName(basePath));
            errorRenderer.SetValue("%TimeZoneName%", System.TimeZone.CurrentTimeZone.StandardName);
            // Only whole hours of the offset are used, so an offset of +5:30 renders as 5.
            errorRenderer.SetValue("%TimeZoneOffset%", System.TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).Hours);

            // The writer is flushed but not disposed, which leaves the response output stream open
            // for the rest of the response.
            StreamWriter responseStream = new StreamWriter(stream);
            responseStream.Write(errorRenderer.Render(null,
                Session.Site.HTTPConfiguration.GetHtmlErrorTemplate()));
            responseStream.Flush();
        }

        /// <summary>
        /// Hides the product identity in the authentication realm when the site is configured to
        /// hide its version.
        /// </summary>
        protected virtual string GetRealm(ConnectionState2 request)
        {
            if (Session.Site.HTTPConfiguration.HideProductVersion)
                return "Server";
            return prodIdent;
        }

        /// <summary>
        /// Runs authentication, form decoding and the handler chain for one request inside a
        /// per-request WebAppContext. HTTP errors are turned into login challenges or error pages,
        /// and a 404 is sent when nothing served the request.
        /// </summary>
        protected virtual void ProcessRequest(HttpServerContext connection,
            ConnectionState2 request, HttpResponse response, HttpSession session,
            bool processBody)
        {
            string path = request.Url.AbsolutePath;
            logger.Debug("Processing request {0}", path);

            bool fileFound = false;

            using (WebAppContext callbackContext = new WebAppContext())
            {
                callbackContext.Connection = this;
                callbackContext.HttpRequest = request;
                callbackContext.HttpResponse = response;
                callbackContext.SetSessionState(session);

                try
                {
                    // The web app extension is resolved for the current user and URL path, and
                    // authentication relies on it to decide whether login is needed.
                    callbackContext.UserSession = (HttpUserSession)Session;
                    callbackContext.WebApp = Site.HTTPConfiguration.GetWebAppExtension(
                        callbackContext, request.Url.AbsolutePath);

                    // TryAuthenticate may replace Session after a successful login. In that case
                    // the context is rebound and the web app is resolved again for the new user.
                    if (TryAuthenticate(request, response, callbackContext))
                    {
                        if ((object)callbackContext.UserSession != (object)Session)
                        {
                            callbackContext.UserSession = (HttpUserSession)Session;
                            callbackContext.WebApp = Site.HTTPConfiguration.GetWebAppExtension(
                                callbackContext, request.Url.AbsolutePath);
                        }

                        // Requests that pass authentication are marked keep-alive.
                        request.KeepAlive = true;

                        // Refresh session cookie duration
                        if (callbackContext.GetSessionState().IsAuthenticated)
                        {
                            session.AddPersistentCookie(
                                Site.HTTPConfiguration.TimeoutHTTP, response);
                        }

                        // Returning here leaves the method before the not-found check, so an
                        // authentication-only pass never produces a 404 page.
                        if (!processBody)
                        {
                            logger.Debug("Authenticating only");
                            return;
                        }

                        // A fresh web app response is attached before handlers run.
                        callbackContext.SetWebAppResponse(new WebAppResponse());

                        logger.Debug("Decoding body");

                        // decode post
                        DecodeFormData(request, callbackContext);

                        // A fallback handler that succeeds lets later handlers run too, and any
                        // successful handler marks the resource as found.
                        foreach (MappedPathHandler handler in handlerChain)
                        {
                            if (handler.Process(request, response, callbackContext))
                            {
                                fileFound = true;
                                if (!handler.IsFallback())
                                    break;
                            }
                        }
                    }
                }
                catch (HttpException e)
                {
                    // Once headers are sent the status cannot change, so the exception is rethrown
                    // to HandleRequest, which disconnects.
                    if (response.HeadersSent)
                        throw e;

                    // A 401 for an anonymous session becomes a challenge from the first registered
                    // authenticator. Other HTTP errors produce an error page.
                    if (e.HttpStatusCode == System.Net.HttpStatusCode.Unauthorized &&
                        Session.IsAnonymous)
                    {
                        IAuthenticator authenticator;
                        lock (authenticators)
                        {
                            authenticator = authenticators.Count > 0
                                ? authenticators[0] : null;
                        }
                        if (authenticator != null)
                            RequireAuthentication(authenticator, request, response);
                    }
                    else
                    {
                        logger.Error(e);
                        OnUploadFileAction(request, response, e);
                    }
                }

                // Example: a GET that no handler claims leaves the status at 200 and fileFound
                // false, so a 404 page naming the URL is written.
                if (!fileFound &&
                    response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    OnUploadFileAction(request, response, System.Net.HttpStatusCode.NotFound,
                        "Resource not found: " + request.Url);
                }

                // Site-configured headers are added only while headers can still be changed.
                if (!response.HeadersSent)
                    response.AddHeaders(Site.HTTPConfiguration.GetHttpHeaders());

                logger.Debug("Request {0} processed", path);
            }
        }

        /// <summary>
        /// Persists the context's HTTP session in the site session manager so later requests can
        /// find it by cookie.
        /// </summary>
        internal void RegisterSession(WebAppContext context)
        {
            Site.HttpSessionManager.SaveSession(context.GetSessionState());
        }

        protected virtual void OnContextClosed(HttpServerContext context, SocketError error)
        {
        }

        /// <summary>
        /// Authenticates the request by invoking any registered authenticators.
        /// </summary>
        /// <returns>True to continue processing of request false to stop</returns>
        protected virtual bool TryAuthenticate(ConnectionState2 request,
            HttpResponse response, WebAppContext callbackContext)
        {
            // With no authenticators registered every request is allowed.
            if (authenticators.Count > 0)
            {
                // A session whose state holds "__authtag" has already logged in, so its requests
                // pass without rechecking credentials.
                if (callbackContext.GetSessionState() != null &&
                    callbackContext.GetSessionState()["__authtag"] != null)
                    return true;

                bool isAuthenticating = false;
                object authResponse = null;

                // read the request's authentication header
                if (request.Headers["authorization"] != null &&
                    callbackContext.GetSessionState() != null)
                {
                    // Records that credentials were offered, so a failed attempt still triggers a
                    // challenge below.
                    isAuthenticating = true;

                    // The scheme is the text before the first space, lowercased, so "Basic abc"
                    // selects the authenticator named "basic". A header without any space is
                    // rejected as a bad request.
                    string authHeader = request.Headers["authorization"];
                    int firstSpace = authHeader.IndexOf(' ');
                    if (firstSpace == -1)
                        throw new BadRequestException(
                            "Invalid authorization header");

                    string scheme = authHeader.Substring(
                        0, firstSpace).ToLower();

                    // find the authorization handler for the current scheme
                    IAuthenticator authenticator = null;
                    // The first authenticator whose name matches the scheme is used. An unknown
                    // scheme leaves authResponse null.
                    lock (authenticators)
                    {
                        foreach (IAuthenticator auth in authenticators)
                        {
                            if (auth.Name == scheme)
                            {
                                authenticator = auth;
                                break;
                            }
                        }
                    }

                    if (authenticator != null)
                    {
                        // For the basic authenticator, a non-null result comes from
                        // OnUserValidationNeededUs and is the logged-in HttpUserSession.
                        authResponse = authenticator.Authenticate(
                            authHeader, GetRealm(request),
                            request.HttpMethod, new object[0]);

                        if (authResponse != null)
                        {
                            // authentication is successfull
                            callbackContext.GetSessionState()["__authtag"] = authResponse;

                            // The stored tag and Session become the logged-in session, a
                            // persistent cookie is added for non-anonymous users, and the HTTP
                            // session is saved so later requests find it by cookie.
                            Session = (HttpUserSession)authResponse;
                            if (!Session.IsAnonymous)
                                callbackContext.GetSessionState().AddPersistentCookie(
                                    Site.HTTPConfiguration.TimeoutHTTP,
                                    response);
                            RegisterSession(callbackContext);
                        }
                    }
                }

                // we didn't (necessarily) authenticate but we can check if
                // the request requires authentication
                if (authResponse == null)
                {
                    // When no login succeeded, the first authenticator that reports the request
                    // needs login issues the challenge. Otherwise a failed credential attempt is
                    // challenged by the default authenticator.
                    lock (authenticators)
                    {
                        foreach (IAuthenticator authenticator in authenticators)
                        {
                            if (authenticator.NeedsAuthentication(
                                    request, callbackContext))
                            {
                                RequireAuthentication(authenticator, request, response);

                                return false;
                            }
                        }

                        if (isAuthenticating && authenticators.Count > 0)
                        {
                            RequireAuthentication(authenticators[0], request, response);
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Perform authentication
        /// </summary>
        /// <param name="authenticator"></param>
        /// <param name="request"></param>
        /// <param name="response"></param>
        protected virtual void RequireAuthentication(IAuthenticator authenticator, ConnectionState2 request,
                                              HttpResponse response)
        {
            // When HTTP basic auth is disabled, the client is redirected to the login page with
            // the original path and query URL-encoded. For example, "/a b?x=1" becomes
            // "redirect=%2fa+b%3fx%3d1".
            if (!Site.HTTPConfiguration.IsHttpBasicAuthEnabled())
            {
                logger.Debug("Redirecting to login");
                response.Redirect(Site.HTTPConfiguration.GetLoginPath() + "/?redirect="
                    + System.Web.HttpUtility.UrlEncode(request.Url.PathAndQuery));
                return;
            }

            // Otherwise a 401 is sent with the authenticator's WWW-Authenticate header and a short
            // HTML body.
            string authHeader = authenticator.GetAuthenticationHeader(
                GetRealm(request), new object[0]);
            response.AddHeader("WWW-Authenticate", authHeader);

            response.AddHeader("Content-Type", "text/html");
            response.StatusDescription = "Authentication required.";
            response.StatusCode = HttpStatusCode.Unauthorized;
            // Flushed but not disposed, so the response output stream stays open.
            StreamWriter writer = new StreamWriter(response.OutputStream);
            writer.WriteLine("<html><head>");
            writer.WriteLine("<title>Access Denied</title>");
            writer.WriteLine("</head><body>");
            writer.WriteLine("<h1>Access Denied</h1>");
            writer.WriteLine("<p>Access to URL is for authorized users only.</p>");
            writer.WriteLine("</body></html>");
            writer.Flush();
        }

        /// <summary>
        /// Entry point for each request parsed by the context. The idle timer is stopped while the
        /// request runs and restarted only when the request completes normally.
        /// </summary>
        private void OnRequestReceived(object sender, StateChangedEventArgs e)
        {
            initSession.StopIdleTimer();

            HttpServerContext context = (HttpServerContext)sender;
            ConnectionState2 request = e.GetState();

            // In restricted mode, non-local clients get 503 and the connection is closed unless
            // remote admin is allowed. The message names developer mode when that mode is active.
            if (Site.Server.IsRestrictedMode && !Site.AllowRemoteAdmin() &&
                !LocalAddress.IsAddressLocal(request.RemoteEndPoint.Address,
                    Site.Server.GetNetworkInfo().MachineIPAddresses))
            {
                ServerMode mode = Site.Server.Mode();
                string message = "Server in Restricted Mode - local connections only";
                if (mode == ServerMode.DeveloperMode)
                    message = "Server in Developer Mode - local connections only";
                logger.Warn(message);
                context.SendErrorResponse(request.ResponseStream,
                    HttpStatusCode.ServiceUnavailable,
                    HttpStatusCode.ServiceUnavailable.ToString(), message, "text/plain");
                Close();
                return;
            }

            // The check uses greater-than: with a limit of 10, a count of 11 is rejected and a
            // count of 10 is served. A limit of 0 disables the check.
            if (Site.Configuration.MaxConnections > 0 &&
                Site.HttpConnectionCount > Site.Configuration.MaxConnections)
            {
                logger.Warn("Maximum site connections (HTTP) exceeded - {0} allowed",
                    (Exception)null, Site.Configuration.MaxConnections);
                context.SendErrorResponse(request.ResponseStream,
                    HttpStatusCode.ServiceUnavailable,
                    HttpStatusCode.ServiceUnavailable.ToString(), "Too many connections", "text/plain");
                Close();
                return;
            }

            // The context's closed flag is passed as processBody, which decides whether
            // ProcessRequest goes past authentication.
            HandleRequest(context, request, e.GetIsClosed());

            initSession.StartIdleTimer();
        }

        /// <summary>
        /// A disconnect reported by the context closes the whole connection.
        /// </summary>
        private void OnContextDisconnected(object sender, DisconnectedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Restores an HTTP session from the cookie, runs the processors and then ProcessRequest.
        /// The response is disposed when the request ends.
        /// </summary>
        private void HandleRequest(HttpServerContext context, ConnectionState2 request,
            bool processBody)
        {
            using (HttpResponse response = request.CreateResponse(context))
            {
                RequestCookies cookies;
                HttpSession session;
                string sessionId;
                HttpUserSession userSession, newSession;
                try
                {
                    try
                    {
                        // A request without a Cookie header gets an empty cookie set, so later
                        // lookups return null instead of failing.
                        cookies = request.Headers["cookie"] != null
                            ? new RequestCookies(request.Headers["cookie"])
                            : new RequestCookies(string.Empty);
                        request.Cookies = cookies;

                        session = null;
                        if (cookies[GetSessionCookieName()] != null)
                        {
                            sessionId = cookies[GetSessionCookieName()].Value;
                            logger.Debug("Looking for session");
                            // A session id longer than 40 characters is abandoned instead of
                            // looked up, and the request then gets a new session.
                            if (sessionId.Length > 40)
                            {
                                logger.Warn("Session cookie is invalid");
                                Site.HttpSessionManager.AbandonSession(sessionId);
                            }
                            else
                            {
                                session = Site.HttpSessionManager.FindSession(sessionId);
                                if (session == null)
                                    logger.Debug("HTTP session not found");
                            }

                            // A cookie that matched no session is removed from the request, so
                            // later code does not see the stale id.
                            if (session == null)
                            {
                                cookies.Remove(GetSessionCookieName());
                            }
                            else
                            {
                                // A stored login replaces Session only if the user still passes
                                // IsUserPermitted. A disabled user keeps the HTTP session but
                                // stays anonymous.
                                userSession = (HttpUserSession)session["__authtag"];
                                if (userSession != null)
                                {
                                    if (userSession.User != null)
                                    {
                                        if (IsUserPermitted(userSession.User))
                                        {
                                            logger.Debug("User session for {0} found",
                                                userSession.User.UserName);
                                            Session = userSession;
                                        }
                                        else
                                        {
                                            logger.Debug("User session for {0} found, but user has been disabled",
                                                userSession.User.UserName);
                                        }
                                    }
                                    else
                                    {
                                        logger.Debug("User session found, but user is null");
                                    }
                                }
                                else
                                {
                                    logger.Debug("User session not found");
                                }
                            }
                        }
                        else
                        {
                            logger.Debug("No session cookie");
                        }

                        // A newly created session is flagged secure when the connection uses TLS.
                        if (session == null)
                        {
                            session = Site.HttpSessionManager.CreateSession();
                            logger.Debug("Created session");
                            session.SetSecure(IsSecure());
                        }

                        // Processors see the current user session and can end the request early.
                        foreach (IProcessor processor in processorChain)
                        {
                            if (processor.Process(request, response, session,
                                    (HttpUserSession)Session))
                            {
                                response.AddHeaders(Site.HTTPConfiguration.GetHttpHeaders());
                                return;
                            }
                        }

                        ProcessRequest(context, request, response, session, processBody);
                    }
                    catch (Exception e)
                    {
                        // Any failure sends a 500 when still possible and then drops the
                        // connection, so keep-alive ends after an unexpected error.
                        logger.Error(e.Message);
                        if (!response.HeadersSent)
                        {
                            try
                            {
                                context.SendError(request.ResponseStream,
                                    HttpStatusCode.InternalServerError, "Internal server error");
                            }
                            catch (Exception ex)
                            {
                                logger.Error("Failed to respond on message with Internal Server Error: "
                                    + ex.Message);
                            }
                        }
                        context.InternalDisconnect(SocketError.NoRecovery);
                    }
                }
                finally
                {
                    // After each non-anonymous request, Session is swapped for a fresh anonymous
                    // one that keeps only the user name. The login survives only in the HTTP
                    // session's "__authtag", which is restored from the cookie on the next
                    // request.
                    if (Session == null || !Session.IsAnonymous)
                    {
                        newSession = GetNewFTPConnection(Site, Transport);
                        newSession.UserName = Session.UserName;
                        Session = newSession;
                    }
                }
            }
        }

        /// <summary>
        /// Checks the refusal rules in a fixed order and logs the first rule that matches. It
        /// returns true only when none of them apply.
        /// </summary>
        private bool IsUserPermitted(FtpUser user)
        {
            string userName = user.UserName;
            if (user.UserID == Site.Configuration.AnonymousUserID &&
                !Site.HTTPConfiguration.IsAnonymousHttpEnabled())
            {
                logger.Warn("Anonymous access not enabled");
            }
            else if (!user.IsAvailableToSite(Site))
            {
                logger.Warn("User {0} found but not available on site {1}",
                    userName, Site.Name);
            }
            else if (Session.Site.IPFilter.GetFilterAction(
                         Session.RemoteEndPoint.Address, user.UserID) == EnterpriseDT.Net.FtpServer.IPFilterAction.Deny)
            {
                logger.Warn("IP address {0} not allowed by filter: {1}",
                    Session.RemoteEndPoint.Address.ToString(), Session.Site.IPFilter.Reason);
            }
            else if (Site.Configuration.MaxConnectionsPerUser > 0 &&
                     Site.CountUserSessions(user.GetKey()) >= Site.Configuration.MaxConnectionsPerUser)
            {
                logger.Warn("Too many connections for user {0} on site {1}",
                    userName, Site.Name);
            }
            else if (!user.Enabled)
            {
                logger.Warn("User {0} disabled", userName);
            }
            else if (Site.UserManager.IsExpired(user))
            {
                logger.Warn("User {0} expired on {1}", userName, user.ExpiryDate);
            }
            else if (!user.HTTPEnabled && !IsSecure())
            {
                logger.Warn("HTTP disabled for user {0}", userName);
            }
            else if (!user.HTTPSEnabled && IsSecure())
            {
                logger.Warn("HTTPS disabled for user {0}", userName);
            }
            else
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Upload throttling: the user's limiter converts the bytes just received into a delay, and
        /// the receiving thread sleeps for it. Without a session, a user or an upload limit,
        /// nothing happens.
        /// </summary>
        private void OnBytesReceived(object sender, int bytesReceived)
        {
            if (Session == null || Session.User == null ||
                !Session.User.HasUploadLimit())
            {
                return;
            }

            int delay = Session.User.GetUploadLimiter().ComputeDelay(bytesReceived);
            BandwidthLimiter.SleepWhile(delay, ref errorThrottlingRequest, true);
        }

        /// <summary>
        /// Download throttling works the same way on bytes sent, using the user's download limiter.
        /// </summary>
        private void OnBytesSent(object sender, int bytesSent)
        {
            if (Session == null || Session.User == null ||
                !Session.User.HasDownloadLimit())
            {
                return;
            }

            int delay = Session.User.GetDownloadLimiter().ComputeDelay(bytesSent);
            BandwidthLimiter.SleepWhile(delay, ref errorThrottlingRequest, true);
        }
    }
}
