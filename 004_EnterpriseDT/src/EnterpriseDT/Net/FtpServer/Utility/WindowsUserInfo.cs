/*
 * Holds the details of a Windows user account as a plain property bag with no behaviour of its
 * own. Every field is read and written through a matching property, so a caller fills it in and
 * passes it on.
 */
using System;
using System.Net.Sockets;
using System.Security.Cryptography ;

using EnterpriseDT.Net.Ftp ;
using log4net;

namespace EnterpriseDT.Net.FtpServer.Utility
{
    /// <summary>
    /// Marked for runtime serialization, and its public settable properties and implicit
    /// parameterless constructor also suit XML serialization.
    /// </summary>
    [Serializable]
    public class WindowsUserInfo
    {
        private byte[] sid;
        /// <summary>
        /// The getter hands back the stored array itself, so changes a caller makes to it show up
        /// in this object.
        /// </summary>
        public byte[] Sid
        {
            get { return sid; }
            set { sid = value; }
        }

        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private string fullName;
        public string FullName
        {
            get { return fullName; }
            set { fullName = value; }
        }

        private string description;
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        private string homeDirectory;
        public string HomeDirectory
        {
            get { return homeDirectory; }
            set { homeDirectory = value; }
        }

        private UserFlag userFlags = 0;
        public UserFlag UserFlags
        {
            get { return userFlags; }
            set { userFlags = value; }
        }

        private int primaryGroupID = 0;
        public int PrimaryGroupID
        {
            get { return primaryGroupID; }
            set { primaryGroupID = value; }
        }

        private string primaryGroupName;
        public string PrimaryGroupName
        {
            get { return primaryGroupName; }
            set { primaryGroupName = value; }
        }

        /// <summary>
        /// If never set, this stays DateTime.MinValue.
        /// </summary>
        private DateTime lastLogin;
        public DateTime LastLogin
        {
            get { return lastLogin; }
            set { lastLogin = value; }
        }
    }
}
