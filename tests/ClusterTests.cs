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
  /// starting configuration in the given edition, its sites on the given loopback address and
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

    public ClusterServer(string hostName, int edition, string address)
    {
      Address = address;
      AdminPort = ServerTests.FreePort();
      Port = ServerTests.FreePort();
      int pasv = ServerTests.PassivePorts();
      string sql = File.ReadAllText(Path.Combine(TestSupport.RepoRoot, "config", "config.sql")) + string.Format(
        "UPDATE [Version] SET Edition={0};" +
        "UPDATE [Site] SET PortSFTP={1} WHERE SiteID='{3}';" +
        "UPDATE [Site] SET PortFTP={4}, PortSFTP={5}, PortHTTP={6}, PortHTTPS={7}, PortFTPSImplicit={8}, PASVPortMin={9}, PASVPortMax={10} WHERE SiteID='{11}';" +
        "UPDATE [ServerSite] SET FTPInterfaces='{12}', SFTPInterfaces='{12}', HTTPInterfaces='{12}';",
        edition, AdminPort, null, AdminSite, Port, ServerTests.FreePort(), ServerTests.FreePort(), ServerTests.FreePort(),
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
  /// Three servers: A and B of the Enterprise edition (B on another "machine"), D of the Free
  /// edition (on a third).
  /// </summary>
  public class ClusterFixture : IDisposable
  {
    public ClusterServer A, B, D;

    public ClusterFixture()
    {
      A = new ClusterServer(null, 3, "127.0.0.1");
      B = new ClusterServer("clusternode-b", 3, "127.0.0.2");
      D = new ClusterServer("clusternode-d", 0, "127.0.0.3");
    }

    public void Dispose()
    {
      A.Dispose();
      B.Dispose();
      D.Dispose();
    }
  }

  /// <summary>
  /// Job S20 through the running servers, as the cluster's code calls them (RemoteAdminProxy
  /// over the admin API): a server joins another's cluster (ClusterNodeBuilder, run by the
  /// primary's admin API), the primary's saved changes as change-sets, and the refusals the
  /// cluster rests on.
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
    /// the steps it reported and the error that ended it.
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
          return e;
        }
        finally
        {
          admin.Connection.Close();
        }
      }
    }

    [Fact]
    public void TheSecondServerJoinsUntilItsConnectionIsToBeStoredEncrypted()
    {
      string[] steps;
      Exception error = Join(servers.A, servers.B, out steps);
      Assert.Equal(new[] { "Connecting to remote server", "Querying remote server" }, steps);
      // The stored connections pass through StringEncryptor, whose key is placeholder text.
      Assert.IsType<ClusterNodeBuildException>(error);
      Assert.Contains("Encryption.StringEncryptor", error.Message);
      using (RemoteAdminProxy admin = servers.A.ConnectAdmin())
      {
        ConfigDataSet config = admin.GetConfig();
        Assert.Single(config.Server.Rows);
        Assert.True(config.MachineServerRow.IsConnectionInfoNull());
        admin.Connection.Close();
      }
    }

    [Fact]
    public void AServerOfTheSameMachineOrBelowEnterpriseIsRefused()
    {
      string[] steps;
      Exception error = Join(servers.A, servers.A, out steps);
      Assert.Contains("has already been added", error.Message);
      error = Join(servers.A, servers.D, out steps);
      Assert.Contains("must be upgraded before it can be registered", error.Message);
      Assert.Equal(new[] { "Connecting to remote server", "Querying remote server" }, steps);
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
    public void AServerOutsideAClusterRefusesTheCallsOfASecondary()
    {
      using (RemoteAdminProxy admin = servers.A.ConnectAdmin())
      {
        Guid self = admin.GetServerID();
        Assert.Contains("is a primary", Assert.Throws<ClusterSyncException>(() => admin.CheckPrimaryServer(self)).Message);
        Assert.Contains("is a primary", Assert.Throws<ClusterSyncException>(() => admin.UpdateConfig(new ConfigDataSet())).Message);
        Assert.Contains("already the primary", Assert.Throws<ClusterException>(() => admin.PromoteToPrimary()).Message);
        Assert.Contains("Unknown secondary", Assert.Throws<ClusterException>(() => admin.DemoteToSecondary(Guid.NewGuid())).Message);
        Assert.Contains("Unknown secondary", Assert.Throws<ClusterSyncException>(() => admin.RequestSynchronization(Guid.NewGuid())).Message);
        admin.Connection.Close();
      }
    }
  }

  /// <summary>
  /// A and B of the Enterprise edition, B on another "machine" and another loopback address.
  /// </summary>
  public class ClusterPairFixture : IDisposable
  {
    public ClusterServer A, B;

    public ClusterPairFixture()
    {
      A = new ClusterServer(null, 3, "127.0.0.1");
      B = new ClusterServer("clusternode-b", 3, "127.0.0.2");
    }

    public void Dispose()
    {
      A.Dispose();
      B.Dispose();
    }
  }

  /// <summary>
  /// The steps after the stop, each through the two servers' admin API in the order that
  /// ClusterNodeBuilder and ClusterNode make them (both need the stored, encrypted connections,
  /// so here the test makes the calls): B takes A's configuration as its secondary, a user added
  /// on A reaches B and logs in there, and demote and promote switch their roles.
  /// </summary>
  public class ClusterAfterTheStopTests : IClassFixture<ClusterPairFixture>
  {
    private ClusterPairFixture servers;

    public ClusterAfterTheStopTests(ClusterPairFixture servers)
    {
      this.servers = servers;
    }

    private static bool LogsIn(string address, int port, string user, string password)
    {
      var ftp = new SecureFTPConnection();
      ftp.ServerAddress = address;
      ftp.ServerPort = port;
      ftp.UserName = user;
      ftp.Password = password;
      try
      {
        ftp.Connect();
        ftp.Close();
        return true;
      }
      catch (FTPException)
      {
        return false;
      }
    }

    [Fact]
    public void TheSecondaryTakesThePrimarysUserAndDemoteAndPromoteSwitchTheirRoles()
    {
      ClusterServer a = servers.A, b = servers.B;
      Guid primaryID, secondaryID = Guid.NewGuid();
      using (RemoteAdminProxy primary = a.ConnectAdmin())
      using (RemoteAdminProxy remote = b.ConnectAdmin())
      {
        primaryID = primary.GetServerID();
        // The registration's rows for the new server (its connection is the encrypted part).
        ConfigDataSet remoteConfig = remote.GetConfig();
        ConfigDataSet config = primary.GetConfig();
        config.AcceptChanges();
        ConfigDataSet.ServerRow remoteRow = remoteConfig.MachineServerRow;
        ConfigDataSet.ServerRow row = config.Server.AddServerRow(secondaryID, "Server 2", remoteRow.MachineName, DateTime.Now, DateTime.Now,
          null, config.MachineServerRow.LogLevel, remoteRow.IPAddresses, remoteRow.LatestMachineID, null, null, true,
          config.MachineServerRow.SyncPeriod, false);
        foreach (ConfigDataSet.SiteRow site in config.Site)
          config.ServerSite.AddServerSiteRow(row, site, DateTime.Now, DateTime.Now, b.Address, b.Address, b.Address, null, site.Enabled);
        primary.SaveConfigChanges((ConfigDataSet)config.GetChanges(), config.LatestChangeSetID);
        remote.OverwriteConfig(primary.GetConfig());
        primary.Connection.Close();
      }

      // B restarts its sites from A's configuration, on its own address.
      b.AdminPort = a.AdminPort;
      RemoteAdminProxy secondary = null;
      for (int i = 0; i < 100 && secondary == null; i++)
      {
        try
        {
          secondary = b.ConnectAdmin();
        }
        catch (Exception)
        {
          Thread.Sleep(200);
        }
      }
      Assert.NotNull(secondary);
      using (secondary)
      using (RemoteAdminProxy primary = a.ConnectAdmin())
      {
        Assert.Equal(secondaryID, secondary.GetServerInfo().ServerID);
        secondary.CheckPrimaryServer(primaryID);

        ConfigDataSet config = primary.GetConfig();
        config.AcceptChanges();
        ConfigDataSet.UserRow user = config.User.NewUserRow();
        user.UserID = Guid.NewGuid();
        user.UserName = "erin";
        user.AuthenticationTypeID = user.AuthorizationTypeID = "SERVER";
        user.Enabled = true;
        user.PasswordHash = string.Concat(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(user.UserID + "secret")).Select(x => x.ToString("X2")));
        user.CreatedTime = user.ModifiedTime = DateTime.Now;
        config.User.AddUserRow(user);
        config.SiteUser.AddSiteUserRow(config.Site.FindBySiteID(ClusterServer.DefaultSite), user, DateTime.Now, DateTime.Now,
          config.Node.Select("Name='Home'").Cast<ConfigDataSet.NodeRow>().First());
        primary.SaveConfigDataSet((ConfigDataSet)config.GetChanges());
        Assert.False(LogsIn(b.Address, a.Port, "erin", "secret"));

        // ClusterNode's synchronization of the secondary.
        Guid synced = secondary.GetServerInfo().SyncChangeSetID;
        secondary.CheckPrimaryServer(primaryID);
        Assert.Null(secondary.GetConfigChanges(synced));
        secondary.UpdateConfig(primary.GetConfigChanges(synced));
        Assert.True(LogsIn(b.Address, a.Port, "erin", "secret"));
        synced = secondary.GetServerInfo().SyncChangeSetID;
        config = primary.GetConfig();
        config.User.FindByUserID(user.UserID).Delete();
        primary.SaveConfigDataSet((ConfigDataSet)config.GetChanges());
        secondary.UpdateConfig(primary.GetConfigChanges(synced));
        Assert.False(LogsIn(b.Address, a.Port, "erin", "secret"));

        primary.DemoteToSecondary(secondaryID);
        secondary.PromoteToPrimary();
        Assert.False(primary.GetConfig().MachineServerRow.IsPrimary);
        Assert.True(secondary.GetConfig().MachineServerRow.IsPrimary);
        primary.CheckPrimaryServer(secondaryID);
        Assert.Throws<ClusterSyncException>(() => secondary.CheckPrimaryServer(primaryID));
        primary.Connection.Close();
        secondary.Connection.Close();
      }
    }
  }
}
