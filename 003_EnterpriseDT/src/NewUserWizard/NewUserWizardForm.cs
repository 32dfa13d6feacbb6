namespace NewUserWizard
{
	using System;
using System.Data;
	using System.Drawing;
	using System.IO;
	using System.Windows.Forms;
	using EnterpriseDT.Net.FtpServer.Config;
	using EnterpriseDT.Util.Debug;
	using HomeFolderWizard;
	using PasswordDialogs;

	/// <summary>
	/// Adds a non-Windows user to a site: asks for the user name and password, then for the
	/// home folder (HomeFolderDialog: a new folder named after the user in the site's folder for
	/// home folders, or an existing folder), and adds the user, its site membership with that
	/// home folder and its membership of the Users group to the configuration.
	/// </summary>
	internal class NewUserWizardForm : Form
	{
		private ConfigDataSet.SiteRow site;
		private TextBox userName = new TextBox();
		private PasswordEditControl password = new PasswordEditControl();
		private Logger log = Logger.GetLogger("NewUserWizardForm");
		private bool added;

		public NewUserWizardForm(ConfigDataSet.SiteRow site)
		{
			this.site = site;
			Text = "New User";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(260, 222);
			Label label = new Label();
			label.Text = "User name";
			label.SetBounds(8, 8, 240, 16);
			userName.SetBounds(8, 26, 240, 20);
			userName.Name = "userName";
			password.SetBounds(8, 52, 244, 130);
			password.Name = "password";
			Button next = new Button();
			next.Text = "Next >";
			next.SetBounds(92, 190, 76, 23);
			next.Name = "next";
			next.Click += new EventHandler(OnNext);
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(172, 190, 76, 23);
			Controls.AddRange(new Control[] { label, userName, password, next, cancel });
			CancelButton = cancel;
			FormClosing += new FormClosingEventHandler(OnFormClosing);
		}

		/// <summary>
		/// The password control's OK button closes the form with OK: it goes on as Next does.
		/// </summary>
		private void OnFormClosing(object sender, FormClosingEventArgs e)
		{
			if (DialogResult == DialogResult.OK && !added)
			{
				e.Cancel = true;
				DialogResult = DialogResult.None;
				OnNext(this, EventArgs.Empty);
			}
		}

		private ConfigDataSet Config
		{
			get { return ServerHost.AdminServerLink.GetInstance().GetConfigData(); }
		}

		private void OnNext(object sender, EventArgs e)
		{
			string name = userName.Text.Trim();
			if (name.Length == 0 || Config.User.Select("UserName = '" + name.Replace("'", "''") + "'").Length > 0)
			{
				MessageBoxes.MessageDialog.ShowMessage(this, name.Length == 0 ? "Please enter a user name." : "A user named " + name + " already exists.",
					"New User", MessageBoxIcon.Error);
				return;
			}
			if (!password.ValidatePassword())
			{
				return;
			}
			HomeFolderDialog homeFolder = new HomeFolderDialog();
			homeFolder.SetUserName(name);
			if (homeFolder.ShowDialog(this) != DialogResult.OK)
			{
				return;
			}
			try
			{
				ConfigDataSet.NodeRow home = homeFolder.IsDefaultHomeDirChosen() ? GetDefaultHomeFolder(name)
					: homeFolder.GetSelectedNode().GetNodeRow();
				AddUser(name, password.GetPassword(), home);
				added = true;
				DialogResult = DialogResult.OK;
			}
			catch (Exception ex)
			{
				MessageBoxes.MessageDialog.ShowError(this, "Could not add the user", ex, log);
			}
		}

		/// <summary>
		/// The folder named after the user in the site's folder for home folders; a new one
		/// (of the parent's type, on the directory of that name in the parent's directory, which
		/// is made on the server) if there is none.
		/// </summary>
		private ConfigDataSet.NodeRow GetDefaultHomeFolder(string name)
		{
			ConfigDataSet.NodeRow parent = Config.Node.FindByNodeID(site.DefaultHomeDirID);
			foreach (ConfigDataSet.NodeRow child in parent.GetChildNodeRows())
			{
				if (child.Name == name)
				{
					return child;
				}
			}
			ConfigDataSet.NodeRow node = Config.Node.NewNodeRow();
			node.ParentNodeRow = parent;
			node.Name = name;
			node.NodeTypeID = parent.NodeTypeID;
			// The user's own folder: the user has all rights in it, as the test user has in
			// /Home/test; its group is the parent's.
			node.Permissions = "700";
			node.GroupID = parent.IsGroupIDNull() ? SessionState.WellKnownIds.GetDefaultGroupID() : parent.GroupID;
			node.Configuration = parent.IsConfigurationNull() ? name : Path.Combine(parent.Configuration, name);
			Config.Node.AddNodeRow(node);
			ServerHost.AdminServerLink.GetInstance().CreateDirectory(node.Configuration);
			return node;
		}

		private void AddUser(string name, string pwd, ConfigDataSet.NodeRow home)
		{
			ConfigDataSet.UserRow user = Config.User.NewUserRow();
			user.UserName = name;
			user.Enabled = true;
			Config.User.AddUserRow(user);
			user.Password = pwd;
			if (home.RowState == DataRowState.Added)
			{
				home.OwnerID = user.UserID;
			}
			Config.SiteUser.AddSiteUserRow(site, user, DateTime.Now, DateTime.Now, home);
			ConfigDataSet.GroupRow group = Config.Group.FindByGroupID(SessionState.WellKnownIds.GetBuiltInUsersGroupID());
			Config.Membership.AddMembershipRow(user, group, DateTime.Now, DateTime.Now, null);
		}
	}
}
