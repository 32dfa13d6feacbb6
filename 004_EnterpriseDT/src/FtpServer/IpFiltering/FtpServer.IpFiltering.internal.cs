/*
 * Lets a filter plug-in return the filter action for a client IP address and an optional site id.
 */
namespace FtpServer.IpFiltering
{
    using EnterpriseDT.Net.FtpServer.Core;
    using EnterpriseDT.Net.FtpServer.Handlers;
    using System;
    using System.Net;
    using FilterPlugins;

    internal interface IIpFilter : IPlugIn, IDisposable, IFilterPlugin
    {
        /// <summary>
        /// siteId is nullable.
        /// </summary>
        IPFilterAction GetFilterAction(IPAddress address, Guid? siteId);
    }
}
