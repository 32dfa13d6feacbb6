using System;

namespace EnterpriseDT.Net.FtpServer.Core
{
    /// <summary>
    /// A plug-in of the server (file-system adapter, authenticator, trigger, extension), made
    /// from its row of the configuration and initialized with that row's details.
    /// </summary>
    public interface IPlugIn : IDisposable
    {
        void Initialize(IPlugInInfo info);
    }

    /// <summary>
    /// What a plug-in is told about itself when it is initialized.
    /// </summary>
    public interface IPlugInInfo
    {
        /// <summary>
        /// Provides the objects the plug-in works with ("site", "server", "filesystem").
        /// </summary>
        IObjectProvider ObjectProvider { get; }

        Guid PlugInIdentifier { get; }

        string PlugInName { get; }

        string PlugInConfiguration { get; }

        /// <summary>
        /// The folder of the plug-in's own files, or null.
        /// </summary>
        string PlugInConfigurationPath { get; }
    }
}
