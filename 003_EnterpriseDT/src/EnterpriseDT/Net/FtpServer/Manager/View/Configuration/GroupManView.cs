using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using EnterpriseDT.Net.FtpServer.Config;

namespace EnterpriseDT.Net.FtpServer.Manager.View.Configuration
{
	/// <summary>
	/// The Groups screen: the permission groups (added with the grid's new row, deleted with the
	/// link), and the users who belong to the selected group (ticked in the member list).
	/// </summary>
	public class GroupManView : ViewBase
	{
		private IContainer components = new Container();
		private BindingSource groupBindingSource;
		private SplitContainer splitContainer1 = new SplitContainer();
		private DevExpress.XtraGrid.GridControl groupGrid = new DevExpress.XtraGrid.GridControl();
		private DevExpress.XtraGrid.Views.Grid.GridView groupView = new DevExpress.XtraGrid.Views.Grid.GridView();
		private CheckedListBox members = new CheckedListBox();
		private Label membersLabel = new Label();
		private LinkLabel deleteGroup = new LinkLabel();
		private bool loading;

		public GroupManView()
		{
			groupBindingSource = new BindingSource(components);
			groupBindingSource.DataMember = "Group";
			groupBindingSource.DataSource = new ConfigDataSet();
			groupBindingSource.Sort = "Name";
			groupBindingSource.CurrentChanged += new EventHandler(OnGroupChanged);

			groupView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
				Column("Name", "Group", 0, false), Column("Description", "Description", 1, false), Column("System", "Built-in", 2, true) });
			groupView.GridControl = groupGrid;
			groupView.NewItemRowText = "Click here to add a new group.";
			groupView.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Bottom;
			groupView.OptionsView.ShowGroupPanel = false;
			groupGrid.MainView = groupView;
			groupGrid.DataSource = groupBindingSource;
			groupGrid.Dock = DockStyle.Fill;
			groupGrid.Name = "groupGrid";

			deleteGroup.Text = "Delete group";
			deleteGroup.Dock = DockStyle.Bottom;
			deleteGroup.LinkClicked += new LinkLabelLinkClickedEventHandler(OnDeleteGroup);

			membersLabel.Text = "Members of the selected group:";
			membersLabel.Dock = DockStyle.Top;
			members.Dock = DockStyle.Fill;
			members.CheckOnClick = true;
			members.Name = "members";
			members.ItemCheck += new ItemCheckEventHandler(OnMemberChecked);

			splitContainer1.Dock = DockStyle.Fill;
			splitContainer1.Panel1.Controls.Add(groupGrid);
			splitContainer1.Panel1.Controls.Add(deleteGroup);
			splitContainer1.Panel2.Controls.Add(members);
			splitContainer1.Panel2.Controls.Add(membersLabel);
			Controls.Add(splitContainer1);
			Name = "GroupManView";
			ViewOpening += new CancelEventHandler(OnViewOpening);
		}

		private static DevExpress.XtraGrid.Columns.GridColumn Column(string field, string caption, int index, bool readOnly)
		{
			DevExpress.XtraGrid.Columns.GridColumn column = new DevExpress.XtraGrid.Columns.GridColumn();
			column.FieldName = field;
			column.Caption = caption;
			column.Name = "col" + field;
			column.VisibleIndex = index;
			column.Visible = true;
			column.OptionsColumn.ReadOnly = readOnly;
			column.Width = index == 0 ? 140 : 160;
			return column;
		}

		private ConfigDataSet Config
		{
			get { return ServerHost.AdminServerLink.GetInstance().GetConfigData(); }
		}

		private ConfigDataSet.GroupRow CurrentGroup
		{
			get
			{
				DataRowView view = groupBindingSource.Current as DataRowView;
				return view == null || view.IsNew ? null : view.Row as ConfigDataSet.GroupRow;
			}
		}

		private void OnViewOpening(object sender, CancelEventArgs e)
		{
			OnGroupChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Lists the (non-system) users, ticking the members of the selected group.
		/// </summary>
		private void OnGroupChanged(object sender, EventArgs e)
		{
			loading = true;
			try
			{
				members.Items.Clear();
				ConfigDataSet.GroupRow group = CurrentGroup;
				members.Enabled = group != null;
				deleteGroup.Enabled = group != null && !group.System;
				if (group == null)
					return;
				foreach (ConfigDataSet.UserRow user in Config.User.Select("System = false", "UserName"))
				{
					bool member = Config.Membership.FindByUserIDGroupID(user.UserID, group.GroupID) != null;
					members.Items.Add(new Utility.ListBoxItem(user.UserName, user.UserID), member);
				}
			}
			finally
			{
				loading = false;
			}
		}

		private void OnMemberChecked(object sender, ItemCheckEventArgs e)
		{
			ConfigDataSet.GroupRow group = CurrentGroup;
			if (loading || group == null)
				return;
			Guid userID = (Guid)((Utility.ListBoxItem)members.Items[e.Index]).Tag;
			ConfigDataSet.MembershipRow row = Config.Membership.FindByUserIDGroupID(userID, group.GroupID);
			if (e.NewValue == CheckState.Checked && row == null)
				Config.Membership.AddMembershipRow(Config.User.FindByUserID(userID), group, DateTime.Now, DateTime.Now, null);
			else if (e.NewValue != CheckState.Checked && row != null)
				row.Delete();
		}

		private void OnDeleteGroup(object sender, LinkLabelLinkClickedEventArgs e)
		{
			ConfigDataSet.GroupRow group = CurrentGroup;
			if (group == null || group.System)
				return;
			PromptAndDelete(groupBindingSource, "Group");
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}
	}
}
