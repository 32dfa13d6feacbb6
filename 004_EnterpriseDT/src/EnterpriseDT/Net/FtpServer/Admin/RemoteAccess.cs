using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Security.AccessControl;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using ClientConnections;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.FileSystem.Windows;
using EnterpriseDT.Net.FtpServer.Utility;
using EnterpriseDT.Net.Ssh;
using EnterpriseDT.Net.Ssh.Tallelio.PKI;
using EnterpriseDT.Util.Debug;
using ListenerManagement;

namespace EnterpriseDT.Net.FtpServer.Admin
{
    /// <summary>
    /// The "Admin API" plug-in: the remote administration of the server that the manager and
    /// the other nodes of a cluster call over the admin site (SITE commands or SFTP), in any of
    /// the site command processor's protocols. Each admin session gets its own instance.
    /// </summary>
    public partial class RemoteAccess : RemoteCommands, IRemoteAccess
    {
        private static Logger log = Logger.GetLogger("RemoteAccess");

        public string GetVersionNumber()
        {
            return Server.ServerVersion;
        }

        public Guid GetServerID()
        {
            return Server.Config.ServerID;
        }

        /// <summary>
        /// The address the caller is connected from.
        /// </summary>
        public string GetCallingIPAddress()
        {
            return Session.RemoteEndPoint.Address.ToString();
        }

        /// <summary>
        /// A copy of the server's configuration.
        /// </summary>
        public new ConfigDataSet GetConfigDataSet()
        {
            lock (Server.Config)
            {
                return (ConfigDataSet)Server.Config.Copy();
            }
        }

        public ConfigDataSet GetConfig()
        {
            return GetConfigDataSet();
        }

        /// <summary>
        /// Merges the changed rows (a data set of changes, as GetChanges makes it) into the
        /// server's configuration and saves them to the configuration database; on failure the
        /// configuration is left as it was.
        /// </summary>
        public void SaveConfigDataSet(ConfigDataSet configDataSet)
        {
            if (configDataSet == null)
                return;
            lock (Server.Config)
            {
                try
                {
                    Server.Config.Merge(configDataSet, false, MissingSchemaAction.Ignore);
                    Server.ConfigStore.Save(true);
                }
                catch (Exception e)
                {
                    log.Error("Failed to save configuration changes", e);
                    Server.Config.RejectChanges();
                    // A merge that broke a constraint leaves the constraints off.
                    Server.Config.EnforceConstraints = true;
                    throw;
                }
            }
            log.Info("Configuration changes saved by {0}", Session.UserName);
        }

        /// <summary>
        /// Starts each enabled site of this server that is not running.
        /// </summary>
        public void StartSites()
        {
            List<string> errors = new List<string>();
            foreach (ConfigDataSet.ServerSiteRow serverSite in Server.Config.MachineServerRow.GetServerSiteRows())
            {
                if (!serverSite.SiteRow.Enabled)
                    continue;
                try
                {
                    StartSite(serverSite.SiteID);
                }
                catch (Exception e)
                {
                    errors.Add(e.Message);
                }
            }
            if (errors.Count > 0)
                throw new ServerException(string.Join("\n", errors.ToArray()));
        }

        /// <summary>
        /// Stops every running site except the system (admin) sites.
        /// </summary>
        public void StopSites()
        {
            foreach (Site site in GetSites())
            {
                if (!site.IsSystemSite && IsRunning(site))
                    StopSite(site.SiteID);
            }
        }

        /// <summary>
        /// Starts the site's listeners (making the site if the server has not made it yet).
        /// </summary>
        public void StartSite(Guid siteId)
        {
            Site site;
            lock (Server.GetSites())
            {
                site = FindSite(siteId);
                if (site == null)
                {
                    ConfigDataSet.SiteRow siteRow = Server.Config.Site.FindBySiteID(siteId);
                    if (siteRow == null)
                        throw new ServerException("No such site: {0}", siteId);
                    site = new Site(siteRow, Server);
                    Server.GetSites().Add(site);
                }
            }
            if (!IsRunning(site))
            {
                log.Info("Starting site {0} for {1}", site.Name, Session.UserName);
                site.Start();
            }
        }

