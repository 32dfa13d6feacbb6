/*
 * Represents a Windows user who is logged in automatically, identified by a user name and a
 * domain. Login can be limited to a list of Active Directory groups. Authentication first runs the
 * base user check. Then, if groups are configured, the user must belong to at least one of them
 * before the credential is returned. Each successful group match is logged with the group name.
 */
using System.Data.SqlClient;
using System.Net.Sockets;
using System.Security.Principal;

using EnterpriseDT.Net.Ssh;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using EnterpriseDT.Util;
using EnterpriseDT.Util.Debug;

using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Net.FtpServer.FileSystem.Adapters;
using EnterpriseDT.Net.Ssh.Tallelio.SSH;
using System.Runtime.CompilerServices;


namespace WindowsUsers {
	internal class WindowsDefaultUser: Ftp.Users.FtpUserBase {
		#region Data Members

		private string userIdentity;
		private string[] allowedAdGroups;
		private string domain;

		private Logger debug = Logger.GetLogger("DefaultWindowsUser");

		#endregion Data Members


		#region Constructors

		/// <summary>
		/// allowedAdGroups may be null or empty, and in that case Authenticate applies no group
		/// restriction.
		/// </summary>
		public WindowsDefaultUser(ConEwRJUcUyRC4357cu.SecurityPolicy userManager, L9CSKXJbHJqLndFq9tG.ServerConfig config, string[] allowedAdGroups, string userName, string domain)
			: base(userManager, config) {

			this.userIdentity = userName;
			this.domain = domain;
			this.allowedAdGroups = allowedAdGroups;
		}

		#endregion Constructors


		#region Properties & Accessors

		public override string UserID {
			// Joins UniqueId and the user name with no separator between them.
			get { return UniqueId + UserName; }
		}

		public override string UserName {
			get { return userIdentity; }
		}

		#endregion Properties & Accessors


		#region Internal Methods

		public override KPbTmZJ3l540Ks5Re4E.UserCredential Authenticate(string password) {
			// The base check runs first, so its failure is raised before any group lookup.
			KPbTmZJ3l540Ks5Re4E.UserCredential credential = base.Authenticate(password);
			if (allowedAdGroups != null && allowedAdGroups.Length > 0) {
				// The helper returns a matched group name, or null when none matches. Null turns
				// into an AuthenticationException even though the base check passed.
				string matchedGroup = WindowsUsers.WindowsUserHelper.IsUserInGroups(userIdentity, allowedAdGroups, domain);
				if (matchedGroup == null) {
					throw new EnterpriseDT.Net.FtpServer.Core.AuthenticationException("User {0} is not a member of an AD group that is permitted to log in as an automatic Windows user", userIdentity);
				} else {
					debug.Debug("User {0} is a member of allowed AD group {1}", userIdentity, matchedGroup);
				}
			}
			return credential;
		}

		#endregion Internal Methods
	}
}
