using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.Proxy;
using Xunit;

namespace Tests
{
  /// <summary>
  /// Debian's dante-server (SOCKS4 and SOCKS5, CONNECT and BIND, no authentication) and
  /// tinyproxy (HTTP CONNECT) on free ports of 127.0.0.1, each with its own configuration and
  /// its log kept; stopped on dispose.
  /// </summary>
  public class ProxyFixture : IDisposable
  {
    public readonly string Dir;
    public readonly int SocksPort;
    public readonly int HttpPort;
    private readonly Process dante;
    private readonly Process tinyproxy;
    private readonly StringBuilder log = new StringBuilder();

    public ProxyFixture()
    {
      Dir = Path.Combine(Path.GetTempPath(), "edt-proxy-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(Dir);
      SocksPort = ServerTests.FreePort();
      HttpPort = ServerTests.FreePort();
      string danteConfig = Path.Combine(Dir, "danted.conf");
      File.WriteAllText(danteConfig, string.Join("\n", new[] {
        "logoutput: stderr", "internal: 127.0.0.1 port = " + SocksPort, "external: 127.0.0.1",
        "socksmethod: none", "clientmethod: none", "user.privileged: root", "user.unprivileged: nobody",
        "client pass {", "from: 127.0.0.0/8 to: 0.0.0.0/0", "}",
        "socks pass {", "from: 127.0.0.0/8 to: 0.0.0.0/0", "command: connect bind bindreply", "log: connect", "}", "" }));
      string tinyConfig = Path.Combine(Dir, "tinyproxy.conf");
      File.WriteAllText(tinyConfig, "Port " + HttpPort + "\nListen 127.0.0.1\nTimeout 60\nAllow 127.0.0.1\nLogLevel Connect\n");
      dante = Start("/usr/sbin/danted", "-f " + danteConfig + " -p " + Path.Combine(Dir, "danted.pid"));
      tinyproxy = Start("tinyproxy", "-d -c " + tinyConfig);
      ProxyTests.WaitForPort(SocksPort);
      ProxyTests.WaitForPort(HttpPort);
    }

    private Process Start(string program, string arguments)
    {
      var info = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
      Process process = Process.Start(info);
      process.ErrorDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
      process.OutputDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
      process.BeginErrorReadLine();
      process.BeginOutputReadLine();
      return process;
    }

    /// <summary>What the proxies logged.</summary>
    public string Log
    {
      get { lock (log) return log.ToString(); }
    }

    public void Dispose()
    {
      foreach (Process process in new[] { dante, tinyproxy })
      {
        if (!process.HasExited)
          process.Kill();
        process.WaitForExit();
      }
      Directory.Delete(Dir, true);
    }
  }

  public class ProxyTests : IClassFixture<ProxyFixture>, IClassFixture<OpenSshFixture>
  {
    private ProxyFixture proxies;
    private OpenSshFixture openSsh;

    public ProxyTests(ProxyFixture proxies, OpenSshFixture openSsh)
    {
      this.proxies = proxies;
      this.openSsh = openSsh;
    }

    internal static void WaitForPort(int port)
    {
      for (int i = 0; i < 100; i++)
      {
        try
        {
          using (new TcpClient("127.0.0.1", port))
            return;
        }
        catch (SocketException)
        {
          Thread.Sleep(100);
        }
      }
      throw new InvalidOperationException("Nothing listens on port " + port);
    }

    private static ProxySettings Proxy(ProxyType type, int port)
    {
      var settings = new ProxySettings("127.0.0.1", port);
      settings.ProxyType = type;
      settings.NullAuthenticationEnabled = true;
      return settings;
    }

    private static void WaitForLog(ProxyFixture proxies, string text)
    {
      for (int i = 0; i < 50 && !proxies.Log.Contains(text); i++)
        Thread.Sleep(100);
      Assert.Contains(text, proxies.Log);
    }