        /// <summary>
        /// Closes the site's connections and stops its listeners.
        /// </summary>
        public void StopSite(Guid siteId)
        {
            Site site = GetSite(siteId);
            log.Info("Stopping site {0} for {1}", site.Name, Session.UserName);
            site.CloseAll();
            site.Stop();
        }

        /// <summary>
        /// Whether any site other than the system (admin) sites is running.
        /// </summary>
        public bool AreSitesRunning()
        {
            foreach (Site site in GetSites())
            {
                if (!site.IsSystemSite && IsRunning(site))
                    return true;
            }
            return false;
        }

        public SessionInfo[] GetAllActiveSessions()
        {
            List<SessionInfo> sessions = new List<SessionInfo>();
            foreach (Site site in GetSites())
                sessions.AddRange(GetActiveSessions(site.SiteID));
            return sessions.ToArray();
        }

        /// <summary>
        /// The sessions of the site's connections; those of a system site are admin connections.
        /// </summary>
        public SessionInfo[] GetActiveSessions(Guid siteId)
        {
            Site site = GetSite(siteId);
            List<SessionInfo> sessions = new List<SessionInfo>();
            foreach (Listener listener in site.GetListeners())
            {
                foreach (ConnectionBase connection in listener.GetConnections())
                {
                    PlugInHosts.IUserSession session = connection.Session;
                    if (session == null)
                        continue;
                    SessionInfo info = new SessionInfo();
                    info.SessionID = session.GetSessionId();
                    info.SiteID = site.SiteID;
                    info.SiteName = site.Name;
                    info.ConnectTime = session.StartTime;
                    info.LoginTime = session.LoginTime;
                    info.UserName = session.UserName;
                    info.Protocol = connection.GetProtocolName();
                    info.IsAdminConnection = site.IsSystemSite;
                    if (session.LocalEndPoint != null)
                        info.LocalPort = session.LocalEndPoint.Port;
                    if (session.RemoteEndPoint != null)
                    {
                        info.RemoteAddress = session.RemoteEndPoint.Address.ToString();
                        info.RemotePort = session.RemoteEndPoint.Port;
                    }
                    sessions.Add(info);
                }
            }
            return sessions.ToArray();
        }

        /// <summary>
        /// Closes the connection of the site's session.
        /// </summary>
        public void KillSession(Guid siteId, int sessionId)
        {
            Site site = GetSite(siteId);
            foreach (Listener listener in site.GetListeners())
            {
                foreach (ConnectionBase connection in listener.GetConnections())
                {
                    if (connection.Session != null && connection.Session.GetSessionId() == sessionId)
                    {
                        log.Info("Session {0} killed by {1}", connection.Session.Name, Session.UserName);
                        connection.Close();
                        return;
                    }
                }
            }
            throw new ServerException("No session {0} on site {1}", sessionId, site.Name);
        }

        /// <summary>
        /// The enabled Windows accounts of the server's machine.
        /// </summary>
        public WindowsUserInfo[] GetLocalMachineUsers()
        {
            return WindowsUsers.WindowsUserHelper.GetLocalUsers();
        }

        /// <summary>
        /// The users of a Windows domain, those whose account name matches the filter when one is
        /// given, at most maxItems of them when it is positive.
        /// </summary>
        public WindowsUserInfo[] GetDomainUsers(string domain, string filter, int maxItems)
        {
            return WindowsUsers.WindowsUserHelper.ListDomainUsers(domain, filter, maxItems);
        }

        /// <summary>
        /// The addresses of this machine, for the sites' interfaces.
        /// </summary>
        public string[] GetServerInterfaces()
        {
            List<string> addresses = new List<string>();
            foreach (IPAddress address in Server.GetNetworkInfo().MachineIPAddresses)
                addresses.Add(address.ToString());
            return addresses.ToArray();
        }

