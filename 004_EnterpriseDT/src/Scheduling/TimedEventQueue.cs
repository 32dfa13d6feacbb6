using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.FtpServer.Utility;

namespace Scheduling
{
  /// <summary>
  /// Event queue that raises queued events on the thread pool once their time has come.
  /// </summary>
	internal class TimedEventThread : BackgroundThread 
	{
    /// <summary>
    /// Member for storing Debug of type Logger
    /// </summary>
    private EnterpriseDT.Util.Debug.Logger Debug;

    /// <summary>
    /// Member for storing tag of type ILogTag
    /// </summary>
    private EnterpriseDT.Util.Debug.ILogTag tag;

    /// <summary>
    /// Member for storing waitEvent of type AutoResetEvent
    /// </summary>
    private AutoResetEvent waitEvent = new AutoResetEvent(false);

    /// <summary>
    /// Member for storing timeoutList of type SortedDictionary&lt;TimedEvent,TimedEvent&gt;
    /// </summary>
    private SortedDictionary<TimedEvent, TimedEvent> timeoutList = new SortedDictionary<TimedEvent, TimedEvent>();

    /// <summary>
    /// Member for storing idList of type SortedDictionary&lt;string,TimedEvent&gt;
    /// </summary>
    private SortedDictionary<string, TimedEvent> idList = new SortedDictionary<string, TimedEvent>();

    /// <summary>
    /// Class for storing the timeout entries (sorted by time)
    /// </summary>
    private class TimedEvent : IComparable<TimedEvent>
		{
      /// <summary>
      /// Member for storing time of type DateTime
      /// </summary>
      private DateTime time;

      /// <summary>
      /// Member for storing id of type String
      /// </summary>
      private String id;

      /// <summary>
      /// Member for storing runner of type Runner
      /// </summary>
      private Runner runner;

      /// <summary>
      /// Member for storing state of type Object
      /// </summary>
			private Object state;

      /// <summary>
      /// Creates a new instance of TimedEvent
      /// </summary>
			internal TimedEvent (String id, System.DateTime time, Runner runner, Object state) 
			{
				this.time = time;
				this.id = id;
				this.runner = runner;
				this.state = state;
			}

      /// <summary>
      /// Gets the time at which the event is due
      /// </summary>
			internal DateTime GetDueTime() 
			{
				return time;
			}

      /// <summary>
      /// Gets the number of milliseconds until the event is due
      /// </summary>
      internal int GetRemainingMilliseconds()
      {
        // Example: due 1500 ms from now gives 1500; an overdue event gives a negative value; one
        // due later than int.MaxValue ms (about 24.8 days) gives int.MaxValue. The cast to int
        // truncates the fraction.
        return (int)Math.Min((GetDueTime() - DateTime.Now).TotalMilliseconds, int.MaxValue);
      }

      /// <summary>
      /// Gets the event id
      /// </summary>
			internal String Id 
			{
				get { return id; }
			}

      /// <summary>
      /// Gets the Runner value
      /// </summary>
			internal Runner GetRunner() 
			{
				return runner;
			}

      /// <summary>
      /// Gets the state object
      /// </summary>
			internal Object State
			{
				get {  return state; }
			}

      /// <summary>
      /// Compares by time, then by id
      /// </summary>
			public int CompareTo (TimedEvent o)
			{
				// Sorting by due time puts the earliest event first for GetFirst. Ties are broken
				// by id, so two events due at the same instant both fit in the sorted dictionary.
				int cmp = this.time.CompareTo (o.time);
				if (cmp != 0)
				{
					return cmp;
				}
				else 
				{
					return String.Compare (this.id, o.id);
				}
			}

			/// <summary>
			/// Hashing and equality use only the id, unlike CompareTo; the sorted dictionaries rely
			/// on CompareTo alone.
			/// </summary>
			public override int GetHashCode() 
			{
				return id.GetHashCode ();
			}

			public override bool Equals (object o) 
			{
        if (!(o is TimedEvent)) return false;

				return this.id == ((TimedEvent)o).id;
						
			}
		}

    /// <summary>
    /// Creates a new instance of TimedEventThread
    /// </summary>
    internal TimedEventThread (ILogTag tag)
			:	base ("TimedEventThread")
		{
      Debug = Logger.GetLogger("TimedEventThread");
      this.tag = tag;
		}

