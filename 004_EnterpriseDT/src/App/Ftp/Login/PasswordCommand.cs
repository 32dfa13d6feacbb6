/*
 * Handles PASS, the password step of login: it vets anonymous access, rejects sessions with no
 * user, rechecks the IP filter, authenticates the password, then confirms the home directory is
 * usable before marking the session logged in. Failures before authentication and exceptions
 * raised in the try block share the same escalation: count a failed login, let the auto-banner
 * register the client address, and close with 421 if that bans it or if the session's login
 * attempts reach the configured maximum; otherwise send 530 and return to AwaitUser. Success
 * resets the auto-ban record and the attempt count.
 */
using System;

namespace App.Ftp.Login
{
using FtpServer.Commands;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Util.Debug;
using FtpReplies;
using FtpSessions;
using Users;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Net.FtpServer.FileSystem;

    // Documented in http://en.wikipedia.org/wiki/List_of_FTP_commands
    internal class PasswordCommand : FtpCommandBase
    {
        /// <summary>
        /// Passes false and the single state AwaitPassword to the base, where NoopCommand and
        /// OptsCommand list many states.
        /// </summary>
        internal PasswordCommand(Site site)
            : base(site, false, CommandState.AwaitPassword)
        {
        }

        private Logger log = Logger.GetLogger("PASSCommand");

        private static readonly string PassVerb = "PASS";
        internal static string[] Verbs = { PassVerb };

