using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using ClientConnections;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Util.Debug;
using FtpConfiguration;
using FtpServer.Connections;
using FtpServer.ImplicitSsl;
using Http.Connections;
using HttpSettings;
using SessionStorage;
using SftpConfiguration;
using SftpServer;
using ListenerManagement;
using Transports;
using UserStores;

namespace EnterpriseDT.Net.FtpServer.Core
{
    /// <summary>
    /// A site of the server, configured by its row of the configuration: it listens on the
    /// ports its row enables (on the interfaces its ServerSite row names) and makes the
    /// protocol's connection for each accepted socket.
    /// </summary>
    internal class Site
    {
        private static Logger log = Logger.GetLogger("Site");

        private ConfigDataSet.SiteRow siteRow;
        private Server server;
        private SiteConfigBase configuration;
        private SiteSettings ftpConfiguration;
        private SshServerConfiguration sftpConfiguration;
        private SiteMonitor monitor = new SiteMonitor();
        private AutoBanner autoBanner;
        private SiteIPFilter ipFilter;
        private ListenerManager listeners = new ListenerManager();
        private HttpConfiguration httpConfiguration;
        private MemorySessionStore httpSessionManager;
        private Dictionary<string, Queue<DateTime>> apiCalls = new Dictionary<string, Queue<DateTime>>();
        private VirtualFileSystem fileSystem;

        internal Site(ConfigDataSet.SiteRow siteRow, Server server)
        {
            this.siteRow = siteRow;
            this.server = server;
            this.configuration = new SiteConfigBase(siteRow);
            this.ftpConfiguration = new SiteSettings(siteRow);
            this.sftpConfiguration = new SshServerConfiguration(siteRow);
            this.autoBanner = new AutoBanner(siteRow);
            this.ipFilter = new SiteIPFilter(siteRow);
            this.httpConfiguration = new HttpConfiguration(siteRow);
            this.fileSystem = new VirtualFileSystem(server.Config, this);
        }

        internal Server Server
        {
            get { return server; }
        }

        internal string Name
        {
            get { return siteRow.Name; }
        }

        internal Guid SiteID
        {
            get { return siteRow.SiteID; }
        }

        internal ConfigDataSet.SiteRow SiteRow
        {
            get { return siteRow; }
        }

        /// <summary>
        /// The settings every protocol of the site shares.
        /// </summary>
        internal SiteConfigBase Configuration
        {
            get { return configuration; }
        }

        /// <summary>
        /// The site's FTP settings, with its pool of passive ports.
        /// </summary>
        internal SiteSettings FTPConfiguration
        {
            get { return ftpConfiguration; }
        }

        /// <summary>
        /// The site's SSH settings (SFTP, SCP, shell and forwarding).
        /// </summary>
        internal SshServerConfiguration SFTPConfiguration
        {
            get { return sftpConfiguration; }
        }

        /// <summary>
        /// The site's counters of logins and transfers.
        /// </summary>
        internal SiteMonitor GetMonitor()
        {
            return monitor;
        }

        internal AutoBanner AutoBanner
        {
            get { return autoBanner; }
        }

        /// <summary>
        /// The TLS versions the site's servers speak: every version the SSL library knows.
        /// </summary>
        internal EnterpriseDT.Mentalis.Security.Ssl.SecureProtocol GetServerFactory()
        {
            EnterpriseDT.Mentalis.Security.Ssl.SecureProtocol protocols = EnterpriseDT.Mentalis.Security.Ssl.SecureProtocol.None;
            foreach (SslVersions.SslVersion version in SslVersions.SslVersion.All)
                protocols |= (EnterpriseDT.Mentalis.Security.Ssl.SecureProtocol)version.ID;
            return protocols;
        }

        /// <summary>
        /// The site's certificates, from which a TLS connection picks one for its local address.
        /// </summary>
        internal EnterpriseDT.Mentalis.Security.Certificates.CertificateStore GetCertificates()
        {
            EnterpriseDT.Mentalis.Security.Certificates.CertificateStore store = new EnterpriseDT.Mentalis.Security.Certificates.CertificateStore();
            Endpoints.RemoteEndpoint certificate = ftpConfiguration.GetFtpsCertificate();
            if (certificate != null)
                store.Add(certificate);
            return store;
        }

        internal SiteIPFilter IPFilter
        {
            get { return ipFilter; }
        }

