using EnterpriseDT.Net.FtpServer.Extensions.ElFinder.DTO;
using ErrorResponses;

namespace EnterpriseDT.Net.FtpServer.Extensions.ElFinder.ErrorResults
{
    /// <summary>
    /// Makes the connector's answers for errors of the file system.
    /// </summary>
    public static class ResultFactory
    {
        /// <summary>
        /// {"error": "errUnknown"} with no arguments, {"error": code} with one and
        /// {"error": [code, args...]} with more.
        /// </summary>
        public static ConnectorResult CreateErrorResult(params string[] messages)
        {
            if (messages.Length == 0)
                return new ConnectorResult(new ErrorResult("errUnknown"));
            if (messages.Length == 1)
                return new ConnectorResult(new ErrorResult(messages[0]));
            return new ConnectorResult(new ComplexError(messages));
        }
    }
}
