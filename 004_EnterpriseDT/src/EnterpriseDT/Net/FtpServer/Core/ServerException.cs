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
    }
}