        /// <summary>
        /// Whether the site's row has been deleted from the configuration.
        /// </summary>
        internal bool IsDeleted
        {
            get { return siteRow.RowState == System.Data.DataRowState.Deleted || siteRow.RowState == System.Data.DataRowState.Detached; }
        }

        /// <summary>
        /// A system site (such as the admin site) runs even in restricted mode.
        /// </summary>
        internal bool IsSystemSite
        {
            get { return siteRow.System; }
        }

        /// <summary>
        /// Whether the site accepts administration from other machines while the server only
        /// allows local connections.
        /// </summary>
        internal bool AllowRemoteAdmin()
        {
            return siteRow.AllowRemoteAdmin;
        }

        /// <summary>
        /// The site's HTTP and HTTPS settings.
        /// </summary>
        internal HttpConfiguration HTTPConfiguration
        {
            get { return httpConfiguration; }
        }

        /// <summary>
        /// The HTTP sessions of the site's browsers, kept by their cookie while the site runs.
        /// </summary>
        internal MemorySessionStore HttpSessionManager
        {
            get { return httpSessionManager; }
        }

        /// <summary>
        /// The number of open HTTP connections.
        /// </summary>
        internal int HttpConnectionCount
        {
            get
            {
                int count = 0;
                foreach (Listener listener in listeners)
                {
                    if (listener.Protocol == ConnectionContext.HTTPProtocolName)
                        count += listener.GetConnectionCount();
                }
                return count;
            }
        }

        /// <summary>
        /// The site's virtual file system.
        /// </summary>
        internal VirtualFileSystem FileSystem
        {
            get { return fileSystem; }
        }

        internal PermissionNameResolver UserManager
        {
            get { return server.UserManager; }
        }

        /// <summary>
        /// Counts a call of a web API method (named by its URL and method); throws when the method
        /// has been called more than maxPerMinute times in the last minute. A limit of zero or
        /// less sets none.
        /// </summary>
        internal void ThrottleAPICall(string name, int maxPerMinute)
        {
            if (maxPerMinute <= 0)
                return;
            lock (apiCalls)
            {
                Queue<DateTime> calls;
                if (!apiCalls.TryGetValue(name, out calls))
                    apiCalls[name] = calls = new Queue<DateTime>();
                DateTime now = DateTime.Now;
                while (calls.Count > 0 && (now - calls.Peek()).TotalMinutes >= 1)
                    calls.Dequeue();
                if (calls.Count >= maxPerMinute)
                    throw new ServerException("Too many calls of {0}: at most {1} a minute", name, maxPerMinute);
                calls.Enqueue(now);
            }
        }

        /// <summary>
        /// Whether the host names of clients are looked up and logged.
        /// </summary>
        internal bool ResolveHostName
        {
            get { return siteRow.ResolveHostName; }
        }

        internal ListenerManager GetListeners()
        {
            return listeners;
        }

        /// <summary>
        /// Opens a listener for each protocol the site enables. Fails when none could be opened.
        /// </summary>
        internal void Start()
        {
            ipFilter.LoadPlugIns(this);
            listeners.ClearListeners();
            ConfigDataSet.ServerSiteRow serverSiteRow = server.Config.ServerSite.FindByServerIDSiteID(server.Config.ServerID, SiteID);
            IPAddress[] ftpAddresses = ParseAddresses(serverSiteRow != null && !serverSiteRow.IsFTPInterfacesNull() ? serverSiteRow.GetFTPInterfaces() : null);
            AddListeners(siteRow.FTPEnabled || siteRow.FTPSEnabled, ConnectionContext.FTPProtocolName, ftpAddresses, siteRow.PortFTP);
            AddListeners(siteRow.FTPSImplicitEnabled, ConnectionContext.FTPSProtocolName, ftpAddresses, siteRow.PortFTPSImplicit);
            IPAddress[] httpAddresses = ParseAddresses(serverSiteRow != null ? serverSiteRow.GetHTTPInterfaces() : null);
            AddListeners(siteRow.HTTPEnabled, ConnectionContext.HTTPProtocolName, httpAddresses, siteRow.PortHTTP);
            AddListeners(siteRow.HTTPSEnabled, ConnectionContext.HTTPSProtocolName, httpAddresses, siteRow.PortHTTPS);
            if ((siteRow.HTTPEnabled || siteRow.HTTPSEnabled) && httpSessionManager == null)
                httpSessionManager = new MemorySessionStore(this);
            IPAddress[] sftpAddresses = ParseAddresses(serverSiteRow != null ? serverSiteRow.GetSFTPInterfaces() : null);
            AddListeners(siteRow.SFTPEnabled || siteRow.SCPEnabled, ConnectionContext.SFTPProtocolName, sftpAddresses, siteRow.PortSFTP);
            listeners.StartListeners();
            int listening = 0;
            foreach (Listener listener in listeners)
            {
                if (listener.IsListening())
                    listening++;
            }
            if (listening == 0)
                throw new ServerException("Site {0} failed to start any listeners", Name);
            log.Info("Site {0} started", Name);
            server.TriggerManager.RaiseStartSite(Name);
        }

