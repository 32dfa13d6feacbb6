using System;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// Event arguments for task-related events.
	/// </summary>
	public class FTPTaskEventArgs : FTPEventArgs
	{
		/// <summary>
		/// The method identifier that was enqueued.
		/// </summary>
		public MethodIdentifier MethodIdentifier
		{
			get
			{
				return task.MethodIdentifier;
			}
		}

		/// <summary>
		/// The arguments to the method that was enqueued.
		/// </summary>
		public object[] MethodsArguments
		{
			get
			{
				return task.Arguments;
			}
		}
		
		/// <summary>
		/// The exception that occured while executing this task.
		/// </summary>
		public System.Exception Exception
		{
			get
			{
				// Null unless the task has failed.
				return task.Exception;
			}
		}
		
		/// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <param name="task"></param>
		internal FTPTaskEventArgs(FTPTask task)
		{
			this.task=task;
			// The ID is copied when the event data is created.
			this.TaskID=task.TaskID;
		}

		private FTPTask task;
	}
}
