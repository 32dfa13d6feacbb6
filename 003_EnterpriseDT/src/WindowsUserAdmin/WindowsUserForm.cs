namespace WindowsUserAdmin
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using EnterpriseDT.Net.FtpServer.Config;
	using EnterpriseDT.Net.FtpServer.Utility;
	using EnterpriseDT.Util.Debug;

	/// <summary>
	/// Adds existing Windows users of the server's machine to a site: lists the machine's users
	/// (asked of the server, which must be running), and adds the ticked ones that the
	/// configuration does not have yet as Windows-authenticated users of the site and members of
	/// the Users group.
	/// </summary>
	internal class WindowsUserForm : Form
	{
		private ConfigDataSet.SiteRow site;
		private CheckedListBox users = new CheckedListBox();
		private Logger log = Logger.GetLogger("WindowsUserForm");

		public WindowsUserForm(ConfigDataSet.SiteRow site, bool serverRunning)
		{
			this.site = site;
			Text = "Add Windows Users";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(300, 300);
			users.SetBounds(8, 8, 284, 252);
			users.CheckOnClick = true;
			users.Name = "users";
			Button ok = new Button();
			ok.Text = "OK";
			ok.SetBounds(132, 268, 76, 23);
			ok.Click += new EventHandler(OnOK);
			Button cancel = new Button();
			cancel.Text = "Cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.SetBounds(216, 268, 76, 23);
			Controls.AddRange(new Control[] { users, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
			if (!serverRunning)
			{
				users.Items.Add("(the server must be running to list its users)");
				users.Enabled = ok.Enabled = false;
				return;
			}
			try
			{
				foreach (WindowsUserInfo info in ServerHost.AdminServerLink.GetInstance().GetLocalMachineUsers())
				{
					if (Config.User.Select("UserName = '" + info.Name.Replace("'", "''") + "'").Length == 0)
					{
						users.Items.Add(info.Name);
					}
				}
			}
			catch (Exception ex)
			{
				log.Error("Could not list the Windows users", ex);
				users.Items.Add("(could not list the Windows users: " + ex.Message + ")");
				users.Enabled = ok.Enabled = false;
			}
		}

		private ConfigDataSet Config
		{
			get { return ServerHost.AdminServerLink.GetInstance().GetConfigData(); }
		}

		private void OnOK(object sender, EventArgs e)
		{
			ConfigDataSet.GroupRow group = Config.Group.FindByGroupID(SessionState.WellKnownIds.GetBuiltInUsersGroupID());
			foreach (string name in users.CheckedItems)
			{
				ConfigDataSet.UserRow user = Config.User.NewUserRow();
				user.UserName = name;
				user.Enabled = true;
				user.AuthenticationTypeID = Platforms.PlatformKind.WINDOWS.ID;
				Config.User.AddUserRow(user);
				Config.SiteUser.AddSiteUserRow(site, user, DateTime.Now, DateTime.Now, null);
				Config.Membership.AddMembershipRow(user, group, DateTime.Now, DateTime.Now, null);
			}
			DialogResult = DialogResult.OK;
		}
	}
}
