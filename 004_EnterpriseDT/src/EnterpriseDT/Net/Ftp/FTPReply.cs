using System;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// A reply of the FTP server: its three-digit code, the text of its last line and, for
	/// multi-line replies, the lines between the first and the last.
	/// </summary>
	public class FTPReply
	{
		private string replyCode;
		private string replyText;
		private string[] replyData;
		private string rawReply;

		/// <summary>A reply with code and text.</summary>
		public FTPReply(string replyCode, string replyText) : this(replyCode, replyText, null)
		{
		}

		/// <summary>A reply with code, text and data lines.</summary>
		public FTPReply(string replyCode, string replyText, string[] replyData)
		{
			this.replyCode = replyCode;
			this.replyText = replyText;
			this.replyData = replyData;
			this.rawReply = replyCode + " " + replyText;
		}

		/// <summary>
		/// Parses a reply made of one or more lines; the code is taken from the first line, the
		/// text from the first line (or the last line of a multi-line reply).
		/// </summary>
		public FTPReply(string[] lines)
		{
			if (lines == null || lines.Length == 0 || lines[0].Length < 3)
				throw new MalformedReplyException("Empty or short reply");
			string first = lines[0];
			replyCode = first.Substring(0, 3);
			foreach (char c in replyCode)
				if (!char.IsDigit(c))
					throw new MalformedReplyException("Invalid reply: " + first);
			rawReply = string.Join("\n", lines);
			if (lines.Length == 1)
			{
				replyText = first.Length > 4 ? first.Substring(4) : "";
			}
			else
			{
				replyText = first.Length > 4 ? first.Substring(4) : "";
				replyData = new string[lines.Length - 1];
				for (int i = 1; i < lines.Length; i++)
				{
					string line = lines[i];
					// The last line repeats the code ("226 Done"), the lines between may start with
					// a space.
					if (i == lines.Length - 1 && line.StartsWith(replyCode))
						line = line.Length > 4 ? line.Substring(4) : "";
					replyData[i - 1] = line;
				}
			}
		}

		/// <summary>The three-digit code, e.g. "226".</summary>
		public string ReplyCode { get { return replyCode; } }

		/// <summary>The text after the code.</summary>
		public string ReplyText { get { return replyText; } }

		/// <summary>Further lines of a multi-line reply (null for one-line replies).</summary>
		public string[] ReplyData { get { return replyData; } }

		/// <summary>The reply as it was received.</summary>
		public string RawReply { get { return rawReply; } }

		/// <summary>The reply as it was received.</summary>
		public override string ToString()
		{
			return rawReply;
		}
	}
}
