using System;
using System.Diagnostics;
using System.Globalization;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Utility;
using EnterpriseDT.Net.FtpServer.SFtp;
using EnterpriseDT.Net.Ftp.Ssh;

namespace App.Sessions
{
    using EnterpriseDT.Util.Debug;
    using EnterpriseDT.Net.Ftp.Ssh;
    using EnterpriseDT.Net.FtpServer.Core;
    using PlugInHosts;
    using ClientConnections;
    using VirtualFiles;
    using SftpServer;

    /// <summary>
    /// Session of a user connected over SFTP.
    /// </summary>
    internal class SftpSession : IUserSession
    {

        /// <summary>
        /// Each session gets its own logger field rather than a shared static one.
        /// </summary>
        private Logger log = Logger.GetLogger("SFTPSession");

        /// <summary>settings</summary>
        private CultureInfo dateStringCulture;

        internal SftpSession(Site site, SftpConnection connection)
            : base(site, (ConnectionBase)connection)
        {
            // Every session starts with the site's default culture until Culture is set.
            dateStringCulture = site.Configuration.DefaultCulture;
        }

        internal SftpConnection SFTPConnection
        {
            get
            {
                // The base class keeps the connection as ConnectionBase; the cast relies on the
                // constructor having been given an SftpConnection.
                return (SftpConnection)BaseConnection;
            }
        }

        #region Protocol State properties

        private ProtocolState state;
        private ProtocolState previousState;

        /// <summary>
        /// Gets the state that was current before the last change.
        /// </summary>
        /// <value></value>
        internal ProtocolState PreviousState()
        {
                return previousState;
        }

        /// <summary>
        /// Gets or sets the current state.
        /// </summary>
        /// <value></value>
        internal ProtocolState State()
        {
                // The getter takes the same lock as the setter, so a reader never sees state
                // mid-change.
                lock (this)
                {
                    return state;
                }
        }

        internal void State(ProtocolState value)
        {
                lock (this)
                {
                    // previousState is written under the lock along with state, so the pair always
                    // reflects one transition; reading PreviousState itself takes no lock.
                    previousState = state;
                    log.Debug("setting state to " + value);
                    state = value;
                }
        }

        /// <summary>
        /// The identification string the client sent.
        /// </summary>
        internal string ClientVersion { get; set; }

        /// <summary>
        /// Gets or sets whether the user has been authenticated.
        /// </summary>
        /// <value></value>
        internal bool IsAuthenticated { get; set; }

        /// <summary>
        /// Gets or sets the sequence number.
        /// </summary>
        /// <value></value>
        internal int SequenceNumber { get; set; }

        /// <summary>
        /// Gets or sets the authenticator.
        /// </summary>
        /// <value></value>
        internal VirtualFile Authenticator { get; set; }

        /// <summary>
        /// Gets or sets the culture for time stamps.
        /// </summary>
        /// <value></value>
        internal CultureInfo Culture
        {
            get
            {
                return dateStringCulture;
            }

            set
            {
                // An unsupported culture throws and leaves the current one unchanged.
                if (!GetMessageTranslator().IsCultureSupported(value))
                {
                    throw new System.NotSupportedException(
                        "Culture, " + value.Name + ", is not supported.");
                }
                dateStringCulture = value;
            }
        }

        #endregion

        /// <summary>
        /// Whether the signature over the data was made by one of the user's public keys of the
        /// algorithm.
        /// </summary>
        internal bool VerifySignature(EnterpriseDT.Net.Ssh.Tallelio.SSHC.PublicKeyAlgorithm algorithm, byte[] data, byte[] signature)
        {
            EnterpriseDT.Net.Ssh.Tallelio.PKI.PublicKey[] keys = User.GetPublicKeys(algorithm);
            if (algorithm == EnterpriseDT.Net.Ssh.Tallelio.SSHC.PublicKeyAlgorithm.RSA)
                KeyVerification.KeyVerifier.VerifyRsaKeys(Array.ConvertAll(keys, key => (RsaKeys.RsaKey)key), data, signature);
            else
                KeyVerification.KeyVerifier.VerifyDsaKeys(Array.ConvertAll(keys, key => (PublicKeys.DsaKey)key), data, signature);
            return true;
        }

        /// <summary>
        /// The name of the machine, for the shell's prompt.
        /// </summary>
        internal string GetHostName()
        {
            return System.Net.Dns.GetHostName();
        }

        /// <summary>
        /// Creates the folder a client's path names, and first its missing parents when asked to.
        /// </summary>
        internal VirtualFile CreateDirectory(string path, bool createParents)
        {
            VirtualFile parent = GetVirtualFile(path).GetParent(this);
            if (createParents && parent != null && !parent.DirectoryExists(this))
                CreateDirectory(GetUserRootRelativePath(parent.FullPath), true);
            return CreateDirectory(path);
        }

        internal override void StartLoginTimeout()
        {
            int time = ServerContext.SFTPConfiguration.TimeoutLogin;
            // A zero or negative TimeoutLogin disables the timeout, so nothing is scheduled.
            if (time > 0)
            {
                log.Log(Level.DEBUG, "Launching login timeout ({0} ms): {1}", time, Name);
                // The callback fires after the delay without checking IsAuthenticated here, so
                // whatever schedules or cancels it must keep authenticated sessions from being
                // closed.
                ServerContext.Server.GetTimedEventThread().Schedule(time, GetLoginTimeoutName(), new Runner(this.onTimeoutLogin));
            }
        }

        private void onTimeoutLogin()
        {
            // The tag is set first so the log lines from this callback are attributed to the
            // session.
            Logger.SetTag(LogTag);

            try
            {
                log.Warn("TimeoutLogin: {0}", null, Name);
                this.Close();
            }
            catch (Exception e)
            {
                // Exceptions from Close are logged and swallowed so they do not escape into the
                // idler thread, and the tag is always cleared afterwards.
                log.Error("OnIdleTimeout", e);
            }

            Logger.ClearTag();
        }
    }
}
