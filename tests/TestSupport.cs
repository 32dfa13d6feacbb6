using System;
using System.Diagnostics;
using System.IO;
using Mono.Data.Sqlite;

namespace Tests
{
  /// <summary>
  /// Paths of the repository and the built programs, a config.db made from the shipped schema,
  /// and a way to run a program as its users do (under mono).
  /// </summary>
  internal static class TestSupport
  {
    public static string OutputDir
    {
      get { return Path.GetDirectoryName(typeof(TestSupport).Assembly.Location); }
    }

    public static string RepoRoot
    {
      get
      {
        string dir = OutputDir;
        while (!File.Exists(Path.Combine(dir, "Directory.Build.props")))
          dir = Path.GetDirectoryName(dir);
        return dir;
      }
    }

    /// <summary>
    /// Creates a new database in a temporary folder from config/schema.sql, then runs
    /// <paramref name="sql"/> on it.
    /// </summary>
    public static string CreateConfig(string sql)
    {
      string dir = Path.Combine(Path.GetTempPath(), "edt-tests-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      string path = Path.Combine(dir, "config.db");
      using (var connection = new SqliteConnection("Data Source=" + path))
      {
        connection.Open();
        foreach (string script in new[] { File.ReadAllText(Path.Combine(RepoRoot, "config", "schema.sql")), sql })
        {
          using (var command = connection.CreateCommand())
          {
            command.CommandText = script;
            command.ExecuteNonQuery();
          }
        }
      }
      return path;
    }

    private static Process display;

    /// <summary>
    /// Gives Windows Forms an X display: the one in DISPLAY, else an Xvfb started for this test
    /// run and stopped when the run ends.
    /// </summary>
    public static void EnsureDisplay()
    {
      lock (typeof(TestSupport))
      {
        if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
          return;
        var info = new ProcessStartInfo("Xvfb", "-displayfd 1 -nolisten tcp -screen 0 1024x768x24")
        {
          UseShellExecute = false,
          RedirectStandardOutput = true,
          RedirectStandardError = true
        };
        display = Process.Start(info);
        display.ErrorDataReceived += (s, e) => { };
        display.BeginErrorReadLine();
        AppDomain.CurrentDomain.ProcessExit += (s, e) => display.Kill();
        Environment.SetEnvironmentVariable("DISPLAY", ":" + display.StandardOutput.ReadLine().Trim());
      }
    }

    /// <summary>
    /// Runs a program of the build output under mono and returns its exit code and output.
    /// </summary>
    public static int Run(string exe, string arguments, out string output)
    {
      var info = new ProcessStartInfo("mono", "\"" + Path.Combine(OutputDir, exe) + "\" " + arguments)
      {
        UseShellExecute = false,
        RedirectStandardOutput = true,
        RedirectStandardError = true,
        WorkingDirectory = OutputDir
      };
      using (Process process = Process.Start(info))
      {
        string stderr = null;
        process.ErrorDataReceived += (s, e) => { if (e.Data != null) stderr += e.Data + "\n"; };
        process.BeginErrorReadLine();
        output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        output += stderr;
        return process.ExitCode;
      }
    }
  }
}
