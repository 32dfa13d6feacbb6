/*
 * Keeps the set of SSH user-authentication methods, "password" and "publickey", allowed on a
 * connection, keyed by method name, and implements each one. The constructor adds methods
 * according to the given SSHAuthenticationType flags; DisableDisallowedMethods can later remove
 * those a particular user's flags do not permit, and callers use HasMethod, GetMethod, IsEmpty and
 * ToString to dispatch requests and list what remains. The two implementations share state through
 * SshAuthContext: password authentication records its success with SetCompleted, and public-key
 * authentication records a valid signature with SetAccepted. When the context requires both, each
 * method returns Partial until the other has also succeeded.
 */
namespace SshAuthentication {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;

    using EnterpriseDT.Net.Ssh;
    using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
    using EnterpriseDT.Net.Ssh.Tallelio.SSHCV2;
    using EnterpriseDT.Util.Debug;
    using EnterpriseDT.Net.FtpServer.FileSystem;

    using Ssh.Packets;

    internal class AuthenticationMethods {
        /// <summary>
        /// Shared by all instances and assigned in the static constructor before any instance
        /// exists.
        /// </summary>
        private static Logger log;
        /// <summary>
        /// Maps the method name to its handler; names absent from the map are not offered.
        /// </summary>
        private Dictionary<string, AuthenticationMethods.IAuthenticationMethod> methods;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal AuthenticationMethods(SSHAuthenticationType authenticationTypes) {
            methods = new Dictionary<string, AuthenticationMethods.IAuthenticationMethod>();
            log.Debug("Valid authentication types: " + authenticationTypes);

            // The PublicKeyAndPassword flag enables both methods; for example, flags of
            // PublicKeyAndPassword alone add both "password" and "publickey".
            if (((authenticationTypes & SSHAuthenticationType.Password) != 0) || ((authenticationTypes & SSHAuthenticationType.PublicKeyAndPassword) != 0)) {
                log.Debug("Adding password authentication");
                methods["password"]
                    = new AuthenticationMethods.PasswordAuthentication();
            }

            if (((authenticationTypes & SSHAuthenticationType.PublicKey) != 0) || ((authenticationTypes & SSHAuthenticationType.PublicKeyAndPassword) != 0)) {
                log.Debug("Adding publickey authentication");
                methods["publickey"] = new AuthenticationMethods.PublicKeyAuthentication();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void DisableDisallowedMethods(SSHAuthenticationType authenticationTypes) {
            // Only removes entries and never adds one the constructor left out. For example, built
            // with Password|PublicKey and called with PublicKey only, "password" is removed
            // because neither Password nor PublicKeyAndPassword is set.
            if (((authenticationTypes & SSHAuthenticationType.Password) == 0) && ((authenticationTypes & SSHAuthenticationType.PublicKeyAndPassword) == 0)) {
                log.Debug("Password authentication is disabled for this user");
                RemoveMethod("password");
            }

            if (((authenticationTypes & SSHAuthenticationType.PublicKey) == 0) && ((authenticationTypes & SSHAuthenticationType.PublicKeyAndPassword) == 0)) {
                log.Debug("Publickey authentication is disabled for this user");
                RemoveMethod("publickey");
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool IsEmpty() {
            // True after DisableDisallowedMethods when the server and user flags share no method.
            return methods.Count == 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool HasMethod(String name) {
            return methods.ContainsKey(name);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void RemoveMethod(string name) {
            // Names not in the map are ignored.
            if (methods.ContainsKey(name)) {
                methods.Remove(name);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal AuthenticationMethods.IAuthenticationMethod GetMethod(string name) {
            // Returns null for a name that was never added or has been removed.
            AuthenticationMethods.IAuthenticationMethod method = null;
            if (methods.ContainsKey(name)) {
                method = methods[name];
            }

            return method;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ToString() {
            // With no methods the result is an empty string rather than a lone separator.
            if (methods.Count == 0) {
                return String.Empty;
            }

            StringBuilder text = new StringBuilder();

            IEnumerator<KeyValuePair<string, AuthenticationMethods.IAuthenticationMethod>> enumerator
                = methods.GetEnumerator();

            // Produces a comma-separated list, the form SSH uses for method names. A comma is
            // appended only when MoveNext finds another entry, so two methods give two names
            // joined by one comma and nothing after the last.
            bool moreElements = enumerator.MoveNext();

            while (moreElements) {
                text.Append(enumerator.Current.Key);

                moreElements = enumerator.MoveNext();

                if (moreElements) {
                    text.Append(",");
                }
            }

            return text.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static AuthenticationMethods() {
            log = Logger.GetLogger("AuthMethods");
        }

        /// <summary>
        /// Handles the "password" request, including an optional password change.
        /// </summary>
        internal class PasswordAuthentication
        : AuthenticationMethods.IAuthenticationMethod {
            private Logger log;

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public AuthenticationMethods.AuthenticateResult
            Authenticate(SshAuthContext context, SSH2DataReader reader) {
                // Read order follows the SSH password request: a boolean change flag, then the
                // password, and, when the flag is set, the new password read further below.
                bool changePassword = reader.ReadBool();
                string password = System.Text.Encoding.UTF8.GetString(reader.ReadString());

                PlugInHosts.IUserSession session = context.Connection.Session;

                session.Authenticate(password);
                // A user with none of SFTP, SCP, forwarding or terminal access enabled fails here,
                // before any file-system checks.
                if (!session.User.SFTPEnabled && !session.User.SCPEnabled && !session.User.SSHForwardingEnabled && !session.User.SSHTerminalEnabled) {
                    log.Warn("Login failed: User {0} has no SSH services enabled", null, session.User.UserName);
                    return AuthenticationMethods.AuthenticateResult.Failure;
                }

                // MustChangePassword is returned only when the client has not already sent a
                // change request in this message.
                if (!changePassword && session.User.MustChangePassword) {
                    log.Debug("User {0} must change their password", session.User.UserName);
                    return AuthenticationMethods.AuthenticateResult.MustChangePassword;
                }

                // The home-directory checks and any password change run under the impersonation
                // scope, which the using block disposes on every return inside it.
                using (session.Impersonate()) {
                    if (session.HomeDirectory == null) {
                         log.Warn("Login failed: User {0} has no home directory", null, session.User.UserName);
                        return AuthenticationMethods.AuthenticateResult.Failure;
                    }

                    if (!session.HomeDirectory.Exists(session)) {
                         log.Warn("Login failed: User {0}'s home directory does not exist: {1}", null, session.User.UserName, session.HomeDirectory.GetFullPath());
                        return AuthenticationMethods.AuthenticateResult.Failure;
                    }

                    // The user needs the DirChange permission bit on the home directory, not just
                    // its existence.
                    if (!session.GetFilePermissions(session.HomeDirectory)[PermissionBits.DirChange]) {
                        log.Warn("Login failed: User {0} does not have permission to change into home directory: {1}", null, session.User.UserName, session.HomeDirectory.GetFullPath());
                        return AuthenticationMethods.AuthenticateResult.Failure;
                    }

                    // A change is refused with Failure when the configuration disallows it or the
                    // user is a Windows user. When public-key authentication is also required but
                    // not yet accepted, the result is PasswordNotChanged.
                    if (changePassword) {
                        if (!session.Site.Server.Config.AllowChangePassword) {
                            log.Warn("Changing passwords not permitted - cannot change password of user {0}", null, session.User.UserName);
                            return AuthenticationMethods.AuthenticateResult.Failure;
                        }

                        if (session.User.IsWindowsUser()) {
                            log.Warn("Cannot change password of Windows user {0}", null, session.User.UserName);
                            return AuthenticationMethods.AuthenticateResult.Failure;
                        }

                        if (context.GetNeedPublicKey() && !context.GetAccepted()) {
                            log.Warn("Cannot change password of user {0}: not fully authenticated", null, session.User.UserName);
                            return AuthenticationMethods.AuthenticateResult.PasswordNotChanged;
                        }

                        // The new password is read only after all checks pass, so early returns
                        // leave it unread.
                        string newPassword = System.Text.Encoding.UTF8.GetString(reader.ReadString());
                        try {
                            session.Password = newPassword;
                        } catch (Exception ex) {
                            log.Warn("Cannot change password of user {0}: {1}", null, session.User.UserName, ex.Message);
                            return AuthenticationMethods.AuthenticateResult.PasswordNotChanged;
                        }
                    }
                }

                // Marks the password step done; PublicKeyAuthentication reads this through
                // GetCompleted.
                context.SetCompleted(true);

                // Outcomes: no public key required gives Success; required and already accepted
                // gives Success; required but not yet accepted gives Partial.
                if (context.GetNeedPublicKey()) {
                    if (context.GetAccepted()) {
                        log.Debug("password auth succeeded (and publickey)");
                        return AuthenticateResult.Success;
                    } else {
                        log.Debug("Partial success - also require publickey");
                        return AuthenticateResult.Partial;
                    }
                } else {
                    log.Debug("password auth succeeded");
                    return AuthenticateResult.Success;
                }
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public PasswordAuthentication() {
                // Each instance gets its own logger, unlike the static one in the outer class.
                log = Logger.GetLogger("PasswordAuthentication");
            }
        }

        /// <summary>
        /// Handles the "publickey" request, both the key query and the signed request.
        /// </summary>
        internal class PublicKeyAuthentication
        : AuthenticationMethods.IAuthenticationMethod {
            private static Logger log;

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public AuthenticationMethods.AuthenticateResult
            Authenticate(SshAuthContext context, SSH2DataReader reader) {
                // Reads the signature flag, the algorithm name as ASCII and the raw key blob, in
                // request order; the signature itself follows only when the flag is set.
                bool hasSignature = reader.ReadBool();
                string algorithmName = System.Text.Encoding.ASCII.GetString(reader.ReadString());
                byte[] keyBlob = reader.ReadString();

                PublicKeyAlgorithm algorithm = PublicKeyAlgorithm.DSA;
                // An unrecognised name makes the parser throw SSHException, and an algorithm
                // missing from the site's list returns early; both give Failure.
                try {
                    algorithm = AlgorithmValidator.ParsePublicKeyAlgorithm(algorithmName);

                    log.Debug("Client sent {0} public key", algorithm);

                    if (!IsAlgorithmEnabled(algorithm, context)) {
                        log.Warn("Public key algorithm {0} is disabled", algorithmName);
                        return AuthenticationMethods.AuthenticateResult.Failure;
                    }
                } catch (SSHException) {
                    log.Warn("Unknown public key algorithm " + algorithmName);
                    return AuthenticationMethods.AuthenticateResult.Failure;
                }

                // Without a signature the client is only asking whether the key is acceptable, so
                // a PK_OK reply is sent and CanRetry lets it resend with a signature.
                if (!hasSignature) { // Query
                    context.SendPublicKeyOk(algorithmName, keyBlob);
                    return AuthenticationMethods.AuthenticateResult.CanRetry;
                }

                try {
                    byte[] signature = reader.ReadString();
                    // Rebuilds the bytes the client signed so VerifySignature checks the signature
                    // against this session and user.
                    byte[] msg = BuildSignedData(context.Connection.GetSessionId(),
                            context.Connection.Session.UserName, algorithmName, keyBlob);
                    bool result = context.Connection.SFTPSession.VerifySignature(algorithm, msg, signature);
                    if (result) {
                        // Accepted is recorded even when a password is still outstanding, so a
                        // later password request can return Success.
                        context.SetAccepted(true);
                    }
                    // With a password also required: password completed and signature valid gives
                    // Success; any other combination gives Partial.
                    if (context.GetNeedPassword()) {
                        log.Debug("Force publickey and password: password succeeded="
                            + context.GetCompleted() + ",result=" + result);
                            
                        if (context.GetCompleted()) {
                            return result ? AuthenticationMethods.AuthenticateResult.Success : AuthenticationMethods.AuthenticateResult.Partial;
                        }

                        return AuthenticationMethods.AuthenticateResult.Partial;
                    }

                    // Without a password requirement an invalid signature still returns Partial,
                    // not Failure.
                    if (result) {
                        return AuthenticationMethods.AuthenticateResult.Success;
                    } else {
                        log.Debug("No valid session yet");
                        return AuthenticationMethods.AuthenticateResult.Partial;
                    }
                } catch (System.Exception ee) {
                    log.Error("Failed to verify signature", ee);
                    log.Info("Wrong key supplied for this user");
                    return AuthenticationMethods.AuthenticateResult.Failure;
                }
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private bool IsAlgorithmEnabled(PublicKeyAlgorithm algorithm, SshAuthContext context) {
                // An algorithm is enabled only if it appears in the site's SFTP configuration
                // list; Array.IndexOf compares with Equals.
                return Array.IndexOf(context.Connection.Session.Site.SFTPConfiguration.GetPublicKeyAlgorithms(), algorithm) >= 0;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            private byte[] BuildSignedData(byte[] sessionId, string userName, string algorithmName, byte[] keyBlob) {
                // Field order must match what the client signed: session id, the USERAUTH_REQUEST
                // type, user name, service "ssh-connection", method "publickey", TRUE, algorithm
                // name and key blob. Any difference makes verification fail.
                SshPacketBuilder builder = new SshPacketBuilder();
                builder.WriteBytes(sessionId);
                builder.WritePacketType(PacketType.SSH_MSG_USERAUTH_REQUEST);
                builder.WriteString(userName);
                builder.WriteString("ssh-connection");
                builder.WriteString("publickey");
                builder.WriteBool(true);
                builder.WriteString(algorithmName);
                builder.WriteBytes(keyBlob);
                return builder.ToByteArray();
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public PublicKeyAuthentication() {
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            static PublicKeyAuthentication() {
                // One logger shared by all instances, created before first use.
                log = Logger.GetLogger("PublicKeyAuthentication");
            }
        }

        /// <summary>
        /// Each implementation reads the rest of the request from the reader, after the method
        /// name, and reports a single outcome.
        /// </summary>
        internal interface IAuthenticationMethod {
            AuthenticationMethods.AuthenticateResult Authenticate(SshAuthContext context, SSH2DataReader reader);
        }

        /// <summary>
        /// CanRetry follows a key query, PasswordNotChanged a refused password change, and
        /// MustChangePassword a user flagged to change before login.
        /// </summary>
        internal enum AuthenticateResult : int {
            Success = 0,
            CanRetry = 1,
            Failure = 2,
            Partial = 3,
            PasswordNotChanged = 4,
            MustChangePassword = 5,
        }
    }
}
