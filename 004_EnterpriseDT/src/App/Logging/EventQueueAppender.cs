/*
 * A log4net appender that feeds logging events into a shared queue for another thread to read. It
 * sets a ManualResetEvent when a batch turns an empty queue into a non-empty one. Events with
 * blank messages are dropped, and so are events the optional filter rejects. Writes lock the queue
 * object itself, so any reader sharing the queue needs the same lock. Once the queue passes the
 * hard limit, the oldest events are discarded down to the soft limit.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using EnterpriseDT.Net.FtpServer.Admin;
using EnterpriseDT.Util.Debug;
using log4net.Appender;
using log4net.Core;

namespace App.Logging
{
    internal class EventQueueAppender : AppenderSkeleton
    {
        private Logger log;
        private Queue<LoggingEvent> eventQueue;
        private ManualResetEvent eventSignal;
        private int softLimit;
        private int hardLimit;
        private EventBufferFilter filter;

        public EventQueueAppender(Queue<LoggingEvent> queue, ManualResetEvent signal, int softLimit, int hardLimit, EventBufferFilter filter)
        {
            log = Logger.GetLogger("EventQueueAppender");
            eventQueue = queue;
            eventSignal = signal;
            // The soft limit must be strictly below the hard limit, so equal values also throw.
            if (softLimit >= hardLimit)
            {
                throw new ArgumentException("Hard limit must be at least one greater than soft limit");
            }
            this.softLimit = softLimit;
            this.hardLimit = hardLimit;
            this.filter = filter;
            (this).Threshold = log4net.Core.Level.Debug;
        }

        protected override void Append(LoggingEvent[] loggingEvents)
        {
            bool wasEmpty = false;
            bool added = false;
            lock (eventQueue)
            {
                // This is read before any event is added. The signal is set only on the change
                // from empty to non-empty; a queue that already held 3 events gets no Set call.
                wasEmpty = eventQueue.Count == 0;
                foreach (LoggingEvent loggingEvent in loggingEvents)
                {
                    if (EnqueueEvent(loggingEvent))
                    {
                        added = true;
                    }
                }
            }
            if (added)
            {
                if (wasEmpty)
                {
                    eventSignal.Set();
                }
            }
        }

        protected override void Append(LoggingEvent loggingEvent)
        {
            // A single event goes through the batch path, which keeps locking and signalling in
            // one place.
            Append(new LoggingEvent[] { loggingEvent });
        }

        private bool EnqueueEvent(LoggingEvent loggingEvent)
        {
            if (IsBlank(loggingEvent.RenderedMessage))
            {
                return false;
            }
            if (filter != null)
            {
                if (!filter(loggingEvent))
                {
                    return false;
                }
            }
            // The check runs before the enqueue and uses >. With soft 100 and hard 200, a count of
            // 201 drops the 101 oldest events down to 100, and the new event then makes 101.
            if (eventQueue.Count > hardLimit)
            {
                log.Debug("Real-time logging buffer overloaded -  discarding {0} messages", eventQueue.Count - softLimit);
                while (eventQueue.Count > softLimit)
                {
                    eventQueue.Dequeue();
                }
            }
            // The thread's properties (its log tag) are taken now, before another thread reads the
            // event.
            loggingEvent.Fix = FixFlags.Properties;
            eventQueue.Enqueue(loggingEvent);
            return true;
        }

        /// <summary>
        /// This returns true for null, for an empty string and for text made only of whitespace.
        /// </summary>
        private bool IsBlank(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return true;
            }
            foreach (char ch in text)
            {
                if (!Char.IsWhiteSpace(ch))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
