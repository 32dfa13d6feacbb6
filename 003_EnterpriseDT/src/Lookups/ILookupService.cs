namespace Lookups
{
    internal interface ILookupService
    {
        /// <summary>
        /// The passphrase comes with the raw bytes.
        /// </summary>
        EnterpriseDT.Net.Ssh.Tallelio.PKI.KeyPair ParseKey(byte[] bytes, string passphrase);
    }
}
