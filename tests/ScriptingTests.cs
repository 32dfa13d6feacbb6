using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using App.Converters;
using App.Scripting;
using Jint.Native;
using Xunit;

namespace Tests
{
  /// <summary>
  /// The console server from the shipped configuration on free ports, with server-side
  /// JavaScript turned on for the Default Site and the test user, the JavaScript shell for admin
  /// and the script plug-ins the tests use; stopped when the tests of the class are done.
  /// </summary>
  public class ScriptServerFixture : IDisposable
  {
    public readonly string Dir;
    public readonly int FtpPort = ServerTests.FreePort();
    public readonly int SftpPort = ServerTests.FreePort();
    public readonly int HttpPort = ServerTests.FreePort();
    private readonly Process process;
    private readonly StringBuilder output = new StringBuilder();

    public ScriptServerFixture() : this("")
    {
    }

    /// <summary>
    /// With SQL run after the starting configuration's; files the SQL names are in Dir.
    /// </summary>
    protected ScriptServerFixture(string extraSql)
    {
      Dir = Path.Combine(Path.GetTempPath(), "edt-script-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(Path.Combine(Dir, "ftproot", "test"));
      File.WriteAllText(Path.Combine(Dir, "ftproot", "test", "hello.txt"), "hi there");
      File.WriteAllText(Path.Combine(Dir, "ftproot", "test", "page.jss"),
        "function add(a, b) { return a + b; }\n" +
        "function fail() { throw { code: 7, message: 'bad thing' }; }\n" +
        "var calls = 0;\n" +
        "calls = 1;\n" +
        "if (request.query.show)\n" +
        "  response.write(system.user.userName + ' read ' + new File('hello.txt').readText() + ' for ' + request.query.show);\n");
      File.WriteAllText(Path.Combine(Dir, "commands.js"),
        "function hello(name) { return 'Hello ' + name + ' from ' + system.user.userName; }\n");
      File.WriteAllText(Path.Combine(Dir, "filter.js"),
        "function getFilterAction(address) {\n" +
        "  return address == '127.0.0.1' ? { action: 'deny', reason: 'scripted refusal of ' + address } : 'allow';\n" +
        "}\n");
      File.WriteAllText(Path.Combine(Dir, "trigger.js"),
        "function handleEvent(e) {\n" +
        "  if (e.eventType == 'UploadFile' && e.path == '/Home/test/up.txt')\n" +
        "    new File('/Home/test/uploads.log').appendText(e.session.userName + ' uploaded ' + e.path + ' (' + e.bytesTransferred + ' bytes)\\n');\n" +
        "}\n");
      File.WriteAllText(Path.Combine(Dir, "auth.js"),
        "function checkUserName(name) { return name.indexOf('js') == 0; }\n" +
        "function authenticate(name, password) { return password == name.split('').reverse().join(''); }\n");
      // a.txt, and what is uploaded there until it is deleted
      File.WriteAllText(Path.Combine(Dir, "folder.js"),
        "var files = {};\n" +
        "function name(path) { return path.substring(path.lastIndexOf('/') + 1); }\n" +
        "function getFileInfos(path, pattern, session) {\n" +
        "  var list = [{ name: 'a.txt', length: ('a.txt for ' + session.userName).length }];\n" +
        "  for (var n in files) list.push({ name: n, length: files[n].length });\n" +
        "  return list;\n" +
        "}\n" +
        "function read(path, session) { return { text: files[name(path)] || name(path) + ' for ' + session.userName }; }\n" +
        "function onWriteBegin(path, session) { return { type: 'text' }; }\n" +
        "function write(path, text, length, session) { files[name(path)] = text; }\n" +
        "function deleteFile(path, session) { delete files[name(path)]; }\n");
      // a program and an inline script run on uploads of proc.txt, with the event's values
      string processes = "<TriggerDataSet><ProcessConfig><ProcessConfigID>1</ProcessConfigID></ProcessConfig>" +
        Rule(1, 0, "<ProcessPath>/bin/sh</ProcessPath><Arguments>-c \"echo %Event% %VirtualPath% %TransferStatus% &gt;&gt; " + Path.Combine(Dir, "process.log") + "\"</Arguments>") +
        Rule(2, 4, "<Arguments>new File(''/Home/test/js.log'').appendText(event.type + '' '' + event.virtualPath);</Arguments>") + "</TriggerDataSet>";
      int pasv = ServerTests.PassivePorts();
      string sql = File.ReadAllText(Path.Combine(TestSupport.RepoRoot, "config", "config.sql")) +
        string.Format("UPDATE [Site] SET PortFTP={0}, PortSFTP={1}, PortHTTP={2}, PortHTTPS={3}, PortFTPSImplicit={4}, PASVPortMin={5}, PASVPortMax={6} WHERE Name='Default Site';",
          FtpPort, SftpPort, HttpPort, ServerTests.FreePort(), ServerTests.FreePort(), pasv, pasv + 20) +
        string.Format("UPDATE [Site] SET PortFTP={0}, PortSFTP={1} WHERE Name='Admin';", ServerTests.FreePort(), ServerTests.FreePort()) +
        "UPDATE [Site] SET JSSEnabled=1 WHERE Name='Default Site';" +
        "UPDATE [User] SET JSSEnabled=1 WHERE UserName='test';" +
        "UPDATE [User] SET SSHTerminalShell='JavaScript' WHERE UserName='admin';" +
        PlugIn("1", "ScriptCommands", "EnterpriseDT.Net.FtpServer.Extensions.Javascript.CustomCommandScript", Path.Combine(Dir, "commands.js"), "901") +
        "INSERT INTO [GroupPlugInPermission] ([GroupID], [PlugInID]) VALUES ('a3b2c1d0-0000-4000-8000-000000000301', 'a3b2c1d0-0000-4000-8000-000000000901');" +
        PlugIn("2", "ScriptTrigger", "EnterpriseDT.Net.FtpServer.Extensions.Javascript.TriggerScript", Path.Combine(Dir, "trigger.js"), "902") +
        PlugIn("Authenticator", "ScriptAuthenticator", "EnterpriseDT.Net.FtpServer.Extensions.Javascript.AuthenticatorScript", Path.Combine(Dir, "auth.js"), "904") +
        "INSERT INTO [Authenticator] ([SiteID], [PlugInID], [UserID], [Enabled], [Precedence]) VALUES ('a3b2c1d0-0000-4000-8000-000000000011', 'a3b2c1d0-0000-4000-8000-000000000904', 'a3b2c1d0-0000-4000-8000-000000000602', 1, 1);" +
        "INSERT INTO [PlugIn] ([PlugInID], [PlugInTypeID], [Name], [ClassName], [System], [Configuration], [CreatedTime], [ModifiedTime]) " +
        "VALUES ('a3b2c1d0-0000-4000-8000-000000000905', '2', 'Processes', 'EnterpriseDT.Net.FtpServer.Trigger.ProcessTrigger', 0, '" + processes + "', '2026-01-01', '2026-01-01');" +
        PlugIn("FileSystem", "ScriptFolder", "EnterpriseDT.Net.FtpServer.Extensions.Javascript.FileSystemScript", Path.Combine(Dir, "folder.js"), "906") +
        "INSERT INTO [NodeType] ([NodeTypeID], [PlugInID], [Name]) VALUES ('a3b2c1d0-0000-4000-8000-000000000226', 'a3b2c1d0-0000-4000-8000-000000000906', 'Script folder');" +
        "INSERT INTO [Node] ([NodeID], [ParentNodeID], [Name], [NodeTypeID], [OwnerID], [GroupID], [Permissions], [Hidden], [System], [CreatedTime], [ModifiedTime]) VALUES " +
        "('a3b2c1d0-0000-4000-8000-000000000196', 'a3b2c1d0-0000-4000-8000-000000000102', 'scripted', 'a3b2c1d0-0000-4000-8000-000000000226', 'a3b2c1d0-0000-4000-8000-000000000602', 'a3b2c1d0-0000-4000-8000-000000000301', '700', 0, 0, '2026-01-01', '2026-01-01');" +
        extraSql.Replace("$DIR", Dir);
      string config = Path.Combine(Dir, "config.db");
      File.Move(TestSupport.CreateConfig(sql), config);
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
      for (int i = 0; i < 300 && !process.HasExited && !Log.Contains("Press Ctrl+C to stop"); i++)
        Thread.Sleep(100);
      Assert.False(process.HasExited, "server exited: " + Log);
    }

    /// <summary>
    /// A plug-in row whose script is the file at the path.
    /// </summary>
    internal static string PlugIn(string type, string name, string className, string path, string id)
    {
      return string.Format("INSERT INTO [PlugIn] ([PlugInID], [PlugInTypeID], [Name], [ClassName], [System], [ConfigurationPath], [CreatedTime], [ModifiedTime]) " +
        "VALUES ('a3b2c1d0-0000-4000-8000-000000000{0}', '{1}', '{2}', '{3}', 0, '{4}', '2026-01-01 00:00:00', '2026-01-01 00:00:00');", id, type, name, className, path);
    }

    /// <summary>
    /// A process trigger's rule of the type, run on uploads of proc.txt.
    /// </summary>
    private static string Rule(int id, int type, string rest)
    {
      return string.Format("<ProcessRule><ProcessRuleID>{0}</ProcessRuleID><ProcessConfigID>1</ProcessConfigID><Name>rule{0}</Name><ProcessType>{1}</ProcessType>" +
        "<PathFilter>*proc.txt</PathFilter>{2}</ProcessRule><ProcessEvent><ProcessRuleID>{0}</ProcessRuleID><EventType>UploadFile</EventType></ProcessEvent>", id, type, rest);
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
  }

  /// <summary>
  /// Each script host through the running server, as its users reach it.
  /// </summary>
  public class ScriptingTests : IClassFixture<ScriptServerFixture>
  {
    private const string TestAuth = "Authorization: Basic dGVzdDp0ZXN0\r\n";
    private const string Json = "Content-Type: application/json\r\n";
    private ScriptServerFixture server;

    public ScriptingTests(ScriptServerFixture server)
    {
      this.server = server;
    }

    private HttpReply Post(string path, string body)
    {
      return HttpReply.Send(server.HttpPort, "POST", path, TestAuth + Json, Encoding.UTF8.GetBytes(body));
    }

    [Fact]
    public void AJssPageWritesWhatItComputesAndAnswersJsonRpc()
    {
      HttpReply page = HttpReply.Send(server.HttpPort, "GET", "/Home/test/page.jss?show=curl", TestAuth);
      Assert.Equal(200, page.Status);
      Assert.Equal("test read hi there for curl", page.Text);
      // the page's last statement is an assignment, not a global return: the call is dispatched
      Assert.Equal("{\"id\":0,\"result\":5}", Post("/Home/test/page.jss", "{\"method\":\"add\",\"params\":[2,3],\"id\":1}").Text);
    }

    [Fact]
    public void AScriptCommandAnswersOverSiteAndJsonRpc()
    {
      using (FtpTestClient ftp = new FtpTestClient(server.FtpPort))
      {
        Assert.Equal(230, ftp.Login());
        Assert.Equal("200 Hello ftp from test", ftp.Send("SITE hello ftp"));
      }
      Assert.Equal("{\"id\":0,\"result\":\"Hello json from test\"}", Post("/Command", "{\"method\":\"hello\",\"params\":[\"json\"],\"id\":1}").Text);
    }

    [Fact]
    public void AScriptTriggerRunsOnAnUpload()
    {
      using (FtpTestClient ftp = new FtpTestClient(server.FtpPort))
      {
        ftp.Login();
        Assert.Equal(226, FtpTestClient.Code(ftp.Store("STOR up.txt", Encoding.UTF8.GetBytes("payload"))));
      }
      string log = Path.Combine(server.Dir, "ftproot", "test", "uploads.log");
      for (int i = 0; i < 100 && !(File.Exists(log) && File.ReadAllText(log).EndsWith("\n")); i++)
        Thread.Sleep(100);
      Assert.Equal("test uploaded /Home/test/up.txt (7 bytes)\n", File.ReadAllText(log));
    }

    [Fact]
    public void AScriptAuthenticatorAdmitsOneUserAndRefusesAnother()
    {
      using (FtpTestClient ftp = new FtpTestClient(server.FtpPort))
        Assert.Equal(230, ftp.Login("jsuser", "resusj"));
      using (FtpTestClient ftp = new FtpTestClient(server.FtpPort))
        Assert.Equal(530, ftp.Login("jsuser", "jsuser"));
      using (FtpTestClient ftp = new FtpTestClient(server.FtpPort))
        Assert.Equal(530, ftp.Login("other", "rehto"));
    }

    [Fact]
    public void AProcessTriggerRunsAProgramAndAScriptOnAnUpload()
    {
      using (FtpTestClient ftp = new FtpTestClient(server.FtpPort))
      {
        ftp.Login();
        Assert.Equal(226, FtpTestClient.Code(ftp.Store("STOR proc.txt", Encoding.UTF8.GetBytes("x"))));
      }
      string program = Path.Combine(server.Dir, "process.log"), script = Path.Combine(server.Dir, "ftproot", "test", "js.log");
      // each file is there before its line is written
      Func<string, string> read = path => File.Exists(path) ? File.ReadAllText(path) : "";
      string programLine = "UploadFile /Home/test/proc.txt success\n", scriptLine = "UploadFile /Home/test/proc.txt";
      for (int i = 0; i < 100 && !(read(program) == programLine && read(script) == scriptLine); i++)
        Thread.Sleep(100);
      Assert.Equal(programLine, read(program));
      Assert.Equal(scriptLine, read(script));
    }

    [Fact]
    public void AScriptFolderListsAndServesWhatItsScriptGives()
    {
      using (FtpTestClient ftp = new FtpTestClient(server.FtpPort))
      {
        ftp.Login();
        string reply;
        Assert.Equal("a.txt", Encoding.UTF8.GetString(ftp.Retrieve("NLST scripted", out reply)).Trim());
        Assert.Equal("a.txt for test", Encoding.UTF8.GetString(ftp.Retrieve("RETR scripted/a.txt", out reply)));
        Assert.Equal(226, FtpTestClient.Code(reply));
      }
    }

    [Fact]
    public void AScriptFolderAnswersForAFileAsItIsAfterAChange()
    {
      using (FtpTestClient ftp = new FtpTestClient(server.FtpPort))
      {
        ftp.Login();
        Assert.Equal(226, FtpTestClient.Code(ftp.Store("STOR scripted/b.txt", Encoding.UTF8.GetBytes("12345"))));
        Assert.Equal("213 5", ftp.Send("SIZE scripted/b.txt"));
        Assert.Equal(226, FtpTestClient.Code(ftp.Store("STOR scripted/b.txt", Encoding.UTF8.GetBytes("123456789"))));
        Assert.Equal("213 9", ftp.Send("SIZE scripted/b.txt"));
        Assert.Equal(250, FtpTestClient.Code(ftp.Send("DELE scripted/b.txt")));
        Assert.Equal(550, FtpTestClient.Code(ftp.Send("SIZE scripted/b.txt")));
      }
    }

    [Fact]
    public void TheJavascriptShellEvaluatesAnExpression()
    {
      var result = SshServerTests.Run("sshpass", "-p admin ssh " + SshServerTests.Options + " -p " + server.SftpPort + " admin@127.0.0.1 \"6 * 7\"", null, null);
      Assert.Equal(0, result.Item1);
      Assert.Equal("42", result.Item2.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)[0]);
    }

    [Fact]
    public void FileSharingRefusesBelowTheSystemEdition()
    {
      Assert.Equal("{\"id\":0,\"error\":{\"code\":101,\"message\":\"File-sharing is not supported by this version.\"}}",
        Post("/Command", "{\"method\":\"ShareFile\",\"params\":[\"hello.txt\"],\"id\":1}").Text);
    }

    [Fact]
    public void AScriptCannotOpenADatabaseInAFolderItsUserMayNotWrite()
    {
      // /Home is written by admin only; its owner admin may, but the script's user test may not
      File.WriteAllText(Path.Combine(server.Dir, "ftproot", "test", "db.jss"), "system.openDatabaseSync('sqlite:/Home/shared.sqlite', '1.0');\nresponse.write('opened');\n");
      Assert.Contains("doesn't have read and write permissions", HttpReply.Send(server.HttpPort, "GET", "/Home/test/db.jss", TestAuth).Text);
    }

    [Fact]
    public void AScriptFileIsAFolderOnlyWhereOneIs()
    {
      File.WriteAllText(Path.Combine(server.Dir, "ftproot", "test", "isfolder.jss"),
        "response.write(new File('missing').isFolder + ' ' + new File('/Home/test').isFolder + ' ' + new File('hello.txt').isFolder);\n");
      Assert.Equal("false true false", HttpReply.Send(server.HttpPort, "GET", "/Home/test/isfolder.jss", TestAuth).Text);
    }

    [Fact]
    public void AnUploadPagesScriptLeavesNoFtpConnectionOpen()
    {
      File.WriteAllText(Path.Combine(server.Dir, "ftproot", "test", "upload.jss"),
        "function getUploadPath(name, type) {\n" +
        "  new Ftp('127.0.0.1', 'test', 'test', 'ftp', " + server.FtpPort + ").connect();\n" +
        "  return '/Home/test/uploaded-' + name;\n" +
        "}\n");
      byte[] body = Encoding.ASCII.GetBytes("--b0undary\r\nContent-Disposition: form-data; name=\"file\"; filename=\"f.txt\"\r\n" +
        "Content-Type: text/plain\r\n\r\npayload\r\n--b0undary--\r\n");
      HttpReply.Send(server.HttpPort, "POST", "/Home/test/upload.jss", TestAuth + "Content-Type: multipart/form-data; boundary=b0undary\r\n", body);
      Assert.Equal("payload", File.ReadAllText(Path.Combine(server.Dir, "ftproot", "test", "uploaded-f.txt")));
      // the script's connection closes with its engine: none to the FTP port is still established (state 01)
      string port = ":" + server.FtpPort.ToString("X4");
      Func<string[], bool> toFtp = f => f.Length > 3 && f[3] == "01" && (f[1].EndsWith(port) || f[2].EndsWith(port));
      Func<string, int> established = table => Array.FindAll(File.ReadAllLines(table), l => toFtp(l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))).Length;
      Assert.Equal(0, established("/proc/net/tcp") + established("/proc/net/tcp6"));
    }

