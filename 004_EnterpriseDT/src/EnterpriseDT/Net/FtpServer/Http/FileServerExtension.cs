namespace EnterpriseDT.Net.FtpServer.Http
{
    /// <summary>
    /// FileServerExtension serves files from the virtual file system
    /// </summary>
    public class FileServerExtension : WebAppExtension
    {
    }
}
