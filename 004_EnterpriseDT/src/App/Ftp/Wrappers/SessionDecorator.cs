using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.SqlClient;
using log4net;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.FileSystem;
using D9fXFrrmDBV4GULROPg;
using JuuBjVpdhw2piIPfM9;
using MHVW4Qr4VlH84JqrhDk;
using V52rFhrBIkVOIr7pIHj;
using WgFbjOrhOOVePSCqHGg;
using eHb6mcrGw1HkZhAhIGW;
using jDaYcRtS7OFn5Ps0t4x;
using u21hQvO6uM7E9SN5jhk;
using xum50K0LoahGWD1t47V;

namespace App.Ftp.Wrappers
{
	///  <summary>
	/// Represents a dedicated connection with a client. Allows querying and manipulation of the server's state and state of the client connection.
	///  </summary>
/// <threadsafety static="true" instance="false"/>	
	internal class SessionDecorator : ISession, ISessionExtras, IPlugInProvider, IObjectProvider
	{	    
        /// <summary>
        /// Every member below forwards to this session, so the wrapper holds no copy of its state;
        /// reads always reflect the live connection.
        /// </summary>
        private ClientSession m_session;
        /// <summary>
        /// Permissions granted to this filter are added to every permission check in
        /// GetEffectivePermissions, on top of those of the session's user.
        /// </summary>
        private ConfigUserBase m_groupFilter;

        /// <summary>
        /// The session and filter are stored as given, without null checks; a null session makes
        /// every member throw on first use.
        /// </summary>
        internal SessionDecorator( ClientSession sessionWork, ConfigUserBase filter )
        {
            // Runs before the fields are set, so any failure here leaves no half-built wrapper in
            // use.
            InitGuard.Initialize();
            m_session = sessionWork;
            m_groupFilter = filter;
        }

        #region ISession Members

        /// <summary>
        /// Calculate the effective permissions for the current session and a given file or directory.
        /// </summary>
        /// <param name="relPath"></param>
        /// <returns></returns>
        public EffectivePermissions GetFilePermissions( string relPath )
        {
            // Resolves the path through the session first, so the path is read relative to the
            // session's own view of the file system.
            return GetEffectivePermissions(m_session.GetEntry(relPath));
        }

        /// <summary>
        /// Calculate the effective permissions for the current session and a given file or directory.
        /// </summary>
        /// <param name="nodeId"></param>
        /// <param name="relPath"></param>
        /// <returns></returns>
        public EffectivePermissions GetFilePermissions( Guid nodeId, string relPath )
        {
            // Resolves against a specific node of the site's file system rather than the session's
            // current location, passing this wrapper as the provider for the lookup.
            return GetEffectivePermissions( m_session.Site.FileSystem.GetEntry(this, nodeId, relPath));
        }

        /// <summary>
        /// Calculate the effective permissions for the current session and a given file or directory.
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        public EffectivePermissions GetEffectivePermissions( VirtualPath entry )
        {
            // Before login, or for any session without a user, the user part falls back to no
            // permissions, so the result then comes only from the group filter.
            EffectivePermissions perms = 
                (this.m_session.User != null) ? 
                this.m_session.PermissionProvider.GetPermissions( this.m_session.User, entry, this, this.m_session.Site ) :
                new EffectivePermissions( PermissionBits.None );

            // Group permissions are always asked for, even when there is no user, which is why the
            // user part above must fall back to no permissions rather than return early.
            EffectivePermissions groupPerms = this.m_session.PermissionProvider.GetPermissions( this.m_groupFilter, entry, this, this.m_session.Site );
            // Bits are combined with OR, so a right granted by either the user or the group filter
            // is granted; neither side can take away a right the other gives. For example, user
            // read with group write gives read and write.
            return perms | groupPerms;
        }

        /// <summary>
        /// ID of the session
        /// </summary>
        /// <returns></returns>
        public int GetSessionId()
        {
            return m_session.GetSessionId();
        }

		/// <summary>
		/// Collection of tags provided by the client at login
		/// </summary>
		public Dictionary<string, object> Tags
		{get { return m_session.Tags;}}

