using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// What synchronizing does with a pair of files.
	/// </summary>
	public enum FTPSyncAction
	{
		/// <summary>Nothing</summary>
		None,
		/// <summary>The local file is uploaded</summary>
		Upload,
		/// <summary>The remote file is downloaded</summary>
		Download,
		/// <summary>The target file is deleted</summary>
		Delete
	}
}

namespace EnterpriseDT.Net.Ftp.Forms
{
	/// <summary>
	/// Called when two files are compared; the handler may change the action and the match text.
	/// </summary>
	public delegate void FTPCompareEventHandler(object sender, FTPCompareEventArgs e);

	/// <summary>
	/// Called when a row of a synchronize view is clicked.
	/// </summary>
	public delegate void FTPSyncItemClickEventHandler(object sender, FTPSyncItemClickEventArgs e);

	/// <summary>
	/// A pair of files being compared, with the action and match text the view will show.
	/// </summary>
	public class FTPCompareEventArgs : EventArgs
	{
		private FTPFileSyncPair syncPair;
		private FTPSyncAction action;
		private string match;

		internal FTPCompareEventArgs(FTPFileSyncPair syncPair, FTPSyncAction action, string match)
		{
			this.syncPair = syncPair;
			this.action = action;
			this.match = match;
		}

		/// <summary>The local and remote file.</summary>
		public FTPFileSyncPair SyncPair { get { return syncPair; } }

		/// <summary>What synchronizing will do with the pair.</summary>
		public FTPSyncAction Action { get { return action; } set { action = value; } }

		/// <summary>How the two files differ, as shown in the view.</summary>
		public string Match { get { return match; } set { match = value; } }
	}

	/// <summary>
	/// A mouse click on a row of a synchronize view (the row is null when no row was hit).
	/// </summary>
	public class FTPSyncItemClickEventArgs : MouseEventArgs
	{
		private FTPSynchronizeViewItem item;

		internal FTPSyncItemClickEventArgs(Point location, MouseButtons button, int clicks, FTPSynchronizeViewItem item)
			: base(button, clicks, location.X, location.Y, 0)
		{
			this.item = item;
		}

		/// <summary>The row clicked.</summary>
		public FTPSynchronizeViewItem Item { get { return item; } }
	}

	/// <summary>
	/// Row of a synchronize view: file name, match, action, local and remote dates and sizes.
	/// </summary>
	public class FTPSynchronizeViewItem : ListViewItem
	{
		private FTPFileSyncPair syncPair;
		private string match;
		private FTPSyncAction action;
		private string dateFormat = "g";
		private FTPSynchronizeView.Messages messages = new FTPSynchronizeView.Messages();

		/// <summary>Creates an empty row with its seven columns.</summary>
		public FTPSynchronizeViewItem()
		{
			for (int i = 1; i < 7; i++)
				SubItems.Add("");
		}

		internal void SetDateFormat(string format)
		{
			dateFormat = format;
			Update();
		}

		internal void SetMessages(FTPSynchronizeView.Messages messages)
		{
			this.messages = messages;
			Update();
		}

		/// <summary>The local and remote file of the row.</summary>
		public FTPFileSyncPair SyncPair
		{
			get { return syncPair; }
			set { syncPair = value; Update(); }
		}

		/// <summary>How the two files differ.</summary>
		public string Match
		{
			get { return match; }
			set { match = value; Update(); }
		}

		/// <summary>What synchronizing does with the pair.</summary>
		public FTPSyncAction Action
		{
			get { return action; }
			set { action = value; Update(); }
		}

		private void Update()
		{
			if (syncPair == null)
				return;
			Text = syncPair.Name;
			SubItems[1].Text = match ?? "";
			SubItems[2].Text = messages.GetActionText(action);
			SubItems[3].Text = DateText(syncPair.LocalFile);
			SubItems[4].Text = DateText(syncPair.RemoteFile);
			SubItems[5].Text = syncPair.LocalFile != null ? syncPair.LocalFile.Size.ToString() : "";
			SubItems[6].Text = syncPair.RemoteFile != null ? syncPair.RemoteFile.Size.ToString() : "";
		}

		private string DateText(FTPFile file)
		{
			if (file == null || file.LastModified == DateTime.MinValue)
				return "";
			return file.LastModified.ToString(dateFormat);
		}
	}

	/// <summary>
	/// Designer of the synchronize view (the plain control designer).
	/// </summary>
	public class FTPSynchronizeViewDesigner : ControlDesigner
	{
	}
}
