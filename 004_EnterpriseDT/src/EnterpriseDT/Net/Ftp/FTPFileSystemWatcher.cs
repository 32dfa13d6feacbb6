/*
 * Turns activity on an ExFTPConnection into Created, Changed and Deleted events for the directory
 * that was listed last. Setting Connection subscribes handlers to the connection's events. A
 * connect or a server directory change starts a Windows Forms timer, or requests a listing at once
 * when the delay is zero. Each tick requests a listing and stops the timer. When a listing
 * arrives, OnTransferEnded compares it with the cached watchDirectoryFiles table by name, size and
 * modification time, raises events, replaces the cache and re-arms the timer for the polling
 * period. Uploads, renames and deletes made through the same connection patch the cache directly
 * and raise events without waiting for a poll.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using EnterpriseDT.Util.Debug;

namespace EnterpriseDT.Net.Ftp
{
    public class FTPFileSystemWatcher : System.ComponentModel.Component,
        IFTPComponent
    {

        private Logger logger = Logger.GetLogger("FTPFileSystemWatcher");

        /// <summary>
        /// When false, every handler except OnClosed and OnTransferStarted returns early, so the
        /// cache is not updated either. The first listing after re-enabling is compared with the
        /// cache from before.
        /// </summary>
        private bool enableRaisingEvents = true;
        /// <summary>
        /// Decides only whether OnTransferEnded re-arms the timer for another poll and whether
        /// re-enabling forces a listing. Connect and directory-change events still schedule a
        /// listing when this is false.
        /// </summary>
        private bool directoryPolling = true;

        private ExFTPConnection ftpConnection;

        /// <summary>
        /// Path of the last directory listed. A listing raises events only when its path equals
        /// this value; otherwise it just retargets the watch.
        /// </summary>
        private string watchDirectory;
        /// <summary>
        /// Maps file name to the FTPFile last seen in watchDirectory. Each new listing of that
        /// directory is compared with it and then replaces it completely.
        /// </summary>
        private Hashtable watchDirectoryFiles = new Hashtable();

        /// <summary>
        /// Seconds to wait after a connect or directory change before requesting a listing. Zero or
        /// less requests the listing immediately.
        /// </summary>
        private int delayPeriodSecs = 1;
        /// <summary>
        /// Wait after a completed listing before the next poll, multiplied by 1000 for the timer:
        /// 30 gives 30000 ms.
        /// </summary>
        private int pollingPeriodSecs = 30;

        /// <summary>
        /// Used one shot at a time. The tick handler stops it after requesting a listing, and the
        /// listing and scheduling handlers re-arm it with a new Interval.
        /// </summary>
        private System.Windows.Forms.Timer tmrProcessingDelay;

        public FTPFileSystemWatcher()
        {
            // This call is required by the Windows.Forms Component Designer.
            InitializeComponent();
        }

        #region Properties

        [Category("Behavior"),
            DefaultValue(true),
            Description("Enables generation of events.")
            ]
        public bool EnableRaisingEvents
        {
            get
            {
                return enableRaisingEvents;
            }
            set
            {
                // At design time, or when the value is unchanged, the else branch only stores the
                // flag and touches neither the timer nor the connection.
                if (!DesignMode && enableRaisingEvents != value)
                {
                    // Stopping cancels any pending delay or poll. After disabling, nothing re-arms
                    // the timer until events are enabled again or the connection reconnects.
                    tmrProcessingDelay.Stop();

                    if (value)
                    {
                        tmrProcessingDelay.Stop();
                        enableRaisingEvents = value;

                        // Re-enabling requests a listing right away. When it completes,
                        // OnTransferEnded compares it with the old cache and restarts the polling
                        // timer.
                        if (directoryPolling &&
                            ftpConnection != null &&
                            ftpConnection.IsConnected)
                        {
                            // force one more refresh: poll restarting
                            ftpConnection.BeginGetFileInfos(
                                null, null);
                        }
                    }
                    else
                    {
                        enableRaisingEvents = value;
                    }
                }
                else
                {
                    enableRaisingEvents = value;
                }
            }
        }


        [
            Category("Behavior"),
            DefaultValue(true),
            Description("Should we fetch directories every RefreshPeriodSecs seconds?")
        ]
        public bool DirectoryPollingEnabled
        {
            get
            {
                return directoryPolling;
            }
            set
            {
                directoryPolling = value;
            }
        }


        [
            Category("Behavior"),
            Description("Polling rate for fetching directory information from the server."),
            DefaultValue(30)
        ]
        public int PollingPeriodSecs
        {
            get
            {
                return pollingPeriodSecs;
            }
            set
            {
                pollingPeriodSecs = value;
            }
        }


        [
            Category("Behavior"),
            Description("Seconds to delay before requesting updates when directory-changes are detected."),
            DefaultValue(1)
        ]
        public int DelayPeriodSecs
        {
            get
            {
                return delayPeriodSecs;
            }
            set
            {
                delayPeriodSecs = value;
            }
        }

        [
            Category("Behavior"), 
            Description("FTP connection for which to trigger change events.") 
        ] 
        public ExFTPConnection Connection
        { 
            get { return ftpConnection; } 
            set 
            { 
                // Assigning the same connection again returns early, so its handlers are never
                // subscribed twice.
                if (ftpConnection == value) 
                    return; 
 
                // At design time only the reference is stored, with no event subscriptions.
                if (!DesignMode) 
                { 
                    // Detach every handler from the previous connection so it no longer drives
                    // this watcher's cache or timer.
                    if (ftpConnection != null) 
                    { 
                        ftpConnection.Connected -= new FTPConnectionEventHandler(OnConnected);
                        ftpConnection.Closed -= new FTPConnectionEventHandler(OnClosed);
                        ftpConnection.ServerDirectoryChanged -= new FTPDirectoryEventHandler(OnServerDirectoryChanged); 
                        ftpConnection.DirectoryListing -= new FTPDirectoryListEventHandler(OnTransferStarted); 
                        ftpConnection.DirectoryListed -= new FTPDirectoryListEventHandler(OnTransferEnded); 
                        ftpConnection.Uploaded -= new FTPFileTransferEventHandler(OnUploaded); 
                        ftpConnection.RenamedFile -= new FTPFileRenameEventHandler(OnRenamedFile); 
                        ftpConnection.Deleted -= new FTPFileTransferEventHandler(OnDeleted); 
                    } 
                     
                    // Connect and directory-change events schedule listings, listing events drive
                    // the comparison, and upload, rename and delete events patch the cache
                    // directly.
                    if (value != null) 
                    { 
                        value.Connected += new FTPConnectionEventHandler(OnConnected);
                        value.Closed += new FTPConnectionEventHandler(OnClosed);
                        value.ServerDirectoryChanged += new FTPDirectoryEventHandler(OnServerDirectoryChanged); 
                        value.DirectoryListing += new FTPDirectoryListEventHandler(OnTransferStarted); 
                        value.DirectoryListed += new FTPDirectoryListEventHandler(OnTransferEnded); 
                        value.Uploaded += new FTPFileTransferEventHandler(OnUploaded); 
                        value.RenamedFile += new FTPFileRenameEventHandler(OnRenamedFile); 
                        value.Deleted += new FTPFileTransferEventHandler(OnDeleted); 
                    } 
                } 
                 
                ftpConnection = value; 
            } 
        } 
    #endregion

        #region events

        /// <summary>
        /// Each is raised with this watcher as sender and an FTPFileChangeEventArgs holding the
        /// affected FTPFile.
        /// </summary>
        public event FTPFileChangeEventHandler Created;
        public event FTPFileChangeEventHandler Changed;
        public event FTPFileChangeEventHandler Deleted;

        #endregion

        #region overrides


        private void OnConnected(object sender, FTPConnectionEventArgs e)
        {
            if (!enableRaisingEvents)
                return;

            // Stopping first discards any pending tick, so the countdown restarts. For example,
            // DelayPeriodSecs of 1 sets a 1000 ms interval.
            tmrProcessingDelay.Stop();
			
			if( delayPeriodSecs > 0)
            {
                tmrProcessingDelay.Interval = delayPeriodSecs * 1000;
                tmrProcessingDelay.Start();
            }
            else
            {
                ftpConnection.BeginGetFileInfos(null, null);
            }
        }

        /// <summary>
        /// Cancels any pending delay or poll so no listing is requested after the connection
        /// closes.
        /// </summary>
        private void OnClosed(object sender, FTPConnectionEventArgs e)
        {
            tmrProcessingDelay.Stop();
        }

        /// <summary>
        /// Scheduled like OnConnected. Repeated directory changes within the delay keep restarting
        /// the countdown, so only one listing follows a burst of changes.
        /// </summary>
        private void OnServerDirectoryChanged(object sender, FTPDirectoryEventArgs e)
        {
            if (!enableRaisingEvents)
                return;

            tmrProcessingDelay.Stop();
			
			if( delayPeriodSecs > 0)
            {
                tmrProcessingDelay.Interval = delayPeriodSecs * 1000;
                tmrProcessingDelay.Start();
            }
            else
            {
                ftpConnection.BeginGetFileInfos(null, null);
            }
        }

        /// <summary>
        /// The timer stays stopped while any listing runs on this connection, including listings
        /// the watcher did not request. OnTransferEnded re-arms it.
        /// </summary>
        private void OnTransferStarted(object sender, FTPDirectoryListEventArgs e)
        {
            tmrProcessingDelay.Stop();
        }

        private void OnTransferEnded(object sender, FTPDirectoryListEventArgs e)
        {
            if (!enableRaisingEvents)
                return;

            // Cancels a pending tick so a listing is not requested again right after this one.
            tmrProcessingDelay.Stop();


            // Events are raised only when the same directory is listed again. Listing another
            // directory replaces the cache silently.
            if (watchDirectory == e.DirectoryPath)
            {
                // same directory that was watched before
                FTPFile fi;
                foreach (FTPFile fiNew in e.FileInfos)
                {
                    // A name missing from the cache is reported as created.
                    fi = (FTPFile)watchDirectoryFiles[fiNew.Name];
                    if (fi == null)
                    {
                        OnCreated(watchDirectory, fiNew);
                        continue;
                    }
                    // A cached name is reported as changed when its size differs or EqualDates
                    // reports different modification times. Identical entries raise nothing.
                    if (fi.Size != fiNew.Size ||
                        !EqualDates(fi.LastModified, fiNew.LastModified))
                    {
                        OnChanged(watchDirectory, fiNew);
                        continue;
                    }
                }

                // deleted files
                foreach (FTPFile fiOld in watchDirectoryFiles.Values)
                {
                    // Any cached name absent from the new listing is reported deleted. This nested
                    // scan makes old-count times new-count name comparisons.
                    bool blnExists = false;
                    foreach (FTPFile fiNew in e.FileInfos)
                    {
                        if (fiOld.Name == fiNew.Name)
                        {
                            blnExists = true;
                            break;
                        }
                    }

                    if (!blnExists)
                    {
                        OnDeleted(watchDirectory, fiOld);
                    }
                }
            }

            // The cache is rebuilt from this listing in every case, so the next comparison and the
            // upload, rename and delete handlers use it.
            watchDirectory = e.DirectoryPath;

            watchDirectoryFiles.Clear();
            foreach (FTPFile fi in e.FileInfos)
            {
                watchDirectoryFiles[fi.Name] = fi;
            }
			
			// Re-arm for the next poll. For example, PollingPeriodSecs of 30 gives 30000 ms. With
			// polling off, the timer stays stopped until a connect or directory change.
			if( directoryPolling )
			{
				// restart the event source
                tmrProcessingDelay.Interval = pollingPeriodSecs * 1000;
                tmrProcessingDelay.Start();
            }
        }

        private void OnUploaded(object sender, FTPFileTransferEventArgs e)
        {
            if (!enableRaisingEvents)
                return;

            // Only uploads into the watched directory count, matched by exact string equality of
            // the paths.
            if (e.RemoteDirectory == watchDirectory)
            {
                FTPFile fileInfo = new FTPFile(
                    e.RemoteFileName,
                    e.RemoteFileSize,
                    false,
                    e.LastWriteTime);

                // For a known name, only a differing modification time raises Changed; size is not
                // compared here, and the cached entry is left as it was.
                if (watchDirectoryFiles.ContainsKey(fileInfo.Name))
                {
                    if (!EqualDates(
                        fileInfo.LastModified,
                        ((FTPFile)watchDirectoryFiles[fileInfo.Name]).
                            LastModified))
                    {
                        OnChanged(watchDirectory, fileInfo);
                    }
                }
                else
                {
                    // A new name is reported created and added to the cache, so the next listing
                    // does not report it again.
                    OnCreated(watchDirectory, fileInfo);
                    watchDirectoryFiles[fileInfo.Name] = fileInfo;
                }
            }
        }

        private void OnRenamedFile(object sender, FTPFileRenameEventArgs e)
        {
            if (!enableRaisingEvents)
                return;

            // A rename is reported as a delete of the old name followed by a create of the new
            // one. The same FTPFile object is reused with its Name changed, and no directory check
            // is made.
            if (watchDirectoryFiles.ContainsKey(e.OldFileName))
            {
                FTPFile fileInfo = (FTPFile)watchDirectoryFiles[e.OldFileName];

                OnDeleted(watchDirectory, fileInfo);
                watchDirectoryFiles.Remove(e.OldFileName);

                fileInfo.Name = e.NewFileName;

                OnCreated(watchDirectory, fileInfo);
                watchDirectoryFiles[fileInfo.Name] = fileInfo;
            }
        }

        /// <summary>
        /// Handles the connection's Deleted event. It is distinct from the protected OnDeleted
        /// overload, which takes a directory and an FTPFile.
        /// </summary>
        private void OnDeleted(object sender, FTPFileTransferEventArgs e)
        {
            if (!enableRaisingEvents)
                return;

            if (e.RemoteDirectory == watchDirectory)
            {
                // Only cached files raise Deleted. Removing the entry keeps the next listing from
                // reporting the same file again.
                if (watchDirectoryFiles.ContainsKey(e.RemoteFileName))
                {
                    OnDeleted(
                        watchDirectory,
                        (FTPFile)watchDirectoryFiles[e.RemoteFileName]);

                    watchDirectoryFiles.Remove(e.RemoteFileName);
                }
            }
        }

        /// <summary>
        /// Poll occurs!
        /// </summary>
        private void OnTmrProcessingDelayTick(object sender, System.EventArgs e)
        {
            // The tick requests one listing and stops the timer, so the next poll is timed from
            // when that listing completes rather than on a fixed clock.
            if (!enableRaisingEvents)
                return;

            // poll occurs
            ftpConnection.BeginGetFileInfos(null, null);

            tmrProcessingDelay.Stop();
        }


        /// <summary>
        /// The directory argument is not passed to handlers; only the file reaches them through the
        /// event arguments.
        /// </summary>
        protected void OnCreated(string directory, FTPFile file)
        {
            if (Created != null)
            {
                Created(this, new FTPFileChangeEventArgs(file));
            }
        }

        protected void OnChanged(string directory, FTPFile file)
        {
            if (Changed != null)
            {
                Changed(this, new FTPFileChangeEventArgs(file));
            }
        }

        protected void OnDeleted(string directory, FTPFile file)
        {
            if (Deleted != null)
            {
                Deleted(this, new FTPFileChangeEventArgs(file));
            }
        }

        /// <summary>
        /// When the connection reports times without seconds, the difference is compared in total
        /// minutes against zero; otherwise the two DateTimes are compared directly.
        /// </summary>
        private bool EqualDates(DateTime a, DateTime b)
        {
            if (!ftpConnection.TimeIncludesSeconds)
            {
                return (b - a).TotalMinutes == 0;
            }
            else
            {
                return a == b;
            }
        }

        /// <summary>
        /// Associates this component with an ExFTPConnection
        /// </summary>
        public void LinkComponent(IFTPComponent component)
        {
            // Any other component type is ignored. An ExFTPConnection goes through the Connection
            // setter, so subscriptions move from any previous connection.
            if (component is ExFTPConnection)
                this.Connection = component as ExFTPConnection;
        }
        #endregion


        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
            this.tmrProcessingDelay = new System.Windows.Forms.Timer(this.components);
			// 
			// tmrProcessingDelay
			// 
			this.tmrProcessingDelay.Interval = 1000;
			this.tmrProcessingDelay.Tick += new System.EventHandler(this.OnTmrProcessingDelayTick);
		}
		#endregion
	}
}
