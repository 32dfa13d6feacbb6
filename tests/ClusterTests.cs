using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.FtpServer.Cluster;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Core;
using RemoteAdmin;
using Xunit;

namespace Tests
{
  /// <summary>
  /// A console server for the cluster: its configuration made from the shipped schema and
  /// starting configuration (its edition, Professional), its sites on the given loopback address and
  /// free ports. With a host name it runs in a UTS namespace of its own (unshare), so that it is
  /// another machine to the cluster while it shares this one's network.
  /// </summary>
  public class ClusterServer : IDisposable
  {
    public static readonly Guid AdminSite = new Guid("a3b2c1d0-0000-4000-8000-000000000010");
    public static readonly Guid DefaultSite = new Guid("a3b2c1d0-0000-4000-8000-000000000011");
    public int AdminPort, Port;
    public string Address;
    public string ConfigPath;
    private Process process;
    private StringBuilder output = new StringBuilder();

    public ClusterServer(string hostName, string address)
    {
      Address = address;
      AdminPort = ServerTests.FreePort();
      Port = ServerTests.FreePort();
      int pasv = ServerTests.PassivePorts();
      string sql = File.ReadAllText(Path.Combine(TestSupport.RepoRoot, "config", "config.sql")) + string.Format(
        "UPDATE [Site] SET PortSFTP={1} WHERE SiteID='{3}';" +
        "UPDATE [Site] SET PortFTP={4}, PortSFTP={5}, PortHTTP={6}, PortHTTPS={7}, PortFTPSImplicit={8}, PASVPortMin={9}, PASVPortMax={10} WHERE SiteID='{11}';" +
        "UPDATE [ServerSite] SET FTPInterfaces='{12}', SFTPInterfaces='{12}', HTTPInterfaces='{12}';",
        null, AdminPort, null, AdminSite, Port, ServerTests.FreePort(), ServerTests.FreePort(), ServerTests.FreePort(),
        ServerTests.FreePort(), pasv, pasv + 20, DefaultSite, address);
      ConfigPath = TestSupport.CreateConfig(sql);
      Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(ConfigPath), "ftproot", FtpTestClient.User));
      string console = "mono \"" + Path.Combine(TestSupport.OutputDir, "ServerConsole.exe") + "\" \"" + ConfigPath + "\"";
      var info = hostName == null ? new ProcessStartInfo("sh", "-c 'exec " + console + "'") :
        new ProcessStartInfo("unshare", "--uts sh -c 'hostname " + hostName + " && exec " + console + "'");
      info.UseShellExecute = false;
      info.RedirectStandardOutput = info.RedirectStandardError = true;
      info.WorkingDirectory = Path.GetDirectoryName(ConfigPath);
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

    /// <summary>
    /// The admin connection as a node of the cluster opens it (SFTP, the admin site's protocol).
    /// </summary>
    public SecureFTPConnection AdminConnection()
    {
      var ftp = new SecureFTPConnection();
      ftp.Protocol = FileTransferProtocol.SFTP;
      ftp.ServerValidation = SecureFTPServerValidationType.None;
      ftp.ServerAddress = Address;
      ftp.ServerPort = AdminPort;
      ftp.UserName = "admin";
      ftp.Password = "admin";
      return ftp;
    }

    internal RemoteAdminProxy ConnectAdmin()
    {
      SecureFTPConnection ftp = AdminConnection();
      ftp.Connect();
      return new RemoteAdminProxy(ftp);
    }

