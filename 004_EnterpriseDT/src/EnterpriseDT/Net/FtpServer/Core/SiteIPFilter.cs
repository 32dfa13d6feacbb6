using System;
using System.Collections.Generic;
using System.Net;
using EnterpriseDT.Net.FtpServer.Config;
using FilterPlugins;

namespace EnterpriseDT.Net.FtpServer
{
    /// <summary>
    /// What an IP filter decides for an address.
    /// </summary>
    public enum IPFilterAction
    {
        Allow,
        Deny,
        AllowAlways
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
    /// machine's loopback address. The filter plug-ins (the configured plug-ins whose class is an
    /// IFilterPlugin) are asked first: one that denies an address denies it, one that allows it
    /// always allows it whatever the rules say.
    /// </summary>
    internal class SiteIPFilter
    {
        private ConfigDataSet.SiteRow siteRow;
        private string reason;
        private List<IFilterPlugin> plugIns = new List<IFilterPlugin>();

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

        /// <summary>
        /// Makes the filter plug-ins for the site, with the site and the server as their objects.
        /// </summary>
        internal void LoadPlugIns(Site site)
        {
            List<IFilterPlugin> loaded = new List<IFilterPlugin>();
            PlugIns.PlugInManager manager = site.Server.PlugInManager;
            foreach (string name in manager.GetPlugInNames())
            {
                if (typeof(IFilterPlugin).IsAssignableFrom(manager.GetPlugInType(name, false)))
                    loaded.Add((IFilterPlugin)manager.CreatePlugIn(new Callbacks.CallbackHandle(key => key == "site" ? site : site.Server.GetObject(key)), name, false));
            }
            plugIns = loaded;
        }

        internal IPFilterAction GetFilterAction(IPAddress address, Guid? userId)
        {
            reason = null;
            if (address.IsIPv4MappedToIPv6)
                address = address.MapToIPv4();
            foreach (IFilterPlugin plugIn in plugIns)
            {
                IPFilterAction action = plugIn.GetFilterAction(address);
                reason = plugIn.Reason;
                if (action != IPFilterAction.Allow)
                    return action == IPFilterAction.AllowAlways ? IPFilterAction.Allow : action;
            }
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
