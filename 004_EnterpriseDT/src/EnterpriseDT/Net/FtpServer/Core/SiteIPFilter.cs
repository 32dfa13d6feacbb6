using System;
using System.Net;
using EnterpriseDT.Net.FtpServer.Config;

namespace EnterpriseDT.Net.FtpServer
{
    /// <summary>
    /// What an IP filter decides for an address.
    /// </summary>
    public enum IPFilterAction
    {
        Allow,
        Deny
    }
}

namespace EnterpriseDT.Net.FtpServer.Core
{
    /// <summary>
    /// The site's IP filter (its IPFilter row and rules): a rule's mask is a full address, the
    /// first parts of one ("143.123" for 143.123.*.*) or empty for all addresses. Deny over allow
    /// (IsDenyBeforeAllow): an address is allowed only when an allow rule matches and no deny rule
    /// does; allow over deny: an address is denied only when a deny rule matches and no allow rule
    /// does. A site without a filter allows every address, and the admin site always allows this
    /// machine's loopback address.
    /// </summary>
    internal class SiteIPFilter
    {
        private ConfigDataSet.SiteRow siteRow;
        private string reason;

        internal SiteIPFilter(ConfigDataSet.SiteRow siteRow)
        {
            this.siteRow = siteRow;
        }

        /// <summary>
        /// Why the last address was denied.
        /// </summary>
        internal string Reason
        {
            get { return reason; }
        }

        internal IPFilterAction GetFilterAction(IPAddress address, Guid? userId)
        {
            reason = null;
            ConfigDataSet.IPFilterRow filter = siteRow.IsIPFilterIDNull() ? null : siteRow.IPFilterRow;
            if (filter == null)
                return IPFilterAction.Allow;
            if (address.IsIPv4MappedToIPv6)
                address = address.MapToIPv4();
            if (siteRow.System && IPAddress.IsLoopback(address))
                return IPFilterAction.Allow;
            string text = address.ToString();
            string allowedBy = null, deniedBy = null;
            foreach (ConfigDataSet.IPFilterRuleRow rule in filter.GetIPFilterRuleRows())
            {
                string mask = rule.Mask.Trim();
                if (!(mask.Length == 0 || text == mask || text.StartsWith(mask.EndsWith(".") || mask.EndsWith(":") ? mask : mask + ".")))
                    continue;
                if (mask.Length == 0)
                    mask = "All";
                if (rule.IsDeny)
                    deniedBy = deniedBy ?? mask;
                else
                    allowedBy = allowedBy ?? mask;
            }
            bool deny = filter.IsDenyBeforeAllow ? (allowedBy == null || deniedBy != null) : (deniedBy != null && allowedBy == null);
            if (deny)
                reason = deniedBy != null ? "denied by rule " + deniedBy : "not allowed by any rule";
            return deny ? IPFilterAction.Deny : IPFilterAction.Allow;
        }
    }
}
