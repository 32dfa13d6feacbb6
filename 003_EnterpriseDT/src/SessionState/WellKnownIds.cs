namespace SessionState
{
	using System;
	using EnterpriseDT.Net.FtpServer.Core;

	/// <summary>
	/// IDs of the configuration's built-in rows (config/config.sql) that the manager's screens
	/// look up.
	/// </summary>
	internal static class WellKnownIds
	{
		private static readonly Guid EmailTriggerPlugIn = new Guid("a3b2c1d0-0000-4000-8000-000000000505");
		private static readonly Guid AuditTriggerPlugIn = new Guid("a3b2c1d0-0000-4000-8000-000000000506");

		/// <summary>The e-mail trigger plug-in, whose configuration holds the SMTP settings and
		/// the notifications.</summary>
		internal static Guid GetTriggerPlugInId()
		{
			return EmailTriggerPlugIn;
		}

		/// <summary>The audit trigger plug-in, whose configuration holds the audit settings.</summary>
		internal static Guid GetAuditTriggerPlugInId()
		{
			return AuditTriggerPlugIn;
		}

		/// <summary>The built-in Users group new users join.</summary>
		internal static Guid GetBuiltInUsersGroupID()
		{
			return SystemGuids.UsersGroup;
		}

		/// <summary>The owner of a new folder: the administrator.</summary>
		internal static Guid GetDefaultOwnerID()
		{
			return SystemGuids.AdminUser;
		}

		/// <summary>The group of a new folder: the built-in Users group.</summary>
		internal static Guid GetDefaultGroupID()
		{
			return SystemGuids.UsersGroup;
		}
	}
}
