using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Diagnostics;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Net.FtpServer.Admin;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.Ssh.Tallelio.PKI;
using EnterpriseDT.Util.Json;
using Xunit;

namespace Tests
{
  /// <summary>
  /// The console server with FTP on its admin site (as the setup wizard sets the admin port) and
  /// a Default Site that bans an address after two failed logins; its audit trigger is on.
  /// </summary>
  public class AdminServerFixture : FtpServerFixture
  {
    public static readonly Guid AdminSite = new Guid("a3b2c1d0-0000-4000-8000-000000000010");
    public static readonly Guid DefaultSite = new Guid("a3b2c1d0-0000-4000-8000-000000000011");
    public int AdminPort, AdminSftpPort, SftpPort, HttpPort;

    public AdminServerFixture() : this(ServerTests.FreePort(), ServerTests.FreePort(), ServerTests.FreePort(), ServerTests.FreePort()) { }

    private AdminServerFixture(int admin, int adminSftp, int sftp, int http)
      : base(string.Format("UPDATE [Site] SET FTPEnabled=1, PortFTP={0}, PortSFTP={1} WHERE SiteID='{4}';" +
          "UPDATE [Site] SET AutoBanTriggerCount=2, PortSFTP={2}, PortHTTP={3} WHERE SiteID='{5}';" +
          "UPDATE [PlugIn] SET Configuration='<TriggerDataSet><AuditConfig><AuditConfigID>0</AuditConfigID><Enabled>true</Enabled></AuditConfig></TriggerDataSet>' WHERE Name='AuditTrigger';", admin, adminSftp, sftp, http, AdminSite, DefaultSite))
    {
      AdminPort = admin;
      AdminSftpPort = adminSftp;
      SftpPort = sftp;
      HttpPort = http;
    }

    public string ConfigPath
    {
      get { return Path.Combine(Path.GetDirectoryName(Root), "config.db"); }
    }

    /// <summary>
    /// The client library's admin connection, as the manager opens it.
    /// </summary>
    public SecureFTPConnection ConnectAdmin()
    {
      var ftp = new SecureFTPConnection();
      ftp.ServerAddress = "127.0.0.1";
      ftp.ServerPort = AdminPort;
      ftp.UserName = "admin";
      ftp.Password = "admin";
      ftp.Connect();
      return ftp;
    }
  }

  /// <summary>
  /// The admin API through the running server: called as the manager calls it (SOAP64 over the
  /// client library's InvokeAdminCommand), with the protocols, permissions and IP filter rules it
  /// rests on.
  /// </summary>
  public class AdminApiTests : IClassFixture<AdminServerFixture>
  {
    private AdminServerFixture server;

    public AdminApiTests(AdminServerFixture server)
    {
      this.server = server;
    }

    private static object Call(SecureFTPConnection ftp, string method, params object[] args)
    {
      return RemoteMethodInvoker.InvokeBySOAP(ftp, typeof(IRemoteAccess), "Admin API", method, args);
    }

    private static bool IsListening(int port)
    {
      try
      {
        using (new TcpClient("127.0.0.1", port))
          return true;
      }
      catch (SocketException)
      {
        return false;
      }
    }

    private static string Hash(Guid userId, string password)
    {
      return string.Concat(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(userId + password)).Select(b => b.ToString("X2")));
    }

