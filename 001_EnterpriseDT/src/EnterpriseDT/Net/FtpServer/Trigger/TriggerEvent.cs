// Version 3.3.0.0
namespace EnterpriseDT.Net.FtpServer.Trigger
{
    using System;
    using EnterpriseDT.Net.FtpServer.Core;

    /// <summary>
    /// The events triggers are told of: those of the nested Type, and the server's own.
    /// </summary>
    public enum TriggerEventType
    {
        StartServer, StopServer, StartSite, StopSite, LogIn, LogOut, ChangeDirectory, UploadFile, DownloadFile,
        MoveFile, DeleteFile, CreateFolder, DeleteFolder, MoveFolder, ClusterSyncFailed, AutoBan, CertificateExpired, Timer
    }

    /// <summary>
    /// Issued by the server to all <see cref="ITriggerReceiver"/> on the site when something
    /// interesting happens, e.g. a user logs in or a file is downloaded
    /// </summary>
    public class TriggerEvent
    {
        /// <summary>
        /// Enumerates server events
        /// </summary>
        public enum Type {
            /// <summary>Server started</summary>
            StartServer, 
            /// <summary>Server stopped</summary>
            StopServer, 
            /// <summary>Site started</summary>
            StartSite, 
            /// <summary>Site stopped</summary>
            StopSite, 
            /// <summary>User has logged in</summary>
            LogIn, 
            /// <summary>User has logged out</summary>
            LogOut,
            /// <summary>Client has changed current directory</summary>
            ChangeDirectory, 
            /// <summary>A file has been uploaded</summary>
            UploadFile, 
            /// <summary>A file has been downloaded</summary>
            DownloadFile, 
            /// <summary>A file has been renamed or moved</summary>
            MoveFile, 
            /// <summary>A file has been deleted</summary>
            DeleteFile, 
            /// <summary>A folder has been created</summary>
            CreateFolder, 
            /// <summary>A folder has been removed</summary>
            DeleteFolder, 
            /// <summary>A folder has been renamed or moved</summary>
            MoveFolder
        }

        private TriggerEventType m_type;
        private string m_oldPath;
        private string m_path;
        private ISession m_session;

        internal TriggerEvent(
            TriggerEventType type, 
            ISession session,
            string path) 
        {
            // The three-argument form leaves m_oldPath null, so OldPath is null for every event
            // except moves built with the four-argument form.
            this.m_type = type;
            this.m_session = session;
            this.m_path = path;
        } 

        /// <summary>
        /// Chains to the three-argument constructor so type, session and path are set before the
        /// old path is added.
        /// </summary>
        internal TriggerEvent(
            TriggerEventType type, 
            ISession session,
            string path,
            string oldPath)
            : this(type, session, path) 
        {
            this.m_oldPath = oldPath;
        } 

        /// <summary>
        /// An event of the server or a site, with no session; the text names the site or the
        /// error.
        /// </summary>
        internal TriggerEvent(TriggerEventType type, string text = null)
            : this(type, null, text)
        {
            this.siteName = type == TriggerEventType.StartSite || type == TriggerEventType.StopSite ? text : null;
        }

        /// <summary>
        /// An event of the server with the address it concerns (an automatic ban).
        /// </summary>
        internal TriggerEvent(TriggerEventType type, string text, System.Net.IPAddress address)
            : this(type, text)
        {
            this.address = address;
        }

        /// <summary>
        /// An event of a session on a path, with the bytes moved and the failure, if any.
        /// </summary>
        internal TriggerEvent(TriggerEventType type, ISession session, string path, long bytes, Exception exception)
            : this(type, session, path)
        {
            this.bytes = bytes;
            this.exception = exception;
        }

        /// <summary>
        /// A move (or a folder event) from path to toPath.
        /// </summary>
        internal TriggerEvent(TriggerEventType type, ISession session, string path, string toPath, long bytes, Exception exception)
            : this(type, session, toPath ?? path, toPath != null ? path : null)
        {
            this.bytes = bytes;
            this.exception = exception;
        }

        private long bytes;
        private Exception exception;
        private string siteName;
        private System.Net.IPAddress address;

        /// <summary>
        /// The bytes transferred, for uploads and downloads
        /// </summary>
        public long BytesTransferred
        {
            get { return bytes; }
        }

        /// <summary>
        /// Whether the action succeeded (no exception ended it)
        /// </summary>
        public bool Succeeded
        {
            get { return exception == null; }
        }

        /// <summary>
        /// The name of the site of the event: the session's, or the site started or stopped
        /// </summary>
        public string SiteName
        {
            get { return m_session != null ? m_session.SiteName : siteName; }
        }

        /// <summary>
        /// The client's address: the session's, or the address an event without session names
        /// </summary>
        public System.Net.IPAddress IPAddress
        {
            get { return m_session != null && m_session.RemoteEndPoint != null ? m_session.RemoteEndPoint.Address : address; }
        }

        /// <summary>
        /// Why the action failed, or null when it succeeded
        /// </summary>
        public Exception Exception
        {
            get { return exception; }
        }

        /// <summary>
        /// Gets the type of event
        /// </summary>
        public TriggerEventType EventType 
        {
            // Events are immutable once built. Receivers can read the type, session and paths but
            // cannot change them.
            get { return m_type; }
        }

        /// <summary>
        /// Gets the session associated with this event
        /// </summary>
        public ISession Session 
        {
            get { return m_session; }
        }
        /// <summary>
        /// Gets the old path - for MoveFile and MoveFolder only
        /// </summary>
        public string OldPath 
        {
            get { return m_oldPath; }
        }
        /// <summary>
        /// Gets the path or file name
        /// </summary>
        public string Path 
        {
            get { return m_path; }
        }
    }
}
