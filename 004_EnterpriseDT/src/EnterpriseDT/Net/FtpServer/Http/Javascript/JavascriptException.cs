/*
 * Exception type for the JavaScript host, built from a format string and arguments, optionally
 * with an inner exception, all passed on to ServerException.
 */
using System;
using EnterpriseDT.Net.FtpServer.Core;

namespace EnterpriseDT.Net.FtpServer.Http.Javascript
{
    public class JavascriptException : ServerException
    {
        public JavascriptException(string messageFormat, params object[] messageArguments)
            : base(messageFormat, messageArguments)
        {
        }

        public JavascriptException(Exception innerException, string messageFormat, params object[] messageArgs)
            : base(innerException, messageFormat, messageArgs)
        {
        }
    }
}
