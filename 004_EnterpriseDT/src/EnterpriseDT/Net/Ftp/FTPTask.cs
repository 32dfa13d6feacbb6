using System;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using EnterpriseDT.Util;
using EnterpriseDT.Util.Debug;
using PoolLeasing;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// Represents a task that is executed, asynchronously or synchronously, by an <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection"/>.
	/// </summary>
	/// <remarks>
	///	<para>An AsyncCallback can be optionally specified with each ExFTPConnection task, and an application thread can wait
	/// for tasks using the AsyncWaitHandle inherited from IAsyncResult.</para>
	///	<para>Tasks that complete with an error will store this error in an Exception property, and will re-raise the exception
	/// when they are awaited.</para>
	/// </remarks>
	public class FTPTask : IAsyncResult
	{
		private Logger log = Logger.GetLogger("FTPTask");
		protected ExFTPConnection conn;
        private object connLock = null;
		private TaskStatus status;
		private bool usePool;
		private int taskID;
		private PooledConnectionLease context;
		private MethodIdentifier methodIdentifier;
		private MethodInfo methodInfo;
		private object[] arguments;
		private AsyncCallback callback;
		private object state;
		private bool isDone;
		private ManualResetEvent operationComplete = new ManualResetEvent(false);
		private object result;
		private Exception storedException;

		/// <summary>
		///  Constructs an FTPTask instance.
		/// </summary>
		/// <param name="instance">Executing instance of class supporting this method</param>
		/// <param name="taskID">ID of the task within a connection</param>
		/// <param name="usePool">True if connection is a pooled connection</param>
		/// <param name="context">Context of execution when running instance</param>
		/// <param name="callback">Optional callback</param>
		/// <param name="state">Optional state</param>
		/// <param name="methodIdentifier">Unique identifier of method to call</param>
		/// <param name="arguments">Method arguments</param>
		internal FTPTask(object instance, int taskID, bool usePool, PooledConnectionLease context,
			AsyncCallback callback, object state, MethodIdentifier methodIdentifier, params object[] arguments)
		{
			// The instance is kept for Cancel, which casts it to ExFTPConnection. Any other type
			// makes Cancel throw InvalidCastException.
			this.connLock = instance;
			this.taskID = taskID;
			this.callback = callback;
			this.state = state;
			this.arguments = arguments;
			this.usePool = usePool;
			this.context = context;
			this.methodIdentifier = methodIdentifier;
			// Resolved here so an unknown identifier or unsuitable arguments fail at construction,
			// and Method and ToString never see null.
			methodInfo = LookupMethod(instance.GetType(), methodIdentifier, arguments);
		}

		/// <summary>
		/// Finds the instance method whose MethodIdentifierAttribute equals methodID and whose
		/// declared argument types accept args. Throws MissingMethodException when none fits.
		/// </summary>
		private MethodInfo LookupMethod(Type klass, MethodIdentifier methodID, object[] args)
		{
			// Non-public methods are searched too, so internal operations can be selected by their
			// identifier attribute.
			BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
			MethodInfo[] methodInfos = klass.GetMethods(bindingFlags);
			foreach (MethodInfo methodInfo in methodInfos) {
				foreach (object attrObject in methodInfo.GetCustomAttributes(true)) {
					if (attrObject is MethodIdentifierAttribute) {
						MethodIdentifierAttribute identifierAttr = (MethodIdentifierAttribute)attrObject;
						if (identifierAttr.Identifier == methodID) {
							Type[] argumentTypes = identifierAttr.ArgumentTypes;
							// A count mismatch leaves only this method's attributes. The outer
							// loop goes on to the next method, so methods sharing an identifier
							// are tried in turn.
							if (argumentTypes.Length != args.Length)
								break;
							bool compatibleArgs = true;
							for (int a = 0; a < argumentTypes.Length && compatibleArgs != false; a++) {
								Type argumentType = argumentTypes[a];
								object value = args[a];
								// A null argument is accepted for any declared type. With nulls,
								// the first method in reflection order with the right count wins.
								if (value != null && !argumentType.IsAssignableFrom(value.GetType())) {
									compatibleArgs = false;
								}
							}
							if (compatibleArgs) {
								return methodInfo;
							}
						}
					}
				}
			}
			throw new MissingMethodException(klass.FullName, methodID.ToString());
		}

		/// <summary>
		/// Marks the task as done and signals any waiting threads.
		/// </summary>
		/// <param name="conn">ExFTPConnection under which this task is now operating</param>
		internal void SignalCompletion(ExFTPConnection conn)
		{
			// The connection and done flag are set before the event, so a thread woken by it sees
			// both. Result and Exception must be set before this call, because waiters read them
			// as soon as the event is set.
			this.conn = conn;
			this.isDone = true;
			operationComplete.Set();
		}

		/// <summary>
		/// Waits for a task to complete and throws any stored exception.
		/// </summary>
		internal void WaitForCompletion()
		{
			// The event is manual-reset and never reset, so later waits would return at once
			// anyway. This check only skips the wait and its log lines.
			if (!isDone) {
                log.Log(Level.ALL, "Awaiting task completion signal: " + this.ToString());
				operationComplete.WaitOne();
                log.Log(Level.ALL, "Received task completion signal: " + this.ToString());
            }
			if (storedException != null) {
				log.Info("Throwing stored exception for {0}: {1}", this.ToString(), storedException.Message);
				// The same stored exception is thrown on every call, so each GetResult after a
				// failure throws again. Throwing it this way replaces its stack trace with this
				// point.
				throw storedException;
			}
		}

		/// <summary>
		/// Gets the ExFTPConnection instance that this task executes on.
		/// </summary>
		public ExFTPConnection Connection
		{
			get { return conn; }
		}

		/// <summary>
		/// Gets the task ID for this task.
		/// </summary>
		public int TaskID
		{
			get { return taskID; }
		}

		/// <summary>
		/// True if this task will use a pooled FTP connection.
		/// </summary>
		public bool UsePool
		{
			get { return usePool; }
		}

		internal PooledConnectionLease GetContext()
		{
			return context;
		}

		/// <summary>
		/// Gets the MethodInfo instance for the method that this task will run under.
		/// </summary>
		public MethodInfo Method
		{
			get { return methodInfo; }
		}

		/// <summary>
		/// Gets the optional method arguments for this task.
		/// </summary>
		public object[] Arguments
		{
			get { return arguments; }
		}

		internal AsyncCallback GetCallback()
		{
			return callback;
		}

		/// <summary>
		/// Gets or sets the stored exception (if any) for this task.  A stored
		/// exception causes the task to be completed with an error.
		/// </summary>
		internal Exception Exception
		{
			get { return storedException; }
			set { storedException = value; }
		}

		/// <summary>
		/// Gets the state of this task.
		/// </summary>
		public TaskStatus Status
		{
			get { return status; }
			set { status = value; }
		}

		/// <summary>
		/// Gets the task result.
		/// </summary>
		/// <remarks>
		/// Getting the result can cause the calling thread to be
		/// blocked if the task has not yet completed.  This method
		/// will throw a stored exception if the task created one.
		/// </remarks>
		internal virtual object GetResult()
		{
			// Blocks until SignalCompletion. The result is returned only if no exception was
			// stored.
			WaitForCompletion();
			return result;
		}

		/// <summary>
		/// Sets the task result.
		/// </summary>
		internal virtual void SetResult(object value)
		{
			result = value;
		}

		/// <summary>
		/// Opaque identifier for the method that this task will run.
		/// </summary>
		public MethodIdentifier MethodIdentifier
		{
			get { return methodIdentifier; }
		}

		/// <summary>
		/// Attempts to cancel this task before it starts.
		/// </summary>
		/// <returns>True if task could be cancelled</returns>
		public bool Cancel()
		{
			return ((ExFTPConnection)connLock).CancelTask(this);
		}

		#region IAsyncResult Members

		/// <summary>
		/// Gets the optional state parameter for this task.
		/// </summary>
		public object AsyncState
		{
			get { return state; }
		}

		/// <summary>
		/// Always false
		/// </summary>
		public bool CompletedSynchronously
		{
			// False even when the task had already finished before the caller asked.
			get { return false; }
		}

		/// <summary>
		/// Called if user wants to wait for this task to complete.
		/// </summary>
		public WaitHandle AsyncWaitHandle
		{
			// Never reset, so once signalled it stays signalled for every waiter.
			get { return operationComplete; }
		}

		/// <summary>
		/// True if this task is complete
		/// </summary>
		public bool IsCompleted
		{
			get { return isDone; }
		}

		#endregion

		/// <summary>
		/// Gets the state of an FTPTask instance.
		/// </summary>
		public enum TaskStatus
		{
			/// <summary>
			/// Task is ready to be started
			/// </summary>
			Queued,
			/// <summary>
			/// Task is running
			/// </summary>
			Running,
			/// <summary>
			/// Task has run to completion
			/// </summary>
			Completed,
			/// <summary>
			/// Task was cancelled by user
			/// </summary>
			Cancelled
		};

		/// <summary>
		/// Renders the task as a string for logging.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			// Example: task 3 called with "a.txt" and null renders as [ID=3] Name(String="a.txt",
			// null), where Name is the method's name.
			sb.AppendFormat("[ID={0}] {1}(", taskID, methodInfo.Name);
			for (int a = 0; a < arguments.Length; a++) {
				if (a > 0)
					sb.Append(", ");
				if (arguments[a] != null)
					sb.AppendFormat("{0}=\"{1}\"", arguments[a].GetType().Name, arguments[a]);
				else
					sb.Append("null");
			}
			sb.Append(")");
			return sb.ToString();
		}
    }



    /// <summary>
    /// Options controlling how to synchronize 2 file-systems.
    /// </summary>
    /// <remarks>
    ///	<para>This class and its properties can be bound to a PropertyGrid to provide a visual user-interface for configuring an FTP synchronization.</para>
    /// </remarks>
    public class FTPSyncRules : ICloneable 
	{
		private TransferDirection direction = TransferDirection.UPLOAD;
		private bool ignoreCase;
		private bool transferAlways;
		private bool ignoreDate;
		private bool transferNewOnly;
		private bool transferMatchingOnly;
		private bool deleteIfSourceAbsent;
		private bool syncLocalDateAfterDownload;
		private	FTPFilterType filterType;
		private	bool filterOnServer;
		private bool	includeFilesInFilter = true;
		private	string fileNameFilter;
		private System.Text.RegularExpressions.Regex[] fileFilters;
		private FileFilter fileFilterCallback;
		private	bool includeSubdirectories = true;
		private	bool stopOnError = true;

		/// <summary>
		/// Controls the direction of the transfer.
		/// </summary>
		[Category("Synchronization"),
		Description("Controls the direction of synchronization."),
		DefaultValue(TransferDirection.UPLOAD)]
		public TransferDirection Direction
		{
			get { return direction; }
			set { direction = value; }
		}

		/// <summary>
		/// Determines whether or not case is ignored when searching matching file-names.
		/// </summary>
		[Category("Synchronization"),
		Description("Determines whether or not case is ignored when matching file-names."),
		DefaultValue(false)]
		public bool IgnoreCase
		{
			get { return ignoreCase; }
			set
			{
				// Compiled filters are rebuilt with the new value before the field is stored,
				// since computeFilters takes its settings as arguments. With no filter set there
				// is nothing to rebuild.
				if (fileFilters != null)
					fileFilters = computeFilters(fileNameFilter, filterType, value);
				ignoreCase = value;
			}
		}

		/// <summary>
		/// Controls whether files matching the filter string are to be included or excluded.
		/// </summary>
		[Category("Synchronization"),
		Description("Controls whether the filter is an inclusion-filter or an exclusion-filter."),
		DefaultValue(true)]
		public bool IncludeFilesInFilter
		{
			get { return includeFilesInFilter; }
			set { includeFilesInFilter = value; }
		}

		/// <summary>
		/// Controls whether the FileNameFilter is a wildcard-string or a regular expression.
		/// </summary>
		[Category("Synchronization"),
		Description("Controls whether the FileNameFilter should be interpreted as a wildcard string or a regular expression."),
		DefaultValue(FTPFilterType.Wildcard)]
		public FTPFilterType FilterType
		{
			get { return filterType; }
			set
			{
				// Rebuilding before assigning means a pattern invalid as a regular expression
				// throws from this setter and leaves FilterType unchanged.
				if (fileFilters != null)
					fileFilters = computeFilters(fileNameFilter, value, ignoreCase);
				filterType = value;
			}
		}

		/// <summary>
		/// Controls whether wildcard matching is performed on the client or on the server if both support it.
		/// </summary>
		[Category("Synchronization"),
		Description("Controls whether files are filtered on the client (the default) or on the server.  Requires server to support filtering."),
		DefaultValue(false)]
		public bool FilterOnServer
		{
			get { return filterOnServer; }
			set { filterOnServer = value; }
		}

		/// <summary>
		/// Comma-separated list of wildcard or regular expressions determining which files are synchronized.
		/// </summary>
		/// <remarks>
		///	<para>If this string consists of one or more semi-colon or comma separated entries, then each of these entries is taken
		///	to represent an independent wildcard or regular-expression to match.  Thus a string of <c>*.log;*.tmp</c> or a string
		///	of <c>.*\.log;.*\.tmp</c> would allow the files ending in .log or .tmp to be matched to the filter.</para>
		/// </remarks>
		[Category("Synchronization"),
		Description("Comma-separated list of wildcard or regular expressions determining which files are synchronized."),
		DefaultValue(null)]
		public string FileNameFilter
		{
			get { return fileNameFilter; }
			set 
			{
				// Null or blank clears the compiled filters. Otherwise they are compiled at once,
				// so a bad regular expression throws here and neither field changes. The string is
				// stored untrimmed.
				if (value != null && value.Trim() != "")
					fileFilters = computeFilters(value, filterType, ignoreCase);
				else
					fileFilters = null;
				fileNameFilter = value;
			}
		}

		/// <summary>
		/// Optional file filter callback that can be used to filter which files are considered for sychronization.
		/// </summary>
		[Browsable(false)]
		public FileFilter FilterCallback
		{
			get { return fileFilterCallback; }
			set { fileFilterCallback = value; }
		}

		/// <summary>
		/// Controls whether or not dates are taken into consideration when performing file comparisons.
		/// </summary>
		[Category("Synchronization"),
		Description("Controls whether or not dates are taken into consideration when performing file comparisons."),
		DefaultValue(false)]
		public bool IgnoreDate
		{
			get { return ignoreDate; }
			set { ignoreDate = value; }
		}

		/// <summary>
		/// Always transfer files.
		/// </summary>
		/// <remarks>
		///	<para>Setting this property causes files to be transferred regardless of date and size.</para>
		/// </remarks>
		[Category("Synchronization"),
		Description("Causes files to be transferred regardless of date and size."),
		DefaultValue(false)]
		public bool TransferAlways
		{
			get { return transferAlways; }
			set { transferAlways = value; }
		}

		/// <summary>
		/// Indicates whether to transfer only files that do not already exist on destination file system.
		/// </summary>
		[Category("Synchronization"),
		Description("If TransferNewOnly is set then only files that do not exist on the target file-system will be considered."),
		DefaultValue(false)]
		public bool TransferNewOnly 
		{
			get { return transferNewOnly; }
			set { transferNewOnly = value; }
		}

		/// <summary>
		/// Indicates whether to transfer only files that already exist on BOTH the source and destination file system.
		/// </summary>
		[Category("Synchronization"),
		Description("If TransferMatchingOnly is set then only files that exist both on the source and target file-systems will be considered."),
		DefaultValue(false)]
		public bool TransferMatchingOnly
		{
			get { return transferMatchingOnly; }
			set { transferMatchingOnly = value; }
		}

		/// <summary>
		/// Indicates whether files existing on the destination but are absent on the source should be deleted.
		/// </summary>
		[Category("Synchronization"),
		Description("When set, this flag will advise that if a file exists on the target but not on the source then that file should be deleted."),
		DefaultValue(false)]
		public bool DeleteIfSourceAbsent 
		{
			get { return deleteIfSourceAbsent; }
			set { deleteIfSourceAbsent = value; }
		}

		/// <summary>
		/// Causes the local date to be updated to the remote date after a download.
		/// </summary>
		[Category("Synchronization"),
		Description("Causes the local date to be set to that of the remote file after download."),
		DefaultValue(false)]
		public bool SyncLocalDateAfterDownload
		{
			get { return syncLocalDateAfterDownload; }
			set { syncLocalDateAfterDownload = value; }
		}

		/// <summary>
		/// Indicates whether subdirectories of the source file system should be considered.
		/// </summary>
		[Category("Synchronization"),
		Description("Causes files in subdirectories to be included"),
		DefaultValue(true)]
		public bool IncludeSubdirectories
		{
			get { return includeSubdirectories; }
			set { includeSubdirectories = value; }
		}

		/// <summary>
		/// Stops synchronizing files at the first exception.
		/// </summary>
		[Category("Synchronization"),
		Description("Causes synchronization to stop when errors occur."),
		DefaultValue(true)]
		public bool StopOnError
		{
			get { return stopOnError; }
			set { stopOnError = value; }
		}

		internal System.Text.RegularExpressions.Regex[] GetCompiledFilters()
		{
			return fileFilters;
		}

		internal static FTPSyncRules CreateAllFiles(TransferDirection direction, bool includeSubdirectories)
		{
			// "*" compiles to the single pattern ".*". At this point the filter type is still
			// Wildcard and matching is case-sensitive.
			return new FTPSyncRules() {
				Direction = direction,
				TransferAlways = true,
				FileNameFilter = "*",
				IncludeSubdirectories = includeSubdirectories,
			};
		}

		private System.Text.RegularExpressions.Regex[] computeFilters(string filterString,
			FTPFilterType filterType, bool ignoreCase)
		{
			// Entries are split on both ';' and ',' and are not trimmed, so "*.log; *.tmp" yields
			// a second pattern that starts with a space. An empty entry, as from a trailing
			// separator, compiles to an empty pattern, which matches any name.
			String[] filterStrings = filterString.Split(new char[] {';',','});
			System.Text.RegularExpressions.Regex[] filters = new System.Text.RegularExpressions.Regex[filterStrings.Length];
			for (int a = 0; a < filterStrings.Length; a++) {
				string filter = filterStrings[a];
				if (filterType != FTPFilterType.RegularExpression) {
					// Backslash must stay first in this list. Escaping it after the others would
					// double the backslashes just added in front of them. Example: "a.b" becomes
					// "a\.b", not "a\\.b".
					const string escapeChars = "\\+.{}[]^$()";
					foreach (char  escapeChar in escapeChars) {
						filter = filter.Replace(escapeChar.ToString(), @"\" + escapeChar);
					}
					// Wildcards are translated only after escaping, so the dots they introduce are
					// not escaped again. Example: "*.log" becomes "*\.log", then ".*\.log". No ^
					// or $ anchors are added here.
					filter = filter.Replace("*", ".*");
					filter = filter.Replace("?", ".");
				}
				filters[a] = new System.Text.RegularExpressions.Regex(filter, ignoreCase ? System.Text.RegularExpressions.RegexOptions.IgnoreCase : System.Text.RegularExpressions.RegexOptions.None);
			}
			return filters;
		}

		/// <summary>
		/// Returns a shallow copy of this instance.
		/// </summary>
		/// <returns>Copied instance</returns>
		public object Clone()
		{
			// The copy shares the compiled filter array and the callback. Setting FileNameFilter
			// on either instance replaces only that instance's array reference.
			return this.MemberwiseClone();
		}
	}

	/// <summary>
	/// Contains the completion results of an FTP synchronization pass.
	/// </summary>
	/// <remarks>
	///	<para>Each instance of this class can be inspected to determine:
	///	<list type="bullet">
	///	<item>the remote directories searched</item>
	///	<item>the number of files successfully transferred</item>
	///	<item>the number of files that could not be transferred, or had other errors</item>
	///	</list>
	///	</para>
	/// </remarks>
	public class FTPSyncResults
	{
		/// <summary>
		/// Taken by AddResult so that jobs and the three tables stay in step across concurrent
		/// calls.
		/// </summary>
		private	object lck = new object();
		private	ArrayList jobs = new ArrayList();	// of FileSyncPair
		private	Hashtable jobActions = new Hashtable();	// from FileSyncPair to FileAction
		private	Hashtable jobSuccess = new Hashtable();	// from FileSyncPair to bool
		/// <summary>
		/// Keyed both by file pairs and by remote directory strings, so one table serves both
		/// GetException overloads.
		/// </summary>
		private Hashtable jobExceptions = new Hashtable(); // from FileSyncPair or remote directory to Exception
		private ArrayList jobSearches = new ArrayList();

		/// <summary>
		/// Walks depth first. An entry with non-null Children is taken as a directory, listed
		/// before its subdirectories, and given any exception stored in list under its combined
		/// path.
		/// </summary>
		internal void CollectDirectories(FTPFile[] files, string cwd, Hashtable list)
		{
			foreach (FTPFile file in files) {
				if (file.Children != null) {
					string remoteFile = PathUtil.Combine(cwd, file.Name);
					if (list.ContainsKey(remoteFile))
						jobExceptions[remoteFile] = list[remoteFile];
					jobSearches.Add(remoteFile);
					CollectDirectories(file.Children, remoteFile, list);
				}
			}
		}

		internal void AddResult(FTPFileSyncPair job, FTPSyncFileAction action, bool success, Exception exception)
		{
			lock (lck) {
				// Adding the same pair twice lists it twice in jobs while the tables keep only the
				// latest values. Both entries then count with the last outcome. A null exception
				// is stored as null.
				jobs.Add(job);
				jobActions[job] = action;
				jobSuccess[job] = success;
				jobExceptions[job] = exception;
			}
		}

		internal void ClearResults()
		{
			// Only the per-file data is cleared. Directory entries and stored exceptions are kept.
			jobs.Clear();
			jobActions.Clear();
			jobSuccess.Clear();
		}

		/// <summary>
		/// An array of remote directories traversed.
		/// </summary>
		/// <remarks>
		/// These will include all subdirectories for a file synchronization.
		/// </remarks>
		public string[] RemoteDirectories
		{
			get { return (string[])jobSearches.ToArray(typeof(string)); }
		}

		/// <summary>
		/// An array of file jobs.
		/// </summary>
		/// <remarks>
		/// It can be used to query the action and success status of each file.  To find the exceptions that caused failures, use <see cref="GetException(EnterpriseDT.Net.Ftp.FTPFileSyncPair)"/>.
		/// </remarks>
		public FTPFileSyncPair[] FilePairs
		{
			get { return (FTPFileSyncPair[])jobs.ToArray(typeof(FTPFileSyncPair)); }
		}

		/// <summary>
		/// Returns a file action associated with a given job.
		/// </summary>
		/// <param name="filePair">A file pair</param>
		/// <returns>The action associated with a file pair</returns>
		public FTPSyncFileAction GetFileAction(FTPFileSyncPair filePair)
		{
			if (jobActions.ContainsKey(filePair) == false)
				throw new ArgumentOutOfRangeException("No such file-pair: " + filePair.RelativePath);
			return (FTPSyncFileAction)jobActions[filePair];
		}

		/// <summary>
		/// Indicates whether a file pair synchronization action succeeded.
		/// </summary>
		/// <param name="filePair">A file pair</param>
		/// <returns>True if synchronization succeeded</returns>
		public bool GetActionSucceeded(FTPFileSyncPair filePair)
		{
			// jobSuccess is written together with jobActions in AddResult, so a key present in one
			// is present in the other.
			if (jobActions.ContainsKey(filePair) == false)
				throw new ArgumentOutOfRangeException("No such file-pair: " + filePair.RelativePath);
			return (bool)jobSuccess[filePair];
		}

		/// <summary>
		/// Returns the exception associated with the synchronization of a given file.
		/// </summary>
		/// <param name="filePair">A file pair</param>
		/// <returns>An exception that occurred during a synchronization</returns>
		public Exception GetException(FTPFileSyncPair filePair)
		{
			// Hashtable returns null for a missing key, so an unknown pair, or one stored without
			// an exception, gives null rather than throwing.
			return (Exception)jobExceptions[filePair];
		}

		/// <summary>
		/// Returns the exception associated with the scanning of a remote directory.
		/// </summary>
		/// <param name="directory">Remote directory</param>
		/// <returns>Synchronization exception</returns>
		public Exception GetException(string directory)
		{
			// Null for a directory with no stored exception or one never traversed.
			return (Exception)jobExceptions[directory];
		}

		/// <summary>
		/// Returns the total number of individual file synchronizations.
		/// </summary>
		public int TotalCount
		{
			get { return jobs.Count; }
		}

		/// <summary>
		/// Returns the total number of successful file synchronizations.
		/// </summary>
		public int SuccessCount
		{
			get
			{
				// Each count rescans all jobs. SuccessCount plus FailureCount always equals
				// TotalCount.
				int count = 0;
				foreach (FTPFileSyncPair job in jobs) {
					if (GetActionSucceeded(job))
						count++;
				}
				return count;
			}
		}

		/// <summary>
		/// Returns the total number of unsuccessful file synchronizations.
		/// </summary>
		public int FailureCount
		{
			get
			{
				int count = 0;
				foreach (FTPFileSyncPair job in jobs) {
					if (GetActionSucceeded(job) == false)
						count++;
				}
				return count;
			}
		}

		/// <summary>
		/// Renders a non-verbose string containing a summary of the outcome of the synchronization.
		/// </summary>
		/// <remarks>
		/// Equivalent to calling <see cref="EnterpriseDT.Net.Ftp.FTPSyncResults.ToString(bool)"/> with verbose set to false.
		/// </remarks>
		/// <returns>Summary of synchronization results</returns>
		public override string ToString()
		{
			return ToString(false);
		}

		/// <summary>
		/// Renders a string containing a (non) verbose summary of the outcome of the synchronization.
		/// </summary>
		/// <param name="verbose">Set to true to receive a verbose summary</param>
		/// <returns>Summary of synchronization results</returns>
		public string ToString(bool verbose)
		{
			StringBuilder sb = new StringBuilder();
			// Invariant culture and "\n" endings keep the summary identical on every system.
			sb.AppendFormat(CultureInfo.InvariantCulture, "Remote directories: {0}\n", jobSearches.Count);
			if (verbose) {
				foreach (string searchDir in jobSearches) {
					Exception exception = GetException(searchDir);
					sb.AppendFormat(CultureInfo.InvariantCulture, "  {0}: {1}\n", searchDir, exception == null ? "OK" : exception.Message);
				}
			}
			sb.AppendFormat(CultureInfo.InvariantCulture, "Total files: {0}\n", TotalCount);
			sb.AppendFormat(CultureInfo.InvariantCulture, "Successes:   {0}\n", SuccessCount);
			if (verbose) {
				foreach (FTPFileSyncPair job in FilePairs) {
					if (GetActionSucceeded(job))
						sb.AppendFormat(CultureInfo.InvariantCulture, "  {0}: {1} OK\n", job.RelativePath, GetFileAction(job));
				}
			}
			sb.AppendFormat(CultureInfo.InvariantCulture, "Failures:    {0}\n", FailureCount);
			if (verbose) {
				foreach (FTPFileSyncPair job in FilePairs) {
					if (GetActionSucceeded(job) == false)
						sb.AppendFormat(CultureInfo.InvariantCulture, "  {0}: {1} {2}\n", job.RelativePath, GetFileAction(job), GetException(job));
				}
			}
			return sb.ToString();
		}
	}
}
