namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// This exception is thrown when a task has been cancelled and
	/// the output stream to that task has been requested (e.g. read
	/// from, queried for contents length, )
	/// </summary>
	public class FTPTaskCancelledException : FTPException
	{
		public FTPTaskCancelledException(string message) : base(message)
		{
		}
	}
}
