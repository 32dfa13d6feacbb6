/*
 * Writes one tab-separated audit line per server event for ordinary logged-in sessions, through a
 * logger named Audit. Initialize reads the plug-in XML into a TriggerDataSet and uses the first
 * AuditConfig row to switch auditing on or off. It also reshapes the log4net appender named Audit
 * so that it rolls by date and prints only a timestamp and the message. OnTriggerEvent then
 * filters out unsuitable sessions and picks a field layout by event type. Auditing stays off until
 * an Initialize call enables it, so Initialize must run before events are audited.
 */
using System.IO;
using log4net.Appender;
using log4net.Layout;
using log4net;
using EnterpriseDT.Util.Debug;
using PlugInHosts;
using SessionContracts;
using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Net.FtpServer.Core;

namespace EnterpriseDT.Net.FtpServer.Trigger
{
  ///<summary>
  /// Trigger which logs audits events. the default format is:
  ///  DD MMM YYYY HH:MM:SS<tab>Message<tab><newline>
  /// The file to write to and whether it is rolled over depends
  /// on the configuration of the 'Audit' appender in log4net.config
  ///</summary>
  public class AuditTrigger : Trigger
  {
    /// <summary>
    /// Date suffix that log4net adds to rolled files; together with RollingMode.Date below, a new
    /// file starts whenever this pattern's value changes, which is once per day.
    /// </summary>
    public static string DATE_FORMAT = ".yyyyMMdd";
    public static string AUDIT_APPENDER_NAME = "Audit";
    
    // the logger instance to sent the audit messages to
    private Logger m_logger;

    // whether auditing is on or off
    private bool m_enabled = false;


    public AuditTrigger()
    {
    	m_logger = Logger.GetLogger("Audit");
    }
    
    ///<summary>
    /// Called on initialisation of the plug-in
    ///</summary>
    ///<param name="info">containing the object provider, 
    /// server configuration and plug-in configuration
    ///</param>
    public override void Initialize(IPlugInInfo info)
    {
      // With no plug-in configuration auditing is forced off. With configuration but no
      // AuditConfig row, m_enabled keeps its previous value.
      if (info.PlugInConfiguration != null)
      {
        TriggerDataSet ds = new TriggerDataSet();
        ds.ReadXml(new StringReader(info.PlugInConfiguration));

        if (ds.AuditConfig.Count > 0) 
        {
          TriggerDataSet.AuditConfigRow dr = ds.AuditConfig[0];

          m_enabled = dr.Enabled;

          RollingFileAppender a = (RollingFileAppender) GetAppender();

          if (a != null) 
          {
            // When rolling is off, -1 is used; in log4net a negative backup count means old files
            // are never deleted.
            a.MaxSizeRollBackups = dr.UseRollingFiles ? dr.MaxRollingFiles : -1;
            a.DatePattern = DATE_FORMAT;
            a.RollingStyle = RollingFileAppender.RollingMode.Date;
  
            // set the appender to log just the raw message for auditing
            if (a.Layout is PatternLayout) 
            {
              PatternLayout pl = (PatternLayout) a.Layout;
              pl.Header = "";
              pl.Footer = "";
              pl.ConversionPattern ="%date{dd MMM yyyy HH:mm:ss}\t%message\t%newline";
              // log4net applies changed layout and appender properties only after ActivateOptions,
              // so the layout is activated first and the appender afterwards.
              pl.ActivateOptions();
            }
            a.ActivateOptions();
          }
        }
      } 
      else 
      {
        m_enabled = false;
      }
    }
    
    /// <summary>
    /// Linear search of the repository's appenders by exact name. It returns null when no appender
    /// is called Audit, and Initialize then leaves the appender settings untouched.
    /// </summary>
    private IAppender GetAppender() 
    {
      IAppender [] appenders = LogManager.GetRepository().GetAppenders();
      foreach (IAppender appender in appenders) 
      {
        if (appender.Name == AUDIT_APPENDER_NAME) 
        {
          return appender;
        }
      }
      return null;
    }


