using System;
using EnterpriseDT.Util.Debug;
using FtpGateway;

namespace LogTagging
{
	/// <summary>
	/// Clears the log tag while in this block context and sets it to a tagged object
	/// if it has one
	/// </summary>
	internal class LogTagScope : IDisposable
	{
		#region Fields
		ILogTag fTag;
		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="connection">Connection with a tag</param>
		public LogTagScope(GatewaySession connection)
		{			
			// The current tag is saved so that Dispose can restore it; scopes may nest as long as
			// they are disposed in reverse order.
			fTag = Logger.GetTag();
			// The tag is cleared before setting the new one so that the connection's tag replaces
			// the caller's rather than being combined with it.
			Logger.ClearTag();
			Logger.SetTag(connection.GetLogTag());
		}

		/// <summary>
		/// Dispose
		/// </summary>
		public void Dispose()
		{
			Logger.ClearTag();
			Logger.SetTag(fTag);
		}
	}
}
