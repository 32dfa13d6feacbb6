/*
 * Merges a secondary ConfigDataSet into a primary one by registering handlers on a DataSetMerger
 * and then calling its Merge. Server and User rows take a fixed set of columns from the source
 * row, writing each only when its value differs, and log the row's changes if it ends up Modified.
 * ChangeSet rows matched by their rule are ignored. The rules keyed only by row states send
 * modifications, additions and deletions to handlers that throw DataSetMergeException naming the
 * source table.
 */
namespace ConfigDataSetMerging
{
    using System;
    using System.Data;
    using EnterpriseDT.Net.FtpServer.Cluster;
    using EnterpriseDT.Net.FtpServer.Config;
    using EnterpriseDT.Util.Debug;

    internal class ConfigDataSetMerger
    {
        private static Logger log = Logger.GetLogger("ConfigMerge");

        public static void MergeConfigDataSets(ConfigDataSet primary, ConfigDataSet secondary)
        {
            DataSetMerger merger = new DataSetMerger();
            // Each rule pairs a table name with two RowState masks and a delegate, so every rule
            // must be set before Merge runs.
            merger["Server", RowState.Added | RowState.Modified | RowState.Unchanged, RowState.Modified] = new DataSetMergeAction(ConfigDataSetMerger.MergeServerRow);
            merger["User", RowState.Added | RowState.Modified | RowState.Unchanged, RowState.Modified] = new DataSetMergeAction(ConfigDataSetMerger.MergeUserRow);
            merger["ChangeSet", RowState.Missing, RowState.Added | RowState.Modified | RowState.Unchanged] = new DataSetMergeAction(ConfigDataSetMerger.IgnoreChangeSetRow);
            // These rules give no table name and are matched on row states alone.
            merger[RowState.Any, RowState.Modified] = new DataSetMergeAction(ConfigDataSetMerger.DisallowModification);
            merger[RowState.Any, RowState.Added] = new DataSetMergeAction(ConfigDataSetMerger.DisallowAdd);
            merger[RowState.Any, RowState.Deleted] = new DataSetMergeAction(ConfigDataSetMerger.DisallowDelete);
            merger.Merge(primary, secondary);
        }
        /// <summary>
        /// Compares with Equals before assigning, so an equal value leaves the target untouched;
        /// for example, matching MachineName values cause no write.
        /// </summary>
        private static void CopyIfChanged(DataRow target, DataRow source, string column)
        {
            object value = source[column];
            if (!value.Equals(target[column]))
            {
                target[column] = value;
            }
        }

        private static void MergeServerRow(DataRow target, DataRow source)
        {
            CopyIfChanged(target, source, "LatestMachineID");
            CopyIfChanged(target, source, "IPAddresses");
            CopyIfChanged(target, source, "MachineName");
            // Only rows whose state is Modified after the copies are logged.
            if (target.RowState == DataRowState.Modified)
            {
                log.Debug("Changes merged for {0}: {1}", new object[] { target.GetType().Name, ConfigDataSet.GetRowChanges(target) });
            }
        }
        private static void MergeUserRow(DataRow target, DataRow source)
        {
            CopyIfChanged(target, source, "PasswordHash");
            CopyIfChanged(target, source, "PasswordEncrypted");
            if (target.RowState == DataRowState.Modified)
            {
                log.Debug("Changes merged for {0}: {1}", new object[] { target.GetType().Name, ConfigDataSet.GetRowChanges(target) });
            }
        }
        /// <summary>
        /// Empty on purpose: a matched ChangeSet row is neither copied nor rejected.
        /// </summary>
        private static void IgnoreChangeSetRow(DataRow target, DataRow source)
		{
		}
        private static void DisallowModification(DataRow target, DataRow source)
        {
            throw new DataSetMergeException("Disallowed change by secondary: {0}", new object[] { source.Table.TableName });
        }
        private static void DisallowAdd(DataRow target, DataRow source)
        {
            throw new DataSetMergeException("Secondary cannot add rows: {0}", new object[] { source.Table.TableName });
        }
        private static void DisallowDelete(DataRow target, DataRow source)
        {
            throw new DataSetMergeException("Secondary cannot delete rows: {0}", new object[] { source.Table.TableName });
        }
    }
}
