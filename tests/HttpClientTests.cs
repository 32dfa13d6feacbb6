using System;
using System.IO;
using System.Linq;
using EnterpriseDT.Net.Ftp;
using Xunit;

namespace Tests
{
  public class HttpClientTests : IClassFixture<HttpServerFixture>
  {
    private readonly HttpServerFixture server;

    public HttpClientTests(HttpServerFixture server)
    {
      this.server = server;
    }

    [Fact]
    public void HttpPutsGetsAndListsOnTheProjectServer()
    {
      byte[] content = new byte[300000];
      new Random(3).NextBytes(content);
      string local = Path.Combine(server.Dir, "local.bin");
      File.WriteAllBytes(local, content);
      using (SecureFTPConnection c = SshClientTests.Connection(FileTransferProtocol.HTTP, server.Port, "test", "test"))
      {
        c.Connect();
        c.ChangeWorkingDirectory("/Home/test");
        c.UploadFile(local, "up.bin");
        Assert.Equal(content, File.ReadAllBytes(server.HomeFile("up.bin")));
        c.EndDownloadFile(c.BeginDownloadFile(local + ".down", "up.bin", null, null));
        Assert.Equal(content, File.ReadAllBytes(local + ".down"));
        Assert.Equal(content.Length, c.GetSize("up.bin"));
        FTPFile[] files = c.GetFileInfos();
        Assert.Contains(files, f => f.Name == "up.bin" && !f.Dir);
        Assert.Contains(files, f => f.Name == "hello.txt" && !f.Dir);
        Assert.Contains(files, f => f.Name == "site/" && f.Dir);
        Assert.ThrowsAny<FileTransferException>(() => c.DownloadFile(local + ".none", "missing.bin"));
        c.Close();
      }
      using (SecureFTPConnection c = SshClientTests.Connection(FileTransferProtocol.HTTP, server.Port, "test", "wrong"))
      {
        c.Connect();
        Assert.ThrowsAny<FileTransferException>(() => c.DownloadFile(local + ".none", "/Home/test/hello.txt"));
      }
    }

    [Fact]
    public void HttpRequestsAfterUploadsGetTheirAnswers()
    {
      string first = Path.Combine(server.Dir, "first.txt"), second = Path.Combine(server.Dir, "second.txt");
      File.WriteAllText(first, "first");
      File.WriteAllText(second, "second");
      using (SecureFTPConnection c = SshClientTests.Connection(FileTransferProtocol.HTTP, server.Port, "test", "test"))
      {
        c.Connect();
        c.ChangeWorkingDirectory("/Home/test");
        // two uploads of each type: as many as the connections the client keeps per server; the
        // second replaces the first, which the server answers with 200 rather than 201
        foreach (FTPTransferType type in new[] { FTPTransferType.ASCII, FTPTransferType.BINARY })
        {
          c.TransferType = type;
          c.UploadFile(first, "over-" + type);
          c.UploadFile(second, "over-" + type);
          Assert.Equal("second", File.ReadAllText(server.HomeFile("over-" + type)).TrimEnd());
        }
        Assert.Contains(c.GetFileInfos(), f => f.Name == "over-BINARY");
        c.Close();
      }
    }
  }
}