    [Fact]
    public void AScriptsFtpDownloadReplacesTheLocalFile()
    {
      File.WriteAllText(Path.Combine(server.Dir, "ftproot", "test", "download.jss"),
        "new File('local.txt').writeText('a longer text than hello.txt');\n" +
        "new Ftp('127.0.0.1', 'test', 'test', 'ftp', " + server.FtpPort + ").download('hello.txt', 'local.txt').close();\n" +
        "response.write(new File('local.txt').readText());\n");
      Assert.Equal("hi there", HttpReply.Send(server.HttpPort, "GET", "/Home/test/download.jss", TestAuth).Text);
    }

    [Fact]
    public void AScriptPostsAJsonStringAsItIs()
    {
      // the string already holds the JSON-RPC call that page.jss answers
      File.WriteAllText(Path.Combine(server.Dir, "ftproot", "test", "post.jss"),
        "response.write(http.post('http://127.0.0.1:" + server.HttpPort + "/Home/test/page.jss', '{\"method\":\"add\",\"params\":[2,3],\"id\":1}',\n" +
        "  { contentType: 'application/json', headers: { Authorization: 'Basic dGVzdDp0ZXN0' } }).body);\n");
      Assert.Equal("{\"id\":0,\"result\":5}", HttpReply.Send(server.HttpPort, "GET", "/Home/test/post.jss", TestAuth).Text);
    }

