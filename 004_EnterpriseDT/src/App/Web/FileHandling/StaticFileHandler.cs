/*
 * Serves HTTP GET, HEAD and POST requests from a user's virtual file system. A web app, and
 * optionally a script, fill in the response first; the handler then sends the stream the web app
 * produced, the mapped file, a directory listing or a redirect. Process drives each request under
 * the user's impersonation and maps file-system failures to HTTP error exceptions. SendFile blocks
 * the request thread while pool threads chain asynchronous reads through OnRead, so the read of
 * the next chunk overlaps the write of the current one. The instance fields bytesTransferred and
 * responseLength are shared by Process, OnRead and DownloadState, and they describe only the
 * transfer in progress.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Web;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Net.FtpServer.Http;
using EnterpriseDT.Util;
using EnterpriseDT.Util.Debug;

namespace App.Web.FileHandling
{
    /// <summary>
    /// Web application that serves files from the virtual file system.
    /// </summary>
    internal class StaticFileHandler : FileServer.Handlers.MappedPathHandler
    {
        /// <summary>
        /// The index (default) file names.
        /// </summary>
        internal static string[] IndexFileNames = new[] {"index.html", "index.htm", "default.htm", "default.html", "index.jss"};

        /// <summary>
        /// The force download request parameter name.
        /// </summary>
        private static string ForceDownloadParam = "forceDownload";

        /// <summary>
        /// Logger for this class.
        /// </summary>
        private static Logger log = Logger.GetLogger("FileModule");

        /// <summary>
        /// Send buffer size.
        /// </summary>
        private static readonly int SendBufferSize = 65536;

        /// <summary>
        /// Send timeout in milliseconds.
        /// </summary>
        private static readonly int SendTimeout = 120000;

        /// <summary>
        /// Whether to send the Last-Modified header.
        /// </summary>
        private readonly bool sendLastModified;

        /// <summary>
        /// Number of bytes of file transferred.
        /// </summary>
        private long bytesTransferred;

        /// <summary>
        /// Length of file being transferred.
        /// </summary>
        private long responseLength = -1;

        /// <summary>
        /// Creates a new instance of StaticFileHandler
        /// </summary>
        /// <param name="name">The name of the web-app.</param>
        /// <param name="path">The web-app base path.</param>
        /// <param name="sendLastModified">Whether Last-Modified header should be sent, for client-side caching</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal StaticFileHandler(string name, string path, bool sendLastModified)
            : base(name, path)
        {
            // Kept for the whole life of the handler; Process reads it to decide whether to add a
            // Last-modified header, which clients can later send back as If-Modified-Since.
            this.sendLastModified = sendLastModified;
        }

        /// <summary>
        /// Creates a new instance of StaticFileHandler
        /// </summary>
        /// <param name="name">The name of the web-app.</param>
        /// <param name="path">The web-app base path.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal StaticFileHandler(string name, string path)
            : this(name, path, false)
        {
        }

        /// <summary>
        /// Processes an HTTP request.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="response">Where the reponse is written.</param>
        /// <param name="context">Context for the request.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Process(Requests.ConnectionState2 request, HttpResponses.HttpResponse response,
                                  ServerCore.WebAppContext context)
        {
            // Returning false instead of throwing means the handler declines the request, so
            // methods other than GET, HEAD and POST are left to whatever processes unhandled
            // requests.
            if (request.GetMethod() != "GET" && request.GetMethod() != "HEAD" && request.GetMethod() != "POST")
                return false;

            // CanHandle comes from the mapped-path base class and decides whether the URI falls
            // under this web app's base path.
            if (!CanHandle(request.GetUri()))
                return false;

            try
            {
                // The URI is turned into a virtual path here, but that path is only a starting
                // point: the web app, an index file or the response handler may replace it further
                // down.
                string virtPath = GetLocalPath(request.GetUri());

                // Every file-system call below, including opening and sending the file, runs
                // inside this impersonation scope, which ends when the using block is disposed.
                using (context.UserSession.Impersonate())
                {
                    DownloadState bt;

                    // The default content type comes from the text after the last dot; for example
                    // "/docs/a.pdf" gives "pdf", and a path with no dot gives null. Steps 150, 187
                    // and 199 can still override it.
                    string ext = GetFileExtension(virtPath);

                    if (ext == null)
                        response.SetContentType(null);
                    else
                        response.SetContentType(context.UserSession.Site.HTTPConfiguration.GetMimeType(ext));

                    // fileStr ends up either as the web app's body stream or as a read stream on
                    // the file, and it must be closed on every path that reaches the send section.
                    Stream fileStr = null;
                    // bt carries the file being downloaded to the default close callback, which
                    // reports the byte count back to that file once the stream has been closed.
                    bt = new DownloadState();
                    bt.owner = this;
                    bt.fileToDownload = null;
                    DateTime lastModified = DateTime.MinValue;
                    // responseLength is an instance field, so it is reset to -1 (unknown) for each
                    // request; -1 makes OnRead read until the stream is exhausted.
                    responseLength = -1;

                    WebAppResponse.StreamCloseDelegate bi = null;
                    // Only the presence of the parameter name is tested, so "?forceDownload" alone
                    // turns a plain view into an attachment download.
                    bool forceDownload = request.QueryString.Contains(ForceDownloadParam);

                    if (context.WebApp == null)
                        throw new ServerErrorException("No web-app to process request.");

                    var req = new WebAppRequest(request);
                    context.GetWebAppResponse().ForceDownload = forceDownload;

                    // The web app runs only when nothing has already put content into the shared
                    // web-app response, so it cannot overwrite a response prepared earlier.
                    if (!context.GetWebAppResponse().HasContent())
                    {
                        context.WebApp.Process(req, context.GetWebAppResponse());
                    }

                    // If trying to serve index file
                    
                    if (context.GetWebAppResponse().DownloadFile != null && context.GetWebAppResponse().DownloadFile.EndsWith("/"))
                    {
                        // Index names are tried in array order and the first one that exists wins.
                        // For example, a folder that holds both "default.htm" and "index.html" is
                        // served "index.html".
                        foreach (string index in IndexFileNames)
                        {
                            // The folder is looked up again on every pass; it resolves the same
                            // DownloadFile each time because DownloadFile only changes just before
                            // the break.
                            var file = context.UserSession.GetTransport().GetFile(context.UserSession, context.GetWebAppResponse().DownloadFile);
                            var indexFile = file.NewChild(context.UserSession, index);

                            if (indexFile.Exists(context.UserSession))
                            {
                                context.GetWebAppResponse().DownloadFile = indexFile.GetFullPath();
                                // The type is forced to HTML whichever index name matched,
                                // including the ".jss" entry.
                                context.GetWebAppResponse().ContentType = Constants.MIME_TYPES["html"];
                                log.Debug("Using index file " + indexFile.GetFullPath());
                                break;
                            }
                        }
                    }

                    // Forced downloads skip script execution so that the file's source is sent
                    // rather than its output; a web app that answered itself names no file.
                    if (!context.GetWebAppResponse().ForceDownload && context.GetWebAppResponse().DownloadFile != null)
                    {
                        // The source file is resolved through the user's transport so that the
                        // script access check sees the same virtual file the user would download.
                        var srcFile = context.UserSession.GetTransport().GetFile(context.UserSession, context.GetWebAppResponse().DownloadFile);

                        // Scripts run only when the bridge allows JavaScript for this session,
                        // file and request path; otherwise the file is sent as ordinary content.
                        if (App.Scripting.FtpJavascriptBridge.IsJavascriptAccessAllowed(context.UserSession, srcFile, context.HttpRequest.GetUri().AbsolutePath))
                        {
                            // Allow JavascriptProcessor to process *any* file!
                            context.JavascriptProcessor.ExecuteScript(req, context.GetWebAppResponse(), srcFile);
                        }
                    }

                    // A redirect set by the web app or by a script takes priority over any body or
                    // download file, and nothing else is sent.
                    if (context.GetWebAppResponse().RedirectUrl != null)
                    {
                        log.Debug("Redirecting because RedirectUrl is set");
                        response.Redirect(context.GetWebAppResponse().RedirectUrl);
                        return true;
                    }

                    // A non-null body stream means the web app or script generated the content
                    // itself, so no file is opened for this response.
                    fileStr = context.GetWebAppResponse().GetBodyStream();

                    // session starts as the user's own session, but the web app's response handler
                    // can replace it, and the file is then resolved and read through that handler.
                    SessionContracts.ISessionContext session = context.UserSession;

                    string name = null;
                    
                    // For generated content, the length, the modification time and the close
                    // callback all come from the web-app response instead of from a file.
                    if (fileStr != null)
                    {
                        lastModified = context.GetWebAppResponse().GetLastWriteTime();
                        responseLength = context.GetWebAppResponse().GetLength();
                        response.SetContentType(context.GetWebAppResponse().ContentType);
                        bi = context.GetWebAppResponse().StreamCloseCallback;
                    }
                    else if (context.GetWebAppResponse().DownloadFile != null)
                    {
                        // The download file named by the web app replaces the path mapped from the
                        // URI.
                        virtPath = context.GetWebAppResponse().DownloadFile;

                        if (context.GetWebAppResponse().GetResponseHandler() != null)
                            session = context.GetWebAppResponse().GetResponseHandler();

                        // This length may be negative; in that case the file's own length is used
                        // after the file has been opened.
                        responseLength = context.GetWebAppResponse().GetLength();

                        if (context.GetWebAppResponse().ContentType != null)
                            response.SetContentType(context.GetWebAppResponse().ContentType);

                        // forceDownload is taken again from the web-app response because the web
                        // app may have changed the flag that step 131 set from the query string.
                        forceDownload = context.GetWebAppResponse().ForceDownload;
                        name = context.GetWebAppResponse().DownloadName;

                        // In a download redirect the client is sent to the file's own URL instead
                        // of receiving the bytes in this response.
                        if (context.GetWebAppResponse().DownloadRedirect)
                        {
                            if (forceDownload)
                            {
                                // The force flag is carried over as a query parameter. For
                                // example, "/files/a.zip" becomes "/files/a.zip?forceDownload",
                                // and "/files/a.zip?v=2" becomes "/files/a.zip?v=2&forceDownload".
                                virtPath += !context.GetWebAppResponse().DownloadFile.Contains("?") ? "?" : "&";
                                virtPath += ForceDownloadParam;
                            }

                            log.Debug("Download redirect");
                            response.Redirect(virtPath);

                            return true;
                        }
                    }
                    else
                    {
                        // Neither a body nor a file was produced, so the request falls through to
                        // the file mapped from the URI.
                        log.Debug("No response returned by webApp {0}", context.WebApp.Name);
                    }

                    if (fileStr != null)
                    {
                        // A name supplied by the web app is preferred; otherwise the attachment is
                        // named after the last segment of the virtual path.
                        if (forceDownload)
                            response.SetAttachment(name ?? PathUtil.GetFileName(virtPath), context.UserSession.Site.HTTPConfiguration.GetMimeType(PathUtil.GetExtension(virtPath)));
                    }
                    else
                    {
                        // The file is resolved through the chosen session, which may be the
                        // response handler rather than the user.
                        bt.fileToDownload = session.GetTransport().GetFile(session, virtPath);

                        if (forceDownload)
                        {
                            // The leaf-name lookup below splits on one character, so a separator
                            // longer than one character is rejected rather than split wrongly.
                            string delimiters = VirtualFiles.VirtualFile.Separator;

                            if (delimiters.Length != 1)
                                throw new NotSupportedException("Delimiters must be a single character");

                            string leafName = name ?? PathUtil.GetFileName(delimiters[0], bt.fileToDownload.GetFullPath());
                            response.SetAttachment(leafName, session.Site.HTTPConfiguration.GetMimeType(PathUtil.GetExtension(virtPath)));
                        }

                        // virtReportsExists is set only after the URL has been confirmed to end in
                        // "/", so a listing is served only for canonical folder URLs.
                        bool virtReportsExists = false;

                        // A folder requested without a trailing slash gets a redirect, which keeps
                        // relative links in the listing pointing inside the folder.
                        if (bt.fileToDownload.DirectoryExists(session))
                        {
                            if (!virtPath.EndsWith("/"))
                            {
                                log.Debug("Redirecting to append / to URL '" + request.GetUri().AbsolutePath + "'");
                                string redirectUri = request.GetUri().PathAndQuery;
                                // The slash is inserted after the path while the query string is
                                // kept; for example "/docs?sort=name" becomes "/docs/?sort=name".
                                redirectUri = redirectUri.Replace(request.GetUri().AbsolutePath, PathUtil.EnsureTrailingSeparator(request.GetUri().AbsolutePath));
                                response.Redirect(redirectUri);
                                return true;
                            }

                            virtReportsExists = true;
                        }

                        // Return listing for directory
                        if (virtReportsExists)
                        {
                            // ServeDirectory writes its own headers and body, so the file-sending
                            // steps below are skipped.
                            ServeDirectory(request, response, virtPath, session, bt.fileToDownload);
                            return true;
                        }

                        // A missing file is a 404, with one exception: the favicon path gets an
                        // empty 200 response without a warning being logged.
                        if (!bt.fileToDownload.Exists(session))
                        {
                            if (virtPath.EndsWith(Http.Connections.HttpConnection.FaviconPath))
                            {
                                // Web browser is opportunistically requesting a favicon.ico so return 0 bytes and don't log it.
                                fileStr = new MemoryStream(new byte[0]);
                                // The empty favicon stream reports the current time as its
                                // modification time and a length of 0. With a length of 0, OnRead
                                // finishes as soon as the first read returns.
                                lastModified = DateTime.Now;
                                responseLength = 0;
                            }
                            else
                            {
                                log.Warn("File does not exist '" + virtPath + "'");
                                throw new NotFoundException("Page not found");
                            }
                        }
                        else
                        {
                            // The modification time feeds both the If-Modified-Since check and the
                            // optional Last-modified header.
                            lastModified = bt.fileToDownload.GetModifiedTime(session);

                            // A length already given by the web-app response takes precedence; the
                            // file length is used only when that length is unknown (negative).
                            if (responseLength < 0)
                                responseLength = bt.fileToDownload.Length(session);

                            // When the web app gave no close callback, the default reports the
                            // stream closure and the byte count to the virtual file.
                            if (bi == null)
                                bi = bt.OnStreamClosed;

                            // The stream is opened before the conditional check, so a 304 response
                            // still has to close it, which the else branch at the end does.
                            fileStr = bt.fileToDownload.GetReadStream(session);
                        }
                    }

                    // Calculate HTTP response

                    if (!string.IsNullOrEmpty(request.GetHeaders()["if-Modified-Since"]))
                    {
                        // 304 is chosen when the client's date is at or after the modification
                        // time. Because lastModified can carry fractions of a second, a file
                        // modified at 10:00:05.5 compared against a header of 10:00:05 still gets
                        // a full response.
                        DateTime ifMS = DateTime.Parse(request.GetHeaders()["if-Modified-Since"]);

                        // A 304 status here skips sending the body below; the stream already
                        // opened is closed there instead.
                        if (ifMS.CompareTo(lastModified) >= 0)
                            response.SetStatusCode(HttpStatusCode.NotModified);
                    }

                    // According to MSDN, "last-modified: Thu, 01 Jan 2004 00:00:00 GMT", but Firefox sends in local time.
                    // So to be on the safe side we send GMT and it appears to be interpreted it as local time.

                    if (sendLastModified)
                        response.AddHeader("Last-modified", lastModified.ToUniversalTime().ToString("r"));

                    // The length is passed as it stands, so -1 is sent through when neither the
                    // web app nor the file gave a length.
                    response.SetContentLength(responseLength);
                    // Site-wide headers from the HTTP configuration are added last, after the
                    // handler's own headers.
                    response.AddHeaders(context.UserSession.Site.HTTPConfiguration.GetHttpHeaders());

                    // Only a non-304 response sends a body, closes the stream and runs the
                    // callback with the send outcome; a 304 only closes the stream.
                    if (response.GetStatusCode() != HttpStatusCode.NotModified)
                    {
                        // A send failure is held here until the stream has been closed and the
                        // callback notified, and only then is it rethrown.
                        Exception exception = null;

                        try
                        {
                            // HEAD gets the same headers as GET, including Content-Length, but no
                            // body.
                            if (request.GetMethod() != "HEAD")
                                SendFile(bt.fileToDownload, fileStr, response, virtPath, (UserSessions.HttpUserSession) context.UserSession);
                        }
                        catch (Exception ex)
                        {
                            exception = ex;
                        }
                        finally
                        {
                            try
                            {
                                // The stream is closed before the callback runs, so the callback
                                // always sees a closed stream; a failure to close is only logged,
                                // so it cannot replace the send error.
                                fileStr.Close();
                            }
                            catch (Exception e)
                            {
                                log.Warn("failed to close stream: " + e.Message);
                            }
                        }

                        try
                        {
                            // The callback receives the send exception, or null on success, so the
                            // file or web app learns how the transfer ended before the error is
                            // rethrown.
                            if (fileStr != null && bi != null)
                                bi(context.UserSession, fileStr, exception);
                        }
                        catch (Exception e2)
                        {
                            log.Error("Error notifying of stream closure: " + e2.Message, e2);
                        }

                        // A rethrown send error falls through to the final catch below and becomes
                        // an internal server error.
                        if (exception != null)
                            throw exception;

                        // Log the transfer once the file has been sent
                        if (request.GetMethod() != "HEAD")
                            context.UserSession.Site.GetMonitor().Increment(MonitorCounter.FilesDownloaded, MonitorProtocol.HTTP);
                    }
                    else if (fileStr != null)
                    {
                        try
                        {
                            // On a 304 the stream was opened but never read, so it is closed here
                            // and the callback is told the transfer ended without error.
                            fileStr.Close();
                            if (bi != null)
                                bi(context.UserSession, fileStr, null);
                        }
                        catch (Exception e3)
                        {
                            log.Warn("failed to close stream: " + e3.Message);
                        }
                    }

                    return true;
                }
            }
            catch (VirtualFileExpiredException)
            {
                // An expired virtual file is reported as 410 Gone rather than as not found.
                throw new GoneException();
            }
            catch (NotFoundException ex)
            {
                // NotFoundException is rethrown unchanged so the catch-all at the end cannot wrap
                // it as a server error.
                throw ex;
            }
            catch (InvalidVirtualPathException et)
            {
                log.Warn("Invalid path '" + request.GetUri().AbsolutePath + "': " + et.Message);
                // Invalid virtual paths are reported to the client as not found instead of
                // revealing the path error.
                throw new NotFoundException("Page not found", et);
            }
            catch (VirtualFilePermissionException ex)
            {
                log.Warn("Permission problem '" + request.GetUri().AbsolutePath + "': " + ex.Message);
                // A file-permission failure becomes a 401-style error and carries the underlying
                // message.
                throw new UnauthorizedException(ex.Message, ex);
            }
            catch (VirtualNotFoundException ex)
            {
                log.Warn("Invalid path '" + request.GetUri().AbsolutePath + "': " + ex.Message);
                // A virtual-path lookup failure is reported as not found, the same way as an
                // invalid path.
                throw new NotFoundException("Page not found", ex);
            }
            catch (PlugInPermissionException ex)
            {
                log.Warn("Permission problem '" + request.GetUri().AbsolutePath + "': " + ex.Message);
                // Permission failures from a plug-in are reported with a fixed message, not the
                // plug-in's own message.
                throw new UnauthorizedException("Permission to web-app denied", ex);
            }
            catch (Exception ex)
            {
                log.Warn("Failed to process file '" + request.GetUri().AbsolutePath + "': " + ex.Message);
                // Everything else, including ServerErrorException and any send error rethrown from
                // SendFile, is logged and wrapped as an internal server error.
                throw new InternalServerException("Failed to process file", ex);
            }
        }

        /// <summary>
        /// Answers a folder request with a slash redirect, a redirect to the file manager, or an
        /// HTML listing, and writes the whole response itself.
        /// </summary>
        private void ServeDirectory(Requests.ConnectionState2 request, HttpResponses.HttpResponse response, string path, SessionContracts.ISessionContext session, VirtualFiles.VirtualFile dir)
        {
            // Process already redirects folder URLs that have no trailing slash; this check covers
            // any other caller, using the request path.
            if (!path.EndsWith("/"))
            {
                log.Debug("Redirecting to append / to URL '{0}'", request.GetUri().AbsolutePath);
                response.Redirect(PathUtil.EnsureTrailingSeparator(request.GetUri().AbsolutePath));
                return;
            }

            // When the file manager is enabled and this user may use it, folders open in the file
            // manager instead of a static listing.
            if (session.Site.HTTPConfiguration.IsFileManagerEnabled() && session.Site.HTTPConfiguration.CanUserAccessFileManager(session.User))
            {
                log.Debug("Redirecting to FileManager");
                response.Redirect(session.Site.HTTPConfiguration.ExtensionFolderPath);
                return;
            }

            // Serve listing
            log.Debug("Listing " + dir.GetFullPath());

            // The listing shows the request's absolute path, not the virtual path that was
            // resolved for the folder.
            string str = GenerateListing(session, request.GetUri().AbsolutePath, dir);

            // The content length has to be a count of bytes, not characters; for example, "é" is
            // one character but two UTF-8 bytes.
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str);
            response.SetContentLength(bytes.Length);
            response.SetContentType("text/html");

            response.AddHeaders(session.Site.HTTPConfiguration.GetHttpHeaders());
            response.Write(bytes, 0, bytes.Length);
            // Listing bytes count toward the download byte monitor, in the same way that file
            // bytes are counted in OnRead.
            session.Site.GetMonitor().Add(MonitorCounter.BytesDownloaded, MonitorProtocol.HTTP, bytes.Length);
        }

        /// <summary>
        /// Generates the HTML directory listing.
        /// </summary>
        /// <returns>HTML string</returns>
        private string GenerateListing(SessionContracts.ISessionContext session, string folderPath, VirtualFiles.VirtualFile dir)
        {
            // The listing template comes from the session's transport and is then filled with
            // folder values and the file entries.
            var templ = session.GetTransport().GetListingTemplate();

            var vFiles = dir.GetFileInfos(session, null);

            // The slash is added to the entry names themselves, so the rendered names and the sort
            // below both see "sub/" rather than "sub".
            vFiles.ForEach(delegate (VirtualFileInfo vf) { if (vf.IsDirectory) vf.Name += "/"; });
            // Folders sort before files, and names within each group use String.Compare. For
            // example, entries "b.txt", folder "c" and folder "a" end up as "a/", "c/", "b.txt".
            vFiles.Sort(delegate (VirtualFileInfo vf1, VirtualFileInfo vf2)
            {
                if (vf1.IsDirectory && !vf2.IsDirectory) return -1;
                if (!vf1.IsDirectory && vf2.IsDirectory) return 1;
                return String.Compare(vf1.Name, vf2.Name);
            });

            templ.SetValue("%FolderPath%", folderPath);

            // The root folder is named "/"; otherwise the trailing slash is removed before the
            // last segment is taken, so "/docs/sub/" is looked up as "/docs/sub".
            if (folderPath == "/")
                templ.SetValue("%FolderName%", "/");
            else if (folderPath.EndsWith("/"))
                templ.SetValue("%FolderName%", PathUtil.GetFileName(folderPath.Substring(0, folderPath.Length - 1)));
            else
                templ.SetValue("%FolderName%", PathUtil.GetFileName(folderPath));

            templ.SetValue("%TimeZoneName%", TimeZone.CurrentTimeZone.StandardName);
            // Only the Hours part of the offset is used, so an offset of +5:30 is shown as 5.
            templ.SetValue("%TimeZoneOffset%", TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).Hours);

            return templ.RenderCollection(vFiles, session.Site.HTTPConfiguration.GetHtmlListingTemplate());
        }

        /// <summary>
        /// Serves a file synchronously.
        /// </summary>
        /// <param name="file">The file to download.</param>
        /// <param name="fileStr">File input stream.</param>
        /// <param name="response">The response.</param>
        /// <param name="path">The path of the file.</param>
        /// <param name="session">The user session.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SendFile(VirtualFiles.VirtualFile file, Stream fileStr, HttpResponses.HttpResponse response, string path, UserSessions.HttpUserSession session)
        {
            // ReadStartState packs everything the first pool-thread read needs, because
            // QueueUserWorkItem passes only a single object to the work item.
            var start = new ReadStartState();
            start.fileStr = fileStr;
            start.session = session;
            start.handler = this;
            // The first read always asks for a full 65536-byte buffer; OnRead sizes later buffers
            // to what is left of responseLength.
            start.buffer = new byte[SendBufferSize];

            // bytesTransferred is reset for each send; OnRead compares it with responseLength, and
            // the default close callback reports it afterwards.
            bytesTransferred = 0;

            // allSent releases this thread once the transfer has finished or failed; writeComplete
            // starts signalled so the first OnRead does not wait.
            var allSent = new ManualResetEvent(false);
            var writeComplete = new ManualResetEvent(true);

            start.state = new TransferState(file, allSent, writeComplete, start.fileStr, start.buffer, response, start.session);

            // The read loop runs entirely on pool threads while this thread does nothing but wait.
            ThreadPool.QueueUserWorkItem(start.BeginRead2);

            log.Debug("Waiting for file {0} to be sent", path);
            // Every way of ending the loop sets allSent: full length sent, end of stream, write
            // timeout, or SetException. Without that, this wait would not return.
            allSent.WaitOne();

            // An error recorded by any pool thread is rethrown here on the request thread, so
            // Process handles it like any other send failure.
            if (start.state.Exception != null)
                throw start.state.Exception;

            log.Debug("File send {0} completed", path);
        }

        /// <summary>
        /// Callback delegate that sends the file to the HTTP client when data
        /// has been read from it.
        /// </summary>
        /// <param name="ar">The async. result</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void OnRead(IAsyncResult ar)
        {
            // state is kept outside the try block so the catch can still record an error when the
            // failure happens after the cast.
            TransferState state = null;

            // A new ReadLoopState is created for each completed read; it carries the transfer into
            // the next queued read.
            ReadLoopState loop = new ReadLoopState();
            loop.handler = this;

            try
            {
                state = (TransferState) ar.AsyncState;
                loop.state = state;
                // The session's log tag is set on this pool thread so that log lines can be linked
                // to the user, and the finally block clears it.
                Logger.SetTag(state.Session.LogTag);
                
                // Once another thread has recorded an error, this callback stops; SetException has
                // already set the events and closed the stream.
                if (state.Exception != null)
                {
                    log.Warn("Error occurred - exiting OnRead: " + state.Exception.Message);
                    return;
                }

                int numRead = state.GetStream().EndRead(ar);

                log.All("Entering wait");
                
                // Waits up to SendTimeout (120000 ms) for the previous chunk's write to finish, so
                // writes to the response never overlap.
                if (!state.GetWriteCompletedEvent().WaitOne(SendTimeout, false))
                {
                    log.Warn("WriteCompletedSignal timeout");

                    if (state.Exception == null)
                        state.Exception = new IOException("Timeout sending file");

                    state.GetFinishedEvent().Set();
                    state.GetStream().Close();
                    return;
                }

                log.All("Leaving wait");

                // Receiving more bytes than the declared length is treated as an error, because
                // Content-Length has already been sent.
                if (responseLength >= 0 && bytesTransferred > responseLength)
                {
                    log.Error("Bytes transferred > responseLength");

                    throw new IOException("Bytes read exceeds content-length");
                }

                // This covers a declared length reached before any data is written; for example,
                // the empty favicon has a length of 0 and ends on its first read.
                if (bytesTransferred == responseLength)
                {
                    log.Debug("Entire content-length read - exiting read loop (1)");
                    state.GetFinishedEvent().Set();
                    state.GetStream().Close();
                    return;
                }

                if (numRead > 0)
                {
                    byte[] data = state.GetBuffer();

                    // writeComplete is cleared before the next read is queued, so that read's
                    // OnRead waits until this chunk has been written.
                    state.GetWriteCompletedEvent().Reset();

                    // bytesTransferred does not yet include this chunk, so numRead is subtracted.
                    // For example, with a length of 100000 and 65536 bytes just read, the next
                    // read asks for 34464 bytes; with an unknown length it always asks for 65536.
                    int readlen = responseLength < 0 ? SendBufferSize : (int) Math.Min(responseLength - bytesTransferred - numRead, SendBufferSize);

                    // When nothing is left to read, no further read is queued, and the check after
                    // the write ends the transfer.
                    if (readlen > 0)
                    {
                        // A new array is allocated so that the queued read cannot overwrite data,
                        // which still holds this chunk while it is being written.
                        state.SetBuffer(new byte[readlen]);

                        log.All("readlen={0},bytesTransferred={1}", readlen, bytesTransferred);

                        // The next read is queued before this chunk is written, so reading and
                        // writing run at the same time.
                        ThreadPool.QueueUserWorkItem(loop.BeginInitialRead);
                    }

                    // Bytes are counted and monitored only after the write returns, so
                    // bytesTransferred reflects data actually handed to the response.
                    state.Response.Write(data, 0, numRead);
                    bytesTransferred += numRead;

                    state.Session.Site.GetMonitor().Add(MonitorCounter.BytesDownloaded, MonitorProtocol.HTTP, numRead);

                    state.GetWriteCompletedEvent().Set();

                    // This is the normal way a transfer of known length ends: the last chunk has
                    // just been written.
                    if (bytesTransferred == responseLength)
                    {
                        log.Debug("Entire content-length read - exiting read loop (2)");
                        state.GetFinishedEvent().Set();
                        state.GetStream().Close();
                        return;
                    }
                }
                else
                {
                    // A zero-byte read before the declared length is reached is taken to mean the
                    // file is still being written, and a later retry is expected.
                    if ((responseLength > 0) && (bytesTransferred < responseLength))
                    {
                        // TimeoutStalled, in milliseconds, limits how long this thread waits for
                        // the stream to grow.
                        int maxStallTime = state.Session.Site.Configuration.TimeoutStalled;

                        // Oops - we've exhausted the stream, either because the length wasn't know properly or the stream wasn't large enough
                        DateTime start = DateTime.Now;
                        log.Debug("Response length: {0}, bytesTransferred: {1}, stream length: {2}. Waiting {3} ms to retry read", responseLength, bytesTransferred, state.GetStream().Length, maxStallTime);

                        // Polls every 10 ms until the stream's Length grows past the bytes already
                        // sent. An IOException ends the wait if the client disconnects or if the
                        // stall limit runs out.
                        while ((bytesTransferred >= state.GetStream().Length))
                        {
                            Thread.Sleep(10);

                            if (state.Response.GetConnection().IsClosed())
                                throw new IOException("HTTP connection is closed - aborting file send");

                            TimeSpan tmr;
                            {
                                DateTime end = DateTime.Now;
                                tmr = end.Subtract(start);
                            }

                            if (tmr.TotalMilliseconds >= maxStallTime)
                                throw new IOException("Timed out waiting for file to be written before sending");
                        }

                        // The retry asks only for what remains; for example, 1000 bytes short of
                        // the declared length gives a buffer of 1000 bytes.
                        int readlen = (int) Math.Min(responseLength - bytesTransferred, SendBufferSize);
                        state.SetBuffer(new byte[readlen]);

                        {
                            log.Debug("Retry read: readlen={0},bytesTransferred={1}", readlen, bytesTransferred);

                            ThreadPool.QueueUserWorkItem(loop.BeginRetryRead);
                        }
                    }
                    else
                    {
                        // End of stream with an unknown or zero length, or with the length already
                        // reached, finishes the transfer normally.
                        state.GetFinishedEvent().Set();
                        state.GetStream().Close();
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Error occurred sending file: " + ex.Message);

                try
                {
                    // SetException records the error and releases SendFile, which rethrows it on
                    // the request thread.
                    if (state != null)
                        state.SetException(ex);
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                Logger.ClearTag();
            }
        }

        /// <summary>
        /// Retrieves file extension
        /// </summary>
        /// <param name="path">file path</param>
        /// <returns>extension or null</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetFileExtension(string path)
        {
            // Only the last dot counts, so "a.tar.gz" gives "gz"; a dot in a folder name is
            // matched too, so "v1.2/readme" gives "2/readme".
            int lastDot = path.LastIndexOf('.');
            return (lastDot != -1 ? path.Substring(lastDot + 1) : null);
        }

        /// <summary>
        /// Holds one transfer's state, shared by the request thread and the pool threads running
        /// the read loop: the completion and write events, the stream, the current buffer, the
        /// response, the session and the first error.
        /// </summary>
        internal class TransferState
        {
            /// <summary>
            /// allSent wakes SendFile, and writeCompleted keeps each chunk's write from starting
            /// before the previous one has finished.
            /// </summary>
            private ManualResetEvent allSent;
            private ManualResetEvent writeCompleted;

            private Stream fileStr;
            /// <summary>
            /// The buffer is replaced before every read after the first, so the chunk still being
            /// written keeps its own array.
            /// </summary>
            private byte[] buffer;

            private HttpResponses.HttpResponse response;

            private PlugInHosts.IUserSession session;

            private Exception exception;

            private VirtualFiles.VirtualFile file;

            /// <summary>
            /// Creates a new instance of <see cref="TransferState"/>.
            /// </summary>
            /// <param name="file">The file.</param>
            /// <param name="allSent">Event to signal once all written</param>
            /// <param name="writeCompleted">WaitHandle to signal write completion</param>
            /// <param name="fileStr">The file to send</param>
            /// <param name="buffer">The buffer to write</param>
            /// <param name="response">The response to write to</param>
            /// <param name="session">The session</param>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal TransferState(VirtualFiles.VirtualFile file, ManualResetEvent allSent, ManualResetEvent writeCompleted, Stream fileStr, byte[] buffer, HttpResponses.HttpResponse response,
                                     PlugInHosts.IUserSession session)
            {
                this.file = file;
                this.allSent = allSent;
                this.writeCompleted = writeCompleted;
                this.fileStr = fileStr;
                this.buffer = buffer;
                this.response = response;
                this.session = session;
            }

            /// <summary>
            /// Sets the exception and signals all done
            /// </summary>
            /// <param name="ex">The exception</param>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void SetException(Exception ex)
            {
                try
                {
                    // Both events are set after the error is recorded, so SendFile wakes up and
                    // any OnRead waiting on a write is released.
                    Exception = ex;
                    GetFinishedEvent().Set();
                    GetWriteCompletedEvent().Set();

                    // Closing the stream ends any read still pending, and errors while cleaning up
                    // are swallowed so the original error is the one reported.
                    if (GetStream() != null)
                        GetStream().Close();
                }
                catch (Exception)
                {
                }
            }

            /// <summary>
            /// Gets the sent event.
            /// </summary>
            internal ManualResetEvent GetFinishedEvent()
            {
                return allSent;
            }

            /// <summary>
            /// Gets the write completed signal
            /// </summary>
            internal ManualResetEvent GetWriteCompletedEvent()
            {
                return writeCompleted;
            }

            /// <summary>
            /// Gets buffer read from the server
            /// </summary>
            internal byte[] GetBuffer()
            {
                return buffer;
            }

            internal HttpResponses.HttpResponse Response
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return response; }
            }

            /// <summary>
            /// Gets the session
            /// </summary>
            internal PlugInHosts.IUserSession Session
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return session; }
            }

            /// <summary>
            /// Gets/sets the exception sending the stream to the client
            /// </summary>
            internal Exception Exception
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    Exception result;

                    // The exception is read and written under a lock on this instance because pool
                    // threads set it while the request thread reads it.
                    Monitor.Enter(this);

                    try
                    {
                        result = exception;
                    }
                    finally { Monitor.Exit(this); }

                    return result;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    Monitor.Enter(this);

                    try
                    {
                        exception = value;
                    }
                    finally { Monitor.Exit(this); }
                }
            }

            internal VirtualFiles.VirtualFile File
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return file; }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void SetBuffer(byte[] newBuffer)
            {
                // Called by OnRead before each new read is queued, so the read goes into a fresh
                // array of the size that was worked out.
                buffer = newBuffer;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal Stream GetStream()
            {
                return fileStr;
            }
        }

        /// <summary>
        /// Default stream-close callback, used when the web app supplies none; it passes the
        /// handler's bytesTransferred count to the virtual file.
        /// </summary>
        private sealed class DownloadState
        {
            public VirtualFiles.VirtualFile fileToDownload;

            public StaticFileHandler owner;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void OnStreamClosed(ISession sess, Stream stream, Exception ex)
            {
                // The byte count is read from the handler when the stream is closed, after
                // SendFile has finished and the total is final.
                fileToDownload.NotifyReadStreamClosed(sess, stream, owner.bytesTransferred, ex);
            }
        }

        /// <summary>
        /// Carries what the first read of a transfer needs onto a pool thread through
        /// QueueUserWorkItem.
        /// </summary>
        private sealed class ReadStartState
        {
            public byte[] buffer;

            public StaticFileHandler handler;
            public StaticFileHandler.TransferState state;
            public Stream fileStr;
            public UserSessions.HttpUserSession session;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void BeginRead2(object s)
            {
                try
                {
                    Logger.SetTag(session.LogTag);
                    // Starts the first read into the initial full-size buffer; completion goes to
                    // OnRead together with the shared TransferState.
                    fileStr.BeginRead(buffer, 0, buffer.Length, new AsyncCallback(handler.OnRead), state);
                }
                catch (Exception ex)
                {
                    // A failure to start the read is recorded so that SendFile does not wait for a
                    // callback that will never come.
                    state.SetException(ex);
                }
                finally
                {
                    Logger.ClearTag();
                }
            }
        }

        /// <summary>
        /// Carries the TransferState into each following read; OnRead queues BeginInitialRead for
        /// the next chunk and BeginRetryRead after waiting for the stream to grow.
        /// </summary>
        private sealed class ReadLoopState
        {
            public StaticFileHandler.TransferState state;

            public StaticFileHandler handler;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void BeginInitialRead(object s)
            {
                try
                {
                    Logger.SetTag(state.Session.LogTag);
                    // Reads into the buffer that OnRead has just replaced, with the length that
                    // OnRead worked out.
                    state.GetStream().BeginRead(state.GetBuffer(), 0, state.GetBuffer().Length, handler.OnRead, state);
                }
                catch (Exception ex)
                {
                    state.SetException(ex);
                }
                finally
                {
                    Logger.ClearTag();
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void BeginRetryRead(object s)
            {
                try
                {
                    Logger.SetTag(state.Session.LogTag);
                    // Issues the same read as BeginInitialRead, after OnRead has waited for the
                    // stream to grow and sized the buffer to the remaining length.
                    state.GetStream().BeginRead(state.GetBuffer(), 0, state.GetBuffer().Length, handler.OnRead, state);
                }
                catch (Exception ex)
                {
                    state.SetException(ex);
                }
                finally
                {
                    Logger.ClearTag();
                }
            }
        }

        /// <summary>
        /// A delegate that takes a string key and returns a string.
        /// </summary>
        public delegate string KeyLookupDelegate(string key);
    }
}
