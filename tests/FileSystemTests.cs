using System.IO;
using System.Text;
using Xunit;

namespace Tests
{
  /// <summary>
  /// A server whose configured edition and site let zip files be entered as folders.
  /// </summary>
  public class ArchiveSiteFixture : FtpServerFixture
  {
    public ArchiveSiteFixture() : base("UPDATE [Version] SET Edition=1; UPDATE [Site] SET ArchiveNavEnabled=1;")
    {
    }
  }

  /// <summary>
  /// Job S18: the other file systems, through the running server.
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
  }
}
