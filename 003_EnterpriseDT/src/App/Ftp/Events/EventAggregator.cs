/*
 * Funnels events from several ExFTPConnection instances into one owning connection, so listeners
 * attached to the owner see them all. Subscribe attaches one private handler per event of a
 * connection. Each handler copies the sender's _ConnectionInstanceNumber into the event arguments,
 * then passes them to the matching Raise method on the owner, so consumers can tell which
 * connection produced the event. Unsubscribe detaches the same set, and Subscribe calls it first
 * so a connection is never wired twice. The owner is fixed at construction and shared by every
 * subscribed connection.
 */
namespace App.Ftp.Events
{
    using EnterpriseDT.Net.Ftp;
    using EnterpriseDT.Util.Debug;

    /// <summary>
    /// Event handler class which registers events with master FTPConnection (i.e. ExFTPConnection) for
    /// distribution to client and server instances.
    /// </summary>
    internal class EventAggregator
    {
        /// <summary>
        /// Set once by the constructor. Every handler dereferences it, so a null master would make
        /// the first forwarded event throw.
        /// </summary>
        private ExFTPConnection owner;
        private Logger log = Logger.GetLogger("ExEventAggregator");

        #region constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="masterConnection"></param>
        internal EventAggregator(ExFTPConnection masterConnection)
        {
            // Only stores the reference. No events are wired until Subscribe is called for a
            // connection.
            owner = masterConnection;
        }

        #endregion

        /// <summary>
        /// Can be called repeatedly for the same connection. The leading Unsubscribe removes
        /// handlers from any earlier call, so each event keeps exactly one handler from this
        /// aggregator instead of one per call, and nothing is forwarded twice.
        /// </summary>
        internal virtual void Subscribe(ExFTPConnection FTPConn)
        {
            // remove existing event subscribers for event types defined in this class
            Unsubscribe(FTPConn);

            // register current sender objects with the respective event subscribers
            FTPConn.BytesTransferred += new BytesTransferredHandler(_FTPConnection_BytesTransferred);
            // Each += builds a fresh delegate, but C# delegate equality compares target and
            // method, so the matching -= in Unsubscribe still removes it. This list and
            // Unsubscribe's must stay in step, or an event would be left attached or never
            // detached.
            FTPConn.CommandSent += new FTPMessageHandler(_FTPConnection_CommandSent);
            FTPConn.CreatedDirectory += new FTPDirectoryEventHandler(_FTPConnection_CreatedDirectory);
            FTPConn.CreatingDirectory += new FTPDirectoryEventHandler(_FTPConnection_CreatingDirectory);
            FTPConn.Deleted += new FTPFileTransferEventHandler(_FTPConnection_Deleted);
            FTPConn.DeletedDirectory += new FTPDirectoryEventHandler(_FTPConnection_DeletedDirectory);
            FTPConn.Deleting += new FTPFileTransferEventHandler(_FTPConnection_Deleting);
            FTPConn.DeletingDirectory += new FTPDirectoryEventHandler(_FTPConnection_DeletingDirectory);
            FTPConn.Downloaded += new FTPFileTransferEventHandler(_FTPConnection_Downloaded);
            FTPConn.Downloading += new FTPFileTransferEventHandler(_FTPConnection_Downloading);
            FTPConn.Error += new FTPErrorEventHandler(_FTPConnection_Error);
            FTPConn.RenamedFile += new FTPFileRenameEventHandler(_FTPConnection_RenamedFile);
            FTPConn.RenamingFile += new FTPFileRenameEventHandler(_FTPConnection_RenamingFile);
            FTPConn.ReplyReceived += new FTPMessageHandler(_FTPConnection_ReplyReceived);
            FTPConn.Synchronized += new FTPSyncEventHandler(_FTPConnection_Synchronized);
            FTPConn.Synchronizing += new FTPSyncEventHandler(_FTPConnection_Synchronizing);
            FTPConn.SynchronizingFile += new FTPSyncFileEventHandler(_FTPConnection_SynchronizingFile);
            FTPConn.Uploaded += new FTPFileTransferEventHandler(_FTPConnection_Uploaded);
            FTPConn.Uploading += new FTPFileTransferEventHandler(_FTPConnection_Uploading);
        }

        /// <summary>
        /// Removing a handler that was never added is a no-op for C# events, so this can run on a
        /// connection that was never subscribed. Afterwards, events from that connection no longer
        /// reach the owner.
        /// </summary>
        internal virtual void Unsubscribe(ExFTPConnection FTPConn)
        {
            // remove handlers for sender objects
            FTPConn.BytesTransferred -= new BytesTransferredHandler(_FTPConnection_BytesTransferred);
            FTPConn.CommandSent -= new FTPMessageHandler(_FTPConnection_CommandSent);
            FTPConn.CreatedDirectory -= new FTPDirectoryEventHandler(_FTPConnection_CreatedDirectory);
            FTPConn.CreatingDirectory -= new FTPDirectoryEventHandler(_FTPConnection_CreatingDirectory);
            FTPConn.Deleted -= new FTPFileTransferEventHandler(_FTPConnection_Deleted);
            FTPConn.DeletedDirectory -= new FTPDirectoryEventHandler(_FTPConnection_DeletedDirectory);
            FTPConn.Deleting -= new FTPFileTransferEventHandler(_FTPConnection_Deleting);
            FTPConn.DeletingDirectory -= new FTPDirectoryEventHandler(_FTPConnection_DeletingDirectory);
            FTPConn.Downloaded -= new FTPFileTransferEventHandler(_FTPConnection_Downloaded);
            FTPConn.Downloading -= new FTPFileTransferEventHandler(_FTPConnection_Downloading);
            FTPConn.Error -= new FTPErrorEventHandler(_FTPConnection_Error);
            FTPConn.RenamedFile -= new FTPFileRenameEventHandler(_FTPConnection_RenamedFile);
            FTPConn.RenamingFile -= new FTPFileRenameEventHandler(_FTPConnection_RenamingFile);
            FTPConn.ReplyReceived -= new FTPMessageHandler(_FTPConnection_ReplyReceived);
            FTPConn.Synchronized -= new FTPSyncEventHandler(_FTPConnection_Synchronized);
            FTPConn.Synchronizing -= new FTPSyncEventHandler(_FTPConnection_Synchronizing);
            FTPConn.SynchronizingFile -= new FTPSyncFileEventHandler(_FTPConnection_SynchronizingFile);
            FTPConn.Uploaded -= new FTPFileTransferEventHandler(_FTPConnection_Uploaded);
            FTPConn.Uploading -= new FTPFileTransferEventHandler(_FTPConnection_Uploading);
        }

