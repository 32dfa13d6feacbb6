using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Endpoints;
using EnterpriseDT.Mentalis.Security.Certificates;
using EnterpriseDT.Mentalis.Security.Ssl;
using EnterpriseDT.Net.FtpServer.Utility;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Sockets;
using Xunit;

namespace Tests
{
  /// <summary>
  /// The SSL library as the FTP and HTTP connections use it: certificates loaded, saved and made,
  /// a socket that switches between plain and TLS, and the verdicts on a peer's certificate.
  /// Both ends run here on 127.0.0.1.
  /// </summary>
  public class TlsTests
  {
    private static readonly RemoteEndpoint ServerCertificate = new RemoteEndpoint(
      Certificates.CertificateFactory.CreateCertificate("localhost", "Org", "Unit", "Street", "Town", "State", "AU",
        DateTime.Now.AddDays(-1), DateTime.Now.AddYears(1), 2048));

    private static readonly SecureProtocol AllTls = SecureProtocol.Tls1 | SecureProtocol.Tls11 | SecureProtocol.Tls12;

    [Fact]
    public void GeneratedCertificateKeepsItsKeyAndLoadsBackFromEachFormat()
    {
      string dir = TempDir();
      Assert.Equal("localhost", ServerCertificate.GetCommonName());
      Assert.NotNull(ServerCertificate.GetPrivateKey());

      RemoteEndpoint pfx = RemoteEndpoint.LoadX509FromPKCS12(ServerCertificate.ToPKCS12("pw", true, false), "pw", false);
      Assert.Equal(ServerCertificate, pfx);
      Assert.Equal(ServerCertificate.PublicKey.ExportParameters(false).Modulus, pfx.GetPrivateKey().ExportParameters(false).Modulus);

      string pem = Path.Combine(dir, "c.pem"), cer = Path.Combine(dir, "c.cer");
      File.WriteAllBytes(pem, ServerCertificate.ExportAsX509());
      ServerCertificate.ToCERFile(cer);
      Assert.Equal(ServerCertificate, RemoteEndpoint.FromPEMFile(pem));
      Assert.Equal(ServerCertificate, RemoteEndpoint.FromCERFile(cer));
      Assert.Null(RemoteEndpoint.FromCERFile(cer).GetPrivateKey());
      Assert.ThrowsAny<Exception>(() => RemoteEndpoint.FromCERFile(pem));
      Assert.ThrowsAny<Exception>(() => RemoteEndpoint.FromPEMFile(cer));
    }

    [Fact]
    public void Pkcs12EncryptedWithAesLoadsWithItsKey()
    {
      var builder = new Pkcs12StoreBuilder();
      builder.SetKeyAlgorithm(NistObjectIdentifiers.IdAes256Cbc, PkcsObjectIdentifiers.IdHmacWithSha256);
      Pkcs12Store aes = builder.Build();
      Pkcs12Store legacy = new Pkcs12StoreBuilder().Build();
      legacy.Load(new MemoryStream(ServerCertificate.ToPKCS12("pw", true, false)), "pw".ToCharArray());
      foreach (string alias in legacy.Aliases)
        aes.SetKeyEntry(alias, legacy.GetKey(alias), legacy.GetCertificateChain(alias));
      var data = new MemoryStream();
      aes.Save(data, "pw".ToCharArray(), new SecureRandom());

      RemoteEndpoint loaded = RemoteEndpoint.LoadX509FromPKCS12(data.ToArray(), "pw", true);

      Assert.Equal(ServerCertificate, loaded);
      Assert.NotNull(loaded.GetPrivateKey());
    }

    /// <summary>A throwaway test key whose DP starts with a zero byte.</summary>
    private const string LeadingZeroKey = "<RSAKeyValue><Modulus>hfINzSSo4gyon3FMdvSJmFA5DHaZJaPSYUvldZib05j8JC5UaQ47f22RBNMNDQ1a9A2qVsU9SxPI3CI6W8YC3n2SYV5CQZJbL8WJWM8O42EQ2h4q55nDRVWfx0tkIn1Devl4Jbv1hu6e2clEF67qdj3iwLV311+ud2B7csiCSMc=</Modulus><Exponent>AQAB</Exponent><P>nY4p7r/vdJnjvkJtxlPOQF8+clo6hTLY9bMAqzYlSvlpgwEtY4ao+aqqx3WvEJn0x1yIpg7OzvyccViD0C0pjQ==</P><Q>2aNfcJ3q5cG13Q3oA27Vusjo385aUmwYi9T8U3+3ulkY7MDh3U9T4vu6JBhPN8/q6jxLKUGfUgFGYX8qDM0kow==</Q><DP>AEYpCINI9Vj3LnOLIVcv+qivwR8rDuRBwFupWqLjebfpWRL9czjevmBvn50yysKZzGb6zd8kuPNzijbvM8OAWQ==</DP><DQ>EuztCLsCyTX+HZnu+hVySorcDVJBcndp7wb3Zj9t96t1ymi/e2JBljRzrF3czaqr7/CMTKsjMptfxmyreG+CZw==</DQ><InverseQ>JuITk34S/pJbB3sz1rywVL9t5HAZ3PsHh4C5aYJfcnrVTJLF9BXnV6L4OJK7L72xKpayOoSyEAggs5a9KgZQbA==</InverseQ><D>C532vHgVfaWDanC1JQwIcwFiMUaH+c+/i1i9yfk2ap+2Hp02DPaDCoZCMZzsYNlrrgcRYv0wV7abkRwW26bM0Mag15rvzFP7Atceorhu6IC6Meenu+3CoNKgTZdg9f11FNk8xa5gCeWNGvWvuXw+YtBACR/dAy/AuOGf9pBG9uE=</D></RSAKeyValue>";

