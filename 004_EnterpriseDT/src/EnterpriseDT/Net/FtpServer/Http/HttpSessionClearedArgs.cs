namespace EnterpriseDT.Net.FtpServer.Http {
    /// <summary>
    /// Tells listeners whether the session ended by expiring or by being cleared.
    /// </summary>
    public class HttpSessionClearedArgs {

        private readonly bool _expired;

        public HttpSessionClearedArgs(bool expired) {
            _expired = expired;
        }

        public bool Expired {
            get {
                return _expired;
            }
        }
    }

    /// <summary>
    /// Called when the values of an HTTP session are cleared.
    /// </summary>
    public delegate void HttpSessionClearedHandler(object sender, HttpSessionClearedArgs e);
}
