using System.Threading;

namespace Scheduling
{
    /// <summary>
    /// Counts pieces of work still running (counter += n when they start, counter-- as each ends)
    /// and lets a caller wait until none is left. The operators change this counter and return it.
    /// </summary>
    internal class PendingCounter
    {
        private int count;
        private object countLock = new object();

        public static PendingCounter operator +(PendingCounter counter, int n)
        {
            counter.Add(n);
            return counter;
        }

        public static PendingCounter operator --(PendingCounter counter)
        {
            counter.Add(-1);
            return counter;
        }

        private void Add(int n)
        {
            lock (countLock)
            {
                count += n;
                Monitor.PulseAll(countLock);
            }
        }

        public int GetCount()
        {
            lock (countLock)
            {
                return count;
            }
        }

        /// <summary>
        /// Waits up to the given milliseconds for the count to reach zero; false when it has not.
        /// </summary>
        public bool WaitForZero(int milliseconds)
        {
            lock (countLock)
            {
                System.DateTime end = System.DateTime.Now.AddMilliseconds(milliseconds);
                while (count > 0)
                {
                    int left = (int)(end - System.DateTime.Now).TotalMilliseconds;
                    if (left <= 0 || !Monitor.Wait(countLock, left))
                        return count <= 0;
                }
                return true;
            }
        }
    }
}