    [Fact]
    public void AScriptFilesUrlIsItsPathOnTheRequestsHost()
    {
      File.WriteAllText(Path.Combine(server.Dir, "ftproot", "test", "url.jss"), "response.write(new File('hello.txt').toURL());\n");
      Assert.Equal("http://localhost:" + server.HttpPort + "/Home/test/hello.txt", HttpReply.Send(server.HttpPort, "GET", "/Home/test/url.jss", TestAuth).Text);
    }

    [Fact]
    public void ScriptErrorsReachTheCallerAsTheHandlerReportsThem()
    {
      // a value a function throws becomes a JSON-RPC error with the thrown code
      string error = Post("/Home/test/page.jss", "{\"method\":\"fail\",\"id\":1}").Text;
      Assert.StartsWith("{\"id\":0,\"error\":{\"code\":7,\"message\":\"bad thing", error);
      // a page that does not compile answers that the log tells why
      File.WriteAllText(Path.Combine(server.Dir, "ftproot", "test", "broken.jss"), "var x = ;\n");
      Assert.Equal("Compile error - check log", HttpReply.Send(server.HttpPort, "GET", "/Home/test/broken.jss", TestAuth).Text);
      // a page that fails while running answers with the script's error and where it was thrown
      File.WriteAllText(Path.Combine(server.Dir, "ftproot", "test", "fails.jss"), "response.write('lost');\nnoSuchFunction();\n");
      string failure = HttpReply.Send(server.HttpPort, "GET", "/Home/test/fails.jss", TestAuth).Text;
      Assert.StartsWith("ReferenceError: noSuchFunction is not defined", failure);
      Assert.Contains("fails.jss:2", failure);
    }
  }

