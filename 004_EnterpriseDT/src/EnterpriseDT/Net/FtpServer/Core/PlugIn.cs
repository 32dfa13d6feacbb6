namespace EnterpriseDT.Net.FtpServer.Core
{
    /// <summary>
    /// Base of the server's plug-ins.
    /// </summary>
    public abstract class PlugIn : IPlugIn
    {
        public abstract void Initialize(IPlugInInfo info);

        /// <summary>
        /// The ID of the plug-in's row in the configuration, set when the plug-in manager makes it.
        /// </summary>
        public System.Guid PlugInIdentifier { get; internal set; }

        public virtual void Dispose()
        {
        }
    }
}
