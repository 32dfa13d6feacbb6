using System;
using System.IO;
using System.Security.AccessControl;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Utility;
using EnterpriseDT.Net.Ssh;

namespace EnterpriseDT.Net.FtpServer.Admin
{
    /// <summary>
    /// The remote administration calls of the "Admin API" plug-in (RemoteAccess on the server);
    /// the manager's server link calls them through PlugInProxyBase, which describes each call
    /// by its method here.
    /// </summary>
    public interface IRemoteAccess
    {
        ConfigDataSet GetConfigDataSet();

        void SaveConfigDataSet(ConfigDataSet configDataSet);

        void StartSites();

        void StopSites();

        void StartSite(Guid siteId);

        void StopSite(Guid siteId);

        SessionInfo[] GetAllActiveSessions();

        SessionInfo[] GetActiveSessions(Guid siteId);

        void KillSession(Guid siteId, int sessionId);

        WindowsUserInfo[] GetLocalMachineUsers();

        WindowsUserInfo[] GetDomainUsers(string domainName, string serverName, int serverType);

        string[] GetServerInterfaces();

        FileSystemEntry[] GetFileSystemEntries(string path, FileAttributes includeMask, FileAttributes excludeMask);

        bool AreSitesRunning();

        byte[] ImportSSHKeyPair(Guid siteId, SSHPublicKeyAlgorithm type, byte[] privateKey, string password);

        byte[] GenerateSSHKeyPairRSA(Guid siteId, int keySize);

        byte[] GenerateSSHKeyPairDSA(Guid siteId);

        byte[] GenerateSSLCertificate(Guid siteId, CertificateInfo info);

        void ImportSSLCertificate(Guid siteId, byte[] bytes);

        void CreateDirectory(string path);

        void AddWindowsACE(string path, string user, FileSystemRights rights, AccessControlType type);

        WindowsEffectivePermissions[] GetWindowsPermissions(string path);

        TemporaryBan[] GetCurrentAutoBans(Guid siteId);

        void UnbanAddress(Guid siteId, string address);

        void UnbanAllAddresses(Guid siteId);
    }
}