        private void AddListeners(bool enabled, string protocol, IPAddress[] addresses, int port)
        {
            if (!enabled)
                return;
            if (addresses == null)
                addresses = new IPAddress[] { IPAddress.Any };
            foreach (IPAddress address in addresses)
                listeners.AddListener(new Listener(this, protocol, address, port));
        }

        /// <summary>
        /// Stops accepting connections.
        /// </summary>
        internal void Stop()
        {
            listeners.StopListeners();
            if (httpSessionManager != null)
            {
                httpSessionManager.StopExpiryTimer();
                httpSessionManager = null;
            }
            fileSystem.Dispose();
            log.Info("Site {0} stopped", Name);
            server.TriggerManager.RaiseStopSite(Name);
        }

        /// <summary>
        /// Closes every connection of the site.
        /// </summary>
        internal void CloseAll()
        {
            foreach (Listener listener in listeners)
                listener.CloseConnections();
        }

        internal int CountActiveSessions()
        {
            return listeners.GetConnectionCount();
        }

        /// <summary>
        /// The number of the site's sessions logged in as the user with the given key.
        /// </summary>
        internal int CountUserSessions(string userKey)
        {
            int count = 0;
            foreach (Listener listener in listeners)
            {
                foreach (ConnectionBase connection in listener.GetConnections())
                {
                    if (connection.Session != null && connection.Session.IsLoggedIn() && connection.Session.User != null &&
                        connection.Session.User.GetKey() == userKey)
                        count++;
                }
            }
            return count;
        }

        /// <summary>
        /// The reasons the site's listeners could not start, one per line, for the
        /// administrator; empty when all started.
        /// </summary>
        internal string DisplayKey()
        {
            StringBuilder errors = new StringBuilder();
            foreach (ProtocolStatus status in listeners.GetStatuses().Values)
            {
                if (status.Error != null)
                    errors.AppendFormat("Port {0} could not be opened for {1} on site {2}: {3}", status.Port, status.Protocol, Name, status.Error).AppendLine();
            }
            return errors.ToString();
        }

        /// <summary>
        /// Makes the connection of the listener's protocol for an accepted socket.
        /// </summary>
        internal ConnectionBase CreateConnection(Listener listener, Socket socket, bool useSsl, ILogTag logTag)
        {
            switch (listener.Protocol)
            {
                case ConnectionContext.FTPProtocolName:
                    return new FtpConnection(this, listener, socket, true, logTag);
                case ConnectionContext.FTPSProtocolName:
                    return new ImplicitSslConnection(this, listener, socket, true, logTag);
                case ConnectionContext.HTTPProtocolName:
                    return new HttpConnection(this, listener, socket, true, logTag);
                case ConnectionContext.HTTPSProtocolName:
                    return new HttpConnection(this, listener, socket, true, true, logTag);
                case ConnectionContext.SFTPProtocolName:
                    return new SftpConnection(this, listener, socket, true, logTag);
                default:
                    throw new ServerException("No connection for protocol {0}", listener.Protocol);
            }
        }

        private static IPAddress[] ParseAddresses(string[] interfaces)
        {
            if (interfaces == null)
                return null;
            List<IPAddress> list = new List<IPAddress>();
            foreach (string text in interfaces)
            {
                IPAddress address;
                if (IPAddress.TryParse(text, out address))
                    list.Add(address);
                else
                    log.Log(Level.ERROR, "Invalid IP address for interface: {0}", text);
            }
            return list.Count > 0 ? list.ToArray() : null;
        }

        public override string ToString()
        {
            return siteRow.Name;
        }
    }
}
