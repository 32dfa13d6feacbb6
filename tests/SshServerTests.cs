using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using EnterpriseDT.Net.Ssh.Tallelio.PKI;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using Xunit;

namespace Tests
{
  /// <summary>
  /// The console server from the shipped configuration with its Default Site's SFTP port on a
  /// free port and an RSA key (made by ssh-keygen) given to the test user; OpenSSH's clients
  /// are run against it as a user runs them.
  /// </summary>
  public class SshServerFixture : FtpServerFixture
  {
    public int SftpPort;
    public string KeyFile;

    public SshServerFixture() : this("") { }

    protected SshServerFixture(string extraSql) : this(ServerTests.FreePort(), NewUserKey(), extraSql) { }

    private SshServerFixture(int sftpPort, string keyFile, string extraSql)
      : base(string.Format("UPDATE [Site] SET PortSFTP={0} WHERE [Name]='Default Site'; UPDATE [User] SET SSHPublicKeyRSA='{1}' WHERE UserName='test';",
          sftpPort, File.ReadAllText(keyFile + ".pub").Trim()) + extraSql)
    {
      SftpPort = sftpPort;
      KeyFile = keyFile;
    }

    private static string NewUserKey()
    {
      string dir = Path.Combine(Path.GetTempPath(), "edt-ssh-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      string key = Path.Combine(dir, "id_rsa");
      Assert.Equal(0, SshServerTests.Run("ssh-keygen", "-q -t rsa -b 2048 -N \"\" -f \"" + key + "\"", null, null).Item1);
      return key;
    }
  }

  /// <summary>
  /// The SSH server with the test user held to a storage quota of 100000 bytes.
  /// </summary>
  public class SshQuotaFixture : SshServerFixture
  {
    public SshQuotaFixture() : base("UPDATE [User] SET QuotaStorage=100000 WHERE UserName='test';") { }
  }

  /// <summary>
  /// A small SSH client on the library's own transport and key exchange, for what OpenSSH's
  /// clients cannot do: name themselves otherwise (WinSCP), or hold a channel's window shut.
  /// </summary>
  internal class SshTestClient : IKeyExchangeHost, Core.Listeners.ISessionListener, IDisposable
  {
    private TcpClient socket;
    private NetworkStream stream;
    private SshTransport transport;
    private KeyExchange kex;
    private ClientInfo info = new ClientInfo();
    private BlockCiphers.BlockTransformBase cipher;
    private Crypto.HashAlgorithmBase mac;
    private Ssh.Compression.ICompressor compressor;
    private int sequence;
    private object sendLock = new object();
    private System.Collections.Concurrent.BlockingCollection<byte[]> received = new System.Collections.Concurrent.BlockingCollection<byte[]>();

    public SshTestClient(int port, string version)
    {
      socket = new TcpClient("127.0.0.1", port);
      stream = socket.GetStream();
      info.ClientVersion = version;
      byte[] line = Encoding.ASCII.GetBytes(version + "\r\n");
      stream.Write(line, 0, line.Length);
      var serverVersion = new StringBuilder();
      int b;
      while ((b = stream.ReadByte()) != '\n')
        serverVersion.Append((char)b);
      info.ServerVersion = serverVersion.ToString().Trim();
      transport = new SshTransport(this);
      var parameters = new ChannelParameters();
      parameters.SetKeyExchangeMethods(new[] { KeyExchangeMethod.DiffieHellmanGroup14Sha1 });
      kex = new KeyExchange(this, parameters, null);
      new Thread(ReadLoop) { IsBackground = true }.Start();
      kex.Start();
      for (int i = 0; i < 200 && kex.GetStatus() != KeyExchangeResult.Status.FINISHED; i++)
        Thread.Sleep(50);
      Assert.Equal(KeyExchangeResult.Status.FINISHED, kex.GetStatus());
    }

    public bool IsServer { get { return false; } }
    public ClientInfo Versions { get { return info; } }
    public KeyPair GetHostKey(PublicKeyAlgorithm algorithm) { return null; }

    public void SetKeys(byte[] sessionId, BlockCiphers.BlockTransformBase outCipher, BlockCiphers.BlockTransformBase inCipher,
      Crypto.HashAlgorithmBase outMac, Crypto.HashAlgorithmBase inMac, Ssh.Compression.ICompressor outCompressor, Ssh.Compression.ICompressor inCompressor)
    {
      lock (sendLock)
      {
        cipher = outCipher;
        mac = outMac;
        compressor = outCompressor;
      }
      transport.SetIncomingKeys(inCipher, inMac);
      transport.SetDecompressor(inCompressor);
    }

