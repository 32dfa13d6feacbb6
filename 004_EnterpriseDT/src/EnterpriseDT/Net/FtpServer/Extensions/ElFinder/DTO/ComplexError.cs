/*
 * Holds an array of error messages, kept as the same reference the constructor was given and
 * exposed read-only under the JSON field "error".
 */
using EnterpriseDT.Util.Json;

namespace EnterpriseDT.Net.FtpServer.Extensions.ElFinder.DTO
{
    public class ComplexError
    {
        private string[] errorMessages;

        public ComplexError(string[] errorMessages)
        {
            this.errorMessages = errorMessages;
        }

        [JsonField("error")]
        public string[] ErrorMessages
        {
            get
            {
                return errorMessages;
            }
        }
    }
}
