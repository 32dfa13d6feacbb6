using PlugInHosts;
using Users;

namespace UserSessionContexts
{
    /// <summary>
    /// A session that acts as another user (the owner of a file a script reaches) from the same
    /// site and client addresses as the session it is made from, so the file system applies that
    /// user's permissions.
    /// </summary>
    internal class UserSessionContext : IUserSession
    {
        internal UserSessionContext(IUserSession session, FtpUser user)
            : base(session.Site, session.RemoteEndPoint, session.LocalEndPoint, session.LogTag)
        {
            User = user;
            SetLoggedIn(true);
        }
    }
}
