using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.FileSystem;
using System.Windows.Forms;

namespace Plugins
{
    /// <summary>A plug-in that can be configured by the user using a config dialog.</summary>
    internal interface IConfigurablePlugin : IPlugIn
    {
        /// <summary>
        /// The config dialog is used only when this is true.
        /// </summary>
        bool IsUserConfigurable { get; }
        /// <summary>
        /// Returns the dialog's result. The owner window parents the dialog.
        /// </summary>
        bool ShowConfigDialog(IWin32Window owner, FileSystemNode node);
        /// <summary>
        /// Gives the text that describes the plug-in's settings for the given node.
        /// </summary>
        string GetNodeConfigDescription(FileSystemNode node);
    }
}
