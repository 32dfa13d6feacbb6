using System.Threading;

namespace Scheduling
{
    /// <summary>
    /// A named background thread that runs until Stop is called: its loop checks IsAlive.
    /// </summary>
    internal abstract class BackgroundThread
    {
        private string name;
        private Thread thread;
        private volatile bool alive;

        protected BackgroundThread(string name)
        {
            this.name = name;
        }

        internal bool IsAlive
        {
            get { return alive; }
        }

        /// <summary>
        /// Whether the thread has started and not yet ended (it ends soon after Stop).
        /// </summary>
        internal bool IsThreadRunning
        {
            get
            {
                Thread started = thread;
                return started != null && started.IsAlive;
            }
        }

        protected void Start(ThreadStart start)
        {
            alive = true;
            thread = new Thread(start);
            thread.Name = name;
            thread.IsBackground = true;
            thread.Start();
        }

        internal virtual void Stop()
        {
            alive = false;
        }

        /// <summary>
        /// Waits for the thread to end; on the thread itself (a stop from its own work) it
        /// returns at once.
        /// </summary>
        internal void Join()
        {
            Thread started = thread;
            if (started != null && started != Thread.CurrentThread)
                started.Join();
        }
    }
}
