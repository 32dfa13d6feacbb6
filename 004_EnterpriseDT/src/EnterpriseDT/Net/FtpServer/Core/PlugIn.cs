namespace EnterpriseDT.Net.FtpServer.Core
{
    /// <summary>
    /// Base of the server's plug-ins.
    /// </summary>
    public abstract class PlugIn : IPlugIn
    {
        public abstract void Initialize(IPlugInInfo info);

        public virtual void Dispose()
        {
        }
    }
}