    [Fact]
    public void FtpAndSftpTransfersRunThroughSocksAndHttpProxies()
    {
      byte[] content = new byte[200000];
      new Random(7).NextBytes(content);
      string local = Path.Combine(proxies.Dir, "up.bin");
      File.WriteAllBytes(local, content);
      using (var vsftpd = new Vsftpd())
      {
        foreach (var proxy in new[] { Tuple.Create(ProxyType.Socks5, proxies.SocksPort, true), Tuple.Create(ProxyType.Socks4, proxies.SocksPort, false),
          Tuple.Create(ProxyType.Http, proxies.HttpPort, false) })
        {
          using (SecureFTPConnection c = vsftpd.Connection())
          {
            c.ProxySettings = Proxy(proxy.Item1, proxy.Item2);
            if (proxy.Item3)
              c.ConnectMode = FTPConnectMode.ACTIVE;
            c.Connect();
            c.ChangeWorkingDirectory("pub");
            string name = proxy.Item1 + ".bin";
            c.UploadFile(local, name);
            c.DownloadFile(local + ".down", name);
            Assert.Equal(content, File.ReadAllBytes(local + ".down"));
            c.Close();
          }
        }
        WaitForLog(proxies, "CONNECT 127.0.0.1:" + vsftpd.Port);
        WaitForLog(proxies, "127.0.0.1." + vsftpd.Port);
        WaitForLog(proxies, "bind");
      }
      using (SecureFTPConnection c = openSsh.Connection(FileTransferProtocol.SFTP))
      {
        c.ProxySettings = Proxy(ProxyType.Socks5, proxies.SocksPort);
        c.Connect();
        c.UploadFile(local, "proxied.bin");
        Assert.Equal(content, File.ReadAllBytes(Path.Combine(openSsh.Home, "proxied.bin")));
        c.DeleteFile("proxied.bin");
        c.Close();
      }
      WaitForLog(proxies, "127.0.0.1." + openSsh.Port);
    }

    /// <summary>
    /// A proxy that answers each read of the client's request with the next answer.
    /// </summary>
    private static int FakeProxy(params byte[][] answers)
    {
      var listener = new TcpListener(IPAddress.Loopback, 0);
      listener.Start();
      new Thread(() =>
      {
        using (TcpClient client = listener.AcceptTcpClient())
        {
          NetworkStream stream = client.GetStream();
          byte[] buffer = new byte[1024];
          foreach (byte[] answer in answers)
          {
            stream.Read(buffer, 0, buffer.Length);
            stream.Write(answer, 0, answer.Length);
          }
          Thread.Sleep(500);
        }
        listener.Stop();
      }) { IsBackground = true }.Start();
      return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    private static string Refusal(ProxyType type, params byte[][] answers)
    {
      using (var c = new SecureFTPConnection())
      {
        c.ServerAddress = "127.0.0.1";
        c.ServerPort = 21;
        c.Timeout = 10000;
        c.ProxySettings = Proxy(type, FakeProxy(answers));
        return Assert.ThrowsAny<Exception>(() => c.Connect()).Message;
      }
    }

    [Fact]
    public void ProxyRefusalsEndTheConnection()
    {
      Assert.Contains("rejected (code 91)", Refusal(ProxyType.Socks4, new byte[] { 0, 91, 0, 0, 0, 0, 0, 0 }));
      Assert.Contains("SOCKS rejected", Refusal(ProxyType.Socks5, new byte[] { 5, 0xFF }));
      Assert.Contains("Connection refused", Refusal(ProxyType.Socks5, new byte[] { 5, 0 }, new byte[] { 5, 5, 0, 1, 0, 0, 0, 0, 0, 0 }));
      Assert.Contains("407 Proxy Authentication Required",
        Refusal(ProxyType.Http, Encoding.ASCII.GetBytes("HTTP/1.1 407 Proxy Authentication Required\r\nProxy-Authenticate: Basic\r\n\r\n")));
    }
  }
}
