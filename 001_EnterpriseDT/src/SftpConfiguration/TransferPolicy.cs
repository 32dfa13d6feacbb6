/*
 * Reads a site's SSH and SFTP options from the inherited Settings row and turns them into values
 * the SSH layer consumes. The host-key methods are strict: an unset key or any parse error ends in
 * a ConfigException. The algorithm and authentication methods are lenient: an unset value, or any
 * exception while reading or converting it, yields the All set, and exceptions are logged as
 * warnings. The port and the enable flags are returned as stored.
 */
using System;
using EnterpriseDT.Net.Ssh;
using EnterpriseDT.Net.FtpServer.Config;

namespace SftpConfiguration
{
    internal class TransferPolicy
		: SecretProvider.SftpConfigBase
    {
        /// <summary>
        /// Warnings from the fallback paths go to the logger named SFTPConfiguration.
        /// </summary>
        private EnterpriseDT.Util.Debug.Logger log = EnterpriseDT.Util.Debug.Logger.GetLogger("SFTPConfiguration");
        /// <summary>
        /// Each instance owns its own parser, used only by the two host-key methods.
        /// </summary>
        private ba.KeyParser keyParser = new ba.KeyParser();

        internal TransferPolicy(EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.SiteRow siteRow) : base(siteRow)
        {
        }
        public q1nBPPaAZGCRnVqAJHM.DsaKeyGenerator DsaHostKey()
        {
            q1nBPPaAZGCRnVqAJHM.DsaKeyGenerator result;
            try
            {
                // The ConfigException thrown here is rethrown as is by the first catch, so the
                // caller sees this message rather than the generic parse message.
                if (Settings.IsSSHKeyPairDSANull())
                {
                    throw new ConfigException("Server's DSA key has not been set");
                }
                // The stored key pair is parsed together with the value of oZa7JrsA8 and cast; a
                // parse failure or a key of another type reaches the general catch and is wrapped
                // as 'Unable to parse DSA key'.
                result = (q1nBPPaAZGCRnVqAJHM.DsaKeyGenerator)keyParser.__n3f1cf0701f5666c5964de9a9(Settings.SSHKeyPairDSA, oZa7JrsA8());
            }
            catch (ConfigException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new ConfigException(e, "Unable to parse DSA key");
            }
            return result;
        }

        public EnterpriseDT.Net.Ssh.Tallelio.SSHC.KeyExchangeMethod[] KeyExchangeMethods()
        {
            EnterpriseDT.Net.Ssh.Tallelio.SSHC.KeyExchangeMethod[] result;
            try
            {
                if (Settings.IsSSHKeyExchangeNull())
                {
                    // An unset value offers every method; otherwise the stored value is cast
                    // straight to the SSHKeyExchangeMethod flags, and any exception from reading
                    // or mapping it is logged and answered with the full set as well.
                    return Ssh.KeyExchange.KeyExchangeMapper.ToMethodArray(SSHKeyExchangeMethod.All);
                }
                result = Ssh.KeyExchange.KeyExchangeMapper.ToMethodArray((SSHKeyExchangeMethod)Settings.SSHKeyExchange);
            }
            catch (Exception ex)
            {
                log.Warn("Failed to read SSHKeyExchange", ex);
                result = Ssh.KeyExchange.KeyExchangeMapper.ToMethodArray(SSHKeyExchangeMethod.All);
            }
            return result;
        }

        public EnterpriseDT.Net.Ssh.Tallelio.SSHC.CompressionAlgorithm[] CompressionAlgorithms()
        {
            EnterpriseDT.Net.Ssh.Tallelio.SSHC.CompressionAlgorithm[] result;
            try
            {
                if (Settings.IsSSHCompressionNull())
                {
                    return App.Ssh.Compression.CompressionAlgorithmMapper.ConvertCompressionAlgorithms(SSHCompressionAlgorithm.All);
                }
                result = App.Ssh.Compression.CompressionAlgorithmMapper.ConvertCompressionAlgorithms((SSHCompressionAlgorithm)Settings.SSHCompression);
            }
            catch (Exception ex)
            {
                log.Warn("Failed to read SSHCompression", ex);
                result = App.Ssh.Compression.CompressionAlgorithmMapper.ConvertCompressionAlgorithms(SSHCompressionAlgorithm.All);
            }
            return result;
        }

        public EnterpriseDT.Net.Ssh.Tallelio.SSHC.CipherAlgorithm[] CipherAlgorithms()
        {
            EnterpriseDT.Net.Ssh.Tallelio.SSHC.CipherAlgorithm[] result;
            try
            {
                if (Settings.IsSSHCipherNull())
                {
                    return CipherMapping.CipherConverter.ToTallelioCiphers(SSHCipherAlgorithm.All);
                }
                result = CipherMapping.CipherConverter.ToTallelioCiphers((SSHCipherAlgorithm)Settings.SSHCipher);
            }
            catch (Exception ex)
            {
                log.Warn("Failed to read SSHCipher", ex);
                result = CipherMapping.CipherConverter.ToTallelioCiphers(SSHCipherAlgorithm.All);
            }
            return result;
        }

        public EnterpriseDT.Net.Ssh.Tallelio.SSHC.PublicKeyAlgorithm[] PublicKeyAlgorithms()
        {
            EnterpriseDT.Net.Ssh.Tallelio.SSHC.PublicKeyAlgorithm[] result;
            try
            {
                if (Settings.IsSSHKeyAlgorithmNull())
                {
                    return m.PublicKeyConverter.F30qeNZmP(SSHPublicKeyAlgorithm.ALL);
                }
                result = m.PublicKeyConverter.F30qeNZmP((SSHPublicKeyAlgorithm)Settings.SSHKeyAlgorithm);
            }
            catch (Exception ex)
            {
                log.Warn("Failed to read SSHKeyAlgorithm", ex);
                result = m.PublicKeyConverter.F30qeNZmP(SSHPublicKeyAlgorithm.ALL);
            }
            return result;
        }

        public EnterpriseDT.Net.Ssh.Tallelio.SSHC.MACAlgorithm[] MacAlgorithms()
        {
            EnterpriseDT.Net.Ssh.Tallelio.SSHC.MACAlgorithm[] result;
            try
            {
                if (Settings.IsSSHMACNull())
                {
                    return k6ToEga3LrpIVmQiqFU.MacConverter.F30qeNZmP(SSHMACAlgorithm.All);
                }
                result = k6ToEga3LrpIVmQiqFU.MacConverter.F30qeNZmP((SSHMACAlgorithm)Settings.SSHMAC);
            }
            catch (Exception ex)
            {
                log.Warn("Failed to read SSHMAC", ex);
                result = k6ToEga3LrpIVmQiqFU.MacConverter.F30qeNZmP(SSHMACAlgorithm.All);
            }
            return result;
        }

        public SSHAuthenticationType AuthenticationTypes()
        {
            SSHAuthenticationType result;
            try
            {
                if (Settings.IsSSHAuthTypesNull())
                {
                    // Unlike the algorithm methods, the stored flags are returned without any
                    // conversion.
                    return SSHAuthenticationType.All;
                }
                result = (SSHAuthenticationType)Settings.SSHAuthTypes;
            }
            catch (Exception ex)
            {
                log.Warn("Failed to read SSHAuthTypes", ex);
                result = SSHAuthenticationType.All;
            }
            return result;
        }

        public M42THXxa8j9fRoLDN5f.RsaKeyGenerator RsaHostKey()
        {
            M42THXxa8j9fRoLDN5f.RsaKeyGenerator result;
            try
            {
                // Same strict path as DsaHostKey: an unset key, or anything that is not already a
                // ConfigException, ends in a ConfigException, the latter with 'Unable to parse RSA
                // key'.
                if (Settings.IsSSHKeyPairRSANull())
                {
                    throw new ConfigException("Server's RSA key has not been set");
                }
                result = (M42THXxa8j9fRoLDN5f.RsaKeyGenerator)keyParser.__n3f1cf0701f5666c5964de9a9(Settings.SSHKeyPairRSA, oZa7JrsA8());
            }
            catch (ConfigException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new ConfigException(e, "Unable to parse RSA key");
            }
            return result;
        }

        public bool SftpEnabled()
        {
            // These three read Settings directly, with no null check, fallback or logging.
            return Settings.SFTPEnabled;
        }

        public bool ScpEnabled()
        {
            return Settings.SCPEnabled;
        }

        public int SftpPort()
        {
            return Settings.PortSFTP;
        }
    }
}
