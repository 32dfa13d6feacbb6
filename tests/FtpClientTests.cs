using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using EnterpriseDT.Net.Ftp;
using Xunit;

namespace Tests
{
  /// <summary>
  /// Debian's vsftpd on 127.0.0.1, started on a free port with its own configuration and an
  /// anonymous account whose writable folder is /pub; stopped on dispose.
  /// </summary>
  internal sealed class Vsftpd : IDisposable
  {
    private readonly Process process;
    public readonly int Port;
    public readonly string Dir;
    public readonly string Pub;

    /// <summary>Self-signed certificate of FTPS servers (PEM).</summary>
    public string Certificate { get { return Path.Combine(Dir, "cert.pem"); } }

    /// <summary>
    /// A server; with tls "explicit" or "implicit" it is an FTPS server (AUTH TLS, or TLS from
    /// the start) with a self-signed certificate for localhost.
    /// </summary>
    public Vsftpd(string extraConfig = "", string tls = null)
    {
      Dir = Path.Combine(Path.GetTempPath(), "edt-vsftpd-" + Guid.NewGuid().ToString("N"));
      Pub = Path.Combine(Dir, "root", "pub");
      Directory.CreateDirectory(Pub);
      Chown(Pub, "ftp");
      Port = ServerTests.FreePort();
      if (tls != null)
      {
        string key = Path.Combine(Dir, "key.pem");
        Run("openssl", "req -x509 -newkey rsa:2048 -nodes -days 2 -subj /CN=localhost -keyout " + key + " -out " + Certificate);
        // Mono's TLS does not resume sessions, so the data connections cannot reuse the
        // control connection's session.
        extraConfig += "\nssl_enable=YES\nallow_anon_ssl=YES\nforce_anon_logins_ssl=YES\nforce_anon_data_ssl=YES" +
          "\nrequire_ssl_reuse=NO\nrsa_cert_file=" + Certificate + "\nrsa_private_key_file=" + key +
          (tls == "implicit" ? "\nimplicit_ssl=YES" : "");
      }
      string config = Path.Combine(Dir, "vsftpd.conf");
      File.WriteAllText(config, string.Join("\n", new[] {
        "listen=YES", "listen_address=127.0.0.1", "listen_port=" + Port, "background=NO",
        "anonymous_enable=YES", "local_enable=NO", "anon_root=" + Path.Combine(Dir, "root"),
        "no_anon_password=YES", "write_enable=YES", "anon_upload_enable=YES",
        "anon_mkdir_write_enable=YES", "anon_other_write_enable=YES", "anon_umask=022",
        "seccomp_sandbox=NO", "isolate=NO", "isolate_network=NO", "xferlog_enable=NO",
        "secure_chroot_dir=/var/run/vsftpd/empty", extraConfig, "" }));
      process = Process.Start(new ProcessStartInfo(File.Exists("/usr/sbin/vsftpd") ? "/usr/sbin/vsftpd" : "vsftpd", config) { UseShellExecute = false });
      WaitForPort(Port);
    }

    private static void WaitForPort(int port)
    {
      for (int i = 0; i < 100; i++)
      {
        try
        {
          using (var client = new TcpClient("127.0.0.1", port))
            return;
        }
        catch (SocketException)
        {
          Thread.Sleep(100);
        }
      }
      throw new InvalidOperationException("vsftpd did not start on port " + port);
    }

    /// <summary>Puts a file into /pub as the anonymous user's own.</summary>
    public void WriteFile(string name, byte[] content)
    {
      string path = Path.Combine(Pub, name);
      File.WriteAllBytes(path, content);
      Chown(path, "ftp");
    }

    private static void Chown(string path, string user)
    {
      Run("chown", user + " \"" + path + "\"");
    }

    private static void Run(string program, string arguments)
    {
      var info = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardError = true };
      using (Process p = Process.Start(info))
      {
        p.StandardError.ReadToEnd();
        p.WaitForExit();
      }
    }

    /// <summary>A connection to this server as the anonymous user, not yet connected.</summary>
    public SecureFTPConnection Connection()
    {
      var c = new SecureFTPConnection();
      c.ServerAddress = "127.0.0.1";
      c.ServerPort = Port;
      c.UserName = "anonymous";
      c.Password = "guest@example.com";
      c.KeepAliveIdle = false;
      c.Timeout = 20000;
      return c;
    }

