/*
 * Streams the server's realtime log over an FTP connection and hands parsed entries to subscribers
 * in batches. Adding the first message receiver activates the channel: a background thread starts
 * flushing queued messages, and the connection begins an asynchronous connect whose callback
 * starts downloading /Admin/log/Realtime.log into a callback stream. Each chunk written to that
 * stream is split into lines, parsed into LogMessage objects and queued in pendingMessages, which
 * the thread delivers at most once every 500 ms through AsyncRunner.RunGUI. Failed connects retry
 * after five seconds, failed downloads close and reconnect, and removing the last receiver stops
 * the channel.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Util.Debug;
using System.IO;
using System.Threading;
using EnterpriseDT.Net.FtpServer.Admin;
using EnterpriseDT.Net.FtpServer.Utility;
using CallbackStreams;

namespace RealtimeLogging
{
    internal class RealtimeLogChannel
    {
        private Logger logger;
        private SecureFTPConnection connection;
        private Stream downloadStream;
        /// <summary>
        /// Set when the receiver count reaches zero, so a failed connect cuts its five-second retry
        /// wait short.
        /// </summary>
        private AutoResetEvent exitEvent;

        /// <summary>
        /// True from the first receiver until the last one leaves; the message thread loops, and
        /// Reconnect reconnects, only while it is set.
        /// </summary>
        private bool active;
        private LogChannelStatus status;
        /// <summary>
        /// Counts AddMessageReceived calls minus RemoveMessageReceived calls, not distinct
        /// handlers.
        /// </summary>
        private int receiverCount;
        /// <summary>
        /// Shared by the download callback, viewer notices and the message thread; every access
        /// locks on this list.
        /// </summary>
        private List<LogMessage> pendingMessages = new List<LogMessage>();
        /// <summary>
        /// Wakes the message thread early when messages are queued or the channel closes.
        /// </summary>
        private AutoResetEvent messageEvent = new AutoResetEvent(false);
        private EventHandler statusChanged;
        private LogMessageEventHandler messageReceived;

        public RealtimeLogChannel(SecureFTPConnection connection)
        {
            logger = Logger.GetLogger("LogChannel");
            exitEvent = new AutoResetEvent(false);
            this.connection = connection;
            // The stream is created once and reused for every download, so a partial line held by
            // its write handler carries over across reconnects.
            downloadStream = CreateDownloadStream();
        }

        public LogChannelStatus GetStatus()
        {
            return status;
        }

        private void SetStatus(LogChannelStatus value)
        {
            // Only real changes raise StatusChanged, so repeating the current status notifies
            // nobody.
            if (value != status)
            {
                status = value;
                OnStatusChanged();
            }
        }


        public bool IsActive()
        {
            return active;
        }

        private void SetActive(bool value)
        {
            // Requests made while Starting or Stopping are dropped, not queued.
            if (IsTransitioning()) return;

            if (!active && value)
            {
                // Set before the thread starts, because its loop runs only while active is true.
                active = true;
                StartMessageThread();
                Connect();
            }
            else if (active && !value)
            {
                active = false;
                Close();
            }
        }

        public bool IsTransitioning()
        {
            return GetStatus() == LogChannelStatus.Starting || GetStatus() == LogChannelStatus.Stopping;
        }

        public void AddStatusChanged(EventHandler handler)
        {
            lock (this)
            {
                statusChanged = (EventHandler)Delegate.Combine(statusChanged, handler);
            }
        }

        public void RemoveStatusChanged(EventHandler handler)
        {
            lock (this)
            {
                statusChanged = (EventHandler)Delegate.Remove(statusChanged, handler);
            }
        }

        public void AddMessageReceived(LogMessageEventHandler handler)
        {
            // Adding the first receiver activates the channel; later ones find it already active,
            // so SetActive does nothing.
            receiverCount++;
            messageReceived = (LogMessageEventHandler)Delegate.Combine(messageReceived, handler);
            SetActive(true);
        }

        public void RemoveMessageReceived(LogMessageEventHandler handler)
        {
            receiverCount--;
            // Wakes a failed connect that is waiting to retry, so it sees no receivers remain and
            // stops.
            if (receiverCount <= 0) exitEvent.Set();
            SetActive(receiverCount > 0);
            messageReceived = (LogMessageEventHandler)Delegate.Remove(messageReceived, handler);
        }

        /// <summary>
        /// Same combine as AddMessageReceived but under the instance lock, without counting
        /// receivers or activating the channel.
        /// </summary>
        private void AddMessageReceivedSynchronized(LogMessageEventHandler handler)
        {
            lock (this)
            {
                messageReceived = (LogMessageEventHandler)Delegate.Combine(messageReceived, handler);
            }
        }

        private void RemoveMessageReceivedSynchronized(LogMessageEventHandler handler)
        {
            lock (this)
            {
                messageReceived = (LogMessageEventHandler)Delegate.Remove(messageReceived, handler);
            }
        }

        public void Connect()
        {
            // Starting makes IsTransitioning true until OnConnected sets Running or Stopped.
            SetStatus(LogChannelStatus.Starting);
            connection.BeginConnect(new AsyncCallback(OnConnected), null);
        }

        private void StartMessageThread()
        {
            Thread messageEventTriggerThread = null;
            messageEventTriggerThread = new Thread(new ThreadStart(
                delegate
                {
                    try
                    {
                        // MinValue makes the first pass flush at once, since the elapsed time is
                        // far above 500 ms.
                        DateTime dateTime = DateTime.MinValue;
                        while (active)
                        {
                            if ((DateTime.Now - dateTime).TotalMilliseconds >= 500)
                            {
                                FlushMessages();
                                dateTime = DateTime.Now;
                            }
                            // An early wake does not force a flush: if less than 500 ms has
                            // passed, the loop just waits again, so batches go out at most every
                            // 500 ms.
                            messageEvent.WaitOne(500, false);
                        }
                        messageEventTriggerThread = null;
                    }
                    catch (Exception ex)
                    {
                        logger.Error("Error in message-thread", ex);
                    }
                }));
            messageEventTriggerThread.Start();
        }

        private void FlushMessages()
        {
            lock (pendingMessages)
            {
                if (pendingMessages.Count > 0)
                {
                    // With no handler the queued messages are still cleared, so they are lost
                    // rather than kept for a later subscriber.
                    if (messageReceived != null)
                    {
                        // Copied because the list is cleared right after and the handler runs
                        // later through RunGUI.
                        LogMessage[] messages = pendingMessages.ToArray();
                        AsyncRunner.RunGUI(delegate
                        {
                            messageReceived(this, new LogMessageEventArgs(messages));
                        });
                    }
                    pendingMessages.Clear();
                }
            }
        }

        public void Close()
        {
            SetStatus(LogChannelStatus.Stopping);
            // Still active here means a download failure led to this close, so a reconnect
            // follows; inactive means the last receiver left.
            AddViewerMessage(active ? "Reconnecting..." : "Closed connection for realtime logging");

            messageEvent.Set(); //Exit possible sleeping(in 500 intervals) messageEventTriggerThread.
            // The close and reconnect run off the caller's thread; Reconnect decides from active
            // whether to reconnect or stop.
            AsyncRunner.RunBackground(new Runner(Reconnect));
        }

        public void BeginDownload()
        {
            string fileName = "/Admin/log/Realtime.log";
            logger.Debug("Downloading {0}", fileName);
            connection.BeginDownloadStream(downloadStream, fileName, new AsyncCallback(
                delegate(IAsyncResult res)
                {
                    try
                    {
                        // A cancelled transfer is only logged; any other failure notifies viewers
                        // and tries to restart.
                        connection.EndDownloadStream(res);
                    }
                    catch (FTPTransferCancelledException)
                    {
                        logger.Debug("Realtime download cancelled {0}", fileName);
                    }
                    catch (Exception ex)
                    {
                        logger.Error("Error while downloading realtime log file, {0}", ex, fileName);
                        AddViewerMessage("Connection for realtime logging lost.");
                        // Delivers the notice just queued and anything still pending before the
                        // status changes.
                        FlushMessages(); //Flush remaining messages.
                        SetStatus(LogChannelStatus.Stopped);
                        // Close is only called while the connection is still open; otherwise the
                        // channel stays Stopped.
                        if (connection.IsConnected)
                        {
                            Close();
                        }
                    }
                }), null);
        }

        private CallbackStream CreateDownloadStream()
        {
            // Captured by the handler, it holds bytes after the last newline until the next write
            // completes the line.
            byte[] leftOverBytes = null;

            CallbackStream callbackStream = new CallbackStream(false, true, false);
            callbackStream.OnWrite = new CallbackStream.WriteHandler(
                    delegate(byte[] writebytes, int writeOffset, int writeCount)
                    {
                        byte[] bytes;
                        if (leftOverBytes != null)
                        {
                            // Joins the held bytes with the new chunk; e.g. held "ab" plus written
                            // "c\nd" gives "abc\nd".
                            bytes = new byte[leftOverBytes.Length + writeCount];
                            Buffer.BlockCopy(leftOverBytes, 0,
                                            bytes, 0,
                                            leftOverBytes.Length);
                            Buffer.BlockCopy(writebytes, writeOffset,
                                            bytes, leftOverBytes.Length,
                                            writeCount);
                        }
                        else
                        {
                            bytes = new byte[writeCount];
                            Buffer.BlockCopy(writebytes, writeOffset,
                                            bytes, 0,
                                            writeCount);
                        }

                        int offset = 0;
                        List<LogMessage> messages = ParseLogMessages(bytes, ref offset);

                        // Continuing the example, parsing stops after "abc\n" at offset 4 of 5, so
                        // "d" is kept for the next write.
                        if (offset >= bytes.Length)
                        {
                            leftOverBytes = null;
                        }
                        else
                        {
                            leftOverBytes = new byte[bytes.Length - offset];
                            Buffer.BlockCopy(bytes, offset,
                                            leftOverBytes, 0,
                                            leftOverBytes.Length);
                        }

                        AddMessages(messages.ToArray());
                    });
            return callbackStream;
        }

        private void OnStatusChanged()
        {
            if (statusChanged != null)
            {
                // Raised through AsyncRunner.RunGUI rather than on the thread that changed the
                // status.
                AsyncRunner.RunGUI(new Runner(RaiseStatusChanged));
            }
        }

        private void AddViewerMessage(string text)
        {
            lock (pendingMessages)
            {
                // Viewer notices go through the same queue as server entries, so they arrive in
                // order with them.
                pendingMessages.Add(new LogMessage(DateTime.Now, "INFO", "Log", "Viewer", text));
                messageEvent.Set();
            }
        }

        private void AddMessages(LogMessage[] messages)
        {
            lock (pendingMessages)
            {
                pendingMessages.AddRange(messages);
                messageEvent.Set();
            }
        }

        private List<LogMessage> ParseLogMessages(byte[] data, ref int offset)
        {
            // 10 is the line feed byte; it never occurs inside a multi-byte UTF-8 sequence, so
            // splitting bytes here cannot cut a character.
            byte c = 10;
            List<LogMessage> list = new List<LogMessage>();
            int num;
            // Each line, newline included, is decoded and parsed; e.g. "x\ny" yields one message
            // for "x\n" and leaves offset at 2, before "y".
            while ((num = Array.IndexOf(data, c, offset)) >= 0)
            {
                int num2 = (num - offset) + 1;
                string text = System.Text.Encoding.UTF8.GetString(data, offset, num2);
                try
                {
                    list.Add(new LogMessage(text));
                }
                catch (Exception ex)
                {
                    // A line that fails to parse is logged and skipped; offset still moves past
                    // it.
                    logger.Error(ex.Message);
                }
                offset = num + 1;
            }
            return list;
        }

        private void OnConnected(IAsyncResult result)
        {
            try
            {
                // Throws if the connect failed, sending control to the retry branch.
                connection.EndConnect(result);
                SetStatus(LogChannelStatus.Running);
                AddViewerMessage("Opened connection for realtime logging");
                logger.Debug("Connected for realtime logging");
                BeginDownload();
            }
            catch (Exception ex)
            {
                logger.Error("Error while connecting for realtime logging", ex);

                // Retries connecting every 5 seconds while receivers remain; exitEvent ends the wait early.
                exitEvent.WaitOne(5000, false);
                // A receiver added during the wait keeps the count above zero, so the channel
                // retries.
                if (receiverCount > 0)
                {
                    logger.Debug("Reconnecting for realtime logging");
                    Connect();
                }
                else
                {
                    logger.Debug("Exiting realtime logging");
                    active = false;
                    SetStatus(LogChannelStatus.Stopped);
                }
            }
        }

        private void Reconnect()
        {
            logger.Debug("Closing realtime connection prior to reconnect attempt");
            try
            {
                // Errors from closing are ignored so the reconnect decision below always runs.
                connection.Close(true);
            }
            catch
            {
            }
            // Active means Close came from a download failure, so connect again; otherwise the
            // channel was deactivated and ends Stopped.
            if (active)
            {
                logger.Debug("Reopening realtime connection");
                Connect();
            }
            else
            {
                SetStatus(LogChannelStatus.Stopped);
            }
        }


        private void RaiseStatusChanged()
        {
            // Reached only through OnStatusChanged, which checks statusChanged for null before
            // queuing this.
            statusChanged(this, new EventArgs());
        }
    }
}
