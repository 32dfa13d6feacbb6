using System;
using System.Collections.Generic;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Cluster;
using System.Threading;
using EnterpriseDT.Net.FtpServer.Utility;
using EnterpriseDT.Util.License;
using EnterpriseDT.Util.Debug;
using App.Cluster;
using ClusterServices;

namespace ClusterManagement
{
    /// <summary>
    /// Manages the cluster of servers for
    /// a server group.
    /// </summary>
    internal class ClusterManager
    {
        /// <summary>
        /// Logger shared by this manager and its background threads. Those threads set logTag
        /// themselves, because the tag is applied per thread.
        /// </summary>
        private Logger log = Logger.GetLogger("ClusterManager");

        private ILogTag logTag;

        private ClusterHost clusterHost;

        private ConfigDataSet configDataSet;

        private TriggerManager2 triggerManager;

        /// <summary>
        /// A dictionary of clusters keyed by the
        /// server row.
        /// </summary>
        private Dictionary<ConfigDataSet.ServerRow, ClusterNode> nodeMap;

        /// <summary>
        /// Constructs a new instance.
        /// </summary>
        /// <param name="clusterHost">the server</param>
        /// <param name="configDataSet">the configuration</param>
        /// <param name="triggerManager">for registering/dispatching events</param>
        /// <param name="logTag">The log tag</param>
        public ClusterManager(ClusterHost clusterHost,
            ConfigDataSet configDataSet, TriggerManager2 triggerManager, ILogTag logTag)
        {
            // The map is keyed by the row object itself. Lookups need the same ServerRow instance
            // the DataSet holds, not an equal copy.
            nodeMap = new Dictionary<
                ConfigDataSet.ServerRow, ClusterNode>();
            this.clusterHost = clusterHost;
            this.configDataSet = configDataSet;
            this.triggerManager = triggerManager;
            this.logTag = logTag;

            // Add the node to the internal map
            foreach (ConfigDataSet.ServerRow serverRow in
                configDataSet.Server)
            {
                // Nodes for existing rows are created before the change handlers are attached, so
                // these rows never also arrive through OnRowChanged.
                AddNode(serverRow);
            }

            // Subscribe to changes
            configDataSet.Server.TableCleared
                += new System.Data.DataTableClearEventHandler(OnTableCleared);
            configDataSet.Server.RowChanged
                += new System.Data.DataRowChangeEventHandler(OnRowChanged);
            configDataSet.Server.RowDeleted
                += new System.Data.DataRowChangeEventHandler(OnRowDeleted);
        }

        /// <summary>
        /// Returns all the nodes in the cluster.
        /// </summary>
        /// <returns>a collection of all the cluster nodes</returns>
        public ICollection<ClusterNode> Nodes()
        {
            // Returns the dictionary's live value collection, not a snapshot. Enumerating it while
            // rows are added or removed can throw.
            return nodeMap.Values;
        }

        /// <summary>
        /// Adds a node.
        /// </summary>
        /// <param name="serverRow">the server row</param>
        /// <returns>the cluster node</returns>
        private ClusterNode AddNode(ConfigDataSet.ServerRow serverRow)
        {
            log.Debug("Adding node {0}", serverRow.Name);

            lock (nodeMap)
            {
                ClusterNode node = new ClusterNode(
                    clusterHost, configDataSet, serverRow,
                    triggerManager);
                // The indexer overwrites an existing entry, so adding the same row twice replaces
                // its node rather than throwing.
                nodeMap[serverRow] = node;
                return node;
            }
        }

        /// <summary>
        /// Returns the cluster node for a cluster
        /// row.
        /// </summary>
        /// <param name="serverRow">the server row</param>
        /// <returns>the cluster node or null</returns>
        public ClusterNode GetNode(
            ConfigDataSet.ServerRow serverRow)
        {
            ClusterNode node;
            // A row with no node, including null lookups of unknown rows, gives null instead of an
            // exception.
            if (nodeMap.TryGetValue(serverRow, out node))
            {
                return node;
            }
            return null;
        }

        /// <summary>
        /// Starts the cluster manager.
        /// </summary>
        public void Start()
        {
            log.Debug("Start");
            // Start is refused if any single node's scheduler is already running, not only when
            // all of them are.
            if (IsRunning())
            {
                throw new
                    ClusterException(
                    "Cluster manager is already running.");
            }

            // Start the nodes
            lock (nodeMap)
            {
                foreach (ConfigDataSet.ServerRow serverRow in
                    nodeMap.Keys)
                {
                    // A node started here is passed false. Only AddServer passes true, for a
                    // secondary added while this machine is primary.
                    nodeMap[serverRow].Start(false);
                }
            }
        }

