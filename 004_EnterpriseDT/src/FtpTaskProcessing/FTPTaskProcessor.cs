using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Util;
using EnterpriseDT.Util.Debug;
using ConnectionManagement;
using PoolLeasing;
using FtpTaskRunning;

namespace FtpTaskProcessing
{
	/// <summary>
	/// Runs queued FTP tasks on pooled, cloned or main connections, keeping tasks that find no free
	/// connection in taskQ until a running worker picks them up.
	/// </summary>
	internal class FtpTaskProcessor
	{
		private Logger log = Logger.GetLogger("FTPTaskProcessor");

		/// <summary>
		/// Guarded by itself
		/// </summary>
		private ArrayList taskQ = new ArrayList();

		/// <summary>
		/// Guarded by itself
		/// </summary>
		private AutoResetEvent wakeUp =  new AutoResetEvent(false);

		/// <summary>
		/// Immutable
		/// </summary>
		private ExFTPConnection mainConnection;

		/// <summary>
		/// Immutable
		/// </summary>
		private ConnectionPool connectionPool;

		/// <summary>
		/// Sets the connection and connection pool.
		/// </summary>
		internal FtpTaskProcessor(ExFTPConnection mainConnection, ConnectionPool connectionPool)
		{
			this.mainConnection = mainConnection;
			this.connectionPool = connectionPool;
		}

		internal IAsyncResult EnqueueTask(FTPTask task)
		{
			return BeginTask(task, false);
		}

		internal void AbortQueuedTasks(Exception ex)
		{
			log.Debug("Purging task queue");
			// Snapshot and clear under the lock, then fail tasks outside it so event handlers and
			// callbacks never run while taskQ is held.
			ArrayList tasks = new ArrayList();
			lock (taskQ){
				tasks.AddRange(taskQ);
				taskQ.Clear();
			}
			foreach (FTPTask task in tasks){
				// A null ex gives each task its own message naming that task.
				Exception t = (ex != null) ? ex : new FTPException("Task aborted: " + task);
				FailTask(task, t);
				CompleteTask(task, mainConnection);
			}
		}

		internal void PrioritizeTask(FTPTask task)
		{
			lock (taskQ){
				// Only tasks still waiting are moved; running or unknown tasks are ignored.
				if (taskQ.IndexOf(task) >= 0){
					log.Debug("Prioritizing task {0}", task);
					taskQ.Remove(task);
					taskQ.Insert(0, task);
				}
			}
		}

		internal bool CancelTask(int taskID)
		{
			lock (taskQ)
			{
				FTPTask task = null;
				foreach (FTPTask t in taskQ)
				{
					if (t.TaskID == taskID)
					{
						task = t;
						break;
					}
				}
				if (task != null)
				{
					log.Debug("Cancelling task {0}", task);
					taskQ.Remove(task);
					// Cancelled event fires before the exception is set and the task completed, so
					// handlers see the task before its result changes.
					mainConnection.OnTaskCancelled(new FTPTaskEventArgs(task));
					task.Exception = new FTPTaskCancelledException("Task cancelled.");
					CompleteTask(task, mainConnection);
					return true;
				}
			}
			// A negative ID not found in the queue is never passed on to the pool.
			if (taskID < 0)
			{
				return false;
			}
			FTPTask pooledTask = connectionPool.Cancel(taskID);
			if (pooledTask != null)
			{
				mainConnection.OnTaskCancelled(new FTPTaskEventArgs(pooledTask));
				return true;
			}
			return false;
		}

		/// <summary>
		/// Submits the given task to this task processor.  The task is run asynchronously
		/// by the thread pool.
		/// </summary>
		private IAsyncResult BeginTask(FTPTask task, bool retry)
		{
			log.Debug("BeginTask: {0}", task);
			ExFTPConnection c;
			lock (taskQ)
			{
				// Tasks that do not use the pool, or any task while the pool is disabled, run on a
				// cloned connection instead.
				if (task.UsePool && connectionPool.Enabled){
					c = connectionPool.GetConnection();
				}
				else {
					c = connectionPool.CloneConnection();
				}
				// A retry is already known to listeners, so the queued event fires only on first
				// submission.
				if (!retry){
					mainConnection.OnTaskQueued(new FTPTaskEventArgs(task));
				}
				// No connection free: the task waits in the queue for a worker that finishes its
				// current task.
				if (c == null){
					log.Debug("Queuing task: {0}", task);
					taskQ.Add(task);
				}
			}
			if (c != null){
				log.Debug("Invoking task on connection {0}: {1}", c.LocalEndPoint, task);
				ThreadPool.QueueUserWorkItem(new WaitCallback(RunTask), new TaskExecutionState(task, c));
			}
			return task;
		}


		private delegate void SlaveTaskCallback(FTPTask task, ExFTPConnection slaveConnection);