    public void Dispose()
    {
      if (!process.HasExited)
        process.Kill();
      process.WaitForExit();
    }
  }

  /// <summary>
  /// Two servers without an activation key, so below the cluster's Enterprise edition: A, and B
  /// on another "machine".
  /// </summary>
  public class ClusterFixture : IDisposable
  {
    public ClusterServer A, B;

    public ClusterFixture()
    {
      A = new ClusterServer(null, "127.0.0.1");
      B = new ClusterServer("clusternode-b", "127.0.0.2");
    }

    public void Dispose()
    {
      A.Dispose();
      B.Dispose();
    }
  }

  /// <summary>
  /// The cluster through the running servers, as the cluster's code calls them (RemoteAdminProxy
  /// over the admin API): a server's joining another's cluster (ClusterNodeBuilder, run by the
  /// primary's admin API) and synchronization refused below Enterprise, the primary's saved
  /// changes as change-sets, and the other refusals the cluster rests on.
  /// </summary>
  public class ClusterTests : IClassFixture<ClusterFixture>
  {
    private ClusterFixture servers;

    public ClusterTests(ClusterFixture servers)
    {
      this.servers = servers;
    }

    /// <summary>
    /// Runs the registration of the remote server on the local one, step by step, and returns
    /// the steps it reported and the error that ended it (after aborting it in the same session).
    /// </summary>
    private static Exception Join(ClusterServer local, ClusterServer remote, out string[] steps)
    {
      var done = new System.Collections.Generic.List<string>();
      using (RemoteAdminProxy admin = local.ConnectAdmin())
      {
        try
        {
          admin.ClusterNodeBuildPrepare(remote.AdminConnection());
          for (string step = admin.ClusterNodeBuildNext(); step != null && step != "Complete"; step = admin.ClusterNodeBuildNext())
            done.Add(step);
          steps = done.ToArray();
          return null;
        }
        catch (Exception e)
        {
          steps = done.ToArray();
          admin.ClusterNodeBuildAbort();
          return e;
        }
        finally
        {
          admin.Connection.Close();
        }
      }
    }

    [Fact]
    public void AServerOfTheSameMachineOrBelowEnterpriseIsRefusedAndSoIsSynchronization()
    {
      string[] steps;
      Exception error = Join(servers.A, servers.A, out steps);
      Assert.Contains("has already been added", error.Message);
      error = Join(servers.A, servers.B, out steps);
      Assert.Contains("must be upgraded before it can be registered", error.Message);
      Assert.Equal(new[] { "Connecting to remote server", "Querying remote server" }, steps);
      using (RemoteAdminProxy admin = servers.A.ConnectAdmin())
      {
        Assert.Contains("cannot synchronize configurations", Assert.Throws<ServerErrorException>(() => admin.RequestSynchronization(admin.GetServerID())).Message);
        admin.Connection.Close();
      }
    }

    private static string Hash(Guid userId, string password)
    {
      return string.Concat(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(userId + password)).Select(b => b.ToString("X2")));
    }

    [Fact]
    public void ASavedUserIsAChangeSetThatTheChangesSinceTheLastSyncHold()
    {
      using (RemoteAdminProxy admin = servers.A.ConnectAdmin())
      {
        Guid before = admin.GetServerInfo().SyncChangeSetID;
        ConfigDataSet config = admin.GetConfig();
        config.AcceptChanges();
        ConfigDataSet.UserRow user = config.User.NewUserRow();
        user.UserID = Guid.NewGuid();
        user.UserName = "dave";
        user.AuthenticationTypeID = user.AuthorizationTypeID = "SERVER";
        user.Enabled = true;
        user.PasswordHash = Hash(user.UserID, "secret");
        user.CreatedTime = user.ModifiedTime = DateTime.Now;
        config.User.AddUserRow(user);
        config.SiteUser.AddSiteUserRow(config.Site.FindBySiteID(ClusterServer.DefaultSite), user, DateTime.Now, DateTime.Now,
          config.Node.Select("Name='Home'").Cast<ConfigDataSet.NodeRow>().First());
        admin.SaveConfigChanges((ConfigDataSet)config.GetChanges(), before);

        Guid added = admin.GetServerInfo().SyncChangeSetID;
        Assert.NotEqual(before, added);
        ConfigDataSet changes = admin.GetConfigChanges(before);
        DataRow changed = changes.User.Rows.Cast<DataRow>().Single();
        Assert.Equal("dave", changed["UserName"]);
        Assert.Equal(DataRowState.Modified, changed.RowState);
        Assert.Equal(added, changed["LastChangeID"]);
        Assert.Single(changes.SiteUser.Rows);
        Assert.Equal(added, changes.ChangeSet.Rows.Cast<ConfigDataSet.ChangeSetRow>().Single().ChangeSetID);
        Assert.Null(admin.GetConfigChanges(added));

        config = admin.GetConfig();
        config.User.FindByUserID(user.UserID).Delete();
        admin.SaveConfigDataSet((ConfigDataSet)config.GetChanges());
        changes = admin.GetConfigChanges(added);
        Assert.Empty(changes.User.Rows);
        Assert.Contains(changes.Tables["ChangeSetDeletion"].Rows.Cast<DataRow>(), r => (string)r["TableName"] == "User" && (string)r["RowKey"] == user.UserID.ToString());
        Assert.Throws<ConfigException>(() => admin.GetConfigChanges(Guid.NewGuid()));
        admin.Connection.Close();
      }
    }

    [Fact]
    public void ASyncRunLeavesTheEditsNotYetSavedInThePrimarysConfig()
    {
      using (var smtp = new SmtpListener())
      {
        // The e-mail trigger reports each failed sync run, so its mail marks the run's end.
        string email = "<TriggerDataSet><EmailConfig><EmailConfigID>0</EmailConfigID><SmtpAddress>127.0.0.1</SmtpAddress><SmtpPort>" + smtp.Port +
          "</SmtpPort></EmailConfig>" + TriggerFixture.Notification(1, "%Event%", "", "", "ClusterSyncFailed") + "</TriggerDataSet>";
        var server = new Server(TestSupport.CreateConfig(File.ReadAllText(Path.Combine(TestSupport.RepoRoot, "config", "config.sql")) +
          string.Format("UPDATE [PlugIn] SET Configuration='{0}' WHERE Name='EmailTrigger';", email)));
        server.Start(false);
        try
        {
          ConfigDataSet config = server.ConfigStore.GetConfigDataSet();
          lock (config)
          {
            // A secondary added and saved on this primary is synchronized one period later; the
            // run waits for this lock, so it finds the edit that another user has not saved yet.
            config.Server.AddServerRow(Guid.NewGuid(), "Secondary", null, DateTime.Now, DateTime.Now, null, null, null, null, null, null, true, 1000, false);
            server.ConfigStore.Save(true);
            config.Site.FindBySiteID(ClusterServer.DefaultSite).WelcomeMessage = "Not saved yet";
          }
          Assert.NotNull(smtp.WaitFor("Subject: ClusterSyncFailed"));
          lock (config)
            Assert.Equal("Not saved yet", config.Site.FindBySiteID(ClusterServer.DefaultSite).WelcomeMessage);
        }
        finally
        {
          server.Stop();
          // Stop leaves the e-mail sender's thread running.
          server.EmailProcessor.Dispose();
        }
      }
    }

    [Fact]
    public void AServerOutsideAClusterRefusesTheCallsOfASecondary()
    {
      using (RemoteAdminProxy admin = servers.A.ConnectAdmin())
      {
        Guid self = admin.GetServerID();
        Assert.Contains("is a primary", Assert.Throws<ClusterSyncException>(() => admin.CheckPrimaryServer(self)).Message);
        Assert.Contains("is a primary", Assert.Throws<ClusterSyncException>(() => admin.UpdateConfig(new ConfigDataSet())).Message);
        Assert.Contains("already the primary", Assert.Throws<ClusterException>(() => admin.PromoteToPrimary()).Message);
        Assert.Contains("Unknown secondary", Assert.Throws<ClusterException>(() => admin.DemoteToSecondary(Guid.NewGuid())).Message);
        admin.Connection.Close();
      }
    }

    [Fact]
    public void APausedQueueRunsItsEventsOnceThePauseHasPassed()
    {
      var queue = new Scheduling.TimedEventThread(new EnterpriseDT.Util.Debug.LogTag("test"));
      var ran = new ManualResetEvent(false);
      queue.Start();
      try
      {
        queue.SetDeadline(1);
        queue.Schedule(0, "sync", () => ran.Set());
        Assert.True(ran.WaitOne(30000));
      }
      finally
      {
        queue.Stop();
      }
    }
  }
}
