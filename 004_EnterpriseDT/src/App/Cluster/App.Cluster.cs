/*
 * Drives configuration synchronization between this primary and one remote cluster member
 * described by a server row. It talks to that member through a remote-admin proxy over an FTP
 * connection that is built on first use. Sync, overwrite and removal requests go onto a per-node
 * timed queue under one tag, so each new request replaces whichever one was pending. A sync first
 * checks the remote server's identity and version. It then pulls the remote server's changes since
 * their last shared change set, merges them into the shared config data set, pushes back the
 * primary's changes and reschedules itself. Work on the shared data set is serialized by locking
 * on that data set, while the last-contact time has its own lock.
 */
using System;
using System.Data;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.FtpServer.Admin;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Cluster;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Utility;
using EnterpriseDT.Util.Debug;
using App.Cluster.Logging;
using ClusterServices;
using ConfigDataSetMerging;
using Encryption;
using RemoteAdmin;
using Scheduling;

namespace App.Cluster
{
    /// <summary>
    /// One instance per remote server row, holding that row's connection, log tag and operation
    /// queue.
    /// </summary>
    internal class ClusterNode : IDisposable
    {
        private Logger logger;
        private LogTag logTag;
        private ClusterHost m_config;
        /// <summary>
        /// Every operation here that reads or changes this data set locks on the data set itself.
        /// </summary>
        private ConfigDataSet m_mainConfigData;
        private ConfigDataSet.ServerRow m_serverRow;
        private Guid m_serverID;
        private String m_name;
        /// <summary>
        /// Built on first use of Connection and dropped by OnServerRowChanged when the connection
        /// info changes.
        /// </summary>
        private RemoteAdminProxy m_connection;
        /// <summary>
        /// Encrypted connection settings; they stay null when the row has none, and Connection then
        /// throws.
        /// </summary>
        private String m_connectionInfo;
        /// <summary>
        /// Guards only m_lastSynchronized.
        /// </summary>
        private readonly object m_lock;
        /// <summary>
        /// Stays MinValue until GetServerInfo first gets an answer from the remote server.
        /// </summary>
        private DateTime m_lastSynchronized;
        /// <summary>
        /// Kept so that GetServerInfo can send test mode again on every contact.
        /// </summary>
        private bool m_testMode;
        private TriggerManager2 m_manager;

        public ClusterNode(ClusterHost config,
            ConfigDataSet mainConfigData,
            ConfigDataSet.ServerRow serverRow,
            TriggerManager2 manager)
        {
            logger = Logger.GetLogger("ClusterNode");
            m_lock = new Object();
            m_lastSynchronized = DateTime.MinValue;

            m_config = config;
            m_mainConfigData = mainConfigData;
            m_serverRow = serverRow;

            if (!serverRow.IsConnectionInfoNull())
            {
                m_connectionInfo = serverRow.ConnectionInfo;
            }

            m_serverID = serverRow.ServerID;
            m_name = serverRow.Name;

            // Every schedule and cancel call in this class uses this tag, so cancelling it drops a
            // pending sync, overwrite or removal alike.
            m_syncTag = "Sync-" + m_serverID.ToString();

            // Labels log output from the queue thread and the FTP connection with this node's
            // name.
            logTag = new ClusterLogTag(this);

            operationQueue = new TimedEventThread(logTag);

            m_manager = manager;
        }


        public Guid ServerID
        {
            get { return m_serverID; }
        }

        public DateTime GetLastSyncTime()
        {
            lock (m_lock)
            {
                return m_lastSynchronized;
            }
        }

        public void SetLastSyncTime(DateTime value)
        {
            lock (m_lock)
            {
                m_lastSynchronized = value;
            }
        }


        /// <summary>
        /// On first access, decrypts the stored connection info and loads it as XML settings into a
        /// new SecureFTPConnection with a 20000 timeout. It does not connect; GetServerInfo does
        /// that. It throws ClusterSyncException when the row supplied no connection info.
        /// </summary>
        private RemoteAdminProxy Connection
        {
            get
            {
                if (m_connection == null)
                {
                    if (m_connectionInfo == null)
                    {
                        throw new ClusterSyncException(
                            "No connection information stored for server {0}.",
                            m_name);
                    }

                    SecureFTPConnection ftpConnection = new SecureFTPConnection();
                    ftpConnection.LogTag = logTag;
                    ftpConnection.ReadXml(
                        StringEncryptor.DecryptString(m_connectionInfo));
                    ftpConnection.Timeout = 20000;

                    m_connection = new RemoteAdminProxy(ftpConnection);
                }

                return m_connection;
            }
        }

