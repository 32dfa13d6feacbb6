using System;
using System.IO;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Net.Mail;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Management;

using Microsoft.Win32;

using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Utility;
using EnterpriseDT.Util.Debug;

using Scheduling;
using PlugInHosts;
using SessionContracts;
using ClientConnections;
using Users;
using FtpSessions;
using App.Converters;
using App.Scripting;


namespace EnterpriseDT.Net.FtpServer.Trigger
{
	/// <summary>
	/// Provides event triggers for executing processes.
	/// </summary>
	public class ProcessTrigger : Trigger
	{
		#region Private fields

		private const int PROCESS_JOIN_TIMEOUT_S = 20;
		private const int PROCESS_TYPE_BATCH_FILE = 1;
		private const int PROCESS_TYPE_SHELL_SCRIPT = 2;
		private const int PROCESS_TYPE_JAVASCRIPT = 3;
		private const int PROCESS_TYPE_INLINE_JS = 4;

		private Logger m_log;
		private static int s_maxProcesses = 100;
		private static int s_numProcesses = 0;
		private Dictionary<string, Regex> m_regexes = new Dictionary<string, Regex>();
		private Dictionary<TriggerEventType, List<TriggerDataSet.ProcessRuleRow>> m_rules =
			new Dictionary<TriggerEventType, List<TriggerDataSet.ProcessRuleRow>>();

		// Process config
		private bool m_killOnExit = false;
		private int m_queueTimeout = 0;
		private int m_runTimeout = 0;
		private bool m_alive = true;
		private bool m_runSequentially = false;

		// Objects
		private Server m_server;

		// Paths
		private string m_jsPath = null; // = edtftp.exe
		private string m_workingDir = null; // = FTP Server dir
		private TimedEventThread m_scheduler = new TimedEventThread(new LogTag("Crontab"));

		// Timer rule scheduling
		private Dictionary<int, ScheduleInfo> m_ruleTimedScheduler = new Dictionary<int, ScheduleInfo>();

		// Queue of running processes
		private PendingCounter m_joiner = new PendingCounter();
		private List<Process> m_runningProcesses = new List<Process>();

		#endregion


		public ProcessTrigger()
		{
			m_log = Logger.GetLogger("ProcessTrigger");
		}


		public override void Initialize(IPlugInInfo info)
		{
			// Set the working directory for javascript sessions
			m_workingDir = Path.GetDirectoryName(this.GetType().Assembly.Location);

			// Locate the script engine
			m_jsPath = Path.Combine(m_workingDir, "edtftp.exe");

			// Get a reference to the root Server object
			m_server = (Server)info.ObjectProvider.GetObject("server");

			// Create new DataSet and clear it
			TriggerDataSet ds = new TriggerDataSet();

			// Deserialize configured script rules
			lock (this)
			{

				if (info.PlugInConfiguration != null && info.PlugInConfiguration.Length > 0)
				{
					ds.ReadXml(new StringReader(info.PlugInConfiguration));
				}

				// Clear cache
				m_regexes.Clear();

				// Clear down into simple lists
				m_rules.Clear();

				// We're going to track the Id's of scheduled events and remove from scheduler any that aren't
				// in the rule config
				List<int> scheduledEventsToRemove = new List<int>();
				foreach (string s in m_scheduler.GetEventIds())
				{
					scheduledEventsToRemove.Add(int.Parse(s));
				}

				if (ds.ProcessConfig.Count > 0)
				{
					// Set ProcessConfig properties
					TriggerDataSet.ProcessConfigRow processConfig = ds.ProcessConfig[0];
					m_killOnExit = processConfig.KillOnExit;
					m_queueTimeout = processConfig.QueueTimeout;
					m_runTimeout = processConfig.RunTimeout;
					
					s_maxProcesses = processConfig.MaxProcesses;
					m_runSequentially = !processConfig.IsRunSequentiallyNull() && processConfig.RunSequentially;

					// Allocate each rule to the collection based on event type
					foreach (TriggerDataSet.ProcessRuleRow ruleRow in processConfig.GetProcessRuleRows())
					{
						if (ruleRow.IsEnabledNull() || ruleRow.Enabled)
						{

							foreach (TriggerDataSet.ProcessEventRow eventRow in ruleRow.GetProcessEventRows())
							{
								try
								{
									TriggerEventType evt = (TriggerEventType)Enum.Parse(typeof(TriggerEventType), eventRow.EventType);

									// Create a new collection for this event type if it doesn't exist
									List<TriggerDataSet.ProcessRuleRow> rules;
									if( !m_rules.TryGetValue( evt, out rules ))
									{
										m_rules[ evt ] = rules = new List<TriggerDataSet.ProcessRuleRow>();
									}

									rules.Add(ruleRow);
									rules.Sort((a, b) => (a.RowOrder < b.RowOrder ? -1 : (a.RowOrder == b.RowOrder ? String.Compare(a.Name, b.Name) : 1)));

									// Set up cron callbacks for any timed triggers
									if (evt == TriggerEventType.Timer && !ruleRow.IsScheduleNull())
									{
										int eventId = ConfigureTimedTrigger(ruleRow);
										scheduledEventsToRemove.Remove(eventId);
									}
								}
								catch (Exception e)
								{
									m_log.Error(e);
								}
							}
						}
					}
				}

				// Remove any other scheduled events that are no longer needed
				foreach (int eventId in scheduledEventsToRemove)
				{
					m_log.Info("Removing event {0}", eventId);
					m_scheduler.RemoveEvent(eventId.ToString());
					m_ruleTimedScheduler.Remove(eventId);
				}
			}
		}