        //-----------------------------------------------------------------
        #region abstract BaseCommandHandler Members

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]internal override FtpReply Process(FtpSession session, string command, string argument)
        {
            try
            {
                // allowed only turns false in the anonymous branch below, which is why the failure
                // log later describes any non-null user as anonymous.
                bool allowed = true;
                // If anonymous connections are not allowed and this is one, fail the login
                // If max anonymous connections exceeded and this is anonymous, fail the login
                if (session.IsAnonymous)
                {
                    if (!site.FTPConfiguration.AnonymousEnabled())
                    {
                        log.Debug("Anonymous login failed because anonymous is disabled");
                        allowed = false;
                    }
                    else
                    {
                        // A limit of zero or less disables the anonymous cap; with a limit of 5
                        // and 5 sessions already counted under the anonymous user's key, 5 >= 5
                        // and the login is refused.
                        FtpUser user = site.UserManager.GetAnonymousUser(site);
                        // Check if too many anonymous logins are active
                        if (site.FTPConfiguration.AnonymousMaxConnections() > 0 &&
                            site.CountUserSessions(user.GetKey()) >= site.FTPConfiguration.AnonymousMaxConnections())
                        {
                            log.Debug("Anonymous login failed because max anonymous connections exceeded");
                            allowed = false;
                        }
                    }
                }

                // A null User and a refused anonymous login share this failure path, which runs
                // before the password is checked at all.
                if (session.User == null || allowed == false)
                {
                    String userDescription = session.User == null ? "no user" : "anonymous user";
                    log.Info("Login failed: {0} (Remote IP={1})",
                        userDescription,
                        session.FTPConnection.ClientAddress().Address);
                    // The failed login is counted before the ban check; when RegisterFailure
                    // returns true the address has just been banned, and the connection closes
                    // with 421 instead of allowing a retry.
                    site.GetMonitor().Increment(MonitorCounter.FailedLogins, MonitorProtocol.FTP);
                    // Automatically ban IP address
                    if (session.GetListener().IsAutoBanEnabled() &&
                        site.AutoBanner.RegisterFailure(session.FTPConnection.ClientAddress().Address))
                    {
                        site.GetMonitor().Increment(MonitorCounter.AutoBanBlocks, session.GetListener().Protocol.ToMonitorProtocol());
                        log.Warn("IP address {0} banned - disconnecting", session.FTPConnection.ClientAddress().Address.ToString());
                        return CreateResponse(CommandState.Closed, FTPResponseCode.C_421_ServiceNotAvailable, true,
                            MessageID.ServiceNotAvailable);
                    }
                    // A MaxLoginAttempts of zero disables the limit; with a limit of 3 and
                    // GetLoginAttempts() at 3 the connection closes. This method only reads the
                    // count, and resets it to zero on success.
                    if (site.Configuration.MaxLoginAttempts > 0 &&
                        session.GetLoginAttempts() >= site.Configuration.MaxLoginAttempts)
                    {
                        log.Warn("Exceeded maximum permitted login attempts ({0}) from {1}",
                            null, site.Configuration.MaxLoginAttempts, session.FTPConnection.ClientAddress().Address);
                        return CreateResponse(CommandState.Closed, FTPResponseCode.C_421_ServiceNotAvailable, true,
                            MessageID.ServiceNotAvailable);
                    }
                    // Below both limits the client may retry, but 530 sends the session back to
                    // AwaitUser, so USER must come again before the next PASS.
                    return CreateResponse(CommandState.AwaitUser, FTPResponseCode.C_530_NotLoggedIn,
                        MessageID.LoginIncorrect);
                }

                // Checking filter in case IP filter rule has changed since USER was entered
                if (session.Site.IPFilter.GetFilterAction(session.RemoteEndPoint.Address, session.User.UserID) ==
                    EnterpriseDT.Net.FtpServer.IPFilterAction.Deny)
                {
                    log.Warn("IP address {0} not allowed by filter: {1}", session.FTPConnection.ClientAddress().Address.ToString(),
                        session.Site.IPFilter.Reason);
                    return CreateResponse(CommandState.Closed, FTPResponseCode.C_421_ServiceNotAvailable, true,
                        MessageID.ServiceNotAvailable);
                }

                // Authenticate runs only after the filter recheck; if it throws, the catch block
                // below handles it. Right after it succeeds the auto-ban record is reset, so a
                // later home-directory failure does not count toward a ban.
                session.Authenticate(argument);
                if (session.IsAnonymous)
                {
                    log.Info("Anonymous user entered password '{0}'", session.Password);
                }
                // Reset autoban failed attempts
                site.AutoBanner.Reset(session.FTPConnection.ClientAddress().Address);

                // Validate home directory exists and user has rights to change to it
                using (var impersonation = session.Impersonate())
                {
                    // The checks run under the user's impersonation and in this order, so the
                    // existence and permission tests never see a null HomeDirectory; the first
                    // failing check picks the message format.
                    String failureFormat = null;
                    if (session.HomeDirectory == null)
                    {
                        failureFormat = "User {0}'s home directory not set";
                    }
                    else if (!session.HomeDirectory.DirectoryExists(session))
                    {
                        failureFormat = "User {0}'s home directory does not exist: {1} [{2}]";
                    }
                    else if (!session.GetFilePermissions(session.HomeDirectory)[PermissionBits.DirChange])
                    {
                        failureFormat = "User {0} has no permission to change into their home directory: {1} [{2}]";
                    }
                    if (failureFormat != null)
                    {
                        // The null-home format uses only {0}, so string.Format ignores the extra
                        // path arguments, including the null real path.
                        String failureMessage = string.Format(failureFormat, session.User.UserName,
                            session.HomeDirectory, session.HomeDirectory != null ? session.HomeDirectory.GetRealPath(session) : null);
                        log.Info("Login failed: {0} (Remote IP={1})",
                            failureMessage, session.FTPConnection.ClientAddress().Address);
                        site.Server.TriggerManager.RaiseLogInWithException(session, new ServerException("Login failed: {0} (Remote IP={1})", failureMessage, session.FTPConnection.ClientAddress().Address));
                        // This failure raises the login trigger with a ServerException but, unlike
                        // the earlier failures, neither counts a failed login nor touches the ban
                        // or attempt limits.
                        return CreateResponse(CommandState.AwaitUser, FTPResponseCode.C_530_NotLoggedIn,
                            MessageID.HomeDirNotSet);
                    }
                }
                // The logged-in flag is set before the login trigger fires, and the attempt
                // counter is cleared so a later login on this session starts from zero.
                session.SetLoggedIn(true);
                site.Server.TriggerManager.RaiseLogIn(session);
                session.SetLoginAttempts(0);
                site.GetMonitor().Increment(MonitorCounter.Logins, MonitorProtocol.FTP);
                log.Debug("User {0} logged in (Key={1})", session.User.UserName, session.User.GetKey());
                return CreateResponse(CommandState.AwaitCommand, FTPResponseCode.C_230_UserLoggedIn,
                    MessageID.LoggedIn, session.User.UserName);
            }
            catch (Exception e)
            {
                // Any exception in the steps above lands here, including one from Authenticate;
                // unlike the earlier failure path, this one also raises the login-with-exception
                // trigger before the ban and attempt-limit checks.
                log.Info("Login failed: {0} (Remote IP={1})", e.Message,
                    session.FTPConnection.ClientAddress().Address);
                site.GetMonitor().Increment(MonitorCounter.FailedLogins, MonitorProtocol.FTP);
                site.Server.TriggerManager.RaiseLogInWithException(session, e);
                // Automatically ban IP address
                if (session.GetListener().IsAutoBanEnabled() &&
                    site.AutoBanner.RegisterFailure(session.FTPConnection.ClientAddress().Address))
                {
                    site.GetMonitor().Increment(MonitorCounter.AutoBanBlocks, session.GetListener().Protocol.ToMonitorProtocol());
                    log.Warn("IP address {0} banned - disconnecting", session.FTPConnection.ClientAddress().Address.ToString());
                    return CreateResponse(CommandState.Closed, FTPResponseCode.C_421_ServiceNotAvailable, true,
                        MessageID.ServiceNotAvailable);
                }
                if (site.Configuration.MaxLoginAttempts > 0 &&
                    session.GetLoginAttempts() >= site.Configuration.MaxLoginAttempts)
                {
                    log.Warn("Exceeded maximum permitted login attempts ({0}) from {1}",
                        null, site.Configuration.MaxLoginAttempts, session.FTPConnection.ClientAddress().Address);
                    return CreateResponse(CommandState.Closed, FTPResponseCode.C_421_ServiceNotAvailable, true,
                        MessageID.ServiceNotAvailable);
                }
                return CreateResponse(CommandState.AwaitUser, FTPResponseCode.C_530_NotLoggedIn,
                    MessageID.LoginIncorrect);
            }            
        }
        #endregion
    }
}
