using System;

namespace EnterpriseDT.Net.FtpServer.Core
{
    /// <summary>
    ///     Exception throw from inside the server code
    /// </summary>
    [Serializable]
    public partial class ServerException : Exception
    {
        /// <summary>Constructor</summary>
        public ServerException (string messageFormat, params object [] messageArgs)
	        : this (null, messageFormat, messageArgs)
        {
        }

        /// <summary>Constructor with the exception that caused this one</summary>
        public ServerException (Exception innerException, string messageFormat, params object [] messageArgs)
            : base (messageArgs != null && messageArgs.Length > 0 ? String.Format (messageFormat, messageArgs) : messageFormat, innerException)
        {
        }
    }
}
