using System;
using System.Net;
using System.Security.Principal;
using EnterpriseDT.Net.FtpServer.Core;

namespace EnterpriseDT.Net.FtpServer.Cluster
{
    /// <summary>
    /// Checks that another server's program can join this one's cluster.
    /// </summary>
    internal static class Installer
    {
        /// <summary>
        /// Servers of a cluster exchange whole configurations, so their programs must be of the
        /// same version (major, minor and build).
        /// </summary>
        internal static void CheckCompatibleVersions(Version remoteVersion)
        {
            Version localVersion = new Version(Server.ServerVersion);
            if (remoteVersion.Major != localVersion.Major || remoteVersion.Minor != localVersion.Minor ||
                remoteVersion.Build != localVersion.Build)
            {
                throw new ClusterNodeBuildException("The remote server's version, {0}, is not compatible with this server's version, {1}.",
                    remoteVersion, localVersion);
            }
        }
    }

    /// <summary>
    /// Security identifiers of machines.
    /// </summary>
    internal static class SidUtil
    {
        /// <summary>
        /// The machine's (account domain) part of a security identifier: for an account's SID
        /// (S-1-5-21-a-b-c-RID) that is S-1-5-21-a-b-c. A value that is no such SID is returned as
        /// it is.
        /// </summary>
        internal static string GetRealSid(string sid)
        {
            try
            {
                SecurityIdentifier domainSid = new SecurityIdentifier(sid).AccountDomainSid;
                return domainSid != null ? domainSid.Value : sid;
            }
            catch (Exception)
            {
                return sid;
            }
        }
    }
}

namespace EnterpriseDT.Net.FtpServer.Core
{
    /// <summary>
    /// Addresses as IP filter rules name them.
    /// </summary>
    internal static class IPFilter
    {
        /// <summary>
        /// The address of a rule or connection: an IP address as it is written, else the first
        /// address a host name resolves to; null when it resolves to none.
        /// </summary>
        internal static IPAddress ParseIPAddress(string address)
        {
            IPAddress ipAddress;
            if (IPAddress.TryParse(address, out ipAddress))
                return ipAddress;
            IPAddress[] addresses = Dns.GetHostAddresses(address);
            return addresses.Length > 0 ? addresses[0] : null;
        }
    }
}
