using System;
using System.Collections.Generic;

namespace EnterpriseDT.Net.FtpServer.Admin
{
    /// <summary>
    /// What a server tells its cluster and the manager about itself (Admin API GetServerInfo):
    /// its ID, its configuration's version, the change-set its configuration is synchronized to
    /// and when it last had contact with each server of the cluster.
    /// </summary>
    [Serializable]
    public class ServerInfo
    {
        private Guid serverID;
        private string versionNumber;
        private Guid syncChangeSetID;
        // kept as two arrays: the SOAP formatter does not take generic types
        private Guid[] contactServerIDs = new Guid[0];
        private DateTime[] contactTimes = new DateTime[0];

        public Guid ServerID
        {
            get { return serverID; }
            set { serverID = value; }
        }

        public string VersionNumber
        {
            get { return versionNumber; }
            set { versionNumber = value; }
        }

        public Guid SyncChangeSetID
        {
            get { return syncChangeSetID; }
            set { syncChangeSetID = value; }
        }

        public Dictionary<Guid, DateTime> LastContactTimes
        {
            get
            {
                Dictionary<Guid, DateTime> times = new Dictionary<Guid, DateTime>();
                for (int i = 0; i < contactServerIDs.Length; i++)
                    times[contactServerIDs[i]] = contactTimes[i];
                return times;
            }
            set
            {
                contactServerIDs = new List<Guid>(value.Keys).ToArray();
                contactTimes = new List<DateTime>(value.Values).ToArray();
            }
        }
    }

    /// <summary>
    /// A connection to a server of the cluster (Admin API GetConnections).
    /// </summary>
    [Serializable]
    public class ConnectionInfo : SessionInfo
    {
    }

    /// <summary>
    /// Whether a site of a server runs (Admin API GetSiteStatuses).
    /// </summary>
    [Serializable]
    public class SiteStatus
    {
    }

    /// <summary>
    /// Which sites' figures the monitor asks for (Admin API GetMonitorData).
    /// </summary>
    [Serializable]
    public class SiteMonitorSpec
    {
    }

    /// <summary>
    /// The monitor's figures since a time (Admin API GetMonitorData).
    /// </summary>
    [Serializable]
    public class MonitorData
    {
    }

    /// <summary>
    /// The TCP connections of the server's machine (Admin API GetTcpUsage).
    /// </summary>
    [Serializable]
    public class TcpMonitorDataSet : System.Data.DataSet
    {
    }

    /// <summary>
    /// A database provider of the server's machine (Admin API GetDatabaseProviders).
    /// </summary>
    [Serializable]
    public class DatabaseProviderInfo
    {
    }

    /// <summary>
    /// How the server loaded its plug-ins (Admin API GetPlugInLoadInfo).
    /// </summary>
    [Serializable]
    public class PlugInLoadInfo
    {
    }
}
