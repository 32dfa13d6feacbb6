using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Util.Debug;

namespace EnterpriseDT.Net.FtpServer.Manager.View.ControlPanel
{
	/// <summary>
	/// Debug screen that starts and stops the server's sites one at a time (through the admin
	/// API), and all of them at once.
	/// </summary>
	public class SiteControlPanel : ViewBase
	{
		private IContainer components = new Container();
		private BindingSource siteBindingSource;
		private DevExpress.XtraGrid.GridControl siteGrid = new DevExpress.XtraGrid.GridControl();
		private DevExpress.XtraGrid.Views.Grid.GridView siteView = new DevExpress.XtraGrid.Views.Grid.GridView();
		private FlowLayoutPanel buttons = new FlowLayoutPanel();
		private Label status = new Label();
		private Logger log = Logger.GetLogger("SiteControlPanel");

		public SiteControlPanel()
		{
			siteBindingSource = new BindingSource(components);
			siteBindingSource.DataMember = "Site";
			siteBindingSource.DataSource = new ConfigDataSet();
			siteBindingSource.Sort = "Name";
			siteView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { Column("Name", 0), Column("Enabled", 1), Column("System", 2) });
			siteView.GridControl = siteGrid;
			siteView.OptionsBehavior.Editable = false;
			siteView.OptionsView.ShowGroupPanel = false;
			siteGrid.MainView = siteView;
			siteGrid.DataSource = siteBindingSource;
			siteGrid.Dock = DockStyle.Fill;
			siteGrid.Name = "siteGrid";
			AddButton("Start site", delegate { ServerHost.AdminServerLink.GetInstance().StartSite(CurrentSiteID); });
			AddButton("Stop site", delegate { ServerHost.AdminServerLink.GetInstance().StopSite(CurrentSiteID); });
			AddButton("Start all", delegate { ServerHost.AdminServerLink.GetInstance().StartSites(); });
			AddButton("Stop all", delegate { ServerHost.AdminServerLink.GetInstance().StopSites(); });
			status.AutoSize = true;
			status.Name = "status";
			buttons.Controls.Add(status);
			buttons.Dock = DockStyle.Top;
			buttons.Height = 32;
			Controls.Add(siteGrid);
			Controls.Add(buttons);
			Name = "SiteControlPanel";
			ViewOpening += new CancelEventHandler(OnViewOpening);
		}

		private static DevExpress.XtraGrid.Columns.GridColumn Column(string field, int index)
		{
			DevExpress.XtraGrid.Columns.GridColumn column = new DevExpress.XtraGrid.Columns.GridColumn();
			column.FieldName = field;
			column.Caption = field;
			column.Name = "col" + field;
			column.VisibleIndex = index;
			column.Visible = true;
			column.Width = 150;
			return column;
		}

		private Guid CurrentSiteID
		{
			get { return ((ConfigDataSet.SiteRow)((DataRowView)siteBindingSource.Current).Row).SiteID; }
		}

		private void AddButton(string text, MethodInvoker action)
		{
			Button button = new Button();
			button.Text = text;
			button.Width = 90;
			button.Click += delegate
			{
				try
				{
					action();
				}
				catch (Exception ex)
				{
					MessageBoxes.MessageDialog.ShowError(this, text + " failed", ex, log);
				}
				ShowStatus();
			};
			buttons.Controls.Add(button);
		}

		private void OnViewOpening(object sender, CancelEventArgs e)
		{
			ShowStatus();
		}

		private void ShowStatus()
		{
			try
			{
				status.Text = ServerHost.AdminServerLink.GetInstance().AreSitesRunning() ? "Sites running" : "Sites stopped";
			}
			catch (Exception ex)
			{
				status.Text = ex.Message;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}
	}
}
