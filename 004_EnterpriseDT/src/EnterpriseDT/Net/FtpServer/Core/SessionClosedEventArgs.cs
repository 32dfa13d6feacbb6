using System;
using EnterpriseDT.Net.FtpServer.Core;

namespace EnterpriseDT.Net.FtpServer.Core 
{

	/// <summary>
	/// Event data for a closed session
	/// </summary>
	public class SessionClosedEventArgs : System.EventArgs
	{
		/// <summary>
		/// Holds the session given to the constructor; Session returns it unchanged, null included.
		/// </summary>
		ISession sess;

		/// <summary>
		/// Creates the event data for the given session
		/// </summary>
		/// <param name="session">The session that was closed</param>
		public SessionClosedEventArgs(ISession session)
		{
			sess=session;
		}

		/// <summary>
		/// The session that was closed
		/// </summary>
		public ISession Session{
			get{
				return sess;
			}
		}
	}
}