		/// <summary>
		/// Registers the schedule of a timed rule and makes sure the scheduler is running.
		/// </summary>
		private int ConfigureTimedTrigger(TriggerDataSet.ProcessRuleRow ruleRow)
		{
			int eventId = ruleRow.ProcessRuleID;
			if (!m_ruleTimedScheduler.ContainsKey(eventId))
			{
				m_ruleTimedScheduler[ruleRow.ProcessRuleID] = new ScheduleInfo();
			}

			// Only schedule the rule if its schedule has changed
			if (m_ruleTimedScheduler[ruleRow.ProcessRuleID].Schedule != ruleRow.Schedule)
			{
				m_ruleTimedScheduler[ruleRow.ProcessRuleID].Schedule = ruleRow.Schedule;
				ScheduleTimedTrigger(ruleRow);
			}

			if (!m_scheduler.HasPending())
			{
				m_scheduler.Start();
			}

			return eventId;
		}

		/// <summary>
		/// Called when the plug-in is unloaded.
		/// </summary>
		public override void Dispose()
		{
			// Ensure that each time event is not re-scheduled
			m_alive = false;

			// Stop scheduling events
			m_scheduler.Stop();

			// Wait for existing processes to end
			m_log.Info("Waiting for {0} process triggers to finish (timeout={1}s).", m_joiner.GetCount(), PROCESS_JOIN_TIMEOUT_S);
			if (!m_joiner.WaitForZero(PROCESS_JOIN_TIMEOUT_S * 1000))
			{
				// Triggers haven't finished so explicitly kill remaining children
				lock (m_runningProcesses)
				{
					foreach (Process proc in m_runningProcesses)
					{
						KillProcess(proc, String.Format("Server stop timeout ({0}s)", PROCESS_JOIN_TIMEOUT_S));
					}
				}
			}

			m_log.Info("All process triggers finished");
		}


