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

namespace EnterpriseDT.Net.FtpServer.Core
{
    /// <summary>
    /// An error of the server's own state or configuration (as opposed to a client's request).
    /// </summary>
    [Serializable]
    public class ServerErrorException : ServerException
    {
        public ServerErrorException (string messageFormat, params object [] messageArgs)
            : base (messageFormat, messageArgs)
        {
        }

        public ServerErrorException (Exception innerException, string messageFormat, params object [] messageArgs)
            : base (innerException, messageFormat, messageArgs)
        {
        }
    }
}