    [Fact]
    public void Pkcs12ThatMonoWritesForAKeyWithALeadingZeroLoadsWithItsKey()
    {
      var key = new RSACryptoServiceProvider();
      key.FromXmlString(LeadingZeroKey);
      var certificate = EnterpriseDT.Mentalis.Security.Tools.X509CertificateGenerator.Create(key, "CN=localhost",
        new EnterpriseDT.Mentalis.Security.Tools.CertificateSettings());
      // as the setup wizard and the admin API store a site's certificate (Mono writes that
      // integer unshortened and drops the key when it reads it back)
      byte[] data = certificate.Export(System.Security.Cryptography.X509Certificates.X509ContentType.Pfx, "pw");

      Assert.NotNull(RemoteEndpoint.LoadX509FromPKCS12(data, "pw", false).GetPrivateKey());
    }

    [Fact]
    public void PvkFileAttachesItsPrivateKey()
    {
      string dir = TempDir();
      string cer = Path.Combine(dir, "c.cer"), pvk = Path.Combine(dir, "k.pvk");
      ServerCertificate.ToCERFile(cer);
      var key = new RSACryptoServiceProvider();
      key.ImportParameters(ServerCertificate.GetPrivateKey().ExportParameters(true));
      byte[] blob = key.ExportCspBlob(true);
      var file = new MemoryStream();
      foreach (uint field in new uint[] { 0xb0b5f11e, 0, 1, 0, 0, (uint)blob.Length })
        file.Write(BitConverter.GetBytes(field), 0, 4);
      file.Write(blob, 0, blob.Length);
      File.WriteAllBytes(pvk, file.ToArray());

      RemoteEndpoint certificate = RemoteEndpoint.FromCERFile(cer);
      certificate.SetPrivateKeyFromPVKFile(pvk, null);

      Assert.Equal(key.ExportParameters(false).Modulus, certificate.GetPrivateKey().ExportParameters(false).Modulus);
    }

    [Fact]
    public void CertificateRequestNamesTheSubjectAndIsSignedByTheKey()
    {
      var key = new RSACryptoServiceProvider(1024);
      var name = new X509DistinguishedName { CommonName = "ftp.example.com", Organization = "Org", Country = "AU" };

      string pem = Encoding.ASCII.GetString(CertificateRequestGenerator.GenerateCsr(key, name));

      Assert.StartsWith("-----BEGIN CERTIFICATE REQUEST-----", pem);
      string base64 = string.Concat(pem.Split('\n').Where(line => !line.StartsWith("-----")));
      var request = new Pkcs10CertificationRequest(Convert.FromBase64String(base64));
      Assert.True(request.Verify());
      Assert.Equal("C=AU,O=Org,CN=ftp.example.com", request.GetCertificationRequestInfo().Subject.ToString());
    }

    [Fact]
    public void PlainConnectionSwitchesToTlsAndBackToPlain()
    {
      using (var pair = new Pair())
      {
        var server = new SecureSocket(pair.Server, new SslContext(SecureProtocol.None), null);
        var client = new SecureSocket(pair.Client, new SslContext(SecureProtocol.None), null);
        Assert.Equal(SecureProtocol.None, server.Protocol);

        SendLine(client, "AUTH TLS");
        Assert.Equal("AUTH TLS", ReadLine(server));
        SendLine(server, "234 go ahead");
        Assert.Equal("234 go ahead", ReadLine(client));
        server.StartSsl(new SslContext(AllTls, ServerCertificate, ConnectionEnd.Server));
        client.StartSsl(ClientContext(CredentialVerification.None));

        SendLine(client, "PWD");
        Assert.Equal("PWD", ReadLine(server));
        Assert.Equal(SecureProtocol.Tls12, server.Protocol);
        Assert.Equal(ServerCertificate, client.RemoteCertificate);

        // CCC: the server leaves TLS before its reply, the client once it has sent the command
        SendLine(client, "CCC");
        Assert.Equal("CCC", ReadLine(server));
        server.SetSecureMode(false);
        SendLine(server, "200 clear");
        server.ShutdownSSL(SecureProtocol.None);
        client.ShutdownSSL(SecureProtocol.None);
        Assert.Equal("200 clear", ReadLine(client));
        SendLine(client, "NOOP");
        Assert.Equal("NOOP", ReadLine(server));
        Assert.Equal(SecureProtocol.None, server.Protocol);
      }
    }

