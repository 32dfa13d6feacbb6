using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using ClusterManagement;
using ClusterRegistration;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.FtpServer.Cluster;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Util.Debug;
using App.Cluster;

namespace EnterpriseDT.Net.FtpServer.Admin
{
    /// <summary>
    /// The cluster's calls of the "Admin API" (RemoteAdminProxy makes them): a primary registers
    /// a new server (ClusterNodeBuild...), asks its secondaries for their state and changes and
    /// sends them its own; promote and demote switch the primary; the manager saves its changes as
    /// a change-set.
    /// </summary>
    public partial class RemoteAccess
    {
        // the registration of a server that this admin session runs
        private ClusterNodeBuilder nodeBuilder;

        private ConfigDataSet.ServerRow MachineRow
        {
            get { return Server.Config.MachineServerRow; }
        }

        private ClusterManager Cluster
        {
            get
            {
                if (ConfigStore.Cluster == null)
                    throw new ClusterException("The cluster is not running");
                return ConfigStore.Cluster;
            }
        }

        /// <summary>
        /// This server's ID, configuration version, the change-set it is synchronized to and its
        /// last contacts with the other servers of the cluster.
        /// </summary>
        public ServerInfo GetServerInfo()
        {
            ServerInfo info = new ServerInfo();
            lock (Server.Config)
            {
                info.ServerID = Server.Config.ServerID;
                info.VersionNumber = Server.Config.VersionString;
                info.SyncChangeSetID = GetSyncChangeSetID();
            }
            Dictionary<Guid, DateTime> contacts = new Dictionary<Guid, DateTime>();
            if (ConfigStore.Cluster != null)
            {
                foreach (ClusterNode node in new List<ClusterNode>(ConfigStore.Cluster.Nodes()))
                {
                    if (node.GetLastSyncTime() != DateTime.MinValue)
                        contacts[node.ServerID] = node.GetLastSyncTime();
                }
            }
            info.LastContactTimes = contacts;
            return info;
        }

        /// <summary>
        /// The change-set the configuration is at: a primary's latest, the latest of its primary
        /// that a secondary has taken.
        /// </summary>
        public Guid GetSyncChangeSetID()
        {
            return MachineRow.IsPrimary ? Server.Config.LatestChangeSetID : MachineRow.SyncChangeSetID;
        }

        public bool HasChangedSince(Guid changeSetID)
        {
            return GetSyncChangeSetID() != changeSetID;
        }

        /// <summary>
        /// Throws unless this server is a secondary whose primary is the given server.
        /// </summary>
        public void CheckPrimaryServer(Guid desiredPrimaryServerID)
        {
            if (MachineRow.IsPrimary)
                throw new ClusterSyncException("Server {0} is a primary", MachineRow.Name);
            ConfigDataSet.ServerRow primary = Server.Config.PrimaryServerRow;
            if (primary == null || primary.ServerID != desiredPrimaryServerID)
                throw new ClusterSyncException("The primary of server {0} is {1}, not {2}", MachineRow.Name,
                    primary == null ? "none" : primary.Name, desiredPrimaryServerID);
        }

        /// <summary>
        /// The changes made after a change-set: on a primary all of them, on a secondary those it
        /// made itself (for its primary to take over); null when there are none.
        /// </summary>
        public ConfigDataSet GetConfigChanges(Guid changeSetID)
        {
            lock (Server.Config)
            {
                return MachineRow.IsPrimary ? Server.Config.GetChangesSince(changeSetID) :
                    Server.Config.GetChangesSince(changeSetID, MachineRow.ServerID);
            }
        }

        /// <summary>
        /// Takes the changes that the primary sends to this secondary and records the primary's
        /// latest change-set as the one this server has.
        /// </summary>
        public void UpdateConfig(ConfigDataSet changes)
        {
            if (MachineRow.IsPrimary)
                throw new ClusterSyncException("Server {0} is a primary and takes no configuration from another server", MachineRow.Name);
            lock (Server.Config)
            {
                try
                {
                    Server.Config.ApplyChanges(changes);
                    if (changes.LatestChangeSetRow != null)
                        MachineRow.SyncChangeSetID = changes.LatestChangeSetID;
                    ConfigStore.SaveConfig(false);
                }
                catch (Exception e)
                {
                    log.Error("Failed to take the primary's changes", e);
                    Server.Config.RejectChanges();
                    throw;
                }
            }
            log.Info("Configuration changes taken from the primary ({0})", Session.UserName);
        }

        /// <summary>
        /// Saves the manager's changes as a change-set of this server; a secondary refuses them
        /// (NotPrimaryException, with the stored connection of its primary).
        /// </summary>
        public void SaveConfigChanges(ConfigDataSet changes, Guid latestChangeSetID)
        {
            if (!MachineRow.IsPrimary)
            {
                ConfigDataSet.ServerRow primary = Server.Config.PrimaryServerRow;
                throw new NotPrimaryException(primary == null || primary.IsConnectionInfoNull() ? null : primary.ConnectionInfo);
            }
            log.Debug("Saving changes made after change-set {0}", latestChangeSetID);
            SaveConfigDataSet(changes);
        }

        /// <summary>
        /// Takes the primary's whole configuration (this server joins, or rejoins, its cluster),
        /// then restarts the sites from it once the answer has gone.
        /// </summary>
        public void OverwriteConfig(ConfigDataSet config)
        {
            lock (Server.Config)
            {
                try
                {
                    ConfigStore.OverwriteConfig(config);
                }
                catch (Exception e)
                {
                    log.Error("Failed to take the primary's configuration", e);
                    Server.Config.RejectChanges();
                    throw;
                }
            }
            log.Info("Configuration overwritten by the primary ({0}); restarting", Session.UserName);
            Server server = Server;
            ThreadPool.QueueUserWorkItem(delegate
            {
                Thread.Sleep(1000);
                RestartSites(server);
            });
        }