    /// <summary>
    /// A JSON-RPC call posted as admin to the Default Site's /Command; the answer's text.
    /// </summary>
    private string JsonRpc(string call)
    {
      var request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + server.HttpPort + "/Command");
      request.Method = "POST";
      request.ContentType = "application/json";
      request.Credentials = new NetworkCredential("admin", "admin");
      byte[] body = Encoding.UTF8.GetBytes(call);
      using (Stream stream = request.GetRequestStream())
        stream.Write(body, 0, body.Length);
      using (var response = new StreamReader(request.GetResponse().GetResponseStream()))
        return response.ReadToEnd();
    }

    [Fact]
    public void ConfigurationComesBackAndASavedUserLogsInAndIsInTheDatabase()
    {
      using (SecureFTPConnection ftp = server.ConnectAdmin())
      {
        var config = (ConfigDataSet)Call(ftp, "GetConfigDataSet");
        Assert.NotNull(config.User.Select("UserName='test'").FirstOrDefault());
        config.AcceptChanges();
        ConfigDataSet.UserRow user = config.User.NewUserRow();
        user.UserID = Guid.NewGuid();
        user.UserName = "carol";
        user.AuthenticationTypeID = user.AuthorizationTypeID = "SERVER";
        user.Enabled = true;
        user.PasswordHash = Hash(user.UserID, "secret");
        user.CreatedTime = user.ModifiedTime = DateTime.Now;
        config.User.AddUserRow(user);
        config.Membership.AddMembershipRow(user, config.Group.FindByGroupID(SystemGuids.UsersGroup), DateTime.Now, DateTime.Now, null);
        config.SiteUser.AddSiteUserRow(config.Site.FindBySiteID(AdminServerFixture.DefaultSite), user, DateTime.Now, DateTime.Now,
          config.Node.Select("Name='Home'").Cast<ConfigDataSet.NodeRow>().First());
        Call(ftp, "SaveConfigDataSet", config.GetChanges());
      }
      using (FtpTestClient client = server.Connect())
        Assert.Equal(230, client.Login("carol", "secret"));
      ConfigDataSet stored = new ClusterHost(server.ConfigPath, null).Load();
      Assert.Single(stored.User.Select("UserName='carol'"));
    }

    [Fact]
    public void ALiveSessionIsListedAndKilled()
    {
      using (SecureFTPConnection ftp = server.ConnectAdmin())
      using (FtpTestClient client = server.Connect())
      {
        Assert.Equal(230, client.Login());
        SessionInfo session = ((SessionInfo[])Call(ftp, "GetAllActiveSessions")).Single(s => s.UserName == "test");
        Assert.Equal(AdminServerFixture.DefaultSite, session.SiteID);
        Assert.Equal("FTP", session.Protocol);
        Assert.False(session.IsAdminConnection);
        Assert.True(session.LoginTime >= session.ConnectTime);
        Assert.True(((SessionInfo[])Call(ftp, "GetActiveSessions", AdminServerFixture.AdminSite)).Single().IsAdminConnection);
        Call(ftp, "KillSession", session.SiteID, session.SessionID);
        Assert.Null(client.ReadReply());
        Assert.DoesNotContain((SessionInfo[])Call(ftp, "GetActiveSessions", session.SiteID), s => s.SessionID == session.SessionID);
      }
    }

    [Fact]
    public void ASiteIsStoppedAndStarted()
    {
      using (SecureFTPConnection ftp = server.ConnectAdmin())
      {
        Assert.True((bool)Call(ftp, "AreSitesRunning"));
        Call(ftp, "StopSite", AdminServerFixture.DefaultSite);
        try
        {
          Assert.False(IsListening(server.Port));
          Assert.False((bool)Call(ftp, "AreSitesRunning"));
        }
        finally
        {
          Call(ftp, "StartSite", AdminServerFixture.DefaultSite);
        }
        Assert.True(IsListening(server.Port));
        Assert.True((bool)Call(ftp, "AreSitesRunning"));
      }
    }

    [Fact]
    public void AGeneratedHostKeyAndCertificateAreTheSitesFromThenOn()
    {
      using (SecureFTPConnection ftp = server.ConnectAdmin())
      {
        var key = (byte[])Call(ftp, "GenerateSSHKeyPairRSA", AdminServerFixture.DefaultSite, 1024);
        byte[] blob = Convert.FromBase64String(new KeyPairLoader().GetKeyPair(key, SecretProvider.Instance.GetPassword()).PublicKey.FormatBase64EncodedPublicKeyBody());
        string fingerprint = "SHA256:" + Convert.ToBase64String(SHA256.Create().ComputeHash(blob)).TrimEnd('=');
        var info = new ProcessStartInfo("ssh", "-v -o BatchMode=yes -o StrictHostKeyChecking=no -o UserKnownHostsFile=/dev/null " +
          "-o KexAlgorithms=+diffie-hellman-group14-sha1 -o HostKeyAlgorithms=ssh-rsa -o Ciphers=+aes128-cbc -p " + server.SftpPort + " test@127.0.0.1 true")
        {
          UseShellExecute = false,
          RedirectStandardError = true,
          RedirectStandardOutput = true
        };
        using (Process ssh = Process.Start(info))
        {
          string log = ssh.StandardError.ReadToEnd();
          ssh.WaitForExit();
          Assert.Contains("Server host key: ssh-rsa " + fingerprint, log);
        }

        var subject = new CertificateInfo
        {
          CommonName = "admin-api-test", Organization = "O", OrganizationalUnit = "OU", Street = "S", Locality = "L", State = "ST", Country = "AU",
          NotBefore = DateTime.Now.AddDays(-1), NotAfter = DateTime.Now.AddYears(1), KeySize = 1024
        };
        Assert.NotEmpty((byte[])Call(ftp, "GenerateSSLCertificate", AdminServerFixture.DefaultSite, subject));
        using (var client = new TcpClient("127.0.0.1", server.Port))
        {
          var reader = new StreamReader(client.GetStream());
          while (!reader.ReadLine().StartsWith("220 ")) { }
          byte[] auth = Encoding.ASCII.GetBytes("AUTH TLS\r\n");
          client.GetStream().Write(auth, 0, auth.Length);
          Assert.StartsWith("234 ", reader.ReadLine());
          var tls = new SslStream(client.GetStream(), false, (s, c, chain, errors) => true);
          tls.AuthenticateAsClient("localhost");
          Assert.Contains("CN=admin-api-test", tls.RemoteCertificate.Subject);
        }
      }
    }

    [Fact]
    public void AnAddressBannedAfterFailedLoginsIsRefusedListedAndUnbanned()
    {
      using (SecureFTPConnection ftp = server.ConnectAdmin())
      {
        try
        {
          using (FtpTestClient client = server.Connect())
          {
            Assert.Equal(530, client.Login("test", "wrong"));
            Assert.Equal(421, client.Login("test", "wrong"));
          }
          using (FtpTestClient client = server.Connect())
            Assert.Null(client.Greeting);
          TemporaryBan ban = ((TemporaryBan[])Call(ftp, "GetCurrentAutoBans", AdminServerFixture.DefaultSite)).Single();
          Assert.Equal("127.0.0.1", ban.IPAddress);
          Assert.True(ban.RejectCount >= 1);
          Call(ftp, "UnbanAddress", AdminServerFixture.DefaultSite, ban.IPAddress);
          Assert.Empty((TemporaryBan[])Call(ftp, "GetCurrentAutoBans", AdminServerFixture.DefaultSite));
          using (FtpTestClient client = server.Connect())
            Assert.Equal(230, client.Login());
        }
        finally
        {
          Call(ftp, "UnbanAllAddresses", AdminServerFixture.DefaultSite);
        }
      }
    }

    [Fact]
    public void AnIPFilterRuleSavedThroughTheApiRefusesTheAddress()
    {
      using (SecureFTPConnection ftp = server.ConnectAdmin())
      {
        var config = (ConfigDataSet)Call(ftp, "GetConfigDataSet");
        config.AcceptChanges();
        ConfigDataSet.IPFilterRow filter = config.IPFilter.AddIPFilterRow(Guid.NewGuid(), "No loopback", false, DateTime.Now, DateTime.Now);
        config.IPFilterRule.AddIPFilterRuleRow(Guid.NewGuid(), filter, "127.0", true, DateTime.Now, DateTime.Now);
        config.Site.FindBySiteID(AdminServerFixture.DefaultSite).IPFilterRow = filter;
        Call(ftp, "SaveConfigDataSet", config.GetChanges());
        config.AcceptChanges();
        try
        {
          using (FtpTestClient client = server.Connect())
            Assert.Equal(421, client.Login());
        }
        finally
        {
          config.Site.FindBySiteID(AdminServerFixture.DefaultSite).SetIPFilterIDNull();
          Call(ftp, "SaveConfigDataSet", config.GetChanges());
        }
        using (FtpTestClient client = server.Connect())
          Assert.Equal(230, client.Login());
      }
    }

    [Fact]
    public void TheApiAnswersInPlainTextAndJsonRpcWithTextArguments()
    {
      using (var client = new FtpTestClient(server.AdminPort))
      {
        Assert.Equal(230, client.Login("admin", "admin"));
        Assert.Equal("200 " + Server.ServerVersion, client.Send("SITE \"Admin API.GetVersionNumber\""));
        string sessions = client.Send("SITE GetActiveSessions " + AdminServerFixture.AdminSite);
        Assert.StartsWith("200-[", sessions);
        Assert.Matches("\"IsAdminConnection\": true,?\n", sessions);
        Assert.EndsWith("\n200 ]", sessions);
        Assert.Matches("\"Description\": null,?\n", client.Send("SITE GetConfigDataSet"));
        Assert.Equal(501, FtpTestClient.Code(client.Send("SITE KillSession " + AdminServerFixture.AdminSite + " nonumber")));
      }
      Assert.DoesNotContain("error", JsonRpc("{\"jsonrpc\":\"2.0\",\"method\":\"UnbanAllAddresses\",\"params\":[\"" + AdminServerFixture.DefaultSite + "\"],\"id\":1}"));
    }

    [Fact]
    public void JsonRpcGivesADataSetAsThePlainTextRouteGivesIt()
    {
      string plain;
      using (var client = new FtpTestClient(server.AdminPort))
      {
        Assert.Equal(230, client.Login("admin", "admin"));
        plain = Regex.Replace(client.Send("SITE GetConfigDataSet"), "^200[- ]", "", RegexOptions.Multiline);
      }
      var reply = (JsonObject)JsonSerializer.DeserializeObject(JsonRpc("{\"method\":\"GetConfigDataSet\",\"params\":[],\"id\":1}"));
      Assert.Equal(JsonSerializer.SerializeObject(JsonSerializer.DeserializeObject(plain)), JsonSerializer.SerializeObject(reply["result"]));
    }

    [Fact]
    public void AServerErrorReachesTheCallerAndAFailedSaveChangesNothing()
    {
      using (SecureFTPConnection ftp = server.ConnectAdmin())
      {
        var error = Assert.Throws<ServerException>(() => Call(ftp, "KillSession", AdminServerFixture.DefaultSite, -1));
        Assert.Contains("No session -1", error.Message);
        for (int i = 0; i < 2; i++)
        {
          var config = (ConfigDataSet)Call(ftp, "GetConfigDataSet");
          config.AcceptChanges();
          config.EnforceConstraints = false;
          config.Site.FindBySiteID(AdminServerFixture.DefaultSite).WelcomeMessage = "Changed";
          config.Site.FindBySiteID(AdminServerFixture.DefaultSite).ListingFormatID = "NO SUCH FORMAT";
          Assert.Throws<ConstraintException>(() => Call(ftp, "SaveConfigDataSet", config.GetChanges()));
        }
        Assert.Equal("Welcome", ((ConfigDataSet)Call(ftp, "GetConfigDataSet")).Site.FindBySiteID(AdminServerFixture.DefaultSite).WelcomeMessage);
      }
    }

    /// <summary>
    /// Runs admin API commands over SFTP (the exec-command extended request) on a site's SFTP
    /// port with Debian's paramiko, and returns each command's result or error.
    /// </summary>
    private static string CallOverSftp(int port, string user, string password, params string[] commands)
    {
      const string script = "import sys, paramiko\n" +
        "t = paramiko.Transport(('127.0.0.1', int(sys.argv[1])))\n" +
        "o = t.get_security_options(); o.kex = ['diffie-hellman-group14-sha1']; o.ciphers = ['aes128-cbc']; o.key_types = ['ssh-rsa']\n" +
        "t.connect(username=sys.argv[2], password=sys.argv[3])\n" +
        "s = paramiko.SFTPClient.from_transport(t)\n" +
        "for c in sys.argv[4:]:\n" +
        "  try: print(s._request(paramiko.sftp.CMD_EXTENDED, 'exec-command@sftpvendor.example', c)[1].get_string().decode())\n" +
        "  except IOError as e: print(e)\n";
      var info = new ProcessStartInfo("/usr/bin/python3", "-c \"" + script + "\" " + port + " " + user + " " + password + " " +
        string.Join(" ", commands.Select(c => "'" + c + "'")))
      {
        UseShellExecute = false,
        RedirectStandardOutput = true,
        RedirectStandardError = true
      };
      using (Process python = Process.Start(info))
      {
        string output = python.StandardOutput.ReadToEnd() + python.StandardError.ReadToEnd();
        python.WaitForExit();
        return output;
      }
    }

    [Fact]
    public void TheApiAnswersOverTheAdminSitesSftpPort()
    {
      string output = CallOverSftp(server.AdminSftpPort, "admin", "admin", "AreSitesRunning", "GetActiveSessions " + AdminServerFixture.AdminSite);
      Assert.StartsWith("True\n[", output);
      Assert.Contains("\"Protocol\": \"SFTP\"", output);
      Assert.Contains("User test does not have permission for plug-in Admin API", CallOverSftp(server.SftpPort, "test", "test", "AreSitesRunning"));
    }

    [Fact]
    public void OnlyAdminsMayCallTheApi()
    {
      using (FtpTestClient client = server.Connect())
      {
        Assert.Equal(230, client.Login());
        Assert.Equal("550 SITE: Operation not permitted", client.Send("SITE \"Admin API.AreSitesRunning\""));
        Assert.Equal("550 SITE: Operation not permitted", client.Send("SITE StopSites"));
      }
      Assert.True(IsListening(server.Port));
    }
  }

  /// <summary>
  /// The IP filter's rules as the manager sets them: full and partial masks, an empty mask for
  /// all addresses, deny over allow or allow over deny, and loopback always allowed on the
  /// admin site.
  /// </summary>
  public class IPFilterRuleTests
  {
    private static ConfigDataSet.SiteRow SiteWithRules(bool denyOverAllow, bool system, params string[] rules)
    {
      ConfigDataSet config = new ClusterHost(TestSupport.CreateConfig(File.ReadAllText(Path.Combine(TestSupport.RepoRoot, "config", "config.sql"))), null).Load();
      ConfigDataSet.IPFilterRow filter = config.IPFilter.AddIPFilterRow(Guid.NewGuid(), "Rules", denyOverAllow, DateTime.Now, DateTime.Now);
      foreach (string rule in rules)
        config.IPFilterRule.AddIPFilterRuleRow(Guid.NewGuid(), filter, rule.Substring(1), rule[0] == '-', DateTime.Now, DateTime.Now);
      ConfigDataSet.SiteRow site = config.Site.Cast<ConfigDataSet.SiteRow>().First(s => s.System == system);
      site.IPFilterRow = filter;
      return site;
    }

    private static IPFilterAction Action(ConfigDataSet.SiteRow site, string address)
    {
      return new SiteIPFilter(site).GetFilterAction(IPAddress.Parse(address), null);
    }

    [Fact]
    public void DenyOverAllowAllowsOnlyWhatAnAllowRuleMatchesAndNoDenyRuleDoes()
    {
      ConfigDataSet.SiteRow site = SiteWithRules(true, false, "+10.1", "-10.1.2.3");
      Assert.Equal(IPFilterAction.Allow, Action(site, "10.1.9.9"));
      Assert.Equal(IPFilterAction.Deny, Action(site, "10.1.2.3"));
      Assert.Equal(IPFilterAction.Deny, Action(site, "10.10.0.1"));
      Assert.Equal(IPFilterAction.Deny, Action(site, "192.168.0.1"));
    }

    [Fact]
    public void AllowOverDenyDeniesOnlyWhatADenyRuleMatchesAndNoAllowRuleDoes()
    {
      ConfigDataSet.SiteRow site = SiteWithRules(false, false, "-", "+192.168.1.20");
      Assert.Equal(IPFilterAction.Allow, Action(site, "192.168.1.20"));
      Assert.Equal(IPFilterAction.Deny, Action(site, "192.168.1.21"));
      Assert.Equal(IPFilterAction.Allow, Action(SiteWithRules(false, false, "-10."), "11.0.0.1"));
    }

    [Fact]
    public void TheAdminSiteAllowsLoopbackWhateverItsRules()
    {
      Assert.Equal(IPFilterAction.Allow, Action(SiteWithRules(true, true, "-"), "127.0.0.1"));
      Assert.Equal(IPFilterAction.Deny, Action(SiteWithRules(true, true, "-"), "10.0.0.1"));
      Assert.Equal(IPFilterAction.Deny, Action(SiteWithRules(true, false, "-"), "127.0.0.1"));
    }
  }
}
