using System;
using System.Collections;
using System.Globalization;
using EnterpriseDT.Util.Debug;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// Turns the lines of a LIST reply into FTPFile objects with the parser that fits the server
	/// (chosen from the SYST reply, or detected from the listing itself).
	/// </summary>
	public class FTPFileFactory
	{
		private Logger log = Logger.GetLogger("FTPFileFactory");

		/// <summary>SYST reply of Windows servers.</summary>
		public const string WINDOWS_STR = "WINDOWS";
		/// <summary>SYST reply of Unix servers.</summary>
		public const string UNIX_STR = "UNIX";

		private FTPFileParser parser;
		private string system;
		private bool userSetParser;
		private CultureInfo parserCulture = CultureInfo.InvariantCulture;

		/// <summary>A factory that starts with the Unix parser and detects other formats.</summary>
		public FTPFileFactory()
		{
			parser = new UnixFileParser();
		}

		/// <summary>
		/// A factory for the system named by a SYST reply (or by the name of a parser class).
		/// </summary>
		public FTPFileFactory(string system)
		{
			SetParser(system);
		}

		/// <summary>A factory that always uses the given parser.</summary>
		public FTPFileFactory(FTPFileParser parser)
		{
			this.parser = parser;
			this.userSetParser = true;
		}

		/// <summary>The SYST reply (or parser name) this factory was made for.</summary>
		public string System
		{
			get { return system; }
			set { SetParser(value); }
		}

		/// <summary>The parser in use.</summary>
		public FTPFileParser FileParser
		{
			get { return parser; }
			set
			{
				parser = value;
				userSetParser = value != null;
			}
		}

		/// <summary>Culture used to read month names and times.</summary>
		public CultureInfo ParsingCulture
		{
			get { return parserCulture; }
			set
			{
				parserCulture = value;
				if (parser != null)
					parser.ParsingCulture = value;
			}
		}

		/// <summary>True if the listing format gives times to the second.</summary>
		public bool TimeIncludesSeconds
		{
			get { return parser != null && parser.TimeIncludesSeconds; }
		}

		private void SetParser(string system)
		{
			this.system = system;
			string upper = system == null ? "" : system.Trim().ToUpper(CultureInfo.InvariantCulture);
			if (upper.StartsWith(WINDOWS_STR) || upper.EndsWith("WINDOWSFILEPARSER"))
				parser = new WindowsFileParser();
			else
				parser = new UnixFileParser();
			parser.ParsingCulture = parserCulture;
		}

		/// <summary>
		/// Parses the lines of a listing. Lines that are not entries ("total 4", blank lines) are
		/// skipped. When the parser in use does not fit the listing and the parser was not set by
		/// the user, the other parsers are tried.
		/// </summary>
		public FTPFile[] Parse(string[] lines)
		{
			if (parser == null)
				parser = new UnixFileParser();
			parser.ParsingCulture = parserCulture;
			if (!userSetParser && lines.Length > 0 && !parser.IsValidFormat(lines))
			{
				foreach (FTPFileParser other in new FTPFileParser[] { new UnixFileParser(), new WindowsFileParser() })
				{
					if (other.GetType() != parser.GetType() && other.IsValidFormat(lines))
					{
						log.Debug("Switching listing parser to " + other.GetType().Name);
						other.ParsingCulture = parserCulture;
						parser = other;
						break;
					}
				}
			}
			ArrayList files = new ArrayList(lines.Length);
			foreach (string line in lines)
			{
				if (line == null || line.Trim().Length == 0)
					continue;
				FTPFile file;
				try
				{
					file = parser.Parse(line);
				}
				catch (RestartParsingException)
				{
					// The parser found that the listing is in another format: start again.
					log.Debug("Restarting the parse of the listing");
					userSetParser = false;
					parser = parser is UnixFileParser ? (FTPFileParser)new WindowsFileParser() : new UnixFileParser();
					parser.ParsingCulture = parserCulture;
					return Parse(lines);
				}
				if (file != null)
					files.Add(file);
			}
			return (FTPFile[])files.ToArray(typeof(FTPFile));
		}

		/// <summary>Name of the parser class.</summary>
		public override string ToString()
		{
			return parser == null ? "" : parser.GetType().Name;
		}
	}

	/// <summary>
	/// Parses Unix ("ls -l") listings, e.g.
	/// "drwxr-xr-x    2 1000     1000         4096 Mar 05 14:07 name".
	/// </summary>
	public class UnixFileParser : FTPFileParser
	{
		private static readonly string[] DateFormats = { "MMM d yyyy", "MMM d HH:mm", "MMM dd yyyy", "MMM dd HH:mm" };

		/// <summary>Unix listings give minutes, not seconds.</summary>
		public override bool TimeIncludesSeconds
		{
			get { return false; }
		}

		/// <summary>True if any line looks like a Unix entry.</summary>
		public override bool IsValidFormat(string[] listing)
		{
			foreach (string line in listing)
			{
				if (IsUnixLine(line))
					return true;
			}
			return false;
		}

		private static bool IsUnixLine(string line)
		{
			if (line == null || line.Length < 10)
				return false;
			char c = line[0];
			if ("-dlbcps".IndexOf(c) < 0)
				return false;
			for (int i = 1; i < 10; i++)
				if ("rwxsStTl-".IndexOf(line[i]) < 0)
					return false;
			return true;
		}

		/// <summary>Parses one line; returns null for lines that are not entries.</summary>
		public override FTPFile Parse(string raw)
		{
			if (raw.StartsWith("total"))
				return null;
			if (!IsUnixLine(raw))
			{
				if (raw.Length > 8 && char.IsDigit(raw[0]) && raw[2] == '-')
					throw new RestartParsingException();
				return null;
			}
			string[] fields = Split(raw);
			// Find the date: a month name followed by a day and a year or time, right after the
			// size column.
			int m = -1;
			for (int i = 3; i + 2 < fields.Length; i++)
			{
				long dummy;
				if (long.TryParse(fields[i - 1], out dummy) && IsMonth(fields[i]) && fields[i + 1].Length <= 2)
				{
					m = i;
					break;
				}
			}
			if (m < 0 || m + 3 > fields.Length)
				return null;
			bool dir = raw[0] == 'd';
			bool link = raw[0] == 'l';
			long size = long.Parse(fields[m - 1], CultureInfo.InvariantCulture);
			DateTime lastModified = ParseDate(fields[m], fields[m + 1], fields[m + 2]);
			string name = RestOfLine(raw, m + 3);
			string linkedName = null;
			if (link)
			{
				int arrow = name.IndexOf(" -> ");
				if (arrow >= 0)
				{
					linkedName = name.Substring(arrow + 4);
					name = name.Substring(0, arrow);
				}
			}
			FTPFile file = new FTPFile(FTPFile.UNIX, raw, name, size, dir, ref lastModified);
			file.Permissions = fields[0].Substring(1);
			file.Link = link;
			file.LinkedName = linkedName;
			int links;
			if (int.TryParse(fields[1], out links))
				file.LinkCount = links;
			if (m >= 4)
			{
				file.Owner = fields[2];
				file.Group = m >= 5 ? fields[3] : null;
			}
			return file;
		}

		private bool IsMonth(string token)
		{
			DateTimeFormatInfo info = ParsingCulture.DateTimeFormat;
			foreach (string month in info.AbbreviatedMonthNames)
				if (month.Length > 0 && string.Compare(month, token, true, ParsingCulture) == 0)
					return true;
			return false;
		}

		private DateTime ParseDate(string month, string day, string yearOrTime)
		{
			string text = month + " " + day + " " + yearOrTime;
			DateTime date;
			if (!DateTime.TryParseExact(text, DateFormats, ParsingCulture, DateTimeStyles.AllowWhiteSpaces, out date))
				return DateTime.MinValue;
			if (yearOrTime.IndexOf(':') >= 0)
			{
				// No year: the most recent such date that is not in the future.
				DateTime now = DateTime.Now;
				date = new DateTime(now.Year, date.Month, date.Day, date.Hour, date.Minute, 0);
				if (date > now.AddDays(1))
					date = date.AddYears(-1);
			}
			return date;
		}

		internal static string[] Split(string line)
		{
			return line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>The line from the start of the given field (0-based), spaces kept.</summary>
		internal static string RestOfLine(string line, int field)
		{
			int pos = 0;
			for (int f = 0; f < field; f++)
			{
				while (pos < line.Length && (line[pos] == ' ' || line[pos] == '\t'))
					pos++;
				while (pos < line.Length && line[pos] != ' ' && line[pos] != '\t')
					pos++;
			}
			// Exactly one separator follows the last field before the name; more spaces belong to
			// the name.
			if (pos < line.Length)
				pos++;
			return line.Substring(Math.Min(pos, line.Length));
		}
	}

	/// <summary>
	/// Parses Windows (DOS-style) listings, e.g. "03-05-19  02:07PM       &lt;DIR&gt;          name" or
	/// "03-05-19  02:07PM                 1024 name".
	/// </summary>
	public class WindowsFileParser : FTPFileParser
	{
		private static readonly string[] DateFormats = { "MM-dd-yy hh:mmtt", "MM-dd-yy HH:mmtt", "MM-dd-yy HH:mm", "MM-dd-yyyy hh:mmtt", "MM-dd-yyyy HH:mm" };

		/// <summary>Windows listings give minutes, not seconds.</summary>
		public override bool TimeIncludesSeconds
		{
			get { return false; }
		}

		/// <summary>True if any line looks like a Windows entry.</summary>
		public override bool IsValidFormat(string[] listing)
		{
			foreach (string line in listing)
			{
				string[] fields = UnixFileParser.Split(line);
				if (fields.Length >= 4 && fields[0].Length >= 8 && fields[0][2] == '-' && char.IsDigit(fields[0][0]))
					return true;
			}
			return false;
		}

		/// <summary>Parses one line; returns null for lines that are not entries.</summary>
		public override FTPFile Parse(string raw)
		{
			string[] fields = UnixFileParser.Split(raw);
			if (fields.Length < 4)
				return null;
			if (fields[0].Length < 8 || fields[0][2] != '-' || !char.IsDigit(fields[0][0]))
			{
				if (raw.Length > 0 && "-dl".IndexOf(raw[0]) >= 0)
					throw new RestartParsingException();
				return null;
			}
			DateTime lastModified;
			string time = fields[1].ToUpper(CultureInfo.InvariantCulture);
			if (!DateTime.TryParseExact(fields[0] + " " + time, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out lastModified)
				&& !DateTime.TryParseExact(fields[0] + " " + time, DateFormats, ParsingCulture, DateTimeStyles.None, out lastModified))
				lastModified = DateTime.MinValue;
			bool dir = fields[2].ToUpper(CultureInfo.InvariantCulture) == "<DIR>";
			long size = 0;
			if (!dir && !long.TryParse(fields[2], NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out size))
				return null;
			string name = UnixFileParser.RestOfLine(raw, 3).TrimStart();
			return new FTPFile(FTPFile.WINDOWS, raw, name, size, dir, ref lastModified);
		}
	}
}
