using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using EnterpriseDT.Mentalis.Security.Ssl;
using Sockets;
using Xunit;

namespace Tests
{
  /// <summary>
  /// FTPS and HTTPS on the console server started from the shipped configuration, whose
  /// file-transfer site holds a self-signed certificate: curl as the client (its -k accepts the
  /// certificate), and for CCC and the end of an upload a client on the SSL library's socket, in
  /// the order the server closes TLS.
  /// </summary>
  public class FtpsTests
  {
    private const string DefaultSite = "a3b2c1d0-0000-4000-8000-000000000011";

    [Fact]
    public void ExplicitFtpsListsUploadsAndDownloadsOverProtectedData()
    {
      int ftp, implicitPort;
      string config = Config("", out ftp, out implicitPort);
      string folder = UserFolder(config);
      ServerTests.RunConsole(config, ftp, () =>
      {
        string original = RandomFile(folder, "up.bin");
        string url = "ftp://127.0.0.1:" + ftp + "/";
        string log = Curl("--ssl-reqd -v -T \"" + original + "\" " + url + "explicit.bin");
        Assert.Contains("AUTH", log);
        Assert.Contains("PROT P", log);
        Assert.Contains("SSL connection using TLSv1.2", log);
        Assert.Contains("explicit.bin", Curl("--ssl-reqd " + url));
        string copy = Path.Combine(folder, "down.bin");
        Curl("--ssl-reqd -o \"" + copy + "\" " + url + "explicit.bin");
        Assert.Equal(File.ReadAllBytes(original), File.ReadAllBytes(copy));
      });
    }

    [Fact]
    public void ImplicitFtpsOnItsOwnPortListsUploadsAndDownloads()
    {
      int ftp, implicitPort;
      string config = Config("", out ftp, out implicitPort);
      string folder = UserFolder(config);
      ServerTests.RunConsole(config, ftp, () =>
      {
        string original = RandomFile(folder, "up.bin");
        string url = "ftps://127.0.0.1:" + implicitPort + "/";
        string log = Curl("-v -T \"" + original + "\" " + url + "implicit.bin");
        Assert.DoesNotContain("AUTH", log);
        Assert.Contains("PROT P", log);
        Assert.Contains("implicit.bin", Curl(url));
        string copy = Path.Combine(folder, "down.bin");
        Curl("-o \"" + copy + "\" " + url + "implicit.bin");
        Assert.Equal(File.ReadAllBytes(original), File.ReadAllBytes(copy));
      });
    }

    [Fact]
    public void SiteWithoutPlainFtpRefusesLoginBeforeAuthAndSiteWithoutCertificateRefusesAuth()
    {
      int ftp, implicitPort;
      string config = Config("UPDATE [Site] SET [FTPEnabled] = 0 WHERE [SiteID] = '" + DefaultSite + "';", out ftp, out implicitPort);
      UserFolder(config);
      ServerTests.RunConsole(config, ftp, () =>
      {
        string output;
        Assert.NotEqual(0, RunCurl("-v ftp://127.0.0.1:" + ftp + "/", out output));
        Assert.Contains("< 530", output);
        Assert.Contains("explicit", Curl("--ssl-reqd -Q \"MKD explicit\" ftp://127.0.0.1:" + ftp + "/"));
      });

      config = Config("UPDATE [Site] SET [SSLCertificate] = NULL WHERE [SiteID] = '" + DefaultSite + "';", out ftp, out implicitPort);
      ServerTests.RunConsole(config, ftp, () =>
      {
        SecureSocket control = Connect(ftp);
        Assert.StartsWith("431", Command(control, "AUTH TLS"));
      });
    }

    [Fact]
    public void CccReturnsTheControlConnectionToPlainText()
    {
      int ftp, implicitPort;
      string config = Config("", out ftp, out implicitPort);
      UserFolder(config);
      ServerTests.RunConsole(config, ftp, () =>
      {
        var context = new SslContext(SecureProtocol.Tls12);
        SecureSocket control = LogInOverTls(ftp, context);
        Assert.Equal(SecureProtocol.Tls12, control.Protocol);

        Send(control, "CCC");
        control.ShutdownSSL(SecureProtocol.None);
        Assert.StartsWith("200", Reply(control));
        Assert.StartsWith("257", Command(control, "PWD"));
        Assert.StartsWith("221", Command(control, "QUIT"));
      });
    }

    [Fact]
    public void ServerClosesItsDataConnectionAfterAnUpload()
    {
      int ftp, implicitPort;
      string config = Config("", out ftp, out implicitPort);
      string folder = UserFolder(config);
      ServerTests.RunConsole(config, ftp, () =>
      {
        var context = new SslContext(SecureProtocol.Tls12);
        SecureSocket control = LogInOverTls(ftp, context);
        Assert.StartsWith("200", Command(control, "PBSZ 0"));
        foreach (string level in new[] { "C", "P" })
        {
          Assert.StartsWith("200", Command(control, "PROT " + level));
          string[] pasv = Command(control, "PASV").Split('(', ')')[1].Split(',');
          var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { ReceiveTimeout = 20000 };
          socket.Connect(IPAddress.Loopback, int.Parse(pasv[4]) * 256 + int.Parse(pasv[5]));
          Assert.StartsWith("150", Command(control, "STOR closed" + level + ".txt"));
          var data = new SecureSocket(socket, level == "P" ? context : new SslContext(SecureProtocol.None), null);
          data.Send(Encoding.ASCII.GetBytes("uploaded"), 0, 8);
          // the client ends its side and waits for the server's close (TLS's close notification first)
          data.EndClose(data.BeginClose(30000, null, null));
          Assert.StartsWith("226", Reply(control));
          Assert.Equal("uploaded", File.ReadAllText(Path.Combine(folder, "closed" + level + ".txt")));
        }
      });
    }

