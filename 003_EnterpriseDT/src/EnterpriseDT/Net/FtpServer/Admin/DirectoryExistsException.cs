using System;

namespace EnterpriseDT.Net.FtpServer.Admin
{
	/// <summary>
	/// Thrown when a directory already exists.
	/// </summary>
	public class DirectoryExistsException : Exception
	{
    /// <summary>
    /// Constructor with only message.
    /// </summary>
    /// <param name="message">The exception message.</param>
    public DirectoryExistsException(string message): base(message)
    {
    }
  }
}