		/// <summary>
		/// Returns the <see cref="System.Net.IPEndPoint"/> for the remote end point the client connection is connected to.
		/// </summary>
		public System.Net.IPEndPoint RemoteEndPoint
		{get { return m_session.RemoteEndPoint;}}


		/// <summary>
		/// The abolute path to the current user's home directory.
		/// </summary>
		public string FullHomePath
		{get { return m_session.FullHomePath;}}

		/// <summary>
		/// Expanded home path with AppDir and %u-tokens in the config string expanded.
		/// </summary>
		public string ExtHomePath
		{get { return m_session.ExtHomePath;}}
		
		/// <summary>
		/// User password
		/// </summary>
		public string Password
		{
			// Reading and setting both go straight to the session, so a value set here is what
			// later reads from the session return.
			get { return m_session.Password;}
			set { m_session.Password = value;}
		}


		/// <summary>
		/// List of groups that the current user belongs to. Only if directory group membership checking is on otherwise this method returns <b>null</b>.
		/// </summary>
		public string[] Groups
		{get { return m_session.Groups;}}

		/// <summary>
		/// Expands a given directory path with substitution of the %U token with the proper
		/// token pertaining to the current user's root home path.
		/// </summary>
		/// <param name="dir"></param>
		/// <returns></returns>
		public string GetUserRootRelativePath(string dir)
		{
			return m_session.GetUserRootRelativePath(dir);
		}

		/// <summary>
		/// Load the Windows user profile. May be called if server <b>User profile loading</b> config
		/// property is off to get access to Windows user registry after authentication.
		/// </summary>
		public void LoadWindowsUserProfile()
		{
			m_session.LoadWindowsUserProfile();
		}

		/// <summary>
		/// Whether client is a Windows user
		/// </summary>
		public bool IsWindowsUser
		{get { return m_session.IsWindowsUser;}}

		/// <summary>
		/// Whether the client is an anonymous user
		/// </summary>
		public bool IsAnonymous
		{get { return m_session.IsAnonymous;}}

		/// <summary>
		/// Whether client users home directory is the root of the current site
		/// </summary>
		public bool IsHomeRoot
		{get { return m_session.IsHomeRoot;}}

		/// <summary>
		/// The username of the client
		/// </summary>
		public string UserName
		{get { return m_session.UserName;}}

		/// <summary>
		/// The domain name associated with the client user.
		/// </summary>
		public string DomainName
		{get { return m_session.DomainName;}}

		/// <summary>
		/// Returns the user's default home path
		/// </summary>
		public string DefaultHomePath
		{get { return m_session.DefaultHomePath;}}

		/// <summary>
		/// ID of the node of the client's home directory
		/// </summary>
		public Guid HomeNodeID
		{get { return m_session.HomeNodeID;}}

		/// <summary>
		/// Retrieve path of file acessed by adpater that corresponds to the file adapter's virtual file system path.
		/// </summary>
		/// <param name="vpath"></param>
		/// <returns></returns>
		public string GetAdapterFilePath(string vpath)
		{
			return m_session.GetAdapterFilePath(vpath);
		}

        /// <summary>
        /// Name of the site the connection is serving
        /// </summary>
        public string SiteName
        { get { return m_session.SiteName; } }

        /// <summary>
        /// ID of the site the connection is serving
        /// </summary>
        public Guid SiteID
        { get { return m_session.SiteID; } }

        /// <summary>
        /// Get or set a session token that can be used by extensions to request a specific session of interest (e.g. in an FXP transfer, FxpServerCallback wants to talk to one particular session and no others).
        /// </summary>
        public SessionToken SessionToken
        { get { return m_session.SessionToken; } set { m_session.SessionToken = value; } }
        #endregion

        #region IObjectProvider Members

        /// <summary>
        /// Retrieve object by name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public object GetObject(string name)
        {            
            return m_session.GetObject( name );
        }

        /// <summary>
        /// Property to retrive the site from the object provider.
        /// </summary>
        public Site Site
        {
            // The same site is used for permission checks in GetEffectivePermissions, so a plug-in
            // that reads it sees the site those checks run against.
            get { return m_session.Site; }
        }
        #endregion