    public void Send(byte[] payload)
    {
      lock (sendLock)
      {
        if (compressor != null)
          payload = compressor.Compress(payload);
        Ssh.Packets.SshPacket packet = transport.BuildPacket(payload, cipher == null ? 8 : cipher.BlockSize, true);
        if (mac != null)
          packet.ComputeMac(mac, sequence);
        sequence++;
        byte[] wire = packet.Encrypt(cipher);
        stream.Write(wire, 0, wire.Length);
      }
    }

    public void Send(Action<Ssh.Packets.SshPacketBuilder> write)
    {
      var builder = new Ssh.Packets.SshPacketBuilder();
      write(builder);
      Send(builder.ToByteArray());
    }

    private void ReadLoop()
    {
      var buffer = new byte[65536];
      try
      {
        int count;
        while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
          transport.ProcessData(buffer, 0, count);
      }
      catch (Exception)
      {
      }
      received.CompleteAdding();
    }

    public void OnSession(Ssh.Packets.SshPacket packet)
    {
      byte type = packet.GetData()[0];
      if (type >= 20 && type < 50)
        kex.ProcessPacket(packet);
      else if (type != 2 && type != 53)
        received.Add(packet.GetData());
    }

    public void OnClosed() { }
    public void OnError(Exception exception, string message) { }

    /// <summary>
    /// The next message from the server; null when none comes within the time.
    /// </summary>
    public byte[] Receive(int milliseconds = 20000)
    {
      byte[] message;
      return received.TryTake(out message, milliseconds) ? message : null;
    }

    /// <summary>
    /// Asks for the user authentication service and logs in with a password; returns the
    /// server's answer (SSH_MSG_USERAUTH_SUCCESS or _FAILURE).
    /// </summary>
    public byte[] Login(string user, string method, string password)
    {
      Send(w => { w.WriteByte(5); w.WriteString("ssh-userauth"); });
      Assert.Equal(6, Receive()[0]);
      return Authenticate(user, method, password);
    }

    public byte[] Authenticate(string user, string method, string password)
    {
      Send(w =>
      {
        w.WriteByte(50);
        w.WriteString(user);
        w.WriteString("ssh-connection");
        w.WriteString(method);
        if (method == "password")
        {
          w.WriteBool(false);
          w.WriteString(password);
        }
      });
      return Receive();
    }

    /// <summary>
    /// Opens a session channel with the given window and packet size and makes a request of it;
    /// returns the server's channel number.
    /// </summary>
    public int OpenSession(uint window, int maxPacket, string request, string argument)
    {
      Send(w => { w.WriteByte(90); w.WriteString("session"); w.WriteInt32(0); w.WriteUInt32(window); w.WriteInt32(maxPacket); });
      var confirmation = new SSHDataReader(Receive());
      Assert.Equal(91, confirmation.ReadByte());
      Assert.Equal(0, confirmation.ReadInt32());
      int serverChannel = confirmation.ReadInt32();
      Send(w =>
      {
        w.WriteByte(98);
        w.WriteInt32(serverChannel);
        w.WriteString(request);
        w.WriteBool(true);
        if (argument != null)
          w.WriteString(argument);
      });
      Assert.Equal(99, Receive()[0]);
      return serverChannel;
    }

    public void Dispose()
    {
      socket.Close();
    }
  }

  public class SshServerTests : IClassFixture<SshServerFixture>, IClassFixture<SshQuotaFixture>
  {
    /// <summary>
    /// What OpenSSH needs for the algorithms the server offers (SHA-1 key exchange, ssh-rsa host
    /// keys and signatures, CBC ciphers).
    /// </summary>
    internal const string Options = "-o StrictHostKeyChecking=no -o UserKnownHostsFile=/dev/null -o LogLevel=ERROR " +
      "-o KexAlgorithms=+diffie-hellman-group14-sha1 -o HostKeyAlgorithms=+ssh-rsa -o Ciphers=+aes128-cbc " +
      "-o PubkeyAcceptedAlgorithms=+ssh-rsa";

    private SshServerFixture server;
    private SshQuotaFixture quotaServer;

    public SshServerTests(SshServerFixture server, SshQuotaFixture quotaServer)
    {
      this.server = server;
      this.quotaServer = quotaServer;
    }