    public void Dispose()
    {
      try
      {
        if (!process.HasExited)
          process.Kill();
        process.WaitForExit();
      }
      finally
      {
        Directory.Delete(Dir, true);
      }
    }
  }

  public class FtpClientTests : IDisposable
  {
    private readonly Vsftpd server = new Vsftpd();
    private readonly string local = Path.Combine(Path.GetTempPath(), "edt-client-" + Guid.NewGuid().ToString("N"));

    public FtpClientTests()
    {
      Directory.CreateDirectory(local);
    }

    public void Dispose()
    {
      server.Dispose();
      Directory.Delete(local, true);
    }

    private static byte[] RandomBytes(int count, int seed)
    {
      var bytes = new byte[count];
      new Random(seed).NextBytes(bytes);
      return bytes;
    }

    private string LocalFile(string name, byte[] content)
    {
      string path = Path.Combine(local, name);
      Directory.CreateDirectory(Path.GetDirectoryName(path));
      File.WriteAllBytes(path, content);
      return path;
    }

    [Fact]
    public void ConnectsLogsInKeepsAliveAndCloses()
    {
      using (SecureFTPConnection c = server.Connection())
      {
        var noop = new ManualResetEvent(false);
        c.CommandSent += (s, e) => { if (e.Message == "NOOP") noop.Set(); };
        c.KeepAlivePeriodSecs = 1;
        c.KeepAliveIdle = true;
        c.Connect();
        Assert.True(c.IsConnected);
        Assert.Equal("/", c.ServerDirectory);
        Assert.Contains("vsFTPd", c.WelcomeMessage[0]);
        Assert.True(noop.WaitOne(15000), "no keep-alive NOOP was sent");
        c.Close();
        Assert.False(c.IsConnected);
      }
    }

    [Fact]
    public void SecuresExplicitAndImplicitFtpsAndValidatesTheServer()
    {
      foreach (string mode in new[] { "explicit", "implicit" })
      {
        using (var secure = new Vsftpd("", mode))
        {
          FileTransferProtocol protocol = mode == "explicit" ? FileTransferProtocol.FTPSExplicit : FileTransferProtocol.FTPSImplicit;
          using (SecureFTPConnection c = secure.Connection())
          {
            c.Protocol = protocol;
            c.ServerPort = secure.Port;
            c.ServerValidation = SecureFTPServerValidationType.AutomaticNoNameCheck;
            c.ServerValidationCertificate = EnterpriseDT.Net.Ftp.Ssl.SSLFTPCertificate.CreateFromFile(secure.Certificate);
            c.Connect();
            Assert.Equal("localhost", c.ServerCertificate.Name);
            byte[] content = RandomBytes(70000, 9);
            c.UploadByteArray(content, "/pub/s.bin");
            Assert.Equal(content, File.ReadAllBytes(Path.Combine(secure.Pub, "s.bin")));
            Assert.Equal(content, c.DownloadByteArray("/pub/s.bin"));
            c.Close();
          }
          using (SecureFTPConnection c = secure.Connection())
          {
            c.Protocol = protocol;
            c.ServerPort = secure.Port;
            c.ServerValidation = SecureFTPServerValidationType.Automatic;
            Assert.ThrowsAny<Exception>(() => c.Connect());
            Assert.False(c.IsConnected);
          }
          using (SecureFTPConnection c = secure.Connection())
          {
            var statuses = new List<EnterpriseDT.Net.Ftp.Ssl.SSLFTPValidationStatus>();
            c.Protocol = protocol;
            c.ServerPort = secure.Port;
            c.ServerValidation = SecureFTPServerValidationType.Callback;
            c.ValidatingServer += (s, e) => { statuses.Add(e.SSLValidationStatus); e.IsValid = e.SSLServerCertificate.Name == "localhost"; };
            c.Connect();
            Assert.Contains(EnterpriseDT.Net.Ftp.Ssl.SSLFTPValidationStatus.UntrustedRoot, statuses);
            Assert.NotEmpty(c.GetFileInfos("/"));
            c.Close();
          }
        }
      }
    }

    [Fact]
    public void FileOperationsRunAsTasksWithTaskEvents()
    {
      using (SecureFTPConnection c = server.Connection())
      {
        var queued = new List<MethodIdentifier>();
        var completed = new List<MethodIdentifier>();
        c.TaskQueued += (s, e) => { lock (queued) queued.Add(e.MethodIdentifier); };
        c.TaskCompleted += (s, e) => { lock (completed) completed.Add(e.MethodIdentifier); };
        c.EndConnect(c.BeginConnect(null, null));
        Assert.True(c.EndChangeWorkingDirectory(c.BeginChangeWorkingDirectory("pub", null, null)));
        Assert.Equal("/pub", c.ServerDirectory);

        byte[] content = RandomBytes(200000, 1);
        c.EndUploadFile(c.BeginUploadFile(LocalFile("up.bin", content), "a.bin", null, null));
        Assert.Equal(content.Length, c.EndGetSize(c.BeginGetSize("a.bin", null, null)));
        DateTime modified = c.EndGetLastWriteTime(c.BeginGetLastWriteTime("a.bin", null, null));
        Assert.True(Math.Abs((modified - File.GetLastWriteTime(Path.Combine(server.Pub, "a.bin"))).TotalSeconds) < 2);
        FTPFile[] files = c.EndGetFileInfos(c.BeginGetFileInfos(null, null));
        Assert.Contains(files, f => f.Name == "a.bin" && f.Size == content.Length && !f.Dir && f.Path == "/pub/a.bin");

        string down = Path.Combine(local, "down.bin");
        c.EndDownloadFile(c.BeginDownloadFile(down, "a.bin", null, null));
        Assert.Equal(content, File.ReadAllBytes(down));

        Assert.True(c.EndRenameFile(c.BeginRenameFile("a.bin", "b.bin", null, null)));
        Assert.True(File.Exists(Path.Combine(server.Pub, "b.bin")));
        c.EndCreateDirectory(c.BeginCreateDirectory("d", null, null));
        Assert.True(c.EndDirectoryExists(c.BeginDirectoryExists("d", null, null)));
        c.EndDeleteDirectory(c.BeginDeleteDirectory("d", null, null));
        Assert.False(Directory.Exists(Path.Combine(server.Pub, "d")));
        Assert.True(c.EndDeleteFile(c.BeginDeleteFile("b.bin", null, null)));
        Assert.Empty(c.EndGetFiles(c.BeginGetFiles(null, null)));

        var done = new ManualResetEvent(false);
        Exception callbackError = null;
        c.BeginGetSize("nothing.bin", ar =>
        {
          try { c.EndGetSize(ar); } catch (Exception ex) { callbackError = ex; }
          done.Set();
        }, null);
        Assert.True(done.WaitOne(20000));
        Assert.IsType<FTPException>(callbackError);
        Assert.Equal(550, ((FTPException)callbackError).ReplyCode);
        c.Close();
        lock (completed)
        {
          Assert.Equal(queued.Count, completed.Count);
          Assert.Contains(MethodIdentifier.UploadFile, completed);
          Assert.Contains(MethodIdentifier.RenameFile, completed);
        }
      }
    }

    [Fact]
    public void AWorkerAbortedAfterItsTaskDoesNotFailTheTaskAgain()
    {
      using (SecureFTPConnection c = server.Connection())
      {
        var errors = new List<string>();
        var queuedDone = new ManualResetEvent(false);
        // without fall-back the worker's failure fails the queued tasks, after the failed one
        c.ConcurrentTransferSettings.FallBackToMainConnection = false;
        c.Error += (s, e) => { lock (errors) errors.Add(e.SyncMethodName); };
        c.TaskCompleted += (s, e) =>
        {
          if (e.MethodIdentifier == MethodIdentifier.Connect)
          {
            // queued, as the worker still holds the connection; then the worker is aborted
            // after completing its task, as Close(true) can abort it
            c.BeginGetFileInfos(null, null);
            Thread.CurrentThread.Abort();
          }
          else
            queuedDone.Set();
        };
        IAsyncResult connect = c.BeginConnect(null, null);
        Assert.True(queuedDone.WaitOne(20000));
        // Mono delivers the abort when the worker leaves its finally block or later, so the queued
        // task fails or, if the worker has taken it by then, runs; the completed one never fails
        lock (errors)
          Assert.DoesNotContain("Connect", errors);
        c.EndConnect(connect);
      }
    }

    /// <summary>A download's destination that runs an action at its first write.</summary>
    private sealed class HeldStream : MemoryStream
    {
      public Action FirstWrite;

      public override void Write(byte[] buffer, int offset, int count)
      {
        Action held = FirstWrite;
        FirstWrite = null;
        if (held != null)
          held();
        base.Write(buffer, offset, count);
      }
    }

    [Fact]
    public void ADownloadTaskAndTheGuiThreadBothFinishWhenEachWaitsForTheOther()
    {
      TestSupport.EnsureDisplay();
      byte[] content = RandomBytes(20000, 12);
      server.WriteFile("held.bin", content);
      var ready = new ManualResetEvent(false);
      System.Windows.Forms.Form window = null;
      // a form's own loop, which ends when it closes (Mono's Application.ExitThread ends the
      // process's first GUI thread, leaving this one reading the display's events)
      var gui = new Thread(() =>
      {
        window = new System.Windows.Forms.Form();
        window.CreateControl();
        ready.Set();
        System.Windows.Forms.Application.Run(window);
      });
      gui.SetApartmentState(ApartmentState.STA);
      gui.IsBackground = true;
      gui.Start();
      ready.WaitOne();
      using (SecureFTPConnection c = server.Connection())
      {
        c.ParentControl = window;
        c.Connect();
        Thread downloadedOn = null;
        c.Downloaded += (s, e) => downloadedOn = Thread.CurrentThread;
        var calling = new ManualResetEvent(false);
        var called = new ManualResetEvent(false);
        // while the task holds the connection, the GUI thread calls an admin command on it
        Exception answer = null;
        var destination = new HeldStream();
        destination.FirstWrite = () =>
        {
          window.BeginInvoke(new Action(() =>
          {
            calling.Set();
            answer = Record.Exception(() => c.InvokeAdminCommand("HELP"));
            called.Set();
          }));
          calling.WaitOne();
        };
        IAsyncResult download = c.BeginDownloadStream(destination, "/pub/held.bin", null, null);
        bool finished = called.WaitOne(30000) && download.AsyncWaitHandle.WaitOne(30000);
        if (!finished)
          gui.Interrupt();
        Assert.True(finished, "the task and the GUI thread wait for each other");
        c.EndDownloadStream(download);
        Assert.Equal(content, destination.ToArray());
        Assert.Same(gui, downloadedOn);
        // the server's answer to the anonymous user's SITE command
        Assert.Equal(550, Assert.IsType<FTPException>(answer).ReplyCode);
        // a task's cancelable event: the handler's answer on the GUI thread reaches the task
        c.ServerDirectoryChanging += (s, e) => e.Cancel = Thread.CurrentThread == gui;
        Assert.False(c.EndChangeWorkingDirectory(c.BeginChangeWorkingDirectory("pub", null, null)));
        Assert.Equal("/", c.ServerDirectory);
      }
      window.BeginInvoke(new Action(window.Close));
      gui.Join(30000);
    }

    [Fact]
    public void ConcurrentTransfersRunOnCopiesOfTheConnection()
    {
      using (SecureFTPConnection c = server.Connection())
      {
        var connections = new HashSet<int>();
        c.Uploaded += (s, e) => { lock (connections) connections.Add(e.ConnectionInstanceNumber); };
        c.ConcurrentTransferSettings.Enabled = true;
        c.ConcurrentTransferSettings.MaxConnections = 3;
        c.Connect();
        c.ChangeWorkingDirectory("pub");
        var tasks = new List<IAsyncResult>();
        for (int i = 0; i < 6; i++)
          tasks.Add(c.BeginUploadFile(LocalFile("p" + i, RandomBytes(300000, i)), "p" + i, null, null));
        foreach (IAsyncResult task in tasks)
          c.EndUploadFile(task);
        for (int i = 0; i < 6; i++)
          Assert.Equal(File.ReadAllBytes(Path.Combine(local, "p" + i)), File.ReadAllBytes(Path.Combine(server.Pub, "p" + i)));
        Assert.True(connections.Count > 1, "all uploads ran on one connection");
        c.Close();
      }
    }

    [Fact]
    public void DirectoriesTransferWithWildcardsResumeAndCancel()
    {
      LocalFile("tree/a.dat", RandomBytes(1000, 2));
      LocalFile("tree/b.log", RandomBytes(10, 3));
      LocalFile("tree/sub/c.dat", RandomBytes(5000, 4));
      using (SecureFTPConnection c = server.Connection())
      {
        c.Connect();
        c.ChangeWorkingDirectory("pub");
        c.UploadMultiple(Path.Combine(local, "tree"), "up", "*.dat", true);
        Assert.True(File.Exists(Path.Combine(server.Pub, "up", "a.dat")));
        Assert.True(File.Exists(Path.Combine(server.Pub, "up", "sub", "c.dat")));
        Assert.False(File.Exists(Path.Combine(server.Pub, "up", "b.log")));

        string down = Path.Combine(local, "down");
        Directory.CreateDirectory(down);
        c.DownloadDirectory(down, "up");
        Assert.Equal(File.ReadAllBytes(Path.Combine(local, "tree", "sub", "c.dat")), File.ReadAllBytes(Path.Combine(down, "sub", "c.dat")));

        c.ChangeWorkingDirectory("up");
        c.DeleteMultipleFiles("*.dat");
        Assert.False(File.Exists(Path.Combine(server.Pub, "up", "a.dat")));
        Assert.True(File.Exists(Path.Combine(server.Pub, "up", "sub", "c.dat")));
        c.ChangeWorkingDirectory("/pub");

        byte[] big = RandomBytes(3000000, 5);
        server.WriteFile("big.bin", big);
        string part = LocalFile("part.bin", new byte[0]);
        File.WriteAllBytes(part, new List<byte>(big).GetRange(0, 1000000).ToArray());
        c.DownloadFile(part, "big.bin", WriteMode.Resume);
        Assert.Equal(big, File.ReadAllBytes(part));

        c.TransferNotifyInterval = 65536;
        BytesTransferredHandler cancel = (s, e) => c.CancelTransfer();
        c.BytesTransferred += cancel;
        Assert.Throws<FTPTransferCancelledException>(() => c.DownloadByteArray("big.bin"));
        c.BytesTransferred -= cancel;
        Assert.Equal(big.Length, c.GetSize("big.bin"));

        c.DeleteDirectoryTree("up");
        Assert.False(Directory.Exists(Path.Combine(server.Pub, "up")));
        c.Close();
      }
    }

    [Fact]
    public void SynchronizesALocalFolderBothWays()
    {
      string folder = Path.Combine(local, "sync");
      LocalFile("sync/s.txt", RandomBytes(100, 6));
      LocalFile("sync/sub/t.bin", RandomBytes(3000, 7));
      using (SecureFTPConnection c = server.Connection())
      {
        c.Connect();
        var rules = new FTPSyncRules { Direction = TransferDirection.UPLOAD };
        FTPSyncResults results = c.Synchronize(folder, "/pub/remote", rules);
        Assert.Equal(2, results.SuccessCount);
        Assert.Equal(File.ReadAllBytes(Path.Combine(folder, "sub", "t.bin")), File.ReadAllBytes(Path.Combine(server.Pub, "remote", "sub", "t.bin")));
        Assert.Equal(0, c.Synchronize(folder, "/pub/remote", rules).TotalCount);

        string copy = Path.Combine(local, "copy");
        Directory.CreateDirectory(copy);
        results = c.Synchronize(copy, "/pub/remote", new FTPSyncRules { Direction = TransferDirection.DOWNLOAD });
        Assert.Equal(0, results.FailureCount);
        Assert.Equal(File.ReadAllBytes(Path.Combine(folder, "s.txt")), File.ReadAllBytes(Path.Combine(copy, "s.txt")));
        Assert.Equal(File.ReadAllBytes(Path.Combine(folder, "sub", "t.bin")), File.ReadAllBytes(Path.Combine(copy, "sub", "t.bin")));
        c.Close();
      }
    }

    [Fact]
    public void TransfersBetweenTwoServersByFxp()
    {
      using (var other = new Vsftpd())
      using (SecureFTPConnection source = server.Connection())
      using (SecureFTPConnection target = other.Connection())
      {
        byte[] content = RandomBytes(100000, 8);
        server.WriteFile("f.bin", content);
        source.Connect();
        target.Connect();
        source.TransferFileFXP(target, "/pub/f.bin", "/pub/g.bin");
        Assert.Equal(content, File.ReadAllBytes(Path.Combine(other.Pub, "g.bin")));
        source.Close();
        target.Close();
      }
    }

    [Fact]
    public void ExampleProgramExitsAfterAFailedFxp()
    {
      using (var projectServer = new FtpServerFixture())
      {
        var info = new ProcessStartInfo("mono", string.Format("FtpClientExample.exe ftp://{0}:{1}@127.0.0.1:{2} fxp ftp://anonymous:x@127.0.0.1:{3} missing.bin /pub/copy.bin",
          FtpTestClient.User, FtpTestClient.Password, projectServer.Port, server.Port))
        { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = TestSupport.OutputDir };
        using (Process program = Process.Start(info))
        {
          string error = "";
          program.OutputDataReceived += (s, e) => { };
          program.ErrorDataReceived += (s, e) => error += e.Data;
          program.BeginOutputReadLine();
          program.BeginErrorReadLine();
          bool exited = program.WaitForExit(120000);
          if (!exited)
            program.Kill();
          Assert.True(exited, "the example program did not exit after the failed transfer");
          program.WaitForExit();
          Assert.Equal(1, program.ExitCode);
          Assert.Contains("File does not exist", error);
        }
      }
    }

    [Fact]
    public void SettingsAreSavedAsXmlAndLoadedBack()
    {
      string file = Path.Combine(local, "connection.xml");
      using (SecureFTPConnection c = server.Connection())
      {
        c.ConnectMode = FTPConnectMode.ACTIVE;
        c.TransferType = FTPTransferType.ASCII;
        c.ConcurrentTransferSettings.MaxConnections = 5;
        c.Save(file);
      }
      Assert.Contains("<ServerPort>" + server.Port + "</ServerPort>", File.ReadAllText(file));
      using (var loaded = new SecureFTPConnection())
      {
        loaded.Load(file);
        Assert.Equal("127.0.0.1", loaded.ServerAddress);
        Assert.Equal(server.Port, loaded.ServerPort);
        Assert.Equal("anonymous", loaded.UserName);
        Assert.Equal(FTPConnectMode.ACTIVE, loaded.ConnectMode);
        Assert.Equal(FTPTransferType.ASCII, loaded.TransferType);
        Assert.Equal(5, loaded.ConcurrentTransferSettings.MaxConnections);
        Assert.False(loaded.KeepAliveIdle);
        loaded.TransferType = FTPTransferType.BINARY;
        loaded.Connect();
        Assert.Equal("/", loaded.ServerDirectory);
        loaded.Close();
      }
    }

    [Fact]
    public void WatcherReportsANewFile()
    {
      using (SecureFTPConnection c = server.Connection())
      using (var watcher = new FTPFileSystemWatcher())
      {
        var created = new List<string>();
        watcher.DelayPeriodSecs = 0;
        watcher.DirectoryPollingEnabled = false;
        watcher.Connection = c;
        watcher.Created += (s, e) => created.Add(e.File.Name);
        c.Connect();
        c.ChangeWorkingDirectory("pub");
        c.GetFileInfos();
        server.WriteFile("new.txt", new byte[] { 1 });
        c.GetFileInfos();
        Assert.Equal(new[] { "new.txt" }, created.ToArray());
        c.Close();
      }
    }

    [Fact]
    public void InvokesFtpAndSiteCommandsOnTheProjectServer()
    {
      using (var projectServer = new FtpServerFixture())
      using (var c = new SecureFTPConnection())
      {
        c.ServerAddress = "127.0.0.1";
        c.ServerPort = projectServer.Port;
        c.UserName = FtpTestClient.User;
        c.Password = FtpTestClient.Password;
        c.KeepAliveIdle = false;
        c.Connect();
        byte[] content = RandomBytes(5000, 10);
        c.UploadByteArray(content, "crc.bin");
        FTPReply reply = c.EndInvokeSiteCommand(c.BeginInvokeSiteCommand("XCRC", new[] { "crc.bin" }, null, null));
        Assert.Equal("200", reply.ReplyCode);
        Assert.Equal(new EnterpriseDT.Util.CRC32().CalculateCRC(new MemoryStream(content)).ToString(), reply.ReplyText);
        FTPException refused = Assert.Throws<FTPException>(() => c.InvokeSiteCommand("NOSUCHCOMMAND"));
        Assert.Equal(501, refused.ReplyCode);
        reply = c.InvokeFTPCommand("STAT", "211");
        Assert.Contains(reply.ReplyData, line => line.Contains("Logged in user: test"));
        Assert.Equal("UNIX Type: L8", c.GetSystemType());
        Assert.Contains("MDTM", c.GetFeatures());
        c.Close();
      }
    }
  }
}
