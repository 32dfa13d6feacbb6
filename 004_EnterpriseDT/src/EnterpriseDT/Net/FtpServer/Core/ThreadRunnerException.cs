/*
 * Exception for thread-runner failures in the FTP server core, passing a message format and
 * arguments on to ServerErrorException.
 */
namespace EnterpriseDT.Net.FtpServer.Core
{
    using System;

    public class ThreadRunnerException : ServerErrorException
    { 
        public ThreadRunnerException(string messageFormat, params object[] messageArguments) : 
            base(messageFormat, messageArguments) {}
        
        /// <summary>
        /// This overload also keeps the causing exception.
        /// </summary>
        public ThreadRunnerException(Exception innerException, string messageFormat, params object[] messageArgs) : 
            base(innerException, messageFormat, messageArgs) {}
    }
}