    /// <summary>
    /// Runs a program with its input; returns its exit code and everything it wrote.
    /// </summary>
    internal static Tuple<int, string> Run(string program, string arguments, string input, string workingDirectory)
    {
      var info = new ProcessStartInfo(program, arguments)
      {
        UseShellExecute = false,
        RedirectStandardInput = true,
        RedirectStandardOutput = true,
        RedirectStandardError = true,
        WorkingDirectory = workingDirectory ?? Path.GetTempPath()
      };
      var output = new StringBuilder();
      using (Process process = Process.Start(info))
      {
        process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
        process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        if (input != null)
          process.StandardInput.Write(input);
        process.StandardInput.Close();
        if (!process.WaitForExit(60000))
          process.Kill();
        process.WaitForExit();
        lock (output)
          return Tuple.Create(process.ExitCode, output.ToString());
      }
    }

    /// <summary>
    /// Runs an OpenSSH client as the test user, logging in with a password (sshpass).
    /// </summary>
    private Tuple<int, string> WithPassword(string password, string client, string arguments, string input, string dir)
    {
      return Run("sshpass", "-p " + password + " " + client + " " + Options + " " + arguments, input, dir);
    }

    private string LocalDir()
    {
      string dir = Path.Combine(Path.GetTempPath(), "edt-ssh-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      return dir;
    }

    private static byte[] RandomBytes(int length)
    {
      var data = new byte[length];
      new Random(length).NextBytes(data);
      return data;
    }

    [Fact]
    public void SftpTransfersAndManagesFilesWithAPassword()
    {
      string dir = LocalDir();
      byte[] content = RandomBytes(300000);
      File.WriteAllBytes(Path.Combine(dir, "up.bin"), content);
      var result = WithPassword("test", "sftp", "-P " + server.SftpPort + " test@127.0.0.1",
        "put up.bin\nget up.bin down.bin\nmkdir folder\nrename up.bin folder/moved.bin\nchmod 600 folder/moved.bin\nls -l folder\n" +
        "rm folder/moved.bin\nrmdir folder\ncd ../test/./folderless/..\npwd\n", dir);
      Assert.True(result.Item1 == 0, result.Item2 + server.Log);
      Assert.Equal(content, File.ReadAllBytes(Path.Combine(dir, "down.bin")));
      Assert.Contains("moved.bin", result.Item2);
      Assert.Contains("Remote working directory: /Home/test\n", result.Item2);
      Assert.False(Directory.Exists(Path.Combine(server.UserDir, "folder")));
      Assert.False(File.Exists(Path.Combine(server.UserDir, "up.bin")));
    }

    [Fact]
    public void SftpOverwritesAFileWithinTheQuotaItsOldSizeHeld()
    {
      string dir = LocalDir();
      byte[] content = RandomBytes(60000);
      File.WriteAllBytes(Path.Combine(dir, "q.bin"), content);
      var result = WithPassword("test", "sftp", "-P " + quotaServer.SftpPort + " test@127.0.0.1", "put q.bin\nput q.bin\n", dir);
      Assert.True(result.Item1 == 0, result.Item2 + quotaServer.Log);
      Assert.Equal(content, File.ReadAllBytes(Path.Combine(quotaServer.UserDir, "q.bin")));
    }

    [Fact]
    public void ShellCopiesAreHeldToTheQuota()
    {
      // a file of a quarter of what is left: two copies fit and a third does not; the second copy
      // onto c1.bin fails, as the file is there, and takes no quota
      long used = 0;
      foreach (FileInfo file in new DirectoryInfo(quotaServer.UserDir).GetFiles("*", SearchOption.AllDirectories))
        used += file.Length;
      long size = (100000 - used) / 4 + 1;
      File.WriteAllBytes(Path.Combine(quotaServer.UserDir, "c.bin"), new byte[size]);
      try
      {
        var result = Run("sshpass", "-p test ssh " + Options + " -tt -p " + quotaServer.SftpPort + " test@127.0.0.1",
          "cp c.bin c1.bin\ncp c.bin c1.bin\ncp c.bin c2.bin\ncp c.bin c3.bin\nquota\nexit\n", null);
        Assert.True(result.Item1 == 0, result.Item2 + quotaServer.Log);
        Assert.Contains("cp: cannot copy 'c.bin' to c3.bin: Storage quota of 100000 bytes reached", result.Item2);
        Assert.Contains(string.Format("Used: {0:#,###,###,###,###,##0} bytes", used + 3 * size), result.Item2);
        Assert.True(File.Exists(Path.Combine(quotaServer.UserDir, "c2.bin")));
        Assert.False(File.Exists(Path.Combine(quotaServer.UserDir, "c3.bin")));
      }
      finally
      {
        foreach (string name in new[] { "c.bin", "c1.bin", "c2.bin" })
          File.Delete(Path.Combine(quotaServer.UserDir, name));
      }
    }

    [Fact]
    public void TheShellsRmLeavesAFolderThatIsNotEmpty()
    {
      string folder = Path.Combine(quotaServer.UserDir, "kept");
      Directory.CreateDirectory(folder);
      File.WriteAllBytes(Path.Combine(folder, "k.bin"), new byte[1000]);
      try
      {
        var result = WithPassword("test", "ssh", "-p " + quotaServer.SftpPort + " test@127.0.0.1 \"rm kept\"", null, null);
        Assert.True(result.Item1 == 1, result.Item2 + quotaServer.Log);
        Assert.Contains("rm: cannot remove 'kept': ", result.Item2);
        Assert.True(File.Exists(Path.Combine(folder, "k.bin")));
      }
      finally
      {
        if (Directory.Exists(folder))
          Directory.Delete(folder, true);
      }
    }

    /// <summary>
    /// Runs a paramiko script as the test user against the SFTP server; the script's sftp
    /// client is s.
    /// </summary>
    private Tuple<int, string> Paramiko(string script)
    {
      script = "import sys, paramiko\n" +
        "t = paramiko.Transport(('127.0.0.1', int(sys.argv[1])))\n" +
        "o = t.get_security_options(); o.kex = ['diffie-hellman-group14-sha1']; o.ciphers = ['aes128-cbc']; o.key_types = ['ssh-rsa']\n" +
        "t.connect(username='test', password='test')\n" +
        "s = paramiko.SFTPClient.from_transport(t)\n" + script;
      return Run("/usr/bin/python3", "-c \"" + script + "\" " + server.SftpPort, null, null);
    }

    [Fact]
    public void ASetStatOnAnOpenFileWaitsForThatFilesClose()
    {
      var result = Paramiko("a = s.open('stat-a.txt', 'w'); b = s.open('stat-b.txt', 'w')\n" +
        "a.write(b'a'); a.flush(); b.write(b'b'); b.flush()\n" +
        "s.utime('stat-a.txt', (86400, 86400))\n" +
        "b.close(); a.close()\n");
      Assert.True(result.Item1 == 0, result.Item2 + server.Log);
      Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc), File.GetLastWriteTimeUtc(Path.Combine(server.UserDir, "stat-a.txt")));
      Assert.True(File.GetLastWriteTimeUtc(Path.Combine(server.UserDir, "stat-b.txt")).Year > 1970);
    }

