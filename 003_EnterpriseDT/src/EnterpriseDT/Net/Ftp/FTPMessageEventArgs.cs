namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// The event-handler argument object carrying a message
	/// </summary>
	public class FTPMessageEventArgs : FTPEventArgs
	{
		/// <summary>
		/// constructs a message event args object with the supplied message
		/// </summary>
		public FTPMessageEventArgs(string message)
		{
			// Unlike the other event args here, this constructor is public, so outside code can
			// create message events.
			theMessage = message;
		}

		/// <summary>
		/// the message carried by the event
		/// </summary>
		public string Message
		{
			get
			{
				return theMessage;
			}
		}

		/// <summary>
		/// stores the message
		/// </summary>
		private string theMessage;
	}
}
