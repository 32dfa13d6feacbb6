using System;
using System.Collections.Generic;
using System.Data;
using EnterpriseDT.Net.FtpServer.Config;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraVerticalGrid;
using DevExpress.XtraVerticalGrid.Events;
using DevExpress.XtraVerticalGrid.Rows;
using EnterpriseDT.Net.FtpServer.Manager.View.Help;
using EnterpriseDT.Util.License;

namespace EnterpriseDT.Net.FtpServer.Manager.View.Configuration
{
	/// <summary>
	/// Editor of a site's settings (the current row of the site binding source it is loaded
	/// with): general settings, FTP/FTPS, SFTP/SCP/SSH, HTTP/HTTPS, time-outs and auto-banning.
	/// The administration site shows only its protocols and ports. Focusing a setting asks for
	/// its help topic ("Site." and the column name).
	/// </summary>
	public class SiteConfigControl : UserControl
	{
		private VGridControl grid = new VGridControl();
		private LinkLabel ipFilterLink = new LinkLabel();
		private BindingSource siteSource;
		private RepositoryItemCheckEdit checkEdit = new RepositoryItemCheckEdit();
		private RepositoryItemTextEdit textEdit = new RepositoryItemTextEdit();
		private List<EditorRow> siteOnlyRows = new List<EditorRow>();
		private List<EditorRow> professionalRows = new List<EditorRow>();
		private bool adminSite;
		private Edition edition = Edition.Professional;

		/// <summary>Raised when a setting is focused, with its help topic.</summary>
		public event HelpRequiredEventDelegate HelpRequired;

		public SiteConfigControl()
		{
			grid.Dock = DockStyle.Fill;
			grid.RowHeaderWidth = 190;
			grid.Name = "siteGrid";
			grid.RepositoryItems.AddRange(new RepositoryItem[] { checkEdit, textEdit });
			grid.FocusedRowChanged += new FocusedRowChangedEventHandler(OnFocusedRowChanged);

			Category("General",
				Row("Name", "Name", textEdit, true),
				Row("Enabled", "Enabled", checkEdit, true),
				Row("WelcomeMessage", "Welcome message", textEdit, true),
				Row("MaxConnections", "Maximum connections", textEdit, true),
				Row("MaxConnectionsPerUser", "Maximum connections per user", textEdit, true),
				Row("MaxLoginAttempts", "Maximum login attempts", textEdit, true),
				Row("HomeDirIsRoot", "Home folder is root", checkEdit, true),
				Row("AnonymousEnabled", "Anonymous logins", checkEdit, true));
			Category("FTP/FTPS",
				Row("FTPEnabled", "FTP enabled", checkEdit, false),
				Row("PortFTP", "FTP port", textEdit, false),
				Row("FTPSEnabled", "Explicit FTPS enabled", checkEdit, false),
				Row("FTPSImplicitEnabled", "Implicit FTPS enabled", checkEdit, false),
				Row("PortFTPSImplicit", "Implicit FTPS port", textEdit, false),
				Row("PASVPortMin", "Passive ports from", textEdit, true),
				Row("PASVPortMax", "Passive ports to", textEdit, true),
				Row("PASVIP", "Passive mode IP address", textEdit, true),
				Row("ActiveModeDisabled", "Active mode disabled", checkEdit, true));
			Category("SFTP/SCP/SSH",
				Row("SFTPEnabled", "SFTP enabled", checkEdit, false),
				professional(Row("SCPEnabled", "SCP enabled", checkEdit, false)),
				Row("PortSFTP", "SFTP/SCP/SSH port", textEdit, false),
				Row("SSHTerminalEnabled", "SSH terminal enabled", checkEdit, true),
				Row("SSHForwardingEnabled", "SSH forwarding enabled", checkEdit, true));
			Category("HTTP/HTTPS",
				Row("HTTPEnabled", "HTTP enabled", checkEdit, false),
				Row("PortHTTP", "HTTP port", textEdit, false),
				Row("HTTPSEnabled", "HTTPS enabled", checkEdit, false),
				Row("PortHTTPS", "HTTPS port", textEdit, false));
			Category("Time-outs (seconds)",
				Row("TimeoutIdle", "Idle", textEdit, false),
				Row("TimeoutLogin", "Login", textEdit, false),
				Row("TimeoutStalled", "Stalled transfer", textEdit, true),
				Row("TimeoutPassiveWait", "Passive connection wait", textEdit, true));
			Category("Auto-ban",
				Row("AutoBanTriggerCount", "Failed logins before ban", textEdit, false),
				Row("AutoBanTriggerPeriod", "Counted over (ms)", textEdit, false),
				Row("AutoBanDuration", "Ban duration (ms)", textEdit, false));
			ipFilterLink.Text = "IP filter rules...";
			ipFilterLink.Dock = DockStyle.Bottom;
			ipFilterLink.Name = "ipFilterLink";
			ipFilterLink.LinkClicked += new LinkLabelLinkClickedEventHandler(OnIPFilterClicked);
			Controls.Add(grid);
			Controls.Add(ipFilterLink);
			Name = "SiteConfigControl";
		}