    [Fact]
    public void AFileThatCannotBeWrittenOutAtItsCloseFailsTheClose()
    {
      // a file on a full disk: what is written stays in the stream's buffer until the close
      Directory.CreateDirectory(Path.Combine(server.UserDir, "full"));
      Run("ln", "-sf /dev/full \"" + Path.Combine(server.UserDir, "full", "full.bin") + "\"", null, null);
      string dir = LocalDir();
      File.WriteAllText(Path.Combine(dir, "data.txt"), "data");
      var result = WithPassword("test", "sftp", "-P " + server.SftpPort + " test@127.0.0.1", "put data.txt full/full.bin\n", dir);
      Assert.True(result.Item2.Contains("Failure"), result.Item2 + server.Log);
    }

    [Fact]
    public void SftpLogsInWithTheUsersPublicKey()
    {
      File.WriteAllText(Path.Combine(server.UserDir, "key.txt"), "key");
      var result = Run("sftp", Options + " -o BatchMode=yes -i \"" + server.KeyFile + "\" -b - -P " + server.SftpPort + " test@127.0.0.1",
        "ls\n", null);
      Assert.True(result.Item1 == 0, result.Item2 + server.Log);
      Assert.Contains("key.txt", result.Item2);
    }

    [Fact]
    public void AWrongPasswordIsRefused()
    {
      var result = WithPassword("wrong", "sftp", "-P " + server.SftpPort + " test@127.0.0.1", "ls\n", null);
      Assert.NotEqual(0, result.Item1);
      Assert.Contains("Permission denied", result.Item2);
      for (int i = 0; i < 100 && !server.Log.Contains("User test failed to authenticate"); i++)
        Thread.Sleep(100);
      Assert.Contains("User test failed to authenticate", server.Log);
    }

