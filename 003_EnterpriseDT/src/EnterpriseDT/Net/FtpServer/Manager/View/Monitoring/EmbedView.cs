using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EnterpriseDT.Util.Debug;

namespace EnterpriseDT.Net.FtpServer.Manager.View.Monitoring
{
	/// <summary>
	/// Debug screen of the server the manager can run in its own process
	/// (Singletons.InstanceHolder): whether it runs, and buttons that start and stop it.
	/// </summary>
	public class EmbedView : ViewBase
	{
		private Label status = new Label();
		private Button start = new Button();
		private Button stop = new Button();
		private Logger log = Logger.GetLogger("EmbedView");

		public EmbedView()
		{
			status.SetBounds(12, 12, 400, 20);
			status.Name = "status";
			start.Text = "Start";
			start.SetBounds(12, 40, 90, 23);
			start.Name = "start";
			start.Click += new EventHandler(OnStart);
			stop.Text = "Stop";
			stop.SetBounds(110, 40, 90, 23);
			stop.Name = "stop";
			stop.Click += new EventHandler(OnStop);
			Controls.AddRange(new Control[] { status, start, stop });
			Name = "EmbedView";
			ViewOpening += new CancelEventHandler(OnViewOpening);
		}

		private void OnViewOpening(object sender, CancelEventArgs e)
		{
			ShowStatus();
		}

		private void OnStart(object sender, EventArgs e)
		{
			try
			{
				Singletons.InstanceHolder.GetInstance().Reset();
			}
			catch (Exception ex)
			{
				MessageBoxes.MessageDialog.ShowError(this, "Could not start the embedded server", ex, log);
			}
			ShowStatus();
		}

		private void OnStop(object sender, EventArgs e)
		{
			Singletons.InstanceHolder.GetInstance().Close();
			ShowStatus();
		}

		private void ShowStatus()
		{
			bool running = Singletons.InstanceHolder.GetInstance().IsEmbedded();
			status.Text = running ? "The embedded server is running." : "No embedded server is running.";
			start.Enabled = !running;
			stop.Enabled = running;
		}
	}
}
