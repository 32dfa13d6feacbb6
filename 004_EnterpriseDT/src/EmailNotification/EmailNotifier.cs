/*
 * Sends e-mail notifications in the background. EnqueueMessage adds to a bounded queue and starts
 * a single worker thread on first use, and ProcessMessages drains the queue through an SMTP client
 * built lazily from EmailConfig. The queue object locks the queue, and clientLock guards the
 * client for the whole of each send. messageAvailable wakes the worker, and queueEmpty lets
 * Dispose wait until every queued message has been tried before it stops the worker and releases
 * the client.
 */
namespace EmailNotification {
    using EnterpriseDT.Util.Debug;
    using SmtpSettings;
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Mail;
    using System.Net.Security;
    using System.Reflection;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading;

    internal class EmailNotifier : IDisposable {
        private static Logger log;
        private SmtpConfig emailConfig;
        private SmtpClient smtpClient;
        private object clientLock;
        private Queue<MailMessage> messageQueue;
        private ManualResetEvent messageAvailable;
        private ManualResetEvent queueEmpty;
        private bool processingStarted;
        private bool stopping;
        private ILogTag logTag;

        internal EmailNotifier(ILogTag logTag) {
            this.clientLock = new object();
            this.messageQueue = new Queue<MailMessage>();
            this.messageAvailable = new ManualResetEvent(false);
            this.queueEmpty = new ManualResetEvent(true);
            this.logTag = logTag;
            // This callback is process-wide, so it governs every connection that consults
            // ServicePointManager, not only SMTP.
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(EmailNotifier.AcceptAnyCertificate);
            try {
                // A failure to set the protocols is only logged, and construction continues.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            } catch (Exception exception) {
                EmailNotifier.log.Warn("Failed to set security protocol to TLS: " + exception.Message);
            }
        }

        /// <summary>
        /// Despite the name, this accepts a certificate only when validation reported no policy
        /// errors. Any error is logged and the certificate is refused.
        /// </summary>
        public static bool AcceptAnyCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors) {
            if (errors == SslPolicyErrors.None) {
                return true;
            }
            EmailNotifier.log.Warn("Remote server certificate validation: " + errors);
            return false;
        }

        internal SmtpConfig EmailConfig {
            get {
                return this.emailConfig;
            }
            // Dropping the client makes the worker build a fresh one from the new settings before
            // its next send. Taking clientLock here waits for any send that is in progress.
            set {
                this.emailConfig = value;
                object clientLock = this.clientLock;
                lock (clientLock) {
                    if (this.smtpClient != null) {
                        this.DisposeSmtpClient();
                    }
                }
            }
        }

        /// <summary>
        /// Builds the client with a 30000 ms timeout and no credentials when UserName is null. If
        /// construction throws, smtpClient stays null, so the next send attempt throws inside
        /// ProcessMessages' try and is logged as a send error.
        /// </summary>
        internal void CreateSmtpClient() {
            object clientLock = this.clientLock;
            lock (clientLock) {
                EmailNotifier.log.Debug("Setting up SMTP client");
                try {
                    this.smtpClient = new SmtpClient(this.emailConfig.Host, this.emailConfig.Port) {
                        EnableSsl = this.emailConfig.EnableSsl,
                        Timeout = 30000
                    };
                    if (this.emailConfig.UserName != null) {
                        this.smtpClient.Credentials = new NetworkCredential(this.emailConfig.UserName, this.emailConfig.Password);
                    } else {
                        this.smtpClient.Credentials = null;
                    }
                } catch (Exception exception) {
                    EmailNotifier.log.Error("Failed to set up SMTP client: " + exception.Message);
                }
            }
        }

