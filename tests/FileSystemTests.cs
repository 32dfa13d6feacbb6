using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
  /// <summary>
  /// A server whose configured edition and site let zip files be entered as folders.
  /// </summary>
  public class ArchiveSiteFixture : FtpServerFixture
  {
    public static readonly string Extension = Path.Combine(Path.GetTempPath(), "edt-tests-extension.jss");

    public ArchiveSiteFixture() : base("UPDATE [Version] SET Edition=2; UPDATE [Site] SET ArchiveNavEnabled=1;" +
      "INSERT INTO [PlugIn] (PlugInID, PlugInTypeID, Name, ClassName, System, ConfigurationPath, CreatedTime, ModifiedTime) VALUES " +
      "('a3b2c1d0-0000-4000-8000-000000000901', '1', 'Extension', 'EnterpriseDT.Net.FtpServer.Extensions.Javascript.CustomCommandScript', 0, '" + Extension + "', '2026-01-01', '2026-01-01');")
    {
    }
  }

  /// <summary>
  /// The other file systems, through the running server.
  /// </summary>
  public class FileSystemTests : IClassFixture<ArchiveSiteFixture>
  {
    private ArchiveSiteFixture server;

    public FileSystemTests(ArchiveSiteFixture server)
    {
      this.server = server;
    }

    [Fact]
    public void ZipFileIsBrowsedAndReadAsAFolder()
    {
      using (var zip = new Ionic.Zip.ZipFile())
      {
        zip.AddEntry("inner/a.txt", Encoding.ASCII.GetBytes("zip content"));
        zip.Save(Path.Combine(server.UserDir, "arc.zip"));
      }
      using (FtpTestClient ftp = server.Connect())
      {
        Assert.Equal(230, ftp.Login());
        string reply;
        string listing = Encoding.ASCII.GetString(ftp.Retrieve("LIST arc.zip", out reply));
        Assert.Equal(226, FtpTestClient.Code(reply));
        Assert.Matches(@"^d\S+ .* inner\r?\n?$", listing);
        Assert.Equal("zip content", Encoding.ASCII.GetString(ftp.Retrieve("RETR arc.zip/inner/a.txt", out reply)));
        Assert.Equal(226, FtpTestClient.Code(reply));
        Assert.Equal(250, FtpTestClient.Code(ftp.Send("CWD arc.zip/inner")));
        Assert.Equal(450, FtpTestClient.Code(ftp.Store("STOR b.txt", new byte[1])));
      }
    }

    [Fact]
    public void AdminFolderListsAndServesTheLogFilesExtensionsAndUserList()
    {
      using (FtpTestClient ftp = server.Connect())
      {
        Assert.Equal(230, ftp.Login("admin", "admin"));
        string reply;
        string listing = Encoding.ASCII.GetString(ftp.Retrieve("LIST /Admin/log", out reply));
        Assert.Equal(226, FtpTestClient.Code(reply));
        Assert.Matches(@"(?m)^d\S+ .* Audit\r?$", listing);
        Assert.Matches(@"(?m)^-\S+ .* Diagnostics\.log\r?$", listing);
        Assert.Contains("Realtime.log", listing);
        Assert.Contains("Audit.log", Encoding.ASCII.GetString(ftp.Retrieve("NLST /Admin/log/Audit", out reply)));
        string log = Encoding.UTF8.GetString(ftp.Retrieve("RETR /Admin/log/Diagnostics.log", out reply));
        Assert.Equal(226, FtpTestClient.Code(reply));
        Assert.Contains("Logged in FTP-", log);
        Assert.Equal(550, FtpTestClient.Code(ftp.Send("DELE /Admin/log/Diagnostics.log")));
        File.WriteAllText(ArchiveSiteFixture.Extension, "function hello() { return 1; }");
        Assert.Matches(@"(?m)^-\S+ .* a3b2c1d0-0000-4000-8000-000000000901\r?$", Encoding.ASCII.GetString(ftp.Retrieve("LIST /Admin/extensions", out reply)));
        Assert.Equal(226, FtpTestClient.Code(reply));
        // each user's authentication method by its name
        string list = Encoding.UTF8.GetString(ftp.Retrieve("RETR /Admin/user/listWithPasswords.xml", out reply));
        Assert.Equal(226, FtpTestClient.Code(reply));
        Assert.Matches("<User UserName=\"test\" [^>]*AuthenticationMethod=\"Non-Windows\"", list);
      }
      using (FtpTestClient ftp = server.Connect())
      {
        Assert.Equal(230, ftp.Login());
        Assert.Equal(550, FtpTestClient.Code(ftp.Send("CWD /Admin")));
      }
    }
  }
}
