/*
 * Tracks one asynchronous operation as an IAsyncResult: it stores the state object, a completion
 * flag and an exception, runs the callback on the first completion, and signals a ManualResetEvent
 * that waiters block on. Complete records the outcome under the instance lock. It then runs the
 * callback outside that lock, releasing the owner's monitor for the duration of the call, and sets
 * the event only after the callback returns. WaitFor returns at once if already completed;
 * otherwise it gives up the instance lock while blocking on the event, so Complete can get in.
 * Each instance takes a unique, increasing id from a static counter, which the log messages carry.
 */
namespace App.Async {
    using System;
    using System.Threading;
    using System.Net.Sockets;
    using System.Net.Security;
    using EnterpriseDT.Util.Debug;

    internal class AsyncResult : IAsyncResult
    {
        private bool completed;
        private object state;
        private object owner;
        private ManualResetEvent waitHandle;
        private System.Exception asyncException;
        private AsyncCallback callback;
        private Logger log;
        /// <summary>
        /// Guards nextId so that instances built on different threads never get the same id.
        /// </summary>
        private static readonly Object idLock = new Object();
        private static long nextId = 0;
        private long id;

        internal AsyncResult(AsyncCallback callback, object stateObject, object owner)
        {
            this.state = stateObject;
            this.completed = false;
            this.owner = owner;
            this.callback = callback;
            lock (AsyncResult.idLock)
            {
                this.id = AsyncResult.nextId++;
            }
            // log stays null unless the current level compares at or above DEBUG, and every
            // logging call below checks for null, so logging costs nothing otherwise.
            if (Logger.CurrentLevel.GetLevel().CompareTo(Level.DEBUG.GetLevel()) >= 0)
            {
                this.log = Logger.GetLogger("AsyncResult");
            }
        }

        public void CompleteWithStoredException()
        {
            // Completes with whatever SetException stored earlier, which may be null.
            this.Complete(this.GetException());
        }

        public void Complete(System.Exception exception)
        {
            bool notify = false;
            lock (this)
            {
                // Decided under the lock so the callback runs only for the first Complete call; a
                // later call still overwrites the exception and sets the event again.
                notify = this.callback != null && !this.completed;
                if (this.log != null)
                {
                    this.log.Log(Level.ALL, "Notify setting completed: {0} {1}", new object[]{(exception == null ? "null" : exception.Message), this.id});
                }
                this.asyncException = exception;
                this.completed = true;
            }
            try
            {
                if (notify)
                {
                    if (this.log != null)
                    {
                        this.log.Log(Level.ALL, "Notify callback: {0}", new object[]{this.id});
                    }
                    if (this.owner != null)
                    {
                        // The caller must hold the owner's monitor here, or Monitor.Exit throws;
                        // it is released during the callback and re-entered in the finally block,
                        // even if the callback throws.
                        Monitor.Exit(this.owner);
                    }
                    try
                    {
                        // Exceptions from the callback are logged and swallowed, so the event
                        // below is still set.
                        this.callback(this);
                    }
                    catch (System.Exception ex)
                    {
                        if (this.log != null)
                        {
                            this.log.Error("Exception thrown by receive callback", ex);
                        }
                    }
                }
            }
            finally
            {
                if (notify && this.owner != null)
                {
                    Monitor.Enter(this.owner);
                }
                // The event is set only after the callback has returned, so a thread in WaitFor
                // wakes after the callback's work is done; the getter re-takes this lock, which is
                // allowed because the lock is reentrant.
                lock (this)
                {
                    if (this.log != null)
                    {
                        this.log.Log(Level.ALL, "Notify setting wait: {0}", new object[]{this.id});
                    }
                    ((ManualResetEvent) this.AsyncWaitHandle).Set();
                }
            }
        }

        public bool WaitFor(int timeout)
        {
            lock (this)
            {
                if (this.completed)
                {
                    if (this.log != null)
                    {
                        this.log.Log(Level.ALL, "WaitOne completed: {0}", new object[]{this.id});
                    }
                    return true;
                }
                // A timeout of 0 means wait forever, not poll once.
                if (timeout == 0)
                {
                    timeout = Timeout.Infinite;
                }
                if (this.log != null)
                {
                    this.log.Log(Level.ALL, "WaitOne begin: {0} {1}", new object[]{timeout, this.id});
                }
                // Releases the instance lock while blocking, since Complete needs it to set the
                // event and would otherwise deadlock; it is re-entered so the enclosing lock block
                // can exit normally.
                Monitor.Exit(this);
                bool signalled = this.AsyncWaitHandle.WaitOne(timeout, false);
                Monitor.Enter(this);
                if (this.log != null)
                {
                    this.log.Log(signalled ? Level.ALL : Level.DEBUG, "WaitOne end: {0} {1}", new object[]{signalled, this.id});
                }
                return signalled;
            }
        }

        public WaitHandle AsyncWaitHandle
        {
            get
            {
                lock (this)
                {
                    if (this.waitHandle == null)
                    {
                        // Created lazily and already signalled if completion came first, so a
                        // handle obtained late never blocks.
                        this.waitHandle = new ManualResetEvent(this.completed);
                    }
                    return this.waitHandle;
                }
            }
        }

        public System.Exception GetException()
        {
            return this.asyncException;
        }

        public void SetException(System.Exception exception)
        {
            if (this.log != null)
            {
                this.log.Log(Level.ALL, "Setting AsyncException: {0}", new object[]{(exception != null ? exception.Message : "null")});
            }
            // Stores the exception without locking or completing; it stays until
            // CompleteWithStoredException or Complete replaces it.
            this.asyncException = exception;
        }

        public bool IsCompleted
        {
            get
            {
                return this.completed;
            }
        }

        public bool CompletedSynchronously
        {
            get
            {
                // Always false: completion is always reported as asynchronous.
                return false;
            }
        }

        public object AsyncState
        {
            get
            {
                return this.state;
            }
        }

        public long GetId()
        {
            return this.id;
        }
    }
}
