using System;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Net.FtpServer.Utility;
using EnterpriseDT.Util;
using EnterpriseDT.Util.Debug;

namespace EnterpriseDT.Net.FtpServer.Http
{
    /// <summary>
    /// Base class for a web app on the file-transfer server. Initialize and SetSiteWebAppRow must
    /// both run before Process, Path or NodeID are used, because siteWebAppRow and the session are
    /// read without null checks.
    /// </summary>
    public class WebAppExtension : Extension
    {
        private static readonly Logger logger = Logger.GetLogger("WebAppExtension");

        private Site site;
        private PlugInHosts.IUserSession session;
        private ClientConnections.ConnectionBase connection;
        private ConfigDataSet.SiteWebAppRow siteWebAppRow;

        public override void Initialize(IPlugInInfo info)
        {
            base.Initialize(info);

            // These objects are fetched from the provider by key and cast directly, so a missing
            // or differently typed object fails here rather than later.
            site = (Site)info.ObjectProvider.GetObject("site");
            session = (PlugInHosts.IUserSession)info.ObjectProvider.GetObject("session");
            connection = (ClientConnections.ConnectionBase)info.ObjectProvider.GetObject("connection");
        }
        /// <summary>
        /// Checks if <paramref name="path">the path</paramref> requires authentication. When not requiring authentication, access to paths is evaluated using the anonymous-user.
        /// </summary>
        /// <param name="path"></param>
        public virtual bool RequiresAuthentication(string path)
        {
            // anonymous must be allowed, otherwise authentication is always required
            // checked first, because GetFileSystemPath can throw exception for non-logined users
            if (!IsAnonymousUser)
            {
                logger.Debug("Always requires authentication because anonymous is disabled");
                return true;
            }
            // Any failure after this point except an expired file ends up in the catch blocks
            // below, so a path that cannot be resolved always requires authentication.
            try
            {
                // if the path is contained in a subhome, change it to the file-system path
                string fsPath = GetFileSystemPath(path);
                // Null means this app has no NodeID, so the path is parsed as given.
                if (fsPath != null)
                {
                    path = fsPath;
                }

                VirtualFiles.VirtualFile file = session.GetVirtualFile(path);
                // no authentication required when the file can be read by the anonymous user
                if (session.GetFilePermissions(file)[PermissionBits.FileRead])
                {
                    logger.Debug("Doesn't require authentication because {0} has read-permission for file {1}", Session.UserName, file.FullPath);
                    return false;
                }
                else
                {
                    // this could be a directory having an "index." file
                    if (file.DirectoryExists(session))
                    {
                        // Index names are tried in order, and the first readable one is enough to
                        // skip authentication.
                        foreach (string indexName in App.Web.FileHandling.StaticFileHandler.IndexFileNames)
                        {
                            string indexFilePath = PathUtil.Combine(path, indexName);
                            VirtualFiles.VirtualFile indexFile = session.GetVirtualFile(indexFilePath);
                            if (session.GetFilePermissions(indexFile)[PermissionBits.FileRead])
                            {
                                logger.Debug("Doesn't require authentication because {0} has read-permission for index file {1}", Session.UserName, indexFile.FullPath);
                                return false;
                            }
                        }
                        // also try the list-permission
                        if (session.GetFilePermissions(file)[PermissionBits.DirList])
                        {
                            logger.Debug("Doesn't require authentication because {0} has list-permission for directory {1}", Session.UserName, file.FullPath);
                            return false;
                        }
                    }
                }
            }
            catch (VirtualFileExpiredException )
            {
                // the Connector might have some code to re-activate archives, so it must be decided in the Process stage
                throw new GoneException();
            }
            // catch file not found etc.
            catch (Exception ex)
            {
                logger.Debug("{0} could not retrieve {1}: {2}", Session.UserName, path, ex.Message);
                return true;
            }
            // Reached when the target is not readable and is either not a directory or has no
            // readable index file and no list permission.
            logger.Debug("Requires authentication because {0} has no read or no list permission for {1}", Session.UserName, path);

            return true;
        }

        /// <summary>
        /// Download responses are handled automatically.
        /// </summary>
        public virtual void Process(WebAppRequest request, WebAppResponse response)
        {
            // A disabled web app leaves the response untouched.
            if (!this.siteWebAppRow.Enabled) return;

            // Null means no home path is configured, so no download is set and the response stays
            // as it is.
            string fsPath = GetFileSystemPath(request.Uri.AbsolutePath);
            if (fsPath != null)
            {
                response.DownloadFile = fsPath;
            }
        }

        private string GetHomePath(ISession session)
        {
            // Without a NodeID there is no subhome to map to, and callers treat null as
            // unsupported.
            Guid? nodeId = this.NodeID;
            if (nodeId.HasValue)
            {
                return this.site.FileSystem.GetFile(session, nodeId.Value, "").FullPath;
            }
            return null;
        }


