using System;
using System.Collections.Generic;
using System.Net;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;

namespace EnterpriseDT.Net.FtpServer.Core
{
    /// <summary>
    /// An authenticator of a site (its Authenticator row): asked, in the site's order, for the
    /// users the site does not hold itself, then for their passwords or keys.
    /// </summary>
    public interface IAuthenticatorPlugIn
    {
        void Initialize(IAuthInitInfo info);

        void CheckUserName(IUserInfo suppliedUserInfo);

        void Authenticate(IAuthenticationInfo authInfo);

        IDisposable Activate();
    }

    /// <summary>
    /// What an authenticator is told when it is made: its site, the configured user its users log
    /// in as, and its configuration.
    /// </summary>
    public interface IAuthInitInfo
    {
        Guid SiteID { get; }

        string SiteName { get; }

        Guid LogInAsUserID { get; }

        string LogInAsUserName { get; set; }

        string Configuration { get; }
    }

    /// <summary>
    /// The user name a client gave, and what an authenticator found for it.
    /// </summary>
    public interface IUserInfo
    {
        string UserName { get; }

        bool IsValidUserName { get; set; }

        string HomeDirectory { get; set; }

        List<string> Groups { get; }

        IPEndPoint RemoteEndPoint { get; }

        string DefaultDomain { get; }

        string SiteName { get; }

        Guid SiteID { get; }

        /// <summary>
        /// The session that logs in.
        /// </summary>
        ISession Session { get; }
    }

    /// <summary>
    /// How a client proves who it is.
    /// </summary>
    public enum AuthenticationMethod
    {
        Password,
        PublicKey
    }

    /// <summary>
    /// A password or public-key login to check, and the authenticator's verdict.
    /// </summary>
    public interface IAuthenticationInfo : IUserInfo
    {
        AuthenticationMethod AuthenticationMethod { get; }

        string Password { get; set; }

        bool IsCorrectPassword { get; set; }

        bool MustChangePassword { get; set; }

        bool IsValidKey { get; set; }

        PublicKeyAlgorithm KeyAlgorithm { get; }

        byte[] KeyCheckData { get; }

        byte[] SignatureBlob { get; }

        Dictionary<string, object> Tags { get; }
    }

    /// <summary>
    /// What an authenticator loaded for a user: the password's hash and salt, the home folder,
    /// the groups and the SSH public keys.
    /// </summary>
    public class LoadedUserInfo
    {
        private List<string> groups = new List<string>();
        private List<byte[]> rsaPublicKeys = new List<byte[]>();
        private List<byte[]> dsaPublicKeys = new List<byte[]>();
        private Dictionary<string, object> tags = new Dictionary<string, object>();

        /// <summary>
        /// The password itself, checked as it is when set (instead of the hash).
        /// </summary>
        public string Password { get; set; }

        public string PasswordHash { get; set; }

        public string PasswordSalt { get; set; }

        public string HomeDirectory { get; set; }

        public bool MustChangePassword { get; set; }

        public List<string> Groups
        {
            get { return groups; }
        }

        public List<byte[]> RSAPublicKeys
        {
            get { return rsaPublicKeys; }
        }

        public List<byte[]> DSAPublicKeys
        {
            get { return dsaPublicKeys; }
        }

        /// <summary>
        /// The user's tags, given to the session that logs in.
        /// </summary>
        public Dictionary<string, object> Tags
        {
            get { return tags; }
        }
    }
}
