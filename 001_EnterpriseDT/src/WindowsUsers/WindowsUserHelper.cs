using System;
using System.Collections.Generic;
using System.Security.Principal;
using EnterpriseDT.Util.Debug;
using System.DirectoryServices;
using System.Net.Sockets;
using EnterpriseDT.Net.FtpServer.Utility;
using AdsPaths;
using LdapUtilities;
namespace WindowsUsers
{
	/// <summary>
	/// Utility methods relating to Windows Users
	/// </summary>
	internal class WindowsUserHelper
	{
		private static readonly Logger logger = Logger.GetLogger("WindowsUserTools");

        /// <summary>Retrieves information for a specific Windows user</summary>
        /// <param name="username">The username</param>
        /// <returns></returns>
		public static WindowsUserInfo FindLocalUser(string username)
		{
			// These characters are rejected before any directory work is done, so the name is
			// never embedded in a path containing them.
			if (username.IndexOfAny("\"/\\[]:;|=,+*?<>".ToCharArray()) >= 0)
				throw new System.ArgumentException("Invalid Windows user-name: " + username);

			ADsPath machinePath= new ADsPath(System.Environment.MachineName);

			using (DirectoryEntry machineDirectory = new DirectoryEntry(string.Format("WinNT://{0}/{1}", machinePath.GetServer(), machinePath.GetLeafPathPortion())))
				foreach (DirectoryEntry user in machineDirectory.Children)
				{
					// Each child entry is disposed even when a required property is missing and
					// the exception propagates.
					try
					{
						if (user.SchemaClassName == "User") // ignore groups
						{
						// only return active windows user accounts
							
							UserFlag userFlags = (UserFlag) GetWindowsUserProperty("UserFlags", user, true);	

							string foundUsername = (string) GetWindowsUserProperty("Name", user, true);

							// Only an enabled normal account with an exactly matching,
							// case-sensitive name is returned. Bit 2 of UserFlags must be clear,
							// as the test on the complement shows.
							if (username == foundUsername && 
								((userFlags & UserFlag.NormalAccount) == UserFlag.NormalAccount) && // is a user account
								((~(int)userFlags & 2) == 2)) // not disabled:
							{
								WindowsUserInfo userInfo = new WindowsUserInfo();
								userInfo.UserFlags = userFlags;
							
								// objectSid is required, so an account without it aborts the whole
								// lookup with an ArgumentException.
								userInfo.Sid = (byte[]) GetWindowsUserProperty("objectSid", user, true);
							
								SetWindowsUserProperty("Name", userInfo, user,true);
								SetWindowsUserProperty("FullName", userInfo, user, false);
								SetWindowsUserProperty("Description", userInfo, user, false);
								SetWindowsUserProperty("HomeDirectory", userInfo, user, false);
								SetWindowsUserProperty("LastLogin", userInfo, user, false);
								SetWindowsUserProperty("PrimaryGroupID", userInfo, user, false);
								return userInfo;
							}
						}
					}
					finally
					{
						user.Dispose();

					}
				}
			return null;
		}


		/// <summary>Retrieves information for a specific domain Windows user</summary>
		/// <param name="domain">The domain containing the user</param>
        /// <param name="username">The username</param>
		/// <returns></returns>
		public static WindowsUserInfo FindDomainUser(string domain, string username)
		{
			using (DirectoryEntry domainDirectory = new DirectoryEntry(string.Format("LDAP://{0}", domain)))
			{
				DirectorySearcher searcher = new DirectorySearcher(domainDirectory);
				searcher.SearchScope = SearchScope.Subtree;
				// A page size is set so that more results than the server's per-query limit can be
				// returned in pages.
				searcher.PageSize = 500;
				searcher.ReferralChasing = ReferralChasingOption.All;

				searcher.PropertiesToLoad.AddRange(new string[] {"Name","FullName","Description","HomeDirectory","LastLogin"});

				// Backslash is escaped first so the backslashes added by the later replacements
				// are not escaped again. For example, "a*b" becomes "a\2ab".
				string escapedAccountName = username.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");

				searcher.Filter = string.Format("(&(ObjectClass=user)(objectCategory=person)(Name={0}))",escapedAccountName);

				SearchResult result = searcher.FindOne();

				if (result != null)
				{
					DirectoryEntry user = result.GetDirectoryEntry();
					try 
					{
						WindowsUserInfo userInfo = new WindowsUserInfo();
						userInfo.Sid = (byte[]) GetWindowsUserProperty("objectSid", user, true);

						SetWindowsUserProperty("sAMAccountName", "Name",userInfo, user,true);
						SetWindowsUserProperty("FullName", userInfo, user, false);
						SetWindowsUserProperty("Description", userInfo, user, false);
						SetWindowsUserProperty("HomeDirectory", userInfo, user, false);
						SetWindowsUserProperty("LastLogin", userInfo, user, false);
						return userInfo;

					} 
					finally 
					{
						user.Close();
					}
				}
			}
			return null;
		}

