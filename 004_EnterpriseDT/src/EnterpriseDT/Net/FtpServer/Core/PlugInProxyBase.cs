using System;
using EnterpriseDT.Net.Ftp;

namespace EnterpriseDT.Net.FtpServer.Core
{
    /// <summary>
    /// Client-side base of a proxy for a server plug-in: calls the plug-in's methods over the
    /// admin connection (SITE over FTP/FTPS, the SFTP exec-command request over SFTP), sent as SOAP
    /// messages that the plug-in interface's methods describe.
    /// </summary>
    public abstract class PlugInProxyBase
    {
        /// <summary>
        /// The admin connection the calls go over.
        /// </summary>
        protected SecureFTPConnection ftp;

        private Type plugInInterface;

        protected PlugInProxyBase(SecureFTPConnection ftp, Type plugInInterface)
        {
            this.ftp = ftp;
            this.plugInInterface = plugInInterface;
        }

        /// <summary>
        /// Calls the named method of the plug-in with the arguments and returns its result; an
        /// exception of the server-side method is thrown here.
        /// </summary>
        protected object InvokeBySOAP(string plugInName, string methodName, params object[] arguments)
        {
            return RemoteMethodInvoker.InvokeBySOAP(ftp, plugInInterface, plugInName, methodName, arguments);
        }
    }
}
