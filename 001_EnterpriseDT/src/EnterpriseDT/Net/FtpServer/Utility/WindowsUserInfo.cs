using System;
using System.DirectoryServices;
using System.Reflection;
using System.Security.Principal;
using EnterpriseDT.Net.FtpServer;

namespace EnterpriseDT.Net.FtpServer.Utility
{
	/// <summary>
	/// Lookup information about windows user
	/// </summary>
	[Serializable]
	[Obfuscation(Exclude = true)]
	public class WindowsUserInfo
	{
		/// <summary>
		/// Serializable writes these private fields by name, so renaming, retyping or removing one
		/// changes the serialized form and breaks reading older data.
		/// </summary>
		private byte[] sid;
		private string name;
		private string fullName;
		private string description;
		private string homeDirectory;
		private string primaryGroupName;
		private UserFlag userFlags;
		private int maxStorage;
		private int badPasswordAttempts;
		private int primaryGroupID;
		private int minPasswordLength;
		private int maxPasswordAge;
		private int maxBadPasswordsAllowed;
		/// <summary>
		/// Stays DateTime.MinValue until set, so an unset last login reads as that value rather
		/// than as missing.
		/// </summary>
		private DateTime lastLogin;
		/// <summary>
		/// SID of the user
		/// </summary>
		public byte[] Sid
		{
			// The array itself is returned and stored, not copied, so a caller changing its bytes
			// changes this object too.
			get { return sid; }
			set { sid = value; }
		}

		/// <summary>
		/// Gets or sets the name of the user.
		/// </summary>
		/// <value>The name.</value>
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// Gets or sets the name of the full.
		/// </summary>
		/// <value>The name of the full.</value>
		public string FullName
		{
			get { return fullName; }
			set { fullName = value; }
		}

		/// <summary>
		/// Gets or sets the description.
		/// </summary>
		/// <value>The description.</value>
		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		/// <summary>
		/// Gets or sets the home directory.
		/// </summary>
		/// <value>The home directory.</value>
		public string HomeDirectory
		{
			get { return homeDirectory; }
			set { homeDirectory = value; }
		}

		/// <summary>
		/// Gets or sets the user flags.
		/// </summary>
		/// <value>The user flags.</value>
		public UserFlag UserFlags
		{
			get { return userFlags; }
			set { userFlags = value; }
		}

		/// <summary>
		/// Gets or sets the primary group ID.
		/// </summary>
		/// <value>The primary group ID.</value>
		public int PrimaryGroupID
		{
			get { return primaryGroupID; }
			set { primaryGroupID = value; }
		}

		/// <summary>
		/// Gets or sets the name of the primary group.
		/// </summary>
		/// <value>The name of the primary group.</value>
		public string PrimaryGroupName
		{
			get { return primaryGroupName; }
			set { primaryGroupName = value; }
		}

		/// <summary>
		/// Gets or sets the last login.
		/// </summary>
		/// <value>The last login.</value>
		public DateTime LastLogin
		{
			get { return lastLogin; }
			set { lastLogin = value; }
		}
	}
}
