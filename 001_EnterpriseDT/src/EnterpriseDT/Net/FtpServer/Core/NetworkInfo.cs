using System.Net;
using EnterpriseDT.Net.FtpServer.Utility;

namespace EnterpriseDT.Net.FtpServer.Core
{
    /// <summary>
    /// The network addresses of the machine the server runs on, read when the server is made.
    /// </summary>
    internal class NetworkInfo
    {
        private IPAddress[] machineIPAddresses = LocalAddress.GetLocalAddresses();

        internal IPAddress[] MachineIPAddresses
        {
            get { return machineIPAddresses; }
        }
    }
}
