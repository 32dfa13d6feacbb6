using System;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// Event raised during directory synchronization.
	/// </summary>
	public class FTPSyncEventArgs : FTPCancelableEventArgs
	{
		protected FTPFile remote;
		protected FTPFile local;
		/// <summary>
		/// Never assigned in this class, so Results returns null unless a subclass sets it.
		/// </summary>
		protected FTPSyncResults theResults;

		/// <summary>
		/// Constructs an event
		/// </summary>
		/// <param name="local">the local file of the current operation</param>
		/// <param name="remote">the remote file of the current operation</param>
		/// <param name="canBeCancelled">if the event can be cancelled</param>
		/// <param name="cancel">if the event is cancelled</param>
		/// <param name="ex">the cause of the event</param>
		internal FTPSyncEventArgs (FTPFile local, FTPFile remote, bool canBeCancelled, bool cancel, Exception ex) : base(canBeCancelled, cancel, ex)
		{
			// Either file may be null when no single file is being processed, and the properties
			// return that null unchanged.
			this.local = local;
			this.remote = remote;
		}

		/// <summary>
		/// Returns the local file that is the target or source of the current operation
		/// or null if no single file is being processed
		/// </summary>
		public FTPFile LocalDirectory
		{
			// Despite the property name, this is the file passed as local, which need not be a
			// directory.
			get
			{
				return local;
			}
		}

		/// <summary>
		/// Returns the remote file that is the target or source of the current operation
		/// or null if no single file is being processed
		/// </summary>
		public FTPFile RemoteDirectory
		{
			get
			{
				return remote;
			}
		}

		/// <summary>
		/// Returns the results object from the operation in progress
		/// </summary>
		public FTPSyncResults Results
		{
			get
			{
				return theResults;
			}
		}
	}

}
