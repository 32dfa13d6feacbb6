namespace EnterpriseDT.Net.FtpServer.Core
{
    /// <summary>
    /// Base of the server's plug-ins.
    /// </summary>
    public abstract class PlugIn : IPlugIn
    {
        public abstract void Initialize(IPlugInInfo info);

        /// <summary>
        /// The ID of the plug-in's row in the configuration, set when it is initialized.
        /// </summary>
        public System.Guid PlugInIdentifier { get; protected set; }

        public virtual void Dispose()
        {
        }
    }
}
