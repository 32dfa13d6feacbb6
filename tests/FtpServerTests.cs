using System;
using System.Collections.Generic;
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
      int pasv = 20000 + new Random().Next(20000);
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
      stream = control.GetStream();
      reader = new StreamReader(stream, Encoding.UTF8);
      Greeting = ReadReply();
    }

    /// <summary>
    /// The whole reply, lines joined by \n; its code is the first three characters.
    /// </summary>
    public string ReadReply()
    {
      string line = reader.ReadLine();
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
      var data = new TcpClient();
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
  /// Jobs S2 to S6 and S8 through one running server, with the rules they rest on.
  /// </summary>
  public class FtpServerTests : IClassFixture<FtpServerFixture>
  {
    private FtpServerFixture server;

    public FtpServerTests(FtpServerFixture server)
    {
      this.server = server;
    }

    private FtpTestClient LoggedIn()
    {
      FtpTestClient client = server.Connect();
      Assert.Equal(230, client.Login());
      return client;
    }
  }
}