		/// <summary>
		/// Schedule this rule to be fired using a timer.
		/// </summary>
		private void ScheduleTimedTrigger(TriggerDataSet.ProcessRuleRow ruleRow)
		{
			DateTime? nextScheduled = GetNextScheduledExecution(ruleRow);
			if (!nextScheduled.HasValue)
			{
				m_log.Debug("Event {1} ({0}) has no more occurrences", ruleRow.ProcessRuleID, ruleRow.Name);
				return;
			}

			TimeSpan ts = nextScheduled.Value - DateTime.Now;
			m_log.Debug("Event {1} ({0}) due at {2} (in {3}s)", ruleRow.ProcessRuleID, ruleRow.Name, nextScheduled.Value.ToString("yyyy-MM-dd HH:mm:ss"), Math.Round(ts.TotalSeconds, 0));
			m_scheduler.Schedule((long)ts.TotalMilliseconds, ruleRow.ProcessRuleID.ToString(), delegate()
			{
				Runner runner = null;
				try
				{
					// We're getting called on a new thread so need to make sure the tag is set
					Logger.SetTag(GetLogTag());

					// Run and then re-schedule
					runner = CreateRunner(ruleRow, new TriggerEvent(TriggerEventType.Timer));
					runner.Invoke();
				}
				catch (Exception e)
				{
					m_log.Error("Error while executing event {1} ({0})", e, ruleRow.ProcessRuleID, ruleRow.Name);
				}

				// Re-schedule the event ready for next execution
				if (m_alive)
				{
					try
					{
						ScheduleTimedTrigger(ruleRow);
					}
					catch( Exception e ) 
					{
						m_log.Error("Error while adding timer event {1} ({0})", e, ruleRow.ProcessRuleID, ruleRow.Name);
					}
				}

				Logger.ClearTag();
			});
		}


		private DateTime? GetNextScheduledExecution( TriggerDataSet.ProcessRuleRow processRule )
		{
			ScheduleInfo es = m_ruleTimedScheduler[ processRule.ProcessRuleID ];

			DateTime when;
			if( es.GetScheduledTime() == null ) when = DateTime.Now;
			else when = es.GetScheduledTime().Value + new TimeSpan( 0, 0, 0, 0, 500 );

			DateTime[] occurrences = EventSchedule.GetFutureEvents(processRule.Schedule, 1, when);
			if (occurrences.Length == 0) return null;

			DateTime next = occurrences[ 0 ];

			es.SetScheduledTime(next);
			
			return next;
		}


		/// <summary>
		/// Called when an event occurs.
		/// </summary>
		/// <param name="eventInfo">Data about the triggering event</param>
		public override void OnTriggerEvent(TriggerEvent eventInfo)
		{
			lock (this)
			{
				// Check if there are any rules subscribed to this event type
				if (!m_rules.ContainsKey(eventInfo.EventType)) return;
				if (m_log.DebugEnabled) m_log.Debug("OnTriggerEvent: {0}", eventInfo.EventType);

				// Enter a context scope for this thread
				using (ContextScopeFactory.GetInstance().CreateScope())
				{
					Runner runner = null;
					Dictionary<String, Runner> runners = new Dictionary<string, Runner>();

					// Loop over rules until we find one we can execute
					foreach (TriggerDataSet.ProcessRuleRow ruleRow in m_rules[eventInfo.EventType])
					{
						try
						{
							// See if an extension user or server thread made this request
							// if so, ignore
							IUserSession session = eventInfo.Session as IUserSession;
							if (session != null)
							{
								if (session.IsServerThread() || session.GetAuthenticator() == null)
								{
									m_log.Debug("Ignoring event from internal session");
									continue;
								}
							}

							// Apply filters
							if (ApplyFilters(eventInfo, ruleRow))
							{
								continue;
							}

							// If we're here then it means we should execute the rule - unless it's an event-specific
							// one
							bool onSuccessShouldExecute = ruleRow.IsOnSuccessNull() || ruleRow.OnSuccess;
							bool onErrorShouldExecute = !ruleRow.IsOnErrorNull() && ruleRow.OnError;

							if (!onSuccessShouldExecute && eventInfo.Succeeded || !onErrorShouldExecute && !eventInfo.Succeeded)
							{
								// Event filter check - if event hasn't succeeded or failed and one of those two has been requested then bypass - no-op
								// (just saves creating process etc.)
								continue;
							}

							// Add to sequential executor if applicable
							runners[ruleRow.Name] = CreateRunner(ruleRow, eventInfo);
						}
						catch (Exception e)
						{
							m_log.Error("Error while queueing process {1} ({0})", e, ruleRow.ProcessRuleID, ruleRow.Name);
						}
					}

					m_joiner += runners.Count;

					if (m_runSequentially)
					{
						if (runner == null)
						{
							runner = delegate()
							{
								m_log.Debug("Starting sequential execution of {0} process triggers", runners.Count);
								foreach (string name in runners.Keys)
								{
									RunNamedTrigger(name, runners[name]);
								}
								m_log.Debug("Sequential execution of {0} process triggers complete", runners.Count);
							};
						}

						AsyncRunner.RunBackground(runner);
					}
					else
					{
						m_log.Debug("Launching {0} process triggers concurrently", runners.Count);
						//launch process triggers concurrently if run sequentially option is disabled
						foreach (string name in runners.Keys)
						{
							//copy string to avoid lambda referring to iterator element later on
							string nameCopy = (string)name.Clone();
							AsyncRunner.RunBackground(new Runner(delegate()
							{
								RunNamedTrigger(nameCopy, runners[nameCopy]);
							}));
						}			
					}
				}
			}
		}