  /// <summary>
  /// The script server with a script IP filter that refuses this machine's loopback address.
  /// </summary>
  public class ScriptFilterServerFixture : ScriptServerFixture
  {
    public ScriptFilterServerFixture()
      : base(PlugIn("IPFilter", "ScriptFilter", "EnterpriseDT.Net.FtpServer.Extensions.Javascript.IPFilterScript", "$DIR/filter.js", "903"))
    {
    }
  }

  /// <summary>
  /// The script server with the test user held to a storage quota of 1000 bytes.
  /// </summary>
  public class ScriptQuotaServerFixture : ScriptServerFixture
  {
    public ScriptQuotaServerFixture()
      : base("UPDATE [User] SET QuotaStorage=1000 WHERE UserName='test';")
    {
    }
  }

  public class ScriptQuotaTests : IClassFixture<ScriptQuotaServerFixture>
  {
    private ScriptQuotaServerFixture server;

    public ScriptQuotaTests(ScriptQuotaServerFixture server)
    {
      this.server = server;
    }

    [Fact]
    public void ARestartTheScriptFolderCannotTakeLeavesItsFileCountedInTheQuota()
    {
      long local = 0;
      foreach (FileInfo file in new DirectoryInfo(Path.Combine(server.Dir, "ftproot", "test")).GetFiles())
        local += file.Length;
      using (FtpTestClient ftp = new FtpTestClient(server.FtpPort))
      {
        Assert.Equal(230, ftp.Login());
        Assert.Equal(350, FtpTestClient.Code(ftp.Send("REST 5")));
        // the script's write stream cannot seek
        Assert.Equal(550, FtpTestClient.Code(ftp.Store("STOR scripted/a.txt", new byte[1])));
        // with the script's 14-byte a.txt still counted, this is 7 bytes over the quota
        Assert.Equal(552, FtpTestClient.Code(ftp.Store("STOR over.bin", new byte[1000 - local - 14 + 7])));
      }
    }
  }