    /// <summary>
    /// Called on a trigger event
    /// </summary>
    /// <param name="eventInfo">The event information to process</param>
    public override void OnTriggerEvent(TriggerEvent eventInfo)
    {
      if (!m_enabled)
        return;

      ISessionContext sessedEvent = (ISessionContext)eventInfo.Session;
      
      if (sessedEvent == null) 
        return;

      // && binds tighter than ||, so the event is skipped when there is no authenticator, or when
      // the session is a user session flagged as a system session.
      if (sessedEvent.GetAuthenticator() == null || 
          sessedEvent is IUserSession && 
          ((IUserSession)sessedEvent).IsSystemSession())
        return;

      // '?' fills the address column when the remote endpoint is unknown, so the column count
      // stays the same.
      string clientAddress  = 
        sessedEvent.RemoteEndPoint != null ? 
          sessedEvent.RemoteEndPoint.Address.ToString() : "?";

      // Transfers log six fields: site, client address, user name, event type, path and byte
      // count.
      if (eventInfo.EventType == TriggerEventType.UploadFile || 
        eventInfo.EventType == TriggerEventType.DownloadFile)
      {
        m_logger.Audit(
          "{0}\t{1}\t{2}\t{3}\t{4}\t{5}", 
          sessedEvent.Site.Name, 
          clientAddress, 
          sessedEvent.User.UserName, 
          eventInfo.EventType.ToString(), 
          eventInfo.Path, 
          eventInfo.BytesTransferred
        );
      }
      else if (eventInfo.EventType == TriggerEventType.LogIn) 
      {
        // SFTP logins are reported as SSH; every other protocol keeps its own name.
        string protocol = sessedEvent.GetAuthenticator().Protocol.Name;
        if (sessedEvent.GetAuthenticator().Protocol.Name == 
          ConnectionContext.SFTPProtocolName) 
        {
          protocol = "SSH";
        }

        string port = sessedEvent.LocalEndPoint != null ? 
          sessedEvent.LocalEndPoint.Port.ToString() : "?";

        string username = 
          sessedEvent.User != null ? sessedEvent.User.UserName : "unknown user";

        // Anonymous logins record the password the client supplied in the fifth field, and other
        // logins write a fixed mask there. Both layouts therefore have seven fields.
        if (sessedEvent.IsAnonymous) 
        {
          m_logger.Audit(
            "{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}", 
            sessedEvent.Site.Name, 
            clientAddress, 
            username, 
            eventInfo.EventType.ToString(), 
            sessedEvent.Password, 
            protocol,
            port
            );
        } 
        else 
        {
          m_logger.Audit(
            "{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}", 
            sessedEvent.Site.Name, 
            clientAddress, 
            username, 
            eventInfo.EventType.ToString(), 
            "******", 
            protocol,
            port
            );
        }
      }
      else
      {
        // Other events vary in width: four fields when there is no path, five when there is only a
        // path, and six when both are set, with the old path before the new one.
        if (eventInfo.Path == null)
        {
          m_logger.Audit(
            "{0}\t{1}\t{2}\t{3}", 
            sessedEvent.Site.Name, 
            clientAddress, 
            sessedEvent.User.UserName, 
            eventInfo.EventType.ToString()
            );
        }
        else if (eventInfo.OldPath == null)
        {
          m_logger.Audit(
            "{0}\t{1}\t{2}\t{3}\t{4}", 
            sessedEvent.Site.Name, 
            clientAddress, 
            sessedEvent.User.UserName, 
            eventInfo.EventType.ToString(), 
            eventInfo.Path
            );
        }
        else
        {
          m_logger.Audit(
            "{0}\t{1}\t{2}\t{3}\t{4}\t{5}", 
            sessedEvent.Site.Name, 
            clientAddress, 
            sessedEvent.User.UserName, 
            eventInfo.EventType.ToString(), 
            eventInfo.OldPath, 
            eventInfo.Path
            );
        }
      }
    }
  }
}
