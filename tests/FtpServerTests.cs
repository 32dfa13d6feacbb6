using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Tests
{
  /// <summary>
  /// A console server from the shipped configuration on free ports, with the user's folder in
  /// its working directory; kept running for the tests of one class.
  /// </summary>
  public class FtpServerFixture : IDisposable
  {
    public int Port;
    public string Root;
    private Process process;
    private StringBuilder output = new StringBuilder();

    public FtpServerFixture() : this("") { }

    protected FtpServerFixture(string extraSql)
    {
      int sftp = ServerTests.FreePort(), http = ServerTests.FreePort(), https = ServerTests.FreePort(), implicitFtps = ServerTests.FreePort();
      Port = ServerTests.FreePort();
      int pasv = ServerTests.PassivePorts();
      string sql = File.ReadAllText(Path.Combine(TestSupport.RepoRoot, "config", "config.sql")) +
        string.Format("UPDATE [Site] SET PortFTP={0}, PortSFTP={1}, PortHTTP={2}, PortHTTPS={3}, PortFTPSImplicit={4}, PASVPortMin={5}, PASVPortMax={6};",
          Port, sftp, http, https, implicitFtps, pasv, pasv + 20) + extraSql;
      string config = TestSupport.CreateConfig(sql);
      Root = Path.Combine(Path.GetDirectoryName(config), "ftproot");
      Directory.CreateDirectory(Path.Combine(Root, FtpTestClient.User));
      var info = new ProcessStartInfo("mono", "\"" + Path.Combine(TestSupport.OutputDir, "ServerConsole.exe") + "\" \"" + config + "\"")
      {
        UseShellExecute = false,
        RedirectStandardOutput = true,
        RedirectStandardError = true,
        WorkingDirectory = Path.GetDirectoryName(config)
      };
      info.EnvironmentVariables["MONO_IOMAP"] = "all";
      process = Process.Start(info);
      process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
      process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
      process.BeginOutputReadLine();
      process.BeginErrorReadLine();
      for (int i = 0; i < 300 && !process.HasExited && !Log.Contains("Press Ctrl+C to stop"); i++)
        Thread.Sleep(100);
      Assert.False(process.HasExited, "server exited: " + Log);
    }

    public string Log
    {
      get { lock (output) return output.ToString(); }
    }

    public string UserDir
    {
      get { return Path.Combine(Root, FtpTestClient.User); }
    }

    public FtpTestClient Connect()
    {
      return new FtpTestClient(Port);
    }

    public void Dispose()
    {
      if (!process.HasExited)
        process.Kill();
      process.WaitForExit();
    }
  }

  /// <summary>
  /// A minimal FTP client on a TcpClient: sends command lines, reads replies, and opens the data
  /// connections (passive or active) itself, so the server's replies are seen as they are.
  /// </summary>
  public class FtpTestClient : IDisposable
  {
    public const string User = "test";
    public const string Password = "test";

    private TcpClient control;
    private StreamReader reader;
    private Stream stream;
    public string Greeting;

    public FtpTestClient(int port)
    {
      control = new TcpClient();
      control.Connect(IPAddress.Loopback, port);
      control.ReceiveTimeout = 60000;
      stream = control.GetStream();
      reader = new StreamReader(stream, Encoding.UTF8);
      Greeting = ReadReply();
    }

    /// <summary>
    /// The whole reply, lines joined by \n; its code is the first three characters.
    /// </summary>
    public string ReadReply()
    {
      string line;
      try
      {
        line = reader.ReadLine();
      }
      catch (IOException)
      {
        return null;
      }
      if (line == null)
        return null;
      string reply = line;
      if (line.Length > 3 && line[3] == '-')
      {
        string end = line.Substring(0, 3) + " ";
        while ((line = reader.ReadLine()) != null)
        {
          reply += "\n" + line;
          if (line.StartsWith(end))
            break;
        }
      }
      return reply;
    }

    public string Send(string command)
    {
      byte[] data = Encoding.UTF8.GetBytes(command + "\r\n");
      stream.Write(data, 0, data.Length);
      return ReadReply();
    }

    public static int Code(string reply)
    {
      return reply == null ? 0 : int.Parse(reply.Substring(0, 3));
    }

    public int Login(string user = User, string password = Password)
    {
      Send("USER " + user);
      return Code(Send("PASS " + password));
    }

    private TcpClient OpenPassive()
    {
      string reply = Send("PASV");
      Assert.Equal(227, Code(reply));
      Match m = Regex.Match(reply, @"(\d+),(\d+),(\d+),(\d+),(\d+),(\d+)");
      var data = new TcpClient { ReceiveTimeout = 60000 };
      data.Connect(IPAddress.Parse(string.Join(".", m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value, m.Groups[4].Value)),
        int.Parse(m.Groups[5].Value) * 256 + int.Parse(m.Groups[6].Value));
      return data;
    }

    /// <summary>
    /// Runs a transfer command over a passive (or, with active, a PORT) data connection and
    /// returns the bytes the server sent, or sends upload; the final reply comes back in reply.
    /// </summary>
    public byte[] Transfer(string command, byte[] upload, out string reply, bool active = false)
    {
      TcpListener listener = null;
      TcpClient data = null;
      if (active)
      {
        listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        Assert.Equal(200, Code(Send(string.Format("PORT 127,0,0,1,{0},{1}", port / 256, port % 256))));
      }
      else
        data = OpenPassive();
      string first = Send(command);
      if (Code(first) >= 400)
      {
        reply = first;
        if (data != null) data.Close();
        if (listener != null) listener.Stop();
        return null;
      }
      Assert.Equal(150, Code(first));
      if (active)
      {
        data = listener.AcceptTcpClient();
        listener.Stop();
      }
      var received = new MemoryStream();
      using (data)
      {
        NetworkStream dataStream = data.GetStream();
        if (upload != null)
          dataStream.Write(upload, 0, upload.Length);
        else
          dataStream.CopyTo(received);
      }
      reply = ReadReply();
      return received.ToArray();
    }

    public byte[] Retrieve(string command, out string reply, bool active = false)
    {
      return Transfer(command, null, out reply, active);
    }

    public string Store(string command, byte[] content, bool active = false)
    {
      string reply;
      Transfer(command, content, out reply, active);
      return reply;
    }

    public void Dispose()
    {
      control.Close();
    }
  }

  /// <summary>
  /// FTP listing, transfers, file management, session and SITE commands through one running
  /// server, with the rules they rest on.
  /// </summary>
  public class FtpServerTests : IClassFixture<FtpServerFixture>
  {
    private FtpServerFixture server;

    public FtpServerTests(FtpServerFixture server)
    {
      this.server = server;
    }

    private FtpTestClient LoggedIn(string user = FtpTestClient.User, string password = FtpTestClient.Password)
    {
      FtpTestClient client = server.Connect();
      Assert.Equal(230, client.Login(user, password));
      return client;
    }

    private static byte[] Inflate(byte[] data)
    {
      using (var output = new MemoryStream())
      {
        using (var zlib = new Ionic.Zlib.ZlibStream(new MemoryStream(data), Ionic.Zlib.CompressionMode.Decompress))
          zlib.CopyTo(output);
        return output.ToArray();
      }
    }

    [Fact]
    public void NavigationAndListingShowTheUsersFolders()
    {
      File.WriteAllText(Path.Combine(server.UserDir, "list.txt"), "12345");
      using (FtpTestClient ftp = LoggedIn())
      {
        Assert.Equal("257 \"/Home/test\" is current directory", ftp.Send("PWD"));
        Assert.Equal(257, FtpTestClient.Code(ftp.Send("MKD nav")));
        Assert.Equal("250 Directory changed to /Home/test/nav", ftp.Send("CWD nav"));
        Assert.Equal("250 Directory changed to /Home/test", ftp.Send("CDUP"));
        string reply;
        string list = Encoding.UTF8.GetString(ftp.Retrieve("LIST", out reply));
        Assert.Equal(226, FtpTestClient.Code(reply));
        Assert.Matches(@"(?m)^-\S{9} 1 +test +Users +5 \w{3} \d\d [\d:]{4,5} list\.txt\r$", list);
        Assert.Matches(@"(?m)^d\S{9} 1 .* nav\r$", list);
        string names = Encoding.UTF8.GetString(ftp.Retrieve("NLST", out reply));
        Assert.Contains("list.txt\r\n", names);
        Assert.DoesNotContain("Users", names);
      }
    }

    [Fact]
    public void DownloadIsByteIdenticalPassiveActiveFromRestartAndCompressed()
    {
      byte[] content = new byte[100000];
      new Random(1).NextBytes(content);
      using (FtpTestClient ftp = LoggedIn())
      {
        Assert.Equal(200, FtpTestClient.Code(ftp.Send("TYPE I")));
        Assert.Equal(226, FtpTestClient.Code(ftp.Store("STOR down.bin", content)));
        string reply;
        Assert.Equal(content, ftp.Retrieve("RETR down.bin", out reply));
        Assert.Equal(226, FtpTestClient.Code(reply));
        Assert.Equal(content, ftp.Retrieve("RETR down.bin", out reply, true));
        Assert.Equal(350, FtpTestClient.Code(ftp.Send("REST 99990")));
        Assert.Equal(content.Skip(99990).ToArray(), ftp.Retrieve("RETR down.bin", out reply));
        Assert.Equal(200, FtpTestClient.Code(ftp.Send("MODE Z")));
        byte[] compressed = ftp.Retrieve("RETR down.bin", out reply);
        Assert.Equal(226, FtpTestClient.Code(reply));
        Assert.Equal(content, Inflate(compressed));
      }
    }

    [Fact]
    public void UploadStoresAppendsAndMakesUniqueNamesWithinThePermissions()
    {
      using (FtpTestClient ftp = LoggedIn())
      {
        Assert.Equal(226, FtpTestClient.Code(ftp.Store("STOR up.txt", Encoding.ASCII.GetBytes("one\n"), true)));
        Assert.Equal(226, FtpTestClient.Code(ftp.Store("APPE up.txt", Encoding.ASCII.GetBytes("two\n"))));
        Assert.Equal("one\ntwo\n", File.ReadAllText(Path.Combine(server.UserDir, "up.txt")));
        string reply;
        ftp.Transfer("STOU", Encoding.ASCII.GetBytes("unique"), out reply);
        Assert.Equal(226, FtpTestClient.Code(reply));
        string[] unique = Directory.GetFiles(server.UserDir, "file*");
        Assert.Single(unique);
        Assert.Equal("unique", File.ReadAllText(unique[0]));
        // the parent folder /Home (owner admin, 755) gives the test user no write permission
        Assert.Equal("550 STOR: Operation not permitted", ftp.Store("STOR /Home/denied.txt", new byte[1]));
        Assert.False(File.Exists(Path.Combine(server.Root, "denied.txt")));
      }
    }

    [Fact]
    public void FileManagementCommandsChangeTheFiles()
    {
      File.WriteAllText(Path.Combine(server.UserDir, "m.txt"), "hello");
      using (FtpTestClient ftp = LoggedIn())
      {
        Assert.Equal(257, FtpTestClient.Code(ftp.Send("MKD mdir")));
        Assert.Equal(350, FtpTestClient.Code(ftp.Send("RNFR m.txt")));
        Assert.Equal(250, FtpTestClient.Code(ftp.Send("RNTO mdir/n.txt")));
        Assert.True(File.Exists(Path.Combine(server.UserDir, "mdir", "n.txt")));
        Assert.Equal("213 5", ftp.Send("SIZE mdir/n.txt"));
        Assert.Equal("213 Modify=20200102030405; mdir/n.txt", ftp.Send("MFMT 20200102030405 mdir/n.txt"));
        Assert.Equal("213 20200102030405", ftp.Send("MDTM mdir/n.txt"));
        Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc), File.GetLastWriteTimeUtc(Path.Combine(server.UserDir, "mdir", "n.txt")));
        Assert.Equal("250 3610A686", ftp.Send("XCRC mdir/n.txt"));
        Assert.Equal(202, FtpTestClient.Code(ftp.Send("ALLO 1000")));
        Assert.Equal(550, FtpTestClient.Code(ftp.Send("DELE mdir")));
        Assert.Equal(250, FtpTestClient.Code(ftp.Send("DELE mdir/n.txt")));
        Assert.Equal(250, FtpTestClient.Code(ftp.Send("RMD mdir")));
        Assert.False(Directory.Exists(Path.Combine(server.UserDir, "mdir")));
      }
    }

    [Fact]
    public void SessionCommandsAnswer()
    {
      using (FtpTestClient ftp = server.Connect())
      {
        Assert.StartsWith("220-", ftp.Greeting);
        Assert.Contains("\n220 CompleteFTP", ftp.Greeting);
        Assert.Equal("211-Features:\n MDTM\n MFMT\n UTF8\n211 End", ftp.Send("FEAT"));
        Assert.Equal("215 UNIX Type: L8", ftp.Send("SYST"));
        Assert.Equal(200, FtpTestClient.Code(ftp.Send("OPTS UTF8 ON")));
        Assert.Equal(501, FtpTestClient.Code(ftp.Send("OPTS MODE Z LEVEL 10")));
        Assert.Equal("200 Language set to English", ftp.Send("LANG en-US"));
        Assert.Equal(501, FtpTestClient.Code(ftp.Send("LANG english")));
        Assert.Equal(200, FtpTestClient.Code(ftp.Send("NOOP")));
        Assert.Equal(230, ftp.Login());
        Assert.Equal(200, FtpTestClient.Code(ftp.Send("TYPE I")));
        string status = ftp.Send("STAT");
        Assert.StartsWith("211-CompleteFTP status:", status);
        Assert.Contains("Logged in user: test", status);
        Assert.Contains("TYPE: Binary;", status);
        Assert.Equal("221 Goodbye", ftp.Send("QUIT"));
        Assert.Null(ftp.ReadReply());
      }
    }

    [Fact]
    public void FeatLeavesTheSessionInItsLoginStep()
    {
      using (FtpTestClient ftp = server.Connect())
      {
        Assert.Equal(331, FtpTestClient.Code(ftp.Send("USER " + FtpTestClient.User)));
        Assert.Equal(211, FtpTestClient.Code(ftp.Send("FEAT")));
        Assert.Equal(230, FtpTestClient.Code(ftp.Send("PASS " + FtpTestClient.Password)));
      }
    }

    [Fact]
    public void SiteRunsTheUsersCustomCommands()
    {
      File.WriteAllText(Path.Combine(server.UserDir, "crc.txt"), "hello");
      using (FtpTestClient ftp = LoggedIn())
      {
        Assert.Equal("200 " + 0x3610A686L, ftp.Send("SITE XCRC crc.txt"));
        Assert.Equal(501, FtpTestClient.Code(ftp.Send("SITE NOSUCHCOMMAND")));
        Assert.Equal("200 CPWD successful", ftp.Send("SITE CPWD other"));
      }
      using (FtpTestClient ftp = server.Connect())
        Assert.Equal(530, ftp.Login());
      using (FtpTestClient ftp = LoggedIn(FtpTestClient.User, "other"))
        Assert.Equal("200 CPWD successful", ftp.Send("SITE CPWD " + FtpTestClient.Password));
    }

    [Fact]
    public void SiteAdminCommandsAddAUserWhoCanThenLogIn()
    {
      using (FtpTestClient ftp = LoggedIn())
        Assert.Equal("550 SITE: Operation not permitted", ftp.Send("SITE useradd -r pw carol"));
      using (FtpTestClient ftp = LoggedIn("admin", "admin"))
        Assert.Equal("200 New user bob created successfully", ftp.Send("SITE useradd -r secret bob"));
      using (FtpTestClient ftp = LoggedIn("bob", "secret"))
      {
        Assert.Equal("257 \"/Home/bob\" is current directory", ftp.Send("PWD"));
        Assert.Equal(226, FtpTestClient.Code(ftp.Store("STOR b.txt", new byte[] { 1 })));
      }
      Assert.True(File.Exists(Path.Combine(server.Root, "bob", "b.txt")));
      using (FtpTestClient ftp = LoggedIn("admin", "admin"))
        Assert.Equal("200 User bob deleted successfully", ftp.Send("SITE userdel bob"));
      using (FtpTestClient ftp = server.Connect())
        Assert.Equal(530, ftp.Login("bob", "secret"));
    }

    [Fact]
    public void SiteUsermodWithoutACommentKeepsTheDescription()
    {
      using (FtpTestClient ftp = LoggedIn("admin", "admin"))
      {
        Assert.Equal("200 New user dave created successfully", ftp.Send("SITE useradd -c tester -r first dave"));
        Assert.Equal("200 User dave modified successfully", ftp.Send("SITE usermod -r second dave"));
        var stored = new EnterpriseDT.Net.FtpServer.Config.ClusterHost(Path.Combine(Path.GetDirectoryName(server.Root), "config.db"), null).Load();
        Assert.Equal("tester", stored.User.Select("UserName='dave'").Single()["Description"]);
        Assert.Equal("200 User dave deleted successfully", ftp.Send("SITE userdel dave"));
      }
    }

    [Fact]
    public void CommandsOutOfPlaceOrWithBadArgumentsAreRefused()
    {
      using (FtpTestClient ftp = server.Connect())
      {
        Assert.Equal(530, FtpTestClient.Code(ftp.Send("PWD")));
        Assert.Equal(500, FtpTestClient.Code(ftp.Send("PASS test")));
        Assert.Equal(230, ftp.Login());
        Assert.Equal("502 Command NOSUCH not implemented", ftp.Send("NOSUCH"));
        Assert.Equal(500, FtpTestClient.Code(ftp.Send("RNTO x")));
        Assert.Equal(501, FtpTestClient.Code(ftp.Send("REST -1")));
        Assert.Equal(501, FtpTestClient.Code(ftp.Send("TYPE X")));
        Assert.Equal(550, FtpTestClient.Code(ftp.Send("CWD nosuchdir")));
        Assert.Equal(550, FtpTestClient.Code(ftp.Send("SIZE nosuchfile")));
        Assert.Equal("501 Missing argument", ftp.Send("MDTM"));
        Assert.Equal(501, FtpTestClient.Code(ftp.Send("PORT 1,2,3")));
        Assert.Equal(504, FtpTestClient.Code(ftp.Send("PORT 10,0,0,1,4,1")));
        Assert.Equal(504, FtpTestClient.Code(ftp.Send("PORT 127,0,0,1,3,255")));
        string reply;
        Assert.Null(ftp.Retrieve("RETR nosuchfile", out reply));
        Assert.Equal(550, FtpTestClient.Code(reply));
      }
    }

    [Fact]
    public void RefusedTransferLeavesTheNextOneInStep()
    {
      File.WriteAllText(Path.Combine(server.UserDir, "next.txt"), "next");
      using (FtpTestClient ftp = LoggedIn())
      {
        // the client opens the data connection before its command, as Python's ftplib does
        string reply;
        Assert.Null(ftp.Retrieve("RETR missing.txt", out reply));
        Assert.Equal(550, FtpTestClient.Code(reply));
        Assert.Equal("next", Encoding.ASCII.GetString(ftp.Retrieve("RETR next.txt", out reply)));
        Assert.Equal(226, FtpTestClient.Code(reply));
        Assert.Equal(200, FtpTestClient.Code(ftp.Send("NOOP")));
      }
    }

    [Fact]
    public void TypeAsciiLeavesLineEndingsAsStored()
    {
      byte[] content = Encoding.ASCII.GetBytes("unix\nwindows\r\nmac\r");
      File.WriteAllBytes(Path.Combine(server.UserDir, "lines.txt"), content);
      using (FtpTestClient ftp = LoggedIn())
      {
        Assert.Equal("200 Type set to A", ftp.Send("TYPE A"));
        string reply;
        Assert.Equal(content, ftp.Retrieve("RETR lines.txt", out reply));
        Assert.Equal(226, FtpTestClient.Code(ftp.Store("STOR lines2.txt", content)));
        Assert.Equal(content, File.ReadAllBytes(Path.Combine(server.UserDir, "lines2.txt")));
      }
    }
  }

  /// <summary>
  /// A server whose site lists folders in the Windows format and holds the test user to a
  /// quota of 100 bytes.
  /// </summary>
  public class FtpWindowsSiteFixture : FtpServerFixture
  {
    public FtpWindowsSiteFixture()
      : base("UPDATE [Site] SET ListingFormatID='WINDOWS'; UPDATE [User] SET QuotaStorage=100 WHERE UserName='test';")
    {
    }
  }

  /// <summary>
  /// The site's listing format and the user's quota.
  /// </summary>
  public class FtpSiteSettingsTests : IClassFixture<FtpWindowsSiteFixture>
  {
    private FtpWindowsSiteFixture server;

    public FtpSiteSettingsTests(FtpWindowsSiteFixture server)
    {
      this.server = server;
    }

    [Fact]
    public void ListingFollowsTheSitesWindowsFormat()
    {
      File.WriteAllText(Path.Combine(server.UserDir, "w.txt"), "12345");
      Directory.CreateDirectory(Path.Combine(server.UserDir, "wdir"));
      using (FtpTestClient ftp = server.Connect())
      {
        Assert.Equal(230, ftp.Login());
        string reply;
        string list = Encoding.UTF8.GetString(ftp.Retrieve("LIST", out reply));
        Assert.Matches(@"(?m)^\d\d-\d\d-\d\d  \d\d:\d\d[AP]M {20}5 w\.txt\r$", list);
        Assert.Matches(@"(?m)^\d\d-\d\d-\d\d  \d\d:\d\d[AP]M {7}<DIR> {9} wdir\r$", list);
      }
    }

    [Fact]
    public void ListingShowsAnAfternoonTimeOnTheTwelveHourClock()
    {
      string file = Path.Combine(server.UserDir, "pm.txt");
      File.WriteAllText(file, "1");
      File.SetLastWriteTime(file, new DateTime(2020, 3, 5, 14, 7, 0));
      using (FtpTestClient ftp = server.Connect())
      {
        Assert.Equal(230, ftp.Login());
        string reply;
        string list = Encoding.UTF8.GetString(ftp.Retrieve("LIST", out reply));
        Assert.Contains("03-05-20  02:07PM", list);
      }
    }

    [Fact]
    public void UploadBeyondTheQuotaIsRefused()
    {
      using (FtpTestClient ftp = server.Connect())
      {
        Assert.Equal(230, ftp.Login());
        Assert.Equal(226, FtpTestClient.Code(ftp.Store("STOR q1.bin", new byte[60])));
        Assert.Equal("552 Storage quota of 100 bytes reached", ftp.Store("STOR q2.bin", new byte[60]));
        Assert.Equal(0, new FileInfo(Path.Combine(server.UserDir, "q2.bin")).Length);
      }
    }
  }

  /// <summary>
  /// A server that bans an address after two failed logins.
  /// </summary>
  public class FtpAutoBanFixture : FtpServerFixture
  {
    public FtpAutoBanFixture()
      : base("UPDATE [Site] SET AutoBanTriggerCount=2;")
    {
    }
  }

  /// <summary>
  /// FTP login, failed logins and auto-ban.
  /// </summary>
  public class FtpLoginTests : IClassFixture<FtpAutoBanFixture>
  {
    private FtpAutoBanFixture server;

    public FtpLoginTests(FtpAutoBanFixture server)
    {
      this.server = server;
    }

    [Fact]
    public void LoginRefusesAWrongPasswordAndBansAfterRepeatedFailures()
    {
      using (FtpTestClient ftp = server.Connect())
      {
        Assert.Equal("331 Password required for test", ftp.Send("USER test"));
        Assert.Equal("530 Login incorrect", ftp.Send("PASS wrong"));
        Assert.Equal(230, ftp.Login());
      }
      using (FtpTestClient ftp = server.Connect())
      {
        Assert.Equal(530, ftp.Login("test", "wrong"));
        Assert.Equal(421, ftp.Login("test", "wrong"));
        Assert.Null(ftp.ReadReply());
      }
      using (FtpTestClient ftp = server.Connect())
        Assert.Null(ftp.Greeting);
    }
  }
}
