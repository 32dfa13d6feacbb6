/*
 * Holds user data for one session: the user name and default domain from construction, plus a home
 * directory, a validity flag and a group list that callers can change. RemoteEndPoint, SiteName
 * and SiteID keep no copy of their own and read through to the session on every access.
 * AuthenticatedUserInfo builds on this class to add the login credentials.
 */
using System;
using System.Collections.Generic;
using EnterpriseDT.Net.FtpServer.Core;
using System.Net;

namespace Users
{
    internal class BaseUserInfo : IUserInfo
    {
        private string userName;
        private bool isValidUserName;
        private ISession session;
        private string defaultDomain;
        private string homeDirectory;
        private List<string> groups;
        /// <summary>
        /// Session is stored without a check, so a null session makes RemoteEndPoint, SiteName and
        /// SiteID throw NullReferenceException when read.
        /// </summary>
        public BaseUserInfo(ISession session, string userName, string defaultDomain)
        {
            groups = new List<string>();
            this.session = session;
            this.userName = userName;
            this.defaultDomain = defaultDomain;
        }

        public ISession Session
        {
            get
            {
                return session;
            }
        }

        /// <summary>
        /// Read from the session on each access, so this always shows the session's current value.
        /// </summary>
        public IPEndPoint RemoteEndPoint
        {
            get
            {
                return session.RemoteEndPoint;
            }
        }

        public string DefaultDomain
        {
            get
            {
                return defaultDomain;
            }
        }

        public string UserName
        {
            get
            {
                return userName;
            }
        }

        /// <summary>
        /// Null until a caller sets it, because the constructor never assigns it.
        /// </summary>
        public string HomeDirectory
        {
            get
            {
                return homeDirectory;
            }
            set
            {
                homeDirectory = value;
            }
        }

        /// <summary>
        /// False unless it is set; the AuthenticatedUserInfo constructors set it to true.
        /// </summary>
        public bool IsValidUserName
        {
            get
            {
                return isValidUserName;
            }
            set
            {
                isValidUserName = value;
            }
        }

        public string SiteName
        {
            get
            {
                return session.SiteName;
            }
        }

        public Guid SiteID
        {
            get
            {
                return session.SiteID;
            }
        }

        /// <summary>
        /// Returns the live list, which starts empty, so callers add group names to it directly.
        /// </summary>
        public List<string> Groups
        {
            get
            {
                return groups;
            }
        }
    }

}