        /// <summary>Retrieves all local users</summary>
		/// <returns></returns>
		public static WindowsUserInfo[] GetLocalUsers()
		{
			logger.Info("Retrieving local machine users");
			List<WindowsUserInfo> users = new List<WindowsUserInfo>();
			Dictionary<int, string> groups = new Dictionary<int, string>();
			// This map is not read further in this method.
			groups[513] = "Domain Users";

			ADsPath machinePath = new ADsPath(System.Environment.MachineName);

			using (DirectoryEntry machineDirectory = new DirectoryEntry(string.Format("WinNT://{0}/{1}", machinePath.GetServer(), machinePath.GetLeafPathPortion())))
				foreach (DirectoryEntry user in machineDirectory.Children)
				{
					try
					{
						if (user.SchemaClassName == "User") // ignore groups
						{
							UserFlag userFlags = (UserFlag) GetWindowsUserProperty("UserFlags", user, true);						
							// only return normal user accounts
							if (((userFlags & UserFlag.NormalAccount) == UserFlag.NormalAccount) && // is a user account
								((~(int)userFlags & 2) == 2)) // not disabled
							{
								WindowsUserInfo userInfo = new WindowsUserInfo();
								userInfo.UserFlags = userFlags;						
								userInfo.Sid = (byte[]) GetWindowsUserProperty("objectSid", user, true);						
								SetWindowsUserProperty("Name", userInfo, user,true);
								SetWindowsUserProperty("FullName", userInfo, user, false);
								SetWindowsUserProperty("Description", userInfo, user, false);
								SetWindowsUserProperty("HomeDirectory", userInfo, user, false);
								SetWindowsUserProperty("LastLogin", userInfo, user, false);
								SetWindowsUserProperty("PrimaryGroupID", userInfo, user, false);
								users.Add(userInfo);
							}
						}
					}
					finally
					{
						user.Dispose();
					}
				}
			return users.ToArray();
		}

        /// <summary>Retrieves all users from the specified domain</summary>
		/// <param name="domain">The target domain</param>
		/// <param name="extraFilter">An optional additional filter string</param>
		/// <param name="maxItems">The maximum number of items to return, 0 or less means all results</param>
		/// <returns>A collection of domain users that match the specified criteria</returns>
		public static WindowsUserInfo[] ListDomainUsers(string domain, string extraFilter, int maxItems)
		{
			logger.Info("Querying domain " + domain + " for users");
			using (DirectoryEntry domainDirectory = new DirectoryEntry(string.Format("LDAP://{0}", domain)))
			{
				DirectorySearcher searcher = new DirectorySearcher(domainDirectory);
				searcher.SearchScope = SearchScope.Subtree;
				searcher.PageSize = 500;
				// A zero or negative maxItems leaves SizeLimit at the default, so all results are
				// returned.
				if (maxItems > 0)
					searcher.SizeLimit = maxItems;		

				searcher.ReferralChasing = ReferralChasingOption.All;

				searcher.PropertiesToLoad.AddRange(new string[] {"sAMAccountName","displayName","description"});

				string filter = "";
				if (extraFilter != null)
				{
					extraFilter = LDAPUtils.EscapeFilter(extraFilter, "\"/\\[]:;|=,+^?<>");
					// The escaped filter is cut to at most 104 characters, after escaping.
					if (extraFilter.Length > 104)
						extraFilter = extraFilter.Substring(0, 104);
					//escape any open or close parathenesis - make sure it works if it has already been escaped
					extraFilter = extraFilter.Replace("(", "@((").Replace(")", "@))");
					// The value is placed in a sAMAccountName clause, so it narrows the user
					// filter. A null extraFilter leaves the filter empty and matches every person
					// user.
					filter = String.Format("(sAMAccountName={0})", extraFilter);
				}
				searcher.Filter = String.Format("(&(ObjectClass=user)(objectCategory=person){0})",filter);

				
				int totalRetrieved = 0;
				int countSinceLastNotification = 0;
				List<WindowsUserInfo> users = new List<WindowsUserInfo>();

				foreach (SearchResult result in searcher.FindAll())
				{					
					totalRetrieved ++;
					countSinceLastNotification++;
					using (DirectoryEntry user = result.GetDirectoryEntry())
					{
						try 
						{
							WindowsUserInfo userInfo = new WindowsUserInfo();
							userInfo.Sid = (byte[]) GetWindowsUserProperty("objectSid", user, true);
							
							SetWindowsUserProperty("sAMAccountName", "Name",userInfo, user,true);
							SetWindowsUserProperty("displayName", "FullName", userInfo, user, false);
							SetWindowsUserProperty("description", "Description",userInfo, user, false);
							//qualify the name with the domain
							userInfo.Name = domain + "\\" + userInfo.Name;		
						
							users.Add(userInfo);
						} 
						finally 
						{
							user.Close();
						}
					}

					// Progress is logged once for every 500 results retrieved.
					if (countSinceLastNotification == 500)
					{
						logger.Debug("Retrieved " + totalRetrieved + " users");
						countSinceLastNotification = 0;
					}
				}
				return users.ToArray();
			}
		}


