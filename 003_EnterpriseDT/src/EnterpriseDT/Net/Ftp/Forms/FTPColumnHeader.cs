using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace EnterpriseDT.Net.Ftp.Forms
{
	/// <summary>
	/// Column of a file list: shows the file's name, size or date, and compares two rows by it.
	/// </summary>
	public class FTPColumnHeader : ColumnHeader
	{
		/// <summary>
		/// What the column shows.
		/// </summary>
		public enum ColumnType
		{
			/// <summary>File name</summary>
			Name,
			/// <summary>Size in bytes</summary>
			Size,
			/// <summary>Last-modified time</summary>
			Date
		}

		private ColumnType type;

		/// <summary>
		/// Creates a column of the given type for a list view (the list holds it once added).
		/// </summary>
		public FTPColumnHeader(ListView listView, ColumnType type)
		{
			this.type = type;
		}

		/// <summary>
		/// What the column shows.
		/// </summary>
		[Browsable(false)]
		public ColumnType Type
		{
			get { return type; }
		}

		/// <summary>
		/// Compares two rows by this column. Directories come before files when dirsPrecedeFiles
		/// is set, and ".." always comes first; equal values fall back to the name.
		/// </summary>
		public virtual int CompareFileItems(FTPFileListItem item1, FTPFileListItem item2, bool ascending, bool dirsPrecedeFiles)
		{
			FTPFile f1 = item1.FileInfo, f2 = item2.FileInfo;
			if (f1.Name == "..")
				return f2.Name == ".." ? 0 : -1;
			if (f2.Name == "..")
				return 1;
			if (dirsPrecedeFiles && f1.Dir != f2.Dir)
				return f1.Dir ? -1 : 1;
			int result = 0;
			switch (type)
			{
				case ColumnType.Size:
					result = f1.Size.CompareTo(f2.Size);
					break;
				case ColumnType.Date:
					result = f1.LastModified.CompareTo(f2.LastModified);
					break;
			}
			if (result == 0)
				result = string.Compare(f1.Name, f2.Name, StringComparison.CurrentCultureIgnoreCase);
			return ascending ? result : -result;
		}
	}

	/// <summary>
	/// Date column of a file list, with the format its dates are shown in.
	/// </summary>
	public class FTPDateColumnHeader : FTPColumnHeader
	{
		private string format = "g";

		/// <summary>
		/// Creates a date column for a list view.
		/// </summary>
		public FTPDateColumnHeader(ListView listView, ColumnType type) : base(listView, type)
		{
		}

		/// <summary>
		/// Format of the dates (as DateTime.ToString takes it).
		/// </summary>
		[DefaultValue("g")]
		[Description("Format of the dates shown.")]
		public string Format
		{
			get { return format; }
			set { format = value; }
		}
	}
}
