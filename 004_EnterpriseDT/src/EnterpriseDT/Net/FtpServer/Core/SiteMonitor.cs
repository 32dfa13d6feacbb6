using System.Collections.Generic;

namespace EnterpriseDT.Net.FtpServer.Core
{
    /// <summary>
    /// What a site counts: logins, failed logins, auto-ban blocks, files and bytes moved.
    /// </summary>
    public enum MonitorCounter
    {
        Logins,
        FailedLogins,
        AutoBanBlocks,
        FilesUploaded,
        FilesDownloaded,
        BytesUploaded,
        BytesDownloaded
    }

    /// <summary>
    /// The protocol a count is made for.
    /// </summary>
    public enum MonitorProtocol
    {
        FTP,
        SSH,
        HTTP
    }

    internal static class MonitorProtocols
    {
        /// <summary>
        /// The counting protocol of a listener's protocol name: FTPS counts as FTP, SFTP as SSH,
        /// HTTPS as HTTP.
        /// </summary>
        internal static MonitorProtocol ToMonitorProtocol(this string protocol)
        {
            if (protocol == ConnectionContext.SFTPProtocolName)
                return MonitorProtocol.SSH;
            if (protocol == ConnectionContext.HTTPProtocolName || protocol == ConnectionContext.HTTPSProtocolName)
                return MonitorProtocol.HTTP;
            return MonitorProtocol.FTP;
        }
    }

    /// <summary>
    /// The counters of a site since it started, per counter and protocol.
    /// </summary>
    internal class SiteMonitor
    {
        private Dictionary<KeyValuePair<MonitorCounter, MonitorProtocol>, long> counts =
            new Dictionary<KeyValuePair<MonitorCounter, MonitorProtocol>, long>();

        internal void Increment(MonitorCounter counter, MonitorProtocol protocol)
        {
            Add(counter, protocol, 1);
        }

        internal void Add(MonitorCounter counter, MonitorProtocol protocol, long amount)
        {
            KeyValuePair<MonitorCounter, MonitorProtocol> key = new KeyValuePair<MonitorCounter, MonitorProtocol>(counter, protocol);
            lock (counts)
            {
                long count;
                counts.TryGetValue(key, out count);
                counts[key] = count + amount;
            }
        }

        internal long GetCount(MonitorCounter counter, MonitorProtocol protocol)
        {
            lock (counts)
            {
                long count;
                counts.TryGetValue(new KeyValuePair<MonitorCounter, MonitorProtocol>(counter, protocol), out count);
                return count;
            }
        }
    }
}
