/*
 * Hosts one IP filter control docked to fill a dialog, and passes configuration data, site
 * selection and display flags through to it. The name panel width is read once after the layout is
 * built, so switching single-filter mode can shrink or grow the form by that width. Closing the
 * form closes the control.
 */
using EnterpriseDT.Net.FtpServer.Config;

namespace EnterpriseDT.Net.FtpServer.Manager.View.Configuration.IPFilter
{
	public partial class IPFilterForm : System.Windows.Forms.Form
	{
        private int _namePanelWidth;

        public IPFilterForm()
		{
			InitializeComponent();

            _namePanelWidth = ipFilterControl1.NamePanelWidth;
		}

		public ConfigDataSet ConfigDataSet
		{
			set
			{
				this.ipFilterControl1.ConfigDataSet = value;
			}
		}

        public bool ShowSingleFilter
        {
            get { return this.ipFilterControl1.ShowSingleFilter; }
            set
            {
                // The form is resized only when the flag actually changes, so setting the same
                // value twice keeps the width. For example, a 600-wide form with a 150-wide name
                // panel becomes 450 in single-filter mode.
                if (this.ipFilterControl1.ShowSingleFilter && (value == false))
                    this.Width += _namePanelWidth;
                else if ((this.ipFilterControl1.ShowSingleFilter == false)
                    && (value == true))
                    this.Width -= _namePanelWidth;

                this.ipFilterControl1.ShowSingleFilter = value;
            }
        }

        public bool ShowHelpBrowser
        {
            get { return this.ipFilterControl1.ShowHelpBrowser; }
            set { this.ipFilterControl1.ShowHelpBrowser = value; }
        }

        public void SelectSiteRow( ConfigDataSet.SiteRow siteRow )
        {
            this.ipFilterControl1.SelectSiteRow( siteRow );
        }

        private void IPFilterForm_FormClosed( object sender, System.Windows.Forms.FormClosedEventArgs e )
        {
            // The designer subscribes this handler to FormClosed.
            ipFilterControl1.Close();
        }
	}
}
