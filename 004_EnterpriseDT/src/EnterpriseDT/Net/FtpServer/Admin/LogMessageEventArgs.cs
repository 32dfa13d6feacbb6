/*
 * Event data holding log messages as an array; a single message is wrapped in a one-element array,
 * and a passed array is stored as is.
 */
using System;

namespace EnterpriseDT.Net.FtpServer.Admin
{
	public class LogMessageEventArgs : EventArgs
	{
		private LogMessage[] messages;

		public LogMessageEventArgs(LogMessage message)
		{
			this.messages = new LogMessage[]{message};
		}

		public LogMessageEventArgs(LogMessage[] messages)
		{
			this.messages = messages;
		}

		public LogMessage[] Messages
		{
			get { return messages; }
		}
	}
}
