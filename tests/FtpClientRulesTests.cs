using System;
using System.IO;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Util;
using Xunit;

namespace Tests
{
  /// <summary>
  /// The rules the client's jobs rest on: listing parsers, replies, filters, synchronization
  /// rules, paths and checksums.
  /// </summary>
  public class FtpClientRulesTests
  {
    [Fact]
    public void UnixListingsAreParsedAsVsftpdAndTheProjectServerWriteThem()
    {
      var factory = new FTPFileFactory("UNIX Type: L8");
      FTPFile[] files = factory.Parse(new[] {
        "total 12",
        "drwxr-xr-x    2 1000     1000         4096 Dec 13 18:20 sub",
        "-rw-r--r-- 1 alice  ftp           1024 Mar 05  2019 a file.txt",
        "lrwxrwxrwx    1 0        0               7 Jan 01  2020 link -> target",
        "" });
      Assert.Equal(3, files.Length);
      Assert.True(files[0].Dir);
      Assert.Equal("sub", files[0].Name);
      Assert.Equal(12, files[0].LastModified.Month);
      Assert.Equal(18, files[0].LastModified.Hour);
      Assert.Equal("a file.txt", files[1].Name);
      Assert.Equal(1024, files[1].Size);
      Assert.Equal(new DateTime(2019, 3, 5), files[1].LastModified);
      Assert.Equal("alice", files[1].Owner);
      Assert.Equal("ftp", files[1].Group);
      Assert.True(files[2].Link);
      Assert.Equal("link", files[2].Name);
      Assert.Equal("target", files[2].LinkedName);
      Assert.False(factory.TimeIncludesSeconds);
    }

    [Fact]
    public void WindowsListingsAreDetectedAndParsed()
    {
      var factory = new FTPFileFactory();
      FTPFile[] files = factory.Parse(new[] {
        "03-05-19  14:07PM       <DIR>          a dir",
        "03-05-19  02:07AM                 1024 b.txt" });
      Assert.IsType<WindowsFileParser>(factory.FileParser);
      Assert.True(files[0].Dir);
      Assert.Equal("a dir", files[0].Name);
      Assert.Equal(new DateTime(2019, 3, 5, 14, 7, 0), files[0].LastModified);
      Assert.False(files[1].Dir);
      Assert.Equal(1024, files[1].Size);
      Assert.Equal(new DateTime(2019, 3, 5, 2, 7, 0), files[1].LastModified);
    }

    [Fact]
    public void RepliesAreParsedAndCheckedByCode()
    {
      var reply = new FTPReply(new[] { "211-Features:", " EPSV", " SIZE", "211 End" });
      Assert.Equal("211", reply.ReplyCode);
      Assert.Equal("Features:", reply.ReplyText);
      Assert.Equal(new[] { " EPSV", " SIZE", "End" }, reply.ReplyData);
      Assert.Throws<MalformedReplyException>(() => new FTPReply(new[] { "2x0 oops" }));

      Assert.Equal("127,0,0,1,109,41", FtpControlConnection.ParsePassiveModeReply("Entering Passive Mode (127,0,0,1,109,41)."));
      Assert.Null(FtpControlConnection.ParsePassiveModeReply("Entering Passive Mode (127,0,0,1,300,41)."));
      Assert.Equal(6446, FtpControlConnection.ParseEpsvReply("Entering Extended Passive Mode (|||6446|)"));

      var control = new FtpControlConnection(null, null, "127.0.0.1", 21, 1000, null, null);
      var ok = new FTPReply("250", "Done");
      Assert.Same(ok, control.ValidateReply(ok, "200"));
      FTPException refused = Assert.Throws<FTPException>(() => control.ValidateReply(new FTPReply("550", "No such file"), "200", "250"));
      Assert.Equal(550, refused.ReplyCode);
      Assert.Equal("No such file", refused.Message);
      control.strictReturnCodes = true;
      Assert.Throws<FTPException>(() => control.ValidateReply(ok, "200"));
    }

    [Fact]
    public void WildcardsAndSyncFiltersSelectNames()
    {
      var filter = new WildcardFilter("*.dat");
      Assert.True(filter.Accept("A.DAT"));
      Assert.False(filter.Accept("a.dat.log"));
      Assert.True(filter.Accept(new FTPFile("sub", 0, true, DateTime.Now)));
      Assert.True(new WildcardFilter("f?le.*").Accept("file.txt"));
      filter.IgnoreCase = false;
      Assert.False(filter.Accept("A.DAT"));

      var rules = new FTPSyncRules { FileNameFilter = "*.log,a?c.txt" };
      var compiled = rules.GetCompiledFilters();
      Assert.Equal(2, compiled.Length);
      Assert.Matches(compiled[0], "x.log");
      Assert.Matches(compiled[1], "abc.txt");
      Assert.DoesNotMatch(compiled[1], "axxc.txt");
      rules = new FTPSyncRules { FilterType = FTPFilterType.RegularExpression, FileNameFilter = "^a+$" };
      Assert.Matches(rules.GetCompiledFilters()[0], "aaa");
      Assert.DoesNotMatch(rules.GetCompiledFilters()[0], "AAA");
      rules.IgnoreCase = true;
      Assert.Matches(rules.GetCompiledFilters()[0], "AAA");
    }

