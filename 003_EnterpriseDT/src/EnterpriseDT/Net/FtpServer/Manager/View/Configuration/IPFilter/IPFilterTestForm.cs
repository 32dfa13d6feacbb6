using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Properties;

namespace EnterpriseDT.Net.FtpServer.Manager.View.Configuration.IPFilter
{
	/// <summary>
	/// Tries addresses (host names are looked up) against a site's IP filter as it is being
	/// edited, and shows whether each is allowed or denied; the addresses are kept in the
	/// TestIPFilter setting.
	/// </summary>
	public class IPFilterTestForm : Form
	{
		private TextBox addresses = new TextBox();
		private ListBox results = new ListBox();

		public IPFilterTestForm()
		{
			Text = "Test IP Filter";
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			ShowInTaskbar = false;
			ClientSize = new Size(300, 240);
			Label label = new Label();
			label.Text = "Addresses (separated by commas):";
			label.SetBounds(8, 8, 284, 16);
			addresses.SetBounds(8, 26, 220, 20);
			addresses.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			addresses.Text = Settings.Default.TestIPFilter;
			addresses.Name = "addresses";
			Button test = new Button();
			test.Text = "Test";
			test.SetBounds(234, 25, 58, 23);
			test.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			test.Click += new EventHandler(OnTest);
			results.SetBounds(8, 54, 284, 178);
			results.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			results.Name = "results";
			Controls.AddRange(new Control[] { label, addresses, test, results });
			AcceptButton = test;
		}

		/// <summary>The site whose filter is tried.</summary>
		public ConfigDataSet.SiteRow SiteRow { get; set; }

		private void OnTest(object sender, EventArgs e)
		{
			Settings.Default.TestIPFilter = addresses.Text;
			results.Items.Clear();
			SiteIPFilter filter = new SiteIPFilter(SiteRow);
			foreach (string entry in addresses.Text.Split(','))
			{
				string name = entry.Trim();
				if (name.Length == 0)
					continue;
				try
				{
					IPAddress address;
					if (!IPAddress.TryParse(name, out address))
						address = Dns.GetHostAddresses(name)[0];
					bool allowed = filter.GetFilterAction(address, null) == IPFilterAction.Allow;
					results.Items.Add(name + ": " + (allowed ? "allowed" : filter.Reason));
				}
				catch (Exception ex)
				{
					results.Items.Add(name + ": " + ex.Message);
				}
			}
		}
	}
}
