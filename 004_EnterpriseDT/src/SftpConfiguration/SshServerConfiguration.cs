using System;


using EnterpriseDT.Net.Ftp.Ssh;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Core;

//Tooling
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;
using EnterpriseDT.Net.Ssh.Tallelio.PKI;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.Ssh;
namespace SftpConfiguration
{
	/// <summary>
	/// Reads the SSH settings of a site.
	/// </summary>
	internal class SshServerConfiguration : SftpConfigurationBase
	{
		/// <summary>
		/// Debug logger
		/// </summary>
		private static Logger log = Logger.GetLogger ("SFTPConfiguration");

		/// <summary>
		/// Loads key pairs
		/// </summary>
		private KeyPairLoader pkiKeyPool;
	
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="site">Service definition record from DB</param>
		internal SshServerConfiguration(ConfigDataSet.SiteRow site) : base(site)
		{
			pkiKeyPool = new KeyPairLoader();
		}

		/// <summary>
        /// Get the server's DSA key pair.
		/// </summary>		
        public DSAKeyPair GetDsaKeyPair()
        {
            try
            {
                // A missing DSA key is reported as a ConfigException, and the catch below rethrows
                // it unchanged instead of wrapping it as a parse failure.
                if (this.ServerSettings.IsSSHKeyPairDSANull())
                {
                    // no key pair has been configured
                    throw new ConfigException("Server's DSA key has not been set");
                }

                // try retrieving the DSA key pair with the configured password,
                // then with a blank one
                try 
                {
                    // The key is tried with the configured password first; if that throws for any
                    // reason, it is tried with an empty password.
                    return (DSAKeyPair) pkiKeyPool.GetKeyPair(
                                                this.ServerSettings.SSHKeyPairDSA, 
                                                Password); 
                }
                catch 
                {
                    // If this second attempt also fails, its exception reaches the general catch
                    // and becomes "Unable to parse DSA key".
                    return (DSAKeyPair) pkiKeyPool.GetKeyPair(
                                                this.ServerSettings.SSHKeyPairDSA, 
                                                ""); 
                }
            }
            catch (ConfigException) 
            {
                throw; 
            }
            catch (Exception e)
            {
                // Every failure apart from ConfigException is wrapped, so callers only ever have
                // to catch ConfigException.
                throw new ConfigException(e, "Unable to parse DSA key");                
            }
        }

		/// <summary>
		/// Get client kex settings
		/// </summary>
		public KeyExchangeMethod[] GetKeyExchangeMethods()
		{
			try 
			{
				if (ServerSettings.IsSSHKeyExchangeNull()) 
				{
					// no setting exists, so default to all
					return Ssh.KeyExchange.KeyExchangeMapper.ToMethodArray(
                        SSHKeyExchangeMethod.All);
				}
				else 
				{
					// The stored value is cast to the flags enum without any check;
					// GenerateChoices turns the flags into the list of choices offered.
					return Ssh.KeyExchange.KeyExchangeMapper.ToMethodArray(
                        (SSHKeyExchangeMethod)ServerSettings.SSHKeyExchange);
				}
			}
			catch (Exception e) 
			{
				// A setting that cannot be read falls back to every method, as when it is null, so
				// the server always starts with some kex list.
				log.Warn("Failed to read SSHKeyExchange", e);
    
				// there is no default value for kex - any algorithm will
				// do, so we use them all
				return Ssh.KeyExchange.KeyExchangeMapper.ToMethodArray(
                    SSHKeyExchangeMethod.All);
			}
		}

		/// <summary>
		/// Get client compression settings
		/// </summary>
		public CompressionAlgorithm[] GetCompressionAlgorithms()
		{
			try 
			{
				if (ServerSettings.IsSSHCompressionNull()) 
				{
					// no setting exists, so default to all
					return App.Ssh.Compression.CompressionAlgorithmMapper.ConvertCompressionAlgorithms(
                        SSHCompressionAlgorithm.All);
				}
				else 
				{
					return App.Ssh.Compression.CompressionAlgorithmMapper.ConvertCompressionAlgorithms(
                        (SSHCompressionAlgorithm)ServerSettings.SSHCompression);
				}
			}
			catch (Exception e) 
			{
				log.Warn("Failed to read SSHCompression", e);

				// we Generate defaults
				return App.Ssh.Compression.CompressionAlgorithmMapper.ConvertCompressionAlgorithms(
                    SSHCompressionAlgorithm.All);
			}
		}

		/// <summary>
		/// Get cipher algorithms
		/// </summary>
		public CipherAlgorithm[] GetCipherAlgorithms()
		{
			try 
			{
				if (ServerSettings.IsSSHCipherNull()) 
				{
					// no setting exists, so default to all
					return CipherMapping.CipherConverter.ToTallelioCiphers(
                        SSHCipherAlgorithm.All);
				}
				else 
				{
					return CipherMapping.CipherConverter.ToTallelioCiphers(
                        (SSHCipherAlgorithm)ServerSettings.SSHCipher);
				}
			}
			catch (Exception e) 
			{
				log.Warn("Failed to read SSHCipher", e);

				// we Generate defaults
				return CipherMapping.CipherConverter.ToTallelioCiphers(
                    SSHCipherAlgorithm.All);
			}
		}

