/*
 * Plug-in editor for the administration adapter that exposes no settings: setup and disposal do
 * nothing, it reports itself as not user-configurable, ShowConfigDialog returns false without
 * showing a dialog, and every node gets the same fixed description.
 */
using System.Windows.Forms;

using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.FileSystem;
using FileSystem.Plugins;

namespace EnterpriseDT.Net.FtpServer.Admin
{
  public class AdminAdapterEditor : IPlugIn, IConfigurablePlugin
	{
		public void  Initialize(IPlugInInfo info)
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

    public bool ShowConfigDialog(IWin32Window parent, IFileSystemNode node)
    {
      return false;
    }

    public string GetNodeConfigDescription(IFileSystemNode node)
    {
      return "Administration Adapter";
    }
  }
}
