using System;
using System.Collections;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Util.Debug;

namespace ConnectionManagement
{
	/// <summary>
	/// The connections that run a connection's asynchronous tasks: the main connection and, when
	/// concurrent transfers are enabled, copies of it made on demand (at most MaxConnections in
	/// all). A connection is leased to one task runner at a time.
	/// </summary>
	internal class ConnectionPool
	{
		private Logger log = Logger.GetLogger("ConnectionPool");
		private ExFTPConnection main;
		private ArrayList connections = new ArrayList();	// the copies
		private ArrayList leased = new ArrayList();			// copies and main in use
		private bool cloneFailed;
		private int instanceCounter;

		private bool enabled;
		private PoolMode poolMode = PoolMode.Automatic;
		private int maxConnections = 3;
		private bool autoRequeue = true;
		private bool fallBackToMainConnection = true;

		internal ConnectionPool(ExFTPConnection main)
		{
			this.main = main;
		}

		/// <summary>Whether transfers run concurrently on copies of the main connection.</summary>
		internal bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}

		/// <summary>Whether the main connection takes part in concurrent transfers.</summary>
		internal PoolMode PoolMode
		{
			get { return poolMode; }
			set { poolMode = value; }
		}

		/// <summary>Maximum number of connections to the server.</summary>
		internal int MaxConnections
		{
			get { return maxConnections; }
			set
			{
				if (value < 1)
					throw new ArgumentOutOfRangeException("MaxConnections", "At least one connection is needed");
				maxConnections = value;
			}
		}

		/// <summary>Whether a task whose connection failed is queued again.</summary>
		internal bool AutoRequeue
		{
			get { return autoRequeue; }
			set { autoRequeue = value; }
		}

		/// <summary>Whether the main connection runs transfers when no copy can be made.</summary>
		internal bool FallBackToMainConnection
		{
			get { return fallBackToMainConnection; }
			set { fallBackToMainConnection = value; }
		}

		/// <summary>Number of copies in the pool.</summary>
		internal int Count
		{
			get { lock (this) return connections.Count; }
		}

		/// <summary>Whether the main connection may run transfer tasks.</summary>
		internal bool Availability
		{
			get { return poolMode != PoolMode.MainConnectionNotInPool; }
		}

		/// <summary>True if there is no copy of the main connection to run transfers on.</summary>
		internal bool HasNoMainConnection()
		{
			lock (this)
				return connections.Count == 0;
		}

		/// <summary>True if a copy is busy with a task.</summary>
		internal bool HasTasks()
		{
			lock (this)
			{
				foreach (ExFTPConnection c in leased)
					if (!ReferenceEquals(c, main))
						return true;
				return false;
			}
		}

		private int MaxCopies
		{
			get { return Math.Max(1, poolMode == PoolMode.MainConnectionNotInPool ? maxConnections : maxConnections - 1); }
		}

		/// <summary>
		/// Leases a connection for a transfer task: a free copy, a new copy while there are fewer
		/// than allowed, or the main connection if it may run transfers and is free; null if none.
		/// </summary>
		internal ExFTPConnection GetConnection()
		{
			lock (this)
			{
				foreach (ExFTPConnection c in connections)
				{
					if (!leased.Contains(c))
					{
						leased.Add(c);
						return c;
					}
				}
				if (!cloneFailed && connections.Count < MaxCopies)
				{
					ExFTPConnection copy = NewCopy();
					connections.Add(copy);
					leased.Add(copy);
					return copy;
				}
				if ((Availability || (connections.Count == 0 && fallBackToMainConnection)) && !leased.Contains(main))
				{
					leased.Add(main);
					return main;
				}
				return null;
			}
		}

		/// <summary>Leases the main connection for a task that runs on it; null if it is busy.</summary>
		internal ExFTPConnection CloneConnection()
		{
			lock (this)
			{
				if (leased.Contains(main))
					return null;
				leased.Add(main);
				return main;
			}
		}

		private ExFTPConnection NewCopy()
		{
			ExFTPConnection copy = (ExFTPConnection)main.Clone();
			copy.ConcurrentTransferSettings.Enabled = false;
			copy.KeepAliveIdle = false;
			copy._ConnectionInstanceNumber = ++instanceCounter;
			copy.LogTag = new LogTag(main.LogTag + "-" + instanceCounter);
			main.NewEventAggregator().Subscribe(copy);
			log.Debug("Created pooled connection #{0}", instanceCounter);
			return copy;
		}

		/// <summary>Ends the lease of a connection.</summary>
		internal void Release(ExFTPConnection c)
		{
			lock (this)
				leased.Remove(c);
		}

		/// <summary>Ends the lease of a copy that failed and drops it from the pool.</summary>
		internal void ReleaseExpectedLease(ExFTPConnection c)
		{
			lock (this)
			{
				leased.Remove(c);
				if (connections.Contains(c))
				{
					connections.Remove(c);
					cloneFailed = true;
				}
			}
			CloseQuietly(c);
		}

		/// <summary>Cancels the running task with the given ID; returns it, or null if none runs.</summary>
		internal FTPTask Cancel(int taskID)
		{
			ExFTPConnection[] busy;
			lock (this)
				busy = (ExFTPConnection[])leased.ToArray(typeof(ExFTPConnection));
			foreach (ExFTPConnection c in busy)
			{
				FTPTask task = c.CurrentTask;
				if (task != null && task.TaskID == taskID)
				{
					c.CancelTransfer();
					return task;
				}
			}
			return null;
		}

		/// <summary>Starts afresh when the main connection connects.</summary>
		internal void Connect()
		{
			RemoveChannels();
			lock (this)
				cloneFailed = false;
		}

		/// <summary>Closes and drops all copies.</summary>
		internal void RemoveChannels()
		{
			ExFTPConnection[] copies;
			lock (this)
			{
				copies = (ExFTPConnection[])connections.ToArray(typeof(ExFTPConnection));
				connections.Clear();
				foreach (ExFTPConnection c in copies)
					leased.Remove(c);
			}
			foreach (ExFTPConnection c in copies)
				CloseQuietly(c);
		}

		/// <summary>Closes all copies (when the main connection closes).</summary>
		internal void Close(bool abruptClose, Exception ex)
		{
			RemoveChannels();
		}

		private void CloseQuietly(ExFTPConnection c)
		{
			try
			{
				if (c.IsConnected)
					c.Close(true);
			}
			catch (Exception e)
			{
				log.Debug("Closing pooled connection: " + e.Message);
			}
		}
	}
}
