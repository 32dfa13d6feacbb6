using System;
using System.IO;
using EnterpriseDT.Util.Debug;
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
  /// Job S21: the log file with its levels and tags, and the log level the configuration sets.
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