    [Fact]
    public void ScpCopiesFilesUpAndDownBeyondTheChannelWindow()
    {
      string dir = LocalDir();
      byte[] content = RandomBytes(3 * 1024 * 1024);
      File.WriteAllBytes(Path.Combine(dir, "big.bin"), content);
      File.WriteAllText(Path.Combine(dir, "scp-small.txt"), "small");
      var up = WithPassword("test", "scp", "-O -P " + server.SftpPort + " big.bin scp-small.txt test@127.0.0.1:", null, dir);
      Assert.True(up.Item1 == 0, up.Item2 + server.Log);
      Assert.Equal(content, File.ReadAllBytes(Path.Combine(server.UserDir, "big.bin")));
      var down = WithPassword("test", "scp", "-O -P " + server.SftpPort + " test@127.0.0.1:big.bin copy.bin", null, dir);
      Assert.True(down.Item1 == 0, down.Item2 + server.Log);
      Assert.Equal(content, File.ReadAllBytes(Path.Combine(dir, "copy.bin")));
      Directory.CreateDirectory(Path.Combine(dir, "matched"));
      var wildcard = WithPassword("test", "scp", "-O -P " + server.SftpPort + " \"test@127.0.0.1:scp-s*.t?t\" matched", null, dir);
      Assert.True(wildcard.Item1 == 0, wildcard.Item2 + server.Log);
      Assert.Equal(new[] { "scp-small.txt" }, Array.ConvertAll(Directory.GetFiles(Path.Combine(dir, "matched")), Path.GetFileName));
    }

    [Fact]
    public void TheShellRunsItsCommands()
    {
      File.WriteAllText(Path.Combine(server.UserDir, "shell.txt"), "shell");
      string script = "pwd\nmkdir sub\ncd sub\npwd\ncp ../shell.txt copy.txt\nmv copy.txt moved.txt\nls\nrm moved.txt\ncd ..\nrm sub\n" +
        "quota\nhelp\nnosuch\nexit\n";
      var result = WithPassword("test", "ssh", "-tt -p " + server.SftpPort + " test@127.0.0.1", script, null);
      Assert.True(result.Item1 == 0, result.Item2 + server.Log);
      string output = result.Item2;
      Assert.Contains("test@", output);
      Assert.Contains("/Home/test/sub", output);
      Assert.Contains("moved.txt", output);
      Assert.Contains("No quota for this user", output);
      Assert.Contains("passwd\tchange user password", output);
      Assert.Contains("nosuch: command not found", output);
      Assert.False(Directory.Exists(Path.Combine(server.UserDir, "sub")));
      var exec = WithPassword("test", "ssh", "-p " + server.SftpPort + " test@127.0.0.1 pwd", null, null);
      Assert.True(exec.Item1 == 0, exec.Item2);
      Assert.StartsWith("/Home/test", exec.Item2.TrimStart());
      var failed = WithPassword("test", "ssh", "-p " + server.SftpPort + " test@127.0.0.1 \"nosuch\npwd\"", null, null);
      Assert.True(failed.Item1 == 1, failed.Item2);
    }

    [Fact]
    public void AnAdministratorRunsAdminCommandsInTheShell()
    {
      var result = WithPassword("admin", "ssh", "-tt -p " + server.SftpPort + " admin@127.0.0.1", "useradd -r s3cret shelluser\nexit\n", null);
      Assert.True(result.Item1 == 0, result.Item2 + server.Log);
      Assert.Contains("New user shelluser created successfully", result.Item2);
    }

