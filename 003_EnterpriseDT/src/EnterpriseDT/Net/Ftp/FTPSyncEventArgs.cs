using System;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// Base Class for event args for the synchronizing event notification.
	/// The base class defines objects in common to all events notified to
	/// synchronizing event listeners.
	/// 
	/// These are:
	/// - the local directory being synchronized
	/// - the remote directory being synchronized
	/// 
	/// Each event to be notified will have objects specific to the notification
	/// which will be passed in derived classes. The factory used to generate the
	/// event arg object determines the type of object thats generated.
	/// </summary>
	public class FTPSyncEventArgs : FTPCancelableEventArgs
	{
		/// <summary>
		/// Construct a SyncEventArgs object
		/// The cancel flag is initially set to false.
		/// </summary>
		internal FTPSyncEventArgs(string local, string remote, 
			bool canBeCancelled, bool cancel, Exception ex, FTPSyncResults results)
			: this(new FTPFile(local, 0L, true, DateTime.MinValue), 
					   new FTPFile(remote, 0L, true, DateTime.MinValue), 
						 canBeCancelled, cancel, ex)
		{
			// Each path is wrapped in an FTPFile with size 0 and DateTime.MinValue, since only the
			// name is known. Results is set only here, so it stays null when the FTPFile overload
			// is called directly.
			theResults = results;
		}

		/// <summary>
		/// Construct a SyncEventArgs object
		/// The cancel flag is initially set to false.
		/// </summary>
		internal FTPSyncEventArgs(FTPFile local, FTPFile remote, 
			bool canBeCancelled, bool cancel, Exception ex)
			: base(canBeCancelled, cancel, ex)
		{
			// The fields are protected so that derived event args can reach the directories. They
			// are exposed publicly only through read-only properties.
			this.local  = local;
			this.remote = remote;
		}

		/// <summary>
		/// provides the local directory file being synchronized. 
		/// </summary>
		public FTPFile LocalDirectory
		{
			get { return local; }
		}

		/// <summary>
		/// provides the remote directory file being synchronized.
		/// </summary>
		public FTPFile RemoteDirectory
		{
			get{ return remote; }
		}

		/// <summary>
		/// the synchronization results for notfications on the complete event
		/// </summary>
		public FTPSyncResults Results
		{
			get{ return theResults; }
		}

		/// <summary>
		/// remote directory whose synchronization we are reporting on
		/// </summary>
		protected FTPFile remote;

		/// <summary>
		/// local directory whose synchronization we are reporting on
		/// </summary>
		protected FTPFile local;

		/// <summary>
		/// the synchronization results for notfications on the complete event
		/// </summary>
		protected FTPSyncResults theResults;
	}
}
