using System;
using System.Threading;
using System.Reflection;
using System.Text;
using EnterpriseDT.Util;
using EnterpriseDT.Util.Debug;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// Instance of an asynchronous call to FTPConnection object.
	/// </summary>
	public class FTPTask: IAsyncResult
	{
		#region Task Status Enum
		
		public enum TaskStatus
		{
			Queued,
			Running,
			Completed,
			Cancelled
		};
		
		#endregion

		protected ExFTPConnection conn;
		
		#region Public Properties
		
		/// <summary>
		/// The connection being used by this task.
		/// </summary>
		public ExFTPConnection Connection 
		{
			get 
			{
				return conn;
			}
		}
		
		/// <summary>
		/// The TaskIdentifier of this task task.
		/// </summary>
		public int TaskID
		{
			get
			{
				return taskID;
			}
		}
		
		/// <summary>
		/// Whether a connection is from the pool (or raw).
		/// </summary>
		public bool UsePool
		{
			get
			{
				return usePool;
			}
		}

		/// <summary>
		/// The context of this task.
		/// </summary>
		internal ExCultureInfo GetContext()
		{
			return culture;
		}

		/// <summary>
		/// The method of this task.
		/// </summary>
		public MethodInfo Method
		{
			get 
			{
				return method;
			}
		}

		/// <summary>
		/// Arguments of this task.
		/// </summary>
		public object[] Arguments
		{
			get 
			{
				return args;
			}
		}

		/// <summary>
		/// Callback used for async notification of this task 
		/// completion. May be null.
		/// </summary>
		internal AsyncCallback GetCallback()
		{
			return callback;
		}

		/// <summary>
		/// The exception that occured in this task, or null if one did
		/// not occur.
		/// </summary>
		internal Exception GetException()
		{
			return exception;
		}

		/// <summary>
		/// Sets the exception that occured in this task.
		/// </summary>
		internal void SetException(Exception value)
		{
			exception = value;
		}

		#endregion

		#region Internal properties
		
		/// <summary>
		/// Status of this task.
		/// </summary>
		public TaskStatus Status
		{
			get 
			{
				return statuas;
			}
			set
			{
				statuas=value;
			}
		}

		/// <summary>
		/// The return value from the task (if task failed, re-throws
		/// the exception that caused the failure).
		/// </summary>
		internal virtual Object ReturnValue
		{
			get
			{
				// wait for completion
				WaitForCompletion();

				return returnValue;
			}
			set
			{
				returnValue=value;
			}
		}
		
		/// <summary>
		/// The method identifier representing this operation.
		/// </summary>
		public MethodIdentifier MethodIdentifier
		{
			get 
			{
				return methodIdentifier;
			}
		}
		#endregion
		
		#region Public Methods

		/// <summary>
		/// Cancel this task from execution.
		/// </summary>
		/// <returns>true if the task was cancelled before it was completed</returns>
		public bool Cancel()
		{
			// Cancellation is delegated to the connection that created the task. The cast throws
			// if instance is not an ExFTPConnection.
			return ((ExFTPConnection)instance).CancelTask((IAsyncResult)this);
		}
		#endregion

		#region IAsyncResult Methods

		/// <summary>
		/// Gets the object passed as the state argument when an asynch
		/// operation was initiated.
		/// </summary>
		public object AsyncState
		{
			get 
			{
				return state;
			}
		}

		/// <summary>
		/// Gets whether the asynchronous operation has been completed synchronously.
		/// </summary>
		/// <returns>true if the operation is completed synchronously; otherwise, false.</returns>
		public bool CompletedSynchronously
		{
			get 
			{
				// Always false, because tasks are queued for later execution and never run inline.
				return false;
			}
		}

		/// <summary>
		/// Gets the <see cref="WaitHandle"/> used to wait for an asynchronous operation to 
		/// complete.
		/// </summary>
		/// <returns>The <see cref="WaitHandle"/> used to wait for an 
		/// asynchronous operation to complete.</returns>
		public WaitHandle AsyncWaitHandle
		{
			get 
			{
				return waitHandle;
			}
		}

		/// <summary>
		/// Gets whether the asynchronous operation has completed.
		/// </summary>
		/// <returns>true if the operation has completed; otherwise, false.</returns>
		public bool IsCompleted
		{
			get 
			{
				return completed;
			}
		}
		#endregion

		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		internal FTPTask(object instance, int taskID, bool usePool,
			ExCultureInfo context,
			AsyncCallback callback, 
			object state, 
			MethodIdentifier methodIdentifier,
			params object[] arguments) 
		{
			this.instance = instance;
			this.taskID = taskID;
			this.callback = callback;
			this.state = state;
			this.args = arguments;
			this.usePool = usePool;
			this.culture = context;
			this.methodIdentifier=methodIdentifier;

			// The method is resolved at construction time, so an unmatched identifier or unmatched
			// arguments throw MissingMethodException before the task is queued.
			method = FindTaskMethod(instance.GetType(), 
				methodIdentifier, arguments);
				  
		}



		/// <summary>
		/// Finds the most appropriate method required to execute the task
		/// with specified attributes and parameters.
		/// </summary>
		/// <param name="type">the type declaring the method</param>
		/// <param name="methodIdentifier">identifies the method through custom
		/// attributes</param>
		/// <param name="arguments">the task parameters to match the method parameters with</param>
		/// <returns>MethodInfo</returns>
		private MethodInfo FindTaskMethod(Type type, MethodIdentifier methodIdentifier, object[] arguments)
		{
			// get public and non-public instance methods
			BindingFlags flags = BindingFlags.Instance
				| BindingFlags.Public | BindingFlags.NonPublic;
			
			foreach (MethodInfo mi in type.GetMethods(flags))
			{
				foreach (object attr in mi.GetCustomAttributes(true))
				{
					// find matching method identifier
					if (attr is MethodIdentifierAttribute)
					{
						MethodIdentifierAttribute mid = (MethodIdentifierAttribute)attr;
						if (mid.Identifier == methodIdentifier)
						{
							
							// has same number of arguments, match by type
							// where the arguments are not-null
							Type[] jTypes = mid.ArgumentTypes;
	
							// must have the same number of arguments
							if (jTypes.Length != arguments.Length)
								break;

							bool argsMatch = true;

							for (int a=0;
								a < jTypes.Length && argsMatch != false;
								a++)
							{
								Type parameterType = jTypes[a];
								object argument = arguments[a];

								// if the argument isn't null, ensure that the
								// arguments match
								if (argument != null
									&& !(parameterType.IsAssignableFrom(
									argument.GetType())))
								{
									argsMatch = false;
								}
							}
						
							// all arguments match, return method
							if (argsMatch)
								return mi;

						}
					}
				}
			}
			
			// Reached when no method carries a matching identifier together with compatible
			// argument types.
			throw new MissingMethodException(type.FullName, methodIdentifier.ToString());
		}

		/// <summary>
		/// Sets the connection for this task
		/// </summary>
		/// <param name="conn">the connection</param>
		internal void SetConnection(EnterpriseDT.Net.Ftp.ExFTPConnection conn)
		{
			// Marks the task completed and releases any thread blocked in WaitForCompletion. The
			// connection has to be assigned before the signal.
			this.conn = conn;
			
			completed = true;
			waitHandle.Set();
		}
		
		/// <summary>
		/// Wait for the execution to end
		/// </summary>
		internal void WaitForCompletion()
		{
			// The flag avoids waiting and logging once the task has finished. The event stays set
			// after that, so WaitOne would also return at once.
			if (!completed)
			{
				logger.Log(Level.ALL, "Awaiting task completion signal: " + this.ToString());
				waitHandle.WaitOne();
				logger.Log(Level.ALL, "Received task completion signal: " + this.ToString());
			}
			
			// A failure is re-thrown to whoever waits, including ReturnValue readers, and this
			// happens on every call.
			if (exception != null)
				// whatever exception occurred (roll it up)
				throw exception;
		}
		#endregion

		#region Private Methods
		
		/// <summary>
		/// Returns the task name
		/// </summary>
		/// <returns>the name</returns>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			
			// Relies on method having been set, which the constructor guarantees.
			sb.AppendFormat("[ID={0}] {1}(", taskID, method.Name);
			
			for (int i=0; i<args.Length; i++)
			{
				if (i > 0)
					sb.Append(", ");

				sb.AppendFormat("{0}=\"{1}\"", args[i] != null ? args[i].GetType().Name : "null", args[i]);
			}

			sb.Append(")");

			return sb.ToString();
		}
		#endregion

		#region Private Variables
		private readonly Logger logger = Logger.GetLogger("FTPTask");

		private	object instance;
		private int taskID;

		private bool usePool;

		private	object returnValue;
		private	TaskStatus statuas;
		/// <summary>
		/// Manual reset, so every waiter is released and later waits do not block.
		/// </summary>
		private	ManualResetEvent waitHandle = new ManualResetEvent(false);
		private bool completed;
		private	MethodInfo method;
		private	object[] args;
		private ExCultureInfo culture;
		private	AsyncCallback callback;
		private	Object state;

		/// <summary>
		/// The method identifier for this task
		/// </summary>
		private MethodIdentifier methodIdentifier;

		/// <summary>
		/// The exception responsible for failing this task
		/// </summary>
		private Exception exception=null;
		#endregion



	}
}
