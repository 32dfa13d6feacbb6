using System;
using EnterpriseDT.Net.FtpServer.Core;

namespace EnterpriseDT.Net.FtpServer.Trigger
{
	/// <summary>
	/// The exception that is thrown by a trigger.
	/// </summary>
	[Serializable()]
	public class TriggerException : ServerException
	{
		#region Constructors
		/// <summary>
		/// Constructor for TriggerException.
		/// </summary>
		public TriggerException(string messageFormat, params object[] messageArgs)
			: base(messageFormat, messageArgs)
		{
		}
		#endregion // Constructors
	}
}