    /// <summary>
    /// Starts the event thread if it is not already running.
    /// </summary>
    internal void Start()
		{
			// Starting always clears any deadline set before.
			this.refresh = false;
			if (!IsAlive) 
			{
        base.Start(new ThreadStart(Run));
			} 
		}

    /// <summary>
    /// Whether the queue runs: started and not stopped.
    /// </summary>
    internal bool HasPending()
    {
      return IsAlive;
    }

    /// <summary>
    /// Whether the queue's thread is still active (it ends soon after Stop; Join waits for it).
    /// </summary>
    internal bool HasActive()
    {
      return IsThreadRunning;
    }

    /// <summary>
    /// Refresh member that provides a mechanism to refresh the event thread.
    /// </summary>
    private bool refresh;

    /// <summary>
    /// Member for storing refreshTime of type DateTime.
    /// </summary>
    private DateTime refreshTime;

    /// <summary>
    /// Refresh the timed event thread, waiting until the given number of milliseconds.
    /// </summary>
    /// <param name="waitTime"></param>
    internal void SetDeadline(int waitTime)
    {
      refreshTime = DateTime.Now.AddMilliseconds(waitTime);
      refresh = true;

      waitEvent.Set();
    }

    /// <summary>
    /// Refresh the timed event thread, processing all events.
    /// </summary>
    internal void ClearDeadline()
    {
      refresh = false;
      waitEvent.Set();
    }

    /// <summary>
    /// Stops the event thread and discards all queued events.
    /// </summary>
		internal override void Stop()
		{
			if (IsAlive) 
			{
				refresh = false;
			  base.Stop();
			  timeoutList.Clear();
			  idList.Clear();
			  // Setting the handle wakes a thread blocked in Run so it can see it should stop.
			  waitEvent.Set();
			}
		}

    /// <summary>
    /// Queues an event to be raised.
    /// </summary>
    /// <param name="timeout"></param>
    /// <param name="id"></param>
    /// <param name="runner"></param>
		internal void Schedule(long timeout, String id, Runner runner)
    {
      ScheduleWithState(timeout, id, runner, null);
    }

    /// <summary>
    /// Queues an event to be raised, passing a state object.
    /// </summary>
    /// <param name="timeout"></param>
    /// <param name="id"></param>
    /// <param name="runner"></param>
		internal void ScheduleWithState(long timeout, String id, Runner runner, Object state)
    {
      // A null id is rejected here because the sorted id dictionary cannot take a null key.
      if (id == null) throw new ArgumentNullException("eventID");

			AddEvent (id, timeout, runner, state);
			waitEvent.Set();
    }

    /// <summary>
    /// Cancels an event in the queue by specifying its id.
    /// </summary>
    /// <param name="id"></param>
    internal void Cancel(String id)
    {
      // A null id is rejected here for the same reason; cancelling an unknown id does nothing but
      // wake the thread.
      if (id == null) throw new ArgumentNullException("eventID");

      RemoveEvent(id);
      waitEvent.Set();
    }

    /// <summary>
    /// Adds an event to the list
    /// </summary>
    /// <param name="waitTime"></param>
    /// <param name="id"></param>
    /// <param name="runner"></param>
    /// <param name="state"></param>
		private void AddEvent(String id, long waitTime, EnterpriseDT.Net.FtpServer.Utility.Runner runner, Object state)
    {
      // Both dictionaries are changed under the one lock on timeoutList so they always hold the
      // same entries.
      lock (timeoutList)
			{
        // remove event if it already exists
        RemoveEvent(id);

        // calculate new event time
				DateTime timeout = DateTime.Now.AddMilliseconds (waitTime);

        // add new event
				TimedEvent ev = new TimedEvent (id, timeout, runner, state);
				timeoutList.Add (ev, ev);
				idList.Add (ev.Id, ev);
			}
		}

    /// <summary>
    /// Removes an event by id
    /// </summary>
    /// <param name="id"></param>
		public void RemoveEvent (String id)
    {
      lock (timeoutList)
			{
        if (idList.ContainsKey(id))
        {
					// timeoutList is keyed by time then id, so removal must use the stored entry
					// from idList; an entry with the same id and a different time would not be
					// found.
					timeoutList.Remove(idList[id]);
          idList.Remove(id);
        }
			}
		}

