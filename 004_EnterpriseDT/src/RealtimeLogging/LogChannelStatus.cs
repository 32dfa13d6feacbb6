namespace RealtimeLogging
{
    /// <summary>
    /// The state of the realtime log channel's connection.
    /// </summary>
    internal enum LogChannelStatus
    {
        Stopped,
        Starting,
        Running,
        Stopping
    }
}

namespace EnterpriseDT.Net.FtpServer.Admin
{
    public delegate void LogMessageEventHandler(object sender, LogMessageEventArgs e);
}