        /// <summary>
        /// Dispose uses this to decide whether to stop the queue and join it.
        /// </summary>
        public bool IsSchedulerRunning()
        {
            return operationQueue.HasPending();
        }

        public bool IsSchedulerActive()
        {
            return operationQueue.HasActive();
        }

        /// <summary>
        /// Hands timeout to the queue as a deadline; Resume clears it again.
        /// </summary>
        public void Pause(int timeout)
        {
            logger.Debug("{0}: Pause", this);

            operationQueue.SetDeadline(timeout);
        }

        /// <summary>
        /// With queueSyncOperation set, the first sync is queued one SyncPeriod out, and
        /// RequestSync throws for a primary row or this machine's own row.
        /// </summary>
        public void Start(bool queueSyncOperation)
        {
            logger.Debug("{0}: Start", this);

            operationQueue.Start();

            if (queueSyncOperation)
            {
                RequestSync(m_serverRow.SyncPeriod);
            }
        }

        public void Resume()
        {
            logger.Debug("{0}: Resume", this);

            operationQueue.ClearDeadline();
        }

        /// <summary>
        /// The queue is stopped only while work is pending, and the FTP connection is closed only
        /// if one was built and is connected.
        /// </summary>
        public void Stop()
        {
            logger.Debug("{0}: Stop", this);

            if (operationQueue.HasPending())
            {
                operationQueue.Stop();
            }

            if (m_connection != null && m_connection.Connection.IsConnected)
            {
                m_connection.Connection.Close(true);
            }
        }

        /// <summary>
        /// Blocks until the queue's active operation finishes; returns at once when nothing is
        /// active.
        /// </summary>
        public void WaitForSync()
        {
            logger.Debug("{0}: Join begin", this);

            if (operationQueue.HasActive())
            {
                operationQueue.Join();
            }

            logger.Debug("{0}: Join end", this);
        }

        /// <summary>
        /// Stops and joins only when the queue has pending work.
        /// </summary>
        public void Dispose()
        {
            logger.Debug("{0}: Dispose", this);

            if(IsSchedulerRunning())
            {
                Stop();
                WaitForSync();
            }
        }

        /// <summary>
        /// A new non-null ConnectionInfo discards the cached proxy, closing it with errors ignored,
        /// so the next Connection access rebuilds it. A ConnectionInfo cleared to null keeps the
        /// old proxy. The name is always refreshed, which also renames the log tag.
        /// </summary>
        public void OnServerRowChanged()
        {
            logger.Debug("{0}: ServerRow changed", this);

            if (!m_serverRow.IsConnectionInfoNull() &&
                m_connectionInfo != m_serverRow.ConnectionInfo)
            {
                logger.Debug("{0}: ServerRow ConnectionInfo changed",
                    this);

                if (m_connection != null)
                {
                    try
                    {
                        m_connection.Connection.Close(true);
                    }
                    catch
                    {
                    }

                    m_connection = null;
                }

                m_connectionInfo = m_serverRow.ConnectionInfo;
            }

            m_name = m_serverRow.Name;
        }

        /// <summary>
        /// A zero delay replaces any pending request with an immediate sync.
        /// </summary>
        public void SyncNow()
        {
            RequestSync(0);
        }

        /// <summary>
        /// timeout is in milliseconds, as the log divides it by 1000; 30000 logs "30s". Cancelling
        /// first leaves only this latest request pending.
        /// </summary>
        public void RequestSync(int timeout)
        {
            if (m_serverRow.IsPrimary)
            {
                throw new ClusterSyncException(
                    "Primary node cannot be synchronized.");
            }

            if (m_serverRow == m_mainConfigData.MachineServerRow)
            {
                throw new ClusterSyncException(
                    "Cannot synchronize with self");
            }

            logger.Debug("{0}: sync requested in {1}s",
                this, timeout / 1000);

            operationQueue.Cancel(m_syncTag);
            operationQueue.Schedule(timeout, m_syncTag, 
                OperationSync);
        }

