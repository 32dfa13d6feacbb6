using System;
using System.Threading;
using System.Collections.Generic;
using EnterpriseDT.Util.Debug;

namespace Timeouts
{
    /// <summary> TimeoutManager is a simple timer implementation.
    /// 
    /// It creates a worker thread which checks the time of queued
    /// callback objects and executes when the timer hits their
    /// proposed time.
    /// 
    /// Callbacks are removed from the queue once the callback is
    /// executed.  Keep-alive functionality would occur within
    /// the object that implements TimeoutCallback.
    ///
    /// </summary>
    internal class TimeoutManager
    {
        private Thread workerThread;
        private bool keepProcessing;
        private AutoResetEvent newEvent;

        /// <summary>
        /// Priority queue of events.  
        /// This is sorted by WaitUntilTime (DateTime) of the event.  
        /// Upon every iteration the queue is checked and the next event object 
        /// returned equals the one with the nearest (smallest) DateTime
        ///				__________
        ///		       |0: 12:00p |
        ///		       |1: 12:10p |	
        ///		       |2: 12:20p |
        ///		       |3: 12:50p |
        ///		       |..........|	
        /// </summary>
        private SortedDictionary<TimeoutEntry, TimeoutEntry> sortedQueue;

        /// <summary>
        /// A lookup list - used to quickly find an event object based upon a string identifier (callbackID)
        /// </summary>
        private SortedDictionary<String, TimeoutEntry> lookupList;

        /// <summary>
        /// Both dictionaries are guarded by locking sortedQueue.
        /// </summary>
        Logger log = Logger.GetLogger("TimeoutThread");
        internal TimeoutManager()
        {
            newEvent = new AutoResetEvent(false);
            sortedQueue = new SortedDictionary<TimeoutEntry, TimeoutEntry>();
            lookupList = new SortedDictionary<String, TimeoutEntry>();
        }

        internal void Start()
        {
            // Set before the worker starts, so that a Stop right after Start is not undone by it.
            keepProcessing = true;
            workerThread = new Thread(new ThreadStart(TimeoutThreadExecute));
            workerThread.Start();
        }

        internal void Stop()
        {
            // Clearing the flag and then signalling wakes a waiting worker so that Join returns;
            // with no worker started, this does nothing.
            if (workerThread != null)
            {
                keepProcessing = false;
                newEvent.Set();
                workerThread.Join();
                workerThread = null;
            }
        }

        /// <summary>
        /// Add a queued event
        /// This callback will be called in a      
        /// thread pool worker thread.
        /// </summary>
        /// <param name="millisecondsTimeout">Time to hang before executing callback</param>
        /// <param name="callback">The callback method to execute</param>
        /// <param name="callbackID">Unique ID for looking up the callback</param>
        internal void Register(int millisecondsTimeout, TimeoutCallback callback, String callbackID)
        {
            if (callbackID == null)
                throw new ArgumentNullException("callbackID");

            Enqueue(callbackID, millisecondsTimeout, callback);

            //  Signal the worker thread to see
            //  if there's a shorter timeout wait than
            //  what it's currently waiting on
            newEvent.Set();
        }

        /// <summary>
        /// Remove a callback
        /// </summary>
        /// <param name="callbackID">Unique ID given in Register</param>
        internal void Cancel(String callbackID)
        {
            if (callbackID == null)
                throw new ArgumentNullException("callbackID");

            Dequeue(callbackID);
            //  Signal, in case the entry that we're
            //  removing is one that the worker thread
            //  is waiting on and perhaps but a different timeout
            //  is now next to call back
            newEvent.Set();
        }

