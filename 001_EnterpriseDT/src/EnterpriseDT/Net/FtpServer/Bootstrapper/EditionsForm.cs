using System;
using System.Drawing;
using System.Windows.Forms;

namespace EnterpriseDT.Net.FtpServer.Bootstrapper
{
    /// <summary>
    /// Shows the feature comparison of the editions, the web page that the setup wizard names,
    /// in a browser control.
    /// </summary>
    internal class EditionsForm : Form
    {
        private const string EditionsUrl =
            "http://enterprisedt.com/products/completeftp/editions.php?compare";

        private readonly WebBrowser browser = new WebBrowser();

        public EditionsForm()
        {
            Text = "Feature Comparison";
            ClientSize = new Size(800, 600);
            StartPosition = FormStartPosition.CenterParent;
            browser.Dock = DockStyle.Fill;
            Controls.Add(browser);
            Load += OnLoad;
        }

        private void OnLoad(object sender, EventArgs e)
        {
            browser.Navigate(EditionsUrl);
        }
    }
}
