using System;

namespace EnterpriseDT.Net.Ssh.Tallelio.SSHC
{
	/// <summary>
	/// An error of the SSH protocol or of its negotiation.
	/// </summary>
	public class SSHException : Exception
	{
		public SSHException(string message) : base(message)
		{
		}

		public SSHException(string message, Exception cause) : base(message, cause)
		{
		}
	}

	/// <summary>
	/// The server refused the user's credentials.
	/// </summary>
	public class SSHAuthenticationException : SSHException
	{
		public SSHAuthenticationException(string message) : base(message)
		{
		}
	}
}
