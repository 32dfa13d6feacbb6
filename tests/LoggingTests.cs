using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.FtpServer.Admin;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Util.Debug;
using RealtimeLogging;
using Xunit;

namespace Tests
{
  /// <summary>
  /// A server whose configuration sets the log level to WARN.
  /// </summary>
  public class WarnLevelFixture : FtpServerFixture
  {
    public WarnLevelFixture() : base("UPDATE [Server] SET LogLevel='WARN';")
    {
    }
  }

  /// <summary>
  /// Logging: the log file with its levels and tags, and the log level the configuration sets.
  /// </summary>
  public class LoggingTests : IClassFixture<FtpServerFixture>, IClassFixture<WarnLevelFixture>
  {
    private FtpServerFixture server;
    private WarnLevelFixture warnServer;

    public LoggingTests(FtpServerFixture server, WarnLevelFixture warnServer)
    {
      this.server = server;
      this.warnServer = warnServer;
    }

    private static string LogFile
    {
      get
      {
        string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
          "Contoso Software", "Complete FTP", "Logs", "Diagnostics.log");
        using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
          return new StreamReader(stream).ReadToEnd();
      }
    }

    private static void Upload(FtpServerFixture server, string name)
    {
      using (FtpTestClient ftp = server.Connect())
      {
        Assert.Equal(230, ftp.Login());
        Assert.Equal(226, FtpTestClient.Code(ftp.Store("STOR " + name, new byte[] { 1 })));
      }
    }

    [Fact]
    public void LogFileHasLevelsAndTags()
    {
      string name = Guid.NewGuid().ToString("N");
      Upload(server, name);
      Assert.Matches(@"\n\d{4}-\d\d-\d\d \d\d:\d\d:\d\d,\d{3} INFO \w+ \[Default Site-FTP\] Opened file /Home/test/" + name + " for writing", LogFile);
    }

    [Fact]
    public void ConfiguredLevelHoldsBackLowerMessages()
    {
      string name = Guid.NewGuid().ToString("N");
      Upload(warnServer, name);
      Upload(server, name + "-info");
      string log = LogFile;
      Assert.Contains("/Home/test/" + name + "-info for writing", log);
      Assert.DoesNotContain("/Home/test/" + name + " for writing", log);
      Assert.DoesNotContain(name, warnServer.Log);
      // A level saved through the admin API, as the manager's Logs view saves it, applies at once.
      using (var ftp = new SecureFTPConnection { ServerAddress = "127.0.0.1", ServerPort = warnServer.Port, UserName = "admin", Password = "admin" })
      {
        ftp.Connect();
        var config = (ConfigDataSet)RemoteMethodInvoker.InvokeBySOAP(ftp, typeof(IRemoteAccess), "Admin API", "GetConfigDataSet");
        config.Server[0].LogLevel = "Information";
        RemoteMethodInvoker.InvokeBySOAP(ftp, typeof(IRemoteAccess), "Admin API", "SaveConfigDataSet", config.GetChanges());
      }
      Upload(warnServer, name + "-saved");
      Assert.Contains("/Home/test/" + name + "-saved for writing", warnServer.Log);
    }

    [Fact]
    public void RealtimeLogStreamsTheServersLinesToAChannel()
    {
      var connection = new SecureFTPConnection { ServerAddress = "127.0.0.1", ServerPort = server.Port, UserName = "admin", Password = "admin" };
      var channel = new RealtimeLogChannel(connection);
      var received = new List<LogMessage>();
      LogMessageEventHandler handler = (sender, e) => { lock (received) received.AddRange(e.Messages); };
      channel.AddMessageReceived(handler);
      try
      {
        for (int i = 0; i < 300 && channel.GetStatus() != LogChannelStatus.Running; i++)
          Thread.Sleep(100);
        LogMessage line = null;
        for (int i = 0; i < 300 && line == null; i++)
        {
          Upload(server, "realtime-" + i);
          Thread.Sleep(100);
          lock (received)
            line = received.Find(m => m.Message.StartsWith("Opened file /Home/test/realtime-"));
        }
        Assert.NotNull(line);
        Assert.Equal("INFO", line.Level);
        Assert.Equal("Default Site-FTP", line.Connection);
      }
      finally
      {
        channel.RemoveMessageReceived(handler);
      }
    }

    [Fact]
    public void LevelNamesAreReadAsLogFilesAndTheEnumerationWriteThem()
    {
      Assert.Equal(LogLevel.Warning, LogLevelHelper.GetLogLevel("WARN"));
      Assert.Equal(LogLevel.Information, LogLevelHelper.GetLogLevel("Information"));
      Assert.Equal(LogLevel.All, LogLevelHelper.GetLogLevel("all"));
      Assert.Throws<ArgumentException>(() => LogLevelHelper.GetLogLevel("LOUD"));
    }
  }
}