        /// <summary>
        /// The files and folders of a folder of the server's machine that have an attribute of
        /// includeMask (all, when it is zero) and none of excludeMask; the drives when the path
        /// is empty.
        /// </summary>
        public FileSystemEntry[] GetFileSystemEntries(string path, FileAttributes includeMask, FileAttributes excludeMask)
        {
            List<FileSystemEntry> entries = new List<FileSystemEntry>();
            if (string.IsNullOrEmpty(path))
            {
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    if (drive.IsReady)
                        entries.Add(new FileSystemEntry(drive));
                }
                return entries.ToArray();
            }
            foreach (FileSystemInfo info in new DirectoryInfo(path).GetFileSystemInfos())
            {
                if ((includeMask == 0 || (info.Attributes & includeMask) != 0) && (info.Attributes & excludeMask) == 0)
                    entries.Add(new FileSystemEntry(info));
            }
            return entries.ToArray();
        }

        /// <summary>
        /// Creates a folder on the server's machine.
        /// </summary>
        public void CreateDirectory(string path)
        {
            DirectoryChecker.CreateDirectory(path);
        }

        /// <summary>
        /// Imports a key pair (a private key file and its passphrase) as the site's RSA or DSA host
        /// key; returns the key as the configuration keeps it.
        /// </summary>
        public byte[] ImportSSHKeyPair(Guid siteId, SSHPublicKeyAlgorithm type, byte[] privateKey, string password)
        {
            KeyPair keyPair = new KeyPairLoader().GetKeyPair(privateKey, password);
            if ((type == SSHPublicKeyAlgorithm.RSA && !(keyPair is RSAKeyPair)) || (type == SSHPublicKeyAlgorithm.DSA && !(keyPair is DSAKeyPair)))
                throw new ServerException("The key is not a {0} key", type);
            return SetHostKey(siteId, keyPair);
        }

        public byte[] GenerateSSHKeyPairRSA(Guid siteId, int keySize)
        {
            return SetHostKey(siteId, RSAKeyPair.Generate(keySize));
        }

        public byte[] GenerateSSHKeyPairDSA(Guid siteId)
        {
            return SetHostKey(siteId, DSAKeyPair.Generate());
        }

        /// <summary>
        /// Makes a self-signed certificate for the site and returns it as the site keeps it
        /// (PKCS#12, protected by the site's certificate password or else the configuration's
        /// secret).
        /// </summary>
        public byte[] GenerateSSLCertificate(Guid siteId, CertificateInfo info)
        {
            ConfigDataSet.SiteRow siteRow = GetSiteRow(siteId);
            X509Certificate2 certificate = Certificates.CertificateFactory.CreateCertificate(info.CommonName, info.Organization,
                info.OrganizationalUnit, info.Street, info.Locality, info.State, info.Country, info.NotBefore, info.NotAfter, info.KeySize);
            byte[] data = certificate.Export(X509ContentType.Pfx, CertificatePassword(siteRow));
            ImportSSLCertificate(siteId, data);
            return data;
        }

        /// <summary>
        /// Sets the site's certificate: PKCS#12 data with its private key, protected by the site's
        /// certificate password or else the configuration's secret.
        /// </summary>
        public void ImportSSLCertificate(Guid siteId, byte[] bytes)
        {
            lock (Server.Config)
            {
                ConfigDataSet.SiteRow siteRow = GetSiteRow(siteId);
                Endpoints.RemoteEndpoint.LoadX509FromPKCS12(bytes, CertificatePassword(siteRow), false);
                siteRow.SSLCertificate = bytes;
                siteRow.ModifiedTime = DateTime.Now;
                Server.ConfigStore.Save(true);
            }
            log.Info("SSL certificate of site {0} set by {1}", siteId, Session.UserName);
        }

        /// <summary>
        /// Adds a rule for a Windows account to the access-control list of a folder of the
        /// server's machine (and the files and folders in it).
        /// </summary>
        public void AddWindowsACE(string path, string user, FileSystemRights rights, AccessControlType type)
        {
            AccessRuleHelper.AddDirectorySecurity(path, user, rights, type, true);
        }

