/*
 * Runs the server side of SSH user authentication for one SFTP connection. ProcessPacket
 * dispatches each incoming packet: user-auth requests go to HandleAuthRequest, and any type at or
 * above the global-request value disconnects the client with "authentication not completed".
 * HandleAuthRequest checks the requested service and validates the user against site rules. It
 * narrows the offered methods to the user's allowed types once per context, then runs the chosen
 * method and replies through SendAuthSuccess, SendAuthFailure or SendPasswordChangeRequest. The
 * AuthenticationMethods list is state shared across requests: methods are removed as attempts
 * finish, and its text form is the list each failure reply advertises.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using Ssh.Packets;

namespace SshAuthentication
{
    internal class SshAuthContext
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal SshAuthContext(SftpServer.SftpConnection connection)
        {
            this.connection = connection;
            this.authMethods = new SshAuthentication.AuthenticationMethods(connection.Configuration.GetAuthenticationTypes());
            // The two flags are set crosswise: needPublicKey is true when the site's types exclude
            // Password, and needPassword is true when they exclude PublicKey. For example, a site
            // configured for PublicKey only gives NeedPK=true and NeedPassword=false.
            this.needPublicKey = ((connection.Configuration.GetAuthenticationTypes() & EnterpriseDT.Net.Ssh.SSHAuthenticationType.Password) == 0);
            this.needPassword = ((connection.Configuration.GetAuthenticationTypes() & EnterpriseDT.Net.Ssh.SSHAuthenticationType.PublicKey) == 0);
            log.Debug(string.Concat(new object[]
            {
                "Site: NeedPK=",
                this.needPublicKey,
                ", NeedPassword=",
                this.needPassword
            }));
        }

        internal SftpServer.SftpConnection Connection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.connection;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool GetNeedPassword()
        {
            return this.needPassword;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool GetNeedPublicKey()
        {
            return this.needPublicKey;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool GetAccepted()
        {
            return this.accepted;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetAccepted(bool value)
        {
            this.accepted = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool GetCompleted()
        {
            return this.completed;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetCompleted(bool value)
        {
            this.completed = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ProcessPacket(SshPacket packet, PlugInHosts.IUserSession session)
        {
            // The message type is read first, and the same reader, now past the type, is handed on
            // so HandleAuthRequest reads the request fields that follow.
            EnterpriseDT.Net.Ssh.Tallelio.SSHCV2.SSH2DataReader ssh2DataReader = new EnterpriseDT.Net.Ssh.Tallelio.SSHCV2.SSH2DataReader(packet.GetData());
            EnterpriseDT.Net.Ssh.Tallelio.SSHCV2.PacketType packetType = ssh2DataReader.ReadPacketType();
            log.Debug("ProcessPacket pt=" + packetType.ToString());
            if (packetType == EnterpriseDT.Net.Ssh.Tallelio.SSHCV2.PacketType.SSH_MSG_USERAUTH_REQUEST)
            {
                this.HandleAuthRequest(ssh2DataReader, session);
                return;
            }
            // Other types below the global-request value fall through with no reply. The
            // global-request value and above belong to the SSH connection protocol and end the
            // session with a protocol error.
            if (packetType >= EnterpriseDT.Net.Ssh.Tallelio.SSHCV2.PacketType.SSH_MSG_GLOBAL_REQUEST)
            {
                this.connection.Disconnect(EnterpriseDT.Net.Ssh.Tallelio.SSHCV2.DisconnectReason.SSH_DISCONNECT_PROTOCOL_ERROR, "authentication not completed");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void HandleAuthRequest(EnterpriseDT.Net.Ssh.Tallelio.SSHCV2.SSH2DataReader reader, PlugInHosts.IUserSession session)
        {
            // Fields are read in request order: user name as UTF-8, then service and method names
            // as ASCII. Any method-specific fields stay in the reader for the method's
            // Authenticate call.
            string userName = Encoding.UTF8.GetString(reader.ReadString());
            string serviceName = Encoding.ASCII.GetString(reader.ReadString());
            string methodName = Encoding.ASCII.GetString(reader.ReadString());
            log.Debug("Auth request - user={0}, service={1}, method={2}", new object[]
            {
                userName,
                serviceName,
                methodName
            });
            // Only the connection service is accepted; any other name disconnects the client
            // instead of sending a failure reply.
            if (serviceName != "ssh-connection")
            {
                string str = "Unknown service " + serviceName;
                log.Warn(str);
                this.connection.Disconnect(EnterpriseDT.Net.Ssh.Tallelio.SSHCV2.DisconnectReason.SSH_DISCONNECT_SERVICE_NOT_AVAILABLE, str);
                return;
            }
            // A null user, whether not found or rejected by ValidateUser, does not stop processing
            // here. The method is still looked up, and the request ends as Failure below without
            // Authenticate being called.
            Users.FtpUser user = this.ValidateUser(userName, session);
            // User restrictions apply only when the user allows fewer than All types, and only
            // once per context. The flags are recomputed from the site-and-user intersection: for
            // example, a site with PublicKey and Password and a user with Password only gives
            // NeedPK=false and NeedPassword=true.
            if (user != null && user.GetAuthenticationTypes() != EnterpriseDT.Net.Ssh.SSHAuthenticationType.All && !this.userMethodsApplied)
            {
                this.authMethods.DisableDisallowedMethods(user.GetAuthenticationTypes());
                this.needPublicKey = ((this.connection.Configuration.GetAuthenticationTypes() & user.GetAuthenticationTypes() & EnterpriseDT.Net.Ssh.SSHAuthenticationType.Password) == 0);
                this.needPassword = ((this.connection.Configuration.GetAuthenticationTypes() & user.GetAuthenticationTypes() & EnterpriseDT.Net.Ssh.SSHAuthenticationType.PublicKey) == 0);
                log.Debug("User {0}: NeedPK={1}, NeedPassword={2}", new object[]
                {
                    userName,
                    this.needPublicKey,
                    this.needPassword
                });
                this.userMethodsApplied = true;
            }
            // GetMethod returns null when the name has no matching method in the current list.
            SshAuthentication.AuthenticationMethods.IAuthenticationMethod method = this.authMethods.GetMethod(methodName);
            if (method == null)
            {
                // The name is compared case-insensitively. Only the first "none" request gets a
                // failure reply listing the methods without being counted as a failed login; any
                // later "none" takes the unsupported-method path.
                if (methodName.ToUpper() == "NONE" && !this.noneMethodIgnored)
                {
                    this.noneMethodIgnored = true;
                    string message = "Auth method '" + methodName + "' ignored";
                    log.Debug(message);
                    this.SendAuthFailure(false, message, false);
                    return;
                }
                string str2 = "Auth method '" + methodName + "' not supported";
                log.Debug(str2);
                // An unsupported method is counted in two places: SendAuthFailure raises the
                // failed-login trigger, monitor and auto-ban counts, and the session's
                // login-attempt count is also incremented.
                this.SendAuthFailure(false, str2, true);
                PlugInHosts.IUserSession userSession = this.connection.Session;
                userSession.SetLoginAttempts(userSession.GetLoginAttempts() + 1);
                return;
            }
            // Failure is the starting value, so both a missing user and a method that throws end
            // on the failure path.
            SshAuthentication.AuthenticationMethods.AuthenticateResult authenticateResult = SshAuthentication.AuthenticationMethods.AuthenticateResult.Failure;
            if (user != null)
            {
                // The session user is set before Authenticate runs, and the catch block below
                // reads the user name back from the session.
                this.connection.Session.User = user;
                try
                {
                    authenticateResult = method.Authenticate(this, reader);
                }
                catch (Exception ex)
                {
                    log.Warn("Login failed for user {0}: {1}", null, new object[]
                    {
                        this.connection.Session.User.UserName,
                        ex.Message
                    });
                    authenticateResult = SshAuthentication.AuthenticationMethods.AuthenticateResult.Failure;
                }
            }
            // CanRetry and MustChangePassword keep the method on offer. Every other result drops
            // it from the list sent in later failure replies; only the unsuccessful ones count as
            // a failed login.
            switch (authenticateResult)
            {
                case SshAuthentication.AuthenticationMethods.AuthenticateResult.CanRetry:
                case SshAuthentication.AuthenticationMethods.AuthenticateResult.MustChangePassword:
                    break;
                default:
                    PlugInHosts.IUserSession attemptSession = this.connection.Session;
                    if (authenticateResult != SshAuthentication.AuthenticationMethods.AuthenticateResult.Success && authenticateResult != SshAuthentication.AuthenticationMethods.AuthenticateResult.Partial)
                        attemptSession.SetLoginAttempts(attemptSession.GetLoginAttempts() + 1);
                    this.authMethods.RemoveMethod(methodName);
                    log.Debug("Removed authentication method '" + methodName + "'");
                    break;
            }
            switch (authenticateResult)
            {
                case SshAuthentication.AuthenticationMethods.AuthenticateResult.Success:
                    {
                        // The success reply goes out before the session is marked authenticated
                        // and logged in and before the login trigger fires.
                        this.SendAuthSuccess();
                        App.Sessions.SftpSession sftpSession = (App.Sessions.SftpSession)this.connection.Session;
                        sftpSession.State(EnterpriseDT.Net.FtpServer.SFtp.ProtocolState.Authenticated);
                        this.connection.Session.SetLoggedIn(true);
                        this.connection.Site.Server.TriggerManager.RaiseLogIn(this.connection.Session);
                        log.Debug("User " + userName + " successfully authenticated");
                        return;
                    }
                case SshAuthentication.AuthenticationMethods.AuthenticateResult.Partial:
                    // Partial success sends a failure reply with partial=true and no failure
                    // counting. The methods still listed tell the client what else it must pass.
                    this.SendAuthFailure(true, null, false);
                    log.Debug("User " + userName + " partially authenticated");
                    return;
                // CanRetry sends no reply from this class, and the method stays on offer.
                case SshAuthentication.AuthenticationMethods.AuthenticateResult.CanRetry:
                    log.Debug("User " + userName + " can retry authentication");
                    return;
                case SshAuthentication.AuthenticationMethods.AuthenticateResult.MustChangePassword:
                    // Both password-change results send a change request. MustChangePassword keeps
                    // the method on offer, while PasswordNotChanged has already had it removed and
                    // counted as an attempt above.
                    this.SendPasswordChangeRequest("Password must now be changed");
                    log.Info("User " + userName + " must change their password");
                    return;
                case SshAuthentication.AuthenticationMethods.AuthenticateResult.PasswordNotChanged:
                    this.SendPasswordChangeRequest("New password not accepted. Try again");
                    log.Info("User " + userName + " failed to change password");
                    return;
                case SshAuthentication.AuthenticationMethods.AuthenticateResult.Failure:
                    {
                        // The message includes the client IP and is passed to SendAuthFailure,
                        // where it becomes the ServerException message for the failed-login
                        // trigger.
                        string text = "User " + userName + " failed to authenticate (Remote IP=" + this.connection.ClientAddress().Address.ToString() + ")";
                        this.SendAuthFailure(false, text, true);
                        log.Info(text);
                        return;
                    }
                default:
                    {
                        string message2 = "User " + userName + " - unknown auth result";
                        this.SendAuthFailure(false, message2, true);
                        log.Info(message2);
                        return;
                    }
            }
        }

        /// <summary>
        /// Runs its checks in a fixed order, and the first one that fails logs a warning and
        /// returns null. The user must exist, be available on this site, be under the per-user
        /// connection limit (a limit of 0 or less disables it), be enabled, not be expired, and not
        /// be denied by the IP filter. Only a user passing every check has its name recorded on the
        /// session.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Users.FtpUser ValidateUser(string userName, PlugInHosts.IUserSession session)
        {
            Users.FtpUser user = this.connection.Site.UserManager.GetUser(this.connection.Site, this.connection.Session, userName);
            if (user == null)
            {
                log.Warn("User {0} not found", new object[]
                {
                    userName
                });
                return null;
            }
            if (!user.IsAvailableToSite(this.connection.Site))
            {
                log.Warn("User {0} found but not available on site {1}", new object[]
                {
                    userName,
                    this.connection.Site.Name
                });
                return null;
            }
            // For example, with a limit of 2 and a count of 2 sessions for this user key, the
            // check fails because the count is not below the limit.
            if (this.connection.Site.Configuration.MaxConnectionsPerUser > 0 && this.connection.Site.CountUserSessions(user.GetKey()) >= this.connection.Site.Configuration.MaxConnectionsPerUser)
            {
                log.Warn("Too many connections for user {0} on site {1}", new object[]
                {
                    userName,
                    this.connection.Site.Name
                });
                return null;
            }
            if (!user.Enabled)
            {
                log.Warn("User {0} disabled", new object[]
                {
                    userName
                });
                return null;
            }
            if (this.connection.Site.UserManager.IsExpired(user))
            {
                log.Warn("User {0} expired on {1}", new object[]
                {
                    userName,
                    user.ExpiryDate
                });
                return null;
            }
            // The filter is given both the client address and the user's ID.
            if (this.connection.Site.IPFilter.GetFilterAction(this.connection.ClientAddress().Address, new Guid?(user.UserID)) == EnterpriseDT.Net.FtpServer.IPFilterAction.Deny)
            {
                log.Warn("IP address {0} not allowed by filter: {1}", new object[]
                {
                    this.connection.ClientAddress().Address.ToString(),
                    session.Site.IPFilter.Reason
                });
                return null;
            }
            // The returned user becomes the session user in HandleAuthRequest once a matching
            // method is found.
            session.UserName = userName;
            return user;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SendPublicKeyOk(string algorithm, byte[] publicKey)
        {
            SshPacketBuilder builder = new SshPacketBuilder();
            // PASSWD_CHANGEREQ and PK_OK share message number 60 in the SSH user-authentication
            // protocol, so this writes the PK_OK type byte. It is followed by the algorithm name
            // and key blob supplied by the caller.
            builder.WritePacketType(EnterpriseDT.Net.Ssh.Tallelio.SSHCV2.PacketType.SSH_MSG_USERAUTH_PASSWD_CHANGEREQ);
            builder.WriteString(algorithm);
            builder.WriteBlob(publicKey);
            this.connection.SendEncrypted(builder.ToByteArray());
            log.Debug("Sent SSH_MSG_USERAUTH_PK_OK");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SendAuthFailure(bool partialSuccess, string message, bool countFailure)
        {
            // A counted failure raises the failed-login trigger, increments the SSH failed-login
            // monitor counter and is registered with the auto-banner when it is enabled. If
            // RegisterFailure returns true, the client is disconnected and no failure packet is
            // sent.
            if (countFailure)
            {
                this.connection.Site.Server.TriggerManager.RaiseLogInWithException(this.connection.Session, new EnterpriseDT.Net.FtpServer.Core.ServerException(message, new object[0]));
                this.connection.Site.GetMonitor().Increment(EnterpriseDT.Net.FtpServer.Core.MonitorCounter.FailedLogins, EnterpriseDT.Net.FtpServer.Core.MonitorProtocol.SSH);
                if (this.connection.Site.AutoBanner.IsEnabled() && this.connection.Site.AutoBanner.RegisterFailure(this.connection.ClientAddress().Address))
                {
                    this.Connection.Site.GetMonitor().Increment(EnterpriseDT.Net.FtpServer.Core.MonitorCounter.AutoBanBlocks, this.Connection.Protocol.GetMonitorProtocol());
                    log.Warn("IP address {0} banned - disconnecting", new object[]
                    {
                        this.connection.ClientAddress().Address.ToString()
                    });
                    this.connection.Disconnect(EnterpriseDT.Net.Ssh.Tallelio.SSHCV2.DisconnectReason.SSH_DISCONNECT_HOST_NOT_ALLOWED_TO_CONNECT, "Too many auth failures");
                    return;
                }
            }
            // The list text comes from AuthenticationMethods.ToString and reflects every removal
            // so far. An empty string means no methods are left; that case is logged as a warning,
            // but the reply is still sent.
            string text = this.authMethods.ToString();
            SshPacketBuilder builder = new SshPacketBuilder();
            builder.WritePacketType(EnterpriseDT.Net.Ssh.Tallelio.SSHCV2.PacketType.SSH_MSG_USERAUTH_FAILURE);
            builder.WriteString(text);
            builder.WriteBool(partialSuccess);
            this.connection.SendEncrypted(builder.ToByteArray());
            if (text.Length > 0)
            {
                log.Debug(string.Concat(new object[]
                {
                    "Sent SSH_MSG_USERAUTH_FAILURE: methods=",
                    text,
                    ",partial=",
                    partialSuccess
                }));
                return;
            }
            log.Warn(string.Concat(new object[]
            {
                "Sent SSH_MSG_USERAUTH_FAILURE: no more auth methods available: partial=",
                partialSuccess
            }));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SendPasswordChangeRequest(string prompt)
        {
            SshPacketBuilder builder = new SshPacketBuilder();
            builder.WritePacketType(EnterpriseDT.Net.Ssh.Tallelio.SSHCV2.PacketType.SSH_MSG_USERAUTH_PASSWD_CHANGEREQ);
            builder.WriteString(prompt);
            // The second string is the language tag, sent empty.
            builder.WriteString("");
            this.connection.SendEncrypted(builder.ToByteArray());
            log.Debug("Sent SSH_MSG_USERAUTH_PASSWD_CHANGEREQ");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SendAuthSuccess()
        {
            // A successful login resets the auto-banner's record for the client address before the
            // success packet is sent.
            this.connection.Site.GetMonitor().Increment(EnterpriseDT.Net.FtpServer.Core.MonitorCounter.Logins, EnterpriseDT.Net.FtpServer.Core.MonitorProtocol.SSH);
            this.connection.Site.AutoBanner.Reset(this.connection.ClientAddress().Address);
            SshPacketBuilder builder = new SshPacketBuilder();
            builder.WritePacketType(EnterpriseDT.Net.Ssh.Tallelio.SSHCV2.PacketType.SSH_MSG_USERAUTH_SUCCESS);
            this.connection.SendEncrypted(builder.ToByteArray());
            log.Debug("Sent SSH_MSG_USERAUTH_SUCCESS");
        }

        private static EnterpriseDT.Util.Debug.Logger log = EnterpriseDT.Util.Debug.Logger.GetLogger("SSHAuthService");

        private SftpServer.SftpConnection connection;

        /// <summary>
        /// Holds the methods still on offer. It shrinks through DisableDisallowedMethods and
        /// RemoveMethod, and its text is the list sent in every failure reply.
        /// </summary>
        private SshAuthentication.AuthenticationMethods authMethods;

        private bool needPublicKey;

        private bool needPassword;

        /// <summary>
        /// Set after the first request from a valid, restricted user, so the user's method
        /// restrictions are applied at most once per context.
        /// </summary>
        private bool userMethodsApplied;

        private bool completed;

        private bool accepted;

        /// <summary>
        /// Set after the first "none" request, so only that one is answered without counting as a
        /// failure.
        /// </summary>
        private bool noneMethodIgnored;
    }
}