		/// <summary>
		/// This is the method that is called on a thread in ThreadPool by
		/// BeginTask.  It obtains the next FTPTask from the task queue, and
		/// executes it on the given connection (obtained from the pool).
		/// </summary>
		private void RunTask(object a)
		{
			try
			{
				TaskExecutionState tc = (TaskExecutionState)a;
				ExFTPConnection c = tc.Connection;
				Logger.SetTag(c.LogTag);
				FTPTask task = tc.Task;
				log.Log(Level.ALL, "Entered RunTask on connection {0}", c.LocalEndPoint);
				// The main connection is shared with callers, so it is locked per task and never
				// connected here.
				bool isMainConnection = ReferenceEquals(c, mainConnection);
				PooledConnectionLease lease = null;
				try
				{
					do
					{
						log.Log(Level.ALL, "Preparing task on connection {0}: {1}", c.LocalEndPoint, task);
						c.CurrentTask = task;
						if (!isMainConnection && !c.IsConnected)
						{
							c.Connect();
						}
						OnTaskRunning(new FTPTaskEventArgs(task));
						try
						{
							if (isMainConnection)
							{
								//Completion routines are not guarded on the synchronized connection so we must perform some lease
								//management here
								Monitor.Enter(mainConnection);
								if (task.UsePool)
								{
									lease = new PooledConnectionLease(mainConnection);
								}

							}
							//Do not try to forward connect over main connection
							if (task.MethodIdentifier != MethodIdentifier.Connect)
							{
								// Connect tasks skip state setup because the connection is not yet
								// established.
								task.GetContext().Apply(c);
							}
							log.Debug("Running task on connection {0}: {1}", c.LocalEndPoint, task);
							task.SetResult(task.Method.Invoke(c, task.Arguments));
							log.Log(Level.ALL, "Task completed on connection {0}: {1}", c.LocalEndPoint, task);
						}
						catch (Exception t)
						{
							log.Log(Level.ALL, "Task failed on connection {0}: {1}", c.LocalEndPoint, task);
							FailTask(task, t);
						}
						finally
						{
							if (isMainConnection)
							{
								if (lease != null)
								{
									lease.ReturnConnection(mainConnection);
									lease = null;
								}
								Monitor.Exit(mainConnection);
							}
							// Runs whether the task succeeded or failed, so every dequeued task
							// gets completed exactly once.
							CompleteTask(task, c);
						}
						// The worker keeps its connection and drains matching queued tasks before
						// releasing it.
						// Released with the queue locked: a task queued meanwhile is taken here.
						lock (taskQ)
						{
							task = GetNextTask(isMainConnection);
							if (task == null)
								connectionPool.Release(c);
						}
					}
					while (task != null);
				}
				catch (Exception t)
				{
					log.Error(t);
					try
					{
						if (!isMainConnection)
						{
							connectionPool.ReleaseExpectedLease(c);
						}
						//No connection, throw exception or retry task; a task completed before the worker
						//failed (e.g. was aborted) is neither run nor failed again
						if (!task.IsCompleted && ((connectionPool.AutoRequeue && connectionPool.Count > 0) ||
							(connectionPool.FallBackToMainConnection && connectionPool.Count == 0)))
						{
							BeginTask(task, true);
						}
						else if (!task.IsCompleted)
						{
							FailTask(task, t);
							CompleteTask(task, c);
						}
						//Connection lost
						if (!mainConnection.IsConnected || (connectionPool.HasNoMainConnection() && !connectionPool.FallBackToMainConnection))
						{
							AbortQueuedTasks(t);
						}
					}
					catch (Exception t2){
						log.Error(t2);
					}
				}
				log.Log(Level.ALL, "Exiting RunTask on connection {0}", c.LocalEndPoint);
			}
			finally
			{
				Logger.ClearTag();
			}
		}

		private FTPTask GetNextTask(bool isMainConnection)
		{
			log.Debug("Next task: {0}, {1}, {2}, {3}", isMainConnection, connectionPool.Availability, connectionPool.FallBackToMainConnection, connectionPool.HasNoMainConnection());
			lock (taskQ)
			{
				log.Debug("Task queue size = {0}", taskQ.Count);
				foreach (FTPTask task in taskQ)
				{
					log.Debug("Checking task: {0} (UsePool={1})", task, task.UsePool);
					// A task matches when the pool is off, when task and connection kind differ,
					// or when the main connection may take pool tasks. Removing during foreach is
					// safe only because the method returns at once.
					if (!connectionPool.Enabled ||
						isMainConnection ^ task.UsePool ||
						(isMainConnection && task.UsePool && connectionPool.Availability) ||
						(isMainConnection && connectionPool.HasNoMainConnection() && connectionPool.FallBackToMainConnection))
					{
						log.Debug("Next task = {0}", task);
						taskQ.Remove(task);
						return task;
					}
				}
				log.Debug("No next task found");
				return null;
			}
		}

		internal void CompleteTask(FTPTask task, ExFTPConnection connection)
		{
			// Complete runs before callback and completed event, so both observe the final state.
			task.SignalCompletion(connection);
			if (task.GetCallback() != null)
			{
				try
				{
					mainConnection.InvokeDelegate(true, true, task.GetCallback(), new object[] { task });
					log.Log(Level.ALL, "Callback complete: {0}", task);
				}
				catch (Exception ex){
					log.Error("Exception thrown while invoking callback", ex);
				}
			}
			mainConnection.OnTaskCompleted(new FTPTaskEventArgs(task));
			connection.CurrentTask = null;
		}

		private void OnTaskRunning(FTPTaskEventArgs e)
		{
			mainConnection.OnTaskRunning(e);
		}

		private void OnTaskStarted(object o, FTPTaskEventArgs e)
		{
			lock (wakeUp)
			{
				wakeUp.Set();
			}
		}

		/// <summary>
		/// Sets the error flag and the exception that aborted this task.
		/// </summary>
		internal void FailTask(FTPTask task, Exception ex)
		{
			// Unwraps exceptions from Method.Invoke so the stored error is the one the FTP call
			// threw.
			while (ex is TargetInvocationException)
			{
				ex = ex.InnerException;
			}
			task.Exception = ex;
			mainConnection.OnError(new FTPErrorEventArgs(ex, task.Method.Name, task.Arguments));
		}
	}
}