		/// <summary>Retrieves a Windows User property value from the specified directory entry whose
		/// name matches the supplied property name</summary>
		/// <param name="name">The property name</param>
		/// <param name="user">The user directory entry</param>
        /// <param name="required">When true, missing properties cause an exception to be thrown, otherwise they are ignored</param>
		/// <returns></returns>
		private static object GetWindowsUserProperty(string name, DirectoryEntry user, bool required)
		{
			// Present-but-empty properties return null even when required. Absent required
			// properties throw.
			if (user.Properties.Contains(name))
			{
				if (user.Properties[name].Count > 0)
					try
					{
						return user.Properties[name][0];
					}
					catch(Exception e)
					{
						// If a non-required read fails, the error is dropped and null is returned.
						if (required) 
							throw new System.ArgumentException("Error accessing Windows user property", name, e);
					}
			}
			else
				if (required)
					throw new System.ArgumentException("Windows user property does not exist", name);
			return null;
		}

		/// <summary>Sets a user information property</summary>
		/// <param name="propertyName">The name of the directory entry property</param>
		/// <param name="userInfo">The user information object to be set with the property named</param>
		/// <param name="userEntry">The directory entry containing the property</param>
        /// <param name="required">When true, missing properties cause an exception to be thrown, otherwise they are ignored</param>
		private static void SetWindowsUserProperty(string propertyName, WindowsUserInfo userInfo, DirectoryEntry userEntry, bool required)
		{		
			SetWindowsUserProperty(propertyName, propertyName, userInfo, userEntry, required);
		}


		/// <summary>Sets a user information property</summary>
		/// <param name="userProperty">The name of the directory entry property</param>
		/// <param name="userInfoProperty">The name of the user information property</param>
		/// <param name="userInfo">The user information object to be set with the property named</param>
		/// <param name="userEntry">The directory entry containing the property</param>
        /// <param name="required">When true, missing properties cause an exception to be thrown, otherwise they are ignored</param> 
		private static void SetWindowsUserProperty(string userProperty, string userInfoProperty, WindowsUserInfo userInfo, DirectoryEntry userEntry, bool required)
		{		
			try
			{
				object value = GetWindowsUserProperty(userProperty, userEntry, required);

				// The property is set by reflection. The userInfo property name must exist on
				// WindowsUserInfo, or the call throws, and the exception is logged and rethrown.
				userInfo.GetType().GetProperty(userInfoProperty).SetValue(userInfo, value, new object[]{});
			}
			catch(Exception e)
			{
				logger.Error("SetWindowsUserProperty({0},{1}) failed", e, userProperty, userInfoProperty);
				throw;
			}				
		}

		/// <summary>
		/// Take in username Windows\Username, Domain\Username, User@Domain, or Username. 
		/// Given the Windows username, search all the users in the supplied groups or domain. If 
		/// the user was found in one of the supplied groups, return the group name, otherwise
		/// return null. 
		/// </summary>
		/// <param name="username"></param>
		/// <param name="groups"></param>
		/// <param name="domain"></param>
		/// <returns></returns>
		public static string IsUserInGroups(string username, string[] groups, string domain)
		{
			// Only the part after the last backslash is kept, e.g. "DOM\bob" becomes "bob". A
			// trailing backslash leaves the name unchanged. A "user@domain" form is passed through
			// as is.
			if (username.Contains("\\") && username.LastIndexOf("\\") < (username.Length -1))
            {
				username = username.Substring(username.LastIndexOf("\\")+1);
			}			
			// local or domain
			if (domain == null || domain.Trim() == "" || domain.Trim() == ".")
			{
				return GetLocalGroup(username, groups);
			}
			
			return GetDomainGroup(username, groups, domain);
		}