        /// <summary>
        /// Stops every site and starts those of the configuration that are enabled for this server.
        /// </summary>
        private static void RestartSites(Server server)
        {
            try
            {
                List<Site> sites = server.GetSites();
                lock (sites)
                {
                    foreach (Site site in sites)
                    {
                        site.CloseAll();
                        site.Stop();
                    }
                    sites.Clear();
                    foreach (ConfigDataSet.ServerSiteRow serverSite in server.Config.MachineServerRow.GetServerSiteRows())
                    {
                        if (!serverSite.SiteRow.Enabled)
                            continue;
                        try
                        {
                            Site site = new Site(serverSite.SiteRow, server);
                            site.Start();
                            sites.Add(site);
                        }
                        catch (Exception e)
                        {
                            log.Error("Error while starting site {0}", e, serverSite.SiteRow.Name);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Error("Error while restarting the sites", e);
            }
        }

        /// <summary>
        /// This secondary leaves the cluster of the primary that asks: it keeps its configuration
        /// as a server of its own.
        /// </summary>
        public void RemoveFromCluster(Guid primaryServerID)
        {
            CheckPrimaryServer(primaryServerID);
            lock (Server.Config)
            {
                try
                {
                    foreach (ConfigDataSet.ServerRow row in Server.Config.Server.Select())
                    {
                        if (row != MachineRow)
                            row.Delete();
                    }
                    MachineRow.IsPrimary = true;
                    MachineRow.SyncEnabled = false;
                    ConfigStore.Save(true);
                }
                catch (Exception)
                {
                    Server.Config.RejectChanges();
                    throw;
                }
            }
            log.Info("Removed from the cluster of {0}", primaryServerID);
        }

        /// <summary>
        /// This secondary becomes the primary: the other servers become its secondaries, which it
        /// synchronizes from then on.
        /// </summary>
        public void PromoteToPrimary()
        {
            if (MachineRow.IsPrimary)
                throw new ClusterException("Server {0} is already the primary", MachineRow.Name);
            lock (Server.Config)
            {
                try
                {
                    foreach (ConfigDataSet.ServerRow row in Server.Config.Server)
                    {
                        if (row != MachineRow)
                        {
                            row.IsPrimary = false;
                            row.SyncEnabled = true;
                        }
                    }
                    MachineRow.SyncEnabled = false;
                    MachineRow.IsPrimary = true;
                    ConfigStore.Save(true);
                }
                catch (Exception)
                {
                    Server.Config.RejectChanges();
                    throw;
                }
            }
            log.Info("Server {0} promoted to primary by {1}", MachineRow.Name, Session.UserName);
        }

        /// <summary>
        /// This primary becomes a secondary of the given server; returns its configuration for the
        /// new primary.
        /// </summary>
        public ConfigDataSet DemoteToSecondary(Guid newPrimaryServerID)
        {
            if (!MachineRow.IsPrimary)
                throw new ClusterException("Server {0} is not the primary", MachineRow.Name);
            lock (Server.Config)
            {
                ConfigDataSet.ServerRow newPrimary = Server.Config.Server.FindByServerID(newPrimaryServerID);
                if (newPrimary == null || newPrimary == MachineRow)
                    throw new ClusterException("Unknown secondary: {0}", newPrimaryServerID);
                try
                {
                    newPrimary.SyncEnabled = false;
                    newPrimary.IsPrimary = true;
                    Server.Config.UpdateSyncChangeSetID(MachineRow);
                    MachineRow.IsPrimary = false;
                    ConfigStore.Save(true);
                }
                catch (Exception)
                {
                    Server.Config.RejectChanges();
                    throw;
                }
                log.Info("Server {0} demoted to secondary of {1} by {2}", MachineRow.Name, newPrimary.Name, Session.UserName);
                return (ConfigDataSet)Server.Config.Copy();
            }
        }

        /// <summary>
        /// Has the secondary synchronized now.
        /// </summary>
        public void RequestSynchronization(Guid serverID)
        {
            Cluster.Synchronize(serverID);
        }

        /// <summary>
        /// Has the secondary's configuration overwritten with this one's.
        /// </summary>
        public void ForceOverwrite(Guid serverID)
        {
            Cluster.OverwriteConfig(serverID);
        }

        /// <summary>
        /// Starts the registration of a server in this server's cluster: remoteConnectionXml
        /// reaches the server to add, localConnectionXml reaches this one (as the caller does).
        /// </summary>
        public void ClusterNodeBuildPrepare(string remoteConnectionXml, string localConnectionXml)
        {
            if (nodeBuilder != null)
                nodeBuilder.Abort();
            nodeBuilder = new ClusterNodeBuilder(ConfigStore, ReadConnection(remoteConnectionXml),
                ReadConnection(localConnectionXml), Site, Cluster, new LogTag("ClusterNodeBuilder"));
        }

        /// <summary>
        /// Runs the registration to its next step and returns that step's status (null when it has
        /// completed).
        /// </summary>
        public string ClusterNodeBuildNext()
        {
            if (nodeBuilder == null)
                throw new ClusterNodeBuildException("No server is being added");
            return nodeBuilder.NextStatus();
        }

        public void ClusterNodeBuildAbort()
        {
            if (nodeBuilder != null)
                nodeBuilder.Abort();
            nodeBuilder = null;
        }

        private static SecureFTPConnection ReadConnection(string xml)
        {
            SecureFTPConnection connection = new SecureFTPConnection();
            connection.ReadXml(xml);
            return connection;
        }
    }
}
