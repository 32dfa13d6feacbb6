using System;
using System.Collections.Generic;
using System.Net;
using EnterpriseDT.Net.FtpServer.FileSystem;

namespace EnterpriseDT.Net.FtpServer.Core
{
    /// <summary>
    /// A client's session as file-system adapters, authenticators and other plug-ins see it: the
    /// user, the site, the home folder and the permissions of the user on a path.
    /// </summary>
    public interface ISession
    {
        /// <summary>
        /// The permissions of the session's user on a path (absolute, or relative to the current
        /// directory).
        /// </summary>
        EffectivePermissions GetFilePermissions(string relPath);

        /// <summary>
        /// The permissions of the session's user on a path relative to a node of the file system.
        /// </summary>
        EffectivePermissions GetFilePermissions(Guid nodeId, string relPath);

        int GetSessionId();

        /// <summary>
        /// Values plug-ins keep with the session.
        /// </summary>
        Dictionary<string, object> Tags { get; }

        IPEndPoint RemoteEndPoint { get; }

        /// <summary>
        /// The virtual path of the user's home folder.
        /// </summary>
        string FullHomePath { get; }

        /// <summary>
        /// The local path of the user's home folder, as its adapter maps it.
        /// </summary>
        string ExtHomePath { get; }

        string Password { get; set; }

        /// <summary>
        /// The names of the groups the user belongs to.
        /// </summary>
        string[] Groups { get; }

        /// <summary>
        /// A virtual path as the user sees it: relative to the home folder when the site makes the
        /// home folder the root.
        /// </summary>
        string GetUserRootRelativePath(string dir);

        void LoadWindowsUserProfile();

        bool IsWindowsUser { get; }

        bool IsAnonymous { get; }

        bool IsHomeRoot { get; }

        string UserName { get; }

        string DomainName { get; }

        /// <summary>
        /// The local path of the folder that holds the users' home folders.
        /// </summary>
        string DefaultHomePath { get; }

        Guid HomeNodeID { get; }

        /// <summary>
        /// The local path that a virtual path maps to.
        /// </summary>
        string GetAdapterFilePath(string vpath);

        string SiteName { get; }

        Guid SiteID { get; }

        SessionToken SessionToken { get; set; }
    }
}