		/// <summary>
		/// <para>Checks the supplied groups to see if any of them have the provided user as a member</para>
		/// <para>Must access group on local computer</para>
		/// </summary>
		/// <param name="username">Windows User</param>
		/// <param name="groups">Windows Groups</param>
		/// <returns></returns>
		private static string GetLocalGroup(string username, string[] groups)
		{
			foreach(string group in groups)
			{
				string localGroupPath = string.Format("WinNT://./{0},group", group);
				try
				{
					using(DirectoryEntry entry = new DirectoryEntry(localGroupPath))
					{
						foreach(object member in (System.Collections.IEnumerable)entry.Invoke("Members", null))
						{
							using(DirectoryEntry de = new DirectoryEntry(member))
							{
								// A member path ends in its account name after the last slash,
								// e.g. ".../DOM/bob" gives "bob". Domain and local members with
								// the same name therefore compare equal, and the comparison is
								// case-sensitive.
								int idx = de.Path.LastIndexOf('/');
								string name = de.Path.Substring(idx + 1);
								if (name == username)
								{
									return group;
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					logger.Error("Error while checking for membership of local group {0}", ex, group);
				}
			}
			return null;
		}
		/// <summary>
		/// <para>Checks the supplied groups to see if any of them have the provided user as a member</para>
		/// <para>Doesn't need to access group on local computer, uses the token groups
		/// of the user to get Groups that the user is a member of</para>
		/// </summary>
		/// <param name="username">Windows User</param>
		/// <param name="groups">Windows Groups</param>
		/// <param name="domain">The domain containing the user</param>
		/// <returns></returns>
		private static string GetDomainGroup(string username, string[] groups, string domain)
		{	
			// Bind to the users with a particular LoginName.  
			using (DirectoryEntry entry = new DirectoryEntry("LDAP://" + domain))
			{			

				DirectorySearcher mySearcher = new DirectorySearcher(entry);

				//filter the results by login name
				mySearcher.SearchScope = SearchScope.Subtree;
				string escapedUsername = username.Replace("\\", "\\5c").Replace("*", "\\2a").Replace("(", "\\28").Replace(")", "\\29").Replace("\0", "\\00");
				mySearcher.Filter = String.Format("(SAMAccountName={0})",escapedUsername);

				SearchResult result = mySearcher.FindOne();
				if (result == null)
					return null;

				using ( DirectoryEntry user = result.GetDirectoryEntry() )
				{
					// tokenGroups is a constructed attribute, so it is loaded explicitly into the
					// cache before it is read.
					user.RefreshCache(new string[]{"tokenGroups"});
					user.Invoke("GetInfoEx", new object[]{new object[] {"tokenGroups"},0});

					PropertyValueCollection pvc = user.Properties["tokenGroups"];
					// tokenGroups holds the SIDs of every group the user belongs to, directly or
					// through nesting. The cast assumes the value is an object array of byte
					// arrays, which is the multi-valued form; a user with a single group would not
					// yield that shape.
					foreach (byte[] sid in (object[])pvc.Value)
					{											
						// SIDs shorter than 28 bytes are skipped, so only SIDs of at least 28
						// bytes are bound as groups.
						if(sid.Length >= 28) 
						{									
							// The SID is bound as contiguous hex with no dashes, e.g. bytes 01-05
							// become "0105" inside <SID=...>.
							string hexSid = BitConverter.ToString(sid).Replace("-", "");
							//using a sid bind to the group where group name is property
							using(DirectoryEntry group = new DirectoryEntry(String.Format("LDAP://{0}/<SID={1}>", domain, hexSid)))
							{
								group.RefreshCache(new string[]{"Name"});						
								// Matching against the requested groups is exact and
								// case-sensitive, and the first configured group that matches is
								// returned.
								string groupName = group.Properties["Name"].Value.ToString();
								foreach(string searchGroup in groups)
								{							
									if(groupName == searchGroup)
										return searchGroup;
								}
							}
						}
					}
				}				
			}
			return null;
		}
	
		/// <summary>Take in username Windows\Username, Domain\Username, User@Domain, or Username and
		/// split to retrieve the domain if one has been supplied</summary>
		/// <param name="username"></param>
		/// <returns></returns>
		public static string GetDomainFromUserName(string username)
		{
			//check the longer format
			int slashPos = username.IndexOf('\\');
			if (slashPos >= 0)
			{
				string domain = username.Substring(0, slashPos);
				// Returns "." for an empty prefix or one equal to this process's domain
				// (case-insensitive), so such users are treated as local, e.g. "\bob" gives ".".
				if (domain.Trim() == "" || domain.ToUpper() == System.Environment.UserDomainName.ToUpper())
					return ".";
				return domain;
			}
			else
				return ".";
		}

		/// <summary>Take in username Windows\Username, Domain\Username, User@Domain, or Username and
		/// split to retrieve the plain username</summary>
		/// <param name="username"></param>
		/// <returns></returns>
		public static string GetWindowsUsername(string username)
		{
			//check the longer format
			int slashPos = username.IndexOf('\\');
			if (slashPos >= 0)
			{
				// Everything after the first backslash is returned. A name without a backslash,
				// including "user@domain", is returned unchanged.
				return username.Substring(slashPos + 1);
			}
			else
				return username;
		}
	}
}
