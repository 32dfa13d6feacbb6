using System;

namespace EnterpriseDT.Net.Ftp
{

	using System;

	/// <summary>
	/// Base class for event arguments from events that can be cancelled,
	/// defining the bulk of the cancelling mechanism.
	/// </summary>
	public class FTPCancelableEventArgs : FTPEventArgs
	{

		private bool cancel;

		private bool canBeCancelled;

		private Exception exception;

		/// <summary>
		/// Constructs a new instance, allowing control over whether the
		/// default for the Cancel property is assertive.
		/// </summary>
		/// <param name="canBeCancelled">Whether the operation may be cancelled.</param>
		/// <param name="defaultCancelValue">If true, then the initial value for
		/// the Cancel property will be true, otherwiese it will be false.
		/// </param>
		/// <param name="ex">The exception that occurred, or null. It is
		/// accessible through the Exception property and determines whether
		/// the Succeeded property returns true or false.
		/// </param>
		protected FTPCancelableEventArgs(bool canBeCancelled, bool defaultCancelValue,
			Exception ex)
		{
			// The starting Cancel value is taken as given, even when canBeCancelled is false.
			this.cancel = defaultCancelValue;
			this.canBeCancelled = canBeCancelled;
			this.exception = ex;
		}

		/// <summary>
		/// Determines whether or not to cancel the kind of operation described by the
		/// event.
		/// </summary>
		/// <remarks>
		/// When the event is first passed to your event handler, the value of this
		/// property will be determined by the defaultCancelValue option provided to
		/// the constructor.
		/// </remarks>
		public virtual bool Cancel
		{
			get
			{
				return (this.cancel);
			}
			set
			{
				// The setter never checks canBeCancelled; that flag is exposed only through
				// CanBeCancelled, for code in this assembly.
				this.cancel = value;
			}
		}

		/// <summary>
		/// Tell accessors within our assembly if cancellation is legal.
		/// </summary>
		internal bool CanBeCancelled()
		{
			return (this.canBeCancelled);
		}

		/// <summary>
		/// True if the attempted operation succeeded.  If the operation failed,
		/// the Exception property will return you a reason why.
		/// </summary>
		public bool Succeeded
		{
			get
			{
				// Success is derived only from the exception being null. A cancelled operation
				// with no exception still reports true.
				return (this.exception == null);
			}
		}

		/// <summary>
		/// An exception if one occurred, or null otherwise.
		/// </summary>
		public Exception Exception
		{
			get
			{
				return (this.exception);
			}
		}
	}
}
