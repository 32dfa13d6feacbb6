using System.Collections;
using System.ComponentModel;

namespace EnterpriseDT.Net.Ftp.Forms
{
	/// <summary>
	/// Orders list rows by delegating to the chosen column's own comparison, passing along the
	/// direction and whether directories come first.
	/// </summary>
	public class FTPFileListSorter : IComparer {
		private FTPColumnHeader sortColumn;
		private bool ascending = true;
		private bool dirsPrecedeFiles = true;
		
		/// <summary>
		/// The column must be set before sorting, since Compare calls it without a null check.
		/// </summary>
		internal FTPFileListSorter(FTPColumnHeader column) {
			sortColumn = column;
		}

		/// <summary>
		/// The column to sort by. A file has to select its column type (name, date) to allow compare
		/// </summary>
		public FTPColumnHeader SortColumn {
			get {
				return sortColumn;
			}
			set {
				sortColumn = value;
			}
		}

		/// <summary>
		/// Indicates whether sorting is in ascending order (true) or descending order.
		/// </summary>
		[DefaultValue(true)]
		public bool Ascending {
			get {
				return ascending;
			}
			set {
				ascending = value;
			}
		}

		/// <summary>
		/// Indicates whether directories are sorted before all files (true) or not (false)
		/// </summary>
		[DefaultValue(true)]
		public bool DirsPrecedeFiles {
			get {
				return dirsPrecedeFiles;
			}
			set {
				dirsPrecedeFiles = value;
			}
		}
		
		/// <summary>
		/// Implements IComparer's method for comparing the two arguments obj1 and obj2. The column-type to be compared is invoked from the FTPFileListItem, i.e name or size. Since the Column also store the SortOrder, this will also be taken into account. Directories can also be sorted before the files if the sorting is in ascending order, which is default behaviour.
		/// </summary>
		/// <param name="obj1">First argument</param>
		/// <param name="obj2">Second argument</param>
		/// <returns>int indicating which item is larger than the other one, see IComparer description for what OK.</returns>
		public int Compare(object obj1, object obj2) {
			// Both arguments must be FTPFileListItem; any other row type throws on the cast.
			return sortColumn.CompareFileItems( (FTPFileListItem) obj1, (FTPFileListItem) obj2, ascending, dirsPrecedeFiles );
		}
	}
}
