/*
 * Throttles transfers to a set byte rate by counting bytes in half-second windows and turning any
 * excess into a delay in milliseconds, the unit that SleepWhile takes. The rate and the window
 * counters share one lock, so the rate can be changed from another thread while transfers run.
 */
namespace BandwidthControl {
    using System;
    using System.Threading;

    internal class BandwidthLimiter {
        private static EnterpriseDT.Util.Debug.Logger log;
        private long bytesPerSecond;
        private object syncLock;
        private DateTime windowStart;
        private long bytesInWindow;

        public BandwidthLimiter(long bytesPerSecond) {
            this.syncLock = new object();
            this.windowStart = DateTime.MinValue;
            this.bytesPerSecond = bytesPerSecond;
        }

        /// <summary>
        /// Each window lasts 500 ms and allows half a second's worth of bytes. At 1000 bytes/s the
        /// allowance is 1000*500/1000 = 500. If the window holds 800 bytes, the excess is 300 and
        /// the delay is 300*1000/1000 = 300 ms. A rate of zero or less turns throttling off.
        /// </summary>
        public int ComputeDelay(int byteCount) {
            object syncLock = this.syncLock;
            int delay;
            lock (syncLock) {
                if (this.bytesPerSecond <= 0L) {
                    return 0;
                }
                DateTime now = DateTime.Now;
                // windowStart starts at DateTime.MinValue, so the first call always opens a new
                // window.
                if (now.Subtract(this.windowStart).TotalMilliseconds > 500.0) {
                    this.bytesInWindow = byteCount;
                    this.windowStart = now;
                } else {
                    this.bytesInWindow += byteCount;
                }
                long excess = this.bytesInWindow - ((this.bytesPerSecond * 500L) / 1000L);
                if (excess < 0L) {
                    return 0;
                }
                delay = (int)((excess * 1000L) / this.bytesPerSecond);
            }
            return delay;
        }

        /// <summary>
        /// Waits up to the given time in slices of at most 100 ms. After each slice it rereads the
        /// caller's flag through the ref and stops once the flag equals stopValue. A positive time
        /// always sleeps at least one slice, and a negative one sleeps nothing.
        /// </summary>
        public static void SleepWhile(int milliseconds, ref bool flag, bool stopValue) {
            if (milliseconds == 0) {
                return;
            }
            log.Debug("Sleep: sleeping for {0} ms", new object[] { milliseconds });
            DateTime end = DateTime.Now.AddMilliseconds((double) milliseconds);
            do {
                milliseconds = (int) end.Subtract(DateTime.Now).TotalMilliseconds;
                if (milliseconds > 0) {
                    Thread.Sleep(Math.Min(100, milliseconds));
                }
            } while ((flag != stopValue) && (milliseconds > 0));
        }

        public long GetBytesPerSecond() {
            object syncLock = this.syncLock;
            lock (syncLock) {
                return this.bytesPerSecond;
            }
        }

        public void SetBytesPerSecond(long value) {
            object syncLock = this.syncLock;
            lock (syncLock) {
                this.bytesPerSecond = value;
            }
        }

        static BandwidthLimiter() {
            BandwidthLimiter.log = EnterpriseDT.Util.Debug.Logger.GetLogger("BandwidthLimiter");
        }
    }
}