    [Fact]
    public void ImplicitTlsProtectsTheGreetingAndClosesWithNotification()
    {
      using (var pair = new Pair())
      {
        var server = new SecureSocket(pair.Server, new SslContext(AllTls, ServerCertificate, ConnectionEnd.Server), null);
        byte[] greeting = Encoding.ASCII.GetBytes("220 ready\r\n");
        IAsyncResult sent = server.BeginSend(greeting, 0, greeting.Length, SocketFlags.None, null, null);
        var client = new SecureSocket(pair.Client, ClientContext(CredentialVerification.None), null);
        Assert.Equal("220 ready", ReadLine(client));
        server.EndSend(sent);

        IAsyncResult closing = server.BeginClose(5000, null, null);
        Assert.Equal(0, client.Receive(new byte[10], 0, 10));
        client.Close();
        server.EndClose(closing);
      }
    }

    [Fact]
    public void ServerCertificateIsJudgedAsTheVerificationSettingSays()
    {
      Assert.IsType<EnterpriseDT.Mentalis.Security.Ssl.Shared.SslHandshakeException>(Handshake(ClientContext(CredentialVerification.Auto)));
      Assert.Null(Handshake(ClientContext(CredentialVerification.None)));

      SslContext trusted = ClientContext(CredentialVerification.Auto);
      trusted.VerifyTrustedCertificate = RemoteEndpoint.FromCERFile(WriteCer());
      Assert.Null(Handshake(trusted));

      foreach (bool approve in new[] { true, false })
      {
        SslContext manual = ClientContext(CredentialVerification.Manual);
        CertificateStatus seen = CertificateStatus.ValidCertificate;
        manual.VerifyCertificate = (socket, certificate, chain, verification, status) =>
        {
          seen = status;
          Assert.Equal(ServerCertificate, chain.Certificates[0]);
          verification.Approve(approve);
        };
        Exception failure = Handshake(manual);
        Assert.Equal(CertificateStatus.UntrustedRoot, seen);
        Assert.Equal(approve, failure == null);
      }
    }

    [Fact]
    public void ServerAskingForClientCertificateRefusesClientWithoutOne()
    {
      using (var pair = new Pair())
      {
        var context = new SslContext(AllTls, ServerCertificate, ConnectionEnd.Server);
        context.SecurityFlags |= SecurityFlags.MutualAuthentication;
        context.CredentialsVerification = CredentialVerification.AutoWithoutCName;
        var server = new SecureSocket(pair.Server, context, null);
        IAsyncResult received = server.BeginReceive(new byte[10], 0, 10, SocketFlags.None, null, null);
        Assert.ThrowsAny<Exception>(() => new SecureSocket(pair.Client, ClientContext(CredentialVerification.None), null).Receive(new byte[10], 0, 10));
        Assert.ThrowsAny<Exception>(() => server.EndReceive(received));
      }
    }

    private static Exception Handshake(SslContext clientContext)
    {
      using (var pair = new Pair())
      {
        var server = new SecureSocket(pair.Server, new SslContext(AllTls, ServerCertificate, ConnectionEnd.Server), null);
        server.BeginSend(new byte[] { 1 }, 0, 1, SocketFlags.None, null, null);
        try
        {
          new SecureSocket(pair.Client, clientContext, null);
          return null;
        }
        catch (Exception e)
        {
          return e;
        }
      }
    }

    private static SslContext ClientContext(CredentialVerification verification)
    {
      var context = new SslContext(AllTls);
      context.ConnectionEnd = ConnectionEnd.Client;
      context.ServerCommonName = "localhost";
      context.CredentialsVerification = verification;
      return context;
    }

    private static string WriteCer()
    {
      string path = Path.Combine(TempDir(), "trusted.cer");
      ServerCertificate.ToCERFile(path);
      return path;
    }

    private static void SendLine(SecureSocket socket, string line)
    {
      byte[] data = Encoding.ASCII.GetBytes(line + "\r\n");
      socket.EndSend(socket.BeginSend(data, 0, data.Length, SocketFlags.None, null, null));
    }

    private static string ReadLine(SecureSocket socket)
    {
      var line = new StringBuilder();
      var one = new byte[1];
      while (socket.Receive(one, 0, 1) == 1 && one[0] != '\n')
        line.Append((char)one[0]);
      return line.ToString().TrimEnd('\r');
    }

    private static string TempDir()
    {
      string dir = Path.Combine(Path.GetTempPath(), "edt-tls-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(dir);
      return dir;
    }

    /// <summary>
    /// Two sockets connected over 127.0.0.1 on a free port, with a receive timeout so that a
    /// fault ends a test instead of hanging it.
    /// </summary>
    private class Pair : IDisposable
    {
      public readonly Socket Server, Client;

      public Pair()
      {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        Client.Connect((IPEndPoint)listener.LocalEndpoint);
        Server = listener.AcceptSocket();
        listener.Stop();
        Server.ReceiveTimeout = Client.ReceiveTimeout = 20000;
      }

      public void Dispose()
      {
        Server.Close();
        Client.Close();
      }
    }
  }
}