		private void RunNamedTrigger(string name, Runner runner)
		{
			m_log.Info("Running process trigger {0}", name);
			DateTime start = DateTime.Now;
			runner();
			m_log.Info("Process trigger {0} finished after {1:0.000}s", name, (DateTime.Now - start).TotalSeconds);
			m_joiner--;
		}

		private bool ApplyFilters(TriggerEvent eventInfo, TriggerDataSet.ProcessRuleRow ruleRow)
		{
			// Apply filters
			if (ruleRow.PathFilter.Trim().Length > 0 && eventInfo.Path != null)
			{
				// Do regex match
				bool inverse = !ruleRow.IsPathFilterInverseNull() && ruleRow.PathFilterInverse;
				bool matches = GetPathRegex(ruleRow).IsMatch(eventInfo.Path);
				if (!(inverse ^ matches))
				{
					m_log.Debug("Rule {0} bypassed due to path-filter", ruleRow.Name);
					return true;
				}
			}

			// User filter
			if (eventInfo.Session != null)
			{
				ISessionContext ts = (ISessionContext)eventInfo.Session;
				if (!ruleRow.IsUserFilterNull())
				{
					// Do regex match
					bool inverse = !ruleRow.IsUserFilterInverseNull() && ruleRow.UserFilterInverse;
					bool contains = ruleRow.UserFilter.Contains(ts.User.UserID.ToString());
					if (!(inverse ^ contains))
					{
						m_log.Debug("Rule {0} bypassed due to user-filter", ruleRow.Name);
						return true;
					}
				}

				// Site filter
				if (!ruleRow.IsSiteFilterNull())
				{
					// Do regex match
					bool inverse = !ruleRow.IsSiteFilterInverseNull() && ruleRow.SiteFilterInverse;
					bool contains = ruleRow.SiteFilter.Contains(ts.Site.SiteID.ToString());
					if (!(inverse ^ contains))
					{
						m_log.Debug("Rule {0} bypassed due to site-filter", ruleRow.Name);
						return true;
					}
				}
			}

			return false;
		}

