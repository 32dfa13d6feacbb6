/*
 * Describes a disposable plug-in that reports whether users can configure it. It can summarize its
 * settings for a file-system node as text and show a dialog, owned by a window, for that node.
 */
namespace FileSystem.Plugins
{
    using EnterpriseDT.Net.FtpServer.Core;
    using EnterpriseDT.Net.FtpServer.FileSystem;
    using System;
    using System.Windows.Forms;

    internal interface IConfigurablePlugin : IPlugIn, IDisposable
    {
        bool IsUserConfigurable { get; }

        string GetNodeConfigDescription(IFileSystemNode node);
        bool ShowConfigDialog(IWin32Window owner, IFileSystemNode node);
    }
}
