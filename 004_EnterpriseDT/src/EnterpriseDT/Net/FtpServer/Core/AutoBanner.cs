using System;
using System.Collections.Generic;
using System.Net;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Util.Debug;

namespace EnterpriseDT.Net.FtpServer.Core
{
    /// <summary>
    /// An address banned for a while after too many failed logins.
    /// </summary>
    [Serializable]
    public class TemporaryBan
    {
        public TemporaryBan(string ipAddress, DateTime time)
        {
            IPAddress = ipAddress;
            Time = time;
        }

        public string IPAddress { get; set; }

        /// <summary>
        /// When the ban started.
        /// </summary>
        public DateTime Time { get; set; }

        /// <summary>
        /// How many connections were refused since the ban started.
        /// </summary>
        public int RejectCount { get; set; }
    }

    /// <summary>
    /// Bans an address for the site's AutoBanDuration once it has failed to log in
    /// AutoBanTriggerCount times within AutoBanTriggerPeriod (both in milliseconds). A trigger
    /// count of zero turns auto-ban off.
    /// </summary>
    internal class AutoBanner
    {
        private static Logger log = Logger.GetLogger("AutoBanner");

        private ConfigDataSet.SiteRow siteRow;
        private Dictionary<string, List<DateTime>> failures = new Dictionary<string, List<DateTime>>();
        private Dictionary<string, TemporaryBan> bans = new Dictionary<string, TemporaryBan>();

        internal AutoBanner(ConfigDataSet.SiteRow siteRow)
        {
            this.siteRow = siteRow;
        }

        internal bool IsEnabled()
        {
            return siteRow.AutoBanTriggerCount > 0;
        }

        /// <summary>
        /// Records a failed login from the address; true if the address is banned from now on.
        /// </summary>
        internal bool RegisterFailure(IPAddress address)
        {
            string key = address.ToString();
            DateTime now = DateTime.Now;
            lock (this)
            {
                List<DateTime> times;
                if (!failures.TryGetValue(key, out times))
                {
                    times = new List<DateTime>();
                    failures[key] = times;
                }
                times.RemoveAll(t => (now - t).TotalMilliseconds > siteRow.AutoBanTriggerPeriod);
                times.Add(now);
                if (!IsEnabled() || times.Count < siteRow.AutoBanTriggerCount)
                    return false;
                failures.Remove(key);
                bans[key] = new TemporaryBan(key, now);
                log.Warn("Banning {0} for {1} ms after {2} failed logins", key, siteRow.AutoBanDuration, times.Count);
                return true;
            }
        }

        /// <summary>
        /// Forgets the address's failed logins, after a successful one.
        /// </summary>
        internal void Reset(IPAddress address)
        {
            lock (this)
            {
                failures.Remove(address.ToString());
            }
        }

        /// <summary>
        /// The bans in force (for the admin API's list of bans).
        /// </summary>
        internal TemporaryBan[] GetCurrentBans()
        {
            lock (this)
            {
                List<TemporaryBan> current = new List<TemporaryBan>();
                foreach (TemporaryBan ban in bans.Values)
                {
                    if ((DateTime.Now - ban.Time).TotalMilliseconds < siteRow.AutoBanDuration)
                        current.Add(ban);
                }
                return current.ToArray();
            }
        }

        /// <summary>
        /// Lifts the ban of the address (as its ban lists it) and forgets its failed logins.
        /// </summary>
        internal void Unban(string address)
        {
            lock (this)
            {
                bans.Remove(address);
                failures.Remove(address);
            }
        }

        /// <summary>
        /// Lifts every ban of the site.
        /// </summary>
        internal void UnbanAll()
        {
            lock (this)
            {
                bans.Clear();
                failures.Clear();
            }
        }

        /// <summary>
        /// Whether a connection from the address is to be refused; counts the refusal.
        /// </summary>
        internal bool IsBanned(IPAddress address)
        {
            lock (this)
            {
                TemporaryBan ban;
                if (!bans.TryGetValue(address.ToString(), out ban))
                    return false;
                if ((DateTime.Now - ban.Time).TotalMilliseconds >= siteRow.AutoBanDuration)
                {
                    bans.Remove(address.ToString());
                    return false;
                }
                ban.RejectCount++;
                return true;
            }
        }
    }
}
