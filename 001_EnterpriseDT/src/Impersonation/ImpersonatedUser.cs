/*
 * Binds an FTP user to a Windows identity so that session code can run as that identity through
 * BeginImpersonation.
 */
using System;


namespace Impersonation {
	internal class ImpersonatedUser: KPbTmZJ3l540Ks5Re4E.UserCredential {
		private System.Security.Principal.WindowsIdentity identity;

		internal ImpersonatedUser(Ftp.Users.FtpUserBase user, System.Security.Principal.WindowsIdentity identity) : base(user) {
			this.identity = identity;
		}

		internal System.Security.Principal.WindowsIdentity Identity {
			get { return identity; }
		}

		/// <summary>
		/// Impersonation starts as soon as this is called; the returned object wraps the context
		/// from WindowsIdentity.Impersonate.
		/// </summary>
		internal override IDisposable BeginImpersonation() {
			return new ah.ImpersonationContext(identity.Impersonate());
		}
	}
}