		private void Category(string caption, params EditorRow[] rows)
		{
			CategoryRow category = new CategoryRow();
			category.Properties.Caption = caption;
			category.Name = "cat" + caption;
			category.ChildRows.AddRange(rows);
			grid.Rows.Add(category);
		}

		private EditorRow Row(string field, string caption, RepositoryItem edit, bool siteOnly)
		{
			EditorRow row = new EditorRow();
			row.Name = field;
			row.Properties.FieldName = field;
			row.Properties.Caption = caption;
			row.Properties.RowEdit = edit;
			if (siteOnly)
				siteOnlyRows.Add(row);
			return row;
		}

		private EditorRow professional(EditorRow row)
		{
			professionalRows.Add(row);
			return row;
		}

		/// <summary>
		/// Edits the current site of siteSource (userSource, the site's users, is not used
		/// here); adminSite shows only the administration site's protocols and ports.
		/// </summary>
		public void LoadView(BindingSource siteSource, BindingSource userSource, bool adminSite)
		{
			this.adminSite = adminSite;
			this.siteSource = siteSource;
			ShowRows();
			grid.DataSource = siteSource;
		}

		/// <summary>
		/// Shows the settings of the edition.
		/// </summary>
		public void OnEditionChanged(Edition edition)
		{
			this.edition = edition;
			ShowRows();
		}

		private void ShowRows()
		{
			foreach (EditorRow row in siteOnlyRows)
				row.Visible = !adminSite;
			foreach (EditorRow row in professionalRows)
				row.Visible = edition >= Edition.Professional;
		}

		/// <summary>
		/// Edits the IP filter of the site (giving it one first if it has none).
		/// </summary>
		private void OnIPFilterClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			DataRowView view = siteSource == null ? null : siteSource.Current as DataRowView;
			if (view == null)
				return;
			ConfigDataSet.SiteRow site = (ConfigDataSet.SiteRow)view.Row;
			ConfigDataSet config = (ConfigDataSet)site.Table.DataSet;
			if (site.IsIPFilterIDNull())
			{
				ConfigDataSet.IPFilterRow filter = config.IPFilter.NewIPFilterRow();
				filter.Name = site.Name;
				filter.IsDenyBeforeAllow = true;
				config.IPFilter.AddIPFilterRow(filter);
				site.IPFilterRow = filter;
			}
			using (IPFilter.IPFilterForm form = new IPFilter.IPFilterForm())
			{
				form.ConfigDataSet = config;
				form.ShowSingleFilter = true;
				form.SelectSiteRow(site);
				form.ShowDialog(this);
			}
		}

		private void OnFocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
		{
			if (HelpRequired != null && e.Row != null)
				HelpRequired(this, new HelpRequiredEventArgs("Site." + e.Row.Name));
		}
	}
}
