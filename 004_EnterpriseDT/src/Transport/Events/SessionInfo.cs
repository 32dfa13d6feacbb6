using System;
using EnterpriseDT.Net.Ssh;

namespace Transport.Events
{
    /// <summary>
    /// The answer to a channel that the peer opens (IChannelEvents.Negotiate): whether it is
    /// accepted, and the folder, user id and groups it would run as.
    /// </summary>
    internal class SessionInfo
    {
        internal bool Accept;
        internal string Directory;
        internal int Uid;
        internal string[] Groups;
    }

    /// <summary>
    /// The login that a channel was opened under (IChannelEvents.AttachChannel).
    /// </summary>
    internal class AuthenticationEventArgs : EventArgs
    {
        internal AuthenticationEventArgs(string userName, AuthenticationType method)
        {
            UserName = userName;
            Method = method;
        }

        internal string UserName { get; private set; }

        internal AuthenticationType Method { get; private set; }
    }
}
