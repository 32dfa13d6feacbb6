namespace EnterpriseDT.Net.FtpServer.Admin
{
    /// <summary>
    /// Decides whether a logging event goes into an event buffer (as the realtime log's
    /// EventQueueAppender asks); false leaves it out.
    /// </summary>
    internal delegate bool EventBufferFilter(log4net.Core.LoggingEvent loggingEvent);
}
