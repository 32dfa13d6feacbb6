/*
 * Supplies fixed login details for testing public-key authentication: every lookup, whatever user
 * is supplied, gets the same home directory plus one RSA and one DSA public key. Each key is an
 * SSH2 public key block with BEGIN and END lines, a comment header and base64 lines joined by
 * CRLF. The block is handed over as ASCII bytes rather than as a parsed key.
 */
using System.Text;
using EnterpriseDT.Net.FtpServer.Core;

namespace EnterpriseDT.Net.FtpServer.Extensions.Test
{
  public class PublicKeyTest : Authenticator
  {
    /// <summary>
    /// The supplied user info is ignored, so every user name yields identical keys and the same
    /// home directory. A new LoadedUserInfo is built on each call.
    /// </summary>
    public override LoadedUserInfo LoadUserInfo(IUserInfo suppliedUserInfo)
    {
      LoadedUserInfo lui = new LoadedUserInfo();
      lui.RSAPublicKeys.Add(GetRSAPublicKey());
      lui.DSAPublicKeys.Add(GetDSAPublicKey());
      lui.HomeDirectory = "/home/javaftp";
      return lui;
    }

    private byte[] GetRSAPublicKey()
    {
      string key = 
        "---- BEGIN SSH2 PUBLIC KEY ----\r\n" +
        "Comment: \"imported-openssh-key\"\r\n" +
        "AAAAB3NzaC1yc2EAAAABIwAAAIEA44J6LBloMWVvhOjMHZPnmgJWw+UWBl9nFEWa\r\n" +
        "62IFDrJDg6+kJ2DQD8vOTsQmNjk88O3v+r0r/rr+QrotuLrdjrXBvrRrQNMfEbMo\r\n" +
        "LhSmUVEFR/Yy3HjVRT6DHhJYPpr1xaXE6++fo5b2ax1zw+d1fPsh53lbAhrCHV9b\r\n" +
        "NIOimDk=\r\n" +
        "---- END SSH2 PUBLIC KEY ----";
      // ASCII is enough because the block holds only header text and base64 characters.
      return Encoding.ASCII.GetBytes(key);
    }

    private byte[] GetDSAPublicKey()
    {
      string key =
        "---- BEGIN SSH2 PUBLIC KEY ----\r\n" +
        "Comment: \"imported-openssh-key\"\r\n" +
        "AAAAB3NzaC1kc3MAAACBAPos9tWoXLcd//dOGbaA+1TCO9vEi0jQOQM85j34E4Ua\r\n" +
        "Sza5yjS3vI9K9XchJirbNYrRQNmgM2yn3fUDdTPU5eES+mZRy9K9qpAesk4Ghpwu\r\n" +
        "btWc3e0APkQTUAoRHL8yiW1tHrRdV6yrowgKDPrIccnL90wYAZFHmUmwIeiESjTB\r\n" +
        "AAAAFQDhvm9w83LDeixC3oPW+FOKk673dQAAAIBObehA6t+eRtNTocY1sb7Dly0O\r\n" +
        "ReeRWo+mHEyUts78ayAN7YFNzTd8UXmUgw8gyGFtO/tXrkeLG46vMhL/0402ek9Z\r\n" +
        "jNcDq2vF1InYIaOxceuRqg99VGQUqrjEWchIG5egDgtOKRAUtUyK7I52CXG3wN9/\r\n" +
        "2Oq+WOoUztJCSwgmwwAAAIEAu4G5CHifmoTsBVcObaRkW8UqrTCmz7C84W6AaXA5\r\n" +
        "uBlwtTIBlAUnKzfqStpC76rucJ6i3R9Nk+gHrDb4v6uA6at2UZDlHZlwPCg88fk7\r\n" +
        "Nbi5umH9B/QSfm+GQOd+ttD54FOcR+lwmerJ+f1mzSX9v9ZrVi+xJJ6Jp+5NDa7g\r\n" +
        "KtM=\r\n" +
        "---- END SSH2 PUBLIC KEY ----" ;
      return Encoding.ASCII.GetBytes(key);
    }
  }
}
