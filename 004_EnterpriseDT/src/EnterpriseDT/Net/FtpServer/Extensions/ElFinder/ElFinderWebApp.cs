/*
 * Serves a file-manager connector at this web app's path plus "elfinder" and hands every other
 * path to the base web app. A Connector over a virtual-file-system driver rooted at the session's
 * home is built on first use, so Initialize must have run before any request. Process,
 * GetUploadPath and SetUploadResponse all reach the connector through ProcessFileSystemRequest,
 * which passes the request's arguments and carries request.State in and out. Results become a
 * forced file download or JSON text, and failures are turned into error results with short error
 * codes.
 */
using System;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Net.FtpServer.Http;
using EnterpriseDT.Net.FtpServer.Utility;
using EnterpriseDT.Util;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Util.Json;
using EnterpriseDT.Net.FtpServer.Extensions.ElFinder.DTO;
using EnterpriseDT.Net.FtpServer.Extensions.ElFinder.Response;
using EnterpriseDT.Net.FtpServer.Core;

namespace EnterpriseDT.Net.FtpServer.Extensions.ElFinder
{
    public class ElFinderWebApp : WebAppExtension
    {
        private static readonly Logger logger = Logger.GetLogger("ElFinderWebApp");
        /// <summary>
        /// Created lazily by ConfigureConnector, from Process or ProcessFileSystemRequest, and
        /// reused by every later call on this instance.
        /// </summary>
        private Connector connector;
        /// <summary>
        /// Set in Initialize; ConfigureConnector reads the "site" object from it.
        /// </summary>
        private IObjectProvider oP;

        public ElFinderWebApp()
        {
        }

        public override void Initialize(IPlugInInfo info)
        {
            base.Initialize(info);
            this.oP = info.ObjectProvider;
        }

        private void ConfigureConnector()
        {
            Server server = (Server)oP.GetObject("server");
            Transports.VirtualFileSystem sConfig = ((Site)oP.GetObject("site")).FileSystem;
            // The driver is bound to this web app, the site's file system and the current session,
            // and the connector sees only the roots added to it.
            ElFinderVirtualFs.VirtualFileSystemDriver config = new ElFinderVirtualFs.VirtualFileSystemDriver(this, sConfig, Session);
            AddRoot(sConfig, config, Session.FullHomePath);
            connector = new Connector(config);
        }

        /// <summary>
        /// Adds the user's home directory as a root whose alias is the home path relative to the
        /// user root, with a trailing separator ensured.
        /// </summary>
        private void AddRoot(Transports.VirtualFileSystem serverConfiguration, ElFinderVirtualFs.VirtualFileSystemDriver config, string userFullHomePath)
        {
            VirtualFiles.VirtualFile rootHome = serverConfiguration.GetFile(Session, userFullHomePath);
            string volumeAlias = Session.GetUserRootRelativePath(userFullHomePath);
            volumeAlias = PathUtil.EnsureTrailingSeparator(volumeAlias);
            VirtualRoot root = new VirtualRoot(Session, rootHome, volumeAlias);
            root.Alias = volumeAlias;
            config.AddRoot(root);
        }

