/*
 * Turns server trigger events into queued e-mail notifications that a background sender delivers
 * over SMTP. Configure reads an XML trigger data set, builds a map from event type to notification
 * rows, and sets up the shared SmtpClient. OnTriggerEvent picks the rows for an event and checks
 * each one's path filter. It expands the template tokens in each row's addresses, subject and
 * body, then passes the built message to enqueueMessage. enqueueMessage starts sendMessages on
 * demand, and sendMessages drains the queue and exits once it is empty. Three locks guard the
 * state: this guards the maps, m_messages guards the queue and sender flag, and m_smtpClient
 * guards the client.
 */
#region using

using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.FileSystem;
using System.Net;
using System.Net.Mail;
using Ftp.Users;
using UserSessions;

#endregion

namespace EnterpriseDT.Net.FtpServer.Trigger
{
	public partial class EmailTrigger : IPlugIn, ITrigger
	{
		#region Constants

		/// <summary>
		/// Queue bound: once more than this many messages are waiting, each new message first
		/// discards the oldest one.
		/// </summary>
		private const int MAX_MESSAGES = 1000;

		#endregion // Constants

		#region Fields

		private Logger m_log = Logger.GetLogger("EmailTrigger");

		/// <summary>
		/// Compiled path-filter regexes cached by notification name; cleared on every Configure so
		/// edited filters are rebuilt.
		/// </summary>
		private Dictionary<string, Regex> m_pathFilters = new Dictionary<string, Regex>();
		private Dictionary<TriggerEvent.Type, List<TriggerDataSet.EmailNotificationRow>> m_eventEmailNotification = new Dictionary<TriggerEvent.Type,List<TriggerDataSet.EmailNotificationRow>>();

		private SmtpClient m_smtpClient = new SmtpClient();
		/// <summary>
		/// Set only by ConfigureSmtpClient; while false, messages still queue but no sender is
		/// started.
		/// </summary>
		private bool m_smtpClientReady;
		private Queue<MailMessage> m_messages = new Queue<MailMessage>();
		/// <summary>
		/// True while a sendMessages run owns the queue; read and written only under the m_messages
		/// lock, so at most one sender is started at a time.
		/// </summary>
		private bool m_sendThreadRunning;

		#endregion // Fields

		#region Construction

		public EmailTrigger()
		{
		}

		#endregion // Construction

		#region implementation of IPlugIn

		public void Initialize(EnterpriseDT.Net.FtpServer.Core.IObjectProvider objectProvider, EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.PlugInRow plugInRow)
		{
			// With no configuration the event map stays empty and the client never becomes ready,
			// so no mail is queued or sent.
			if (!plugInRow.IsConfigurationNull())
			{
				Configure(plugInRow.Configuration);
			}
		}

		#endregion // implementation of IPlugIn

		#region implementation of IDisposable

		public virtual void Dispose()
		{
			// Clearing the flag makes a running sendMessages loop stop at its next check, even if
			// messages remain queued.
			lock (m_messages)
			{
				m_sendThreadRunning = false;
			}
		}

		#endregion // implementation of IDisposable

		#region implementation of ITrigger

		public void Configure(string configuration)
		{
			TriggerDataSet dataSet = new TriggerDataSet();
			dataSet.ReadXml(new StringReader(configuration));

			// Rebuilds the maps under the same lock OnTriggerEvent holds, so an event never sees a
			// half-built map.
			lock (this)
			{
				m_pathFilters.Clear();
				m_eventEmailNotification.Clear();

				foreach (TriggerDataSet.EmailNotificationRow emailNotification in dataSet.EmailNotification)
				{
					foreach (TriggerDataSet.EmailEventRow emailEvent in emailNotification.GetEmailEventRows())
					{
						// An event type name that fails to parse is logged and skipped; the
						// notification's other events are still registered.
						try
						{
							TriggerEvent.Type type = (TriggerEvent.Type)Enum.Parse(typeof(TriggerEvent.Type), emailEvent.EventType);
							if (!m_eventEmailNotification.ContainsKey(type))
							{
								m_eventEmailNotification[type] = new List<TriggerDataSet.EmailNotificationRow>();
							}
							
							m_eventEmailNotification[type].Add(emailNotification);
						}
						catch (Exception ex)
						{
							m_log.Error(ex);
						}
					}
				}
			}

			// Taken separately so a send already in progress finishes before the client's host,
			// port or credentials change.
			lock (m_smtpClient)
			{
				TriggerDataSet.EmailConfigRow emailConfig = dataSet.EmailConfig[0];
				ConfigureSmtpClient(emailConfig);
			}
		}

