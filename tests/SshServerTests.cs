using System;
using System.IO;
using System.Text;
using EnterpriseDT.Net.Ssh.Tallelio.PKI;
using Xunit;

namespace Tests
{
  public class SshServerTests
  {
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
