namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// exception thrown when a transfer fails its integrity check
	/// </summary>
	public class FTPIntegrityCheckException : FTPException
	{
		/// <summary>
		/// construct an integrity check exception with the supplied message
		/// </summary>
		public FTPIntegrityCheckException(string message) 
			: base(message)
		{
		}
	}
}
