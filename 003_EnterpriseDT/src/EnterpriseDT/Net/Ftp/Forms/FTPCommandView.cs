using System.ComponentModel;
using System.Text;

namespace EnterpriseDT.Net.Ftp.Forms
{
	/// <summary>
	/// Message view of the commands an FTP connection sends ("---> " before each) and the replies
	/// it receives.
	/// </summary>
	[DefaultProperty("Connection")]
	public class FTPCommandView : FTPMessageView
	{
		private int maxLineLength = -1;

		/// <summary>
		/// Maximum length of lines (-1 means no maximum).
		/// </summary>
		[DefaultValue(-1)]
		[Description("Maximum length of lines (-1 means no maximum).")]
		[Category("Behavior")]
		public int MaxLineLength
		{
			get { return maxLineLength; }
			set { maxLineLength = value; }
		}

		/// <summary>
		/// The FTP connection whose commands and replies are displayed.
		/// </summary>
		public override ExFTPConnection Connection
		{
			get { return base.Connection; }
			set
			{
				if (Connection == value)
					return;
				if (Connection != null && !DesignMode)
				{
					Connection.CommandSent -= new FTPMessageHandler(OnCommandSent);
					Connection.ReplyReceived -= new FTPMessageHandler(OnReplyReceived);
				}
				base.Connection = value;
				if (value != null && !DesignMode)
				{
					value.CommandSent += new FTPMessageHandler(OnCommandSent);
					value.ReplyReceived += new FTPMessageHandler(OnReplyReceived);
				}
			}
		}

		private void OnCommandSent(object sender, FTPMessageEventArgs e)
		{
			PrintMessage(TrimLines("---> " + e.Message));
		}

		private void OnReplyReceived(object sender, FTPMessageEventArgs e)
		{
			PrintMessage(TrimLines(e.Message));
		}

		/// <summary>
		/// Cuts each line to MaxLineLength characters (when it is above 0).
		/// </summary>
		private string TrimLines(string s)
		{
			if (maxLineLength <= 0 || s == null)
				return s;
			StringBuilder result = new StringBuilder();
			foreach (string line in s.Replace("\r", "").Split('\n'))
			{
				if (result.Length > 0)
					result.Append('\n');
				result.Append(line.Length > maxLineLength ? line.Substring(0, maxLineLength) : line);
			}
			return result.ToString();
		}
	}
}
