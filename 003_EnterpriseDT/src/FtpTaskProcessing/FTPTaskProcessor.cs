using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Reflection;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.Ftp;
using FtpPooling;
using ConnectionPooling;
using FtpTaskRunning;

namespace FtpTaskProcessing
{
	/// <summary>
	/// Background processor for FTP tasks.
	/// </summary>
	internal class FtpTaskProcessor 
	{
		/// <summary>The client that this is a task processor for.</summary>
		private ExFTPConnection client;
		/// <summary>The collection of tasks to be run.</summary>
		private ArrayList taskQueue = new ArrayList();
		/// <summary>The FTP connection pool</summary>
		private ConnectionPool pool;
    /// <summary>Signalled by OnChildDied.</summary>
		private AutoResetEvent autoResetEvent = new AutoResetEvent(false);
		/// <summary>Logger</summary>
		private Logger logger = Logger.GetLogger("FTPTaskProcessor");

		/// <summary>
		/// Constructs a task processor to be used in background mode.
		/// </summary>
		/// <param name="master">The client that this is a background processor for.</param>
		/// <param name="pool">The connection pool object.</param>
		internal FtpTaskProcessor(ExFTPConnection master, ConnectionPool pool) 
		{
			this.client = master;
			this.pool = pool;
		}

		/// <summary>
		/// Adds a task to the queue.
		/// </summary>
		/// <param name="task">Task to execute.</param>
		/// <returns>The task</returns>
		internal IAsyncResult Execute(FTPTask task) 
		{
			return Execute(task, false);
		}

		/// <summary>
		/// Aborts all tasks in the queue.
		/// </summary>
		/// <param name="abortCause">The cause of socket failure, if any.</param>
		internal void AbortPendingTasks(Exception abortCause) 
		{
			// Tasks are copied out and the queue emptied under the lock. Failing and completing
			// them happens outside it, so error events and callbacks run without holding
			// taskQueue.
			ArrayList abortTasksList = new ArrayList();
		    lock (taskQueue) 
			{
				abortTasksList.AddRange(taskQueue);
				taskQueue.Clear();
			}
			foreach(FTPTask task in abortTasksList) 
			{
				Exception eventException = null;
				// A given cause is reported for every aborted task. Without one, each task gets
				// its own exception that names it.
				if(abortCause != null) 
				{
					eventException = abortCause;
				}
				else
				{
					eventException = 
						new FTPException("Task aborted: " + task);
				}
				FailTask(task, eventException);
				// Queued tasks never received a connection, so they are completed against the
				// master client.
				CompleteTask(task, client);
			}
		}

		/// <summary>
		/// Moves a queued task to the front of the queue.
		/// </summary>
		/// <param name="task">Task to move.</param>
		internal void PrioritizeTask(FTPTask task) 
		{
			lock (taskQueue) 
			{
				// A task that is not queued, because it is running or finished, is left where it
				// is.
				if(taskQueue.IndexOf(task) >= 0) 
				{
					taskQueue.Remove(task);
					taskQueue.Insert(0, task);
				}
			}
		}

