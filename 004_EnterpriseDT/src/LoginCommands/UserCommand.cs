/*
 * Handles the USER command by picking a user for the session and choosing the next login state.
 * Process first resets any existing login and counts the attempt, then applies site-wide limits:
 * local-only mode, total connections and login attempts. Any of these limits closes the connection
 * with a 421 reply. It then looks up either the anonymous user or a named user and checks that
 * account, and stores the user on the session only if every check passes. It ends with either a
 * 331 reply asking for a password or, if the user needs none, a completed login with a 230 reply.
 */
using System;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Net.FtpServer.Ftp;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Util.Debug;
using FtpServer.Commands;
using FtpSessions;
using FtpReplies;
using Users;

namespace LoginCommands
{
	/// <summary>
	/// Handles the USER command.
	/// </summary>
	internal class UserCommand : FtpCommandBase
	{
		internal UserCommand(Site site)
			: base(site, false, CommandState.AwaitUser, CommandState.PromptForSecureConnection, CommandState.AwaitPassword, CommandState.AwaitCommand)
		{
			log = Logger.GetLogger("USERCommand");
		}

		/// <summary>
		/// Logger
		/// </summary>
		private Logger log;

		/// <summary>
		/// Name of the command held by this handler
		/// </summary>
		private static readonly string userCommandName = "USER";

		/// <summary>
		/// The commands held by this handler
		/// </summary>
		internal static string [] CommandNames = {
													userCommandName
												};

		/// <summary>
		/// In the AwaitAuth state the command is refused with 530 before the base class checks the
		/// state. Every other state is left to the base class.
		/// </summary>
		internal override FtpReply ValidateState(CommandState currentState, string commandName)
		{
			if (currentState == CommandState.AwaitAuth)
			{
				// must have successfully authenticated
				return CreateResponse(
					currentState, 
					FTPResponseCode.C_530_NotLoggedIn, 
					MessageID.TLSRequired);
			} 
			else 
				return base.ValidateState(currentState, commandName);
		}

