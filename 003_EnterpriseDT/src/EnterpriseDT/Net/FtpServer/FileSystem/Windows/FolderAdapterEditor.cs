using System;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using EnterpriseDT.Net.FtpServer.Admin;
using EnterpriseDT.Net.FtpServer.Core;

namespace EnterpriseDT.Net.FtpServer.FileSystem
{
	/// <summary>
	/// The manager's editor of the virtual folders (the root adapter's nodes): they hold only
	/// other folders, so there is nothing to configure and no description.
	/// </summary>
	public class VirtualFolderAdapterEditor : FileSystemAdapterEditor
	{
		public override bool IsUserConfigurable
		{
			get { return false; }
		}

		public override string GetNodeConfigDescription(IFileSystemNode node)
		{
			return "";
		}
	}
}

namespace EnterpriseDT.Net.FtpServer.FileSystem.Windows
{
	/// <summary>
	/// The manager's editor of the folders that map a directory of the server's machine (the
	/// Windows folder adapter): the node's configuration is the directory's path, chosen in a
	/// dialog that browses the server's directories through the admin API.
	/// </summary>
	public class FolderAdapterEditor : FileSystemAdapterEditor, IWindowsAdaptorEditor
	{
		/// <summary>
		/// A bare drive such as "D:" or "D:\".
		/// </summary>
		private static readonly Regex driveRoot = new Regex(@"^[A-Z]:\\?$");

		private IObjectProvider objectProvider;

		public override void Initialize(IPlugInInfo info)
		{
			objectProvider = info.ObjectProvider;
		}

		public bool IsUserDependent(FileSystemNode node)
		{
			// A path that holds the user-name or domain macro resolves to a different folder
			// for each user.
			return node.Configuration != null
				&& (node.Configuration.Contains(MacroConstants.MacroNames.UserNameToken)
					|| node.Configuration.Contains(MacroConstants.MacroNames.DomainNameToken));
		}

		public override bool ShowConfigDialog(IWin32Window parent, IFileSystemNode node)
		{
			IRemoteAccess remote = objectProvider != null ? objectProvider.GetObject("remoteaccess") as IRemoteAccess : null;
			using (FolderConfigDialog form = new FolderConfigDialog(remote))
			{
				form.SetPath(node.Configuration ?? "");
				if (form.ShowDialog(parent) != DialogResult.OK)
					return false;
				string path = form.GetPath();
				// A new folder is named from its directory (a drive root from its letter, e.g.
				// "D-drive"); a later edit keeps the name chosen.
				if (node.Configuration == null)
				{
					string name = driveRoot.IsMatch(path) ? path[0] + "-drive"
						: Path.GetFileName(path.TrimEnd('/', '\\'));
					if (!string.IsNullOrEmpty(name))
						node.Name = name;
				}
				node.Configuration = path;
				return true;
			}
		}

		public override string GetNodeConfigDescription(IFileSystemNode node)
		{
			return node.Configuration ?? "";
		}
	}

	/// <summary>
	/// The directory of the server's machine a folder maps: typed, or chosen from the server's
	/// directories (double-click to open one, ".." to go up).
	/// </summary>
	public class FolderConfigDialog : Form
	{
		private readonly IRemoteAccess remote;
		private readonly TextBox path = new TextBox();
		private readonly ListBox folders = new ListBox();
		private readonly Label status = new Label();

		public FolderConfigDialog(IRemoteAccess remote)
		{
			this.remote = remote;
			Text = "Folder on the server";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(380, 300);

			Label label = new Label();
			label.Text = "Path of the directory on the server's machine:";
			label.SetBounds(8, 8, 364, 16);
			path.SetBounds(8, 26, 364, 20);
			path.Name = "path";
			Label browse = new Label();
			browse.Text = "Directories (double-click to open):";
			browse.SetBounds(8, 54, 364, 16);
			folders.SetBounds(8, 72, 364, 170);
			folders.Name = "folders";
			folders.DoubleClick += new EventHandler(OnFolderOpened);
			status.SetBounds(8, 244, 364, 16);
			status.ForeColor = Color.DarkRed;

			Button ok = new Button();
			ok.Text = "OK";
			ok.Name = "ok";
			ok.SetBounds(216, 268, 76, 23);
			ok.Click += new EventHandler(OnOK);
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(296, 268, 76, 23);
			Controls.AddRange(new Control[] { label, path, browse, folders, status, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		public void SetPath(string value)
		{
			path.Text = value;
		}

		public string GetPath()
		{
			return path.Text.Trim();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			ListFolders(GetPath());
		}

		/// <summary>
		/// Lists the subdirectories of the path (the drives, or "/", for an empty one); a path
		/// the server cannot list leaves the list empty with the reason below it.
		/// </summary>
		private void ListFolders(string dir)
		{
			folders.Items.Clear();
			status.Text = "";
			if (remote == null)
				return;
			try
			{
				string listed = dir.Length == 0 && Path.DirectorySeparatorChar == '/' ? "/" : dir;
				if (listed.Length > 0)
					folders.Items.Add("..");
				foreach (FileSystemEntry entry in remote.GetFileSystemEntries(listed, 0, 0))
				{
					if (entry.Type != "File")
						folders.Items.Add(new Entry(entry));
				}
			}
			catch (Exception ex)
			{
				status.Text = ex.Message;
			}
		}

		private void OnFolderOpened(object sender, EventArgs e)
		{
			object item = folders.SelectedItem;
			if (item == null)
				return;
			string dir;
			if (item is Entry)
			{
				dir = ((Entry)item).FullName;
			}
			else
			{
				string current = GetPath().TrimEnd('/', '\\');
				dir = Path.GetDirectoryName(current.Length == 0 ? "/" : current);
				if (dir == null)
					dir = "";
			}
			path.Text = dir;
			ListFolders(dir);
		}

		private void OnOK(object sender, EventArgs e)
		{
			if (GetPath().Length == 0)
			{
				status.Text = "Enter the path of a directory.";
				return;
			}
			DialogResult = DialogResult.OK;
		}

		private class Entry
		{
			internal readonly string FullName;
			private readonly string name;

			internal Entry(FileSystemEntry entry)
			{
				FullName = entry.FullName;
				name = entry.Name;
			}

			public override string ToString()
			{
				return name;
			}
		}
	}
}
