using System;
using System.IO;
using System.Text;
using BlockCiphers;
using Core.Listeners;
using EnterpriseDT.Net.Ssh.Tallelio.PKI;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using Ssh.Packets;
using Xunit;

namespace Tests
{
  public class SshTransportTests
  {
    /// <summary>
    /// One side of an in-memory SSH connection: what it sends is framed (MAC, cipher,
    /// compression in force) and fed to the peer's transport.
    /// </summary>
    private class Side : IKeyExchangeHost, ISessionListener
    {
      public Side Peer;
      public SshTransport Transport;
      public KeyExchange Kex;
      public bool Server;
      public ClientInfo Info;
      public KeyPair HostKey;
      public PublicKey SeenHostKey;
      public byte[] Received;
      BlockTransformBase cipher;
      Crypto.HashAlgorithmBase mac;
      Ssh.Compression.ICompressor compressor;
      int sequence;

      public bool IsServer { get { return Server; } }
      public ClientInfo Versions { get { return Info; } }
      public KeyPair GetHostKey(PublicKeyAlgorithm algorithm) { return HostKey.Algorithm == algorithm ? HostKey : null; }
      public bool AcceptHostKey(ConnectionInfos.ConnectionInfo2 info) { SeenHostKey = info.GetPublicKey(); return true; }

      public void Send(byte[] payload)
      {
        if (compressor != null)
          payload = compressor.Compress(payload);
        SshPacket packet = Transport.BuildPacket(payload, cipher == null ? 8 : cipher.BlockSize, true);
        if (mac != null)
          packet.ComputeMac(mac, sequence);
        sequence++;
        Peer.Inbox.Enqueue(packet.Encrypt(cipher));
      }

      public System.Collections.Generic.Queue<byte[]> Inbox = new System.Collections.Generic.Queue<byte[]>();

      /// <summary>
      /// Delivers what was sent to both sides until nothing is left, each packet in two pieces
      /// as a socket may.
      /// </summary>
      public void Pump()
      {
        while (Inbox.Count > 0 || Peer.Inbox.Count > 0)
        {
          foreach (Side side in new[] { this, Peer })
          {
            if (side.Inbox.Count == 0)
              continue;
            byte[] wire = side.Inbox.Dequeue();
            side.Transport.ProcessData(wire, 0, 3);
            side.Transport.ProcessData(wire, 3, wire.Length - 3);
          }
        }
      }

      public void SetKeys(byte[] sessionId, BlockTransformBase outCipher, BlockTransformBase inCipher, Crypto.HashAlgorithmBase outMac,
        Crypto.HashAlgorithmBase inMac, Ssh.Compression.ICompressor outCompressor, Ssh.Compression.ICompressor inCompressor)
      {
        cipher = outCipher;
        mac = outMac;
        compressor = outCompressor;
        Transport.SetIncomingKeys(inCipher, inMac);
        Transport.SetDecompressor(inCompressor);
      }

      public void OnSession(SshPacket packet)
      {
        if (packet.GetData()[0] >= 20 && packet.GetData()[0] < 50)
          Kex.ProcessPacket(packet);
        else
          Received = packet.GetData();
      }

      public void OnClosed() { }
      public void OnError(Exception exception, string message) { throw exception; }
    }

