using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.FtpServer.Admin;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.Trigger;
using EnterpriseDT.Net.FtpServer.Utility.Crontab.Descriptor;
using Xunit;

namespace Tests
{
  /// <summary>
  /// A small SMTP server on 127.0.0.1 that accepts every message and keeps each one's text.
  /// </summary>
  public class SmtpListener : IDisposable
  {
    private TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    private List<string> messages = new List<string>();

    public SmtpListener()
    {
      listener.Start();
      new Thread(Serve) { IsBackground = true }.Start();
    }

    public int Port
    {
      get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
    }

    private void Serve()
    {
      try
      {
        while (true)
        {
          using (TcpClient client = listener.AcceptTcpClient())
          {
            var reader = new StreamReader(client.GetStream(), Encoding.ASCII);
            var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
            writer.WriteLine("220 test");
            string line;
            while ((line = reader.ReadLine()) != null && !line.StartsWith("QUIT"))
            {
              if (line.StartsWith("DATA"))
              {
                writer.WriteLine("354 go on");
                var text = new StringBuilder();
                while ((line = reader.ReadLine()) != null && line != ".")
                  text.AppendLine(line);
                lock (messages) messages.Add(text.ToString());
              }
              writer.WriteLine("250 ok");
            }
            writer.WriteLine("221 bye");
          }
        }
      }
      catch (Exception)
      {
        // the listener was stopped
      }
    }

    /// <summary>
    /// The first message that contains the text, waiting up to 30 seconds for it; null if none came.
    /// </summary>
    public string WaitFor(string text)
    {
      for (int i = 0; i < 300; i++)
      {
        lock (messages)
        {
          string found = messages.Find(m => m.Contains(text));
          if (found != null)
            return found;
        }
        Thread.Sleep(100);
      }
      return null;
    }

    public bool Received(string text)
    {
      lock (messages) return messages.Exists(m => m.Contains(text));
    }

    public void Dispose()
    {
      listener.Stop();
    }
  }

  /// <summary>
  /// A server whose e-mail trigger sends to the test's SMTP listener (on site start, login, the
  /// upload of a .txt file and a new folder), whose audit trigger is on, and whose process
  /// trigger has timed rules (each second, a line in TimerLog; and one due in 2099).
  /// </summary>
  public class TriggerFixture : FtpServerFixture, IDisposable
  {
    public SmtpListener Smtp;
    public string TimerLog;
    [ThreadStatic] private static SmtpListener pending;
    [ThreadStatic] private static string pendingTimerLog;

    public TriggerFixture() : base(Sql())
    {
      Smtp = pending;
      TimerLog = pendingTimerLog;
    }

    internal static string Notification(int id, string subject, string message, string pathFilter, params string[] events)
    {
      string xml = string.Format("<EmailNotification><EmailNotificationID>{0}</EmailNotificationID><EmailConfigID>0</EmailConfigID>" +
        "<Name>N{0}</Name><From>server@example.com</From><To>admin@example.com, ops@example.com</To><Subject>{1}</Subject>" +
        "<Message>{2}</Message><PathFilter>{3}</PathFilter></EmailNotification>", id, subject, message, pathFilter);
      foreach (string e in events)
        xml += string.Format("<EmailEvent><EmailNotificationID>{0}</EmailNotificationID><EventType>{1}</EventType></EmailEvent>", id, e);
      return xml;
    }