		private Runner CreateRunner(TriggerDataSet.ProcessRuleRow ruleRow, TriggerEvent eventInfo)
		{
			// Check for num running processes
			if (m_log.DebugEnabled) m_log.Debug("Current processes: {0}, max processes: {1}", s_numProcesses, s_maxProcesses);
			if (s_numProcesses >= s_maxProcesses)
			{
				throw new TriggerException("Too many processes running ({0})", s_numProcesses);
			}

			// Create filenames
			ProcessStartInfo startInfo = new ProcessStartInfo();
			string script = null;
			bool scriptIsFile = true;

			// Determine whether we're executing a script (true) or a process (false)
			bool executingScript = true;

			try
			{
				// Increase the number of active sessions
				// (so long as the THREAD is started we MUST decrement this count!)
				s_numProcesses++;
				m_log.Debug("Preparing process {1} ({0}).", ruleRow.ProcessRuleID, ruleRow.Name);

				// Arguments are filenames
				if (!ruleRow.IsWorkingDirectoryNull() && ruleRow.WorkingDirectory.Trim() != "")
				{
					startInfo.WorkingDirectory = ruleRow.WorkingDirectory;
				}
				else
				{
					startInfo.WorkingDirectory = Directory.GetCurrentDirectory();
				}

				// Expand variables
				string args = "";
				if (!ruleRow.IsArgumentsNull())
				{
					if( ruleRow.ProcessType != 4 ) 
					{
						args = ExpandTemplate(
							ruleRow.Arguments,
							eventInfo.Path,
							eventInfo.EventType.ToString(),
							ruleRow.PathFilter,
							(ISessionContext)eventInfo.Session,
							m_server.Name,
							eventInfo.SiteName,
							eventInfo.Succeeded,
							"%ProcessRule%",
							ruleRow.Name
						);
					}
					else
					{
						// Don't use variable expansion for Javascript
						args = ruleRow.Arguments;
					}
				}

				if(String.IsNullOrEmpty(args)) m_log.Debug("Script:\r\n" + args);

				// ... batch file
				if (ruleRow.ProcessType == PROCESS_TYPE_BATCH_FILE)
				{
					// Write arguments to temp file
					FileStream batFs = m_server.CreateTempFile("script{0}.bat");
					StreamWriter writer = new StreamWriter(batFs);
					writer.Write(args);
					writer.Close();

					// Pass temp filename as argument
					startInfo.FileName = batFs.Name;
					script = batFs.Name;
					scriptIsFile = true;
				}
				// ... shell script
				else if (ruleRow.ProcessType == PROCESS_TYPE_SHELL_SCRIPT)
				{
					startInfo.FileName = GetPowerShellPath();
					startInfo.Arguments = @"-ExecutionPolicy Unrestricted -Command -";
					script = args;
					script += "\r\n\r\n";

					scriptIsFile = false;
				}
				else if (ruleRow.ProcessType == PROCESS_TYPE_JAVASCRIPT)
				{
					// Check script engine exists
					if (!File.Exists(m_jsPath))
					{
						m_log.Error("Failed to find script engine: " + m_jsPath);
						throw new FileNotFoundException(m_jsPath);
					}

					// Write arguments to temp file
					FileStream jsFs = m_server.CreateTempFile("script{0}.ftp");
					StreamWriter writer = new StreamWriter(jsFs);
					writer.Write(args);
					writer.Close();

					// Pass temp filename as argument
					startInfo.FileName = "edtftp.exe";
					startInfo.Arguments = "-f \"" + jsFs.Name + "\" -d";
					startInfo.WorkingDirectory = m_workingDir;
					script = jsFs.Name;
					scriptIsFile = true;
				}
				// ... inline .net
				else if (ruleRow.ProcessType == PROCESS_TYPE_INLINE_JS)
				{
					// Execute inline
					startInfo.FileName = null;
					script = args;
					scriptIsFile = false;

					// JS uses its own thread which we'll kick off when the caller invokes the returned
					// runner delegate so we don't want to start another one for it
					executingScript = false;
				}
				// ... executable
				else
				{
					// Environment strings
					if (ruleRow.IsProcessPathNull()) throw new ArgumentNullException("Process-path has not been set");
					startInfo.FileName = ruleRow.ProcessPath;

					// If the executable is not absolute, then use the working directory
					if (!Path.IsPathRooted(startInfo.FileName))
					{
						startInfo.FileName = Path.Combine(startInfo.WorkingDirectory, startInfo.FileName);
					}
					startInfo.Arguments = args;
					scriptIsFile = false;
				}
			}
			catch (Exception)
			{
				s_numProcesses--;
				throw;
			}

			// Delegate call to method
			if (executingScript)
			{
				return (Runner)delegate()
				{
					RunProcess(ruleRow, startInfo, script, scriptIsFile);
				};
			}

			// Javascript executor
			Site runSite = FindRunSite(ruleRow.Name,
				ruleRow.IsRunOnSiteIDNull() ? new Guid?() : ruleRow.RunOnSiteID,
				eventInfo
			);

			IUserSession session = FindRunSession(ruleRow.Name,
				ruleRow.IsRunAsUserIDNull() ? new Guid?() : ruleRow.RunAsUserID,
				eventInfo,
				runSite
			);

			return (Runner)
					delegate()
					{
						RunScript(ruleRow, script, eventInfo, session);
					};
		}

