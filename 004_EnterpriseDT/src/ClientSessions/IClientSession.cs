using System;
using PlugInHosts;
using Transports;

namespace ClientSessions
{
    /// <summary>
    /// A client's request as the scripts that serve it see it: the session it belongs to, the
    /// session's file system and the requested address.
    /// </summary>
    internal interface IClientSession
    {
        IUserSession UserSession { get; }

        VirtualFileSystem GetTransport();

        Uri GetUri();
    }
}
