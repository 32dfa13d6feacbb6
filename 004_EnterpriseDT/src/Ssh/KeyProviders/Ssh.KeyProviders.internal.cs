/*
 * Produces a KeyPair from raw key bytes and a passphrase.
 */
namespace Ssh.KeyProviders
{
    using EnterpriseDT.Net.Ssh.Tallelio.PKI;

    internal interface IKeyPairProvider
    {
        KeyPair GetKeyPair(byte[] keyData, string passphrase);
    }
}
