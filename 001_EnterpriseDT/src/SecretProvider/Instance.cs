namespace SecretProvider
{
    /// <summary>
    /// The passphrase that protects the secrets kept in the configuration database: the sites'
    /// SSH host keys (PEM) and SSL certificates (PFX) are written with it by the setup wizard and
    /// read with it by the server.
    /// </summary>
    internal static class Instance
    {
        private const string Passphrase = "EnterpriseDT.SecretProvider";

        internal static string GetPassword()
        {
            return Passphrase;
        }
    }
}
