/*
 * Decodes a multipart/form-data request body into an HttpForm. Plain fields become UTF-8 strings
 * in the form, while each file part is written to a virtual file at a path from the web-app, which
 * a script may override. Decode takes the boundary from the content type and walks the parts with
 * a MultipartReader. For each part, TransferPart reads raw chunks from the same source stream
 * through a MimeBoundaryParser and seeks back when the part ends inside a chunk. A failure goes
 * first to the web-app's error hook, then to the script errorHandler, and is rethrown if neither
 * handles it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Net.FtpServer.Http;
using UserSessions;
using MultipartReading;
using App.Scripting;
using EnterpriseDT.Net.FtpServer.Core;
using VirtualFiles;
using Http.Decoders;
using MimeBoundary;

namespace MultipartForms
{
    /// <summary>
    /// Decodes multi-part form posts - for instance those sent from a browser
    /// form which allows file uploads. Plain values are kept in the form; each
    /// uploaded file is stored at the path supplied by the web-app.
    /// </summary>
	/// <remarks>
	/// <p>
	/// For each uploaded file, the web-app's upload path may be overridden by the
	/// script function <code>getUploadPath(name, contentType)</code>, where <b>name</b>
	/// is the uploaded file name and <b>contentType</b> the content type of the part.
	/// </p>
	/// <p>
	/// After the file is stored, the optional script function <code>setUploadResponse</code>
	/// is called with the same arguments; a non-null result is sent as the reply.
	/// </p>
	/// <p>
	/// If the upload fails, the web-app's error handling is tried first and then the
	/// optional script function <code>errorHandler(reason, reasonClass)</code>, where
	/// <b>reason</b> is the error message and <b>reasonClass</b> the full type name of
	/// the exception. A non-null result is sent as the reply; otherwise the error is
	/// passed on.
	/// </p>
	/// </remarks>
	internal class SessionAttachFilter
		: IHttpFormDecoder
	{
		/// <summary>
		/// Shared by every instance; it traces each part and reports write, close and notification
		/// failures.
		/// </summary>
		private static Logger log = Logger.GetLogger("MultipartDecoder");

		/// <summary>
		/// Last fallback for file access in Decode, used when neither the site session nor the
		/// site's session state yields a session.
		/// </summary>
		private HttpUserSession defaultSession;

		/// <summary>
		/// Byte count for the current file part, reset before each file and passed to
		/// NotifyWriteStreamClosed. It adds whole chunk sizes, so it also counts bytes past the
		/// part's end that TransferPart later seeks back over.
		/// </summary>
		private long transferred;

        [MethodImpl(MethodImplOptions.NoInlining)]
		internal SessionAttachFilter(HttpUserSession session)
		{
			// Only stored here; Decode reads it when no other session is found.
			defaultSession = session;
		}

	    /// <summary>
        /// See <see cref="IHttpFormDecoder.Decode"/>
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public HttpForm Decode(Requests.ConnectionState2 req, ServerCore.WebAppContext site, 
			Stream stream, string contentType, Encoding encoding)
		{
			log.Debug("Decoding multipart form");

			// These checks run before anything is read, so a rejected call has not consumed the
			// stream.
			if (stream == null)
			{
				throw new ArgumentNullException("stream");
			}

			if (string.IsNullOrEmpty(contentType))
			{
				throw new ArgumentNullException("contentType");
			}
			if (encoding == null)
			{
				throw new ArgumentNullException("encoding");
			}

			// CanParse ignores case and parameters, so "Multipart/Form-Data; boundary=x" is
			// accepted.
			if (!CanParse(contentType))
			{
				throw new InvalidOperationException("Cannot parse contentType: " + contentType);
			}

            // Retrieve boundary from content type header
			int boundaryStart = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
			// IndexOf ignores case here too, so "Boundary=" is also found.
			if (boundaryStart == - 1)
			{
				throw new InvalidDataException("Missing boundary in content type.");
			}
			// Takes the text up to the next semicolon and trims it: "multipart/form-data;
			// boundary=abc123; charset=utf-8" yields "abc123".
			string boundary = contentType.Substring(boundaryStart + "boundary=".Length).Split(';')[0].Trim();

		    // Scan content and store found values
			var reader = new MultipartReader(stream, boundary, encoding);

            // Form variables will be encapsulated in form object.
			var form = new HttpForm();  
			
            // Pass form object to WebAppRequest to all access from web-app callbacks.
			req.SetForm(form);  

            // Use current session
            HttpUserSession ftpSession = (HttpUserSession)(object)site.UserSession;
            // When the site has session state, its "__authtag" entry replaces the site's user
            // session, even if that entry is null.
            if (site.GetSessionState() != null)
            {
                // Use compatible session if one exists
                ftpSession = (HttpUserSession)site.GetSessionState()["__authtag"];
            }
            // Both earlier sources came up empty, so the session given to the constructor is used.
            if (ftpSession == null)
            {
                ftpSession = defaultSession;
            }

            string uploadPath;
            // Created before the try so the catch block has a request to hand to the error hooks,
            // even if the failure comes before the first file part.
            WebAppRequest webAppReq = new WebAppRequest(req);

            var fileSystemPath = site.WebApp.GetFileSystemPath(webAppReq.Uri.AbsolutePath);

            // The virtual file at the request's own path is resolved with the site session. It
            // decides whether scripts may run and is passed to each script hook.
            VirtualFile obj = site.UserSession.GetTransport().GetFile(site.UserSession, fileSystemPath);
            // When false, none of the three script hooks runs and only web-app callbacks apply.
            bool useWebApp = FtpJavascriptBridge.IsJavascriptAccessAllowed(
				site.UserSession, obj, site.HttpRequest.GetUri().AbsolutePath);
            try
            {
                MultipartReader.MultipartPart element;
                bool done = false;
                // One list instance is assigned as State on the request of every file part, so
                // web-app callbacks for later parts see what earlier parts stored.
                object state = new List<string>();
                // Stops when the reader finds no further part or when TransferPart reports that
                // the source stream hit its end.
                while (!done && 
                       (element = reader.ReadNextPart()) != null)
                {
                    // Store form values in memory
                    if (element.FileName == null &&
                        element.Name != null)
                    {
                        // This is a regular value (no file)
                        using (var memStream = new MemoryStream())
                        {
                            // The byte count is not needed for plain values, and append is false
                            // so the quota is never changed for them.
                            long unusedLen = 0;
                            done = TransferPart(
                                stream, memStream, reader, ftpSession, ref unusedLen, false);

                            memStream.Seek(0, SeekOrigin.Begin);
                            // Always decoded as UTF-8, whatever encoding argument was given.
                            var str = Encoding.UTF8.GetString(memStream.ToArray());
                            memStream.Close();

                            form.Add(element.Name, str);
                        }
                        continue;
                    }

                    log.Debug("Found element: {0} - {1}", 
                              element.Name, element.FileName);

                    // A part reaches these checks if it has a filename or has no name at all. A
                    // nameless plain value is therefore rejected here, as is an empty filename or
                    // a missing content type.
                    if (string.IsNullOrEmpty(element.Name))
                    {
                        throw new BadRequestException(
                            "Error parsing request. Missing value name.\nElement: "+element );
                    }

                    if (string.IsNullOrEmpty(element.FileName))
                    {
                        throw new BadRequestException("Error parsing request. Missing filename");
                    }

                    if (string.IsNullOrEmpty(element.ContentType))
                    {
                        throw new BadRequestException("Error parsing request. Value '"
                                                      + element.Name
                                                      + "' lacks a content type.");
                    }

                    // Always value is a file

                    var file = form.AddFile(
                        element.Name, element.FileName, 
                        element.ContentType);

                    // Everything for this part runs while impersonating the chosen session,
                    // including path lookup, quota changes, the write and the response hooks.
                    using (ftpSession.Impersonate())
                    {
                        // A fresh request per file part, carrying the shared state list.
                        webAppReq = new WebAppRequest(req);
                        webAppReq.State = state;
                        WebAppFileArgument arg = new WebAppFileArgument(
                            file.Name, file.Filename, file.ContentType);

                        // The web-app supplies the default path. A non-null string from the script
                        // replaces it, and a null result keeps it.
                        uploadPath = site.WebApp.GetUploadPath(webAppReq, arg);

                        if (useWebApp)
                        {
                            var result = GetScriptUploadPath(
                                site.JavascriptProcessor, webAppReq, site.GetWebAppResponse(),
                                arg, obj);
                            if (result != null)
                            {
                                uploadPath = result;
                            }
                        }

                        // Neither the web-app nor the script produced a path, so the part cannot
                        // be stored.
                        if (uploadPath == null)
                        {
                            throw new WebAppException("No upload path supplied by web-app");
                        }

                        log.Debug("Web-app path={0}", uploadPath);

                        // Get the destination filename
                        // Throws exception if file cannot be created
                        var f = ftpSession.GetVirtualFile(uploadPath);

                        // The parent directory must already exist; it is not created here.
                        if (! f.GetParent(ftpSession).DirectoryExists(ftpSession))
                        {
                            var msg = "Directory does not exist: " + uploadPath;
                            log.Error(msg);
                            throw new EnterpriseDT.Net.FtpServer.FileSystem.InvalidVirtualPathException(msg);
                        }

                        // Quota accounting applies only if the session has a quota and the target
                        // lies in a data folder. The existing file size is then refunded first,
                        // and TransferPart charges each chunk read. Example: replacing a 500-byte
                        // file with a part read in one 300-byte chunk changes the quota by -500,
                        // then +300.
                        var append = ftpSession.HasQuota()
                                     && ftpSession.IsDataFolder(f);
                        long initialSize = append && (f.FileExists(ftpSession))
                                               ? f.Length(ftpSession)
                                               : 0;

                        // Writes from the parser go through a buffer, so the Flush below is needed
                        // before closing to push the last bytes to the file.
                        var fsStream = new System.IO.BufferedStream(
							f.GetWriteStream(ftpSession, EnterpriseDT.Net.FtpServer.FileSystem.VirtualFileMode.Create));

                        log.Debug("Writing file: {0}", element.FileName);
                        Exception ex = null;
                        // A write error is captured, not thrown at once. The stream is then closed
                        // and the file notified before the error surfaces.
                        try
                        {
                            // Reset so the count passed on below covers only this part.
                            transferred = 0;
                            if (append)
                            {
                                ftpSession.ChangeQuota(-initialSize);
                            }

                            done = TransferPart(stream, fsStream, reader, ftpSession, ref transferred, append);

                            // Flush all data
                            fsStream.Flush();
                            log.Debug("Finished writing file: {0}", 
                                element.FileName);
                        }
                        catch (Exception e)
                        {
                            log.Error("Error writing file " 
                                      + element.FileName + " : " + e.Message);
                            ex = e;
                        }
                        finally
                        {
                            // A close failure is only logged, so it cannot replace the original
                            // write error.
                            try
                            {
                                if (fsStream != null)
                                    fsStream.Close();
                            }
                            catch(Exception o)
                            {
                                log.Warn("failed to close stream: " + o.Message);
                            }
                        }

                        try
                        {
                            if (fsStream != null)
                            {
								// The notification receives the byte count and the captured
								// exception, or null on success.
								f.NotifyWriteStreamClosed(ftpSession, fsStream, transferred, ex);
                            }
                        }
                        catch (Exception e)
                        {
                            log.Error("Error notifying of stream closure: " + e.Message, e);
                        }

                        if (ex != null)
                        {
                            // Rethrown only after cleanup; the outer catch then passes it to the
                            // error hooks.
                            throw ex;
                        }

                        // The web-app response hook runs first; the script hook after it may then
                        // write its own JSON-RPC reply.
                        site.WebApp.SetUploadResponse(webAppReq, site.GetWebAppResponse());
                        if (useWebApp)
                        {
                            SetScriptUploadResponse(site.JavascriptProcessor, webAppReq, site.GetWebAppResponse(), arg, obj);
                        }
                    }

                    log.Debug("Uploaded form data as file " 
                        + uploadPath);
                    // Counted only after the file part was written and both response hooks ran
                    // without an exception.
                    ftpSession.Site.GetMonitor().Increment(
                        MonitorCounter.FilesUploaded, MonitorProtocol.HTTP);
                }
            }
            catch (Exception e)
            {
                // Argument and boundary errors occur before this try and always propagate. Errors
                // inside the loop propagate only if no hook handles them.
                log.Error("Multi-part upload failed: "+e.Message);
                if (! site.WebApp.OnUploadError(webAppReq, site.GetWebAppResponse(), e))
                {
                    // The script handler is tried only when script access was allowed and the
                    // web-app did not handle the error.
                    if (! useWebApp || ! HandleScriptError(e, site.JavascriptProcessor, 
                                                     webAppReq, site.GetWebAppResponse(), obj))
                    {
                        throw;
                    }
                }
            }
            
            // After a handled error this form holds only the values and files added before the
            // failure.
            return form;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetScriptUploadPath(FtpJavascriptBridge scripting, EnterpriseDT.Net.FtpServer.Http.WebAppRequest request, EnterpriseDT.Net.FtpServer.Http.WebAppResponse response, EnterpriseDT.Net.FtpServer.Http.WebAppFileArgument fileArg, VirtualFile file)
        {
            // Passes false where the other hooks pass whether the function name came from the post
            // arguments, so this hook's name is always "getUploadPath".
            object result = scripting.InvokeScriptFunction(request, response, file, false, "getUploadPath", new string[] { fileArg.FileName, fileArg.ContentType });
            if (result == null)
            {
                return null;
            }
            // Any non-null result that is not a string is rejected instead of being converted.
            if (!(result is string))
            {
                throw new EnterpriseDT.Net.FtpServer.Http.Javascript.JavascriptException(
                    "The script function {0} must return a string.", "getUploadPath");
            }
            return (string)result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SetScriptUploadResponse(FtpJavascriptBridge scripting, EnterpriseDT.Net.FtpServer.Http.WebAppRequest request, EnterpriseDT.Net.FtpServer.Http.WebAppResponse response, EnterpriseDT.Net.FtpServer.Http.WebAppFileArgument fileArg, VirtualFile file)
        {
            // A post argument named setUploadResponse can choose which script function is called,
            // and the flag passed on records that it came from the request.
            string setUploadResponse = "setUploadResponse";
            bool hasArg = request.PostArguments.ContainsKey("setUploadResponse");
            if (hasArg)
            {
                setUploadResponse = request.PostArguments["setUploadResponse"].Value;
            }
            object result = scripting.InvokeScriptFunction(request, response, file, hasArg, setUploadResponse, new string[] { fileArg.FileName, fileArg.ContentType });
            if (result != null)
            {
                // Only a non-null result is written as the JSON-RPC reply; a null result leaves
                // the response as the web-app set it.
                FtpJavascriptBridge.WriteJsonRpcResponse(response, result, false);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HandleScriptError(System.Exception error, FtpJavascriptBridge scripting, EnterpriseDT.Net.FtpServer.Http.WebAppRequest request, EnterpriseDT.Net.FtpServer.Http.WebAppResponse response, VirtualFile file)
        {
            // As with the upload response, a post argument can name a different script function to
            // handle errors.
            string errorHandler = "errorHandler";
            bool hasArg = request.PostArguments.ContainsKey("errorHandler");
            if (hasArg)
            {
                errorHandler = request.PostArguments["errorHandler"].Value;
            }
            // The script receives the exception message and its full type name, such as
            // "System.IO.IOException".
            object result = scripting.InvokeScriptFunction(request, response, file, hasArg, errorHandler, new string[] { error.Message, error.GetType().FullName });
            if (result != null)
            {
                FtpJavascriptBridge.WriteJsonRpcResponse(response, result, false);
                // Returning true tells Decode the error was answered, so it returns the form
                // instead of rethrowing.
                return true;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool TransferPart(Stream sourceStream, Stream transferStream, MultipartReader reader, 
            HttpUserSession session, ref long byteCount, bool append)
        {
            bool _done = false;
            // A new parser per part, built from the reader's boundary bytes, so no parser state
            // carries over from one part to the next.
            var decoder = new MimeBoundaryParser(reader.GetBoundaryBytes());

            // Reads 64 KB chunks straight from the source stream, not through the reader.
            byte[] buffer = new byte[64 * 1024];
            do
            {
                var readCount = sourceStream.Read(buffer, 0, buffer.Length);
                // A zero-length read means the stream ended; returning true makes Decode's loop
                // stop.
                if (readCount <= 0)
                {
                    _done = true;
                    break;
                }

                if (append)
                {
                    // In append mode each chunk's raw size is charged to the quota before parsing,
                    // boundary bytes included.
                    session.ChangeQuota(readCount);
                }

                // The parser writes part content to the target and returns how many bytes it used.
                // Example: a 65536-byte read with 1000 bytes used seeks back by 64536, so the next
                // read starts right after this part. The source stream must therefore support
                // seeking.
                var nextSeek = decoder.ProcessChunk(buffer, 0, readCount, transferStream);
                byteCount += readCount;
                if (nextSeek < readCount)
                {
                    sourceStream.Seek(nextSeek - readCount, SeekOrigin.Current);
                    break;
                }
            } while (!decoder.IsFinalPart());

            // Once the parser has seen the final part, the source stream is closed here; Decode
            // does not close it itself.
            if (decoder.IsFinalPart())
            {
                log.Debug("Final MIME part read - closing transfer-buffer."); 
                sourceStream.Close();
            }
            else
            {
                log.Debug("Intermediate MIME part read.");  
            }
            // True only after a zero-length read; ending at a boundary, final or not, returns
            // false.
            return _done;
        }

	    /// <summary>
	    /// See <see cref="IHttpFormDecoder.CanParse"/>
	    /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
	    public bool CanParse(string contentType)
		{
	        // Compares only the prefix, ignoring case; any parameters after it, such as the
	        // boundary, are not checked.
	        return (contentType.StartsWith("multipart/form-data", true, CultureInfo.InvariantCulture));
	    }
    }
}
