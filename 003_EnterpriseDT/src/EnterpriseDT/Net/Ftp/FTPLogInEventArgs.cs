namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// The event-handler argument object for log-in notifications
	/// </summary>
	public class FTPLogInEventArgs : FTPEventArgs
	{
		/// <summary>
		/// constructs a log-in event args object with the user-name, password
		/// and whether or not the log-in has taken place
		/// </summary>
		internal FTPLogInEventArgs(string userName, string password, bool hasLoggedIn)
		{
			theUserName = userName;
			// The password string is held as given and handed unchanged to every listener through
			// the Password property.
			thePassword = password;
			// When false, the log-in had not taken place at the time the event was raised.
			theHasLoggedIn = hasLoggedIn;
		}

		/// <summary>
		/// the user-name used to log in
		/// </summary>
		public string UserName
		{
			get
			{
				return theUserName;
			}
		}

		/// <summary>
		/// the password used to log in
		/// </summary>
		public string Password
		{
			get
			{
				return thePassword;
			}
		}

		/// <summary>
		/// whether or not the log-in has taken place
		/// </summary>
		public bool HasLoggedIn
		{
			get
			{
				return theHasLoggedIn;
			}
		}

		/// <summary>
		/// stores the user-name
		/// </summary>
		private string theUserName;

		/// <summary>
		/// stores the password
		/// </summary>
		private string thePassword;

		/// <summary>
		/// stores whether or not the log-in has taken place
		/// </summary>
		private bool theHasLoggedIn;
	}
}
