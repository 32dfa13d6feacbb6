namespace EnterpriseDT.Net.FtpServer.Http
{
    /// <summary>
    /// Content types used by http server.
    /// </summary>
    public class ContentType
    {
        /// <summary>
        /// Plain text
        /// </summary>
        public const string Text = "text/plain";
        /// <summary>
        /// Html text
        /// </summary>
        public const string Html = "text/html";
        /// <summary>
        /// Javascript
        /// </summary>
        public const string Javascript = "application/javascript";
        /// <summary>
        /// XML
        /// </summary>
        public const string Xml = "text/xml";
    }
}
