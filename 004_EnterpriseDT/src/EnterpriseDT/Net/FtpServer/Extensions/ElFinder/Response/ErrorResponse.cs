namespace EnterpriseDT.Net.FtpServer.Extensions.ElFinder.Response
{
    /// <summary>
    /// The errors the connector itself answers with.
    /// </summary>
    public enum ResponseErrorType
    {
        UNKNOWN_CMD_NAME,
        UNSPECIFIED_PARAM
    }

    /// <summary>
    /// An error answer: {"error": "errUnknownCmd"}, or with the argument it concerns,
    /// {"error": ["errCmdParams", "target"]}.
    /// </summary>
    public class ErrorResponse
    {
        private readonly object error;

        public ErrorResponse(ResponseErrorType type, params string[] args)
        {
            string code = type == ResponseErrorType.UNKNOWN_CMD_NAME ? "errUnknownCmd" : "errCmdParams";
            if (args.Length == 0)
                error = code;
            else
            {
                string[] messages = new string[args.Length + 1];
                messages[0] = code;
                args.CopyTo(messages, 1);
                error = messages;
            }
        }

        [JsonField("error")]
        public object Error
        {
            get { return error; }
        }

        public ConnectorResult AsConnectorResult()
        {
            return new ConnectorResult(this);
        }
    }
}
