using System;
using EnterpriseDT.Net.FtpServer.Core;

namespace EnterpriseDT.Net.FtpServer.Config
{
    /// <summary>
    /// Exception thrown from the configuration system. 
    /// </summary>
    public class ConfigException : ServerException
    {
        /// <summary>Constructor</summary>
        public ConfigException (string messageFormat, params object [] messageArgs)
	        : base(messageFormat, messageArgs)
        {
        }


        /// <summary>Constructor</summary>
        public ConfigException (Exception innerException, string messageFormat, params object [] messageArgs)
            : base (innerException, messageFormat, messageArgs)
        {
        }
    }
}