        /// <summary>
        /// Returns true if the cluster (i.e. any
        /// node) is running.
        /// </summary>
        /// <returns>true if the cluster is running</returns>
        public bool IsRunning()
        {
            lock (nodeMap)
            {
                foreach (ConfigDataSet.ServerRow serverRow in
                    nodeMap.Keys)
                {
                    // One running scheduler is enough for the whole cluster to count as running.
                    // An empty map counts as not running.
                    if (nodeMap[serverRow].IsSchedulerRunning())
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Pauses the manager nodes.
        /// </summary>
        /// <param name="milliseconds">how many ms to pause</param>
        public void Pause(int milliseconds)
        {
            log.Debug("Pause");
            lock (nodeMap)
            {
                foreach (ConfigDataSet.ServerRow serverRow in
                    nodeMap.Keys)
                {
                    nodeMap[serverRow].Pause(milliseconds);
                }
            }
        }

        /// <summary>
        /// Resume the manager nodes.
        /// </summary>
        public void Resume()
        {
            log.Debug("Resume");
            lock (nodeMap)
            {
                foreach (ConfigDataSet.ServerRow serverRow in
                    nodeMap.Keys)
                {
                    nodeMap[serverRow].Resume();
                }
            }
        }

        /// <summary>
        /// Stops the cluster manager.
        /// </summary>
        public void Stop()
        {
            log.Debug("Stop");
            // Stop is refused only when no node is running, so a partly started cluster can still
            // be stopped.
            if (!IsRunning())
            {
                throw new
                    ClusterException(
                    "Cluster manager is not running.");
            }

            // Stop the nodes
            lock (nodeMap)
            {
                foreach (ConfigDataSet.ServerRow serverRow in
                    nodeMap.Keys)
                {
                    nodeMap[serverRow].Stop();
                }
            }
        }

        /// <summary>
        /// Waits for all nodes to connect.
        /// </summary>
        public void WaitForJoin()
        {
            int joinCount;

            log.Debug("Join begin");

            // Launch a thread on each node
            // and wait for them to signal
            object joinLock = new object();
            // joinCount only counts nodes whose scheduler is active. Nodes without an active
            // scheduler are never waited for. With none active, the loop below exits at once.
            joinCount = 0;
            int haveJoinedCount = 0;
            AutoResetEvent signal = new AutoResetEvent(false);
            foreach (ConfigDataSet.ServerRow serverRow in
                nodeMap.Keys)
            {
                ClusterNode node = nodeMap[serverRow];
                if (node.IsSchedulerActive())
                {
                    joinCount++;
                    // Each waiting node gets its own background thread, so one slow node does not
                    // hold up the others.
                    AsyncRunner.RunBackground(delegate {

                        try
                        {
                            Logger.SetTag(logTag);
                            // A successful WaitForSync increments the count and sets the
                            // signal. A node whose wait throws is logged and counted as well.
                            node.WaitForSync();
                            lock (joinLock)
                            {
                                haveJoinedCount++;
                            }
                            // An AutoResetEvent merges several Set calls made before one WaitOne
                            // into a single wake-up. The count, not the number of signals, decides
                            // when the wait ends.
                            signal.Set();
                        }
                        catch (Exception ex)
                        {
                            log.Error(ex);
                            lock (joinLock)
                            {
                                haveJoinedCount++;
                            }
                            signal.Set();
                        }
                        finally
                        {
                            Logger.ClearTag();
                        }
                    }
                    );
                }
            }
           
            // Wait for all the nodes to call, or we
            // get signaled
            while (haveJoinedCount < joinCount && signal.WaitOne())
            {
            }
            
            log.Debug("Join end");
        }

        /// <summary>
        /// Called when a row changed.
        /// </summary>
        /// <param name="sender">the source</param>
        /// <param name="e">the row change arguments</param>
        private void OnRowChanged(object sender,
            System.Data.DataRowChangeEventArgs e)
        {
            // Only Add and Change are acted on. Other row actions such as Commit or Rollback are
            // ignored, and deletions arrive through RowDeleted.
            switch (e.Action)
            {
                case System.Data.DataRowAction.Add:
                    AddServer(
                        (ConfigDataSet.ServerRow)e.Row);
                    break;
                case System.Data.DataRowAction.Change:
                    UpdateServer(
                        (ConfigDataSet.ServerRow)e.Row);
                    break;
            }
        }

        /// <summary>
        /// Called when the entire table was cleared.
        /// </summary>
        /// <param name="sender">the source</param>
        /// <param name="e">the event arguments</param>
        private void OnTableCleared(object sender,
            System.Data.DataTableClearEventArgs e)
        {
            // The keys are copied first because RemoveServer deletes from nodeMap. Removing while
            // enumerating the live key collection would throw InvalidOperationException.
            ConfigDataSet.ServerRow[] serverRows =
                new ConfigDataSet.ServerRow[
                nodeMap.Count];
            nodeMap.Keys.CopyTo(serverRows, 0);
            foreach (ConfigDataSet.ServerRow serverRow in serverRows)
            {
                // RemoveServer throws for this machine's own row. Reaching it stops the loop, so
                // rows after it in the copy keep their nodes.
                RemoveServer(serverRow);
            }
        }

        /// <summary>
        /// Called when a row is deleted.
        /// </summary>
        /// <param name="sender">the source</param>
        /// <param name="e">the event arguments</param>
        private void OnRowDeleted(object sender,
            System.Data.DataRowChangeEventArgs e)
        {
            RemoveServer((ConfigDataSet.ServerRow)e.Row);
        }

        /// <summary>
        /// Adds a server to the cluster.
        /// </summary>
        /// <param name="serverRow">the server row</param>
        private void AddServer(ConfigDataSet.ServerRow serverRow)
        {
            // Launch a background thread with a delay
            // to give the server time to finish adding
            ClusterNode newNode = AddNode(serverRow);
            // The node is in the map at once, but it is started on a background thread after a
            // 2000 ms pause. This gives the server time to finish adding the row.
            AsyncRunner.RunBackground(delegate() {

                try
                {
                    Logger.SetTag(logTag);
                    Thread.Sleep(2000);
                    // The start flag is true only when this machine is the primary and the new row
                    // is not. For example, a secondary added on the primary gets true, while any
                    // row added on a secondary gets false.
                    newNode.Start(configDataSet.
                        MachineServerRow.IsPrimary &&
                        !serverRow.IsPrimary);
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
                finally
                {
                    Logger.ClearTag();
                }
            }
            );
        }

        /// <summary>
        /// Updates the server.
        /// </summary>
        /// <param name="serverRow">the server row</param>
        private void UpdateServer(
            ConfigDataSet.ServerRow serverRow)
        {
            // Are we the primary/secondary?
            if (object.ReferenceEquals(
                configDataSet.MachineServerRow, serverRow))
            {
                // Get the old and new primary value
                bool wasPrimary =
                    serverRow.HasVersion(System.Data.DataRowVersion.Original) &&
                    (bool)serverRow[configDataSet.Server.
                    IsPrimaryColumn, System.Data.DataRowVersion.Original];
                // If the row has no Original version, wasPrimary is false. A row that was never
                // accepted and now has IsPrimary set therefore counts as just becoming primary.
                bool isPrimary = (bool)serverRow[configDataSet.Server.
                    IsPrimaryColumn];

                // The role change is acted on only when the flag actually flips. Other edits to
                // our own row skip to the node update below.
                if (isPrimary != wasPrimary)
                {
                    // Are we the primary?
                    if (isPrimary)
                    {
                        log.Info(
                            "This server is now the primary");

                        // Synchronize the configurations
                        Synchronize(null);
                    }
                        // Are we a secondary?
                    else
                    {
                        log.Info(
                            "This server is now a secondary");

                        // Reset the nodes
                        foreach (ClusterNode node in
                            nodeMap.Values)
                        {
                            // On becoming a secondary, syncs queued while this machine was primary
                            // are dropped on every node.
                            node.CancelPendingSync();
                        }
                    }
                }
            }

            // Find the server
            if (nodeMap.
                ContainsKey(serverRow))
            {
                // The node is told of the change for every server row, including our own, after
                // any role handling above.
                nodeMap[serverRow].
                    OnServerRowChanged();
            }
        }

        /// <summary>
        /// Removes a server from the cluster.
        /// </summary>
        /// <param name="serverRow">the server row</param>
        private void RemoveServer(
            ConfigDataSet.ServerRow serverRow)
        {
            lock (nodeMap)
            {
                // Refuse if it is us
                if (object.ReferenceEquals(serverRow,
                    configDataSet.MachineServerRow))
                {
                    // This check runs before the map lookup, so our own row is refused even if it
                    // has no node.
                    throw new ServerErrorException(
                        "Server cannot remove itself");
                }

                // Remove from cluster
                if (!nodeMap.ContainsKey(serverRow))
                {
                    return;
                }

                ClusterNode node = nodeMap[serverRow];

                // If we are the primary, send
                // a remove server message
                if (configDataSet.MachineServerRow != null &&
                    configDataSet.MachineServerRow.IsPrimary)
                {
                    // As primary, the node is asked to have the server removed from the cluster.
                    // Otherwise it is only disposed locally. In both cases the entry leaves the
                    // map.
                    node.RequestRemoveFromCluster();
                }
                else
                {
                    node.Dispose();
                }

                nodeMap.Remove(serverRow);
            }
        }

        /// <summary>
        /// Synchronize all the configurations for
        /// a secondary.
        /// </summary>
        /// <param name="serverId">the unique server identifier, or
        /// null for all</param>
        public void Synchronize(Guid? serverId)
        {
            SynchronizeNodes(serverId, 0);
        }

        /// <summary>
        /// Synchronize all the configurations for
        /// a secondary.
        /// </summary>
        /// <param name="serverId">the unique server identifier, or
        /// null for all</param>
        /// <param name="delay">how many ms to wait</param>
        public void SynchronizeNodes(Guid? serverId, int delay)
        {
            // Check we have the right license
            if (configDataSet.ConfigEdition <
                Edition.Enterprise)
            {
                // The edition check comes first, so lower editions fail even for an unknown server
                // id.
                throw new ServerErrorException(
                    "Editions below {0} " +
                    "cannot synchronize configurations with " +
                    "other server.",
                    Edition.Enterprise);
            }

            // Are we looking for a specific secondary?
            if (serverId != null)
            {
                // Get the server
                ConfigDataSet.ServerRow serverRow =
                    configDataSet.Server.FindByServerID(
                    serverId.Value);
                if (serverRow == null)
                {
                    // An unknown id fails here. A known row without a node fails instead with the
                    // dictionary's KeyNotFoundException on the next lookup.
                    throw new ClusterSyncException(
                        "Unknown secondary: {0}", serverId.Value);
                }

                // Find in the cluster
                log.Debug(
                    "Synchronizing {0} in {1}s",
                    serverRow.Name, delay / 1000);
                // A single server is synced immediately. The delay only affects the log line on
                // this path.
                nodeMap[serverRow].SyncNow();
            }

                // Otherwise, all secondaries
            else
            {
                // The all-secondaries path uses the delay, passing it to RequestSync for each
                // node.
                log.Debug(
                    "Synchronizing all secondaries in {0}s",
                    delay / 1000);
                foreach (ConfigDataSet.ServerRow serverRow in
                    nodeMap.Keys)
                {
                    // Every node except this machine's own row is asked to sync, whatever its
                    // IsPrimary flag says.
                    if (!object.ReferenceEquals(serverRow,
                        configDataSet.MachineServerRow))
                    {
                        nodeMap[serverRow].
                            RequestSync(delay);
                    }
                }
            }
        }

        /// <summary>
        /// Resets all nodes.
        /// </summary>
        public void ResetNodes()
        {
            foreach (ConfigDataSet.ServerRow serverRow in
                nodeMap.Keys)
            {
                // Unlike the other loops, this one takes no lock on nodeMap.
                nodeMap[serverRow].CancelPendingSync();
            }
        }

        /// <summary>
        /// Overwrite a secondary's configuration
        /// with our own.
        /// </summary>
        /// <param name="serverId">the unique server identifier</param>
        public void OverwriteConfig(Guid serverId)
        {
            // Get the server
            ConfigDataSet.ServerRow serverRow =
                configDataSet.Server.FindByServerID(serverId);
            // Any server id can be given, even that of the primary or of this machine itself.
            if (serverRow == null)
            {
                throw new ClusterSyncException(
                    "Unknown secondary: {0}", serverId);
            }

            // Find in the cluster
            log.Debug(
                "Overwriting config on {0}", serverRow.Name);
            // If the row exists but has no node, the indexer throws KeyNotFoundException.
            nodeMap[serverRow].RequestReAddToCluster();
        }
    }
}