    private static string Sql()
    {
      pending = new SmtpListener();
      string email = "<TriggerDataSet><EmailConfig><EmailConfigID>0</EmailConfigID><SmtpAddress>127.0.0.1</SmtpAddress>" +
        "<SmtpPort>" + pending.Port + "</SmtpPort></EmailConfig>" +
        Notification(1, "Site %SiteName% %Event%", "", "", "StartSite") +
        Notification(2, "%LoginUserName% logged in to %SiteName%", "From %ClientIP%", "", "LogIn") +
        Notification(3, "Uploaded %FileName% (%TransferStatus%)", "%FilePath% into %FolderPath% by %LoginUserName%", "*.txt", "UploadFile") +
        Notification(4, "%Event% %VirtualPath%", "", "", "CreateFolder", "DeleteFolder") +
        "</TriggerDataSet>";
      string audit = "<TriggerDataSet><AuditConfig><AuditConfigID>0</AuditConfigID><Enabled>true</Enabled></AuditConfig></TriggerDataSet>";
      pendingTimerLog = Path.Combine(Path.GetTempPath(), "edt-timer-" + Guid.NewGuid().ToString("N") + ".log");
      string processes = "<TriggerDataSet><ProcessConfig><ProcessConfigID>1</ProcessConfigID></ProcessConfig><ProcessRule><ProcessRuleID>1</ProcessRuleID>" +
        "<ProcessConfigID>1</ProcessConfigID><Name>tick</Name><ProcessType>0</ProcessType><ProcessPath>/bin/sh</ProcessPath>" +
        "<Arguments>-c \"echo %Event% &gt;&gt; " + pendingTimerLog + "\"</Arguments><Schedule>cron * * * * * ?</Schedule></ProcessRule>" +
        "<ProcessRule><ProcessRuleID>2</ProcessRuleID><ProcessConfigID>1</ProcessConfigID><Name>far</Name><ProcessType>0</ProcessType><ProcessPath>/bin/sh</ProcessPath>" +
        "<Arguments>-c \"echo Far &gt;&gt; " + pendingTimerLog + "\"</Arguments><Schedule>timestamps:2099-01-02T03:04:05</Schedule></ProcessRule>" +
        "<ProcessEvent><ProcessRuleID>1</ProcessRuleID><EventType>Timer</EventType></ProcessEvent>" +
        "<ProcessEvent><ProcessRuleID>2</ProcessRuleID><EventType>Timer</EventType></ProcessEvent></TriggerDataSet>";
      return string.Format("UPDATE [PlugIn] SET Configuration='{0}' WHERE Name='EmailTrigger'; UPDATE [PlugIn] SET Configuration='{1}' WHERE Name='AuditTrigger';" +
        "INSERT INTO [PlugIn] (PlugInID, PlugInTypeID, Name, ClassName, System, Configuration, CreatedTime, ModifiedTime) " +
        "VALUES ('a3b2c1d0-0000-4000-8000-000000000905', '2', 'Processes', 'EnterpriseDT.Net.FtpServer.Trigger.ProcessTrigger', 0, '{2}', '2026-01-01', '2026-01-01');",
        email, audit, processes);
    }

    void IDisposable.Dispose()
    {
      base.Dispose();
      Smtp.Dispose();
    }
  }

  /// <summary>
  /// The e-mail and audit triggers, fired by the site's start, logins, transfers and
  /// folder changes of the running server; then the rules they rest on.
  /// </summary>
  public class TriggerTests : IClassFixture<TriggerFixture>
  {
    private TriggerFixture server;

    public TriggerTests(TriggerFixture server)
    {
      this.server = server;
    }

    public static string AuditLog
    {
      get
      {
        string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
          "Contoso Software", "Complete FTP", "Logs", "Audit", "Audit.log");
        using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
          return new StreamReader(stream).ReadToEnd();
      }
    }

    [Fact]
    public void SiteStartLoginAndUploadSendMail()
    {
      Assert.NotNull(server.Smtp.WaitFor("Subject: Site Default Site StartSite"));
      string name = Guid.NewGuid().ToString("N");
      using (FtpTestClient ftp = server.Connect())
      {
        Assert.Equal(230, ftp.Login());
        Assert.Equal(226, FtpTestClient.Code(ftp.Store("STOR " + name + ".bin", new byte[] { 1, 2, 3 })));
        Assert.Equal(226, FtpTestClient.Code(ftp.Store("STOR " + name + ".txt", Encoding.ASCII.GetBytes("hello"))));
      }
      string login = server.Smtp.WaitFor("Subject: test logged in to Default Site");
      Assert.Contains("From 127.0.0.1", login);
      Assert.Contains("To: admin@example.com, ops@example.com", login);
      string upload = server.Smtp.WaitFor("Subject: Uploaded " + name + ".txt (success)");
      Assert.Contains("/Home/test/" + name + ".txt into /Home/test by test", upload);
      // The path filter *.txt leaves out the other file; mail goes out in order, so its mail
      // would have come first.
      Assert.False(server.Smtp.Received(name + ".bin"));
    }

    [Fact]
    public void FolderChangesSendMailAndTransfersAreAudited()
    {
      string name = Guid.NewGuid().ToString("N");
      using (FtpTestClient ftp = server.Connect())
      {
        Assert.Equal(230, ftp.Login());
        Assert.Equal(257, FtpTestClient.Code(ftp.Send("MKD " + name)));
        Assert.Equal(250, FtpTestClient.Code(ftp.Send("RMD " + name)));
        Assert.Equal(226, FtpTestClient.Code(ftp.Store("STOR " + name + ".dat", new byte[10])));
        ftp.Send("QUIT");
      }
      Assert.NotNull(server.Smtp.WaitFor("Subject: CreateFolder /Home/test/" + name));
      Assert.NotNull(server.Smtp.WaitFor("Subject: DeleteFolder /Home/test/" + name));
      string audit = AuditLog;
      Assert.Contains("\tDefault Site\t127.0.0.1\ttest\tCreateFolder\t/Home/test/" + name + "\t", audit);
      Assert.Contains("\tDefault Site\t127.0.0.1\ttest\tUploadFile\t/Home/test/" + name + ".dat\t10\t", audit);
      Assert.Matches("\tDefault Site\t127.0.0.1\ttest\tLogIn\t\\*+\tFTP\t" + server.Port + "\t", audit);
    }

