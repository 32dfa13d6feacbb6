/*
 * Holds one FTP server log entry. It is built either by parsing a raw log line with a regex or
 * from separate fields that are formatted back into a line of the same layout. Parsing splits the
 * line into timestamp, level, logger category and name, a colon-separated identity in brackets,
 * and the message text, and picks a display colour from the level. All values are read-only
 * afterwards.
 */
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using EnterpriseDT.Util.Debug;

namespace EnterpriseDT.Net.FtpServer.Admin
{
	/// <summary>
	/// A log message from the FTP Server log file.
	/// </summary>
	public class LogMessage
	{
		private string line;
		private DateTime timestamp = DateTime.MinValue;
		private Level level;
		private string levelStr;
		private string categoryStr;
		private string sourceStr;
		private string connection;
		private string user;
		private string site;
		private string ipAddress;
		private string message;
		private Color color;

		// 2010-05-05 10:58:47,934 DEBUG FtpServer.FtpServer [] FtpServer started
		// 2010-05-05 10:58:48,037 INFO Server.UsagencxStats$1 [] Started server statistics gathering thread
		// 2010-05-05 10:58:56,051 INFO Session.1 [anonymous:default:] 192.168.18.85 connected
		static Regex r = new Regex(@"([0-9\-]+ [0-9:\,]+) ([A-Za-z]+) ([^ ]+)\.([^ ]+) \[([^\]]*)\](.*)");

		/// <summary>
		/// Rebuilds a line with an empty identity bracket, so Connection, Site, UserName and
		/// IPAddress stay null and Color keeps its default value.
		/// </summary>
		public LogMessage(DateTime timestamp, string level, string loggerCategory, string loggerName, string message)
		{
			this.timestamp = timestamp;
			this.levelStr = level;
			this.categoryStr = loggerCategory;
			this.sourceStr = loggerName;
			this.message = message;
			this.line = string.Format("{0:yyyy-MM-dd HH:mm:ss,fff} {1} {2}.{3} [] {4}\r\n",
				  timestamp, level, loggerCategory, loggerName, message);
			this.level = EnterpriseDT.Util.Debug.Level.GetLevel(level);
		}

		public LogMessage(string line)
		{
			this.line = line;
			// Groups are: 1 date and time, 2 level, 3 and 4 the logger name split at its last dot
			// (greedy), e.g. "Session.1" gives "Session" and "1", 5 the bracket contents, 6 the
			// rest.
			Match m = r.Match(line);
			if (!m.Success)
			{
				throw new FormatException("Log line doesn't match pattern: " + line);
			}
			string timestamp = m.Groups[1].Value;
			// The result is ignored, so a bad timestamp does not throw; the field is set to
			// DateTime.MinValue instead.
			DateTime.TryParseExact(timestamp, "yyyy-MM-dd HH:mm:ss,fff", null,
				System.Globalization.DateTimeStyles.AssumeLocal, out this.timestamp);
			this.levelStr = m.Groups[2].Value;
			this.categoryStr = m.Groups[3].Value;
			this.sourceStr = m.Groups[4].Value;
			string ident = m.Groups[5].Value;
			// Split always returns at least one part, e.g. "anonymous:default:" gives connection
			// "anonymous", site "default", user "" and a null IP address.
			string[] identParts = ident.Split(':');
			if (identParts.Length > 0)
			{
				this.connection = identParts[0].Replace("Session.", "");
			}
			if (identParts.Length > 1)
			{
				this.site = identParts[1];
			}
			if (identParts.Length > 2)
			{
				this.user = identParts[2];
			}
			if (identParts.Length > 3)
			{
				this.ipAddress = identParts[3];
			}
			this.message = m.Groups[6].Value.Trim();

			// ToUpper makes the match case-insensitive; INFO and any unknown level fall through to
			// black.
			switch (levelStr.ToUpper())
			{
				case "ERROR":
					this.color = Color.Red;
					break;
				case "WARN":
					this.color = Color.Orange;
					break;
				case "DEBUG":
					color = Color.Gray;
					break;
				default:
					color = Color.Black;
					break;
			}
			
			this.level = EnterpriseDT.Util.Debug.Level.GetLevel(this.levelStr);
		}

		public DateTime Timestamp
		{
			get { return timestamp; }
		}
		public Level LogLevel
		{
			get { return level; }
		}
		public string Level
		{
			get { return levelStr; }
		}
		public string Category
		{
			get { return categoryStr; }
		}
		public string Source
		{
			get { return sourceStr; }
		}
		public string Connection
		{
			get { return connection; }
		}
		public string UserName
		{
			get { return user; }
		}
		public string Site
		{
			get { return site; }
		}
		public string IPAddress
		{
			get { return ipAddress; }
		}
		public string Message
		{
			get { return message; }
		}
		public Color Color
		{
			get { return color; }
		}
		public string Line
		{
			get { return line; }
		}
	}
}