        /// <summary>
        /// View of the session's FileSystem that is provided with objects from the ClientSession
        /// to easily manipulate the FileSystem.
        /// </summary>
        public VirtualFileSystem FileSystem
        {
            get { return m_session.FileSystem; }
        }

        /// <summary>
        /// State object held by the underlying session.
        /// </summary>
        public object SessionState
        {
            // Returned as the session holds it; callers share it with the session and with any
            // other wrapper over the same session.
            get { return m_session.SessionState; }
        }

        /// <summary>
        /// Get the user of the current session.
        /// </summary>
        /// <returns></returns>
        public UserAccount GetUser()
        {
            // May be null when no user is set on the session; GetEffectivePermissions relies on
            // that case.
            return m_session.User;
        }

        /// <summary>
        /// The ILogTag to use to log in the session's log.
        /// </summary>
        public ILogTag LogTag
        {
            get { return m_session.LogTag; }
        }


        #region IPlugInProvider Members

        public void AddPlugIn(string name, IPlugIn plugIn)
        {
            // Registers on the underlying session, so the plug-in is visible to every caller of
            // that session, not only to this wrapper.
            m_session.AddPlugIn(name, plugIn);
        }

        public VirtualPath ResolveVirtualPath(string path, bool write)
        {
            // The write flag is passed through, so write access is resolved by the session in the
            // same way as for its own commands.
            return m_session.ResolveVirtualPath(path, write);
        }

        public PermissionResolver PermissionProvider
        {
            get { return m_session.PermissionProvider; }
        }

        public UserStore GetUserStore()
        {
            return m_session.GetUserStore();
        }

        public System.Net.IPEndPoint LocalEndPoint
        {
            get { return m_session.LocalEndPoint;}
        }

        public VirtualPath HomeDirectory
        {
            get { return m_session.HomeDirectory; }
        }

        /// <summary>
        /// Logging goes to the session's own log, so entries carry that connection's log context.
        /// </summary>
        public void LogTransfer(string message, long bytes, Exception ex)
        {
            m_session.LogTransfer( message, bytes, ex );
        }

        public void LogTransferProgress(string message, long bytes, Exception ex)
        {
            m_session.LogTransferProgress( message, bytes, ex );
        }

        public void LogWarning( string message, Exception ex )
        {
            m_session.LogWarning( message, ex );
        }

        public void LogInfo( string message, Exception ex )
        {
            m_session.LogInfo( message, ex );
        }

        public void LogDebug( string message, Exception ex )
        {
            m_session.LogDebug( message, ex );
        }

        /// <summary>
        /// The event name is passed through with the message so the error is logged against that
        /// event.
        /// </summary>
        public void LogEventError( string eventName, string message, Exception ex )
        {
            m_session.LogEventError( eventName, message, ex );
        }

        /// <summary>
        /// The command is passed through so the entry names the command that failed.
        /// </summary>
        public void LogCommandError( string cmd, string message, Exception ex )
        {
            m_session.LogCommandError( cmd, message, ex );
        }

        public IPlugIn GetPlugIn(string name)
        {
            return m_session.GetPlugIn( name );
        }

        public IPlugIn GetPlugInEditor(string name)
        {
            return m_session.GetPlugInEditor( name );
        }

        public void AddPlugInEditor(string name, IPlugIn editor)
        {
            m_session.AddPlugInEditor( name, editor );
        }

        public bool FileExists(string path)
        {
            return m_session.FileExists( path );
        }

        public bool DirectoryExists(string path)
        {
            return m_session.DirectoryExists( path );
        }

        /// <summary>
        /// The caller owns the returned stream and must dispose it to release the file.
        /// </summary>
        public Stream GetReadStream(string path)
        {
            return m_session.GetReadStream( path );
        }

        /// <summary>
        /// As with GetReadStream, the returned stream must be disposed by the caller.
        /// </summary>
        public Stream GetWriteStream(string path)
        {
            return m_session.GetWriteStream( path );
        }

        public string GetHostName()
        {
            return m_session.GetHostName();
        }

        #endregion
    }
}
