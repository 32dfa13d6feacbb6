using System;

namespace EnterpriseDT.Net.FtpServer.Admin {
	/// <summary>
	/// Holds one session's details; each property reads or writes its backing field with no checks,
	/// so null strings and zero ports pass through unchanged.
	/// </summary>
	[Serializable]
	[System.Reflection.Obfuscation(Exclude=true)]
	public class SessionInfo {
		
		public SessionInfo() {
		}
		private int sessionID;
		private Guid siteID;
		/// <summary>
		/// Connect and login times are set independently; an unset one stays DateTime.MinValue.
		/// </summary>
		private DateTime connectTime;
		private DateTime loginTime;
		private string userName;
		private string siteName;
		private int localPort;
		private string remoteAddress;
		private int remotePort;
		private string protocol;
		private bool isAdminConnection;

		public DateTime ConnectTime {
			get { return connectTime; }
			set { connectTime = value; }
		}

		public DateTime LoginTime {
			get { return loginTime; }
			set { loginTime = value; }
		}


		public string SiteName {
			get { return siteName; }
			set { siteName = value; }
		}

		public Guid SiteID {
			get { return siteID; }
			set { siteID = value; }
		}

		public string UserName {
			get { return userName; }
			set { userName = value; }
		}

		public int SessionID {
			get { return sessionID; }
			set { sessionID = value; }
		}

		public int LocalPort {
			get { return localPort; }
			set { localPort = value; }
		}

		public string RemoteAddress {
			get { return remoteAddress; }
			set { remoteAddress = value; }
		}

		public int RemotePort {
			get { return remotePort; }
			set { remotePort = value; }
		}

		public string Protocol {
			get { return protocol; }
			set { protocol = value; }
		}

		public bool IsAdminConnection {
			get { return isAdminConnection; }
			set { isAdminConnection = value; }
		}
	}

	/// <summary>
	/// Keeps separate allow and deny sets for one name; a permission can sit in both, and neither
	/// overrides the other here.
	/// </summary>
	[Serializable]
	public class WindowsEffectivePermissions {
		public WindowsEffectivePermissions(string name) {
			this.name = name;
		}
		private string name;
		public string Name { get { return name; } }

		public enum PermissionType {FullControl, Modify, ReadAndExecute, ListDirectory, Read, Write}
		/// <summary>
		/// The lists store boxed enum values; Contains compares them by value, so later lookups
		/// match.
		/// </summary>
		private System.Collections.ArrayList allow = new System.Collections.ArrayList();
		private System.Collections.ArrayList deny = new System.Collections.ArrayList();
		/// <summary>
		/// Adding the same permission twice stores it twice; GetAllow still returns true, and no
		/// entries are ever removed.
		/// </summary>
		public void SetAllow(PermissionType perm) { allow.Add(perm); }
		public bool GetAllow(PermissionType perm) { return allow.Contains(perm); }
		/// <summary>
		/// Works like SetAllow, on the deny list.
		/// </summary>
		public void SetDeny(PermissionType perm) { deny.Add(perm); }
		public bool GetDeny(PermissionType perm) { return deny.Contains(perm); }
	}
}
