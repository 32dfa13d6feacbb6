/*
 * Handles HTTP PUT requests by streaming the request body into a file in the session user's
 * virtual file system, at the path mapped from the request URI. Process declines requests that are
 * not PUT or whose URI lies outside this handler's mapping. Otherwise it impersonates the session
 * user, rejects directory targets, sets the status to 200 or 201 and creates or truncates the
 * file. It then copies the body into the file in buffered chunks. File-system and permission
 * exceptions are rethrown as HTTP exception types, and the static constructor prepares the logger
 * and buffer size that every instance shares.
 */
using System;
using System.Net;
using System.IO;

using EnterpriseDT.Util.Debug;

namespace FileHttpPut
    {
        /// <summary>
        /// Handler bound to one virtual path and the local path it maps to; Process relies on the
        /// inherited CanHandle and GetLocalPath to accept a URI and turn it into a file path.
        /// </summary>
        internal class PutFileModule : FileServer.Handlers.MappedPathHandler
            {
                /// <summary>
                /// One logger shared by all instances, created in the static constructor under the
                /// name "FilePutModule".
                /// </summary>
                private static Logger log;
                /// <summary>
                /// Size in bytes of the chunk read from the request per loop pass, set to 65536 in
                /// the static constructor.
                /// </summary>
                private static readonly int BufferSize;
                /// <summary>
                /// Set to 120000 milliseconds, which is two minutes, in the static constructor.
                /// </summary>
                private static readonly int TimeoutMillis;
                private long bytesWritten;
                private long contentLength;

                [System.Runtime.CompilerServices.MethodImpl(
                        System.Runtime.CompilerServices.MethodImplOptions.NoInlining
                    )]
                internal PutFileModule(string virtualPath,
                                       string mappedPath)
                    : base(virtualPath, mappedPath)
                    {
                        contentLength = -1;
                    }

                [System.Runtime.CompilerServices.MethodImpl(
                        System.Runtime.CompilerServices.MethodImplOptions.NoInlining
                    )]
                public override bool Process(Requests.ConnectionState2 request,
                                            HttpResponses.HttpResponse response,
                                            ServerCore.WebAppContext context)
                    {
                        // String != is an ordinal, case-sensitive comparison, so a method sent as
                        // "put" is declined as well; returning false reports the request as not
                        // handled here.
                        if (request.GetMethod() != "PUT")
                            {
                                return false;
                            }
                        // URIs outside this handler's mapped virtual path are declined in the same
                        // way, before any file access.
                        if (!CanHandle(request.GetUri()))
                            {
                                return false;
                            }

                        // Everything that touches the file system sits inside this try, so its
                        // exceptions reach the translating catch clauses below.
                        try
                            {
                                string path = GetLocalPath(request.GetUri());
                                log.Info("Putting file {0}",
                                                path);
                                // Impersonate returns a disposable scope; all file access below
                                // runs as the session user, and the using block ends the
                                // impersonation even when an exception leaves it.
                                using (context.UserSession.Impersonate())
                                    {
                                        Stream fileStream = null;
                                        VirtualFiles.VirtualFile file =
                                            context.UserSession.GetVirtualFile(
                                                path
                                            );
                                        // A directory target is rejected before the status is set
                                        // or any stream is opened, so nothing at that path is
                                        // created or truncated.
                                        if (file.DirectoryExists(context.UserSession))
                                            {
                                                throw new
                                                    EnterpriseDT.Net.FtpServer.Http.BadRequestException(
                                                        "Must upload to a file, not a directory"
                                                    );
                                            }
                                        // The status has to be chosen before OpenStream runs. The
                                        // file always exists afterwards, so checking later would
                                        // always give 200 instead of 201.
                                        if (file.Exists(context.UserSession))
                                            {
                                                response.SetStatus(HttpStatusCode.OK);
                                            }
                                        else
                                            {
                                                response.SetStatus(HttpStatusCode.Created);
                                            }

                                        // Opens the file for writing in Create mode; from here on
                                        // the file exists, which is why the status was fixed
                                        // above.
                                        fileStream = file.GetWriteStream(
                                            context.UserSession,
                                            EnterpriseDT.Net.FtpServer.FileSystem.VirtualFileMode.Create);
                                        // Declared outside the try so the finally block can see
                                        // it; it stays null if a failure happens before the
                                        // wrapper is built.
                                        BufferedStream inputStream = null;
                                        try
                                            {
                                                // Truncation makes the new body replace the old
                                                // content entirely, e.g. an existing 10000-byte file
                                                // written with a 4000-byte body ends at 4000 bytes
                                                // with no old bytes left after it.
                                                fileStream.SetLength(0);
                                                // Headers from the site's HTTP configuration are
                                                // applied to the response before the body is copied.
                                                response.SetHeaders(context.UserSession.Site.HTTPConfiguration.GetHttpHeaders());
                                                inputStream = new BufferedStream(request.GetInputStream());
                                                byte[] buffer = new byte[BufferSize];
                                                int count = 0;
                                                // Read returns 0 only at the end of the request
                                                // body; each pass writes exactly count bytes, e.g. a
                                                // 150000-byte body arrives as 65536, 65536 and 18928
                                                // bytes, then 0 ends the loop.
                                                while ((count = inputStream.Read(buffer,
                                                            0,
                                                            buffer.Length)) !=
                                                    0)
                                                    {
                                                        fileStream.Write(buffer,
                                                            0,
                                                            count);
                                                    }

                                                log.Info(
                                                    "Successfully written file {0}",
                                                    path
                                                );
                                            }
                                        catch (Exception ex)
                                            {
                                                // Logs the failure and rethrows with a bare throw,
                                                // keeping the original stack trace; the outer catch
                                                // clauses then translate it.
                                                log.Error(
                                                    "Put failed: " +
                                                    ex.Message
                                                );
                                                throw;
                                            }
                                        finally
                                            {
                                                // Each close has its own try, so a failure closing
                                                // the file does not stop the input stream from
                                                // closing. Close errors are only logged, never
                                                // thrown, so they cannot replace an exception
                                                // already in flight.
                                                try
                                                    {
                                                        fileStream.Close();
                                                    }
                                                catch (Exception ex)
                                                    {
                                                        log.Error(
                                                            "Failed to close server write stream: " +
                                                            ex.Message
                                                        );
                                                    }
                                                try
                                                    {
                                                        // The null check covers failures before the
                                                        // BufferedStream was created at the earlier
                                                        // assignment.
                                                        if (inputStream !=
                                                            null)
                                                            {
                                                                inputStream.Close();
                                                            }
                                                    }
                                                catch (Exception ex)
                                                    {
                                                        log.Error(
                                                            "Failed to close response stream: " +
                                                            ex.Message
                                                        );
                                                    }
                                            }
                                    }
                            }
                        catch (EnterpriseDT.Net.FtpServer.FileSystem.VirtualFileExpiredException)
                            {
                                // An expired virtual file is reported to the caller as a
                                // GoneException.
                                throw new
                                    EnterpriseDT.Net.FtpServer.Http.GoneException();
                            }
                        catch (EnterpriseDT.Net.FtpServer.Http.NotFoundException ex)
                            {
                                // A NotFoundException is passed on as it is, so the general catch
                                // at the end does not wrap it as an internal server error.
                                throw ex;
                            }
                        catch (EnterpriseDT.Net.FtpServer.FileSystem.InvalidVirtualPathException ex)
                            {
                                // Invalid virtual paths are logged with the request path and
                                // turned into a NotFoundException with the message "Page not
                                // found".
                                log.Warn(
                                    "Invalid path '" +
                                    request.GetUri().AbsolutePath +
                                    "': " +
                                    ex.Message
                                );
                                throw new
                                    EnterpriseDT.Net.FtpServer.Http.NotFoundException(
                                        "Page not found",
                                        ex
                                    );
                            }
                        catch (EnterpriseDT.Net.FtpServer.FileSystem.VirtualFilePermissionException ex)
                            {
                                // File-system permission failures become an UnauthorizedException
                                // carrying the original message.
                                log.Warn(
                                    "Permission problem '" +
                                    request.GetUri().AbsolutePath +
                                    "': " +
                                    ex.Message
                                );
                                throw new
                                    EnterpriseDT.Net.FtpServer.Http.UnauthorizedException(
                                        ex.Message,
                                        ex
                                    );
                            }
                        catch (EnterpriseDT.Net.FtpServer.FileSystem.VirtualNotFoundException ex)
                            {
                                // A virtual item that was not found is handled like an invalid
                                // path: logged and rethrown as NotFoundException.
                                log.Warn(
                                    "Invalid path '" +
                                    request.GetUri().AbsolutePath +
                                    "': " +
                                    ex.Message
                                );
                                throw new
                                    EnterpriseDT.Net.FtpServer.Http.NotFoundException(
                                        "Page not found",
                                        ex
                                    );
                            }
                        catch (EnterpriseDT.Net.FtpServer.Core.PlugInPermissionException ex)
                            {
                                // A plug-in permission failure is rethrown as
                                // UnauthorizedException with a fixed message, not the original
                                // one.
                                log.Warn(
                                    "Permission problem '" +
                                    request.GetUri().AbsolutePath +
                                    "': " +
                                    ex.Message
                                );
                                throw new
                                    EnterpriseDT.Net.FtpServer.Http.UnauthorizedException(
                                        "Permission to web-app denied",
                                        ex
                                    );
                            }
                        catch (Exception ex)
                            {
                                // Catch-all for anything not matched above; C# takes the first
                                // matching catch, so the specific clauses must stay before this
                                // one or they would never run.
                                log.Warn(
                                    "Failed to process file '" +
                                    request.GetUri().AbsolutePath +
                                    "': " +
                                    ex.Message
                                );
                                throw new
                                    EnterpriseDT.Net.FtpServer.Http.InternalServerException(
                                        "Failed to process file",
                                        ex
                                    );
                            }
                        // Only reached once the file is fully written and both streams are closed;
                        // true tells the caller this handler produced the response.
                        return true;
                    }

                [System.Runtime.CompilerServices.MethodImpl(
                        System.Runtime.CompilerServices.MethodImplOptions.NoInlining
                    )]
                static PutFileModule()
                    {
                        // Runs once, before the first instance is created or any static member is
                        // used, so every instance sees these values set.
                        log =
                            EnterpriseDT.Util.Debug.Logger.GetLogger(
                                "FilePutModule"
                            );
                        BufferSize = 65536;
                        TimeoutMillis = 120000;
                    }
            }
    }
