using System;
using System.Collections.Generic;
using System.Net;
using ClusterManagement;
using ClusterServices;
using EnterpriseDT.Net.FtpServer.Utility;
using EnterpriseDT.Util.Debug;

namespace EnterpriseDT.Net.FtpServer.Config
{
    /// <summary>
    /// The cluster side of the configuration store: the cluster manager that keeps this server's
    /// nodes (one for each server of the configuration) and the saves that the cluster makes.
    /// </summary>
    internal partial class ClusterHost
    {
        /// <summary>
        /// Milliseconds between a save on the primary and the synchronization of its secondaries.
        /// </summary>
        private const int SyncDelay = 2000;

        private ClusterManager cluster;

        /// <summary>
        /// The cluster manager, from StartCluster on.
        /// </summary>
        internal ClusterManager Cluster
        {
            get { return cluster; }
        }

        /// <summary>
        /// Makes the nodes of the servers of the loaded configuration and starts them; a primary
        /// then brings its secondaries up to date.
        /// </summary>
        internal void StartCluster(TriggerManager2 triggerManager)
        {
            cluster = new ClusterManager(this, GetConfigDataSet(), triggerManager, new LogTag("Cluster"));
            cluster.Start();
            SynchronizeSecondaries();
        }

        /// <summary>
        /// Stops the nodes and waits for their synchronizations to end.
        /// </summary>
        internal void StopCluster()
        {
            if (cluster != null && cluster.IsRunning())
            {
                cluster.Stop();
                cluster.WaitForJoin();
            }
        }

        /// <summary>
        /// Saves the changes as the cluster made them (without starting a change-set): with wait
        /// at once, else on a pool thread; with synchronize the secondaries are then brought up to
        /// date.
        /// </summary>
        internal void SaveConfig(bool synchronize, bool acceptChanges = true, bool wait = true)
        {
            if (wait)
            {
                Save(acceptChanges, false);
                if (synchronize)
                    SynchronizeSecondaries();
                return;
            }
            System.Threading.ThreadPool.QueueUserWorkItem(delegate
            {
                try
                {
                    SaveConfig(synchronize, acceptChanges, true);
                }
                catch (Exception e)
                {
                    log.Error("Failed to save configuration", e);
                }
            });
        }

        /// <summary>
        /// On a primary with secondaries, has each of them synchronized shortly.
        /// </summary>
        private void SynchronizeSecondaries()
        {
            ConfigDataSet ds = configDataSet;
            if (cluster == null || ds == null || ds.MachineServerRow == null || !ds.MachineServerRow.IsPrimary || ds.Server.Count < 2)
                return;
            try
            {
                cluster.SynchronizeNodes(null, SyncDelay);
            }
            catch (Exception e)
            {
                log.Error("Cannot synchronize the secondaries", e);
            }
        }

        /// <summary>
        /// Records the machine this server runs on: its addresses for this run (LocalIPAddresses)
        /// and, in its server row, its machine ID, addresses and name, saved when they changed.
        /// </summary>
        private void RecordMachine(ConfigDataSet ds, ConfigDataSet.ServerRow serverRow)
        {
            List<string> addresses = new List<string>();
            foreach (IPAddress address in LocalAddress.GetLocalAddresses())
                addresses.Add(address.ToString());
            string ipAddresses = string.Join(",", addresses.ToArray());
            ds.SetLocalIPAddresses(ipAddresses);
            ds.AcceptChanges();
            if (serverRow.LatestMachineID != ds.MachineID)
                serverRow.LatestMachineID = ds.MachineID;
            if (serverRow.IPAddresses != ipAddresses)
                serverRow.IPAddresses = ipAddresses;
            if (serverRow.IsMachineNameNull() || serverRow.MachineName != Environment.MachineName)
                serverRow.MachineName = Environment.MachineName;
            if (ds.HasChanges())
                Save(true, true);
        }

        /// <summary>
        /// Takes the configuration of this server's primary in place of its own, keeping the
        /// values of this process: the server row of this machine (its latest machine ID, else its
        /// name) becomes this server's, and it records the primary's latest change-set as the one
        /// it has.
        /// </summary>
        internal void OverwriteConfig(ConfigDataSet newConfig)
        {
            lock (saveLock)
            {
                ConfigDataSet ds = GetConfigDataSet();
                ConfigDataSet.ServerRow newRow = FindMachineRow(newConfig, ds);
                if (newRow == null)
                    throw new ConfigException("The configuration has no server for this machine ({0})", ds.MachineID);
                Guid serverID = newRow.ServerID;
                ConfigDataSet changes = ds.GetDifferences(newConfig);
                if (changes != null)
                    ds.ApplyChanges(changes);
                string ipAddresses = ds.LocalIPAddresses;
                ds.SetRuntimeVariables(serverID, ds.MachineID);
                ds.SetLocalIPAddresses(ipAddresses);
                ds.MachineServerRow.SyncChangeSetID = newConfig.LatestChangeSetID;
                Save(true, false);
            }
        }

        private static ConfigDataSet.ServerRow FindMachineRow(ConfigDataSet newConfig, ConfigDataSet ds)
        {
            ConfigDataSet.ServerRow byName = null;
            foreach (ConfigDataSet.ServerRow row in newConfig.Server)
            {
                if (row.LatestMachineID != null && row.LatestMachineID == ds.MachineServerRow.LatestMachineID)
                    return row;
                if (!row.IsMachineNameNull() && string.Equals(row.MachineName, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                    byName = row;
            }
            return byName;
        }
    }
}