		private void RunProcess(TriggerDataSet.ProcessRuleRow ruleRow, ProcessStartInfo startInfo, string tempFile, bool pipeScriptToStdIn)
		{
			// Add this thread to the logging context
			Logger.SetTag(GetLogTag());


			try
			{
				// Set process-specific properties
				Process proc = new Process();
				startInfo.UseShellExecute = false;
				startInfo.RedirectStandardError = true;
				startInfo.RedirectStandardOutput = true;
				startInfo.RedirectStandardInput = !pipeScriptToStdIn && tempFile != null;

				// Asynchronous handlers
				proc.ErrorDataReceived += new DataReceivedEventHandler(OnStdErr);
				proc.OutputDataReceived += new DataReceivedEventHandler(OnStdOut);

				// Set ProcessStartInfo
				proc.StartInfo = startInfo;

				// Create Process
				m_log.Debug("Starting process for rule {1} ({0}): {2} {3}", ruleRow.ProcessRuleID, ruleRow.Name, startInfo.FileName, startInfo.Arguments);
				lock (m_runningProcesses)
				{
					proc.Start();
					m_runningProcesses.Add(proc);
				}

				// Pipe to std in or close it
				if (!pipeScriptToStdIn && tempFile != null)
				{
					m_log.Debug("Piping process's stdin for rule {1} ({0}):\n{2}\n", ruleRow.ProcessRuleID, ruleRow.Name, tempFile);
					proc.StandardInput.WriteLine(tempFile);
					proc.StandardInput.Close();
				}

				// Call async receive methods
				proc.BeginErrorReadLine();
				proc.BeginOutputReadLine();

				// Wait for process to exit or timeout
				bool processExited = false;
				bool timeout = false;
				while (!processExited && !timeout)
				{
					if (proc.WaitForExit(1000))
					{
						processExited = true;
					}
					else if (m_runTimeout > 0)
					{
						TimeSpan dt = DateTime.Now.Subtract(proc.StartTime);
						if (dt.TotalMilliseconds > m_runTimeout)
						{
							timeout = true;
						}
					}
				}

				// Debug stats
				TimeSpan totalTimeTaken = DateTime.Now.Subtract(proc.StartTime);
				double duration = Math.Round(totalTimeTaken.TotalSeconds, 3);

				// Process has ended - check for process exit
				if (processExited)
				{
					m_log.Debug("Finished process for rule {1} ({0}) after {4} seconds", ruleRow.ProcessRuleID, ruleRow.Name, startInfo.FileName, startInfo.Arguments, duration);
				}
				// Stop process if necessary
				else if (timeout)
				{
					KillProcess(proc, "timeout");
				}

				lock (m_runningProcesses)
				{
					m_runningProcesses.Remove(proc);
				}
			}
			catch (Exception e)
			{
				m_log.Error("Error while executing process for rule {1} ({0})", e, ruleRow.ProcessRuleID, ruleRow.Name);
			}
			finally
			{
				s_numProcesses--;

				// Remove temp file
				try
				{
					if (pipeScriptToStdIn && tempFile != null && File.Exists(tempFile))
					{
						File.Delete(tempFile);
					}
				}
				catch (Exception ex)
				{
					m_log.Warn("Could not delete temporary script file on completion {0} for rule {1} - {2}", ex, startInfo.FileName, ruleRow.ProcessRuleID, ruleRow.Name);
				}
			}

			// Reset logger tag
			Logger.ClearTag();
		}

		private void OnStdOut(object sender, DataReceivedEventArgs e)
		{
			if (m_log.DebugEnabled && e.Data != null && e.Data.Trim() != "")
			{
				m_log.Debug("stdout: {0}", e.Data);
			}
		}

		private void OnStdErr(object sender, DataReceivedEventArgs e)
		{
			// Log
			if (m_log.ErrorEnabled && e.Data != null && e.Data.Trim() != "")
			{
				m_log.Error("stderr: {0}", (Exception)null, e.Data);
			}
		}

