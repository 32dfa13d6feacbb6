using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Tests
{
  /// <summary>
  /// The console server from the shipped configuration with HTTP on a free port, the Home folder
  /// in a temporary folder; stopped when the tests of the class are done.
  /// </summary>
  public class HttpServerFixture : IDisposable
  {
    public readonly string Dir;
    public readonly int Port, AdminPort = ServerTests.FreePort();
    private readonly Process process;
    private readonly StringBuilder output = new StringBuilder();

    public HttpServerFixture() : this(true)
    {
    }

    protected HttpServerFixture(bool basicAuth, string moreSql = "")
    {
      Dir = Path.Combine(Path.GetTempPath(), "edt-http-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(Path.Combine(Dir, "ftproot", "test", "site"));
      System.IO.File.WriteAllText(Path.Combine(Dir, "ftproot", "test", "hello.txt"), "Hello over HTTP\n");
      System.IO.File.WriteAllText(Path.Combine(Dir, "ftproot", "test", "site", "index.html"), "<html>index page</html>");
      Port = ServerTests.FreePort();
      string webapps = Path.Combine(TestSupport.RepoRoot, "config", "webapps");
      string sql = System.IO.File.ReadAllText(Path.Combine(TestSupport.RepoRoot, "config", "config.sql")) +
        string.Format("UPDATE [Site] SET PortFTP={0}, PortSFTP={1}, PortHTTP={2}, PortHTTPS={3}, PortFTPSImplicit={4}, HTTPBasicAuth={5};",
          ServerTests.FreePort(), ServerTests.FreePort(), Port, ServerTests.FreePort(), ServerTests.FreePort(), basicAuth ? 1 : 0) +
        string.Format("UPDATE [Site] SET HTTPEnabled=1, PortHTTP={0} WHERE System=1;", AdminPort) +
        string.Format("UPDATE [Node] SET Configuration='{0}' WHERE Name='Login';", Path.Combine(webapps, "login")) +
        string.Format("UPDATE [Node] SET Configuration='{0}' WHERE Name='FileManager';", Path.Combine(webapps, "files")) + moreSql;
      string config = Path.Combine(Dir, "config.db");
      System.IO.File.Move(TestSupport.CreateConfig(sql), config);
      var info = new ProcessStartInfo("mono", "\"" + Path.Combine(TestSupport.OutputDir, "ServerConsole.exe") + "\" \"" + config + "\"")
      {
        UseShellExecute = false,
        RedirectStandardOutput = true,
        RedirectStandardError = true,
        WorkingDirectory = Dir
      };
      info.EnvironmentVariables["MONO_IOMAP"] = "all";
      process = Process.Start(info);
      process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
      process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
      process.BeginOutputReadLine();
      process.BeginErrorReadLine();
      for (int i = 0; i < 300 && !process.HasExited; i++)
      {
        lock (output)
          if (output.ToString().Contains("Press Ctrl+C to stop"))
            return;
        Thread.Sleep(100);
      }
      throw new Exception("server did not start: " + Log);
    }

    public string Log
    {
      get { lock (output) return output.ToString(); }
    }

    public void Dispose()
    {
      if (!process.HasExited)
        process.Kill();
      process.WaitForExit();
      Directory.Delete(Dir, true);
    }

    public string HomeFile(string path)
    {
      return Path.Combine(Dir, "ftproot", "test", path);
    }
  }

  /// <summary>
  /// One response read off the socket: status, headers (names in lower case) and body.
  /// </summary>
  public class HttpReply
  {
    public int Status;
    public Dictionary<string, string> Headers = new Dictionary<string, string>();
    public List<string> Cookies = new List<string>();
    public byte[] Body = new byte[0];

    public string Text
    {
      get { return Encoding.UTF8.GetString(Body); }
    }

    /// <summary>
    /// The value of the session cookie the response sets.
    /// </summary>
    public string SessionCookie
    {
      get
      {
        foreach (string cookie in Cookies)
          if (cookie.StartsWith("__cftp_sessid_http="))
            return cookie.Substring(0, cookie.IndexOf(';'));
        return null;
      }
    }

    /// <summary>
    /// Sends one request (a new connection each time) and reads the response; HEAD responses
    /// have no body whatever their Content-Length says.
    /// </summary>
    public static HttpReply Send(int port, string method, string path, string headers = "", byte[] body = null, bool chunked = false, IPAddress from = null)
    {
      using (var client = from == null ? new TcpClient() : new TcpClient(new IPEndPoint(from, 0)))
      {
        client.Connect(IPAddress.Loopback, port);
        client.ReceiveTimeout = 30000;
        NetworkStream stream = client.GetStream();
        string head = method + " " + path + " HTTP/1.1\r\nHost: localhost:" + port + "\r\nConnection: close\r\n" + headers +
          (body != null && !chunked ? "Content-Length: " + body.Length + "\r\n" : "") + "\r\n";
        byte[] headBytes = Encoding.ASCII.GetBytes(head);
        stream.Write(headBytes, 0, headBytes.Length);
        if (body != null)
          stream.Write(body, 0, body.Length);
        return Read(stream, method == "HEAD");
      }
    }

    public static HttpReply Read(Stream stream, bool headOnly)
    {
      var reply = new HttpReply();
      string status = ReadLine(stream);
      while (status != null && status.StartsWith("HTTP/1.1 100"))
      {
        ReadLine(stream);
        status = ReadLine(stream);
      }
      Assert.NotNull(status);
      reply.Status = int.Parse(status.Split(' ')[1]);
      string line;
      while (!string.IsNullOrEmpty(line = ReadLine(stream)))
      {
        int colon = line.IndexOf(':');
        string name = line.Substring(0, colon).ToLowerInvariant();
        string value = line.Substring(colon + 1).Trim();
        if (name == "set-cookie")
          reply.Cookies.Add(value);
        reply.Headers[name] = value;
      }
      if (headOnly)
        return reply;
      var body = new MemoryStream();
      string length;
      if (reply.Headers.TryGetValue("content-length", out length))
      {
        long left = long.Parse(length);
        byte[] buffer = new byte[8192];
        while (left > 0)
        {
          int n = stream.Read(buffer, 0, (int)Math.Min(buffer.Length, left));
          Assert.True(n > 0, "connection closed before the body was read");
          body.Write(buffer, 0, n);
          left -= n;
        }
      }
      else
        stream.CopyTo(body);
      reply.Body = body.ToArray();
      return reply;
    }

    private static string ReadLine(Stream stream)
    {
      var line = new MemoryStream();
      int b;
      while ((b = stream.ReadByte()) != -1 && b != '\n')
        line.WriteByte((byte)b);
      if (b == -1 && line.Length == 0)
        return null;
      return Encoding.ASCII.GetString(line.ToArray()).TrimEnd('\r');
    }
  }

  /// <summary>
  /// The HTTP server of the console server as a browser or curl uses it, with basic
  /// authentication (the site's setting in the shipped configuration).
  /// </summary>
  public class HttpServerTests : IClassFixture<HttpServerFixture>
  {
    private readonly HttpServerFixture server;
    private const string TestAuth = "Authorization: Basic dGVzdDp0ZXN0\r\n";

    public HttpServerTests(HttpServerFixture server)
    {
      this.server = server;
    }

    private HttpReply Send(string method, string path, string headers = "", byte[] body = null)
    {
      return HttpReply.Send(server.Port, method, path, headers, body);
    }

    [Fact]
    public void AFileChangedSinceTheClientsCopyIsSentAgain()
    {
      HttpReply file = Send("GET", "/Home/test/hello.txt", TestAuth + "If-Modified-Since: Sat, 01 Jan 2000 00:00:00 GMT\r\n");
      Assert.Equal(200, file.Status);
      Assert.Equal("Hello over HTTP\n", file.Text);
    }

    [Fact]
    public void BasicAuthenticationListsAFolderGetsAFileAndPutsOne()
    {
      HttpReply denied = Send("GET", "/Home/test/");
      Assert.Equal(401, denied.Status);
      Assert.StartsWith("Basic realm=", denied.Headers["www-authenticate"]);
      Assert.Equal(401, Send("GET", "/Home/test/", "Authorization: Basic dGVzdDp3cm9uZw==\r\n").Status);

      HttpReply listing = Send("GET", "/Home/test/", TestAuth);
      Assert.Equal(200, listing.Status);
      Assert.Contains("<a href=\"hello.txt\">hello.txt</a>", listing.Text);
      Assert.Contains("site/", listing.Text);

      HttpReply file = Send("GET", "/Home/test/hello.txt", TestAuth);
      Assert.Equal(200, file.Status);
      Assert.Equal(System.IO.File.ReadAllBytes(server.HomeFile("hello.txt")), file.Body);
      Assert.Equal("text/plain", file.Headers["content-type"]);

      HttpReply head = Send("HEAD", "/Home/test/hello.txt", TestAuth);
      Assert.Equal(200, head.Status);
      Assert.Equal("16", head.Headers["content-length"]);

      byte[] data = new byte[200000];
      new Random(7).NextBytes(data);
      Assert.Equal(201, Send("PUT", "/Home/test/put.bin", TestAuth, data).Status);
      Assert.Equal(data, System.IO.File.ReadAllBytes(server.HomeFile("put.bin")));
      Assert.Equal(200, Send("PUT", "/Home/test/put.bin", TestAuth, new byte[] { 1, 2 }).Status);
      Assert.Equal(new byte[] { 1, 2 }, System.IO.File.ReadAllBytes(server.HomeFile("put.bin")));
    }

    [Fact]
    public void TheSessionCookieReplacesTheLoginUntilLogout()
    {
      HttpReply login = Send("GET", "/Home/test/hello.txt", TestAuth);
      Assert.Equal(200, login.Status);
      string cookie = login.SessionCookie;
      Assert.NotNull(cookie);

      Assert.Equal(200, Send("GET", "/Home/test/hello.txt", "Cookie: " + cookie + "\r\n").Status);
      HttpReply logout = Send("GET", "/logout", "Cookie: " + cookie + "\r\n");
      Assert.Equal(200, logout.Status);
      Assert.Contains("Logged out successfully", logout.Text);
      Assert.Equal(401, Send("GET", "/Home/test/hello.txt", "Cookie: " + cookie + "\r\n").Status);
    }

    [Fact]
    public void MultipartPostUploadsIntoTheFolder()
    {
      string boundary = "------------------------5f1c3a7e9b2d4c60";
      var body = new MemoryStream();
      byte[] content = Encoding.ASCII.GetBytes("line one\r\n--not a boundary\r\n\r\n-" + boundary.Substring(0, 10) + "\r\nend");
      Action<string> write = s => { byte[] b = Encoding.ASCII.GetBytes(s); body.Write(b, 0, b.Length); };
      write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"note\"\r\n\r\nhello\r\n");
      write("--" + boundary + "\r\nContent-Disposition: form-data; name=\"upfile\"; filename=\"posted.txt\"\r\nContent-Type: text/plain\r\n\r\n");
      body.Write(content, 0, content.Length);
      write("\r\n--" + boundary + "--\r\n");

      HttpReply reply = Send("POST", "/Home/test/", TestAuth + "Content-Type: multipart/form-data; boundary=" + boundary + "\r\n", body.ToArray());
      Assert.True(reply.Status == 200, reply.Status + " " + reply.Text);
      Assert.Equal(content, System.IO.File.ReadAllBytes(server.HomeFile("posted.txt")));
    }

    [Fact]
    public void AMultipartPostWithACharsetBeforeTheBoundaryUploads()
    {
      string body = "--formboundary\r\nContent-Disposition: form-data; name=\"upfile\"; filename=\"charset.txt\"\r\nContent-Type: text/plain\r\n\r\nsent with a charset\r\n--formboundary--\r\n";
      HttpReply reply = Send("POST", "/Home/test/", TestAuth + "Content-Type: multipart/form-data; charset=utf-8; boundary=formboundary\r\n", Encoding.ASCII.GetBytes(body));
      Assert.Equal(200, reply.Status);
      Assert.Equal("sent with a charset", System.IO.File.ReadAllText(server.HomeFile("charset.txt")));
    }

    [Fact]
    public void AFolderWithAnIndexFileServesIt()
    {
      HttpReply redirect = Send("GET", "/Home/test/site", TestAuth);
      Assert.Equal(302, redirect.Status);
      Assert.Equal("/Home/test/site/", redirect.Headers["location"]);
      HttpReply index = Send("GET", "/Home/test/site/", TestAuth);
      Assert.Equal(200, index.Status);
      Assert.Equal("<html>index page</html>", index.Text);
    }

    [Fact]
    public void TheFileManagerConnectorOpensListsMakesUploadsRenamesAndRemoves()
    {
      HttpReply open = Send("GET", "/Files/elfinder?cmd=open&init=1", TestAuth);
      Assert.Equal(200, open.Status);
      Assert.Contains("\"api\":\"2.0\"", open.Text);
      Assert.Contains("\"name\":\"hello.txt\"", open.Text);
      string home = System.Text.RegularExpressions.Regex.Match(open.Text, "\"cwd\":\\{[^}]*\"hash\":\"([^\"]+)\"").Groups[1].Value;
      Assert.StartsWith("v1_", home);

      Assert.Contains("\"hello.txt\"", Send("GET", "/Files/elfinder?cmd=ls&target=" + home, TestAuth).Text);
      Assert.Contains("\"name\":\"made\"", Send("GET", "/Files/elfinder?cmd=mkdir&name=made&target=" + home, TestAuth).Text);
      Assert.True(Directory.Exists(server.HomeFile("made")));

      string boundary = "elfinderboundary";
      string body = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"cmd\"\r\n\r\nupload\r\n" +
        "--" + boundary + "\r\nContent-Disposition: form-data; name=\"target\"\r\n\r\n" + home + "\r\n" +
        "--" + boundary + "\r\nContent-Disposition: form-data; name=\"upload[]\"; filename=\"fm.txt\"\r\nContent-Type: text/plain\r\n\r\nfrom the file manager\r\n" +
        "--" + boundary + "--\r\n";
      HttpReply upload = Send("POST", "/Files/elfinder", TestAuth + "Content-Type: multipart/form-data; boundary=" + boundary + "\r\n", Encoding.ASCII.GetBytes(body));
      Assert.Contains("\"name\":\"fm.txt\"", upload.Text);
      Assert.Equal("from the file manager", System.IO.File.ReadAllText(server.HomeFile("fm.txt")));

      string file = System.Text.RegularExpressions.Regex.Match(upload.Text, "\"hash\":\"([^\"]+)\"").Groups[1].Value;
      HttpReply rename = Send("GET", "/Files/elfinder?cmd=rename&name=fm2.txt&target=" + file, TestAuth);
      Assert.Contains("\"removed\":[\"" + file + "\"]", rename.Text);
      Assert.True(System.IO.File.Exists(server.HomeFile("fm2.txt")));
      string renamed = System.Text.RegularExpressions.Regex.Match(rename.Text, "\"hash\":\"([^\"]+)\"").Groups[1].Value;
      Assert.Contains(renamed, Send("GET", "/Files/elfinder?cmd=rm&targets%5B%5D=" + renamed, TestAuth).Text);
      Assert.False(System.IO.File.Exists(server.HomeFile("fm2.txt")));
      Assert.Contains("errUnknownCmd", Send("GET", "/Files/elfinder?cmd=nosuch", TestAuth).Text);
    }

    [Fact]
    public void PastingAnItemIntoItsOwnFolderKeepsIt()
    {
      System.IO.File.WriteAllText(server.HomeFile("pasted.txt"), "stays");
      HttpReply open = Send("GET", "/Files/elfinder?cmd=open&init=1", TestAuth);
      string home = System.Text.RegularExpressions.Regex.Match(open.Text, "\"cwd\":\\{[^}]*\"hash\":\"([^\"]+)\"").Groups[1].Value;
      string file = System.Text.RegularExpressions.Regex.Match(open.Text, "\"name\":\"pasted.txt\",\"hash\":\"([^\"]+)\"").Groups[1].Value;
      foreach (string cut in new[] { "0", "1" })
      {
        HttpReply paste = Send("GET", "/Files/elfinder?cmd=paste&src=" + home + "&dst=" + home + "&targets%5B%5D=" + file + "&cut=" + cut, TestAuth);
        Assert.DoesNotContain("\"error\"", paste.Text);
        Assert.Equal("stays", System.IO.File.ReadAllText(server.HomeFile("pasted.txt")));
      }
    }

    [Fact]
    public void TheFileManagerResizesAnImageToTheGivenSize()
    {
      using (var image = new System.Drawing.Bitmap(40, 20))
      {
        using (var g = System.Drawing.Graphics.FromImage(image))
        {
          g.Clear(System.Drawing.Color.Red);
          g.FillRectangle(System.Drawing.Brushes.Blue, 20, 10, 20, 10);
        }
        image.Save(server.HomeFile("resized.png"), System.Drawing.Imaging.ImageFormat.Png);
      }
      HttpReply open = Send("GET", "/Files/elfinder?cmd=open&init=1", TestAuth);
      string file = System.Text.RegularExpressions.Regex.Match(open.Text, "\"name\":\"resized.png\",\"hash\":\"([^\"]+)\"").Groups[1].Value;
      Assert.DoesNotContain("\"error\"", Send("GET", "/Files/elfinder?cmd=resize&mode=resize&width=20&height=10&target=" + file, TestAuth).Text);
      using (var resized = new System.Drawing.Bitmap(new MemoryStream(System.IO.File.ReadAllBytes(server.HomeFile("resized.png")))))
      {
        Assert.Equal(new System.Drawing.Size(20, 10), resized.Size);
        // the blue bottom-right quarter of the image is scaled, not cut away
        Assert.Equal(System.Drawing.Color.Blue.ToArgb(), resized.GetPixel(15, 7).ToArgb());
      }
    }

    [Fact]
    public void ACustomCommandAnswersOverJsonRpc()
    {
      byte[] call = Encoding.ASCII.GetBytes("{\"jsonrpc\":\"2.0\",\"method\":\"xcrc\",\"params\":[\"/Home/test/hello.txt\"],\"id\":1}");
      HttpReply reply = Send("POST", "/Command", TestAuth + "Content-Type: application/json\r\n", call);
      Assert.Equal(200, reply.Status);
      Assert.Equal("{\"id\":0,\"result\":1952902805}", reply.Text);
      Assert.Contains("\"error\"", Send("GET", "/Command?method=nosuch", TestAuth).Text);
    }

    [Fact]
    public void RequestsTheServerCannotReadAreRefused()
    {
      Assert.Equal(400, Send("GET", "no-slash").Status);
      Assert.Equal(405, Send("DELETE", "/Home/test/hello.txt", TestAuth).Status);
      Assert.Equal(404, Send("GET", "/Home/test/missing.txt", TestAuth).Status);
      // an encoded ".." is refused; a plain one is resolved by the URL before the file system
      Assert.Equal(404, Send("GET", "/Home/test/..%2fhello.txt", TestAuth).Status);
      Assert.Equal(200, Send("GET", "/Home/test/../test/hello.txt", TestAuth).Status);

      // a chunked body, sent after the server's 100 Continue, is stored as a plain one
      HttpReply put = HttpReply.Send(server.Port, "PUT", "/Home/test/chunked.txt", TestAuth + "Transfer-Encoding: chunked\r\nExpect: 100-continue\r\n",
        Encoding.ASCII.GetBytes("6\r\nchunk \r\nb;ext=1\r\nis complete\r\n0\r\n\r\n"), true);
      Assert.Equal(201, put.Status);
      Assert.Equal("chunk is complete", System.IO.File.ReadAllText(server.HomeFile("chunked.txt")));
    }

    [Fact]
    public void TheUnlicensedServersAdminSiteWithoutRemoteAdminRefusesAnotherMachine()
    {
      // 127.0.0.2 is on the loopback but not an address of this machine's interfaces, so the
      // server takes it for another machine.
      HttpReply refused = HttpReply.Send(server.AdminPort, "GET", "/", TestAuth, null, false, IPAddress.Parse("127.0.0.2"));
      Assert.Equal(503, refused.Status);
      Assert.Contains("Restricted Mode - local connections only", refused.Text);
      Assert.NotEqual(503, HttpReply.Send(server.AdminPort, "GET", "/", TestAuth).Status);
    }
  }

  /// <summary>
  /// A site that sends browsers to its login page instead of asking for basic authentication.
  /// </summary>
  public class HttpLoginPageFixture : HttpServerFixture
  {
    public HttpLoginPageFixture() : base(false)
    {
    }
  }

  public class HttpLoginPageTests : IClassFixture<HttpLoginPageFixture>
  {
    private readonly HttpLoginPageFixture server;

    public HttpLoginPageTests(HttpLoginPageFixture server)
    {
      this.server = server;
    }

    [Fact]
    public void AGetWithoutALoginIsSentToTheLoginPageWhichLogsIn()
    {
      HttpReply redirect = HttpReply.Send(server.Port, "GET", "/Home/test/hello.txt");
      Assert.Equal(302, redirect.Status);
      Assert.Equal("/Login/?redirect=%2fHome%2ftest%2fhello.txt", redirect.Headers["location"]);
      HttpReply page = HttpReply.Send(server.Port, "GET", "/Login/?redirect=%2fHome%2ftest%2fhello.txt");
      Assert.Equal(200, page.Status);
      Assert.Contains("<form id=\"login\">", page.Text);

      // the page's script sends the user and password with the request it was asked for
      HttpReply login = HttpReply.Send(server.Port, "GET", "/Home/test/hello.txt", "Authorization: Basic dGVzdDp0ZXN0\r\n");
      Assert.Equal(200, login.Status);
      Assert.Equal("Hello over HTTP\n", login.Text);
      Assert.Equal(200, HttpReply.Send(server.Port, "GET", "/Home/test/", "Cookie: " + login.SessionCookie + "\r\n").Status);
      Assert.Equal(302, HttpReply.Send(server.Port, "GET", "/Home/test/", "Authorization: Basic dGVzdDp3cm9uZw==\r\n").Status);
    }
  }

  /// <summary>
  /// A site that also lets anonymous HTTP users in: the user anonymous, whose home is /Home.
  /// </summary>
  public class HttpAnonymousFixture : HttpServerFixture
  {
    public HttpAnonymousFixture() : base(true,
      "INSERT INTO [User] ([UserID], [UserName], [AuthenticationTypeID], [AuthorizationTypeID]) VALUES ('a3b2c1d0-0000-4000-8000-000000000699', 'anonymous', 'SERVER', 'SERVER');" +
      "INSERT INTO [Membership] ([UserID], [GroupID]) VALUES ('a3b2c1d0-0000-4000-8000-000000000699', 'a3b2c1d0-0000-4000-8000-000000000301');" +
      "INSERT INTO [SiteUser] ([SiteID], [UserID], [NodeID], [Enabled]) VALUES ('a3b2c1d0-0000-4000-8000-000000000011', 'a3b2c1d0-0000-4000-8000-000000000699', 'a3b2c1d0-0000-4000-8000-000000000101', 1);" +
      "UPDATE [Site] SET AnonymousUserID='a3b2c1d0-0000-4000-8000-000000000699', AnonymousHTTPEnabled=1 WHERE Name='Default Site';")
    {
      System.IO.File.WriteAllText(Path.Combine(Dir, "ftproot", "public.txt"), "for all");
    }
  }

  public class HttpAnonymousTests : IClassFixture<HttpAnonymousFixture>
  {
    private readonly HttpAnonymousFixture server;

    public HttpAnonymousTests(HttpAnonymousFixture server)
    {
      this.server = server;
    }

    [Fact]
    public void AnonymousUsersGetTheirHomeAndALoggedInUserTheFullPaths()
    {
      HttpReply anonymous = HttpReply.Send(server.Port, "GET", "/public.txt");
      Assert.Equal(200, anonymous.Status);
      Assert.Equal("for all", anonymous.Text);
      HttpReply user = HttpReply.Send(server.Port, "GET", "/Home/test/hello.txt", "Authorization: Basic dGVzdDp0ZXN0\r\n");
      Assert.Equal(200, user.Status);
      Assert.Equal("Hello over HTTP\n", user.Text);
    }
  }

  /// <summary>
  /// The rules the HTTP jobs rest on: how form bodies, JSON-RPC calls and cookies are read.
  /// </summary>
  public class HttpRequestRuleTests
  {
    private static Stream Body(string text)
    {
      return new MemoryStream(Encoding.UTF8.GetBytes(text));
    }

    [Fact]
    public void UrlEncodedFormsKeepRepeatedAndBracketedNames()
    {
      var form = new UrlEncodedForms.FormDataDecoder().Decode(null, null,
        Body("cmd=rm&targets%5B%5D=v1_a&targets%5B%5D=v1_b&name=caf%C3%A9+bar&flag"), "application/x-www-form-urlencoded; charset=UTF-8", null);
      Assert.Equal("rm", form["cmd"].Value);
      Assert.Equal("café bar", form["name"].Value);
      Assert.Equal("", form["flag"].Value);
      Assert.Null(form["targets"].Value);
      Assert.Equal(new[] { "v1_a", "v1_b" }, form["targets"][""].Values);
      Assert.Null(new UrlEncodedForms.FormDataDecoder().Decode(null, null, Body("a=1"), "text/plain", null));
    }

    [Fact]
    public void JsonRpcBodiesGiveMethodParamsAndId()
    {
      var decoder = new JsonRpcForms.ResponseHeaderFilter();
      var form = decoder.Decode(null, null, Body("{\"jsonrpc\":\"2.0\",\"method\":\"xcrc\",\"params\":[\"/a.txt\",2],\"id\":7}"), "application/json", null);
      Assert.Equal("xcrc", form["method"].Value);
      Assert.Equal("[\"/a.txt\",2]", form["params"].Value.Replace(" ", ""));
      Assert.Equal("7", form["id"].Value);
      Assert.Throws<InvalidDataException>(() => decoder.Decode(null, null, Body("{\"method\":5}"), "application/json", null));
    }

    [Fact]
    public void CookieHeadersSkipPairsWithoutNameOrValue()
    {
      var cookies = new EnterpriseDT.Net.FtpServer.Http.RequestCookies("__cftp_sessid_http=abc; theme=a=b; =x; empty=");
      Assert.Equal(2, cookies.Count);
      Assert.Equal("abc", cookies["__cftp_sessid_http"].Value);
      Assert.Equal("a=b", cookies["theme"].Value);
      Assert.Null(cookies["empty"]);
    }

    [Fact]
    public void ACookieOfOnlySpacesIsSkippedAndTheOthersAreRead()
    {
      var cookies = new EnterpriseDT.Net.FtpServer.Http.RequestCookies("theme= ; __cftp_sessid_http=abc");
      Assert.Equal(1, cookies.Count);
      Assert.Equal("abc", cookies["__cftp_sessid_http"].Value);
    }

    [Fact]
    public void SessionsIdlePastTheTimeoutAllExpireAtOnce()
    {
      var host = new EnterpriseDT.Net.FtpServer.Core.Server(TestSupport.CreateConfig(
        System.IO.File.ReadAllText(Path.Combine(TestSupport.RepoRoot, "config", "config.sql"))));
      host.Start(false);
      try
      {
        var store = new SessionStorage.MemorySessionStore(host.GetSites().First(s => s.Name == "Default Site"));
        store.StopExpiryTimer();
        var idle = new[] { store.CreateSession(), store.CreateSession(), store.CreateSession() };
        foreach (var session in idle)
        {
          session.SetLastRequestTime(DateTime.Now.AddDays(-1));
          store.SaveSession(session);
        }
        store.ExpireOldSessions();
        Assert.All(idle, session => Assert.Null(store.FindSession(session.GetId())));
      }
      finally
      {
        host.Stop();
      }
    }
  }
}
