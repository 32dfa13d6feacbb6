namespace EnterpriseDT.Net.FtpServer.Ftp
{
	/// <summary>
	/// The CommandState enum represents the FTP command a client
	/// has issued. Used to determine the next valid action in the sequence
	/// of commands required for a completed file transfer (such as issuing
	/// a PORT after a LIST)
	/// </summary>
	public enum CommandState
	{
			AwaitUser,
			AwaitAuth,
			/// <summary>
			/// After AUTH, until the TLS handshake is done.
			/// </summary>
			PromptForSecureConnection,
			/// <summary>
			/// Later members count on from the explicit 3, so Closed is 10.
			/// </summary>
			AwaitPassword = 3,
			AwaitAccount,
			AwaitCommand,
			Rename,
			AwaitActiveTransfer,
			AwaitPassiveTransfer,
			Transferring,
			Closed
	}
}