        /// <summary>
        /// Schedules OverwriteSecondaryConfig one second out in place of any pending work; a
        /// primary row and this machine's own row are rejected.
        /// </summary>
        public void RequestReAddToCluster()
        {
            if (m_serverRow.IsPrimary)
            {
                throw new ClusterSyncException(
                    "Cannot re-add primary to cluster.");
            }

            if (m_serverRow == m_mainConfigData.MachineServerRow)
            {
                throw new ClusterSyncException(
                    "Cannot re-add self from cluster");
            }

            const int timeout = 1000;

            logger.Debug("{0}: Removing from cluster in {1}s",
                this, timeout / 1000);

            operationQueue.Cancel(m_syncTag);
            operationQueue.Schedule(timeout, m_syncTag, 
                OverwriteSecondaryConfig);
        }

        /// <summary>
        /// Unlike re-adding, a primary row is allowed here; only this machine's own row is
        /// rejected.
        /// </summary>
        public void RequestRemoveFromCluster()
        {
            if (m_serverRow == m_mainConfigData.MachineServerRow)
            {
                throw new ClusterSyncException(
                    "Cannot remove self from cluster");
            }

            const int timeout = 1000;

            logger.Debug("{0}: Removing from cluster in {1}s",
                this, timeout / 1000);

            operationQueue.Cancel(m_syncTag);
            operationQueue.Schedule(timeout, m_syncTag, 
                RemoveSecondaryFromCluster);
        }

        public void CancelPendingSync()
        {
            operationQueue.Cancel(m_syncTag);
        }

