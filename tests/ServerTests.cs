using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Tests
{
  /// <summary>
  /// The console server started from the shipped configuration (config/config.sql) with its
  /// site ports moved to free ports.
  /// </summary>
  public class ServerTests
  {
    private static readonly HashSet<int> handedOut = new HashSet<int>();

    /// <summary>
    /// A free port of the system's ephemeral range, never the same twice in a run (the system
    /// may hand a closed port out again before the server that was given it binds it).
    /// </summary>
    internal static int FreePort()
    {
      while (true)
      {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        lock (handedOut)
          if (handedOut.Add(port))
            return port;
      }
    }

    private static int passiveBlock = new Random().Next(120);

    /// <summary>
    /// The first of a block of 100 passive ports below the system's ephemeral range, a new
    /// block each time (a fixture may use the block's first 20 ports, a gateway's site the next).
    /// </summary>
    internal static int PassivePorts()
    {
      return 20000 + 100 * (Interlocked.Increment(ref passiveBlock) % 120);
    }

    /// <summary>
    /// A config.db from the shipped schema and starting configuration, every port of its sites
    /// set to a free port; returns the FTP port.
    /// </summary>
    internal static string ShippedConfig(out int ftpPort)
    {
      ftpPort = FreePort();
      string sql = File.ReadAllText(Path.Combine(TestSupport.RepoRoot, "config", "config.sql")) +
        string.Format("UPDATE [Site] SET PortFTP={0}, PortSFTP={1}, PortHTTP={2}, PortHTTPS={3}, PortFTPSImplicit={4};",
          ftpPort, FreePort(), FreePort(), FreePort(), FreePort());
      return TestSupport.CreateConfig(sql);
    }

    /// <summary>
    /// Runs the console server on a configuration until <paramref name="client"/> returns.
    /// </summary>
    internal static string RunConsole(string config, int port, Action client)
    {
      var info = new ProcessStartInfo("mono", "\"" + Path.Combine(TestSupport.OutputDir, "ServerConsole.exe") + "\" \"" + config + "\"")
      {
        UseShellExecute = false,
        RedirectStandardOutput = true,
        RedirectStandardError = true,
        WorkingDirectory = Path.GetDirectoryName(config)
      };
      info.EnvironmentVariables["MONO_IOMAP"] = "all";
      var output = new StringBuilder();
      using (Process process = Process.Start(info))
      {
        process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
        process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        try
        {
          for (int i = 0; i < 300 && !process.HasExited; i++)
          {
            lock (output)
              if (output.ToString().Contains("Press Ctrl+C to stop"))
                break;
            Thread.Sleep(100);
          }
          Assert.False(process.HasExited, "server exited: " + output);
          client();
        }
        finally
        {
          if (!process.HasExited)
            process.Kill();
          process.WaitForExit();
        }
      }
      lock (output)
        return output.ToString();
    }

    [Fact]
    public void ConsoleServerStartsTheSitesOfItsConfigAndListensOnTheirPorts()
    {
      int port;
      string config = ShippedConfig(out port);
      string log = RunConsole(config, port, () =>
      {
        using (var client = new TcpClient())
        {
          client.Connect(IPAddress.Loopback, port);
          Assert.True(client.Connected);
        }
      });
      Assert.Contains("Site Default Site started", log);
      Assert.Contains("Listening: FTP on 0.0.0.0:" + port, log);
    }

    [Fact]
    public void ConsoleWithoutConfigExitsWithOne()
    {
      string output;
      Assert.Equal(1, TestSupport.Run("ServerConsole.exe", "", out output));
      Assert.Contains("Cannot find config file", output);
    }

    [Fact]
    public void ConsoleWithAConfigThatDoesNotExistExitsWithOne()
    {
      string output;
      Assert.Equal(1, TestSupport.Run("ServerConsole.exe", "\"" + Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db") + "\"", out output));
      Assert.Contains("Cannot find config file", output);
    }
  }
}
