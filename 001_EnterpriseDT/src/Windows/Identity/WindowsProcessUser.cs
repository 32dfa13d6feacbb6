/*
 * Keeps the process identity, captured when EnsureInstance first runs, as a singleton so code can
 * switch back to it; GetInstance returns null until EnsureInstance has run.
 */
using System;
using System.Security.Principal;
using EnterpriseDT.Net.FtpServer.Core;

namespace Windows.Identity {
	
	/// <summary>
	/// Impersonator class 
	/// </summary>
	internal class WindowsProcessUser {
		
		private static WindowsProcessUser instance;
		
		private WindowsIdentity processIdentity;
		private EnterpriseDT.Util.Debug.Logger log = EnterpriseDT.Util.Debug.Logger.GetLogger("WindowsUser");

		private WindowsProcessUser() {
			try {
				processIdentity = WindowsIdentity.GetCurrent();
			}
			catch(Exception e) {
				// Failure is only logged, leaving processIdentity null.
				log.Error("Cannot get process user", e);
			}
		}

		public static void EnsureInstance() {
			
			if(instance == null)
				instance = new WindowsProcessUser();
		}

		public static WindowsProcessUser GetInstance()
		{
			return instance;
		}

		public IDisposable Impersonate() {

			// Already running as the process user returns a no-op disposable, so callers can
			// always use a using block.
			if(WindowsIdentity.GetCurrent().User.Equals(processIdentity.User))
				return new NullImpersonation();
								
			return processIdentity.Impersonate();
		}


		private class NullImpersonation : IDisposable {
			
			public NullImpersonation() {
			}

			public void Dispose() {
				
			}

		}
	}
}
