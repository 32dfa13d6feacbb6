/*
 * Sends e-mail notifications for server events, configured from the plug-in XML. Initialize builds
 * a map from each event type to the enabled notification rows that list it, sorted by RowOrder and
 * then Name. It also pushes SMTP settings from the first EmailConfig row into the server's
 * EmailNotifier. OnTriggerEvent looks up the rows for the event and drops those whose path, user
 * or site filters or success/error flags exclude it. For the rest it expands templates for from,
 * to, subject and body and enqueues a MailMessage instead of sending it directly. Both methods
 * lock the trigger, so events never see the map half rebuilt.
 */
using System;
using System.IO;
using System.Net.Mail;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Encryption;
using EnterpriseDT.Util.Debug;
using EmailNotification;
using SmtpSettings;
using SessionContracts;
using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Net.FtpServer.Core;
using log4net;

namespace EnterpriseDT.Net.FtpServer.Trigger
{
  ///<summary>
  /// Trigger which sends emails in response to certain events
  ///</summary>
  public class EmailTrigger : Trigger
  {
    // logger for all messages
    private static Logger s_logger = Logger.GetLogger("EmailTrigger");

    // cache of regular expressions by name to stop reprocessing the string
    private Dictionary<string, Regex> m_nameToRegex = new Dictionary<string, Regex>();

    // event type to list of emails to sned
    private Dictionary<TriggerEventType, List<TriggerDataSet.EmailNotificationRow>> m_eventEmail = new Dictionary<TriggerEventType, List<TriggerDataSet.EmailNotificationRow>>();

    // characters that separate addresses in MailMessage
    private char [] m_addressSeparators = new char [] {' ', ',', ';'};

    // the processor to send the email with
    private EmailNotifier m_processor;

    // the server object
    private Server m_server;

    /// <summary>
    /// Event trigger plugin constructor
    /// </summary>
    public EmailTrigger()
    {
    }

    public override void Dispose()
    {
    }

    /// <summary>
    /// Called on initialisation of the plug-in
    /// </summary>
    public override void Initialize(IPlugInInfo info)
    {
      // The server object is fetched first because its EmailProcessor is needed at the end of
      // Initialize.
      m_server = (Server) info.ObjectProvider.GetObject("server");

      TriggerDataSet ds = new TriggerDataSet();

      lock (this)
      {
        if (info.PlugInConfiguration != null)
        {
          ds.ReadXml(new StringReader(info.PlugInConfiguration));
        }

        // Both maps are rebuilt from scratch, so re-initialisation drops rows and cached regexes
        // from an earlier configuration.
        m_nameToRegex.Clear();
        m_eventEmail.Clear();

        foreach (TriggerDataSet.EmailNotificationRow notificationRow in ds.EmailNotification)
        {
          // A row with no Enabled value counts as enabled.
          if (notificationRow.IsEnabledNull() || notificationRow.Enabled)
          {
            // Tracks event types already seen for this row, so a row that lists the same event
            // twice is added to that event's list only once.
            Dictionary<TriggerEventType, TriggerEventType> processedEvents = new Dictionary<TriggerEventType, TriggerEventType>();

            foreach (TriggerDataSet.EmailEventRow eventRow in notificationRow.GetEmailEventRows())
            {
              try 
              {
                // Enum.Parse throws on an unknown event name; the catch below logs it and moves on
                // to the row's next event.
                TriggerEventType eventType = (TriggerEventType) Enum.Parse(typeof(TriggerEventType), eventRow.EventType);

                if (processedEvents.ContainsKey(eventType))
                {
                  continue;
                }
                processedEvents[eventType] = eventType;

                List<TriggerDataSet.EmailNotificationRow> notifications;
                
                if (!m_eventEmail.TryGetValue(eventType, out notifications)) 
                {
                  notifications = m_eventEmail[eventType] = new List<TriggerDataSet.EmailNotificationRow>();
                }
                notifications.Add(notificationRow);
                // Re-sorting after each add keeps every list ordered by RowOrder, with ties broken
                // by Name. OnTriggerEvent sends notifications in this order.
                notifications.Sort(delegate(TriggerDataSet.EmailNotificationRow a, TriggerDataSet.EmailNotificationRow b) {
                  if (a.RowOrder < b.RowOrder) 
                  {
                    return -1;
                  } 
                  else if (a.RowOrder > b.RowOrder) 
                  {
                    return 1;
                  } 
                  else 
                  {
                    return String.Compare(a.Name, b.Name);
                  }
                });
              }
              catch (Exception e) 
              {
                s_logger.Error(e);
              }
            }
          }
        }
      }

      m_processor = m_server.EmailProcessor;
      // The notifier is held by the server, so it is locked while its settings are compared and
      // replaced. Settings are swapped only when they differ, and they are left as they were when
      // CreateEmailSettings returns null.
      lock (m_processor)
      {
        if (ds.EmailConfig.Count > 0) 
        {
          TriggerDataSet.EmailConfigRow row = ds.EmailConfig[0];

          SmtpConfig config = CreateEmailSettings(row);

          if (config != null)
          {
            if (!config.Equals(m_processor.EmailConfig)) 
            {
              m_processor.EmailConfig = config;
            }
          }
        }        
      }
    }