        public override void Process(WebAppRequest request, WebAppResponse response)
        {
            if (this.connector == null)
            {
                ConfigureConnector();
            }
            // does the request-url equal this WebApp-path /elfinder?
            string webAppConnectorPath = VirtualFiles.VirtualFile.Combine(this.Path, "elfinder").ToLower();
            // Both sides are lowered, so the match ignores case.
            if (request.Uri.AbsolutePath.ToLower() == webAppConnectorPath)
            {
                // process the request
                ConnectorResult connectorResult;
                try
                {
                    connectorResult = ProcessFileSystemRequest(request);
                }
                catch (VirtualZipFileException zipFileEx)
                {
                    logger.Error(zipFileEx);
                    if (zipFileEx.VirtualPath != null)
                    {
                        connectorResult = ErrorResults.ResultFactory.CreateErrorResult("errNoArchive", Session.GetUserRootRelativePath(zipFileEx.VirtualPath.FullPath));
                    }
                    else
                    {
                        connectorResult = ErrorResults.ResultFactory.CreateErrorResult("errNoArchive");
                    }
                }
                catch (VirtualFileSystemException fileSystemEx)
                {
                    logger.Error(fileSystemEx);
                    if (fileSystemEx.VirtualPath != null)
                    {
                        connectorResult = ErrorResults.ResultFactory.CreateErrorResult("errAccess", Session.GetUserRootRelativePath(fileSystemEx.VirtualPath.FullPath));
                    }
                    else
                    {
                        connectorResult = ErrorResults.ResultFactory.CreateErrorResult("errAccess");
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                    connectorResult = ErrorResults.ResultFactory.CreateErrorResult();
                }
                // A download path takes precedence over data; when a result has neither, nothing
                // is written to the response.
                if (connectorResult.DownloadFilePath != null)
                {
                    response.DownloadFile = connectorResult.DownloadFilePath;
                    response.ForceDownload = true;
                    return;
                }
                if (connectorResult.Data != null)
                {
                    response.SetResponseText(JsonSerializer.SerializeObject(connectorResult.Data));
                    // The JSON is sent with a text/html content type.
                    response.ContentType = "text/html";
                    return;
                }
            }
            else
            {
                // if the filesystemadapter handles other filesystem urls
                // forward the processing to the base WebApp instance
                base.Process(request, response);
            }
        }

        /// <summary>
        /// Runs the connector on the upload request to learn where the file goes; an empty result
        /// path fails the upload with WebAppException.
        /// </summary>
        public override string GetUploadPath(WebAppRequest request, WebAppFileArgument fileArgument)
        {
            ConnectorResult connectorResult = this.ProcessFileSystemRequest(request);
            if (connectorResult.UploadFilePath == null)
            {
                throw new WebAppException("No upload-path provided");
            }
            return connectorResult.UploadFilePath;
        }

        public override void SetUploadResponse(WebAppRequest request, WebAppResponse response)
        {
            // Runs the connector again on the same request, which sees the request.State left
            // behind by earlier calls.
            AddResponse uploadResponse = (AddResponse)ProcessFileSystemRequest(request).Data;
            // when the upload is of type application/x-shockwave-flash, all chunks have to be send or flash will report an IO exception
            if (response.Tag != null)
            {
                // Tag holds the response from the previous call on this response. The new entries
                // are appended to it, and the merged response is sent and kept.
                AddResponse previousResponse = (AddResponse)response.Tag;
                // Example: if the first chunk added one entry and the second adds one, the second
                // response lists both, and Tag keeps that list for the next chunk.
                previousResponse.Added.AddRange(uploadResponse.Added);
                uploadResponse = previousResponse;
            }
            response.SetResponseText(JsonSerializer.SerializeObject(uploadResponse));
            response.ContentType = "text/html";
            response.Tag = uploadResponse;
        }

        public override bool OnUploadError(WebAppRequest request, WebAppResponse response, Exception ex)
        {
            string errorCode;
            // Exception types are tested in order, the first match picks the code, and anything
            // unmatched gets the generic "error".
            if (ex is VirtualFilePermissionException)
            {
                errorCode = "errPerm";
            }
            else if (ex is VirtualFileNotFoundException)
            {
                errorCode = "errFileNotFound";
            }
            else if (ex is VirtualDirectoryNotFoundException)
            {
                errorCode = "errFolderNotFound";
            }
            else if (ex is InvalidVirtualPathException)
            {
                errorCode = "errInvName";
            }
            else if (ex is QuotaException)
            {
                errorCode = "errUploadFileSize";
            }
            else
            {
                errorCode = "error";
            }
            ConnectorResult r = ErrorResults.ResultFactory.CreateErrorResult(errorCode);

            response.SetResponseText(JsonSerializer.SerializeObject(r.Data));
            response.ContentType = "text/html";
            // Returning true tells the caller this response has been handled here.
            return true;
        }

        private ConnectorResult ProcessFileSystemRequest(WebAppRequest request)
        {
            // Uses the GET arguments when any exist; only otherwise are POST arguments used, so a
            // request carrying both is driven by GET alone.
            OrderedDictionary<string, WebAppArgument> args = (request.GetArguments.Count > 0
                                                                  ? request.GetArguments
                                                                  : request.PostArguments);
            object state = request.State;
            // An upload reaches the connector while the form is decoded, before Process.
            if (this.connector == null)
            {
                ConfigureConnector();
            }
            ConnectorResult r = connector.Process(args, ref state);
            // State is written back so a later connector call on this request, such as
            // SetUploadResponse after GetUploadPath, continues from it.
            request.State = state;
            return r;
        }
    }
}
