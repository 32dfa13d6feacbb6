using System.Net;
using EnterpriseDT.Net.FtpServer;

namespace FilterPlugins
{
    /// <summary>
    /// A plug-in that the sites' IP filters ask about each address: whether to deny it, leave it
    /// to the site's rules, or allow it whatever the rules say.
    /// </summary>
    public interface IFilterPlugin
    {
        IPFilterAction GetFilterAction(IPAddress address);

        /// <summary>
        /// Why the last address was denied.
        /// </summary>
        string Reason { get; }
    }
}