		/// <summary>
		/// Process the command
		/// </summary>
		/// <returns>The reply to send to the client</returns>
		internal override FtpReply Process(FtpSession connection, string commandLine, string userName)
		{
			// A USER sent on a logged-in session logs it out and restarts the login timeout, so
			// the new name starts a fresh login.
			if (connection.IsLoggedIn())
			{
				connection.SetLoggedIn(false);
				connection.StartLoginTimeout();
			}

			// Increment login attempts
			connection.SetLoginAttempts(connection.GetLoginAttempts() + 1);

			// Check to see if we are restricting connections to be local only
			if (site.Server.LocalOnly() && ! site.AllowRemoteAdmin() &&
				! EnterpriseDT.Net.FtpServer.Utility.LocalAddress.IsAddressLocal(
					connection.FTPConnection.ClientAddress().Address, connection.Site.Server.GetNetworkInfo().MachineIPAddresses)) 
			{
				// The mode only selects the message and the log text; both branches close the
				// connection.
				ServerMode mode = site.Server.Mode();
				
				MessageID message = MessageID.RestrictedMode;
				if (mode == ServerMode.DeveloperMode) 
				{
					message = MessageID.DeveloperMode;
					log.Warn("Developer Mode: only local connections permitted");
				}
				else 
				{
					message = MessageID.RestrictedMode;
					log.Warn("Restricted Mode: only local connections permitted");
				}

				return CreateResponse(
					CommandState.Closed, 
					FTPResponseCode.C_421_ServiceNotAvailable,
					true,
					message);
			}

			// Check to see if there are already too many connections
			if (!connection.IsLoggedIn()
				&& site.Configuration.MaxConnections > 0 
				&& site.CountActiveSessions() > site.Configuration.MaxConnections)
			{
				log.Warn("Maximum site connections exceeded - {0} allowed", null, site.Configuration.MaxConnections);
				// The check uses '>' against the active session count, so a limit of 10 rejects
				// only once more than 10 sessions are counted.
				return CreateResponse(
					CommandState.Closed, 
					FTPResponseCode.C_421_ServiceNotAvailable,
					true,
					MessageID.TooManyConnections);
			}

			// Check to see if there are too many invalid login attempts
			if (site.Configuration.MaxLoginAttempts > 0
				&& connection.GetLoginAttempts() > site.Configuration.MaxLoginAttempts)
			{
				// The attempt counter is incremented before this check. With a limit of 3, the
				// fourth USER raises it to 4, and 4 > 3 closes the connection.
				log.Warn("Exceeded maximum permitted login attempts ({0}) from {1}", null,
					site.Configuration.MaxLoginAttempts, connection.FTPConnection.ClientAddress().Address);
				return CreateResponse(
					CommandState.Closed, 
					FTPResponseCode.C_421_ServiceNotAvailable,
					true,
					MessageID.ServiceNotAvailable);
			}

			// An empty name gets a 331 reply with the placeholder "user". No account is looked up
			// and connection.User is not set.
			if (string.IsNullOrEmpty(userName)) 
			{
				log.Info("No username supplied");
				userName = "user";
				return CreateResponse(
					CommandState.AwaitPassword,
					FTPResponseCode.C_331_UserNameOKNeedPassword, 
					MessageID.PasswordRequired,
					userName);
			}

			// Both flags are kept even when the user checks fail. A rejected name therefore gets
			// the same 331 password prompt as an accepted one.
			bool passwordRequired = true;
			bool anonymous = false;

			// The name is compared in lower case, so "FTP" and "Anonymous" also count as
			// anonymous.
			if (userName.ToLower() == "ftp" || userName.ToLower() == "anonymous") 
			{
				// The anonymous path does not check site availability or the per-user connection
				// limit. It also never clears passwordRequired, so an anonymous user is always
				// asked for a password.
				anonymous = true;
				// Anonymous or guest login required?
				FtpUser user = site.UserManager.GetAnonymousUser(site);
				if (user == null)
				{
					log.Info("User {0} not found", userName);
				}
				else if (! user.Enabled) 
				{
					log.Info("User {0} disabled", userName);
				} 
				else if (connection.UserManager.IsExpired(user)) 
				{
					log.Info("User {0} expired on {1}", userName, user.ExpiryDate);
				} 
				else if (!user.FTPEnabled && ! connection.FTPConnection.IsSecured()) 
				{
					log.Info("FTP disabled for user {0}", userName);
				} 
				else if (!user.FTPSEnabled && connection.FTPConnection.IsSecured()) 
				{
					log.Info("FTPS disabled for user {0}", userName);
				} 
				else 
				{
					connection.User = user;
					connection.UserName = userName;
				}
			} 
			else 
			{
				// Look up the list of users to see if this is one of them
				FtpUser user = connection.UserManager.GetUser(site, connection, userName);
				if (user == null) 
				{
					log.Warn("User {0} not found", userName);
				} 
				else if (! user.IsAvailableToSite(connection.Site)) 
				{
					log.Warn("User {0} found but not available on site {1}", userName, connection.Site.Name);
				} 
				else if (site.Configuration.MaxConnectionsPerUser > 0  
					&& site.CountUserSessions(user.GetKey()) >= site.Configuration.MaxConnectionsPerUser) 
				{
					// Here the count uses '>=': with a limit of 2 and two sessions already counted
					// for this user, the user is not accepted.
					log.Warn("Too many connections for user {0} on site {1}", userName, connection.Site.Name);
				} 
				else if (! user.Enabled) 
				{
					log.Warn("User {0} disabled", userName);
				} 
				else if (connection.UserManager.IsExpired(user)) 
				{
					log.Warn("User {0} expired on {1}", userName, user.ExpiryDate);
				} 
				else if (!user.FTPEnabled && ! connection.FTPConnection.IsSecured()) 
				{
					log.Warn("FTP disabled for user {0}", userName);
				} 
				else if (!user.FTPSEnabled && connection.FTPConnection.IsSecured()) 
				{
					log.Warn("FTPS disabled for user {0}", userName);
				} 
				else 
				{
					connection.User = user;
					connection.UserName = userName;

					// Only a named user who passed every check can skip the password step.
					passwordRequired = connection.User.IsPasswordRequired();
					log.Debug("User {0} available - {1}password required", userName, (passwordRequired? "":"no "));
				}
			}

			// Every rejected user arrives here with passwordRequired still true and no user stored
			// on the session.
			if (passwordRequired)
			{
				// .. ask for the password
				MessageID message = anonymous ? MessageID.AnonPasswordRequired : MessageID.PasswordRequired;
				return CreateResponse(
					CommandState.AwaitPassword,
					FTPResponseCode.C_331_UserNameOKNeedPassword, 
					message, 
					userName);
			}

			// No password required 
			log.Info("User {0} logged in without password (Key={1})",
				connection.User.UserName, connection.User.GetKey());
			// Login is marked before the trigger is raised, so the trigger sees a logged-in
			// session. The attempt counter is then reset to 0 for later USER commands.
			connection.SetLoggedIn(true);
			site.Server.TriggerManager.RaiseLogIn(connection);
			connection.SetLoginAttempts(0);

			site.GetMonitor().Increment(MonitorCounter.Logins, MonitorProtocol.FTP);

			return CreateResponse(
				CommandState.AwaitCommand,
				FTPResponseCode.C_230_UserLoggedIn,
				MessageID.LoggedIn,
				userName);
		}
	}
}