		/// <summary>
		/// Please call with the lock on m_smtpClient held.
		/// </summary>
		/// <param name="emailConfig"></param>
		private void ConfigureSmtpClient(TriggerDataSet.EmailConfigRow emailConfig)
		{
			// Reset first so that any early return leaves the client marked not ready.
			m_smtpClientReady = false;
			
			if (emailConfig.IsSmtpAddressNull() || 
				emailConfig.SmtpAddress.Trim() == "")
			{
				m_log.Error("No SMTP address set.");
				return;
			}
			
			if (emailConfig.IsSmtpPortNull())
			{
				m_log.Error("No SMTP port set.");
				return;
			}

			m_smtpClient.Host = emailConfig.SmtpAddress;
			m_smtpClient.Port = emailConfig.SmtpPort;
			
			if (emailConfig.IsSmtpUserNameNull() == false)
			{
				string username = emailConfig.SmtpUserName;
				string password;
				try
				{
					// The stored password is passed through PasswordDecryptor; a missing password
					// or a failed decryption yields an empty password, and a failure is also
					// logged.
					password = emailConfig.IsSmtpPasswordNull() ? "" : PasswordDecryptor.Decrypt(emailConfig.SmtpPassword);
				}
				catch (Exception ex)
				{
					m_log.Error(ex);
					password = "";
				}

				m_smtpClient.Credentials = new NetworkCredential(username, password);
			}
			else
			{
				m_smtpClient.Credentials = null;
			}
			
			m_smtpClientReady = true;
		}

