using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.Ftp.Ssh;
using EnterpriseDT.Net.Ssh;
using EnterpriseDT.Net.Ssh.Tallelio.PKI;
using Xunit;

namespace Tests
{
  /// <summary>
  /// Debian's OpenSSH server on a free port of 127.0.0.1 with its own configuration: a test user
  /// who logs in by password, by an RSA key (PEM, with a passphrase) or keyboard-interactive
  /// through PAM, the SHA-1 and CBC algorithms the library offers, the sftp subsystem and scp;
  /// stopped on dispose. Creating the test user needs root, as the CI runs.
  /// </summary>
  public class OpenSshFixture : IDisposable
  {
    public const string User = "edtsshc";
    public const string Password = "Secret-9";
    public const string Passphrase = "key pass";
    public readonly string Dir;
    public readonly string Home;
    public readonly int Port;
    private readonly Process process;

    public OpenSshFixture()
    {
      if (SshServerTests.Run("id", User, null, null).Item1 != 0)
      {
        Check("useradd", "-m -s /bin/sh " + User);
        Check("sh", "-c \"echo '" + User + ":" + Password + "' | chpasswd\"");
      }
      Home = "/home/" + User;
      Dir = Path.Combine(Path.GetTempPath(), "edt-sshd-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(Dir);
      Directory.CreateDirectory("/run/sshd");
      Check("ssh-keygen", "-q -t rsa -b 2048 -N \"\" -f " + HostKey);
      Check("ssh-keygen", "-q -t rsa -b 2048 -m PEM -N \"" + Passphrase + "\" -f " + UserKey);
      File.Copy(UserKey + ".pub", Path.Combine(Dir, "authorized_keys"));
      Port = ServerTests.FreePort();
      string config = Path.Combine(Dir, "sshd_config");
      File.WriteAllText(config, string.Join("\n", new[] {
        "Port " + Port, "ListenAddress 127.0.0.1", "HostKey " + HostKey, "PidFile " + Path.Combine(Dir, "sshd.pid"),
        "AuthorizedKeysFile " + Path.Combine(Dir, "authorized_keys"), "StrictModes no", "UsePAM yes",
        "PasswordAuthentication yes", "KbdInteractiveAuthentication yes", "PubkeyAuthentication yes",
        "KexAlgorithms +diffie-hellman-group14-sha1,diffie-hellman-group-exchange-sha1,diffie-hellman-group1-sha1",
        "HostKeyAlgorithms +ssh-rsa", "PubkeyAcceptedAlgorithms +ssh-rsa",
        "Ciphers +aes128-cbc,aes192-cbc,aes256-cbc,3des-cbc", "MACs +hmac-sha1,hmac-md5",
        "Subsystem sftp internal-sftp", "" }));
      process = Process.Start(new ProcessStartInfo("/usr/sbin/sshd", "-D -e -f " + config) { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
      process.ErrorDataReceived += (s, e) => { };
      process.OutputDataReceived += (s, e) => { };
      process.BeginErrorReadLine();
      process.BeginOutputReadLine();
      ProxyTests.WaitForPort(Port);
    }

    public string HostKey { get { return Path.Combine(Dir, "host_rsa"); } }
    public string UserKey { get { return Path.Combine(Dir, "user_rsa"); } }

    internal static void Check(string program, string arguments)
    {
      var result = SshServerTests.Run(program, arguments, null, null);
      Assert.True(result.Item1 == 0, program + " " + arguments + ": " + result.Item2);
    }

    /// <summary>A connection as the test user by password, not yet connected.</summary>
    public SecureFTPConnection Connection(FileTransferProtocol protocol)
    {
      return SshClientTests.Connection(protocol, Port, User, Password);
    }

    public void Dispose()
    {
      if (!process.HasExited)
        process.Kill();
      process.WaitForExit();
      Directory.Delete(Dir, true);
    }
  }

  public class SshClientTests : IClassFixture<OpenSshFixture>, IClassFixture<SshServerFixture>
  {
    private OpenSshFixture openSsh;
    private SshServerFixture server;

    public SshClientTests(OpenSshFixture openSsh, SshServerFixture server)
    {
      this.openSsh = openSsh;
      this.server = server;
    }

    internal static SecureFTPConnection Connection(FileTransferProtocol protocol, int port, string user, string password)
    {
      var c = new SecureFTPConnection();
      c.Protocol = protocol;
      c.ServerAddress = "127.0.0.1";
      c.ServerPort = port;
      c.UserName = user;
      c.Password = password;
      c.Timeout = 30000;
      return c;
    }

    private static string LocalFile(byte[] content)
    {
      string path = Path.Combine(Path.GetTempPath(), "edt-sshc-" + Guid.NewGuid().ToString("N"));
      File.WriteAllBytes(path, content);
      return path;
    }

    private static byte[] RandomBytes(int length)
    {
      var data = new byte[length];
      new Random(length).NextBytes(data);
      return data;
    }

    private static string Shell(string command)
    {
      var result = SshServerTests.Run("sh", "-c \"" + command + "\"", null, null);
      Assert.Equal(0, result.Item1);
      return result.Item2.Trim();
    }

    /// <summary>
    /// Uploads, lists, downloads (the same bytes), renames and deletes in a new folder of the
    /// connection's home folder, then removes the folder.
    /// </summary>
    private static void TransferAndManage(SecureFTPConnection c, string folder)
    {
      byte[] content = RandomBytes(400000);
      string local = LocalFile(content);
      c.CreateDirectory(folder);
      c.ChangeWorkingDirectory(folder);
      c.UploadFile(local, "up.bin");
      FTPFile listed = c.GetFileInfos().Single();
      Assert.Equal("up.bin", listed.Name);
      Assert.Equal(content.Length, listed.Size);
      c.DownloadFile(local + ".down", "up.bin");
      Assert.Equal(content, File.ReadAllBytes(local + ".down"));
      c.RenameFile("up.bin", "moved.bin");
      Assert.Equal(content.Length, c.GetSize("moved.bin"));
      c.DeleteFile("moved.bin");
      Assert.Empty(c.GetFileInfos());
      c.ChangeWorkingDirectoryUp();
      c.DeleteDirectory(folder);
      Assert.DoesNotContain(c.GetFileInfos(), f => f.Name == folder);
    }

    [Fact]
    public void SftpTransfersAndManagesFilesOnOpenSsh()
    {
      using (SecureFTPConnection c = openSsh.Connection(FileTransferProtocol.SFTP))
      {
        c.Connect();
        Assert.Equal(openSsh.Home, c.ServerDirectory);
        TransferAndManage(c, "sftp-" + Guid.NewGuid().ToString("N"));
        c.Close();
      }
    }

    [Fact]
    public void SftpChangesModeGroupAndMakesLinksOnOpenSsh()
    {
      string folder = "attr-" + Guid.NewGuid().ToString("N");
      using (SecureFTPConnection c = openSsh.Connection(FileTransferProtocol.SFTP))
      {
        c.Connect();
        c.CreateDirectory(folder);
        c.ChangeWorkingDirectory(folder);
        c.UploadFile(LocalFile(Encoding.ASCII.GetBytes("target")), "file.txt");
        string path = openSsh.Home + "/" + folder + "/file.txt";
        c.ChangeMode("640", "file.txt");
        Assert.Equal("640", Shell("stat -c %a " + path));
        int gid = int.Parse(Shell("id -g " + OpenSshFixture.User));
        c.ChangeOwner(int.Parse(Shell("id -u " + OpenSshFixture.User)), "file.txt");
        c.ChangeGroup(gid, "file.txt");
        Assert.Equal(gid.ToString(), Shell("stat -c %g " + path));
        c.CreateSymbolicLink("link.txt", "file.txt");
        Assert.Equal("file.txt", Shell("readlink " + openSsh.Home + "/" + folder + "/link.txt"));
        FTPFile link = c.GetFileInfos().Single(f => f.Name == "link.txt");
        Assert.True(link.Link);
        Assert.Equal("file.txt", link.LinkedName);
        Assert.Equal("-rw-r-----", c.GetFileInfos().Single(f => f.Name == "file.txt").Permissions);
        c.Close();
      }
      Directory.Delete(openSsh.Home + "/" + folder, true);
    }

    [Fact]
    public void SftpLogsInByKeyAndKeyboardInteractiveAndRefusesAWrongPassword()
    {
      using (SecureFTPConnection c = openSsh.Connection(FileTransferProtocol.SFTP))
      {
        c.AuthenticationMethod = AuthenticationType.PublicKey;
        c.ClientPrivateKeyFile = openSsh.UserKey;
        c.ClientPrivateKeyPassphrase = OpenSshFixture.Passphrase;
        c.Connect();
        Assert.Equal(openSsh.Home, c.ServerDirectory);
        c.Close();
      }
      using (SecureFTPConnection c = openSsh.Connection(FileTransferProtocol.SFTP))
      {
        c.AuthenticationMethod = AuthenticationType.KeyboardInteractive;
        c.KBIPrompts = new[] { new SSHAuthPrompt("Password", OpenSshFixture.Password) };
        c.Connect();
        Assert.True(c.IsConnected);
        c.Close();
      }
      using (SecureFTPConnection c = SshClientTests.Connection(FileTransferProtocol.SFTP, openSsh.Port, OpenSshFixture.User, "wrong"))
        Assert.ThrowsAny<SFTPAuthenticationException>(() => c.Connect());
    }

    [Fact]
    public void AnUnknownHostKeyIsRefusedWhenKnownHostsAreRequired()
    {
      string knownHosts = Path.Combine(openSsh.Dir, "known_hosts");
      File.WriteAllText(knownHosts, "localhost,127.0.0.1 " + File.ReadAllText(openSsh.UserKey + ".pub").Split(' ')[0] + " " +
        File.ReadAllText(openSsh.UserKey + ".pub").Split(' ')[1] + "\n");
      using (SecureFTPConnection c = openSsh.Connection(FileTransferProtocol.SFTP))
      {
        c.ServerValidation = SecureFTPServerValidationType.Automatic;
        c.KnownHosts.LoadKnownHosts(knownHosts);
        Exception refused = Assert.ThrowsAny<FileTransferException>(() => c.Connect());
        Assert.Contains("Host key was not accepted", refused.Message);
        Assert.False(c.IsConnected);
      }
      File.AppendAllText(knownHosts, "127.0.0.1 " + string.Join(" ", File.ReadAllText(openSsh.HostKey + ".pub").Split(' ').Take(2)) + "\n");
      using (SecureFTPConnection c = openSsh.Connection(FileTransferProtocol.SFTP))
      {
        c.ServerValidation = SecureFTPServerValidationType.Automatic;
        c.KnownHosts.LoadKnownHosts(knownHosts);
        c.Connect();
        Assert.True(c.IsConnected);
        c.Close();
      }
    }

    [Fact]
    public void SftpTransfersOnTheProjectServerByPasswordAndKey()
    {
      using (SecureFTPConnection c = SshClientTests.Connection(FileTransferProtocol.SFTP, server.SftpPort, "test", "test"))
      {
        c.Connect();
        Assert.Equal("/Home/test", c.ServerDirectory);
        TransferAndManage(c, "sftp-" + Guid.NewGuid().ToString("N"));
        c.Close();
      }
      using (SecureFTPConnection c = SshClientTests.Connection(FileTransferProtocol.SFTP, server.SftpPort, "test", null))
      {
        c.AuthenticationMethod = AuthenticationType.PublicKey;
        c.ClientPrivateKeyFile = server.KeyFile;
        c.ClientPrivateKeyPassphrase = "";
        c.Connect();
        File.WriteAllText(Path.Combine(server.UserDir, "bykey.txt"), "key");
        Assert.Contains(c.GetFileInfos(), f => f.Name == "bykey.txt");
        c.Close();
      }
    }

    [Fact]
    public void SftpSettingsSavedAndLoadedConnectAgain()
    {
      string knownHosts = LocalFile(new byte[0]), saved = knownHosts + ".xml";
      var hosts = new KnownHostsManager();
      using (SecureFTPConnection c = SshClientTests.Connection(FileTransferProtocol.SFTP, server.SftpPort, "test", "test"))
      {
        c.ServerValidation = SecureFTPServerValidationType.Callback;
        c.ValidatingServer += (s, e) => { hosts.Add("127.0.0.1", e.SSHPublicKey); e.IsValid = true; };
        c.Connect();
        c.Close();
      }
      hosts.WriteKnownHosts(knownHosts);
      Assert.StartsWith("127.0.0.1 ssh-rsa ", File.ReadAllText(knownHosts));
      // saved without server validation, and with the known-hosts file of the server's ssh-rsa key
      foreach (bool validate in new[] { false, true })
      {
        using (SecureFTPConnection c = SshClientTests.Connection(FileTransferProtocol.SFTP, server.SftpPort, "test", "test"))
        {
          if (validate)
          {
            c.ServerValidation = SecureFTPServerValidationType.Automatic;
            c.KnownHosts.LoadKnownHosts(knownHosts);
          }
          c.Save(saved);
        }
        using (var loaded = new SecureFTPConnection())
        {
          loaded.Load(saved);
          loaded.Connect();
          Assert.Equal("/Home/test", loaded.ServerDirectory);
          loaded.Close();
        }
      }
    }

    [Fact]
    public void ScpCopiesUpAndDownOnOpenSshAndTheProjectServer()
    {
      byte[] content = RandomBytes(700000);
      string local = LocalFile(content);
      string name = "scp-" + Guid.NewGuid().ToString("N") + ".bin";
      foreach (SecureFTPConnection c in new[] { openSsh.Connection(FileTransferProtocol.SCP),
        SshClientTests.Connection(FileTransferProtocol.SCP, server.SftpPort, "test", "test") })
      {
        using (c)
        {
          c.Connect();
          c.UploadFile(local, name);
          c.DownloadFile(local + ".down", name);
          Assert.Equal(content, File.ReadAllBytes(local + ".down"));
          Assert.ThrowsAny<FileTransferException>(() => c.DownloadFile(local + ".none", "missing-" + name));
          c.Close();
        }
      }
      Assert.Equal(content, File.ReadAllBytes(Path.Combine(openSsh.Home, name)));
      Assert.Equal(content, File.ReadAllBytes(Path.Combine(server.UserDir, name)));
      File.Delete(Path.Combine(openSsh.Home, name));
    }
  }

  public class SshClientRulesTests
  {
    private static string Run(string program, string arguments)
    {
      var result = SshServerTests.Run(program, arguments, null, null);
      Assert.True(result.Item1 == 0, result.Item2);
      return result.Item2;
    }

    [Fact]
    public void KnownHostsMatchTheHostAndTheKeyOfItsAlgorithm()
    {
      string dir = Path.Combine(Path.GetTempPath(), "edt-known-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      Run("ssh-keygen", "-q -t rsa -b 1024 -N \"\" -f " + Path.Combine(dir, "a"));
      Run("ssh-keygen", "-q -t rsa -b 1024 -N \"\" -f " + Path.Combine(dir, "b"));
      string a = string.Join(" ", File.ReadAllText(Path.Combine(dir, "a.pub")).Split(' ').Take(2));
      var hosts = new KnownHostsManager();
      hosts.LoadKnownHosts(new MemoryStream(Encoding.ASCII.GetBytes("# comment\n\n  host1,10.0.0.1 " + a + "\n")));
      var factory = new PublicKeyFactory();
      PublicKey keyA = factory.ReadPublicKeyFile(Path.Combine(dir, "a.pub"));
      PublicKey keyB = factory.ReadPublicKeyFile(Path.Combine(dir, "b.pub"));
      Assert.Equal(2, hosts.NumHosts);
      Assert.True(hosts.IsKeyLoaded("10.0.0.1", keyA));
      Assert.False(hosts.IsKeyLoaded("10.0.0.1", keyB));
      Assert.False(hosts.IsKeyLoaded("host2", keyA));
      Assert.Equal(keyA, hosts.getHostKey("host1", "ssh-rsa"));
      Assert.Null(hosts.getHostKey("host1", "ssh-dss"));
      Assert.Throws<SFTPException>(() => hosts.LoadKnownHosts(new MemoryStream(Encoding.ASCII.GetBytes("host3 " + a + " comment\n"))));
      Directory.Delete(dir, true);
    }

    [Fact]
    public void PrivateKeyFilesOfEachFormatGiveTheKeyOfTheirPublicHalf()
    {
      string dir = Path.Combine(Path.GetTempPath(), "edt-keys-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      string pem = Path.Combine(dir, "pem"), plain = Path.Combine(dir, "new"), pass = Path.Combine(dir, "pass.txt");
      File.WriteAllText(pass, "pass word\n");
      Run("ssh-keygen", "-q -t rsa -b 2048 -m PEM -N \"pass word\" -f " + pem);
      Run("ssh-keygen", "-q -t rsa -b 1024 -N \"\" -f " + plain);
      Run("puttygen", pem + " --old-passphrase " + pass + " -O private --ppk-param version=2 --new-passphrase " + pass + " -o " + pem + ".ppk");
      Run("puttygen", pem + " --old-passphrase " + pass + " -O private-sshcom --new-passphrase " + pass + " -o " + pem + ".sshcom");
      var keys = new PrivateKeys.PrivateKeyFactory();
      var factory = new PublicKeyFactory();
      PublicKey pemPublic = factory.ReadPublicKeyFile(pem + ".pub");
      foreach (string file in new[] { pem, pem + ".ppk", pem + ".sshcom" })
      {
        KeyPair key = keys.ReadKeyFile(file, "pass word");
        Assert.Equal(pemPublic, key.PublicKey);
        Assert.ThrowsAny<Exception>(() => keys.ReadKeyFile(file, "other"));
      }
      Assert.Equal(factory.ReadPublicKeyFile(plain + ".pub"), keys.ReadKeyFile(plain, null).PublicKey);
      Assert.Equal("Wrong passphrase", Assert.Throws<SFTPException>(() => keys.ReadKeyFile(pem + ".ppk", "other")).Message);
      Assert.Throws<SFTPException>(() => keys.ReadKey(Encoding.ASCII.GetBytes("not a key"), null));
      Directory.Delete(dir, true);
    }

    [Fact]
    public void SftpAttributesMapToTheirFlagsAndModeBits()
    {
      var attributes = new Sftp.Attributes.SftpFileAttributes();
      attributes.Size = 1234;
      attributes.Permissions = 0xA000 | Convert.ToInt32("755", 8);
      attributes.SetOwnerIds(1001, 100);
      attributes.SetModifyTime(946684800);
      attributes.SetAccessTime(946684700);
      byte[] bytes = attributes.ToBytes();
      Assert.Equal(0x1 | 0x2 | 0x4 | 0x8, bytes[3]);
      var read = new Sftp.Attributes.SftpFileAttributes(new EnterpriseDT.Net.Ssh.Tallelio.SSHC.SSHDataReader(bytes));
      Assert.Equal(1234, read.Size);
      Assert.True(read.IsSymbolicLink());
      Assert.False(read.IsDirectory());
      Assert.Equal("lrwxr-xr-x", read.GetPermissionString());
      Assert.Equal("1001", read.User);
      Assert.Equal("100", read.Group);
      Assert.Equal(946684800, read.GetModifyTime());
      Assert.Equal(946684700, read.GetAccessTime());
      Assert.Equal(new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc), read.GetModifyDate());
      var mode = new Sftp.Attributes.SftpFileAttributes();
      mode.Permissions = Convert.ToInt32("600", 8);
      Assert.Equal(new byte[] { 0, 0, 0, 4, 0, 0, 1, 0x80 }, mode.ToBytes());
    }
  }
}