    [Fact]
    public void AStarFindsTheLiteralThatEndsTheName()
    {
      Assert.True(new WildcardFilter("*.bak").Accept("site.bak.bak"));
    }

    [Fact]
    public void SynchronizationFollowsItsRules()
    {
      using (var server = new Vsftpd())
      using (SecureFTPConnection c = server.Connection())
      {
        string folder = Path.Combine(server.Dir, "local");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "keep.txt"), "local");
        File.WriteAllText(Path.Combine(folder, "skip.log"), "log");
        server.WriteFile("keep.txt", System.Text.Encoding.ASCII.GetBytes("remote, longer"));
        server.WriteFile("gone.txt", System.Text.Encoding.ASCII.GetBytes("only remote"));
        c.Connect();

        var rules = new FTPSyncRules { Direction = TransferDirection.UPLOAD, TransferNewOnly = true, FileNameFilter = "*.txt" };
        FTPSyncResults results = c.Synchronize(folder, "/pub", rules);
        Assert.Equal(0, results.TotalCount);
        Assert.Equal("remote, longer", File.ReadAllText(Path.Combine(server.Pub, "keep.txt")));
        Assert.False(File.Exists(Path.Combine(server.Pub, "skip.log")));

        rules.TransferNewOnly = false;
        rules.DeleteIfSourceAbsent = true;
        results = c.Synchronize(folder, "/pub", rules);
        Assert.Equal(2, results.SuccessCount);
        Assert.Equal("local", File.ReadAllText(Path.Combine(server.Pub, "keep.txt")));
        Assert.False(File.Exists(Path.Combine(server.Pub, "gone.txt")));

        rules.IncludeFilesInFilter = false;
        results = c.Synchronize(folder, "/pub", rules);
        Assert.True(File.Exists(Path.Combine(server.Pub, "skip.log")));
        c.Close();
      }
    }

    [Fact]
    public void AnExclusionFilterOfTwoPatternsLeavesOutAFileThatEitherMatches()
    {
      using (var server = new Vsftpd())
      using (SecureFTPConnection c = server.Connection())
      {
        string folder = Path.Combine(server.Dir, "local");
        Directory.CreateDirectory(folder);
        foreach (string name in new[] { "a.txt", "b.log", "c.tmp" })
          File.WriteAllText(Path.Combine(folder, name), name);
        c.Connect();
        var rules = new FTPSyncRules { Direction = TransferDirection.UPLOAD, FileNameFilter = "*.log,*.tmp", IncludeFilesInFilter = false };
        c.Synchronize(folder, "/pub", rules);
        Assert.True(File.Exists(Path.Combine(server.Pub, "a.txt")));
        Assert.False(File.Exists(Path.Combine(server.Pub, "b.log")));
        Assert.False(File.Exists(Path.Combine(server.Pub, "c.tmp")));
        c.Close();
      }
    }

    [Fact]
    public void PathsAndChecksums()
    {
      Assert.Equal("/pub/a.txt", PathUtil.Combine("/pub", "a.txt"));
      Assert.Equal("/pub/a.txt", PathUtil.Combine("/pub/", "a.txt"));
      Assert.Equal("/b", PathUtil.Combine("/pub", "/b"));
      Assert.Equal("/pub", PathUtil.GetFolderPath("/pub/a.txt"));
      Assert.Equal("/", PathUtil.GetFolderPath("/a.txt"));
      Assert.Equal("a.txt", PathUtil.GetFileName("/pub/a.txt"));
      Assert.Equal(".txt", PathUtil.GetExtension("/pub/a.b.txt"));
      Assert.Equal("a.b", PathUtil.GetFileNameWithoutExtension("a.b.txt"));
      Assert.Equal("c:\\x\\", PathUtil.EnsureTrailingSeparator(PathUtil.WindowsSeparatorChar, "c:\\x"));

      var stream = new MemoryStream(System.Text.Encoding.ASCII.GetBytes("xx123456789"));
      Assert.Equal(0xCBF43926u, new CRC32().CalculateCRC(stream, 2, 9));
    }
  }
}
