using System.Net;
using VirtualFiles;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Util.Debug;
using Transports;
using Users;
using UserStores;

namespace SessionContracts
{
    /// <summary>
    /// The server's own view of a session, for the server's plug-ins that are handed an ISession:
    /// its site, user, user manager, file system and current folder.
    /// </summary>
    internal interface ISessionContext : ISession
    {
        Site Site { get; }

        FtpUser User { get; }

        PermissionNameResolver UserManager { get; }

        ILogTag LogTag { get; }

        IPEndPoint LocalEndPoint { get; }

        /// <summary>
        /// The site's virtual file system.
        /// </summary>
        VirtualFileSystem GetTransport();

        VirtualFile HomeDirectory { get; }

        /// <summary>
        /// The current folder as the user sees it.
        /// </summary>
        string GetWorkingDirectory();

        /// <summary>
        /// The connection the session logged in through; null for a session of the server itself.
        /// </summary>
        ClientConnections.ConnectionBase GetAuthenticator();
    }
}
