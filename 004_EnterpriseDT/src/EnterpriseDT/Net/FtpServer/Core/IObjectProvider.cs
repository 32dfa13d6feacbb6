namespace EnterpriseDT.Net.FtpServer.Core
{
    /// <summary>
    /// Gives plug-ins and scripts the server's objects by name (such as "server").
    /// </summary>
    public interface IObjectProvider
    {
        object GetObject(string name);
    }

    /// <summary>
    /// What an unlicensed server allows: local connections only.
    /// </summary>
    internal enum ServerMode
    {
        Normal,
        RestrictedMode,
        DeveloperMode
    }
}