  public class ScriptFilterTests : IClassFixture<ScriptFilterServerFixture>
  {
    private ScriptFilterServerFixture server;

    public ScriptFilterTests(ScriptFilterServerFixture server)
    {
      this.server = server;
    }

    [Fact]
    public void AScriptIpFilterRefusesAnAddress()
    {
      using (FtpTestClient ftp = new FtpTestClient(server.FtpPort))
      {
        Assert.Equal(421, ftp.Login());
      }
      const string refusal = "IP address 127.0.0.1 not allowed by filter: scripted refusal of 127.0.0.1";
      for (int i = 0; i < 100 && !server.Log.Contains(refusal); i++)
        Thread.Sleep(100);
      Assert.Contains(refusal, server.Log);
    }
  }

  /// <summary>
  /// How values cross between the server's code and scripts.
  /// </summary>
  public class ScriptValueTests
  {
    [Fact]
    public void ClrValuesBecomeScriptValuesAndComeBack()
    {
      var engine = new ScriptEngineHost();
      var list = new ArrayList { 1.5, "two", true, null };
      var map = new Dictionary<string, object> { { "name", "x" }, { "items", list }, { "inner", new Dictionary<string, object> { { "n", 3 } } } };
      JsInstance value = engine.ConvertToJsInstance(map);
      var back = (Dictionary<string, object>)FtpJavascriptBridge.ToClrObject(value);
      Assert.Equal("x", back["name"]);
      Assert.Equal(new List<object> { 1.5, "two", true, null }, back["items"]);
      Assert.Equal(3.0, ((Dictionary<string, object>)back["inner"])["n"]);
      // a cycle of objects comes back as null where it closes
      engine.Run("var a = { name: 'a' }; a.self = a;", null);
      var cyclic = (Dictionary<string, object>)FtpJavascriptBridge.ToClrObject(engine.GetGlobalScope()["a"]);
      Assert.Equal("a", cyclic["name"]);
      Assert.Null(cyclic["self"]);
    }