		private void KillProcess(Process child, string reason)
		{
			m_log.Debug("Killing process due to {2}: {0} {1}", child.StartInfo.FileName, child.StartInfo.Arguments, reason);

			// Kill it, and its children
			KillProcessTree(child.Id);

			m_log.Info("Process killed after {2} seconds: {0} {1}", child.StartInfo.FileName, child.StartInfo.Arguments, Math.Round(DateTime.Now.Subtract(child.StartTime).TotalSeconds, 3));
		}

		private void KillProcessTree(int parentId)
		{
			// Get all processes that have this as a parent process
			string query = "Select * From Win32_Process Where ParentProcessID=" + parentId;
			ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
			ManagementObjectCollection processList = searcher.Get();

			// Recursively kill all children
			foreach (ManagementObject mgt in processList)
			{
				KillProcessTree(Convert.ToInt32(mgt["ProcessID"]));
			}

			// Then kill parent
			try
			{
				Process proc = Process.GetProcessById(parentId);
				proc.Kill();
			}
			catch (ArgumentException)
			{
				// Process already exited
			}
			catch (Exception e)
			{
				m_log.Warn("Failed to kill process {0}: {1}", parentId, e.Message);
			}
		}

		private string GetPowerShellPath()
		{
			RegistryKey registryKey = null;

			try
			{
				registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\PowerShell\\1\\PowerShellEngine");
				string value = (string)registryKey.GetValue("ApplicationBase");
				string psPath = Path.Combine(value, "powershell.exe");
				if (!File.Exists(psPath))
				{
					throw new FileNotFoundException(psPath);
				}
				return psPath;
			}
			catch (Exception e)
			{
				throw new ServerErrorException(e,"Could not access powershell path in registry");
			}
			finally
			{
				if (registryKey != null) registryKey.Close();
			}
		}


		/// <summary>
		/// Convert globbing or regex path filter to a Regex object.
		/// </summary>
		private Regex GetPathRegex(TriggerDataSet.ProcessRuleRow ruleRow)
		{
			// Check cache
			if (m_regexes.ContainsKey(ruleRow.Name))
			{
				return m_regexes[ruleRow.Name];
			}

			// Translate * and ? to a regex
			string regexString = ruleRow.PathFilter;
			if (regexString.StartsWith("regex:"))
			{
				regexString = regexString.Substring("regex:".Length);
			}
			else
			{
				foreach (char c in "\\$^{[(|)+.")
				{
					regexString = regexString.Replace("" + c, "\\" + c);
				}

				// Wildcard matching
				regexString = regexString.Replace("*", ".*");
				regexString = regexString.Replace("?", ".");

				// Must match entire string
				regexString = "^" + regexString + "$";
			}

			// Compile and store
			Regex regex = new Regex(regexString, RegexOptions.IgnoreCase | RegexOptions.Compiled);
			m_regexes[ruleRow.Name] = regex;
			return regex;
		}

		private delegate void ProcessStarter(TriggerDataSet.ProcessRuleRow ruleRow, ProcessStartInfo startInfo, string tempFile, bool pipeScriptToStdIn);




		private void RunScript(TriggerDataSet.ProcessRuleRow ruleRow, string script, TriggerEvent eventInfo, IUserSession session)
		{
			// Add this thread to the logging context
			Logger.SetTag(GetLogTag());

			// To track execution time
			DateTime startTime = DateTime.Now;

			try
			{
				m_log.Debug("Starting process for rule {1} ({0})", ruleRow.ProcessRuleID, ruleRow.Name);

				// Execute the JS as the session's user
				ExecuteJavascript(ruleRow.Name, script, eventInfo, session);
			}
			catch (Exception e)
			{
				m_log.Error("Error while executing process for rule {1} ({0})", e, ruleRow.ProcessRuleID, ruleRow.Name);
			}
			finally
			{
				s_numProcesses--;
			}

			// Debug stats
			DateTime end = DateTime.Now;
			TimeSpan totalTimeTaken = end.Subtract(startTime);
			double duration = Math.Round(totalTimeTaken.TotalSeconds, 3);
			m_log.Debug("Finished process for rule {1} ({0}) after {2} seconds", ruleRow.ProcessRuleID, ruleRow.Name, duration);

			// Reset logger tag
			Logger.ClearTag();
		}

