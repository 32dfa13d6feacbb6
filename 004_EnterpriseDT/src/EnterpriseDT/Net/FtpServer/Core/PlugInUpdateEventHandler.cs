namespace EnterpriseDT.Net.FtpServer.Core
{
    /// <summary>
    /// Called when the configuration of a plug-in changes.
    /// </summary>
    public delegate void PlugInUpdateEventHandler(object sender, PlugInUpdateEventArgs e);
}
