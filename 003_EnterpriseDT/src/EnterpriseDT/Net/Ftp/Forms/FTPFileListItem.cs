using System;
using System.IO;
using System.Windows.Forms;
using SizeFormatting;

namespace EnterpriseDT.Net.Ftp.Forms
{
	/// <summary>
	/// A list row that keeps one FTPFile and mirrors its name, date and size into subitems in the
	/// same order as the column headers it was built with.
	/// </summary>
	public class FTPFileListItem : ListViewItem {
		private FTPFile fInfo;
		private ListView.ColumnHeaderCollection columns;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="file"></param>
		protected internal FTPFileListItem(FTPFile file, ListView.ColumnHeaderCollection columns) : this(file, columns, -1) {}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="file"></param>
		/// <param name="imageIndex"></param>
		protected internal FTPFileListItem(FTPFile file, ListView.ColumnHeaderCollection columns, int imageIndex) {
			fInfo = file;
			this.columns = columns;
			foreach (FTPColumnHeader column in columns) {
				switch (column.Type) {
					case FTPColumnHeader.ColumnType.Name:
						AddColumn(file.Name);
						break;
					case FTPColumnHeader.ColumnType.Date:
						// DateTime.MinValue means no known time and is shown as "-" rather than
						// formatted.
						if (file.LastModified != DateTime.MinValue) {
							AddColumn(file.LastModified.ToString(((FTPDateColumnHeader) column).Format));
						}
						else {
							AddColumn("-");
						}
						break;
					case FTPColumnHeader.ColumnType.Size:
						// Directories and links show an empty size cell, so only plain files show
						// a byte count.
						AddColumn(file.Dir || file.Link ? "" : ByteCountFormatter.FormatKilobytes(file.Size));
						break;
				}
			}
			// A caller-supplied index of zero or more wins; otherwise the image is picked by kind:
			// 0 directory, 2 link, 1 file.
			if (imageIndex >= 0) {
				ImageIndex = imageIndex;
			}
			else if (file.Dir) {
				ImageIndex = 0;
			}
			else if (file.Link) {
				ImageIndex = 2;
			}
			else {
				ImageIndex = 1;
			}
		}

		private void AddColumn(string text) {
			// The first value goes into Text, which is subitem 0; later values are appended as
			// further subitems, so their order follows the column order.
			if (Text == null || Text.Length == 0) { // The ListViewItem pads the # of SubItems to match the # of columns
				Text = text;
			}
			else {
				SubItems.Add(text);
			}
		}

		/// <summary>
		/// Returns the position of the first column of the given type, or -1 when no such column
		/// exists.
		/// </summary>
		private int GetColumnIndex(FTPColumnHeader.ColumnType columnType) {
			int i = 0;
			foreach (FTPColumnHeader c in columns) {
				if (c.Type == columnType) {
					return i;
				}
				i++;
			}
			return -1;
		}

		/// <summary>
		/// Get the FTPFile associated with this item
		/// </summary>
		public FTPFile FileInfo {
			get {
				return fInfo;
			}
		}

		/// <summary>
		/// The name of this file item
		/// </summary>
		public string FileName {
			get {
				return fInfo.Name;
			}
			set {
				fInfo.Name = value;
				// Only the display changes here; the file on disk is not renamed. With no Name
				// column the index is -1 and the subitem lookup fails.
				SubItems[GetColumnIndex(FTPColumnHeader.ColumnType.Name)].Text = value;
			}
		}

		/// <summary>
		/// The size of this file item in bytes
		/// </summary>
		public long Size {
			get {
				return fInfo.Size;
			}
			set {
				fInfo.Size = value;
				// Same empty-size rule for directories and links as the constructor.
				SubItems[GetColumnIndex(FTPColumnHeader.ColumnType.Size)].Text = fInfo.Dir || fInfo.Link ? "" : ByteCountFormatter.FormatKilobytes(fInfo.Size);
			}
		}

		/// <summary>
		/// The date and time this file was last modified
		/// </summary>
		public DateTime ModifiedTime {
			get {
				return fInfo.LastModified;
			}
			set {
				fInfo.LastModified = value;
				int columnIndex = GetColumnIndex(FTPColumnHeader.ColumnType.Date);
				// The Date column must be an FTPDateColumnHeader for its Format; with no Date
				// column the index is -1 and the lookup fails.
				FTPDateColumnHeader column = (FTPDateColumnHeader)columns[columnIndex];
				// A MinValue time is formatted here rather than shown as "-", unlike in the
				// constructor.
				SubItems[columnIndex].Text = fInfo.LastModified.ToString(column.Format);
			}
		}
	}
}