		public void OnTriggerEvent(TriggerEvent eventInfo)
		{
			// Held across all notifications for this event; enqueueMessage nests the m_messages
			// lock inside it.
			lock (this)
			{
				string eventTypeString = eventInfo.EventType.ToString();

				// Check for email notifications configured for this event.
				if (m_eventEmailNotification.ContainsKey(eventInfo.EventType))
				{
					// Send email.
					foreach (TriggerDataSet.EmailNotificationRow notification in m_eventEmailNotification[eventInfo.EventType])
					{
						// Each notification is handled on its own, so a bad address or expansion
						// error only skips that one.
						try
						{
							// Check if path matches notification path filter.
							if (notification.PathFilter.Trim().Length > 0 &&
								!getPathFilterRegex(notification).IsMatch(eventInfo.Path))
							{
								// An empty filter matches every path; otherwise a non-matching
								// path skips this notification.
								continue;
							}

							// Check notification from address exists.
							if (notification.IsFromNull() ||
								notification.From.Trim() == "")
							{										
								m_log.Error("Cannot send notification {0} - no 'from' address", null, notification.Name);
								continue;
							}

							// Addresses are checked twice, once raw and once expanded, since
							// tokens may expand to an empty string.
							string from = getExpandedText(notification.From, eventInfo.Path, eventTypeString, notification.Name, notification.PathFilter, (UserSession)eventInfo.Session);

							// Check notification from address exists.
							if (from.Trim() == "")
							{										
								m_log.Error("Cannot send notification {0} - no from address", null, notification.Name);
								continue;
							}

							// Check from address is valid.
							if (!from.Contains("@"))
							{
								m_log.Error("Cannot send notification {0} - 'from' address not valid: {1}", null, notification.Name, from);
								continue;
							}

							// Check notification to address exists.
							if (notification.IsToNull() ||
								notification.To.Trim() == "")
							{										
								m_log.Error("Cannot send notification {0} - no 'to' address", null, notification.Name);
								continue;
							}

							string to = getExpandedText(notification.To, eventInfo.Path, eventTypeString, notification.Name, notification.PathFilter, (UserSession)eventInfo.Session);

							// Check notification to address exists.
							if (to.Trim() == "")
							{										
								m_log.Error("Cannot send notification {0} - no to address", null, notification.Name);
								continue;
							}

							// Check to address is valid.
							if (!to.Contains("@"))
							{
								m_log.Error("Cannot send notification {0} - 'to' address not valid: {1}", null, notification.Name, to);
								continue;
							}
							
							string subject = "";
							if (!notification.IsSubjectNull())
							{
								subject = getExpandedText(notification.Subject, eventInfo.Path, eventTypeString, notification.Name, notification.PathFilter, (UserSession)eventInfo.Session);
							}

							string message = "";
							if (!notification.IsMessageNull())
							{
								message = getExpandedText(notification.Message, eventInfo.Path, eventTypeString, notification.Name, notification.PathFilter, (UserSession)eventInfo.Session);
							}

							MailMessage email = new MailMessage();
							email.From = new MailAddress(from);
							foreach (string recipient in to.Split(new char[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
							{
								email.To.Add(new MailAddress(recipient));
							}
							email.Subject = subject;
							email.Body = message;

							enqueueMessage(email);

							m_log.Info("Queued e-mail notification '{0}' of event {1} for file {2}", notification.Name, eventTypeString, eventInfo.Path);
						}
						catch (Exception ex)
						{
							m_log.Error("Error while queueing e-mail notification {0}", ex, notification.Name);
						}
					}
				}
			}
		}

		// This is where the queueing takes place.  There might be a requirement for a
		// different threading model: background thread per notification, or called back
		// with resultant delays after email is sent.
		private void enqueueMessage(MailMessage message)
		{
			lock (m_messages)
			{
				// With Count at 1001 the oldest is removed before adding, so the queue peaks at
				// 1001 entries.
				if (m_messages.Count > MAX_MESSAGES)
				{
					m_log.Warn("Message queue full ({0} messages): discarding oldest message.  Check SMTP settings and SMTP server.", null, MAX_MESSAGES);
					m_messages.Dequeue();
				}

				m_messages.Enqueue(message);

				// The message is kept even when SMTP isn't ready; it is sent once a later enqueue,
				// after a successful configuration, starts the sender.
				if (!m_smtpClientReady)
				{
					m_log.Error("Cannot send message since SMTP details not set.");
				}
				else if (!m_sendThreadRunning)
				{
					// Start the thread only if it is not already running.
					m_sendThreadRunning = true;
					// BeginInvoke runs sendMessages asynchronously, so the caller holding the
					// trigger lock never waits on SMTP.
					new SendMessageDelegate(sendMessages).BeginInvoke(null, null);
				}
			}
		}

		private void sendMessages()
		{
			m_log.Debug("Starting SendMessage thread.");

			try
			{
				// Each pass takes one message under the lock and sends it outside the lock, so
				// enqueueing is never blocked by a slow send.
				while (true)
				{
					MailMessage email = null;

					lock (m_messages)
					{
						if (m_sendThreadRunning)
						{
							// Read contents of message queue.
							if (m_messages.Count > 0)
							{
								email = m_messages.Dequeue();
							}
							else
							{
								// With an empty queue the flag is cleared, and the next pass
								// breaks out; a later enqueue then sees the flag cleared and
								// starts a new sender.
								m_sendThreadRunning = false;
							}
						}
						else
						{
							break;
						}
					}

					if (email != null)
					{
						try
						{
							// Serialises sends with Configure, which replaces the client's
							// settings under the same lock.
							lock (m_smtpClient)
							{
								m_smtpClient.Send(email);
							}
							m_log.Info("Notification sent to {0}", email.To);
						}
						catch (Exception ex)
						{
							// A failed send is logged and the message is dropped; the loop goes on
							// with the next one.
							m_log.Error("Error sending e-mail notification to {0}", ex, email.To);
						}
					}
				}
			}
			catch (Exception ex)
			{
				m_log.Error(ex);
			}

			m_log.Debug("SendMessage thread finished");
		}

		#region Utility functions

		private Regex getPathFilterRegex(TriggerDataSet.EmailNotificationRow notification)
		{
			// Keyed only by name, so the first pattern built under a name is reused until
			// Configure clears the cache.
			if (m_pathFilters.ContainsKey(notification.Name))
			{
				return m_pathFilters[notification.Name];
			}
			else
			{
				string pathFilterPattern = notification.PathFilter;
				// A filter carrying the regex prefix is used as a raw pattern once the prefix is
				// removed.
				if (pathFilterPattern.StartsWith(TemplateTokens.REGEX_STRING_PREFIX))
				{
					pathFilterPattern = pathFilterPattern.Substring(TemplateTokens.REGEX_STRING_PREFIX.Length);
				}
				else
				{
					// Backslash comes first so that the escapes added for the later characters are
					// not escaped a second time; for example, "a.b" becomes "^a\.b$" once
					// anchored.
					string regExSpecials = @"\$^{[(|)+.";
					foreach (char regExSpecial in regExSpecials)
					{
						pathFilterPattern = pathFilterPattern.Replace(regExSpecial.ToString(), @"\" + regExSpecial);	
					}

					pathFilterPattern = pathFilterPattern.Replace(TemplateTokens.MULTIPLE_CHARACTER_WILDCARD, ".*");
					// The wildcard tokens are swapped after escaping so that the ".*" and "." they
					// produce stay unescaped, and the anchors force a match on the whole path.
					pathFilterPattern = "^" + pathFilterPattern.Replace(TemplateTokens.SINGLE_CHARACTER_WILDCARD, ".") + "$";
				}

				// Matching ignores case, so a filter written in one case also matches paths
				// written in another.
				Regex regex = new Regex(pathFilterPattern, RegexOptions.IgnoreCase | RegexOptions.Compiled);
				m_pathFilters[notification.Name] = regex;
				return regex;
			}
		}

		private string getExpandedText(string text, string path, String eventType, string eventTriggerName, string pathFilter, UserSession session)
		{
			StringBuilder sb = new StringBuilder(text);
			// Resolves the event path through the session's file system to find the file's node,
			// whose applied permissions give the owner ID used to look up the owner user.
			VirtualPath absPath = session.Site().Server().FileSystem().GetFile((ISession)session, path);
			FtpUserBase user = session.Site().Server().UserManager().GetUserById(absPath.Node.GetAppliedPermissions(session).OwnerID);
			// Each token is replaced at every occurrence, and replacements run in this order, so
			// text inserted by an earlier token is itself searched for the tokens that follow.
			sb.Replace(TemplateTokens.FILE_PATH, path);
			sb.Replace(TemplateTokens.FILE_NAME, VirtualPath.GetFileName(path));
			sb.Replace(TemplateTokens.FOLDER_PATH, VirtualPath.GetFolderPath(path));
			sb.Replace(TemplateTokens.FILE_OWNER_FULL_NAME, user.Domain() != null ? user.Domain() : "");
			sb.Replace(TemplateTokens.FILE_OWNER_USERNAME, user.UserName);
			sb.Replace(TemplateTokens.FILE_OWNER_EMAIL_ADDRESS, user.FullName() != null ? user.FullName() : "");	
			sb.Replace(TemplateTokens.SESSION_FULL_NAME, session.User().Domain() != null ? session.User().Domain() : "");
			sb.Replace(TemplateTokens.SESSION_USERNAME, session.User().UserName);
			sb.Replace(TemplateTokens.SESSION_EMAIL_ADDRESS, session.User().FullName() != null ? session.User().FullName() : "");
			sb.Replace(TemplateTokens.EVENT_TYPE, eventType);
			sb.Replace(TemplateTokens.EVENT_TRIGGER_NAME, eventTriggerName);
			sb.Replace(TemplateTokens.EVENT_TRIGGER_CONFIG, pathFilter);			
			sb.Replace(TemplateTokens.SERVER_NAME, session.Site().ServerName());
			// DateTime.Now is read three times, so the time, date and timestamp tokens can differ
			// slightly across a second boundary.
			sb.Replace(TemplateTokens.EVENT_TIME, DateTime.Now.ToLongTimeString());
			sb.Replace(TemplateTokens.EVENT_DATE, DateTime.Now.ToLongDateString());
			sb.Replace(TemplateTokens.EVENT_TIMESTAMP, DateTime.Now.ToString());
			sb.Replace(TemplateTokens.SESSION_CLIENT_ADDRESS, session.RemoteEndPoint.Address.ToString());
			return sb.ToString();
		}

		#endregion // Utility functions
		#endregion // implementation of ITrigger
	}
}
