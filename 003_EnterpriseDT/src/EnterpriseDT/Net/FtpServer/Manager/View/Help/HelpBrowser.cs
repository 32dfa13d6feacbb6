using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EnterpriseDT.Net.FtpServer.Manager.View.Help
{
	/// <summary>
	/// Called when a control asks for a help topic to be shown.
	/// </summary>
	public delegate void HelpRequiredEventDelegate(object sender, HelpRequiredEventArgs e);

	/// <summary>
	/// The help topic asked for.
	/// </summary>
	public class HelpRequiredEventArgs : EventArgs
	{
		private string topic;

		public HelpRequiredEventArgs(string topic)
		{
			this.topic = topic;
		}

		public string Topic
		{
			get { return topic; }
		}
	}

	/// <summary>
	/// Help pane of a view: shows the title and text of its topic from the main window's help
	/// data (nothing when the topic has no text).
	/// </summary>
	public class HelpBrowser : UserControl
	{
		private Label heading = new Label();
		private TextBox text = new TextBox();
		private string topic;
		private ViewBase view;

		public HelpBrowser()
		{
			heading.Dock = DockStyle.Top;
			heading.Height = 18;
			heading.BackColor = Color.FromArgb(224, 224, 224);
			heading.Font = new Font(Font, FontStyle.Bold);
			text.Dock = DockStyle.Fill;
			text.Multiline = true;
			text.ReadOnly = true;
			text.BorderStyle = BorderStyle.None;
			text.ScrollBars = ScrollBars.Vertical;
			Controls.Add(text);
			Controls.Add(heading);
		}

		/// <summary>
		/// The topic shown.
		/// </summary>
		[DefaultValue(null)]
		public string Topic
		{
			get { return topic; }
			set
			{
				topic = value;
				ShowTopic();
			}
		}

		/// <summary>
		/// The view whose main window holds the help data.
		/// </summary>
		[DefaultValue(null)]
		public ViewBase View
		{
			get { return view; }
			set
			{
				view = value;
				ShowTopic();
			}
		}

		private void ShowTopic()
		{
			HelpDataSet help = view != null && view.OwnerForm != null ? view.OwnerForm.HelpData : null;
			string body = help == null ? null : help.GetText(topic);
			heading.Text = body == null ? "" : (help.GetTitle(topic) ?? topic);
			text.Text = body == null ? "" : body.Replace("\r", "").Replace("\n", "\r\n");
		}
	}
}