    [Fact]
    public void LocalForwardingReachesAListenerOnThisMachine()
    {
      var target = new TcpListener(IPAddress.Loopback, 0);
      target.Start();
      int targetPort = ((IPEndPoint)target.LocalEndpoint).Port;
      int localPort = ServerTests.FreePort();
      var served = new Thread(() =>
      {
        using (TcpClient client = target.AcceptTcpClient())
        {
          NetworkStream stream = client.GetStream();
          var buffer = new byte[64];
          int count = stream.Read(buffer, 0, buffer.Length);
          byte[] reply = Encoding.ASCII.GetBytes("echo:" + Encoding.ASCII.GetString(buffer, 0, count));
          stream.Write(reply, 0, reply.Length);
        }
      });
      served.Start();
      var info = new ProcessStartInfo("sshpass", "-p test ssh " + Options + " -N -L 127.0.0.1:" + localPort + ":127.0.0.1:" + targetPort +
        " -p " + server.SftpPort + " test@127.0.0.1") { UseShellExecute = false };
      using (Process ssh = Process.Start(info))
      {
        try
        {
          string answer = null;
          for (int i = 0; i < 100 && answer == null; i++)
          {
            try
            {
              using (var client = new TcpClient("127.0.0.1", localPort))
              {
                NetworkStream stream = client.GetStream();
                stream.Write(Encoding.ASCII.GetBytes("ping"), 0, 4);
                answer = new StreamReader(stream).ReadToEnd();
              }
            }
            catch (SocketException)
            {
              Thread.Sleep(100);
            }
          }
          Assert.Equal("echo:ping", answer);
        }
        finally
        {
          ssh.Kill();
          target.Stop();
        }
      }
    }

    [Fact]
    public void AForwardToAClosedPortEndsOnlyItsOwnChannel()
    {
      // paramiko sends on each forward to the closed port until the server closes its channel,
      // then reads the server's own banner through a forward on the same connection
      const string script = "import sys, paramiko\n" +
        "t = paramiko.Transport(('127.0.0.1', int(sys.argv[1])))\n" +
        "o = t.get_security_options(); o.kex = ['diffie-hellman-group14-sha1']; o.ciphers = ['aes128-cbc']; o.key_types = ['ssh-rsa']\n" +
        "t.connect(username='test', password='test')\n" +
        "for i in range(3):\n" +
        "  c = t.open_channel('direct-tcpip', ('127.0.0.1', int(sys.argv[2])), ('127.0.0.1', 0))\n" +
        "  try:\n" +
        "    while True: c.sendall(b'x')\n" +
        "  except OSError: pass\n" +
        "print(t.open_channel('direct-tcpip', ('127.0.0.1', int(sys.argv[1])), ('127.0.0.1', 0)).recv(64).decode())\n";
      var result = Run("/usr/bin/python3", "-c \"" + script + "\" " + server.SftpPort + " " + ServerTests.FreePort(), null, null);
      Assert.True(result.Item1 == 0, result.Item2 + server.Log);
      Assert.Contains("SSH-2.0-", result.Item2);
    }

    /// <summary>
    /// The text of the channel data that arrives until it holds <paramref name="expected"/>.
    /// </summary>
    private static string ReadUntil(SshTestClient client, string expected)
    {
      var text = new StringBuilder();
      byte[] message;
      while (!text.ToString().Contains(expected) && (message = client.Receive()) != null)
      {
        var reader = new SSHDataReader(message);
        if (reader.ReadByte() == 94)
        {
          reader.ReadInt32();
          text.Append(Encoding.ASCII.GetString(reader.ReadString()));
        }
      }
      return text.ToString();
    }

    private static void SendData(SshTestClient client, int channel, string text)
    {
      client.Send(w => { w.WriteByte(94); w.WriteInt32(channel); w.WriteString(text); });
    }

    [Fact]
    public void WinScpGetsTheShellOfItsScpMode()
    {
      using (var client = new SshTestClient(server.SftpPort, "SSH-2.0-WinSCP_release_5.21.8"))
      {
        Assert.Equal(52, client.Login("test", "password", "test")[0]);
        int channel = client.OpenSession(2 * 1024 * 1024, 32768, "shell", null);
        SendData(client, channel, "mkdir \"winscp\"; cd winscp; pwd; echo \"WinSCP: this is end-of-file:$?\"\n");
        string output = ReadUntil(client, "end-of-file:0");
        Assert.Contains("/Home/test/winscp\n", output);
        Assert.True(Directory.Exists(Path.Combine(server.UserDir, "winscp")), output);
      }
    }

    [Fact]
    public void APasswordEditedAtThePasswdPromptIsNotShown()
    {
      using (var client = new SshTestClient(server.SftpPort, "SSH-2.0-PasswdTest"))
      {
        Assert.Equal(52, client.Login("test", "password", "test")[0]);
        int channel = client.OpenSession(2 * 1024 * 1024, 32768, "pty-req", "xterm");
        client.Send(w => { w.WriteByte(98); w.WriteInt32(channel); w.WriteString("shell"); w.WriteBool(true); });
        SendData(client, channel, "passwd\n");
        ReadUntil(client, "Current password: ");
        SendData(client, channel, "Zq9Zq9X\u007fZq9\n");
        string output = ReadUntil(client, "Wrong password");
        Assert.Contains("Wrong password", output);
        Assert.DoesNotContain("Zq9", output);
      }
    }

