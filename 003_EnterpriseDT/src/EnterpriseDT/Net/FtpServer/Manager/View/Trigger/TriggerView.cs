using System.ComponentModel;
using System.Windows.Forms;

namespace EnterpriseDT.Net.FtpServer.Manager.View.Trigger
{
	/// <summary>
	/// The Events screen: the e-mail settings and notifications (EmailTriggerView) and the audit
	/// settings (AuditTriggerView), each on its own tab. Opening the screen loads both from the
	/// configuration; their edits go into the trigger plug-ins' configuration.
	/// </summary>
	public class TriggerView : ViewBase
	{
		private TabControl tabs = new TabControl();
		private EmailTriggerView emailView = new EmailTriggerView();
		private AuditTriggerView auditView = new AuditTriggerView();
		private ViewContracts.ISubView[] subViews;

		public TriggerView()
		{
			subViews = new ViewContracts.ISubView[] { emailView, auditView };
			tabs.Dock = DockStyle.Fill;
			AddTab("E-mail", emailView);
			AddTab("Auditing", auditView);
			Controls.Add(tabs);
			Name = "TriggerView";
			ViewOpening += new CancelEventHandler(OnViewOpening);
			ViewHiding += new CancelEventHandler(OnViewHiding);
			ViewClosing += new CancelEventHandler(OnViewClosing);
		}

		private void AddTab(string text, ViewBase view)
		{
			TabPage page = new TabPage(text);
			view.Dock = DockStyle.Fill;
			page.Controls.Add(view);
			tabs.TabPages.Add(page);
		}

		public override void SetDataSources()
		{
			base.SetDataSources();
			emailView.OwnerForm = auditView.OwnerForm = OwnerForm;
		}

		private void OnViewOpening(object sender, CancelEventArgs e)
		{
			foreach (ViewContracts.ISubView view in subViews)
			{
				if (!view.OpenSubView(this))
				{
					e.Cancel = true;
				}
			}
		}

		private void OnViewHiding(object sender, CancelEventArgs e)
		{
			foreach (ViewContracts.ISubView view in subViews)
			{
				if (!view.HideSubView())
				{
					e.Cancel = true;
				}
			}
		}

		private void OnViewClosing(object sender, CancelEventArgs e)
		{
			foreach (ViewContracts.ISubView view in subViews)
			{
				if (!view.CloseSubView())
				{
					e.Cancel = true;
				}
			}
		}
	}
}
