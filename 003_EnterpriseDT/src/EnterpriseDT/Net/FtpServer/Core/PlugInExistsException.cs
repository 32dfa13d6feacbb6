namespace EnterpriseDT.Net.FtpServer.Core
{
    /// <summary>
    /// Thrown when a plug-in is added under a name that already has one.
    /// </summary>
    public class PlugInExistsException : ServerErrorException
    {
        public PlugInExistsException(string messageFormat, params object[] messageArgs)
            : base(messageFormat, messageArgs)
        {
        }
    }
}
