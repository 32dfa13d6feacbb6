using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Mono.Data.Sqlite;
using Xunit;

namespace Tests
{
  /// <summary>
  /// A server whose FTP site has two authenticators: first a database authenticator over a
  /// SQLite user table (its users log in as dbusers, each in a folder of its own), then a gateway
  /// authenticator to a second site of the same server, "Upstream" (its users log in as gwusers,
  /// whose home is a gateway folder; the folder Mapped below it is moved to the upstream's /sub).
  /// </summary>
  public class AuthenticatorFixture : FtpServerFixture
  {
    public string DatabaseUsersDir;
    [ThreadStatic] private static string pendingDir;

    public AuthenticatorFixture() : base(Sql())
    {
      DatabaseUsersDir = Path.Combine(pendingDir, "ftproot", "db");
      Directory.CreateDirectory(Path.Combine(Root, "remote", "sub"));
      File.WriteAllText(Path.Combine(Root, "remote", "r.txt"), "remote file");
      File.WriteAllText(Path.Combine(Root, "remote", "sub", "s.txt"), "sub file");
    }

    private static string Sql()
    {
      string dir = Path.Combine(Path.GetTempPath(), "edt-tests-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      string users = Path.Combine(dir, "users.db");
      using (var connection = new SqliteConnection("Data Source=" + users))
      {
        connection.Open();
        using (var command = connection.CreateCommand())
        {
          command.CommandText = "CREATE TABLE users (name TEXT, password TEXT, home TEXT, groups TEXT); INSERT INTO users VALUES ('dbuser', 'dbpass', NULL, 'Users')";
          command.ExecuteNonQuery();
        }
      }
      pendingDir = dir;
      int upstreamPort = ServerTests.FreePort();
      string upstream = string.Format("&lt;SecureFTPConnection&gt;&lt;ServerAddress&gt;127.0.0.1&lt;/ServerAddress&gt;&lt;ServerPort&gt;{0}&lt;/ServerPort&gt;&lt;/SecureFTPConnection&gt;", upstreamPort);
      return string.Format(@"
INSERT INTO [Site] (SiteID, Name, Enabled, System, PortFTP, PortFTPSImplicit, PortSFTP, PortHTTP, PortHTTPS, FTPEnabled, FTPSEnabled, FTPSImplicitEnabled, FTPSVerifyClient, SFTPEnabled, SCPEnabled, HTTPEnabled, HTTPSEnabled,
  WelcomeMessage, MaxLoginAttempts, TimeoutLogin, TimeoutIdle, TimeoutStalled, TimeoutPassiveWait, PASVPortMin, PASVPortMax, DefaultCulture, ListingFormatID, DefaultHomeDirID, DefaultWindowsUserEnabled, HomeDirIsRoot,
  AutoBanTriggerCount, AutoBanTriggerPeriod, AutoBanDuration, CreatedTime, ModifiedTime)
  SELECT '{0}012', 'Upstream', 1, 0, {2}, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 'Upstream', 3, 60000, 600000, 60000, 60000, PASVPortMin + 40, PASVPortMax + 40,
  'en', 'UNIX', DefaultHomeDirID, 0, 1, 10, 60000, 600000, '2026-01-01', '2026-01-01' FROM [Site] WHERE Name = 'Default Site';
INSERT INTO [ServerSite] (ServerID, SiteID, CreatedTime, ModifiedTime) SELECT ServerID, '{0}012', '2026-01-01', '2026-01-01' FROM [ServerSite] LIMIT 1;
INSERT INTO [User] (UserID, UserName, AuthenticationTypeID, AuthorizationTypeID, Enabled, System, PasswordHash, CreatedTime, ModifiedTime) VALUES
  ('{0}698', 'remote', 'SERVER', 'SERVER', 1, 0, '{3}', '2026-01-01', '2026-01-01'),
  ('{0}699', 'dbusers', 'SERVER', 'SERVER', 1, 0, NULL, '2026-01-01', '2026-01-01'),
  ('{0}697', 'gwusers', 'SERVER', 'SERVER', 1, 0, NULL, '2026-01-01', '2026-01-01');
INSERT INTO [Node] (NodeID, ParentNodeID, Name, NodeTypeID, OwnerID, GroupID, Permissions, Configuration, Hidden, System, CreatedTime, ModifiedTime) VALUES
  ('{0}198', '{0}101', 'remote', '{0}202', '{0}698', '{0}301', '700', 'ftproot/remote', 0, 0, '2026-01-01', '2026-01-01'),
  ('{0}199', '{0}101', 'db', '{0}202', '{0}699', '{0}301', '700', '{4}/ftproot/db/%UserName%?%AutoCreate%', 0, 0, '2026-01-01', '2026-01-01'),
  ('{0}197', NULL, 'Gateway', '{0}224', '{0}697', '{0}301', '700', '<GatewayDataSet><Node><UseSpecifiedConnection>false</UseSpecifiedConnection></Node></GatewayDataSet>', 0, 0, '2026-01-01', '2026-01-01'),
  ('{0}196', '{0}197', 'Mapped', '{0}224', '{0}697', '{0}301', '700', '<GatewayDataSet><Node><MapToSpecificDir>true</MapToSpecificDir><SpecifiedDir>/sub</SpecifiedDir></Node></GatewayDataSet>', 0, 0, '2026-01-01', '2026-01-01');
INSERT INTO [SiteUser] (SiteID, UserID, NodeID, Enabled, CreatedTime, ModifiedTime) VALUES
  ('{0}012', '{0}698', '{0}198', 1, '2026-01-01', '2026-01-01'),
  ('{0}011', '{0}699', '{0}199', 1, '2026-01-01', '2026-01-01'),
  ('{0}011', '{0}697', '{0}197', 1, '2026-01-01', '2026-01-01');
INSERT INTO [Authenticator] (SiteID, PlugInID, UserID, Configuration, Enabled, Precedence) VALUES
  ('{0}011', '{0}521', '{0}699', 'Data Source={1}-&&-SELECT password, home, groups FROM users WHERE name=''%UserName%''-&&-0-&&-System.Data.SQLite', 1, 1),
  ('{0}011', '{0}522', '{0}697', '<GatewayDataSet><Authenticator><Name>Upstream</Name><Connection>{5}</Connection><Order>1</Order></Authenticator></GatewayDataSet>', 1, 2);
", "a3b2c1d0-0000-4000-8000-000000000", users, upstreamPort, Hash("a3b2c1d0-0000-4000-8000-000000000698", "remotepw"),
        dir.Replace('\\', '/'), upstream);
    }

    /// <summary>
    /// A password hash as the server keeps it: upper-case hex MD5 of the user ID and password.
    /// </summary>
    public static string Hash(string userID, string password)
    {
      using (MD5 md5 = MD5.Create())
        return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(userID + password))).Replace("-", "");
    }
  }

  /// <summary>
  /// Authenticators: users the site does not hold, logged in through its authenticators on the running
  /// server.
  /// </summary>
  public class AuthenticatorTests : IClassFixture<AuthenticatorFixture>
  {
    private AuthenticatorFixture server;

    public AuthenticatorTests(AuthenticatorFixture server)
    {
      this.server = server;
    }

    [Fact]
    public void DatabaseUserLogsInToAFolderOfItsOwn()
    {
      using (FtpTestClient ftp = server.Connect())
      {
        Assert.Equal(530, ftp.Login("dbuser", "wrong"));
        Assert.Equal(230, ftp.Login("dbuser", "dbpass"));
        Assert.Equal(226, FtpTestClient.Code(ftp.Store("STOR d.txt", Encoding.ASCII.GetBytes("db"))));
      }
      Assert.Equal("db", File.ReadAllText(Path.Combine(server.DatabaseUsersDir, "dbuser", "d.txt")));
    }

    [Fact]
    public void GatewayUserListsAndDownloadsTheOtherServersFiles()
    {
      using (FtpTestClient ftp = server.Connect())
      {
        Assert.Equal(530, ftp.Login("remote", "wrong"));
        Assert.Equal(230, ftp.Login("remote", "remotepw"));
        string reply;
        string listing = Encoding.ASCII.GetString(ftp.Retrieve("NLST", out reply));
        Assert.Equal(226, FtpTestClient.Code(reply));
        Assert.Contains("r.txt", listing);
        Assert.Equal("remote file", Encoding.ASCII.GetString(ftp.Retrieve("RETR r.txt", out reply)));
        Assert.Equal(226, FtpTestClient.Code(ftp.Store("STOR sub/u.txt", Encoding.ASCII.GetBytes("up"))));
      }
      Assert.Equal("up", File.ReadAllText(Path.Combine(server.Root, "remote", "sub", "u.txt")));
    }

    [Fact]
    public void GatewayListingWithAPatternListsOnlyTheMatchingFiles()
    {
      using (FtpTestClient ftp = server.Connect())
      {
        Assert.Equal(230, ftp.Login("remote", "remotepw"));
        string reply;
        string listing = Encoding.ASCII.GetString(ftp.Retrieve("NLST *.txt", out reply));
        Assert.Equal(226, FtpTestClient.Code(reply));
        Assert.Contains("r.txt", listing);
        Assert.DoesNotContain("sub", listing);
      }
    }

    [Fact]
    public void SiteUsersComeFirstThenTheAuthenticatorsInTheirOrder()
    {
      // test is the site's own; the gateway, which takes every name, would refuse it
      using (FtpTestClient ftp = server.Connect())
        Assert.Equal(230, ftp.Login());
      // the database authenticator comes before the gateway, which does not know dbuser
      using (FtpTestClient ftp = server.Connect())
        Assert.Equal(230, ftp.Login("dbuser", "dbpass"));
      // remote is a user of the other site only: offered to the authenticators
      using (FtpTestClient ftp = server.Connect())
        Assert.Equal(230, ftp.Login("remote", "remotepw"));
      using (FtpTestClient ftp = server.Connect())
        Assert.Equal(530, ftp.Login("nobody", "x"));
    }

    [Fact]
    public void GatewayFolderMappedToADirectoryListsItAndTheLoginDirectoryStays()
    {
      using (FtpTestClient ftp = server.Connect())
      {
        Assert.Equal(230, ftp.Login("remote", "remotepw"));
        string reply;
        Assert.Contains("s.txt", Encoding.ASCII.GetString(ftp.Retrieve("NLST Mapped", out reply)));
        Assert.Equal("sub file", Encoding.ASCII.GetString(ftp.Retrieve("RETR Mapped/s.txt", out reply)));
        string listing = Encoding.ASCII.GetString(ftp.Retrieve("NLST", out reply));
        Assert.Contains("r.txt", listing);
        Assert.DoesNotContain("s.txt", listing);
      }
    }
  }
}
