using System;

namespace EnterpriseDT.Net.FtpServer.Core
{
    /// <summary>
    /// An object an extension attaches to a session (ISession.SessionToken) to find that session
    /// again; it is disposed when the session closes.
    /// </summary>
    public class SessionToken : IDisposable
    {
        public virtual void Dispose()
        {
        }
    }
}
