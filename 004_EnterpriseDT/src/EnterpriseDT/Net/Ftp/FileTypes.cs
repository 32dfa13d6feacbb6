using System;
using System.IO;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// Decides from its extension whether a file is text, to be transferred in ASCII mode when
	/// the transfer mode is detected.
	/// </summary>
	public class FileTypes
	{
		private static readonly string[] asciiExtensions = {
			".ascii", ".asp", ".aspx", ".bat", ".c", ".cfg", ".cgi", ".conf", ".cpp", ".cs", ".css", ".csv",
			".h", ".htm", ".html", ".ini", ".java", ".js", ".json", ".jsp", ".log", ".php", ".pl", ".py",
			".sh", ".shtml", ".sql", ".tcl", ".text", ".txt", ".vb", ".xml", ".xsl", ".xslt", ".yml"
		};

		/// <summary>True if the file's extension is one of a text file.</summary>
		public static bool IsASCII(FileInfo file)
		{
			return IsASCII(file.Name);
		}

		/// <summary>True if the name's extension is one of a text file.</summary>
		public static bool IsASCII(string fileName)
		{
			string extension = Path.GetExtension(fileName);
			if (extension == null || extension.Length == 0)
				return false;
			return Array.IndexOf(asciiExtensions, extension.ToLowerInvariant()) >= 0;
		}
	}
}