        #region sender objects

        /// <summary>
        /// Every handler below takes the same two steps: stamp the connection number, then raise
        /// the matching event on the owner. Because e itself is what gets passed to the owner,
        /// stamping first lets the owner's listeners read the number from it.
        /// </summary>
        void _FTPConnection_Uploading(object sender, FTPFileTransferEventArgs e)
        {
            SetConnectionNumber(sender, e);
            owner.RaiseUploading(e);
        }

        void _FTPConnection_Uploaded(object sender, FTPFileTransferEventArgs e)
        {
            SetConnectionNumber(sender, e);
            owner.RaiseUploaded(e);
        }

        void _FTPConnection_SynchronizingFile(object sender, FTPSyncFileEventArgs e)
        {
            SetConnectionNumber(sender, e);
            owner.RaiseSynchronizingFile(e);
        }

        void _FTPConnection_Synchronizing(object sender, FTPSyncEventArgs e)
        {
            SetConnectionNumber(sender, e);
            owner.RaiseSynchronizing(e);
        }

        void _FTPConnection_Synchronized(object sender, FTPSyncEventArgs e)
        {
            SetConnectionNumber(sender, e);
            owner.RaiseSynchronized(e);
        }

        void _FTPConnection_ReplyReceived(object sender, FTPMessageEventArgs e)
        {
            SetConnectionNumber(sender, e);
            owner.RaiseReplyReceived(e);
        }

        void _FTPConnection_RenamingFile(object sender, FTPFileRenameEventArgs e)
        {
            SetConnectionNumber(sender, e);
            owner.RaiseRenamingFile(e);
        }

        void _FTPConnection_RenamedFile(object sender, FTPFileRenameEventArgs e)
        {
            SetConnectionNumber(sender, e);
            owner.RaiseRenamedFile(e);
        }

        /// <summary>
        /// Errors are forwarded like any other event, so failures on subscribed connections are
        /// handled at the owner, tagged with the connection that raised them.
        /// </summary>
        void _FTPConnection_Error(object sender, FTPErrorEventArgs e)
        {
            SetConnectionNumber(sender, e);
            owner.RaiseError(e);
        }

        void _FTPConnection_Downloading(object sender, FTPFileTransferEventArgs e)
        {
            SetConnectionNumber(sender, e);
            owner.RaiseDownloading(e);
        }

        void _FTPConnection_Downloaded(object sender, FTPFileTransferEventArgs e)
        {
            SetConnectionNumber(sender, e);
            owner.RaiseDownloaded(e);
        }

        void _FTPConnection_DeletingDirectory(object sender, FTPDirectoryEventArgs e)
        {
            SetConnectionNumber(sender, e);
            owner.RaiseDeletingDirectory(e);
        }

        void _FTPConnection_Deleting(object sender, FTPFileTransferEventArgs e)
        {
            SetConnectionNumber(sender, e);
            owner.RaiseDeleting(e);
        }

        void _FTPConnection_DeletedDirectory(object sender, FTPDirectoryEventArgs e)
        {
            SetConnectionNumber(sender, e);
            owner.RaiseDeletedDirectory(e);
        }

        void _FTPConnection_Deleted(object sender, FTPFileTransferEventArgs e)
        {
            SetConnectionNumber(sender, e);
            owner.RaiseDeleted(e);
        }

        void _FTPConnection_CreatingDirectory(object sender, FTPDirectoryEventArgs e)
        {
            SetConnectionNumber(sender, e);
            owner.RaiseCreatingDirectory(e);
        }

        void _FTPConnection_CreatedDirectory(object sender, FTPDirectoryEventArgs e)
        {
            SetConnectionNumber(sender, e);
            owner.RaiseCreatedDirectory(e);
        }

        void _FTPConnection_CommandSent(object sender, FTPMessageEventArgs e)
        {
            SetConnectionNumber(sender, e);
            owner.RaiseCommandSent(e);
        }

        void _FTPConnection_BytesTransferred(object sender, BytesTransferredEventArgs e)
        {
            SetConnectionNumber(sender, e);
            owner.RaiseBytesTransferred(e);
        }

        #endregion

        /// <summary>
        /// Sets the ConnectionInstanceNumber field for FTPEventArgs objects to synchronize sender instances.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void SetConnectionNumber(object sender, FTPEventArgs e)
        {
            // Senders that are not ExFTPConnection leave ConnectionInstanceNumber untouched. The
            // event is still forwarded, but it carries whatever number it already had.
            if (sender is ExFTPConnection)
            {
                e.ConnectionInstanceNumber = ((ExFTPConnection)sender)._ConnectionInstanceNumber;
            }
        }
    }
}