    [Fact]
    public void HttpsServesAFileOverTls()
    {
      int ftp, implicitPort, https;
      string config = Config("", out ftp, out implicitPort, out https);
      File.WriteAllText(Path.Combine(UserFolder(config), "page.txt"), "over https");
      ServerTests.RunConsole(config, ftp, () =>
      {
        string log = Curl("-v https://127.0.0.1:" + https + "/Home/test/page.txt");
        Assert.Contains("SSL connection using TLSv1.2", log);
        Assert.Contains("over https", log);
      });
    }

    /// <summary>Logs test in on the control connection after AUTH TLS with the given context.</summary>
    private static SecureSocket LogInOverTls(int ftp, SslContext context)
    {
      SecureSocket control = Connect(ftp);
      Assert.StartsWith("234", Command(control, "AUTH TLS"));
      context.CredentialsVerification = CredentialVerification.None;
      control.StartSsl(context);
      Assert.StartsWith("331", Command(control, "USER test"));
      Assert.StartsWith("230", Command(control, "PASS test"));
      return control;
    }

    private static string Config(string sql, out int ftp, out int implicitPort)
    {
      int https;
      return Config(sql, out ftp, out implicitPort, out https);
    }

    /// <summary>
    /// The shipped configuration with free ports for every site, then the given SQL.
    /// </summary>
    private static string Config(string sql, out int ftp, out int implicitPort, out int https)
    {
      ftp = ServerTests.FreePort();
      implicitPort = ServerTests.FreePort();
      https = ServerTests.FreePort();
      int passive = ServerTests.FreePort();
      return TestSupport.CreateConfig(File.ReadAllText(Path.Combine(TestSupport.RepoRoot, "config", "config.sql")) +
        string.Format("UPDATE [Site] SET PortFTP={0}, PortFTPSImplicit={1}, PortSFTP={2}, PortHTTP={3}, PortHTTPS={4}, PASVPortMin={5}, PASVPortMax={5};",
          ftp, implicitPort, ServerTests.FreePort(), ServerTests.FreePort(), https, passive) + sql);
    }

    /// <summary>
    /// The test user's home folder beside the configuration.
    /// </summary>
    private static string UserFolder(string config)
    {
      string folder = Path.Combine(Path.GetDirectoryName(config), "ftproot", "test");
      Directory.CreateDirectory(folder);
      return folder;
    }

    private static string RandomFile(string folder, string name)
    {
      var data = new byte[300000];
      new Random().NextBytes(data);
      string path = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(folder)), name);
      File.WriteAllBytes(path, data);
      return path;
    }

    private static string Curl(string arguments)
    {
      string output;
      int code = RunCurl(arguments, out output);
      Assert.True(code == 0, "curl " + arguments + " exited with " + code + ":\n" + output);
      return output;
    }

    private static int RunCurl(string arguments, out string output)
    {
      var info = new ProcessStartInfo("curl", "-sS -k --max-time 60 -u test:test " + arguments)
      {
        UseShellExecute = false,
        RedirectStandardOutput = true,
        RedirectStandardError = true
      };
      using (Process process = Process.Start(info))
      {
        var error = process.StandardError.ReadToEndAsync();
        output = process.StandardOutput.ReadToEnd() + error.Result;
        process.WaitForExit();
        return process.ExitCode;
      }
    }

    private static SecureSocket Connect(int port)
    {
      var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
      socket.Connect(IPAddress.Loopback, port);
      socket.ReceiveTimeout = 20000;
      var control = new SecureSocket(socket, new SslContext(SecureProtocol.None), null);
      Assert.StartsWith("220", Reply(control));
      return control;
    }

    private static string Command(SecureSocket control, string command)
    {
      Send(control, command);
      return Reply(control);
    }

    private static void Send(SecureSocket control, string command)
    {
      byte[] data = Encoding.ASCII.GetBytes(command + "\r\n");
      control.Send(data, 0, data.Length);
    }

    /// <summary>
    /// A whole reply: its lines up to the one whose code is followed by a space.
    /// </summary>
    private static string Reply(SecureSocket control)
    {
      var reply = new StringBuilder();
      var one = new byte[1];
      while (true)
      {
        var line = new StringBuilder();
        int n;
        while ((n = control.Receive(one, 0, 1)) == 1 && one[0] != '\n')
          line.Append((char)one[0]);
        string text = line.ToString().TrimEnd('\r');
        reply.AppendLine(text);
        if (n == 0 || text.Length >= 4 && char.IsDigit(text[0]) && char.IsDigit(text[2]) && text[3] == ' ')
          break;
      }
      return reply.ToString();
    }
  }
}