    [Theory]
    [InlineData(KeyExchangeMethod.DiffieHellmanGroup14Sha1, CipherAlgorithm.AES128, MACAlgorithm.HMACSHA1, CompressionAlgorithm.Zlib, PublicKeyAlgorithm.RSA)]
    [InlineData(KeyExchangeMethod.DiffieHellmanGroup1Sha1, CipherAlgorithm.TripleDES, MACAlgorithm.HMACMD5, CompressionAlgorithm.None, PublicKeyAlgorithm.DSA)]
    [InlineData(KeyExchangeMethod.DiffieHellmanGroupExchangeSha1, CipherAlgorithm.AES256, MACAlgorithm.HMACSHA1, CompressionAlgorithm.None, PublicKeyAlgorithm.RSA)]
    public void BothSidesAgreeOnKeysAndTheHostKeySignatureVerifies(KeyExchangeMethod kex, CipherAlgorithm cipher, MACAlgorithm mac,
      CompressionAlgorithm compression, PublicKeyAlgorithm hostKeyAlgorithm)
    {
      var info = new ClientInfo { ClientVersion = "SSH-2.0-TestClient", ServerVersion = "SSH-2.0-TestServer" };
      KeyPair hostKey = hostKeyAlgorithm == PublicKeyAlgorithm.RSA ? (KeyPair)RSAKeyPair.Generate(1024) : DSAKeyPair.Generate();
      var server = new Side { Server = true, Info = info, HostKey = hostKey };
      var client = new Side { Info = info };
      server.Peer = client;
      client.Peer = server;
      foreach (Side side in new[] { server, client })
      {
        var parameters = new ChannelParameters();
        parameters.SetKeyExchangeMethods(new[] { kex });
        parameters.SetCipherAlgorithms(new[] { cipher });
        parameters.SetMACAlgorithms(new[] { mac });
        parameters.SetCompressionAlgorithms(new[] { compression });
        side.Transport = new SshTransport(side);
        side.Kex = new KeyExchange(side, parameters, side.AcceptHostKey);
      }
      server.Kex.Start();
      client.Kex.Start();
      server.Pump();

      Assert.Equal(KeyExchangeResult.Status.FINISHED, server.Kex.GetStatus());
      Assert.Equal(KeyExchangeResult.Status.FINISHED, client.Kex.GetStatus());
      Assert.Equal(server.Kex.SessionId, client.Kex.SessionId);
      Assert.Equal(hostKey.PublicKey, client.SeenHostKey);
      byte[] message = Encoding.ASCII.GetBytes("\u005eSSH_MSG_CHANNEL_DATA with some text after it, long enough for several blocks");
      client.Send(message);
      server.Send(message);
      server.Pump();
      Assert.Equal(message, server.Received);
      Assert.Equal(message, client.Received);
    }

    [Fact]
    public void ATamperedPacketFailsItsMac()
    {
      var writer = new SshPacketBuilder();
      writer.WriteString("payload");
      var mac = new HmacAuthentication.HmacSha1Hasher(new byte[20]);
      SshPacket packet = new SshPacket(writer.ToByteArray(), 8, true);
      packet.ComputeMac(mac, 0);
      byte[] wire = packet.Encrypt(null);
      wire[6] ^= 1;
      var side = new Side();
      side.Transport = new SshTransport(side);
      side.Transport.SetIncomingKeys(null, mac);
      Assert.Throws<SSHException>(() => side.Transport.ProcessData(wire, 0, wire.Length));
      Assert.Null(side.Received);
    }

    [Fact]
    public void APemKeyReadsBackWithItsPassphraseAndNotWithoutIt()
    {
      KeyPair key = RSAKeyPair.Generate(1024);
      var pem = new MemoryStream();
      new KeyPairExporter(key).Write(pem, "", "secret");
      string text = Encoding.ASCII.GetString(pem.ToArray());
      Assert.Contains("DEK-Info: DES-EDE3-CBC,", text);
      KeyPair loaded = new KeyPairLoader().GetKeyPair(pem.ToArray(), "secret");
      Assert.Equal(key.PublicKey, loaded.PublicKey);
      byte[] data = Encoding.ASCII.GetBytes("signed data");
      byte[] hash = System.Security.Cryptography.SHA1.Create().ComputeHash(data);
      ((RsaKeys.RsaKey)key.PublicKey).Verify(loaded.Sign(data), hash);
      Assert.ThrowsAny<Exception>(() => new KeyPairLoader().GetKeyPair(pem.ToArray(), "wrong"));
    }
  }
}
