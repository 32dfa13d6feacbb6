/*
 * Resolves FTP user and group accounts from the shared ConfigStore data set, wrapping each
 * matching row in a new account or group object on every call. FindUser looks for a configured
 * user by name first; if none exists and the session's account policy allows Windows users, it
 * falls back to a Windows user built from the policy's default Windows user row. CreateDomainUser
 * and CreateWindowsUser both check whether the config edition is above Standard. In Standard
 * edition, names outside the "." domain are refused and AD group filtering is dropped.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Config;
using Ftp.Users;
using WindowsUsers;


namespace App.Ftp.Users
{
	class SecurityPolicy
	{
		//Methods

		public SecurityPolicy(Server server)
		{
			this.server = server;
		}

		/// <summary>
		/// Re-fetches each User row by its ID through GetUserById, so the array holds one fresh
		/// account object per row; an empty table gives an empty array.
		/// </summary>
		public FtpUserBase[] GetUsers()
		{
			List<FtpUserBase> list = 
				new List<FtpUserBase>();

			foreach (ConfigDataSet.UserRow userRow in ConfigStore.Instance.DataSet.User)
			{
				list.Add(this.GetUserById(userRow.UserID));
			}
			return list.ToArray();
		}

		public FtpUserBase FindUser(Sites.SiteRunner session, string name)
		{
			// The name is escaped before it goes into the DataTable Select filter string, so
			// quotes in a user name don't break the expression.
			ConfigDataSet.UserRow[] userRows = 
				(ConfigDataSet.UserRow[])ConfigStore.Instance.DataSet.User.Select("UserName='"+ConfigDataSet.Escape(name)+"'");
		
			// Duplicate user names are treated as a configuration error rather than picking one.
			if(userRows.Length>1)
				throw new ConfigException("There are multiple users with the user-name, {0}.", name);

			if(userRows.Length==1)
				return this.GetUserById(userRows[0].UserID);

			// With no configured match, any name can still yield a non-null user when the policy
			// allows Windows users.
			if(session.AccountPolicy().AllowsWindowsUsers())
				return this.CreateWindowsUser(session.AccountPolicy().DefaultWindowsUserId(),  session.AccountPolicy().WindowsUserGroups(), name);

			return null;
		}

		public FtpUserBase GetUserById(Guid userID)
		{
			// An unknown ID gives null rather than an exception.
			ConfigDataSet.UserRow row = ConfigStore.Instance.DataSet.User.FindByUserID(userID);
			if(row!=null)
				return new WPxwDMJuLngx0Pu0v4k.UserAccount(this, new L9CSKXJbHJqLndFq9tG.ServerConfig(row));
			return null;
		}

		public FtpUserBase CreateDomainUser(Sites.SiteRunner session, string userName)
		{
			if(!session.AccountPolicy().AllowsWindowsUsers())
				return null;
			bool flag= ConfigStore.Instance.DataSet.ConfigEdition>ConfigDataSet.ConfigEditions.Standard;
			string domain= WindowsUserHelper.GetDomainFromUserName(userName);

			// In Standard edition only names whose domain part is "." are accepted; any other
			// domain is logged and the method returns null.
			if( flag==false&& domain!="." )
			{
				log.Info("User-name {0} is not accepted since domain users are not allowed in standard version", userName);
				return null;
			}
			return CreateWindowsUser( session.AccountPolicy().DefaultWindowsUserId(), session.AccountPolicy().WindowsUserGroups(), userName );
		}

		FtpUserBase CreateWindowsUser(Guid id, string[] groups, string name)
		{
			// Unlike GetUserById, a missing default row throws ConfigException instead of
			// returning null.
			ConfigDataSet.UserRow row = ConfigStore.Instance.DataSet.User.FindByUserID(id);

			if( row==null )
				throw new ConfigException("Default Windows user is missing: {0}", (object)id);

			string domain = WindowsUserHelper.GetDomainFromUserName(name);

			bool hasProfessionalEdition= ConfigStore.Instance.DataSet.ConfigEdition > ConfigDataSet.ConfigEditions.Standard;

			// At Standard edition or lower, the groups passed in are replaced with an empty array
			// and a warning is logged, so the Windows user is built with no groups.
			if (hasProfessionalEdition==false && groups != null && groups.Length > 0)
			{
				log.Warn("Automatic Window user filtering by AD group is not available in editions lower than Professional");
				groups = new string[] { };
			}

			return new WindowsUsers.WindowsDefaultUser(this, new L9CSKXJbHJqLndFq9tG.ServerConfig(row), groups, name, domain);
		}


		public Y2BK29Lrni83WAhac36.UserGroup FindGroup(string name)
		{
			ConfigDataSet.GroupRow[] groupRows = (ConfigDataSet.GroupRow[])ConfigStore.Instance.DataSet.Group.Select("Name='"+ConfigDataSet.Escape(name)+"'");

			// One match resolves by ID and none gives null; more than one falls through to the
			// exception below.
			if (groupRows.Length == 1)
			{
				return this.GetGroupById(groupRows[0].GroupID);
			}

			if (groupRows.Length==0)
			{
				return null;
			}

			throw new EnterpriseDT.Net.FtpServer.Config.ConfigException("There are multiple groups with the group-name, {0}.", (object)name);
		}

		public Y2BK29Lrni83WAhac36.UserGroup GetGroupById(Guid groupID)
		{
			ConfigDataSet.GroupRow row = ConfigStore.Instance.DataSet.Group.FindByGroupID(groupID);
			if (row != null)
			{
				return new Y2BK29Lrni83WAhac36.UserGroup(row);
			}
			return null;
		}

		public Y2BK29Lrni83WAhac36.UserGroup[] GetGroups()
		{
			// Rows are read by position, so the result has exactly one UserGroup per Group row, in
			// table order.
			int count = ConfigStore.Instance.DataSet.Group.Count;
			Y2BK29Lrni83WAhac36.UserGroup[] groups = new Y2BK29Lrni83WAhac36.UserGroup[count];
			for (int i = 0; i < count; i++)
			{
				ConfigDataSet.GroupRow groupRow = ConfigStore.Instance.DataSet.Group[i];
				groups[i] = new Y2BK29Lrni83WAhac36.UserGroup(groupRow);
			}
			return groups;
		}

		// Fields
		private EnterpriseDT.Net.FtpServer.Core.Server server;
		private EnterpriseDT.Util.Debug.Logger log = EnterpriseDT.Util.Debug.Logger.GetLogger("UserManager");
	}
}
