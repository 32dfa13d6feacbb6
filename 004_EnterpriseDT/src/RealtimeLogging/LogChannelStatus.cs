namespace RealtimeLogging
{
    /// <summary>
    /// The state of a realtime log channel: connecting, streaming, closing or closed.
    /// </summary>
    internal enum LogChannelStatus
    {
        Stopped,
        Starting,
        Running,
        Stopping
    }
}
