using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.Ftp;

namespace FtpTaskRunning
{
	/// <summary>
	/// A thread context to be run.
	/// </summary>
	internal class TaskExecutionState
	{
		/// <summary>The task.</summary>
		private FTPTask task;
        /// <summary>The connection.</summary>
		private ExFTPConnection connection;

		/// <summary>
		/// Creates a thread context to run.
		/// </summary>
		/// <param name="task">Task.</param>
		/// <param name="connection">Connection.</param>
		public TaskExecutionState(FTPTask task,ExFTPConnection connection)
		{
            // Pairs a task with its chosen connection, because the ThreadPool callback accepts
            // only one state object.
            this.task = task;
			this.connection = connection;
		}

		/// <summary>Gets the task.</summary>
		public FTPTask Task
		{
			get
			{
				return task;
			}
		}

		/// <summary>Gets the connection.</summary>
		public ExFTPConnection Connection
		{
			get
			{
				return connection;
			}
		}

	}//end class
}//end namespace
