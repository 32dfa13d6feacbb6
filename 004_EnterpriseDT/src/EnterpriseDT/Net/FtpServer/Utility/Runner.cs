namespace EnterpriseDT.Net.FtpServer.Utility
{
    /// <summary>
    /// Work run when a timed event is due.
    /// </summary>
    internal delegate void Runner();
}