    [Fact]
    public void ServerDataStaysWithinTheClientsWindowAndPacketSize()
    {
      byte[] content = RandomBytes(20000);
      File.WriteAllBytes(Path.Combine(server.UserDir, "window.bin"), content);
      using (var client = new SshTestClient(server.SftpPort, "SSH-2.0-WindowTest"))
      {
        Assert.Equal(52, client.Login("test", "password", "test")[0]);
        const int window = 1000, maxPacket = 400;
        int channel = client.OpenSession(window, maxPacket, "exec", "scp -f window.bin");
        SendData(client, channel, "\0");
        long granted = window, used = 0;
        var data = new MemoryStream();
        byte[] message;
        string header = "C0644 20000 window.bin\n";
        while (data.Length < header.Length + content.Length && (message = client.Receive()) != null)
        {
          var reader = new SSHDataReader(message);
          if (reader.ReadByte() != 94)
            continue;
          reader.ReadInt32();
          byte[] chunk = reader.ReadString();
          Assert.True(chunk.Length <= maxPacket, "packet of " + chunk.Length);
          used += chunk.Length;
          Assert.True(used <= granted, used + " bytes sent in a window of " + granted);
          if (data.Length == 0)
            SendData(client, channel, "\0");
          data.Write(chunk, 0, chunk.Length);
          client.Send(w => { w.WriteByte(93); w.WriteInt32(channel); w.WriteUInt32((uint)chunk.Length); });
          granted += chunk.Length;
        }
        byte[] received = data.ToArray();
        Assert.Equal(header, Encoding.ASCII.GetString(received, 0, header.Length));
        byte[] body = new byte[content.Length];
        Buffer.BlockCopy(received, header.Length, body, 0, body.Length);
        Assert.Equal(content, body);
      }
    }

    [Fact]
    public void AuthenticationFailuresNameTheMethodsLeft()
    {
      using (var client = new SshTestClient(server.SftpPort, "SSH-2.0-AuthTest"))
      {
        byte[] none = client.Login("test", "none", null);
        var reader = new SSHDataReader(none);
        Assert.Equal(51, reader.ReadByte());
        Assert.Equal(new[] { "password", "publickey" }, Sorted(Encoding.ASCII.GetString(reader.ReadString())));
        reader = new SSHDataReader(client.Authenticate("nobody", "password", "test"));
        Assert.Equal(51, reader.ReadByte());
        Assert.Equal(new[] { "publickey" }, Sorted(Encoding.ASCII.GetString(reader.ReadString())));
        reader = new SSHDataReader(client.Authenticate("test", "password", "test"));
        Assert.Equal(51, reader.ReadByte());
        Assert.False(reader.ReadBool());
      }
    }

    private static string[] Sorted(string list)
    {
      string[] names = list.Split(',');
      Array.Sort(names);
      return names;
    }

    private static byte[] Packet(Action<SshDataWriter> write)
    {
      var body = new SshDataWriter();
      write(body);
      var packet = new SshDataWriter();
      packet.WriteString(body.ToByteArray());
      return packet.ToByteArray();
    }

