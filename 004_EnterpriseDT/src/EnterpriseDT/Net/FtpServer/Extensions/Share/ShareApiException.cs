/*
 * A server exception that carries an integer code with its formatted message, such as 104 for
 * share-index read errors.
 */
using EnterpriseDT.Net.FtpServer.Core;

namespace EnterpriseDT.Net.FtpServer.Extensions.Share
{
    public class ShareApiException : ServerException
    {
        private int code;

        public ShareApiException(int code, string messageFormat,
            params string[] messageArgs)
            : base(messageFormat, messageArgs)
        {
            // The code is kept apart from the message so callers can read it through Code.
            this.code = code;
        }

        public int Code
        {
            get
            {
                return code;
            }
        }
    }
}
