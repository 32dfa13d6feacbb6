using System.Windows.Forms;

using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.FileSystem;
using Plugins;

namespace EnterpriseDT.Net.FtpServer.Admin
{
  /// <summary>
  /// The plugin has no settings. It reports itself as not user-configurable, and no dialog is ever
  /// shown.
  /// </summary>
  public class AdminAdapterEditor : IPlugIn, IConfigurablePlugin
	{
		public void  Initialize(IObjectProvider objectProvider, ConfigDataSet.PlugInRow plugInRow)
		{
		}

		public void Dispose()
		{
		}

    public bool IsUserConfigurable
    {
      get
      {
        return false;
      }
    }

    public bool ShowConfigDialog(IWin32Window parent, FileSystemNode node)
    {
      return false;
    }

    public string GetNodeConfigDescription(FileSystemNode node)
    {
      return "Administration Adapter";
    }
  }
}
