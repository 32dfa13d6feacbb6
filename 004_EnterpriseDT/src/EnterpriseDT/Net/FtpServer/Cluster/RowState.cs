using System;
using System.Data;

namespace EnterpriseDT.Net.FtpServer.Cluster
{
	/// <summary>
	/// The state of a row as DataSetMerger sees it: a DataRowState, or Missing when the other
	/// data set has no row with the key. The values are flags, so a merge rule can name several.
	/// </summary>
	[Flags]
	public enum RowState
	{
		Missing = 1,
		Added = 2,
		Deleted = 4,
		Modified = 8,
		Unchanged = 16,
		Any = Missing | Added | Deleted | Modified | Unchanged
	}

	/// <summary>
	/// A merge rule: merges the secondary's row into the primary's (null when Missing).
	/// </summary>
	public delegate void DataSetMergeAction(DataRow primaryRow, DataRow secondaryRow);
}