        /// <summary>
        /// Add a timeout callback to the queue.
        /// The queue is sorted by WaitUntilTime (DateTime).
        /// Also adds the callback to a lookup table by callbackID
        /// </summary>
        /// <param name="callbackID"></param>
        /// <param name="millisecondsTimeout"></param>
        /// <param name="callback"></param>
        private void Enqueue(String callbackID, int millisecondsTimeout, TimeoutCallback callback)
        {
            lock (sortedQueue)
            {
                // Registering an existing ID replaces its earlier entry, so each ID stays at most
                // once in both collections.
                Dequeue(callbackID);
                // The deadline uses local wall-clock time, so a clock change shifts pending
                // callbacks.
                DateTime waitUntilTime = DateTime.Now.AddMilliseconds(millisecondsTimeout);
                TimeoutEntry _qEle = new TimeoutEntry(callbackID, waitUntilTime, callback);

                sortedQueue.Add(_qEle, _qEle);
                lookupList.Add(_qEle.GetCallbackId(), _qEle);
            }
        }

        /// <summary>
        /// Remove a timeout callback from the queue
        /// Callback is looked up to be called based upon the callbackID, since
        /// callbacks may be queued and dequeued one or more times before dealine.
        /// </summary>
        /// <param name="callbackID"></param>
        private void Dequeue(String callbackID)
        {
            lock (sortedQueue)
            {
                // An unknown ID is ignored, so cancelling twice or after the callback fired does
                // nothing.
                if (lookupList.ContainsKey(callbackID))
                {
                    sortedQueue.Remove(lookupList[callbackID]);
                    lookupList.Remove(callbackID);
                }
            }
        }

        /// <summary>
        /// The thread that performs the actual delegate function calls.
        /// </summary>
        private void TimeoutThreadExecute()
        {
            while (keepProcessing)
            {
                try
                {
                    TimeoutEntry nextEvent = NextEvent();

                    if (nextEvent != null)
                    {
                        int timeRemaining = nextEvent.GetTimeRemaining();
                        // Either the deadline is already past, or the wait ran to the end with no
                        // signal; a signal instead loops back to pick up the new earliest entry.
                        if (timeRemaining <= 0 || Timeout(timeRemaining))
                        {
                            // The callback runs on the thread pool so that a slow callback does
                            // not delay later timeouts.
                            ThreadPool.QueueUserWorkItem(new WaitCallback(CallbackEvent), nextEvent);
                            // Dequeue goes by ID, so if the ID was registered again during the
                            // wait, the new entry is removed with it.
                            Dequeue(nextEvent.GetCallbackId());
                        }
                    }
                    else
                    {
                        newEvent.WaitOne();
                    }
                }
                catch (Exception exc)
                {
                    log.Error("Error in TimeoutThread", exc);
                }
            }
        }

        /// <summary>
        /// Get the next item in the priority queue.  
        /// </summary>
        /// <returns></returns>
        private TimeoutEntry NextEvent()
        {
            lock (sortedQueue)
            {
                if (sortedQueue.Count > 0)
                {
                    // SortedDictionary enumerates in key order, so the first key is the earliest
                    // deadline.
                    IEnumerator<TimeoutEntry> it = sortedQueue.Keys.GetEnumerator();
                    it.MoveNext();
                    return it.Current;
                }
                else
                    return null;
            }
        }

        private bool Timeout(int millisecondsTimeout)
        {
            // Returns true only when the full wait elapsed without a signal.
            return !newEvent.WaitOne(millisecondsTimeout, true);
        }

        /// <summary>
        /// This is executed as a thread pool worker to call back own
        /// callback object when time has been hit.
        /// </summary>
        /// <param name="state"></param>
        private void CallbackEvent(Object state)
        {
            TimeoutEntry _qEle = (TimeoutEntry)state;

            try
            {
                // Exceptions are logged here because nothing on the pool thread would observe
                // them.
                _qEle.GetCallback().Invoke(_qEle.GetCallbackId());
            }
            catch (Exception exp)
            {
                log.Error("Error thrown in timeout callback, " + _qEle.GetCallbackId() + ": " + exp.Message, exp);
            }
        }
    }
}