        /// <summary>
        /// Runs on the queue thread and logs failures instead of throwing them. The finally block
        /// decides both the next sync and whether the failure event fires.
        /// </summary>
        private void OperationSync()
        {
            Logger.SetTag(logTag);

            // Cleared only once SynchronizeWithSecondary returns. Every other path, including the
            // early returns, leaves it true, and the finally block then raises
            // RaiseClusterSyncFailed.
            bool reschedule = true;

            try
            {
                // Do not proceed any further if synchronization is disabled.
                lock (m_mainConfigData)
                {
                    if (!ShouldSynchronize())
                    {
                        return;
                    }
                }

                // Despite the name, this receives the ID of the last change set the secondary
                // synced with.
                Guid localServerID = Guid.Empty;
                ConfigDataSet changeSet = null;
                bool remoteChangedPrimary = false;

                try
                {
                    // These network calls run before the config lock is taken.
                    GetRemoteServerInfo(out localServerID, out changeSet);
                }
                catch (ClusterSyncException ex)
                {
                    // A ClusterSyncException from a wrong server, a version mismatch or missing
                    // connection info ends up here, and sync is then disabled below rather than
                    // retried.
                    logger.Error(
                        "Cannot synchronize with secondary {0}.  Disabling synchronization.",
                        ex, m_name);

                    remoteChangedPrimary = true;
                }
                catch (Exception ex)
                {
                    // Any other error ends this run without disabling sync, and the finally block
                    // still schedules the next one.
                    logger.Error(
                        "Error while fetching synchronization info from secondary {0}",
                        ex, m_name);

                    return;
                }

                lock (m_mainConfigData)
                {
                    // Edits that were never saved would be rolled back by RejectChanges or written
                    // by the save below, so the sync refuses to start on top of them. The outer
                    // catch logs the exception.
                    if (m_mainConfigData.HasChanges())
                    {
                        throw new ServerErrorException("Config has remnant changes.");
                    }

                    try
                    {
                        if (!remoteChangedPrimary)
                        {
                            // If the primary's change-set table lacks the ID the secondary last
                            // synced with, the secondary is handled like one that failed the
                            // identity checks.
                            if (m_mainConfigData.ChangeSet.FindByChangeSetID(localServerID) == null)
                            {
                                logger.Error("Last synchronization of secondary, {0}, was not with current primary ({1})",
                                    (Exception)null, this, localServerID);

                                remoteChangedPrimary = true;
                            }
                        }

                        if (!remoteChangedPrimary)
                        {
                            SynchronizeWithSecondary(localServerID, changeSet);

                            // Everything went well; no failure to report.
                            reschedule = false;
                        }

                        // Disabling sync is itself a config change. Recording it as a new change
                        // set lets the save below persist it, and the finally block then skips
                        // rescheduling because SyncEnabled is false.
                        if (remoteChangedPrimary)
                        {
                            m_serverRow.SyncEnabled = false;
                            m_mainConfigData.NewChangeSet();
                            m_mainConfigData.UpdateChangeSet();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Rolls back a merge that was only partly applied, so that only complete
                        // results reach the save.
                        m_mainConfigData.RejectChanges();

                        logger.Error("{0}: Error while synchronizing secondary",
                            ex, this);
                    }
                    finally
                    {
                        // Runs after success, disabling or rollback; after RejectChanges nothing
                        // remains to save.
                        if (m_mainConfigData.HasChanges())
                        {
                            logger.Debug("{0}: Saving changes", this);

                            m_config.SaveConfig(false, true, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Error while syncing {0}", ex, m_name);
            }
            finally
            {
                try
                {
                    // Reading a field of a deleted or detached DataRow throws, so RowState is
                    // checked before SyncEnabled. The cycle also ends once this machine is no
                    // longer primary.
                    if (m_serverRow.RowState != DataRowState.Deleted &&
                        m_serverRow.RowState != DataRowState.Detached &&
                        m_serverRow.SyncEnabled)
                    {
                        if (m_mainConfigData.MachineServerRow.IsPrimary)
                        {
                            logger.Debug("{0}: Scheduling next sync in {1} seconds",
                                this, m_serverRow.SyncPeriod / 1000);

                            operationQueue.Schedule(m_serverRow.SyncPeriod, 
                                m_syncTag, OperationSync);
                        }
                        else
                        {
                            logger.Debug(
                                "{0}: Not scheduling further sync since no longer master",
                                this);
                        }
                    }

                    if (reschedule)
                    {
                        m_manager.RaiseClusterSyncFailed();
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                }

                Logger.ClearTag();
            }
        }

        /// <summary>
        /// The secondary's SyncChangeSetID marks the last change set it applied. The secondary's
        /// changes since then are fetched, and null means it has none.
        /// </summary>
        private void GetRemoteServerInfo(out Guid localServerID,
            out ConfigDataSet changeSet)
        {
            localServerID = GetServerInfo().SyncChangeSetID;

            logger.Debug("{0}: Checking if this server is still the remote server's primary", this);
            Connection.CheckPrimaryServer(m_mainConfigData.MachineServerRow.ServerID);

            logger.Debug("{0}: Fetching changes on secondary", this);
            changeSet = Connection.GetConfigChanges(localServerID);

            logger.Debug("{0}: {1} on secondary", this,
                changeSet != null ? "Changes found" : "No changes found");
        }

        /// <summary>
        /// Remote changes are merged in first and, if they altered anything, committed as a new
        /// change set; then everything since localServerID is pushed to the secondary.
        /// UpdateSyncChangeSetID runs for this row only after UpdateConfig returns, so a failed
        /// push leaves the sync point where it was.
        /// </summary>
        private void SynchronizeWithSecondary(Guid localServerID,
            ConfigDataSet changeSet)
        {
            if (changeSet != null)
            {
                logger.Debug("{0}: Merging changes from secondary", this);

                ConfigDataSetMerger.MergeConfigDataSets(m_mainConfigData, changeSet);

                if (m_mainConfigData.HasChanges())
                {
                    m_mainConfigData.LogChanges(Level.DEBUG);
                    m_mainConfigData.NewChangeSet();
                    m_mainConfigData.UpdateChangeSet();
                }
            }

            ConfigDataSet localChanges = 
                m_mainConfigData.GetChangesSince(localServerID);

            // Null means there is nothing to send, and the sync point is left unchanged.
            if (localChanges == null)
            {
                logger.Debug("{0}: No changes on primary or secondary", this);
                return;
            }

            logger.Debug("{0}: Sending changes to secondary", this);

            localChanges.LogChanges(Level.DEBUG);
            Connection.UpdateConfig(localChanges);

            m_mainConfigData.UpdateSyncChangeSetID(m_serverRow);

            logger.Debug("{0}: Sync complete", this);
        }

        /// <summary>
        /// Replaces the secondary's whole config with the primary's. Whatever the outcome, a
        /// regular sync is then scheduled one SyncPeriod later, without checking SyncEnabled or
        /// primary status.
        /// </summary>
        public void OverwriteSecondaryConfig()
        {
            Logger.SetTag(logTag);

            try
            {
                logger.Debug("{0}: Overwriting config", this);
                CancelPendingSync();
            }
            catch (Exception ex)
            {
                logger.Error("Error cancelling pending", ex);
            }

            try
            {
                lock (m_mainConfigData)
                {
                    // Connects and checks identity and version first; a mismatch throws and skips
                    // the overwrite.
                    GetServerInfo();
                    Connection.OverwriteConfig(m_mainConfigData);
                }
            }
            catch (Exception ex)
            {
                logger.Error("Error re-adding secondary", ex);
            }
            finally
            {
                logger.Debug("{0}: Scheduling next sync in {1} seconds",
                    this, m_serverRow.SyncPeriod / 1000);

                try
                {
                    operationQueue.Schedule(m_serverRow.SyncPeriod, 
                        m_syncTag, OperationSync);
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                }

                Logger.ClearTag();
            }
        }

        /// <summary>
        /// Disposes this node at the end even when the remote call failed.
        /// </summary>
        public void RemoveSecondaryFromCluster()
        {
            Logger.SetTag(logTag);

            try
            {
                logger.Debug("{0}: Removing from cluster", this);
                CancelPendingSync();

                lock (m_mainConfigData)
                {
                    // The same identity and version checks as for an overwrite run before removal.
                    GetServerInfo();
                    Connection.RemoveFromCluster(m_mainConfigData.MachineServerRow.ServerID);
                }
            }
            catch (Exception ex)
            {
                logger.Error("Error while removing secondary from cluster", ex);
            }
            finally
            {
                try
                {
                    Dispose();
                }
                catch (Exception ex)
                {
                    logger.Error(ex);
                }

                Logger.ClearTag();
            }
        }

        /// <summary>
        /// Touching Connection builds the proxy if needed. While not connected, the flag is sent by
        /// GetServerInfo on the next contact. Errors, including missing connection info, are only
        /// logged.
        /// </summary>
        public void SetTestMode(bool testMode)
        {
            m_testMode = testMode;

            try
            {
                if (Connection.Connection.IsConnected)
                {
                    logger.Debug("{0}: Setting test-mode", this);

                    Connection.SetTestMode(testMode);
                }
            }
            catch (Exception ex)
            {
                logger.Error("{0}: Failure while setting test-mode", ex, this);
            }
        }

        /// <summary>
        /// Connects if needed and fetches the remote info. On any error it closes the connection,
        /// reconnects and retries once, and a second failure propagates to the caller.
        /// </summary>
        private ServerInfo GetServerInfo()
        {
            logger.Debug("{0}: Checking connection to {1}", 
                this, Connection.Connection.ServerAddress);

            if (!Connection.Connection.IsConnected)
            {
                Connection.Connection.Connect();
            }

            ServerInfo serverInfo;

            try
            {
                serverInfo = Connection.GetServerInfo();
            }
            catch (Exception ex)
            {
                logger.Debug("{0}: Reconnecting ({1})", this, ex.Message);

                try
                {
                    Connection.Connection.Close(true);
                }
                catch
                {
                }

                Connection.Connection.Connect();
                serverInfo = Connection.GetServerInfo();
            }

            // Recorded as soon as the remote server answers, before the identity and version
            // checks below.
            SetLastSyncTime(DateTime.Now);

            // If another server answered, the message names it by its row name when known,
            // otherwise by its GUID.
            if (serverInfo.ServerID != m_serverID)
            {
                ConfigDataSet.ServerRow serverRow =
                    m_mainConfigData.Server.FindByServerID(serverInfo.ServerID);

                String serverName =
                    serverRow != null
                    ? serverRow.Name
                    : serverInfo.ServerID.ToString();

                throw new ClusterSyncException(
                    "Connected to wrong server.  {0} instead of {1}.",
                    serverName, m_name);
            }

            // Versions must match exactly as strings.
            if (serverInfo.VersionNumber != m_mainConfigData.VersionString)
            {
                throw new ClusterSyncException(
                    "Remote server has a different version, {0}, than this server, {1}.",
                    serverInfo.VersionNumber,
                    m_mainConfigData.VersionString);
            }

            // Sent on every call while test mode is on, so reconnections receive it too.
            if (m_testMode)
            {
                Connection.SetTestMode(m_testMode);
            }

            return serverInfo;
        }

        private readonly String m_syncTag;

        private readonly TimedEventThread operationQueue;

        /// <summary>
        /// Any error while reading the row counts as "do not sync".
        /// </summary>
        private bool ShouldSynchronize()
        {
            try
            {
                if (!m_serverRow.SyncEnabled)
                {
                    logger.Debug("{0}: Synchronization disabled", this);
                    return false;
                }

                logger.Debug("{0}: Synchronize", this);
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// The server name, used in every log message and in ClusterLogTag's name.
        /// </summary>
        public override string ToString()
        {
            return m_name;
        }
    }
}