        /// <summary>
        /// Returns the directory or file represented by the given URI-path within the shared virtual file system.
        /// </summary>
        /// <param name="uriPath">The path in uri-format (forward slashes as separator) that exists in the WebApp-context (shared with the Ftpserver). It is the uri-path minus the base-path of this WebApp.</param>
        /// <returns>The physical file-system path that represents the given uri-path, or null if this WebApp instance provides no support for the given uri-path.</returns>
        public virtual string GetFileSystemPath(string uriPath)
        {
            // The path is decoded before it is compared and cut, so "/files/my%20doc.txt" becomes
            // "/files/my doc.txt".
            string decodedUriPath = Uri.UnescapeDataString(uriPath);
            // Paths that step up to a parent directory are not supported.
            foreach (string segment in decodedUriPath.Split('/', '\\'))
            {
                if (segment == "..")
                {
                    return null;
                }
            }

            string homePath = this.GetHomePath(Session);
            if (homePath != null)
            {
                // when the given path equals the WebApp-path, return the directory without a filename (the WebApp itself)
                if (decodedUriPath == "/")
                {
                    return homePath + "/";
                }
                // otherwise return the path combined with the homepath
                string uriPathAdditional = decodedUriPath.Substring(this.Path.Length);
                // A bare "/" is kept as it is, so "/files/" maps to the home path combined with
                // "/".
                if (uriPathAdditional != "/" && uriPathAdditional.StartsWith("/"))
                {
                    // remove leading slash for combine-function
                    uriPathAdditional = uriPathAdditional.Substring(1);
                }
                if (uriPathAdditional.EndsWith("/"))
                {
                    // add trailing separator, in case of zip-root for example, zip roots don't
                    // equal their zip-file-name followed by '/', the user will point actually
                    // to the parent, stripping the trailing-separator will real zip-root-path
                    uriPathAdditional = PathUtil.EnsureTrailingSeparator(uriPathAdditional);
                }
                return VirtualFiles.VirtualFile.Combine(homePath, uriPathAdditional);
            }
            return null;
        }

        /// <summary>
        /// The physical file-system path within the home directory.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="fileArgument"></param>
        /// <returns>The complete file-path including file-name</returns>
        public virtual string GetUploadPath(WebAppRequest request, WebAppFileArgument fileArgument)
        {
            // Returns the request's absolute path unchanged; subclasses supply a real target.
            return request.Uri.AbsolutePath;
        }

        public virtual void SetUploadResponse(WebAppRequest request, WebAppResponse response)
        {
        }

        /// <summary>
        /// Called by the WebAppConnection when the upload operation throws an exception. The extension can send a response to inform the sessionObject.
        /// </summary>
        /// <param name="webAppRequest"></param>
        /// <param name="webAppResponse"></param>
        /// <param name="ex"></param>
        /// <returns>True if the WebAppResponse has been handled by the WebAppExtension. False when the WebApp
        /// does not provide a response or the WebAppExtension wants the ServerWebApp class to provide a response.</returns>
        public virtual bool OnUploadError(WebAppRequest webAppRequest, WebAppResponse webAppResponse, Exception ex)
        {
            // False lets the server write its own error response.
            return false;
        }

        public ISession Session
        {
            get
            {
                return session;
            }
        }

        public string Path
        {
            get
            {
                return siteWebAppRow.Path;
            }
        }        

        /// <summary>
        /// The meta-information read from the configuration via the server.
        /// </summary>
        public ConfigDataSet.SiteWebAppRow SiteWebAppRow
        {
            get
            {
                return siteWebAppRow;
            }
        }
        /// <summary>
        /// The basic-information of this WebApp such as path, name and enabled.
        /// </summary>
        public ConfigDataSet.WebAppRow WebAppRow
        {
            get
            {
                return siteWebAppRow.WebAppRow;
            }
        }
        /// <summary>
        /// The name of this WebApp read from the configuration.
        /// </summary>
        public string Name
        {
            get
            {
                return WebAppRow.Name;
            }
        }
        public Guid? NodeID
        {
            get
            {
                // A null NodeID in the configuration row means the app is not bound to a subhome.
                if (WebAppRow.IsNodeIDNull())
                {
                    return null;
                }
                return WebAppRow.NodeID;
            }
        }

        internal void SetSiteWebAppRow(ConfigDataSet.SiteWebAppRow siteWebAppRow)
        {
            this.siteWebAppRow = siteWebAppRow;
        }
        public string GetMimeType(string extension)
        {
            string type = site.HTTPConfiguration.GetMimeType(extension);
            // Extensions without a configured type are served as generic binary data.
            if (type == null)
            {
                return "application/octet-stream";
            }
            return type;
        }

        protected bool IsBasicAuthentication
        {
            get
            {
                return site.HTTPConfiguration.IsHttpBasicAuthEnabled();
            }
        }

        private bool IsAnonymousUser
        {
            get
            {
                // The checks run in order. Each failing check logs a warning and returns false, so
                // the first reason found is the one reported.
                if (!site.HTTPConfiguration.IsAnonymousHttpEnabled())
                    return false;

                // is the anonymous user allowed to use http
                Users.FtpUser anonymous = site.UserManager.GetAnonymousUser(site);

                if (!anonymous.Enabled)
                {
                    logger.Warn("anonymous user disabled");
                    return false;
                }
                if (site.UserManager.IsExpired(anonymous))
                {
                    logger.Warn("Anonymous user expired on {0}", anonymous.ExpiryDate);
                    return false;
                }
                // Secure connections check the HTTPS flag and all others check the HTTP flag; the
                // two are never combined.
                if (((global::Http.Connections.HttpConnection)connection).IsSecure())
                {
                    if (!anonymous.HTTPSEnabled)
                    {
                        logger.Warn("HTTPS disabled for anonymous user");
                        return false;
                    }
                }
                else if (!anonymous.HTTPEnabled)
                {
                    logger.Warn("HTTP disabled for anonymous user");
                    return false;
                }
                return true;
            }
        }

    }
}
