namespace EnterpriseDT.Net.FtpServer.FileSystem
{
    /// <summary>
    /// A file that is no longer available because its time ran out (such as an expired share);
    /// HTTP answers it with 410 Gone.
    /// </summary>
    public class VirtualFileExpiredException : VirtualFileSystemException
    {
        public VirtualFileExpiredException(string messageFormat, params object[] messageArgs)
            : base(messageFormat, messageArgs)
        {
        }
    }
}
