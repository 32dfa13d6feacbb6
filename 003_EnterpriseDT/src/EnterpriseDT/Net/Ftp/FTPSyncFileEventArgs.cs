using System;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// Event args for the synchronizing file event notification.
	/// The factory for generating sync file event args objects currently
	/// notifies files on consideration for synchronization.
	/// </summary>
	public class FTPSyncFileEventArgs : FTPEventArgs
	{
		/// <summary>
		/// Construct a FTPSyncFileEventArgs object with local file, remote file,
		/// and action to be taken
		/// </summary>
		internal FTPSyncFileEventArgs(FTPSyncRules syncRules, 
			FTPFileSyncPair pair, FTPSyncFileAction action)
		{
			theSyncRules  = syncRules;
			// The pair is held by reference, so the file and existence properties reflect its
			// current LocalFile and RemoteFile, not a snapshot taken at construction.
			theSyncPair   = pair;
			theSyncAction = action;
		}

		/// <summary>
		/// provides the synchronization rules in effect for the event
		/// </summary>
		public FTPSyncRules SynchronizationRules
		{
			get{ return theSyncRules; }
		}

		/// <summary>
		/// determines whether or not the local file exists
		/// </summary>
		public bool LocalFileExists
		{
			// A null LocalFile counts as not existing, and the same rule applies to
			// RemoteFileExists.
			get{ return (theSyncPair.LocalFile != null); }
		}

		/// <summary>
		/// provides the local file being considered for sync
		/// </summary>
		public FTPFile LocalFile
		{
			get{ return theSyncPair.LocalFile; }
		}

		/// <summary>
		/// determines whether or not the remote file exists
		/// </summary>
		public bool RemoteFileExists
		{
			get{ return (theSyncPair.RemoteFile != null); }
		}

		/// <summary>
		/// provides the remote file being considered for sync
		/// </summary>
		public FTPFile RemoteFile
		{
			get{ return theSyncPair.RemoteFile; }
		}

		/// <summary>
		/// gets or sets the action that will be taken on this file-pair
		/// </summary>
		public FTPSyncFileAction Action
		{
			get{ return theSyncAction; }
			// Action is the only settable member, so a listener can replace the action that will
			// be taken on this pair.
			set{ theSyncAction = value; }
		}

		/// <summary>
		/// the synchronization rules supplied with the event
		/// </summary>
		private FTPSyncRules theSyncRules;

		/// <summary>
		/// representation of local and remote file-pairs for this synchronization operation
		/// </summary>
		private FTPFileSyncPair theSyncPair;

		/// <summary>
		/// file action on this local and remote file pair.
		/// </summary>
		private FTPSyncFileAction theSyncAction;
	}
}