    [Fact]
    public void HostMethodsConvertTheirArgumentsAndRefuseWrongCalls()
    {
      var engine = new ScriptEngineHost();
      engine.DefineGlobalObject("host").AddMethod("repeat", typeof(Target).GetMethod("Repeat"), new Target());
      Assert.Equal("ababab", engine.Run("host.repeat('ab', 3)", null));
      var wrong = Assert.Throws<Jint.JintRuntimeException>(() => engine.Run("host.repeat('ab')", null));
      Assert.StartsWith("Wrong number of arguments in call to repeat", wrong.Message);
      var bad = Assert.Throws<Jint.JintRuntimeException>(() => engine.Run("host.repeat('ab', 'x')", null));
      Assert.StartsWith("Could not convert argument 1 to type Int32: x", bad.Message);
      Assert.Throws<ArgumentException>(() => engine.ToJsValue<decimal>(1m));
    }

    [Fact]
    public void AnObjectReachedTwiceWithoutACycleComesBackBothTimes()
    {
      var engine = new ScriptEngineHost();
      engine.Run("var shared = { n: 1 }; var pair = { first: shared, second: shared };", null);
      var back = (Dictionary<string, object>)FtpJavascriptBridge.ToClrObject(engine.GetGlobalScope()["pair"]);
      Assert.Equal(1.0, ((Dictionary<string, object>)back["first"])["n"]);
      Assert.Equal(1.0, ((Dictionary<string, object>)back["second"])["n"]);
    }

    [Fact]
    public void ByteArraysInValuesReachScriptsAsByteObjects()
    {
      var engine = new ScriptEngineHost();
      var value = (JsObject)engine.ConvertToJsInstance(new Dictionary<string, object> { { "data", new byte[] { 104, 105 } } });
      Assert.Equal(2.0, ((JsObject)value["data"])["length"].ToNumber());
    }

    public class Target
    {
      public string Repeat(string text, int count)
      {
        var result = new StringBuilder();
        for (int i = 0; i < count; i++)
          result.Append(text);
        return result.ToString();
      }
    }
  }
}
