using System;

namespace EnterpriseDT.Net.FtpServer.Core
{
	/// <summary>
	/// EventArgs for close events
	/// </summary>
	public class SessionClosedEventArgs : EventArgs
	{
        private ISession session; 

        /// <summary>
        /// Create new EventArgs for a closed item
        /// </summary>
        /// <param name="session">The closed item</param>
        public SessionClosedEventArgs( ISession session )
        {
            // The session is stored as given; null is not rejected, and Session then returns null.
            this.session = session;
        }

        /// <summary>
        /// Accessor to the closed item
        /// </summary>
        public ISession Session
        {
            get { return session; }
        }
    }
}