		private delegate void ScriptExecutor(TriggerDataSet.ProcessRuleRow ruleRow, string script, TriggerEvent eventInfo, IUserSession session);

		private void ExecuteJavascript(string ruleName, string script, TriggerEvent eventInfo, IUserSession session)
		{
			ScriptEngineHost engine = new ScriptEngineHost();

			try
			{
				EnterpriseDT.Net.FtpServer.Http.Javascript.GetWorkDirDelegate wd = delegate()
				{
					return session.GetWorkingDirectory();
				};

				// Create engine
				JsHostBridge host = new JsHostBridge(session);
				FtpJavascriptBridge.ConfigureEngine(engine, wd, null, host, null);

				// Allow host access
				engine.AllowClr(true);
				engine.DisableSecurity();

				// Expose event object
				PopulateEventRecord(eventInfo.Path, eventInfo.EventType.ToString(), session, m_server.Name, eventInfo.SiteName, eventInfo.Succeeded, eventInfo.IPAddress, "%ProcessRule%", ruleName, engine);

				// Run
				engine.Run(script, null);
			}
			catch (Jint.JintCompileException jce)
			{
				foreach (Jint.JintCompileError e in jce.Errors)
				{
					m_log.Error("JSS compile error: " + e.Message + " (line " + e.LineNumber + ", column " + e.CharNumber + ")");
				}
			}
			catch (Jint.JintRuntimeException jre)
			{
				m_log.Error("{0}: {1}", (Exception)null, jre.Message, engine.CurrentSourceCode);
			}
			catch (Exception e)
			{
				m_log.Error("Error initializing plug-in {0}", e, ruleName);
			}
			finally
			{
				engine.Dispose();
			}
		}


		/// <summary>
		/// Attempts to find the optional 'run-on-site' siteId from the process rule - if this returns null, the
		/// running site of the current session is used.
		/// </summary>
		private Site FindRunSite(string ruleName, Guid? runOnSiteID, TriggerEvent eventInfo)
		{
			// If requested, use the default site
			if (runOnSiteID != null)
			{
				Site siteFound = m_server.GetSites().Find(s => s.SiteID == runOnSiteID);
				// If siteFound is null then the site configured to run process doesn't exist.
				if (siteFound != null) return siteFound;
				m_log.Warn("Could not find site selected for trigger {0} - using current site or default", ruleName);
			}

			// Try to use the event's session
			if (eventInfo.Session != null)
			{
				return ((IUserSession)eventInfo.Session).Site;
			}

			// Otherwise the first site that isn't a system site
			return m_server.GetSites().Find(site => !site.IsSystemSite);
		}


		/// <summary>
		/// Works out which user the process trigger should run as. If a user is requested, try to find
		/// the user on the specified site.
		/// </summary>
		private IUserSession FindRunSession(string ruleName, Guid? runAsUserID, TriggerEvent eventInfo, Site runSite)
		{
			// If specific user requested, use that
			if (runAsUserID != null)
			{
				FtpUser runAsUser = m_server.UserManager.FindUserInSite(runSite, (Guid)runAsUserID);

				// If we didn't find the user then maybe it's been moved or deleted so we'll use the site's default user instead
				if (runAsUser != null)
				{
					return CreateSession(runSite, runAsUser);
				}
				m_log.Warn("Could not find user selected for trigger {0} - using current session or default", ruleName);
			}

			// Again, try to use the calling session
			if (eventInfo.Session != null)
			{
				return (IUserSession)eventInfo.Session;
			}

			// Otherwise use the site's automation user
			return CreateSession(runSite, m_server.UserManager.FindUserInSite(runSite, SystemGuids.ExtensionUser));
		}

		/// <summary>
		/// Creates a session owned by the specified user on the specified site.
		/// </summary>
		private IUserSession CreateSession(Site runSite, FtpUser runAsUser)
		{
			IUserSession jssSession = new ServerSession(runSite, (LogTag)GetLogTag());
			jssSession.SetServerThread(true);
			jssSession.User = runAsUser;
			jssSession.SetDisableSecurity(true);
			return jssSession;
		}

	}
}