        /// <summary>
        /// What each Windows account is allowed and denied on a folder of the server's machine,
        /// from the folder's access-control list.
        /// </summary>
        public WindowsEffectivePermissions[] GetWindowsPermissions(string path)
        {
            Dictionary<string, WindowsEffectivePermissions> accounts = new Dictionary<string, WindowsEffectivePermissions>();
            foreach (FileSystemAccessRule rule in new DirectoryInfo(path).GetAccessControl().GetAccessRules(true, true, typeof(NTAccount)))
            {
                string name = rule.IdentityReference.Value;
                WindowsEffectivePermissions permissions;
                if (!accounts.TryGetValue(name, out permissions))
                    accounts[name] = permissions = new WindowsEffectivePermissions(name);
                foreach (WindowsEffectivePermissions.PermissionType permission in Enum.GetValues(typeof(WindowsEffectivePermissions.PermissionType)))
                {
                    FileSystemRights needed = (FileSystemRights)Enum.Parse(typeof(FileSystemRights), permission.ToString());
                    if ((rule.FileSystemRights & needed) != needed)
                        continue;
                    if (rule.AccessControlType == AccessControlType.Allow)
                        permissions.SetAllow(permission);
                    else
                        permissions.SetDeny(permission);
                }
            }
            return new List<WindowsEffectivePermissions>(accounts.Values).ToArray();
        }

        /// <summary>
        /// The site's addresses banned for failed logins; none when the site is not running.
        /// </summary>
        public TemporaryBan[] GetCurrentAutoBans(Guid siteId)
        {
            Site site = FindSite(siteId);
            return site == null ? new TemporaryBan[0] : site.AutoBanner.GetCurrentBans();
        }

        public void UnbanAddress(Guid siteId, string address)
        {
            Site site = FindSite(siteId);
            if (site != null)
                site.AutoBanner.Unban(address);
        }

        public void UnbanAllAddresses(Guid siteId)
        {
            Site site = FindSite(siteId);
            if (site != null)
                site.AutoBanner.UnbanAll();
        }

        private Site[] GetSites()
        {
            lock (Server.GetSites())
            {
                return Server.GetSites().ToArray();
            }
        }

        private Site FindSite(Guid siteId)
        {
            foreach (Site site in GetSites())
            {
                if (site.SiteID == siteId)
                    return site;
            }
            return null;
        }

        private Site GetSite(Guid siteId)
        {
            Site site = FindSite(siteId);
            if (site == null)
                throw new ServerException("Site {0} is not running", siteId);
            return site;
        }

        private ConfigDataSet.SiteRow GetSiteRow(Guid siteId)
        {
            ConfigDataSet.SiteRow siteRow = Server.Config.Site.FindBySiteID(siteId);
            if (siteRow == null)
                throw new ServerException("No such site: {0}", siteId);
            return siteRow;
        }

        private static string CertificatePassword(ConfigDataSet.SiteRow siteRow)
        {
            return siteRow.IsSSLCertificatePasswordNull() ? SecretProvider.Instance.GetPassword() : siteRow.SSLCertificatePassword;
        }

        private static bool IsRunning(Site site)
        {
            foreach (Listener listener in site.GetListeners())
            {
                if (listener.IsListening())
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps the key pair as the site's RSA or DSA host key (PEM, encrypted with the
        /// configuration's secret) and returns it so.
        /// </summary>
        private byte[] SetHostKey(Guid siteId, KeyPair keyPair)
        {
            MemoryStream pem = new MemoryStream();
            new KeyPairExporter(keyPair).Write(pem, "", SecretProvider.Instance.GetPassword());
            byte[] data = pem.ToArray();
            lock (Server.Config)
            {
                ConfigDataSet.SiteRow siteRow = GetSiteRow(siteId);
                if (keyPair is RSAKeyPair)
                    siteRow.SSHKeyPairRSA = data;
                else
                    siteRow.SSHKeyPairDSA = data;
                siteRow.ModifiedTime = DateTime.Now;
                Server.ConfigStore.Save(true);
            }
            log.Info("{0} host key of site {1} set by {2}", keyPair.Algorithm, siteId, Session.UserName);
            return data;
        }
    }
}