    [Fact]
    public void ANotificationSavedThroughTheApiSendsMailAtOnce()
    {
      string name = Guid.NewGuid().ToString("N");
      using (var ftp = new SecureFTPConnection { ServerAddress = "127.0.0.1", ServerPort = server.Port, UserName = "admin", Password = "admin" })
      {
        ftp.Connect();
        var config = (ConfigDataSet)RemoteMethodInvoker.InvokeBySOAP(ftp, typeof(IRemoteAccess), "Admin API", "GetConfigDataSet");
        var email = (ConfigDataSet.PlugInRow)config.PlugIn.Select("Name='EmailTrigger'")[0];
        email.Configuration = email.Configuration.Replace("</TriggerDataSet>", TriggerFixture.Notification(5, "Downloaded %FileName%", "", "", "DownloadFile") + "</TriggerDataSet>");
        RemoteMethodInvoker.InvokeBySOAP(ftp, typeof(IRemoteAccess), "Admin API", "SaveConfigDataSet", config.GetChanges());
      }
      using (FtpTestClient ftp = server.Connect())
      {
        Assert.Equal(230, ftp.Login());
        Assert.Equal(226, FtpTestClient.Code(ftp.Store("STOR " + name + ".dat", new byte[1])));
        string reply;
        ftp.Retrieve("RETR " + name + ".dat", out reply);
        Assert.Equal(226, FtpTestClient.Code(reply));
      }
      Assert.NotNull(server.Smtp.WaitFor("Subject: Downloaded " + name + ".dat"));
    }

    [Fact]
    public void TimedRuleRunsOnItsSchedule()
    {
      string log = "";
      for (int i = 0; i < 300 && !log.Contains("Timer"); i++)
      {
        Thread.Sleep(100);
        if (File.Exists(server.TimerLog))
          log = File.ReadAllText(server.TimerLog);
      }
      Assert.StartsWith("Timer\n", log);
      // The rule due in 2099 (beyond an int of milliseconds) has not run.
      Assert.DoesNotContain("Far", log);
    }

    [Fact]
    public void TemplatesExpandTheEventsValues()
    {
      var trigger = new EmailTrigger();
      string text = trigger.ExpandTemplate("%Event% on %SiteName% of %ServerName% (%TransferStatus%) %Timestamp:yyyy% %Notification% %PathFilter%",
        null, "StopSite", "*.txt", null, "Server", "Main", false, "%Notification%", "N1");
      Assert.Equal("StopSite on Main of Server (failure) " + DateTime.Now.Year + " N1 *.txt", text);
      // Without a session the session's values stay as written.
      Assert.Equal("%LoginUserName% %FilePath%", trigger.ExpandTemplate("%LoginUserName% %FilePath%", "/a", "LogIn", "", null, null, null, true, "%X%", ""));
    }

    [Fact]
    public void SchedulesGiveTheirNextTimes()
    {
      DateTime start = new DateTime(2030, 3, 4, 10, 5, 0);  // a Monday
      Assert.Equal(new[] { new DateTime(2030, 3, 4, 10, 30, 0), new DateTime(2030, 3, 4, 11, 0, 0), new DateTime(2030, 3, 4, 11, 30, 0) },
        EventSchedule.GetFutureEvents("cron 0 0,30 * ? * MON-FRI", 3, start));
      Assert.Equal(new[] { new DateTime(2030, 3, 11, 0, 0, 0) }, EventSchedule.GetFutureEvents("cron 0 0 0 ? * MON", 1, start));
      Assert.Equal(new[] { new DateTime(2099, 1, 2, 3, 4, 5) },
        EventSchedule.GetFutureEvents("timestamps:2001-01-01T00:00:00,2099-01-02T03:04:05,", 5, start));
      Assert.Throws<FormatException>(() => EventSchedule.GetFutureEvents("timestamps: 2099-01-02", 1, start));
      Assert.Throws<Cronos.CronFormatException>(() => EventSchedule.GetFutureEvents("cron 0 61 * * * ?", 1, start));
      Assert.Equal("At 10:30, Monday through Friday", EventSchedule.GetDescription("cron 0 30 10 ? * MON-FRI"));
      Assert.Equal("Every 15 minutes, January and July", EventSchedule.GetDescription("cron 0 */15 * * 1,JUL ?"));
      Assert.Equal("At 1:05 PM", ExpressionDescriptor.GetDescription("5 13 * * *", new EnterpriseDT.Net.FtpServer.Utility.Crontab.Descriptor.Options()));
      Assert.Equal("2099-01-02 03:04:05", EventSchedule.GetDescription("timestamps:2099-01-02T03:04:05"));
    }
  }
}