    /// <summary>
    /// Returns null, after logging, when the SMTP address is missing or blank or the port is
    /// missing. Credentials are set only when a user name exists. The stored password is decrypted,
    /// and a missing password or a failed decryption both give an empty password.
    /// </summary>
    private SmtpConfig CreateEmailSettings(TriggerDataSet.EmailConfigRow row)
    {
      SmtpConfig config = new SmtpConfig();
      if (row.IsSmtpAddressNull() || row.SmtpAddress.Trim() == "")
      {
        s_logger.Error("No SMTP address set.");
        return null;
      }
      if (row.IsSmtpPortNull())
      {
        s_logger.Error("No SMTP port set.");
        return null;
      }
      config.Host = row.SmtpAddress;
      config.Port = row.SmtpPort;
      config.EnableSsl = row.SmtpEnableSSL;

      if (!row.IsSmtpUserNameNull())
      {
        config.UserName = row.SmtpUserName;
        string password;
        try
        {
          password = row.IsSmtpPasswordNull() ? "" : 
            StringEncryptor.DecryptString(row.SmtpPassword);
        }
        catch (Exception e)
        {
          s_logger.Error(e);
          password = "";
        }
        config.Password = password;
      }

      return config;
    }

    /// <summary>
    /// Respond to a trigger event
    /// </summary>
    /// <param name="eventInfo">Information about the event</param>
    public override void OnTriggerEvent(TriggerEvent eventInfo)
    {
      // Holds the same lock as Initialize while reading m_eventEmail.
      lock (this)
      {
        string type = eventInfo.EventType.ToString();

        if (m_eventEmail.ContainsKey(eventInfo.EventType))
        {
          foreach (TriggerDataSet.EmailNotificationRow notification in m_eventEmail[eventInfo.EventType])
          {
            try 
            {
              // FiltersApply returns true when the notification should be skipped.
              if (FiltersApply(eventInfo, notification)) 
              {
                continue;
              }

              // Unset flags default to sending on success and not on error. For example, with
              // OnSuccess false and OnError true, only failed events are mailed.
              bool onSuccess = notification.IsOnSuccessNull() || notification.OnSuccess;
              bool onError = !notification.IsOnErrorNull() && notification.OnError;

              if ((!onSuccess && eventInfo.Succeeded) || (!onError && !eventInfo.Succeeded))
              {                  
                continue;
              }

              if (notification.IsFromNull() || notification.From.Trim() == "")
              {
                s_logger.Error("Cannot send notification {0} - no 'from' address", 
                  null, notification.Name);
                continue;
              }
              // The from and to templates are checked both before and after expansion, because an
              // expanded value can still be blank. A value without '@' is rejected.
              string fromAddress = ExpandTemplate(notification.From, 
                eventInfo.Path, type, notification.PathFilter, 
                (ISessionContext)eventInfo.Session, 
                m_server.Name, eventInfo.SiteName, eventInfo.Succeeded, "%Notification%", notification.Name);
              if (fromAddress.Trim() == "")
              {
                s_logger.Error("Cannot send notification {0} - no from address", 
                  null, notification.Name);
                continue;
              }
              if (!fromAddress.Contains("@"))
              {
                s_logger.Error("Cannot send notification {0} - 'from' address not valid: {1}", 
                  null, notification.Name, fromAddress);
                continue;
              }

              if (notification.IsToNull() || notification.To.Trim() == "")
              {
                s_logger.Error("Cannot send notification {0} - no 'to' address", 
                  null, notification.Name);
                continue;
              }
              string toAddress = ExpandTemplate(notification.To, 
                eventInfo.Path, type, notification.PathFilter,
                (ISessionContext)eventInfo.Session, 
                m_server.Name, eventInfo.SiteName, eventInfo.Succeeded, "%Notification%", notification.Name);
              if (toAddress.Trim() == "")
              {
                s_logger.Error("Cannot send notification {0} - no to address", 
                  null, notification.Name);
                continue;
              }
              if (!toAddress.Contains("@"))
              {
                s_logger.Error("Cannot send notification {0} - 'to' address not valid: {1}", 
                  null, notification.Name, toAddress);
                continue;
              }

              string subject = "";
              if (!notification.IsSubjectNull())
              {
                subject = 
                  ExpandTemplate(notification.Subject, 
                  eventInfo.Path, type, notification.PathFilter,
                  (ISessionContext)eventInfo.Session, 
                  m_server.Name, eventInfo.SiteName, eventInfo.Succeeded, "%Notification%", notification.Name);
              }
              string body = "";
              if (!notification.IsMessageNull())
              {
                body = 
                  ExpandTemplate(notification.Message, eventInfo.Path, type, 
                  notification.PathFilter,
                  (ISessionContext)eventInfo.Session, m_server.Name, 
                  eventInfo.SiteName, eventInfo.Succeeded, "%Notification%", notification.Name);
              }

              // send it off to the processor
              MailMessage message = new MailMessage();

              message.From = new MailAddress(fromAddress);
               
              // split to addresses on ; or , or whitespace
              string [] addressParts = toAddress.Split(m_addressSeparators, 
                StringSplitOptions.RemoveEmptyEntries);
              foreach (string addressPart in addressParts)
              {
                message.To.Add(new MailAddress(addressPart));
              }

              message.Subject = subject;
              message.Body = body;

              // The message is only queued on the notifier, which does the sending, so the log
              // line below records an enqueue rather than a delivery.
              m_processor.EnqueueMessage(message);

              s_logger.Info("Queued e-mail notification '{0}' of event {1} ({2}) for file {3}", notification.Name, type, eventInfo.Succeeded ? "succeeded" : "failed", eventInfo.Path);
            }
            catch (Exception e)
            {
              s_logger.Error("Error while queueing e-mail notification {0}", e, notification.Name);
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns true to skip the notification. Each filter skips when the inverse flag equals the
    /// match result: with inverse off a non-match skips, and with inverse on a match skips. The
    /// path filter applies only when the filter text is non-blank and the event has a path. User
    /// and site filters apply only when there is a session, and they test whether the user or site
    /// ID string occurs within the filter text.
    /// </summary>
    private bool FiltersApply(TriggerEvent eventInfo, TriggerDataSet.EmailNotificationRow notification)
    {
      // path filter overrides
      if (notification.PathFilter.Trim().Length > 0 && eventInfo.Path != null)
      {
        bool inverse = !notification.IsPathFilterInverseNull() && notification.PathFilterInverse;

        Regex regularExpressn = GetNotificationRegex(notification);

        // if inverse test is matching, or normal
        // test is not matching, then bypass
        if (!(inverse ^ regularExpressn.IsMatch(eventInfo.Path)))
        {
          s_logger.Debug("Rule {0} bypassed due to path-filter", notification.Name);
          return true;
        }
      }

      if (eventInfo.Session != null)
      {
        ISessionContext session = (ISessionContext)eventInfo.Session;

        // user filter
        if (!notification.IsUserFilterNull())
        {
          bool inverse = !notification.IsUserFilterInverseNull() && notification.UserFilterInverse;

          // Contains here is a substring test on the filter text, not a comparison of whole IDs.
          if (!(inverse ^ notification.UserFilter.Contains(session.User.UserID.ToString())))
          {
            s_logger.Debug("Rule {0} bypassed due to user-filter", notification.Name);
            return true;
          }
        }

        // site filter
        if (!notification.IsSiteFilterNull())
        {
          bool inverse = !notification.IsSiteFilterInverseNull() && notification.SiteFilterInverse;

          if (!(inverse ^ notification.SiteFilter.Contains(session.Site.SiteID.ToString())))
          {
            s_logger.Debug("Rule {0} bypassed due to site-filter", notification.Name);
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Regexes are cached by notification name and cleared only by Initialize, so each name's
    /// pattern is compiled once per configuration.
    /// </summary>
    private Regex GetNotificationRegex(TriggerDataSet.EmailNotificationRow notification)
    {
      if (m_nameToRegex.ContainsKey(notification.Name))
      {
        return m_nameToRegex[notification.Name];
      }

      string input = notification.PathFilter;
      // A 'regex:' prefix passes the rest of the text through unchanged; otherwise the text is
      // treated as a wildcard pattern.
      if (input.StartsWith("regex:"))
      {
        // the user wants a regular expression, and will supply their own anchors
        input = input.Substring("regex:".Length);
      }
      else
      {
        // Backslash comes first in this list, so the backslashes added for later characters are
        // not escaped a second time.
        const string specialChar = @"\$^{[(|)+.";

	      foreach (char c in specialChar)
        {
          input = input.Replace(c.ToString(), @"\" + c);
        }
        // Wildcards are converted after escaping, and the result is anchored at both ends. For
        // example, '*.txt' becomes '^.*\.txt$', which matches whole paths ending in .txt, ignoring
        // case.
        input = input.Replace("*", ".*");
        input = input.Replace("?", ".");
        input = "^" + input + "$";
      }
      Regex regex = new Regex(input, RegexOptions.Compiled | RegexOptions.IgnoreCase);

      m_nameToRegex[notification.Name] = regex;
      return regex;
    }
  }
}