        internal void EnqueueMessage(MailMessage message) {
            object queueLock = this.messageQueue;
            lock (queueLock) {
                // Once more than 1000 messages are waiting, the oldest is dropped before the new
                // one is added, so the queue stops growing at 1001.
                if (this.messageQueue.Count > 1000) {
                    MailMessage oldest = this.messageQueue.Dequeue();
                    EmailNotifier.log.Warn("Message queue full ({0} messages): discarding oldest message ('{1}'). Check SMTP settings and SMTP server.", (Exception) null, new object[] { 1000, oldest.Subject });
                }
                this.messageQueue.Enqueue(message);
                // Resetting queueEmpty before waking the worker keeps Dispose waiting until this
                // message has been handled.
                this.queueEmpty.Reset();
                this.messageAvailable.Set();
                // The flag is read and set under the queue lock and is never cleared, so each
                // instance starts only one worker thread.
                if (!this.processingStarted) {
                    this.processingStarted = true;
                    new Thread(new ThreadStart(this.ProcessMessages)).Start();
                }
            }
        }

        private void ProcessMessages() {
            try {
                Logger.SetTag(this.logTag);
                EmailNotifier.log.Debug("Starting ProcessMessages()");
                while (!this.stopping) {
                    MailMessage message = null;
                    object queueLock = this.messageQueue;
                    lock (queueLock) {
                        // queueEmpty is set only when the worker finds the queue empty. That
                        // happens after the previous send has returned, so Dispose never resumes
                        // in the middle of a send.
                        if (this.messageQueue.Count > 0) {
                            message = this.messageQueue.Dequeue();
                            this.queueEmpty.Reset();
                        } else {
                            this.messageAvailable.Reset();
                            this.queueEmpty.Set();
                        }
                    }
                    if (message == null) {
                        this.messageAvailable.WaitOne();
                    } else {
                        object clientLock = this.clientLock;
                        lock (clientLock) {
                            if (this.smtpClient == null) {
                                this.CreateSmtpClient();
                            }
                            // A failed send is logged and not retried, and the message is
                            // discarded.
                            try {
                                EmailNotifier.log.Info("Sending notification to {0} (timeout={1}s): Subject={2}", new object[] { message.To, this.smtpClient.Timeout / 1000, message.Subject });
                                this.smtpClient.Send(message);
                                EmailNotifier.log.Debug("Notification sent to {0}", new object[] { message.To });
                            } catch (Exception exception) {
                                EmailNotifier.log.Error("Error sending e-mail notification to {0}", exception, new object[] { message.To });
                            }
                        }
                    }
                }
            } catch (Exception exception2) {
                EmailNotifier.log.Error("Error in ProcessMessages()", exception2);
            } finally {
                EmailNotifier.log.Debug("Exiting ProcessMessages()");
                Logger.ClearTag();
            }
        }

        /// <summary>
        /// Once the worker reports an empty queue, this sets stopping and signals messageAvailable
        /// so that a worker blocked in WaitOne wakes, sees the flag and exits. If nothing was ever
        /// queued, queueEmpty is still in its initial signalled state and the wait returns at once.
        /// </summary>
        public void Dispose() {
            EmailNotifier.log.Info("Waiting for mail queue to empty");
            this.queueEmpty.WaitOne();
            EmailNotifier.log.Info("Mail queue is empty");
            this.stopping = true;
            this.messageAvailable.Set();
            this.DisposeSmtpClient();
        }

        private void DisposeSmtpClient() {
            object clientLock = this.clientLock;
            lock (clientLock) {
                if (this.smtpClient != null) {
                    // Dispose is looked up by reflection and called only if the client type
                    // exposes it. Clearing the field makes a later send recreate the client.
                    // Monitor locks are re-entrant, so the call from the EmailConfig setter, which
                    // already holds clientLock, does not deadlock.
                    MethodInfo disposeMethod = this.smtpClient.GetType().GetMethod("Dispose");
                    if (disposeMethod != null) {
                        disposeMethod.Invoke(this.smtpClient, new object[0]);
                    }
                    this.smtpClient = null;
                }
            }
        }

        static EmailNotifier() {
            EmailNotifier.log = EnterpriseDT.Util.Debug.Logger.GetLogger("EmailProcessor");
        }
    }
}
