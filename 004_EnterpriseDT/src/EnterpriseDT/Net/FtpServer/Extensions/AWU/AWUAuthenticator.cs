using System;
using System.Collections.Generic;
using EnterpriseDT.Util;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Util.License;
using System.Security.Principal;
using System.Threading;
using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Net.FtpServer.Core;
using WindowsUsers;

namespace EnterpriseDT.Net.FtpServer.Extensions.AWU
{
	/// <summary>
	/// Authenticator for Active Windows User.
	/// </summary>
	/// <remarks>
	/// <para>This extension enables users from remote domains to be authenticated based on their current "Active Windows User" account. For example, any user, regardless of domain, may use their standard Windows login to log in to the FTP server.</para>
	/// </remarks>
	public class AWUAuthenticator : FtpServer.Core.Authenticator
	{
		public AWUAuthenticator()
		{
			//Initialise log
			LOG = Logger.GetLogger("AWUAuthenticator");
			_userGroups = new List<string>();
		}

		public override void Initialize(IAuthInitInfo info)
		{
			base.Initialize(info);
			if (info.Configuration != null && info.Configuration.Trim() != "")
			{
				// If the configuration includes members, we need the Professional edition (or above)
				Edition licenceEdition = ((AuthInitInfo)info).GetEdition();
				// Below Professional the group list stays empty, so any Windows user passes the
				// group check.
				if (licenceEdition < Edition.Professional)
				{
					LOG.Warn("Automatic Window user filtering by AD group is not available in editions lower than Professional");
				}
				else
				{
					_userGroups.Clear();
					// Groups are separated by semicolons, with blanks and surrounding spaces
					// dropped: " Admins ; ;Sales" gives Admins and Sales.
					foreach (string group in info.Configuration.Split(';'))
					{
						if (group.Trim().Length > 0) _userGroups.Add(group.Trim());
					}
				}
			}
		}

		public override void CheckUserName(IUserInfo userInfo)
		{
			LOG.Debug("AWUAuthenticator.CheckUserName: user={0}", userInfo.UserName);

			// Authenticate relies on windowsUser and domain, so CheckUserName must run first.
			windowsUser = userInfo.UserName;
			domain = WindowsUserHelper.GetDomainFromUserName(windowsUser);

			// Let's see if we should interfere with the login process
			Edition licenceEdition = ((SessionContracts.ISessionContext)userInfo.Session).Site.Server.Config.ConfigEdition;
			bool professional = licenceEdition >= Edition.Professional;
			// The default domain is only applied in Professional or above, e.g. "alice" with
			// default CORP becomes CORP\alice. Otherwise a name without a domain is a local login
			// with domain ".".
			if (professional && (domain == null) && !string.IsNullOrEmpty(userInfo.DefaultDomain))
			{
				// Domain not specified in username, use default
				domain = userInfo.DefaultDomain;
				windowsUser = domain + @"\" + windowsUser;
			}
			else if (domain == null)
			{
				// Local login
				domain = ".";
			}

			userInfo.IsValidUserName = true;
		}

		public override void Authenticate(IAuthenticationInfo authInfo)
		{
			if (authInfo.AuthenticationMethod == AuthenticationMethod.Password)
			{
				logonInfo = Impersonation.WindowsImpersonator.GetWindowsIdentity(domain, WindowsUserHelper.GetWindowsUsername(windowsUser), authInfo.Password);
				authInfo.IsValidUserName = true;
				if (_userGroups == null || _userGroups.Count == 0)
				{
					authInfo.IsCorrectPassword = true;
				}
				else
				{
					// Check member conditions
					bool allowed = false;
					string useGroup;
					// Thread.CurrentPrincipal is tested for membership, so the loop must run
					// inside the scope returned by Activate.
					using (Activate())
					{
						if(LOG.DebugEnabled) LOG.Debug("Checking if current principal, {0}, is a member of one of the group(s): {1}",
							Thread.CurrentPrincipal.Identity.Name, CommaSeparatedList.ToString(_userGroups));
						foreach (string group in _userGroups)
						{
							useGroup = group;
							// An unqualified group gets a prefix. Local logins get BUILTIN for
							// built-in role names and the machine name for other groups. Domain
							// logins get the user's domain, so "Sales" for domain CORP becomes
							// CORP\Sales.
							if (!group.Contains(@"\"))
							{
								if (domain == null || domain == ".")
								{
									if (IsBuiltinGroup(group))
									{
										useGroup = @"BUILTIN\" + group;
									}
									else
									{
										useGroup = Environment.MachineName + @"\" + group;
									}
								}
								else
								{
									useGroup = domain + @"\" + group;
								}
							}

							LOG.Debug("Checking group {0}", useGroup);

							if(Thread.CurrentPrincipal.IsInRole(useGroup))
							{
								LOG.Debug("User {0} is a member of allowed AD group {1}", windowsUser, useGroup);
								allowed = true;
								// Membership of any one listed group is enough.
								break;
							}
						}
						if (!allowed)
						{
							LOG.Error("User {0} is not a member of an AD group that is permitted to log in as an automatic Windows user", null, windowsUser);
						}
						authInfo.IsCorrectPassword = allowed;
					}
				}
			}
			else
			{
				VerifyPublicKey(authInfo);
				authInfo.IsValidKey = true;
			}
		}

		public override IDisposable Activate()
		{
			// Impersonates the identity obtained by the name/password logon in Authenticate.
			return logonInfo.Impersonate();
		}

		private bool IsBuiltinGroup(string name)
		{
			foreach (string builtin in Enum.GetNames(typeof (WindowsBuiltInRole)))
			{
				// Matches either the WindowsBuiltInRole name or its pretty form.
				if (name == builtin || name == PrettyName.GetPrettyName(builtin))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A list of names of AD groups to which a Windows user must belong in order to log in as an Automatic Windows User. If this list is empty, all
		/// Windows users are allowed to log in.
		/// </summary>
		private List<string> _userGroups;

		private Logger LOG;
		private string windowsUser;
		private string domain;
		private WindowsIdentity logonInfo;
	}
}
