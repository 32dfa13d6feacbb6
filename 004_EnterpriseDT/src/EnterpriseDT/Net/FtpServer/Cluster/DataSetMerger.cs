using EnterpriseDT.Util.Debug;
using System.Collections.Generic;
using System.Data;
using EnterpriseDT.Net.FtpServer.Config;


namespace EnterpriseDT.Net.FtpServer.Cluster
{
	/// <summary>
	/// DataSetMerger class is an event-based handler which provides rules for automatically merging a secondary dataSet into a
	/// primary dataSet.
	/// </summary>
	public class DataSetMerger
	{

		// Get the logger instance
		private Logger logger = Logger.GetLogger("DataSetMerger");

		// This is a table of merge actions for each table, indexed by rowState
		private Dictionary<string, Dictionary<RowState, Dictionary<RowState,
			DataSetMergeAction>>> mergeActions =
			new Dictionary<string, Dictionary<RowState, Dictionary<RowState,
			DataSetMergeAction>>>();

		/// <summary>
		/// Gets or sets the merge-action of rows regardless of what table they belong to.
		/// </summary>
		/// <returns>
		/// the default merge-action when rows of primaryRowState and
		/// secondaryRowState are merged
		/// </returns>
		public DataSetMergeAction this[RowState primaryRowState, RowState secondaryRowState]
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				// Defaults are kept under the table name "DEFAULT", so a table with that name
				// shares them.
				return this["DEFAULT", primaryRowState, secondaryRowState];
			}
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				this["DEFAULT", primaryRowState, secondaryRowState] = value;
			}
		}

		/// <summary>
		/// Sets a specific action to occur when a row with secondaryRowState is
		/// merged onto a row having primaryRowState. If an action already exists
		/// for this combination of tableName, primaryRowState, and secondaryRowState,
		/// an exception is thrown.
		/// </summary>
		public DataSetMergeAction this[
			string tableName, RowState primaryRowState, RowState secondaryRowState]
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				if (!mergeActions.ContainsKey(tableName))
				{
					// A null result tells Merge to fall back to the default rules.
					return null;
				}
				foreach (RowState state1 in mergeActions[tableName].Keys)
				{
					// A stored key matches when it holds every bit of the requested state, so one
					// rule can cover several states combined. The first match in dictionary
					// enumeration order wins.
					if ((state1 & primaryRowState) == primaryRowState)
					{
						foreach (RowState state2 in mergeActions[tableName][state1].Keys)
						{
							if ((state2 & secondaryRowState) == secondaryRowState)
							{
								return mergeActions[tableName][state1][state2];
							}
						}
					}
				}
				return null;
			}
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				// If an existing rule already covers these states, the new rule would be
				// ambiguous, so it is refused rather than replaced.
				if (this[tableName, primaryRowState, secondaryRowState] != null)
				{
					throw new DataSetMergeException(
						"Overlapping row-states in specific merge-action definitions.");
				}
				if (!mergeActions.ContainsKey(tableName))
				{
					mergeActions[tableName] =
						new Dictionary<RowState, Dictionary<RowState, DataSetMergeAction>>();
				}
				if (!mergeActions[tableName].ContainsKey(primaryRowState))
				{
					mergeActions[tableName][primaryRowState] =
						new Dictionary<RowState, DataSetMergeAction>();
				}
				mergeActions[tableName][primaryRowState][secondaryRowState] =
					value;
			}
		}

		/// <summary>
		/// Gets the RowState for the specified row taking into account Missing rows
		/// that are null.
		/// </summary>
		/// <returns>the row state</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private RowState getRowState(DataRow row)
		{
            if (row == null)
            {
                return RowState.Missing;
            }
		    switch (row.RowState)
			{
				case DataRowState.Added:
					return RowState.Added;
				case DataRowState.Deleted:
					return RowState.Deleted;
				case DataRowState.Detached:
					// A detached row has no state that can be merged, so finding one aborts the
					// merge.
					throw new DataSetMergeException("Detached row found in {0}", row.Table.TableName);
				case DataRowState.Modified:
					return RowState.Modified;
				default:
					return RowState.Unchanged;
			}
		}

		/// <summary>
		/// Merges a secondary dataset onto a primary dataset using this objects
		/// data set merge-action rules.
		/// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Merge(DataSet primary, DataSet secondary)
		{
			foreach (DataTable t1 in secondary.Tables)
			{
				DataTable t2 = primary.Tables[t1.TableName];
				foreach (DataRow row in t1.Rows)
				{
                    // Unchanged rows carry nothing to merge and detached rows belong to no table,
                    // so both are skipped.
                    if (row.RowState != DataRowState.Unchanged &&
                        row.RowState != DataRowState.Detached)
                    {
                        // When the primary has no row with this key, dr is null and maps to
                        // Missing. The action then receives null as its first argument.
                        DataRow dr = ConfigDataSet.FindRowInTable(t2, ConfigDataSet.GetPrimaryKey(row));
                        RowState primaryRowState = getRowState(dr);
                        RowState secondaryRowState = getRowState(row);
                        // A table's own rule takes precedence over the default. If neither exists,
                        // the row is left unmerged.
                        DataSetMergeAction ua = this[t1.TableName, primaryRowState,
                                                     secondaryRowState];
                        if (ua != null)
                        {
                            ua(dr, row);
                        }
                        else
                        {
                            DataSetMergeAction a = this[
                                primaryRowState, secondaryRowState];
                            if (a != null)
                            {
                                a(dr, row);
                            }
                        }
                    }
				}
			}
		}
	}
}