		/// <summary>
		/// Cancels a task in the queue.
		/// </summary>
		/// <param name="taskID">ID of the task to cancel</param>
		/// <returns>True if the task was successfully cancelled. False
        /// if the task is still running or doesn't exist.</returns>
		internal bool CancelTask(int taskID) 
		{
			lock (taskQueue) 
			{
				FTPTask cancelledTask = null;
				foreach (FTPTask task in taskQueue) 
				{
					if(task.TaskID == taskID) 
					{
						cancelledTask = task;
						break;
					}
				}
				if(cancelledTask != null) 
				{
					taskQueue.Remove(cancelledTask);
					// Order is: cancelled event, then the exception is set, then completion. A
					// callback run by CompleteTask therefore sees the cancellation exception.
					client.OnTaskCancelled(new FTPTaskEventArgs(cancelledTask));
					cancelledTask.SetException(
						new FTPTaskCancelledException("Task cancelled."));
					CompleteTask(cancelledTask, client);
					return true;
				}
			}
			// Negative IDs are only looked up in the local queue. The pool is never consulted for
			// them.
			if (taskID < 0)
			{
				return false;
			}
			//else we need to check if its using the pool.
			FTPTask pooledTask = pool.DeEnqueueTask(taskID);
			// A task taken back from the pool raises the cancelled event here, then gets the
			// cancellation exception and is completed.
			if (pooledTask != null)
			{
				//since we're not using the queue... we have to do some finishing of tasks here
				client.OnTaskCancelled(new FTPTaskEventArgs(pooledTask));
				pooledTask.SetException(
					new FTPTaskCancelledException("Task cancelled."));
				CompleteTask(pooledTask, client);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Attempts to start executing the specified task
		/// </summary>
		/// <param name="task">Task to execute.</param>
		/// <param name="retry">True if the task is being retried.</param>
		/// <returns>The task</returns>
		private IAsyncResult Execute(FTPTask task, bool retry) 
		{
			ExFTPConnection conn;
			
			lock (taskQueue) 
			{
				//see if we want to handle this client through the pool or not.
				if(task.UsePool && pool.HasMoreConnections())
				{
					//try to get a connection from the pool
					conn = pool.GetConnectionFromPool();
				}
				else
				{
					//else use this connection
					conn = pool.GetMasterConnection();					
				}

				// On a retry the queued event is skipped, so each task raises it once.
				if(retry == false)
				{
					//only raise the queued event the first time in.
					client.OnTaskQueued(new FTPTaskEventArgs(task));
				}

				// With no connection, the task is queued under the same lock that chose the
				// connection. A running thread then picks it up through GetNextTaskToRun.
				if(conn == null)
				{
					//not connection from the pool, none in the connection - so we queue.
					logger.Debug("Queuing task: {0}", task);
					taskQueue.Add(task);
				}
			}//end lock

			if(conn != null)
			{
				logger.Debug("Invoking task on connection {0}: {1}",conn.GetHost(), task);
				// The work item is started outside the lock. The task itself is the IAsyncResult
				// returned.
				ThreadPool.QueueUserWorkItem(new WaitCallback(RunTask),
					new TaskExecutionState(task, conn));
			}
			
			return task;
		}

		/// <summary>
		/// Used to run tasks from a ThreadPool thread. 
		/// </summary>
		/// <param name="state">~TaskExecutionState</param>
		private void RunTask(object state) 
		{
			TaskExecutionState context = (TaskExecutionState)state;
			FTPTask task = context.Task;
			ExFTPConnection conn = context.Connection;
			logger.Log(EnterpriseDT.Util.Debug.Level.ALL, "Entered RunTask on connection {0}", conn.GetHost());
			// The master connection is recognised by reference identity, not by host.
			bool isMaster = ReferenceEquals(conn, client);
			PoolLease locker = null;
			try 
			{
				do 
				{
					logger.Log(EnterpriseDT.Util.Debug.Level.ALL, "Preparing task on connection {0}: {1}", conn.GetHost(), task);
					conn.Prepare(task);
					// Only non-master connections are connected here. The master is used in
					// whatever state it is in.
					if (isMaster == false && conn.IsConnected == false) 
					{
                        conn.Connect();
					}
					OnTaskStarted(new FTPTaskEventArgs(task));

					try 
					{
						if (isMaster) 
						{
							//use this to make sure we use the same connection 
							//for all methods in the command block.
							Monitor.Enter(client);

							if (task.UsePool) 
							{
								// The lease is only taken for pool tasks run on the master. It is
								// released before Monitor.Exit.
								locker = new PoolLease(client);
							}
						}

                        // Skip the login step if the method is going to be connect.  We don't need nor want
                        // to login to perform a connect, but just about every method requires a login.
                        if (task.MethodIdentifier != MethodIdentifier.Connect) 
						{
                            task.GetContext().Login(conn);
                        }

						logger.Debug("Running task on connection {0}: {1}", conn.GetHost(), task);
						// Exceptions thrown by the invoked method arrive wrapped in
						// TargetInvocationException. FailTask unwraps them.
						task.ReturnValue = task.Method.Invoke(conn, task.Arguments);
						logger.Log(EnterpriseDT.Util.Debug.Level.ALL, "Task completed on connection {0}: {1}",conn.GetHost(), task);
					} 
					catch (Exception e) 
					{
						logger.Log(EnterpriseDT.Util.Debug.Level.ALL, "Task failed on connection {0}: {1}", conn.GetHost(), task);
						// A failure inside the task is reported and the loop goes on to the next
						// task. Failures in Prepare, Connect or the started event go to the outer
						// catch instead.
						FailTask(task, e);
					} 
					finally 
					{
						if (isMaster) 
						{
							if(locker != null) 
							{
								locker.Release(client);
								locker = null;
							}
							Monitor.Exit(client);
						}
						// Completion runs on both success and failure.
						CompleteTask(task, conn);
					}


					//get the next task to run - this contains some synchronisation on taskQueue
					task = GetNextTaskToRun(isMaster);
					
				} 
				while(task != null);
				
				//When there are no tasks left to run, return the connection to the pool
				pool.ReturnConnection(conn);
			} 
			catch (Exception e) 
			{
				logger.Error(e);
				// After an outer failure a pooled connection is removed from the pool instead of
				// returned.
				if(isMaster == false)
				{
					//if we're done, return conn to the pool					
					pool.Dequeue(conn);					
				}

				// && binds tighter than ||. The task is retried when there are spare free
				// connections, or when connections are shared and none is free. Otherwise the task
				// fails.
				if((pool.HasSpareConnections() && pool.GetFreeConnectionCount() > 0)
					|| pool.IsSharedConnections() && pool.GetFreeConnectionCount() == 0)
				{					
					//retry
					Execute(task, true);
				}
				else
				{
					//otherwise decide what to do with the task.
					FailTask(task, e);
					CompleteTask(task, conn);
				}

				//if here, then the thread failed
				// RunTask will stop running
				// client may or may not be closed
				if(!client.IsConnected || (pool.IsIntermixedConnections() && !pool.IsSharedConnections())) 
				{
					// Pending tasks are aborted when the master is disconnected, or in intermixed
					// mode without shared connections.
					AbortPendingTasks(e);
				}
			}
			logger.Log(EnterpriseDT.Util.Debug.Level.ALL, "Exiting RunTask on connection {0}", conn.GetHost());
		}//end RunTask

		/// <summary>
		/// Gets the next task to run.
		/// </summary>
		/// <param name="pureThread">True if running on the master connection.</param>
		/// <returns>Task to run (null if no tasks waiting)</returns>
		private FTPTask GetNextTaskToRun(bool pureThread) 
		{
			logger.Log(EnterpriseDT.Util.Debug.Level.ALL, "Next task: {0}, {1}, {2}, {3}", pureThread, pool.IsUsingPool(), pool.IsSharedConnections(), pool.IsIntermixedConnections());
			
			lock (taskQueue) 
			{
				foreach (FTPTask task in taskQueue) 
				{
					 // ^ is true when exactly one of "on master" and "task wants the pool" holds.
					 // The first matching task in queue order wins.
					 if (!pool.HasMoreConnections() || 
							pureThread ^ task.UsePool 
							||  (pureThread && task.UsePool && pool.IsUsingPool()) 
							||  (pureThread && pool.IsIntermixedConnections() && pool.IsSharedConnections())
						)
					{
						// Removing during foreach is allowed here only because the method returns
						// at once and the enumeration never resumes.
						taskQueue.Remove(task);
						return task;
					}
				}
				return null;
			}
		}//end GetNextTaskToRun

        /// <summary>
        /// Marks the task that it is complete and fires an event to signal
        /// task completion.
        /// </summary>
        /// <param name="task">Completed task.</param>
        /// <param name="conn">Connection</param>
        internal void CompleteTask(FTPTask task, ExFTPConnection conn)
        {
            // The connection is recorded before the callback and event, so handlers can read it.
            task.SetConnection(conn);

            // Fire off the callback if specified
            if (task.GetCallback() != null)
            {
                // Callback exceptions are logged and swallowed so the completion event still
                // fires.
                try
                {
                    client.InvokeDelegate(true, true, task.GetCallback(), task);
                    logger.Log(Level.ALL, "Callback complete");
                }
                catch (Exception ex)
                {
                    logger.Error(
                        "Exception thrown while invoking callback",
                        ex);
                }
            }
            client.OnTaskCompleted(new FTPTaskEventArgs(task));

            // Cleared last, after the handlers have run.
            conn.Prepare(null);
        }//end CompleteTask


		/// <summary>
		/// Fires an event to signal that an task is beginning execution.
		/// </summary>
		/// <param name="args">~FTPTaskEventArgs.</param>
		private void OnTaskStarted(FTPTaskEventArgs args) 
		{
			client.OnTaskRunning(args);
		}

		/// <summary>
		/// Signals the wait event.
		/// </summary>
		/// <param name="sender">Event sender.</param>
		/// <param name="args">~FTPTaskEventArgs.</param>
		private void OnChildDied(Object sender, FTPTaskEventArgs args) 
		{
			lock (autoResetEvent) 
			{
				// AutoResetEvent releases a single waiter, then resets itself.
				autoResetEvent.Set();
			}
		}

		/// <summary>
		/// Handles exceptions from any task thread - develops the correct Exceptions
		/// to give to the client and then signals the event error handler
		/// for the client.
		/// </summary>
		/// <param name="task">Task in progress.</param>
		/// <param name="e">Exception</param>
		internal void FailTask(FTPTask task, Exception e) 
		{
			// Unwraps nested reflection wrappers so the error event carries the real cause.
			while(e is System.Reflection.TargetInvocationException)
			{
				e = e.InnerException;							
			}

			task.SetException(e);

			client.OnError(new FTPErrorEventArgs(e, task.Method.Name,task.Arguments));
		}
	}//end class

}//end namespace
