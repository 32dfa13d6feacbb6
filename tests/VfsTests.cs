using System;
using System.IO;
using System.Linq;
using System.Net;
using VirtualFiles;
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Util.Debug;
using FtpServer.FolderAdmin;
using FtpSessions;
using Xunit;

namespace Tests
{
  /// <summary>
  /// The sessions, virtual file system and user manager of a server started (without listeners)
  /// from the shipped configuration, its Home folder mapped to a temporary folder.
  /// </summary>
  public class VfsTests : IDisposable
  {
    private readonly string root;
    private readonly Server server;
    private readonly Site site;

    public VfsTests()
    {
      root = Path.Combine(Path.GetTempPath(), "edt-vfs-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(Path.Combine(root, "test"));
      Directory.CreateDirectory(Path.Combine(root, "other"));
      File.WriteAllText(Path.Combine(root, "readme.txt"), "shared");
      File.WriteAllText(Path.Combine(root, "other", "secret.txt"), "secret");
      string sql = File.ReadAllText(Path.Combine(TestSupport.RepoRoot, "config", "config.sql")) +
        string.Format("UPDATE [Node] SET Configuration='{0}' WHERE Name='Home';", root) +
        string.Format("UPDATE [Node] SET Configuration='{0}' WHERE Name='test';", Path.Combine(root, "test")) +
        // a second user whose home folder only its owner may enter
        "INSERT INTO [User] ([UserID], [UserName], [AuthenticationTypeID], [Enabled], [PasswordHash]) " +
        "VALUES ('a3b2c1d0-0000-4000-8000-000000000603', 'other', 'SERVER', 1, '');" +
        "INSERT INTO [Node] ([NodeID], [ParentNodeID], [Name], [NodeTypeID], [OwnerID], [GroupID], [Permissions], [Configuration], [CreatedTime], [ModifiedTime]) " +
        string.Format("VALUES ('a3b2c1d0-0000-4000-8000-000000000103', 'a3b2c1d0-0000-4000-8000-000000000101', 'other', " +
          "'a3b2c1d0-0000-4000-8000-000000000202', 'a3b2c1d0-0000-4000-8000-000000000603', 'a3b2c1d0-0000-4000-8000-000000000301', '700', '{0}', '2026-01-01', '2026-01-01');",
          Path.Combine(root, "other")) +
        // a folder that shows one file of Home (the file adapter)
        "INSERT INTO [PlugIn] ([PlugInID], [PlugInTypeID], [Name], [ClassName], [System], [CreatedTime], [ModifiedTime]) " +
        "VALUES ('a3b2c1d0-0000-4000-8000-000000000590', 'FileSystem', 'Windows file', 'EnterpriseDT.Net.FtpServer.FileSystem.Windows.FileAdapter', 1, '2026-01-01', '2026-01-01');" +
        "INSERT INTO [NodeType] ([NodeTypeID], [PlugInID], [Name]) VALUES ('a3b2c1d0-0000-4000-8000-000000000290', 'a3b2c1d0-0000-4000-8000-000000000590', 'Windows file');" +
        "INSERT INTO [Node] ([NodeID], [ParentNodeID], [Name], [NodeTypeID], [OwnerID], [GroupID], [Permissions], [Configuration], [CreatedTime], [ModifiedTime]) " +
        string.Format("VALUES ('a3b2c1d0-0000-4000-8000-000000000190', NULL, 'One', 'a3b2c1d0-0000-4000-8000-000000000290', " +
          "'a3b2c1d0-0000-4000-8000-000000000601', 'a3b2c1d0-0000-4000-8000-000000000301', '755', '{0}', '2026-01-01', '2026-01-01');",
          Path.Combine(root, "readme.txt"));
      server = new Server(TestSupport.CreateConfig(sql));
      server.Start(false);
      site = server.GetSites().First(s => s.Name == "Default Site");
    }

    public void Dispose()
    {
      server.Stop();
      Directory.Delete(root, true);
    }

    private ServerSession Session()
    {
      var endPoint = new IPEndPoint(IPAddress.Loopback, 2121);
      return new ServerSession(site, endPoint, endPoint, new LogTag("test"));
    }

    private ServerSession LogIn(string userName, string password)
    {
      ServerSession session = Session();
      session.UserName = userName;
      session.User = site.UserManager.GetUser(site, session, userName);
      session.Authenticate(password);
      return session;
    }

    [Fact]
    public void UsersLogInWithTheirOwnPasswordOnly()
    {
      ServerSession session = Session();
      session.User = site.UserManager.GetUser(site, session, "test");
      Assert.Throws<ServerException>(() => session.Authenticate("wrong"));
      session.Authenticate("test");
      Assert.Equal("test", session.Password);

      Assert.Null(site.UserManager.GetUser(site, session, "nobody"));
      Assert.Throws<ServerException>(() => Session().Authenticate("test"));
    }

    [Fact]
    public void UsersAreRefusedWhereTheyAreDisabledOrExpiredOrNotAssigned()
    {
      ServerSession session = Session();
      var test = site.UserManager.GetUser(site, session, "test");
      Assert.True(test.Enabled && test.IsAvailableToSite(site) && !site.UserManager.IsExpired(test));

      // other has no SiteUser row; admin's row on the admin site is disabled here
      Assert.False(site.UserManager.GetUser(site, session, "other").IsAvailableToSite(site));
      Site adminSite = server.GetSites().First(s => s.IsSystemSite);
      server.Config.SiteUser.FindBySiteIDUserID(adminSite.SiteID, site.UserManager.GetUser(site, session, "admin").UserID).Enabled = false;
      Assert.False(site.UserManager.GetUser(site, session, "admin").IsAvailableToSite(adminSite));

      test.UserRow.Enabled = false;
      test.UserRow.ExpiryDate = DateTime.Now.AddDays(-1);
      Assert.False(test.Enabled);
      Assert.True(site.UserManager.IsExpired(test));
    }

    [Fact]
    public void PathsResolveFromTheHomeFolderAndStayBelowTheRoot()
    {
      ServerSession session = LogIn("test", "test");
      Assert.Equal("/Home/test", session.GetWorkingDirectory());
      Assert.Equal(Path.Combine(root, "test"), session.ExtHomePath);

      Directory.CreateDirectory(Path.Combine(root, "test", "sub"));
      session.ChangeWorkingDirectory("sub");
      Assert.Equal("/Home/test/sub", session.GetWorkingDirectory());
      Assert.Equal("/Home/test/sub/a.txt", session.GetVirtualFile("a.txt").FullPath);
      Assert.Equal("/Home", session.GetVirtualFile("../..").FullPath);
      Assert.Equal("/", session.GetVirtualFile("/../../..").FullPath);
      Assert.Equal("/Home/readme.txt", session.GetVirtualFile("/Home/./test/../readme.txt").FullPath);
      Assert.Throws<VirtualDirectoryNotFoundException>(() => session.ChangeWorkingDirectory("missing"));
      Assert.Equal("/Home/test/sub", session.GetWorkingDirectory());

      // With the home folder as the root the user sees, paths cannot climb out of it
      site.SiteRow.HomeDirIsRoot = true;
      Assert.Equal("/sub", session.GetWorkingDirectory());
      Assert.Equal("/Home/test", session.GetVirtualFile("/../..").FullPath);
      Assert.Equal("/Home/test/x", session.GetVirtualFile("/x").FullPath);
    }

    [Fact]
    public void AFileFolderListsAndServesItsOneFile()
    {
      ServerSession session = LogIn("test", "test");
      VirtualFile folder = session.GetVirtualFile("/One");
      Assert.Equal(new[] { "readme.txt" }, folder.GetFileInfos(session, null).Select(info => info.Name).ToArray());
      using (var reader = new StreamReader(session.GetVirtualFile("/One/readme.txt").GetReadStream(session)))
        Assert.Equal("shared", reader.ReadToEnd());
    }

    [Fact]
    public void AFolderPathWithTheUserNameAndAutoCreateMakesEachUsersFolder()
    {
      server.Config.Node.FindByNodeID(new Guid("a3b2c1d0-0000-4000-8000-000000000102")).Configuration =
        Path.Combine(root, "users", "%UserName%-%SiteID%") + "?%AutoCreate%";
      ServerSession session = LogIn("test", "test");
      string local = Path.Combine(root, "users", "test-" + site.SiteID);
      Assert.Equal(local, session.HomeDirectory.GetRealPath(session));
      Assert.True(Directory.Exists(local));
      Assert.True(session.HomeDirectory.DirectoryExists(session));
    }

    [Fact]
    public void WritesInTheHomeFolderStopAtTheStorageQuota()
    {
      File.WriteAllBytes(Path.Combine(root, "test", "old.bin"), new byte[6]);
      ServerSession session = LogIn("test", "test");
      session.User.UserRow.QuotaStorage = 10;
      Assert.Equal(6, session.CurrentDiskUsage());

      using (Stream stream = session.GetVirtualFile("a.bin").Open(session, VirtualFileMode.Create))
      {
        stream.Write(new byte[4], 0, 4);
        var e = Assert.Throws<QuotaException>(() => stream.Write(new byte[3], 0, 3));
        Assert.Equal(3, e.QuotaExcess);
      }
      Assert.Equal(4, new FileInfo(Path.Combine(root, "test", "a.bin")).Length);

      // a replaced file stops counting, and so does a deleted one
      using (Stream stream = session.GetVirtualFile("old.bin").Open(session, VirtualFileMode.Create))
        stream.Write(new byte[5], 0, 5);
      Assert.Equal(9, session.CurrentDiskUsage());
      session.ChangeQuota(-session.GetVirtualFile("a.bin").Length(session));
      session.GetVirtualFile("a.bin").DeleteFile(session);
      Assert.Equal(5, session.CurrentDiskUsage());

      // outside the home folder the quota does not apply
      Assert.False(session.IsDataFolder(session.GetVirtualFile("/Home/readme.txt")));
    }

    [Fact]
    public void FoldersAddedByTheAdministratorServeTheirLocalFolderWithTheirPermissions()
    {
      var folders = new FolderAdministrator(server, LogIn("admin", "admin"));
      string pub = Path.Combine(root, "pub");
      folders.AddFolder(FolderType.WindowsFolder, "Pub", pub, "admin", "Users", true);
      Assert.True(Directory.Exists(pub));

      // new folders are 770: the Users group may write; chmod takes others' rights away
      ServerSession session = LogIn("test", "test");
      using (Stream stream = session.GetVirtualFile("/Pub/up.txt").GetWriteStream(session, VirtualFileMode.Create))
        stream.WriteByte(1);
      Assert.True(File.Exists(Path.Combine(pub, "up.txt")));
      folders.SetFolderPermissions("/Pub", "u=rwx,g=r");
      Assert.Throws<VirtualFilePermissionException>(() => session.GetVirtualFile("/Pub/up.txt").DeleteFile(session));

      var e = Assert.Throws<EnterpriseDT.Net.FtpServer.Config.ConfigException>(() => folders.DeleteFolder("/Home/test"));
      Assert.Contains("user home", e.Message);
      folders.DeleteFolder("/Pub");
      Assert.False(session.GetVirtualFile("/Pub").IsVirtualFolder());
    }

    [Fact]
    public void FolderPermissionsAllowAndRefuseListingWritingAndDeleting()
    {
      ServerSession session = LogIn("test", "test");

      // the own home folder (700, owner test): files are written, listed, moved and deleted
      VirtualFile file = session.GetVirtualFile("new.txt");
      using (Stream stream = file.GetWriteStream(session, VirtualFileMode.Create))
        stream.Write(new byte[] { 1, 2, 3 }, 0, 3);
      Assert.Equal(3, file.Length(session));
      Assert.Contains(session.GetCurrentWorkingDirectory().GetFileInfos(session, null), info => info.Name == "new.txt");
      file.MoveTo(session, session.GetVirtualFile("renamed.txt"));
      Assert.True(File.Exists(Path.Combine(root, "test", "renamed.txt")));
      session.GetVirtualFile("renamed.txt").DeleteFile(session);
      Assert.False(File.Exists(Path.Combine(root, "test", "renamed.txt")));

      // /Home (755, group Users): listed and read, but nothing written or deleted
      VirtualFile home = session.GetVirtualFile("/Home");
      Assert.Contains(home.GetFileInfos(session, null), info => info.Name == "readme.txt");
      using (var reader = new StreamReader(session.GetVirtualFile("/Home/readme.txt").GetReadStream(session)))
        Assert.Equal("shared", reader.ReadToEnd());
      Assert.Throws<VirtualFilePermissionException>(() => session.GetVirtualFile("/Home/up.txt").GetWriteStream(session, VirtualFileMode.Create));
      Assert.Throws<VirtualFilePermissionException>(() => session.GetVirtualFile("/Home/readme.txt").DeleteFile(session));
      Assert.Throws<VirtualFilePermissionException>(() => session.CreateDirectory("/Home/dir"));
      Assert.False(File.Exists(Path.Combine(root, "up.txt")));

      // another user's home folder (700): not entered, listed or read
      Assert.Throws<VirtualFilePermissionException>(() => session.ChangeWorkingDirectory("/Home/other"));
      Assert.Throws<VirtualFilePermissionException>(() => session.GetVirtualFile("/Home/other").GetFileInfos(session, null));
      Assert.Throws<VirtualFilePermissionException>(() => session.GetVirtualFile("/Home/other/secret.txt").GetReadStream(session));

      // the root is the administrator's: others neither enter nor list it
      Assert.Throws<VirtualFilePermissionException>(() => session.ChangeWorkingDirectory("/"));
      Assert.Throws<VirtualFilePermissionException>(() => session.GetVirtualFile("/").GetFileInfos(session, null));
      ServerSession admin = LogIn("admin", "admin");
      Assert.Equal("/Home", admin.GetWorkingDirectory());
      admin.ChangeWorkingDirectory("/");
      Assert.Contains(admin.GetVirtualFile("/").GetFileInfos(admin, null), info => info.Name == "Home" && info.IsDirectory);
      Assert.True(admin.GetFilePermissions(admin.GetVirtualFile("/Home"))[PermissionBits.FileWrite]);
    }
  }
}

namespace Tests
{
  /// <summary>
  /// The console server from the shipped configuration with more users, all but one refused at
  /// login, each for another reason.
  /// </summary>
  public class FtpUserRulesFixture : FtpServerFixture
  {
    public FtpUserRulesFixture()
      : base(
        "INSERT INTO [User] ([UserID], [UserName], [AuthenticationTypeID], [Enabled], [ExpiryDate], [PasswordHash]) VALUES " +
        "('a3b2c1d0-0000-4000-8000-000000000611', 'disabled', 'SERVER', 0, NULL, '5DFCEF7B4F5CAE9EB9315CB3BDAF68C3')," +
        "('a3b2c1d0-0000-4000-8000-000000000612', 'expired', 'SERVER', 1, '2020-01-01 00:00:00', '6BA084490C1C797AF9F8DD98CFBC7743')," +
        "('a3b2c1d0-0000-4000-8000-000000000613', 'elsewhere', 'SERVER', 1, NULL, '0E58B7D5BF2BD34A76963EB831FDC4EA')," +
        "('a3b2c1d0-0000-4000-8000-000000000614', 'valid', 'SERVER', 1, NULL, '773E5DE77B95F4EE4637521EB2B03821');" +
        "INSERT INTO [SiteUser] ([SiteID], [UserID], [NodeID], [Enabled]) VALUES " +
        "('a3b2c1d0-0000-4000-8000-000000000011', 'a3b2c1d0-0000-4000-8000-000000000611', 'a3b2c1d0-0000-4000-8000-000000000101', 1)," +
        "('a3b2c1d0-0000-4000-8000-000000000011', 'a3b2c1d0-0000-4000-8000-000000000612', 'a3b2c1d0-0000-4000-8000-000000000101', 1)," +
        "('a3b2c1d0-0000-4000-8000-000000000011', 'a3b2c1d0-0000-4000-8000-000000000613', 'a3b2c1d0-0000-4000-8000-000000000101', 0)," +
        "('a3b2c1d0-0000-4000-8000-000000000011', 'a3b2c1d0-0000-4000-8000-000000000614', 'a3b2c1d0-0000-4000-8000-000000000101', 1);")
    {
    }
  }

  /// <summary>
  /// Logins are checked against the site's users.
  /// </summary>
  public class FtpUserRulesTests : IClassFixture<FtpUserRulesFixture>
  {
    private FtpUserRulesFixture server;

    public FtpUserRulesTests(FtpUserRulesFixture server)
    {
      this.server = server;
    }

    [Fact]
    public void OnlyEnabledUnexpiredUsersOfTheSiteLogIn()
    {
      // every added user's password is "pass", hashed with the user's own ID
      foreach (string user in new[] { "disabled", "expired", "elsewhere", "nobody" })
        using (FtpTestClient ftp = server.Connect())
          Assert.Equal(530, ftp.Login(user, "pass"));
      using (FtpTestClient ftp = server.Connect())
        Assert.Equal(230, ftp.Login("valid", "pass"));
      using (FtpTestClient ftp = server.Connect())
      {
        Assert.Equal(230, ftp.Login("admin", "admin"));
        Assert.Equal("257 \"/Home\" is current directory", ftp.Send("PWD"));
      }
    }
  }
}