		/// <summary>
		/// Get public key algorithms
		/// </summary>
		public PublicKeyAlgorithm[] GetPublicKeyAlgorithms()
		{
			try 
			{
				if (ServerSettings.IsSSHKeyAlgorithmNull()) 
				{
					// no setting exists, so default to all
					return SshKeyMapping.HostKeyAlgorithmConverter.ToTallelioAlgorithms(
                        SSHPublicKeyAlgorithm.ALL);
				}
				else 
				{
					return SshKeyMapping.HostKeyAlgorithmConverter.ToTallelioAlgorithms(
                        (SSHPublicKeyAlgorithm)ServerSettings.SSHKeyAlgorithm);
				}
			}
			catch (Exception e) 
			{
				log.Warn("Failed to read SSHKeyAlgorithm", e);

				// we Generate defaults
				return SshKeyMapping.HostKeyAlgorithmConverter.ToTallelioAlgorithms(
                    SSHPublicKeyAlgorithm.ALL);
			}				
		}

		/// <summary>
		/// Get MAC algorithms
		/// </summary>
		public MACAlgorithm[] GetMacAlgorithms()
        {
			try 
			{
				if (ServerSettings.IsSSHMACNull()) 
				{
					// no setting exists, so default to all
					return MACAlgorithmDescription.GenerateChoices(
                        SSHMACAlgorithm.All);
				}
				else 
				{
					return MACAlgorithmDescription.GenerateChoices(
                        (SSHMACAlgorithm)ServerSettings.SSHMAC);
				}
			}
			catch (Exception e) 
			{
				log.Warn("Failed to read SSHMAC", e);

				// we Generate defaults
				return MACAlgorithmDescription.GenerateChoices(
                    SSHMACAlgorithm.All);
			}				
		}

		/// <summary>
		/// Get authentication settings
		/// </summary>
		public SSHAuthenticationType GetAuthenticationTypes()
        {
			try 
			{
				if (ServerSettings.IsSSHAuthTypesNull()) 
				{
					// no setting exists, so default to all
					return SSHAuthenticationType.All;
				}
				else 
				{
					// The stored integer is cast without checking, so bits with no defined flag
					// pass through as they are.
					return (SSHAuthenticationType)ServerSettings.SSHAuthTypes;
				}
			}
			catch (Exception e) 
			{
				log.Warn("Failed to read SSHAuthTypes", e);

				// we Generate defaults
				return SSHAuthenticationType.All;
			}					
		}
    
		/// <summary>
		/// RSA key pair
		/// </summary>
		public RSAKeyPair RSAKeyPair
		{
			get 
			{
				try 
				{
					if (ServerSettings.IsSSHKeyPairRSANull()) 
					{
						// no key pair has been configured
						throw new ConfigException ("Server's RSA key has not been set");
					}					
					// Unlike the DSA key, the RSA key is tried only with the configured password,
					// with no retry using an empty one.
					return (RSAKeyPair)
						pkiKeyPool.GetKeyPair (ServerSettings.SSHKeyPairRSA, Password);
				}
				catch (ConfigException) 
				{
					throw; 
				}
				catch (Exception e) 
				{
					// As with DSA, parse failures are wrapped in ConfigException while a missing
					// key is rethrown as it is.
					throw new ConfigException (e, "Unable to parse RSA key");
				}
			}
		}

        /// <summary>
        /// Indicates whether SFTP is enabled
        /// </summary>
        public bool SFTPEnabled
        {
            get { return ServerSettings.SFTPEnabled; }
        }

        /// <summary>
        /// Indicates whether SCP is enabled
        /// </summary>
        public bool SCPEnabled
        {
            get { return ServerSettings.SCPEnabled; }
        }

		/// <summary>
		/// Indicates whether SSH shell is enabled
		/// </summary>
		public bool SSHTerminalEnabled
		{
			get { return ServerSettings.SSHTerminalEnabled; }
		}

		/// <summary>
		/// Indicates whether SSH port forwarding is enabled
		/// </summary>
		public bool SSHForwardingEnabled
		{
			get { return ServerSettings.SSHForwardingEnabled; }
		}

		/// <summary>
		/// Gets the SFTP port number from the
		/// config set to listen on
		/// </summary>
		public int GetSftpPort()
		{
			return ServerSettings.PortSFTP; 
		}

		/// <summary>
		/// Retrieves the product version string for the SSH driver
		/// </summary>
		public String GetServerIdentification()
		{
			// This prefix is the SSH protocol version part of the identification line the server
			// sends first.
			String version = "SSH-2.0-"; 

			if (HideProductVersion)
            {
				// With the version hidden, the banner is always "SSH-2.0-Unknown_1.0.0".
				version += "Unknown_1.0.0";
            }
			else
            {
				// For example, name "Srv" and version "2.1" give "SSH-2.0-Srv_2.1"; a name
				// containing spaces would break the banner format.
				version += 
                    String.Format("{0}_{1}",
					              Server.ServerName,
					              Server.ServerVersion
								  );
            }

			return version;
		}
	}
}