    [Fact]
    public void SftpRequestsDecodeAndRepliesEncodeAsVersion3Says()
    {
      byte[] open = Packet(w =>
      {
        w.WriteByte(3);
        w.WriteInt32(42);
        w.WriteString(Encoding.UTF8.GetBytes("/Home/t\u00e9st.txt"));
        w.WriteInt32(0x1A);
        w.WriteInt32(0x1 | 0x4 | 0x8);
        w.WriteInt64(1234);
        w.WriteInt32(0x1A4);
        w.WriteInt32(100);
        w.WriteInt32(200);
      });
      var frames = new System.Collections.Generic.List<EnterpriseDT.Net.Ftp.Ssh.SFTPMessage>();
      var window = new Transport.Channels.ChannelWindow(new Sink(frames));
      byte[] twice = new byte[open.Length * 2];
      Buffer.BlockCopy(open, 0, twice, 0, open.Length);
      Buffer.BlockCopy(open, 0, twice, open.Length, open.Length);
      window.OnData(twice, 0, 3);
      window.OnData(twice, 3, open.Length);
      Assert.Single(frames);
      window.OnData(twice, open.Length + 3, open.Length - 3);
      Assert.Equal(2, frames.Count);
      var request = Assert.IsType<SftpServerMessages.OpenFileRequest>(frames[1]);
      Assert.Equal(42, request.GetRequestId());
      Assert.Equal("/Home/t\u00e9st.txt", request.Path);
      Assert.Equal(0x1A, request.GetFlags());

      byte[] setstat = Packet(w =>
      {
        w.WriteByte(9);
        w.WriteInt32(7);
        w.WriteString("a");
        w.WriteInt32(0x4 | 0x8);
        w.WriteInt32(0x81ED);
        w.WriteInt32(0);
        w.WriteInt32(86400);
      });
      var set = (SftpSetStatRequests.SetStatRequest)SftpServerMessages.SftpServerMessageFactory.Create(setstat, 4, setstat.Length - 4);
      Assert.True(set.GetAttributes().HasPermissions());
      Assert.Equal(new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc), set.GetAttributes().GetModifyDate());
      Assert.Equal("-rwxr-xr-x", set.GetAttributes().GetPermissionString());

      var status = new SftpServerMessages.SshFxpStatus(7, 2, "no such file", Encoding.UTF8);
      Assert.Equal(new byte[] { 0, 0, 0, 9, 101, 0, 0, 0, 7, 0, 0, 0, 2 }, status.ToByteArray(2));
      var reader = new SSHDataReader(status.ToByteArray(3));
      Assert.Equal(reader.Rest - 4, reader.ReadInt32());
      Assert.Equal(101, reader.ReadByte());
      Assert.Equal(7, reader.ReadInt32());
      Assert.Equal(2, reader.ReadInt32());
      Assert.Equal("no such file", Encoding.UTF8.GetString(reader.ReadString()));

      var attributes = new Sftp.Attributes.SftpFileAttributes();
      attributes.SetDirectory(true);
      attributes.SetPermissionString("rwxr-x---");
      attributes.Size = 0;
      attributes.User = "test";
      string line = new SftpServerMessages.NameEntry("docs", attributes, null).ToString();
      Assert.StartsWith("drwxr-x--- 1 test", line);
      Assert.EndsWith(" docs", line);
    }

    private class Sink : Transport.Channels.IChannelEventSink
    {
      private System.Collections.Generic.List<EnterpriseDT.Net.Ftp.Ssh.SFTPMessage> received;

      public Sink(System.Collections.Generic.List<EnterpriseDT.Net.Ftp.Ssh.SFTPMessage> received)
      {
        this.received = received;
      }

      public EnterpriseDT.Net.Ftp.Ssh.SFTPMessage ParseMessage(byte[] payload)
      {
        return SftpServerMessages.SftpServerMessageFactory.Create(payload);
      }

      public EnterpriseDT.Net.Ftp.Ssh.SFTPMessage ParseMessage(byte[] buffer, int start, int length)
      {
        return SftpServerMessages.SftpServerMessageFactory.Create(buffer, start, length);
      }

      public void DispatchMessage(EnterpriseDT.Net.Ftp.Ssh.SFTPMessage message)
      {
        received.Add(message);
      }
    }

    [Fact]
    public void GeneratedHostKeysSignAfterAPemRoundTripWithTheSitePassphrase()
    {
      var random = new Random(7);
      foreach (KeyPair key in new KeyPair[] { RsaKeyGenerator.Generate(1024, random), DsaKeyGenerator.Generate(1024, random) })
      {
        var pem = new MemoryStream();
        new KeyPairExporter(key).Write(pem, "", SecretProvider.Instance.GetPassword());
        KeyPair loaded = new KeyPairLoader().GetKeyPair(pem.ToArray(), SecretProvider.Instance.GetPassword());
        Assert.Equal(key.PublicKey, loaded.PublicKey);
        byte[] data = Encoding.ASCII.GetBytes("exchange hash");
        byte[] hash = System.Security.Cryptography.SHA1.Create().ComputeHash(data);
        if (key is RSAKeyPair)
          ((RsaKeys.RsaKey)key.PublicKey).Verify(loaded.Sign(data), hash);
        else
          ((PublicKeys.DsaKey)key.PublicKey).Verify(loaded.Sign(data), hash);
      }
    }
  }
}
