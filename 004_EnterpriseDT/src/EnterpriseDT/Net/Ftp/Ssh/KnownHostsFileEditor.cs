using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace EnterpriseDT.Net.Ftp.Ssh
{
	/// <summary>
	/// Chooses the known-hosts file in the property editors.
	/// </summary>
	internal class KnownHostsFileEditor : FileNameEditor
	{
		protected override void InitializeDialog(OpenFileDialog openFileDialog)
		{
			base.InitializeDialog(openFileDialog);
			openFileDialog.Title = "Known hosts file";
			openFileDialog.Filter = "Known hosts files (known_hosts)|known_hosts|All files (*.*)|*.*";
			openFileDialog.CheckFileExists = false;
		}
	}
}