    /// <summary>
    /// Gets an array of all event ids that are currently queued.
    /// </summary>
    public String[] GetEventIds()
    {
      List<String> idArray;

      lock (timeoutList)
      {
        idArray = new List<string>();
        foreach (TimedEvent ev in timeoutList.Keys)
        {
          idArray.Add(ev.Id);
        }
        return idArray.ToArray();
      }
    }

    /// <summary>
    /// Clears the event queue entirely, removing all events without raising them.
    /// </summary>
    public void Clear()
    {
      lock (timeoutList)
      {
        // IsAlive is captured first because Stop changes it; the thread is restarted only if it
        // was running.
        bool processing = IsAlive;
        if (IsAlive)
          Stop();
        timeoutList.Clear();
        idList.Clear();
        if (processing)
          Start();
      }
    }

    /// <summary>
    /// Main event thread method.
    /// </summary>
		private void Run()
		{
      try
      {
        Logger.SetTag(tag);
        while (IsAlive)
        {
          try
          {
            TimedEvent ev = GetFirst();

            // While a deadline is set, no event is raised, even an overdue one. The loop sleeps
            // until the deadline or a signal, then checks again.
            if (refresh)
            {
              // Once the deadline has passed, waitFor is not positive and the deadline is cleared
              // so queued events are raised again.
              int waitFor = (int)(refreshTime - DateTime.Now).TotalMilliseconds;
              if (waitFor > 0)
                WaitForEvent(waitFor);
              else
                refresh = false;

              // Fall down to loop back in and regenerate either 
              // timeout or first event.
            }
            else if (ev != null)
            {
              // wait until event is ready to be processed
              int waitFor = ev.GetRemainingMilliseconds();
              // A non-positive wait means the event is already due. Otherwise WaitForEvent returns
              // true only on timeout; a signal (new event, cancel, deadline change) skips raising
              // this event, and the loop re-reads the earliest entry, as it does after a wait cut
              // to int.MaxValue.
              if (waitFor <= 0 || WaitForEvent(waitFor) && waitFor < int.MaxValue)
              {
                // The entry is removed before it is queued, so a Schedule with the same id from
                // inside the callback adds a fresh entry instead of having it dropped.
                RemoveEvent(ev.Id); // already have object reference (to call), so remove event from list

                ThreadPool.QueueUserWorkItem(new WaitCallback(RunEvent), ev);
              }
            }
            else
            {
              // With an empty queue, the thread blocks until Schedule, Cancel, a deadline change
              // or Stop sets waitEvent.
              waitEvent.WaitOne(); // wait for an event
            }
          }
          catch (Exception err)
          {
            // Errors are logged and the loop continues, so one failure does not end the thread.
            Debug.Error("Error in TimedEventThread", err);
          }
        } // while
      }
      finally
      {
        Logger.ClearTag();
      }
		}

    /// <summary>
    /// Returns the first event or null if there isn't one.
    /// </summary>
    /// <returns></returns>
    private TimedEvent GetFirst()
    {
      lock (timeoutList)
      {
        if (timeoutList.Count > 0)
        {
          // The first key of the sorted dictionary is the event with the earliest due time.
          IEnumerator<TimedEvent> e = timeoutList.Keys.GetEnumerator();
          e.MoveNext();
          return e.Current;
        }
      }
      return null;
    }

    /// <summary>
    /// Waits on the wait event handle for up to a millisecond timeout.
    /// </summary>
    /// <param name="waitTime"></param>
    /// <returns></returns>
    private bool WaitForEvent(int waitTime)
    {
      // WaitOne returns false on timeout, so true here means the full wait elapsed with no signal.
      return !waitEvent.WaitOne(waitTime, true);
    }

    /// <summary>
    /// Raises an event to be processed on the thread pool.
    /// </summary>
    /// <param name="state"></param>
    private void RunEvent(object state)
    {
      Logger.SetTag (tag);
      try
      {
        TimedEvent ev = (TimedEvent)state;

        try
        {
          ev.GetRunner()();
        }
        catch (Exception e)
        {
          // Callback exceptions are logged so they do not escape the thread-pool worker.
          Debug.Error("Error thrown in timeout callback, " + ev.Id + ": " + e.Message, e);
        }
      }
      finally
      {
        Logger.ClearTag();
      }
    }
  }
}
