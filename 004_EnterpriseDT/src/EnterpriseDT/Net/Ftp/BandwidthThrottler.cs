using System;
using System.Threading;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// Keeps a transfer at or below a number of bytes a second by sleeping when it runs ahead.
	/// </summary>
	public class BandwidthThrottler
	{
		private int threshold;
		private DateTime start = DateTime.Now;
		private ManualResetEvent cancelled = new ManualResetEvent(false);

		/// <summary>A throttler for the given bytes a second.</summary>
		public BandwidthThrottler(int threshold)
		{
			this.threshold = threshold;
		}

		/// <summary>Maximum bytes a second.</summary>
		public int Threshold
		{
			get { return threshold; }
			set { threshold = value; }
		}

		/// <summary>Starts timing a new transfer.</summary>
		public void Reset()
		{
			start = DateTime.Now;
			cancelled.Reset();
		}

		/// <summary>Ends a sleep at once (the transfer is being cancelled).</summary>
		public void Cancel()
		{
			cancelled.Set();
		}

		/// <summary>
		/// Sleeps until the bytes moved so far in this transfer fit the rate.
		/// </summary>
		public void ThrottleTransfer(long bytesSoFar)
		{
			if (threshold <= 0)
				return;
			double dueMs = bytesSoFar * 1000.0 / threshold;
			double elapsedMs = (DateTime.Now - start).TotalMilliseconds;
			if (dueMs > elapsedMs)
				cancelled.WaitOne((int)Math.Min(dueMs - elapsedMs, int.MaxValue));
		}
	}
}
