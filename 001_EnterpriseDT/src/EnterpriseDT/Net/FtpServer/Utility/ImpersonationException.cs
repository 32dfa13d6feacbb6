using System;

namespace EnterpriseDT.Net.FtpServer.Utility
{
	/// <summary>
	/// Exception occurred while doing impersonation
	/// </summary>
	public class ImpersonationException : Exception
	{
		/// <summary>
		/// Creates new instance of the <see cref="ImpersonationException"/>.
		/// </summary>
		public ImpersonationException(Exception innerException,
		                              string message, params object[] args)
			: base(String.Format(message, args), innerException)
		{
		}

		/// <summary>
		/// Creates new instance of the <see cref="ImpersonationException"/>.
		/// </summary>
		public ImpersonationException(string message, params object[] args)
			: this(null, message, args)
		{
		}
	}
}
