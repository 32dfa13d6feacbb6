using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Security.Cryptography;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Xml;

using EnterpriseDT.Util;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.Ftp.Ssl;
using EnterpriseDT.Net.Ssh;
using EnterpriseDT.Net.Ftp.Ssh;
using EnterpriseDT.Net.Ftp;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// Represents an FTP connection, which can be implicit or explicit.
	/// </summary>
	[Serializable()]
	public partial class SecureFTPConnection : ExFTPConnection, ISerializable
	{
		/// <summary>
		/// Only the parameterless constructor path creates this; the deserialization constructor
		/// leaves it null.
		/// </summary>
		private System.ComponentModel.Container components;

		private Logger log;

		private SSLFTPSSLVersion minSslVersion = SSLFTPSSLVersion.DETECT;
		private SSLFTPSSLVersion maxSslVersion = SSLFTPSSLVersion.DETECT;

		private SSLFTPClient sslFTPClient;		
		private SSHFTPClient sshFTPClient;
		private SSHSCPClient sshSCPClient;

		private bool autoSecure = true;
		private bool useUnencryptedCommands = false;
		private bool useUnencryptedData = false;

		private static ArrayList simpleXmlProperties;

		/// <summary>
		/// The event that occurs when securing the connection
		/// </summary>
		[
		Category("Security"),
		Description("Occurs when the component is securing the connection to the server.")
		]
		public virtual event SSLFTPSecureEventHandler SecuringConnection;

		/// <summary>
		/// The event that occurs when the connection has been secured
		/// </summary>
		[
		Category("Security"),
		Description("Occurs when the component has secured the connection to the server.")
		]
		public virtual event SSLFTPSecureEventHandler SecuredConnection;

		/// <summary>
		/// The event that occurs when validating the server's identity
		/// </summary>
		[
		Category("Security"),
		Description("Occurs when the server's identity needs to be validated if ServerValidation=Callback.")
		]
		public virtual event ServerValidationHandler ValidatingServer;

		/// <summary>
		/// These names drive WriteXml and ParseXml through SerializeProperty and
		/// DeserializeProperty. ArrayList keeps insertion order, so the XML follows this order.
		/// </summary>
		static SecureFTPConnection() 
		{			
			simpleXmlProperties = new ArrayList();			
			simpleXmlProperties.Add("AuthenticationMethod");
			simpleXmlProperties.Add("AutoSecure");
			simpleXmlProperties.Add("CipherSuites");
			simpleXmlProperties.Add("ClientPrivateKeyFile");
			simpleXmlProperties.Add("ClientPrivateKeyPassphrase");
			simpleXmlProperties.Add("DefaultPermissions");
			simpleXmlProperties.Add("PreferredCipherAlgorithms");
			simpleXmlProperties.Add("PreferredHostKeyAlgorithms");
			simpleXmlProperties.Add("PreferredKeyExchangeMethods");
			simpleXmlProperties.Add("RetryAuthentication");
			simpleXmlProperties.Add("ServerCommonName");
			simpleXmlProperties.Add("ServerCompatibility");
			simpleXmlProperties.Add("SSHWindowSize");
			simpleXmlProperties.Add("SSHMaxPacketSize");
			simpleXmlProperties.Add("MaxSSLVersion");
			simpleXmlProperties.Add("MinSSLVersion");
			simpleXmlProperties.Add("SSLVersion");
			simpleXmlProperties.Add("SendInitialWindowAdjust");	
			simpleXmlProperties.Add("ParallelTransferMode");	
			simpleXmlProperties.Add("ServerValidation");
			simpleXmlProperties.Add("UMask");
			simpleXmlProperties.Add("UseSessionResumption");
			simpleXmlProperties.Add("UseClientHelloExtension");
			simpleXmlProperties.Add("UseUnencryptedCommands");
			simpleXmlProperties.Add("UseUnencryptedData");				
		}
	
		/// <summary>
		/// Construct an instance of the FTPConnection component.
		/// </summary>
		public SecureFTPConnection() : this(new SSLFTPClient())
		{
			components = new System.ComponentModel.Container();
		}

		/// <summary>
		/// Creates a new instance of an FTP connection
		/// </summary>
		/// <param name="container">The container in which to place the component</param>
		public SecureFTPConnection(System.ComponentModel.IContainer container) : this()
		{
			container.Add(this);
		}

		/// <summary>
		/// This is the shared setup for both public constructors. The FTPS client goes to the base
		/// class and is also kept here, so both refer to the same object. The two SSH clients are
		/// created here.
		/// </summary>
		private SecureFTPConnection(SSLFTPClient sslFTPClient) : base(sslFTPClient)
		{
			log = Logger.GetLogger("SecureFTPConnection");						
			this.sslFTPClient = sslFTPClient;
			this.sshFTPClient = new SSHFTPClient();
			// The lines below copy KnownHosts, proxy settings and the log tag onto the new SSH
			// clients. LogTag's setter pushes the tag to all three clients.
			this.sshSCPClient = new SSHSCPClient();

			// synchronize the hosts files
			sshSCPClient.KnownHosts = sshFTPClient.KnownHosts;

			// preserve log tags
			LogTag = LogTag;

			// share proxy settings
			sshFTPClient.ProxySettings =
			sshSCPClient.ProxySettings =
				this.sslFTPClient.ProxySettings;

			// forward events
			sshFTPClient.CommandSent += 
				new FTPMessageHandler(ftpClient_CommandSent);
			// The SCP client forwards to the same handlers as the SFTP client, so listeners see
			// traffic from whichever SSH client is active.
			sshSCPClient.CommandSent +=
				new FTPMessageHandler(ftpClient_CommandSent);
			sshFTPClient.ReplyReceived += 
				new FTPMessageHandler(ftpClient_ReplyReceived);
			sshSCPClient.ReplyReceived +=
				new FTPMessageHandler(ftpClient_ReplyReceived);
			// All three clients route server validation to OnValidateServer, which raises this
			// component's ValidatingServer event.
			sshFTPClient.ValidatingServer +=
				new ServerValidationHandler(OnValidateServer);
			sshSCPClient.ValidatingServer +=
				new ServerValidationHandler(OnValidateServer);
			this.sslFTPClient.ValidatingServer +=
				new ServerValidationHandler(OnValidateServer);
			sshFTPClient.BytesTransferred += 
				new BytesTransferredHandler(ftpClient_BytesTransferred);
			sshSCPClient.BytesTransferred +=
				new BytesTransferredHandler(ftpClient_BytesTransferred);

			// This runs with both fields still at DETECT, so constructing an instance resets the
			// process-wide protocol set described in SetDotNETSSLVersion.
			SetDotNETSSLVersion(minSslVersion, maxSslVersion);
		}

		/// <summary>
		/// Deserialization constructor.
		/// <param name="information">Serialization information</param>
		/// <param name="context">Streaming context</param>
		/// </summary>
		public SecureFTPConnection(SerializationInfo information,
				StreamingContext context) : base(information, context)
		{
			// Only the logger and the process-wide SSL protocol are set here; the client fields
			// are not assigned in this constructor.
			log = Logger.GetLogger("SecureFTPConnection");						
			SetDotNETSSLVersion(minSslVersion, maxSslVersion);
		}
		
		/// <summary>
		/// The domain-name or IP address of the FTP server.
		/// </summary>
		[
		DefaultValue(null),
		PropertyOrder(1),
		Category("Connection"),
		Description("The domain-name or IP address of the FTP server.")
		]
		override public String ServerAddress
		{
			get
			{
				return base.ServerAddress;
			}
			set
			{
				// PropertyChanged is raised only on a real change. The value is pushed to the
				// clients either way, which keeps them in step.
				bool changed = base.ServerAddress != value;

				// Every client gets the value, not just the active one, because Protocol only
				// swaps ActiveClient and copies no settings across. The same pattern holds in the
				// other multi-client setters.
				sslFTPClient.RemoteHost = value;
				sshFTPClient.RemoteHost = value;
				sshSCPClient.RemoteHost = value;
				httpClient.RemoteHost = value;

				if (changed)
					OnPropertyChanged("ServerAddress");
			}
		}

		/// <summary>
		/// Port on the server to which to connect the control-channel.
		/// </summary>
		[
		DefaultValue(21),
		PropertyOrder(2),
		Category("Connection"),
		Description("Port on the server to which to connect the control-channel.")
		]
		override public Int32 ServerPort
		{
			get
			{
				return base.ServerPort;
			}
			set
			{
				bool changed = (base.ServerPort != value);

				sslFTPClient.ControlPort = value;
				sshFTPClient.ControlPort = value;
				sshSCPClient.ControlPort = value;
				httpClient.ControlPort = value;

				if (changed)
					OnPropertyChanged("ServerPort");
			}
		}

		/// <summary>
		/// User-name of account on the server.
		/// </summary>
		[
		DefaultValue(null),
		PropertyOrder(3),
		Category("Connection"),
		Description("User-name of account on the server.")
		]
		override public String UserName
		{
			get
			{
				return base.UserName;
			}
			set
			{
				bool changed = base.UserName != value;

				sshFTPClient.UserName = value;
				sshSCPClient.UserName = value;
				base.UserName = value;

				if (changed)
					OnPropertyChanged("UserName");
			}
		}

		/// <summary>
		/// Password of account on the server.
		/// </summary>
		[
		DefaultValue(null),
		PropertyOrder(4),
		Category("Connection"),
		Description("Password of account on the server."),
		PasswordPropertyText(true)
		]
		override public String Password
		{
			get
			{
				return base.Password;
			}
			set
			{
				bool changed = base.Password != value;

				sshFTPClient.Password = value;
				sshSCPClient.Password = value;
				base.Password = value;

				if (changed)
					OnPropertyChanged("Password");
			}
		}

		/// <summary>
		/// File transfer protocol to use.
		/// </summary>
		[
		DefaultValue(FileTransferProtocol.FTP),
		PropertyOrder(0),
		Category("Connection"),
		RefreshProperties(RefreshProperties.All),
		Description("File transfer protocol to use.")
		]
		override public FileTransferProtocol Protocol
		{				
			get
			{
				return this.ftpType;
			}
			set
			{
				CheckConnection(false);

				bool changed = (this.ftpType != value);

				if (value == FileTransferProtocol.SFTP)
				{
					// Both SSH protocols turn this off when selected. Choosing FTP, FTPS or HTTP
					// afterwards leaves it as it is.
					MultiTransferSleepEnabled = false;
					ActiveClient = sshFTPClient;
				}
				else if (value == FileTransferProtocol.SCP)
				{
					MultiTransferSleepEnabled = false;
					ActiveClient = sshSCPClient;
				}
				else if (value == FileTransferProtocol.HTTP)
				{
					ActiveClient = httpClient;
				}
				else
				{
					ActiveClient = sslFTPClient;
				}

				// This runs before ftpType is updated, so it compares against the old protocol's
				// default. Switching FTP to FTPSImplicit on port 21 moves to 990, while a custom
				// port such as 2121 is kept.
				if (ServerPort == GetDefaultServerPort(ftpType))
					ServerPort = GetDefaultServerPort(value);

				this.ftpType = value;

				if (changed)
					OnPropertyChanged("Protocol");
			}
		}

		/// <summary>
		/// Controls maximum transfer rate in bytes/sec.
		/// </summary>
		[
		DefaultValue(-1),
		Category("Transfer"),
		Description("Controls maximum transfer rate in bytes/sec.")
		]
			override public Int32 MaxTransferRate
		{
			get
			{
				return base.MaxTransferRate;
			}
			set
			{
				log.Debug("Setting transfer limit of {0} bytes/sec", value);

				bool changed = base.MaxTransferRate != value;

				sslFTPClient.MaxTransferRate = value;
				sshFTPClient.MaxTransferRate = value;
				sshSCPClient.MaxTransferRate = value;
				httpClient.MaxTransferRate = value;

				if (changed)
					OnPropertyChanged("MaxTransferRate");
			}
		}

		/// <summary>
		/// Enable/disable compression for transfers.
		/// </summary>
		[
		DefaultValue(false),
		Category("Transfer"),
		Description("Enable/disable compression for transfers.")
		]
		public override bool CompressionPreferred
		{
			get
			{
				return compressionPreferred_;
			}
			set
			{
				bool changed = (compressionPreferred_ != value);

				compressionPreferred_ = value;

				// Nothing happens unless the value changes, so setting true again does not retry
				// MODE Z.
				if (changed)
				{					
					if (compressionPreferred_)
					{
						if (ftpType == FileTransferProtocol.SFTP || ftpType == FileTransferProtocol.SCP)
						{
							EnableSFTPCompression();
						}
						else if (ftpType != FileTransferProtocol.HTTP)
						{
							// For FTP and FTPS the command is sent only when connected; a
							// disconnected set just stores the flag. HTTP does nothing here.
							if (IsConnected)
							{
								try
								{
									// ModeZ compression is not supported by all servers, 
									// so rather than throwing an error, just log a warning 
									// when we fail
									sslFTPClient.EnableModeZCompression();
								}
								catch (Exception ex)
								{
									log.Warn("Failed to enable MODE Z compression: " + ex.Message);
								}
							}
						}
					}
					else
					{
						// Turning compression off touches only the SSH preferences. An FTP
						// connection that already enabled MODE Z gets no command.
						if (ftpType == FileTransferProtocol.SFTP || ftpType == FileTransferProtocol.SCP)
						{							
							DisableSFTPCompression();							
						}
					}

					OnPropertyChanged("CompressionPreferred");
				}	
			}
		}

		/// <summary>
		/// This reads only the SFTP client's preferences but writes both SSH clients. If zlib and
		/// None are both allowed, it switches to AllPreferZlib. Zlib without None is left as is. If
		/// zlib is absent, it forces AllPreferZlib and logs a warning.
		/// </summary>
		private void EnableSFTPCompression()
		{			
			SSHCompressionAlgorithm preferred = sshFTPClient.PreferredCompressionAlgorithms;

			if ((preferred & SSHCompressionAlgorithm.Zlib) != 0)
			{
				if ((preferred & SSHCompressionAlgorithm.None) != 0)
				{
					// Change preferred algorithms to zlib first
					sshFTPClient.PreferredCompressionAlgorithms = SSHCompressionAlgorithm.AllPreferZlib;
					sshSCPClient.PreferredCompressionAlgorithms = SSHCompressionAlgorithm.AllPreferZlib;
				}

				log.Info("zlib compression preferred");
			}
			else
			{
				sshFTPClient.PreferredCompressionAlgorithms = SSHCompressionAlgorithm.AllPreferZlib;
				sshSCPClient.PreferredCompressionAlgorithms = SSHCompressionAlgorithm.AllPreferZlib;
				log.Warn("PreferredCompressionAlgorithms changed to prefer zlib");
			}
		}

		/// <summary>
		/// Any preference containing zlib is reset to All, including one the caller set explicitly.
		/// Preferences without zlib are left alone.
		/// </summary>
		private void DisableSFTPCompression()
		{			
			SSHCompressionAlgorithm preferred = sshFTPClient.PreferredCompressionAlgorithms;
			
			if ((preferred & SSHCompressionAlgorithm.Zlib) != 0)
			{
				sshFTPClient.PreferredCompressionAlgorithms = SSHCompressionAlgorithm.All;
				sshSCPClient.PreferredCompressionAlgorithms = SSHCompressionAlgorithm.All;
				log.Info("none compression preferred");
			}
		}

		#region Proxy Settings
		
		/// <exclude />
		[Obsolete("Use ProxySettings")]
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override EnterpriseDT.Util.Socks.SocksContext SocksProxySettings
		{
			get
			{
				return ExActiveClient.SocksContext;
			}
			set
			{
				sslFTPClient.SocksContext = value;
				sshFTPClient.SocksContext = value;
				sshSCPClient.SocksContext = value;
			}
		}
		
		/// <summary>
		/// Settings for HTTP and SOCKS proxies.
		/// </summary>
		[
		Category("Connection"),
		PropertyOrder(9),
		DefaultValue(null),
		Description("Settings for HTTP and SOCKS proxies."),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))
		]
		public override EnterpriseDT.Net.Proxy.ProxySettings ProxySettings
		{			
			get
			{
				return ExActiveClient.ProxySettings;
			}
			set
			{
				// This compares against the active client's settings, which need not be the FTPS
				// client's.
				bool changed = !Object.Equals(ProxySettings, value);

				sslFTPClient.ProxySettings = value;
				sshFTPClient.ProxySettings =
				sshSCPClient.ProxySettings =
				httpClient.ProxySettings = value;

				// Subscribing means edits made inside the settings object later are reported
				// through OnProxySettingsChanged.
				if (value != null)
					value.PropertyChangedHandler += 
						new PropertyChangedEventHandler(OnProxySettingsChanged);

				if (changed)
					OnPropertyChanged("ProxySettings");
			}
		}

		#endregion Proxy Settings

		/// <summary>
		/// The character-encoding to use for commands.
		/// </summary>
		[
		DefaultValue(null),
		Category("FTP/FTPS/SFTP"),
		Description("The character-encoding to use for commands.")
		]
		public override Encoding CommandEncoding
		{
			get
			{
				return base.CommandEncoding;
			}
			set
			{
				bool changed = CommandEncoding != value;

				// Only the FTPS control encoding and the SFTP filename encoding are set; the SCP
				// and HTTP clients keep theirs.
				sslFTPClient.ControlEncoding = value;
				sshFTPClient.FilenameEncoding = value;

				if (changed)
					OnPropertyChanged("CommandEncoding");
			}
		}
	
		/// <exclude />
		[Browsable(false)]
		public override string[] WelcomeMessage
		{
			get
			{
				return ActiveClient.WelcomeMessage;
			}
		}

		/// <summary>
		///  Controls various server security compatibility features.
		/// </summary>
		[
		Category("FTPS/SFTP"),
		DefaultValue(SecureFTPCompatibilityFlags.Standard),
		Description(" Controls various server security compatibility features.")
		]
		public SecureFTPCompatibilityFlags ServerCompatibility
		{
			get
			{
				return sslFTPClient.ServerCompatibility;
			}
			set
			{
				bool changed = (ServerCompatibility != value);
				
				sslFTPClient.ServerCompatibility = value;
				sshFTPClient.ServerCompatibility = value;
				sshSCPClient.ServerCompatibility = value;

				if (changed)
					OnPropertyChanged("ServerCompatibility");
			}
		}

		/// <summary>
		/// Method by which the server's certificate (FTPS) or public key (SFTP/SCP) is validated.
		/// </summary>
		[
		Category("FTPS/SFTP"),
		DefaultValue(SecureFTPServerValidationType.None),
		Description("Method by which the server's certificate (FTPS) or public key (SFTP/SCP) is validated.")
		]
		public SecureFTPServerValidationType ServerValidation
		{
			get
			{
				// the SSH clients' own value (their default is None) for SFTP and SCP
				return ftpType == FileTransferProtocol.SFTP || ftpType == FileTransferProtocol.SCP ? sshFTPClient.ServerValidation : sslFTPClient.ServerValidation;
			}
			set
			{
				// The getter reads the SSH or the FTPS client depending on Protocol. All three
				// clients then receive the same value, so the getter agrees after any protocol
				// change.
				bool changed = (ServerValidation != value);

				CheckConnection(false);

				sslFTPClient.ServerValidation = value;
				sshFTPClient.ServerValidation = value;
				sshSCPClient.ServerValidation = value;
				
				if (changed)
					OnPropertyChanged("ServerValidation");
			}
		}

		/// <summary>
		/// The certificate used to validate the server's certificate (only if it is self-signed).
		/// </summary>
		[Category("FTP/FTPS"),
		Description("The certificate used to validate the server's certificate (only if it is self-signed).")]
		public SSLFTPCertificate ServerValidationCertificate 
		{			
			get
			{
				return sslFTPClient.ServerValidationCertificate;
			}
			set
			{
				bool changed = !Object.Equals(ServerValidationCertificate, value);

				sslFTPClient.ServerValidationCertificate = value;

				if (changed)
					OnPropertyChanged("ServerValidationCertificate");
			}
		}

		/// <summary>
		///  Determines if the component will automatically switch to SSL/TLS in upon connection.
		/// </summary> 
		[
		Category("FTP/FTPS"),
		DefaultValue(true),
		Description(" Determines if the component will automatically switch to SSL/TLS in upon connection.")
		]
		public bool AutoSecure
		{
			get
			{
				return this.autoSecure;
			}
			set
			{
				bool changed = (AutoSecure != value);

				this.autoSecure = value;
				
				if (changed)
					OnPropertyChanged("AutoSecure");
			}
		}

		/// <exclude />
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use FTPConnection.Protocol")]
		[DefaultValue(FileTransferProtocol.FTP)]			
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FileTransferProtocol SecureFTPType
		{				
			get
			{
				return Protocol;
			}
			set
			{
				bool changed = (SecureFTPType != value);

				CheckConnection(false);

				Protocol = value;
				
				if (changed)
					OnPropertyChanged("SecureFTPType");
			}
		}

		/// <summary>
		///  Get/sets the version of SSL to use for the secure handshake.
		/// </summary> 
		[
		DefaultValue(SSLFTPSSLVersion.DETECT),			
		Obsolete("Use MinSSLVersion"),
		Category("FTP/FTPS"),
		Description("Minimum SSL/TLS version to use.")
		]
		public SSLFTPSSLVersion SSLVersion
		{
			// This is the same field as MinSSLVersion, so setting either one changes both.
			get { return minSslVersion; }
			set 
			{ 
				bool changed = (SSLVersion != value);
				
				CheckConnection(false);

				minSslVersion = value;

				if (changed)
				{
					SetSSLVersion(minSslVersion, maxSslVersion);
					OnPropertyChanged("SSLVersion");
				}
			}
		}

		/// <summary>
		/// Minimum SSL/TLS version to use.
		/// </summary>
		[
		DefaultValue(SSLFTPSSLVersion.DETECT),
		Category("FTP/FTPS"),
		Description("Minimum SSL/TLS version to use.")
		]
		public SSLFTPSSLVersion MinSSLVersion 
		{ 
			get { return minSslVersion; }
			set 
			{ 
				bool changed = (MinSSLVersion != value);
				
				CheckConnection(false);

				minSslVersion = value;

				if (changed)
				{
					SetSSLVersion(minSslVersion, maxSslVersion);
					OnPropertyChanged("MinSSLVersion");
				}
			}
		}

		/// <summary>
		/// Maximum SSL/TLS version to use.
		/// </summary>
		[
		DefaultValue(SSLFTPSSLVersion.DETECT),
		Category("FTP/FTPS"),
		Description("Maximum SSL/TLS version to use.")
		]
		public SSLFTPSSLVersion MaxSSLVersion 
		{ 
			get { return maxSslVersion; }
			set 
			{ 
				bool changed = (MaxSSLVersion != value);
				
				CheckConnection(false);

				maxSslVersion = value;

				if (changed)
				{
					SetSSLVersion(minSslVersion, maxSslVersion);
					OnPropertyChanged("MaxSSLVersion");
				}
			}
		}

		/// <summary>
		/// The FTPS client's range is assigned before the process-wide setting. If
		/// SetDotNETSSLVersion throws (for example, min above max), the client and the calling
		/// property's field already hold the new values. The exception is logged and rethrown.
		/// </summary>
		private void SetSSLVersion(SSLFTPSSLVersion min, SSLFTPSSLVersion max) 
		{
			sslFTPClient.MinSSLVersion = min;
			sslFTPClient.MaxSSLVersion = max;

			try 
			{
				SetDotNETSSLVersion(min, max);
			} 
			catch (Exception ex) 
			{
				log.Warn("Failed to set security protocol to TLS: " + ex.Message);
				throw ex;
			}
		}

		private void SetDotNETSSLVersion(SSLFTPSSLVersion min, SSLFTPSSLVersion max)
		{
			// This initial value survives only in the else branch. The first branch resets spt to
			// zero before adding flags.
			SecurityProtocolType spt = SecurityProtocolType.Tls;

			SSLFTPSSLVersion actualMin = min;
			// DETECT as the minimum becomes TLS1, or the maximum itself when that is below TLS1.
			// Min DETECT with max SSL3 gives an actual range of SSL3 to SSL3.
			if (min == SSLFTPSSLVersion.DETECT)
			{
				if (max >= SSLFTPSSLVersion.TLS1)
					actualMin = SSLFTPSSLVersion.TLS1;
				else
					actualMin = max;
			}
			
			SSLFTPSSLVersion actualMax = max;
			// DETECT as the maximum means TLS12. Min TLS11 with max DETECT therefore yields TLS11
			// to TLS12.
			if (max == SSLFTPSSLVersion.DETECT)
				actualMax = SSLFTPSSLVersion.TLS12;
			
			// The message reports the values as passed, not the resolved ones. Min TLS12 with max
			// TLS1 throws here, before ServicePointManager is touched.
			if (actualMin > actualMax)
				throw new SSLFTPException("Minimum SSL version {0} cannot be greater than maximum version {1}.", min, max);

			// A range of flags is built only when the runtime defines this enum value. Otherwise
			// the branch below can express just SSL3 and TLS1.
			if (Enum.IsDefined(typeof(SecurityProtocolType), 3072)) // Tls12
			{
				// Start from an empty set, and let each version inside the range add its flag.
				// With min TLS1 and max TLS11 the result is Tls | Tls11, given the ordering SSL3 <
				// TLS1 < TLS11 < TLS12 that these comparisons assume.
				spt = (SecurityProtocolType)0;
				// Enum.GetValues returns members in ascending value order, and the break at v >
				// actualMax depends on that. DETECT is skipped explicitly below.
				foreach (SSLFTPSSLVersion v in Enum.GetValues(typeof(SSLFTPSSLVersion))) 
				{					
					if (v >= actualMin) // start when we reach min version
					{
						if (v > actualMax)
							break;

						if (v != SSLFTPSSLVersion.DETECT && actualMax >= v && actualMin <= v) 
						{
							switch (v) 
							{
								case SSLFTPSSLVersion.SSL3:
									spt |= SecurityProtocolType.Ssl3;
									break;
								case SSLFTPSSLVersion.TLS1 :
									spt |= SecurityProtocolType.Tls;
									break;
								case SSLFTPSSLVersion.TLS11 :
									spt |= SecurityProtocolType.Tls11;
									break;
								case SSLFTPSSLVersion.TLS12 :
									spt |= SecurityProtocolType.Tls12;
									break;
								// Any member added to SSLFTPSSLVersion that falls inside the range
								// needs a case here, or this throws.
								default :
									throw new SSLFTPException("Unrecognized SSL version, {0}.", v);						
							}
						}
					}
				}
			} 
			else // keep around .NET 4.0 HTTP compatibility  
			{
				// For max TLS11 or above, spt keeps its Tls initial value and only a warning is
				// logged. Min SSL3 adds Ssl3 to whatever max chose, so min SSL3 with max TLS1
				// gives Tls | Ssl3.
				if (max >= SSLFTPSSLVersion.TLS11)
					log.Warn("TLS 1.1 and higher not supported for HTTP/HTTPS");
				else if (max == SSLFTPSSLVersion.TLS1)
					spt = SecurityProtocolType.Tls;
				else if (max == SSLFTPSSLVersion.SSL3)
					spt = SecurityProtocolType.Ssl3;			
			
				if (min == SSLFTPSSLVersion.SSL3)
					spt |= SecurityProtocolType.Ssl3;
			}			

			log.Info("SetSSLProtocol={0}", spt);
			// ServicePointManager.SecurityProtocol is process-wide. Every call here changes the
			// protocols used by every ServicePointManager-based connection in the AppDomain (for
			// example HttpWebRequest), not just this component, and the last instance to set it
			// wins.
			System.Net.ServicePointManager.SecurityProtocol = spt;
		}

		/// <summary>
		///  Get/sets the cipher-suites permissible during establishment of a secure connection.
		/// </summary> 
		[
		DefaultValue(SSLFTPCipherSuite.SECURE_CIPHERS),			
		Category("FTP/FTPS"),
		Description(" Get/sets the cipher-suites permissible during establishment of a secure connection.")
		]
		public SSLFTPCipherSuite CipherSuites
		{
			get
			{
				return sslFTPClient.CipherSuites;
			}
			set
			{
				bool changed = (CipherSuites != value);

				sslFTPClient.CipherSuites = value;

				if (changed)
					OnPropertyChanged("CipherSuites");
			}
		}

		/// <summary>
		///  The name to be used when performing a name-check during the validation of the server certificate.
		/// </summary> 
		[
		DefaultValue(null),			
		Category("FTP/FTPS"),
		Description(" The name to be used when performing a name-check during the validation of the server certificate.")
		]
		public String ServerCommonName
		{
			get
			{
				return sslFTPClient.ServerCommonName;
			}
			set
			{
				bool changed = (ServerCommonName != value);

				sslFTPClient.ServerCommonName = value;

				if (changed)
					OnPropertyChanged("ServerCommonName");
			}
		}

		/// <summary>
		/// Switches SSL session resumption on or off
		/// </summary>
		[
		DefaultValue(true),			
		Category("FTP/FTPS"),
		Description(" Switches SSL session resumption on or off")
		]
		public bool UseSessionResumption
		{
			get
			{
				return sslFTPClient.UseSessionResumption;
			}
			set
			{
				bool changed = (UseSessionResumption != value);

				sslFTPClient.UseSessionResumption = value;

				if (changed)
					OnPropertyChanged("UseSessionResumption");
			}
		}

		/// <summary>
		/// Switches SSL session resumption on or off
		/// </summary>
		[
		DefaultValue(true),			
		Category("FTP/FTPS"),
		Description(" Switches SSL session resumption on or off")
		]
		public bool UseClientHelloExtension
		{
			get
			{
				return sslFTPClient.UseClientHelloExtension;
			}
			set
			{
				bool changed = (UseClientHelloExtension != value);

				sslFTPClient.UseClientHelloExtension = value;
				
				if (changed)
					OnPropertyChanged("UseClientHelloExtension");
			}
		}

		/// <summary>
		/// Switches to an unencrypted command channel
		/// </summary>
		[
		DefaultValue(false),			
		Category("FTP/FTPS"),			
		Description(" Switches to an unencrypted command channel")
		]
		public bool UseUnencryptedCommands
		{
			get
			{
				return useUnencryptedCommands;
			}
			set
			{
				bool changed = (useUnencryptedCommands != value);

				// If the client isn't connected, then just set the value blindly
				if (IsConnected == false)
				{
					log.Debug("Setting useUnencryptedCommands=" + value);
					// While disconnected the flag is only stored. PostLogin applies it after the
					// next login, for FTPSExplicit with AutoSecure.
					useUnencryptedCommands = value;

				}
				else 
				{
					// Is the client connected, then just ignore user attempts to secure
					// the command channel again
					if (value == false)
					{				
						// False is rejected whenever a connection is open, so the switch can only
						// go one way on a live connection.
						string msg = "Cannot switch back to encrypted commands";
						log.Error(msg);
						throw new SSLFTPException(msg);
                                        }

					// Only allow this to be set for FTPSExplicit clients
					if (ftpType != FileTransferProtocol.FTPSExplicit)
					{
						string msg = "Already connected with an incompatible protocol. FTPSExplicit is required";
						log.Error(msg);
						throw new SSLFTPException(msg);
					}

					log.Debug("Switching command channel to unencrypted");
					// This clears the channel at once instead of waiting for PostLogin.
					sslFTPClient.ClearControlChannel();

					log.Debug("Setting UseUnencryptedCommands=" + value);
					useUnencryptedCommands = value;
				}

				if (changed)
					OnPropertyChanged("UseUnencryptedCommands");
			}
		}

		/// <summary>
		/// Switches to an unencrypted data channel
		/// </summary>
		[
		DefaultValue(false),			
		Category("FTP/FTPS"),
		Description(" Switches to an unencrypted data channel")
		]
		public bool UseUnencryptedData
		{
			get
			{
				return useUnencryptedData;
			}
			set
			{
				bool changed = (useUnencryptedData != value);

				// If the client isn't connected, then just set the value blindly
				if (IsConnected == false)
				{
					log.Debug("Setting UseUnencryptedData=" + value);
					// While disconnected this only stores the flag. SecureConnection and the 530
					// retry in Connect read it when choosing data protection.
					useUnencryptedData = value;

				}
				else 
				{
					if (ftpType != FileTransferProtocol.FTPSExplicit)
					{
						string msg = "Already connected with an incompatible protocol. FTPSExplicit is required";
						log.Error(msg);
						throw new SSLFTPException(msg);
					}

					log.Debug("Switching command channel to unencrypted");
					// Unlike commands, data protection can be switched both ways while connected:
					// PROT C for true and PROT P for false, each preceded by PBSZ 0.
					sslFTPClient.Pbsz(0);
					sslFTPClient.Prot(value ? SSLFTPDataProtectionType.Clear : SSLFTPDataProtectionType.Private);

					log.Debug("Setting UseUnencryptedData=" + value);
					useUnencryptedData = value;
				}
				
				if (changed)
					OnPropertyChanged("UseUnencryptedData");
			}
		}

		/// <summary>
		/// The certificate to be presented to the server.
		/// </summary>
		[
		Category("FTP/FTPS"),
		Description(" The certificate to be presented to the server.")
		]
		public SSLFTPCertificate ClientCertificate 
		{			
			get
			{
				return sslFTPClient.ClientCertificate;
			}
			set
			{
				bool changed = !Object.Equals(ClientCertificate, value);

				sslFTPClient.ClientCertificate = value;

				if (changed)
					OnPropertyChanged("ClientCertificate");
			}
		}

		/// <summary>
		/// The certificate presented by the server.
		/// </summary>
		[Browsable(false)]
		public SSLFTPCertificate ServerCertificate 
		{			
			get
			{
				return sslFTPClient.ServerCertificate;
			}
		}

		[Browsable(false)]
		internal override bool IsControlChannelSecure 
		{			
			get
			{
				// This reads only the FTPS client's channel state.
				return sslFTPClient.IsControlChannelSecure;
			}
		}

		/// <summary>
		/// File creation mode mask applied to the default permissions to create the final permission set.
		/// </summary> 
		[
		DefaultValue("0022"),			
		Category("SFTP"),
		Description("File creation mode mask applied to the default permissions to create the final permission set.")
		]
		public String UMask
		{
			get
			{
				return sshFTPClient.UMask;
			}
			set
			{
				bool changed = UMask != value;

				// Only the SFTP client is given this value; the SCP client keeps its own.
				sshFTPClient.UMask = value;

				if (changed)
					OnPropertyChanged("UMask");
			}
		}

		/// <exclude />
		[Browsable(false)]
		[DefaultValue("0777")]
		public String DefaultPermissions
		{
			get
			{
				return sshFTPClient.DefaultPermissions;
			}
		}

		/// <summary>
		/// Current authentication type being used
		/// </summary>
		[
		DefaultValue(AuthenticationType.Password),			
		Category("SFTP"),
		Description("Current authentication type being used")
		]
		public AuthenticationType AuthenticationMethod
		{
			get
			{
				return sshFTPClient.AuthenticationMethod;
			}
			set
			{
				bool changed = (AuthenticationMethod != value);

				sshFTPClient.AuthenticationMethod = value;
				sshSCPClient.AuthenticationMethod = value;

				if (changed)
					OnPropertyChanged("AuthenticationMethod");
			}
		}

		/// <summary>
		/// Path of the private key file used to authenticate the client.
		/// </summary>
		[
		DefaultValue(null),
		Category("SFTP"),
		Description("Path of the private key file used to authenticate the client.")
		]
		public String ClientPrivateKeyFile
		{
			get
			{
				return sshFTPClient.ClientPrivateKeyFile;
			}
			set
			{
				bool changed = ClientPrivateKeyFile != value;

				sshFTPClient.ClientPrivateKeyFile = value;
				sshSCPClient.ClientPrivateKeyFile = value;

				if (changed)
					OnPropertyChanged("ClientPrivateKeyFile");
			}
		}

		/// <summary>
		/// Bytes of the private key file used to authenticate the client.
		/// </summary>
		[
		DefaultValue(null),
		Category("SFTP"),
		Description("Bytes of the private key file used to authenticate the client.")
		]
		public byte[] ClientPrivateKeyBytes
		{
			get
			{
				return sshFTPClient.ClientPrivateKeyBytes;
			}
			set
			{
				bool changed = !Utilities.ByteArrayHelper.AreEqual(ClientPrivateKeyBytes, value);

				sshFTPClient.ClientPrivateKeyBytes = value;
				sshSCPClient.ClientPrivateKeyBytes = value;

				if (changed)
					OnPropertyChanged("ClientPrivateKeyBytes");
			}
		}

		/// <summary>
		/// Passphrase of the private key file used to authenticate the client.
		/// </summary>
		[
		DefaultValue(null),
		Category("SFTP"),
		Description("Passphrase of the private key file used to authenticate the client.")
		]
		public String ClientPrivateKeyPassphrase
		{
			get
			{
				return sshFTPClient.ClientPrivateKeyPassphrase;
			}
			set
			{
				bool changed = ClientPrivateKeyPassphrase != value;

				sshFTPClient.ClientPrivateKeyPassphrase = value;
				sshSCPClient.ClientPrivateKeyPassphrase = value;

				if (changed)
					OnPropertyChanged("ClientPrivateKeyPassphrase");
			}
		}

		/// <summary>
		/// List of prompts used for keyboard interactive authentication
		/// </summary>
		[
		DefaultValue(null),
		Category("SFTP"),
		Description("List of prompts used for keyboard interactive authentication")
		]
		public SSHAuthPrompt[] KBIPrompts
		{
			get
			{
				return sshFTPClient.KBIPrompts;
			}
			set
			{
				bool changed = !AreEqual(KBIPrompts, value);

				sshFTPClient.KBIPrompts = value;
				sshSCPClient.KBIPrompts = value;

				if (changed)
					OnPropertyChanged("KBIPrompts");
			}
		}

		/// <summary>
		/// Check if two arrays are equal
		/// </summary>
		private bool AreEqual(SSHAuthPrompt[] p1, SSHAuthPrompt[] p2)
		{
			// Null arrays are equal only to each other. Elements are compared position by position
			// with Equals, and two nulls at the same index count as equal.
			if (p1 == null && p2 == null)
				return true;

			else if (p1 == null || p2 == null)
				return false;

			else if (p1.Length != p2.Length)
				return false;

			else 
			{
				for (int i = 0; i < p1.Length; i++)
				{
					if (p1[i] != null || p2[i] != null)
					{
						if (p1[i] == null || p2[i] == null)
							return false;

						else if (!p1[i].Equals(p2[i]))
							return false;
					}
				}

				return true;
			}
		}

		/// <summary>
		/// Manager of the list of known hosts used to authenticate the server.
		/// </summary>
		[
		Category("SFTP"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter)),
		Description("Manager of the list of known hosts used to authenticate the server.")
		]
		public KnownHostsManager KnownHosts 
		{			
			get
			{
				// This is the same manager instance the SCP client uses, since the constructor
				// assigns it across, so hosts added here cover both.
				return sshFTPClient.KnownHosts;
			}
		}

		/// <summary>
		/// Retry authentication after prompting.
		/// </summary>
		[
		DefaultValue(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Category("SFTP"),
		Description("Preferred key exchange methods to use")
		]
		public bool RetryAuthentication
		{
			get
			{
				return sshFTPClient.RetryAuth;
			}
			set
			{
				bool changed = (RetryAuthentication != value);

				sshFTPClient.RetryAuth = value;
				sshSCPClient.RetryAuth = value;

				if (changed)
					OnPropertyChanged("RetryAuthentication");
			}
		}

		/// <summary>
		/// Preferred key exchange methods to use
		/// </summary>
		[
		DefaultValue(SSHKeyExchangeMethod.DiffieHellmanGroup1Sha1 | SSHKeyExchangeMethod.DiffieHellmanGroup14Sha1),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Category("SFTP"),
		Description("Preferred key exchange methods to use")
		]
		public SSHKeyExchangeMethod PreferredKeyExchangeMethods
		{
			get
			{
				return sshFTPClient.PreferredKeyExchangeMethods;
			}
			set
			{
				bool changed = (PreferredKeyExchangeMethods != value);

				sshFTPClient.PreferredKeyExchangeMethods = value;
				sshSCPClient.PreferredKeyExchangeMethods = value;

				if (changed)
					OnPropertyChanged("PreferredKeyExchangeMethods");
			}
		}

		/// <summary>
		/// Preferred algorithms to use for server authentication via public key
		/// </summary>
		[
		DefaultValue(SSHPublicKeyAlgorithm.ALL),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Category("SFTP"),
		Description("Preferred algorithms to use for server authentication via public key")
		]
		public SSHPublicKeyAlgorithm PreferredHostKeyAlgorithms
		{
			get
			{
				return sshFTPClient.PreferredHostKeyAlgorithms;
			}
			set
			{
				bool changed = (PreferredHostKeyAlgorithms != value);

				sshFTPClient.PreferredHostKeyAlgorithms = value;
				sshSCPClient.PreferredHostKeyAlgorithms = value;

				if (changed)
					OnPropertyChanged("PreferredHostKeyAlgorithms");
			}
		}

		/// <summary>
		/// Preferred algorithms to use for encryption
		/// </summary>
		[
		DefaultValue(SSHCipherAlgorithm.All),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Category("SFTP"),
		Description("Preferred algorithms to use for encryption")
		]
		public SSHCipherAlgorithm PreferredCipherAlgorithms
		{
			get
			{
				return sshFTPClient.PreferredCipherAlgorithms;
			}
			set
			{
				bool changed = (PreferredCipherAlgorithms != value);

				sshFTPClient.PreferredCipherAlgorithms = value;
				sshSCPClient.PreferredCipherAlgorithms = value;

				if (changed)
					OnPropertyChanged("PreferredCipherAlgorithms");
			}
		}

		/// <summary>
		/// Preferred algorithms to use for compression
		/// </summary>
		[
		DefaultValue(SSHCompressionAlgorithm.All),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Category("SFTP"),
		Description("Preferred algorithms to use for compression")
		]
		public SSHCompressionAlgorithm PreferredCompressionAlgorithms
		{
			get
			{
				return sshFTPClient.PreferredCompressionAlgorithms;
			}
			set
			{
				bool changed = (PreferredCompressionAlgorithms != value);

				sshFTPClient.PreferredCompressionAlgorithms = value;
				sshSCPClient.PreferredCompressionAlgorithms = value;

				if (changed)
					OnPropertyChanged("PreferredCompressionAlgorithms");
			}
		}

		/// <summary>
		/// Preferred MAC algorithms to use
		/// </summary>
		[
		DefaultValue(SSHMACAlgorithm.All),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Category("SFTP"),
		Description("Preferred MAC algorithms to use")
		]
		public SSHMACAlgorithm PreferredMACAlgorithms
		{
			get
			{
				return sshFTPClient.PreferredMACAlgorithms;
			}
			set
			{
				bool changed = (PreferredMACAlgorithms != value);

				sshFTPClient.PreferredMACAlgorithms = value;
				sshSCPClient.PreferredMACAlgorithms = value;

				if (changed)
					OnPropertyChanged("PreferredMACAlgorithms");
			}
		}

		/// <summary>
		/// Server line terminator to use
		/// </summary>
		[
		DefaultValue(LineTerminatorType.Automatic),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Category("SFTP"),
		Description("Server line terminator to use")
		]
		public LineTerminatorType ServerLineTerminator
		{
			get
			{
				return sshFTPClient.ServerLineTerminator;
			}
			set
			{
				bool changed = (ServerLineTerminator != value);

				// Only the SFTP client is given this value; the SCP client keeps its own.
				sshFTPClient.ServerLineTerminator = value;

				if (changed)
					OnPropertyChanged("ServerLineTerminator");
			}
		}

		/// <summary>
		/// SSH window size
		/// </summary>
		[
		DefaultValue(131071),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Category("SFTP"),
		Description("SSH window size")
		]
			public int SSHWindowSize
		{
			get
			{
				return sshFTPClient.WindowSize;
			}
			set
			{
				bool changed = (SSHWindowSize != value);

				sshFTPClient.WindowSize = value;
				sshSCPClient.WindowSize = value;

				if (changed)
					OnPropertyChanged("SSHWindowSize");
			}
		}

		/// <summary>
		/// SSH maximum packet size.
		/// </summary>
		[
		DefaultValue(65535),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Category("SFTP"),
		Description("SSH maximum packet size.")
		]
		public int SSHMaxPacketSize
		{
			get
			{
				return sshFTPClient.MaxPacketSize;
			}
			set
			{
				bool changed = (SSHMaxPacketSize != value);

				sshFTPClient.MaxPacketSize = value;
				sshSCPClient.MaxPacketSize = value;

				if (changed)
					OnPropertyChanged("SSHMaxPacketSize");
			}
		}

		/// <summary>
		/// Sets whether or not an initial WINDOW_ADJUST message is sent.
		/// </summary>
		[
		DefaultValue(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Category("SFTP"),
		Description("Sets whether or not an initial WINDOW_ADJUST message is sent.")
		]
		public bool SendInitialWindowAdjust
		{
			get
			{
				return sshFTPClient.SendInitialWindowAdjust;
			}
			set
			{
				bool changed = (SendInitialWindowAdjust != value);

				sshFTPClient.SendInitialWindowAdjust = value;
				sshSCPClient.SendInitialWindowAdjust = value;

				if (changed)
					OnPropertyChanged("SendInitialWindowAdjust");
			}
		}

		/// <summary>
		/// Parallel transfer mode
		/// </summary>
		[
		DefaultValue(true),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Category("SFTP"),
		Description("Parallel transfer mode")
		]
		public bool ParallelTransferMode
		{
			get
			{
				return sshFTPClient.ParallelTransferMode;
			}
			set
			{
				bool changed = (ParallelTransferMode != value);

				// Only the SFTP client is given this value; the SCP client keeps its own.
				sshFTPClient.ParallelTransferMode = value;

				if (changed)
					OnPropertyChanged("ParallelTransferMode");
			}
		}

		/// <summary>
		/// Invokes an SSH command on the server. SFTP only.
		/// </summary>
		/// <param name="command">Command to execute</param>
		/// <param name="arguments">Arguments to command</param>
		/// <returns>Output from command</returns>
		/// <exception cref="SFTPException">If an error occurs</exception>
		/// <exception cref="ObjectDisposedException">If the client is disposed</exception>
		[MethodIdentifier(MethodIdentifier.InvokeCommandSSH, typeof(string), typeof(string[]))]
		public virtual string InvokeCommandSSH(string command, params string[] arguments)
		{
			// Unlike the other SSH helpers here, this accepts SCP as well as SFTP.
			if (ftpType != FileTransferProtocol.SFTP && ftpType != FileTransferProtocol.SCP)
				throw new SFTPException("SFTP/SCP protocol required for InvokeCommandSSH");
			
			// Arguments are joined with single spaces and no quoting. Command "ls" with arguments
			// "-l" and "/tmp" sends "ls -l /tmp". A null array sends the command alone.
			StringBuilder buf = new StringBuilder(command);
			if (arguments != null)
			{
				foreach (string arg in arguments)
				{
					buf.Append(" ");
					buf.Append(arg);
				}
			}
			
			lock (clientLock)
			{
				if (ftpType == FileTransferProtocol.SFTP)			
				{
					return sshFTPClient.ExecuteCommand(buf.ToString());
				}
				else
				{
					return sshSCPClient.ExecuteCommand(buf.ToString());
				}
			}
		}

		/// <summary>
		/// Changes the file mode mask (SFTP only).
		/// </summary>
		/// <param name="permissions">The new file mode mask</param>
		/// <param name="path">Path to the directory/file on the remote server of which to change the mode</param>
		/// <exception cref="SFTPException">If an error occurs</exception>
		/// <exception cref="ObjectDisposedException">If the client is disposed</exception>
		[MethodIdentifier(MethodIdentifier.ChangeMode, typeof(string), typeof(string))]
		public void ChangeMode(string permissions, string path)
		{
			if (ftpType != FileTransferProtocol.SFTP)
				throw new SFTPException("SFTP protocol required for ChangeMode");
			
			lock (clientLock)
			{
				// The permissions string is parsed as octal, so "0755" becomes 493 and "644"
				// becomes 420. A digit 8 or 9, or non-numeric text, throws FormatException before
				// any request is sent.
				sshFTPClient.ChMod(
					Convert.ToInt32(permissions, 8),
					path);
			}
		}

		/// <summary>
		/// Changes the file owner (SFTP only).
		/// </summary>
		/// <param name="ownerID">The new owner ID</param>
		/// <param name="path">Path to the directory/file on the remote server of which to change the ownership</param>
		/// <exception cref="SFTPException">If an error occurs</exception>
		/// <exception cref="ObjectDisposedException">If the client is disposed</exception>
		[MethodIdentifier(MethodIdentifier.ChangeOwner, typeof(int), typeof(string))]
		public void ChangeOwner(int ownerID, string path)
		{
			if (ftpType != FileTransferProtocol.SFTP)
				throw new SFTPException("SFTP protocol required for ChangeOwner");

			lock (clientLock)
			{
				sshFTPClient.ChangeOwner(ownerID, path);
			}
		}

		/// <summary>
		/// Changes the file group (SFTP only).
		/// </summary>
		/// <param name="groupID">The new group ID</param>
		/// <param name="path">Path to the directory/file on the remote server of which to change the owner-group</param>
		/// <exception cref="SFTPException">If an error occurs</exception>
		/// <exception cref="ObjectDisposedException">If the client is disposed</exception>
		[MethodIdentifier(MethodIdentifier.ChangeGroup, typeof(int), typeof(string))]
		public void ChangeGroup(int groupID, string path)
		{
			if (ftpType != FileTransferProtocol.SFTP)
				throw new SFTPException("SFTP protocol required for ChangeGroup");
				
			lock (clientLock)
			{
				sshFTPClient.ChangeGroup(groupID, path);
			}
		}
		
		/// <summary>
		/// Create a symbolic link on the remote file-system (SFTP only).
		/// </summary>
		/// <param name="linkPath">New link path</param>
		/// <param name="targetPath">Target path</param>
		/// <exception cref="SFTPException">If an error occurs</exception>
		/// <exception cref="ObjectDisposedException">If the client is disposed</exception>
		[MethodIdentifier(MethodIdentifier.CreateSymbolicLink, typeof(string), typeof(string))]
		public void CreateSymbolicLink(string linkPath, string targetPath)
		{
			if (ftpType != FileTransferProtocol.SFTP)
				throw new SFTPException("SFTP protocol required for CreateSymbolicLink");
				
			lock (clientLock)
			{
				sshFTPClient.CreateSymbolicLink(linkPath, targetPath);
			}
		}

		/// <summary>
		/// Controls whether or not streams are closed after data transfers.
		/// </summary>
		[
		DefaultValue(true),
		Category("Transfer"),
		Description("Determines if stream-based transfer-methods should close the stream once the transfer is completed.")
		]
		override public bool CloseStreamsAfterTransfer
		{
			get
			{
				return base.CloseStreamsAfterTransfer;
			}
			set
			{
				bool changed = (CloseStreamsAfterTransfer != value);

				sslFTPClient.CloseStreamsAfterTransfer = value;
				sshFTPClient.CloseStreamsAfterTransfer = value;
				sshSCPClient.CloseStreamsAfterTransfer = value;
				httpClient.CloseStreamsAfterTransfer = value;

				if (changed)
					OnPropertyChanged("CloseStreamsAfterTransfer");
			}
		}

		/// <summary>
		/// Controls whether or not a file is deleted when a failure occurs while it is 
		/// transferred.
		/// </summary>
		[
		DefaultValue(true),
		Category("Transfer"),
		Description("Controls whether or not a file is deleted when a failure occurs while it is transferred.")
		]
		override public bool DeleteOnFailure
		{
			get
			{
				return base.DeleteOnFailure;
			}
			set
			{
				bool changed = (DeleteOnFailure != value);

				sslFTPClient.DeleteOnFailure = value;
				sshFTPClient.DeleteOnFailure = value;
				sshSCPClient.DeleteOnFailure = value;
				httpClient.DeleteOnFailure = value;

				if (changed)
					OnPropertyChanged("DeleteOnFailure");
			}
		}

		/// <summary>
		/// TCP timeout (in milliseconds) on the underlying sockets (0 means none).
		/// </summary>
		[
		DefaultValue(120000),
		Category("Transfer"),
		Description("TCP timeout (in milliseconds) on the underlying sockets (0 means none).")
		]
		override public int Timeout
		{
			get
			{
				return base.Timeout;
			}
			set
			{
				bool changed = (Timeout != value);

				sslFTPClient.Timeout = value;
				sshFTPClient.Timeout = value;
				sshSCPClient.Timeout = value;
				httpClient.Timeout = value;

				if (changed)
					OnPropertyChanged("Timeout");
			}
		}

		/// <summary>
		/// Include hidden files in operations that involve directory listings.
		/// </summary>
		[
		DefaultValue(false),
		Category("FTP/FTPS"),
		Description("Include hidden files in operations that involve directory listings.")
		]
		override public bool ShowHiddenFiles
		{
			get
			{
				return base.ShowHiddenFiles;
			}
			set
			{
				bool changed = (ShowHiddenFiles != value);

				// Only the FTPS client is given this value.
				sslFTPClient.ShowHiddenFiles = value;

				if (changed)
					OnPropertyChanged("ShowHiddenFiles");
			}
		}

		/// <summary>
		/// The size of the buffers used in writing to and reading from the data sockets.
		/// </summary>
		[
		DefaultValue(65535),
		Category("Transfer"),
		Description("The size of the buffers used in writing to and reading from the data sockets.")
		]
		public override int TransferBufferSize
		{
			get
			{
				return base.TransferBufferSize;
			}
			set
			{				
				bool changed = (TransferBufferSize != value);
				
				sslFTPClient.TransferBufferSize = value;
				sshFTPClient.TransferBufferSize = value;
				sshSCPClient.TransferBufferSize = value;
				httpClient.TransferBufferSize = value;

				if (changed)
					OnPropertyChanged("TransferBufferSize");
			}
		}

		/// <summary>
		/// The number of bytes transferred between each notification of the BytesTransferred event.
		/// </summary>
		[
		DefaultValue(4096L),
		Category("Transfer"),
		Description("The number of bytes transferred between each notification of the BytesTransferred event.")
		]
		public override long TransferNotifyInterval
		{
			get
			{
				return base.TransferNotifyInterval;
			}
			set
			{				
				bool changed = (TransferNotifyInterval != value);
				
				sslFTPClient.TransferNotifyInterval = value;
				sshFTPClient.TransferNotifyInterval = value;
				sshSCPClient.TransferNotifyInterval = value;
				httpClient.TransferNotifyInterval = value;

				if (changed)
					OnPropertyChanged("TransferNotifyInterval");
			}
		}

		/// <summary>
		/// Controls if BytesTransferred event is triggered during directory listings.
		/// </summary>
		[
		DefaultValue(false),
		Category("Transfer"),
		Description("Controls if BytesTransferred event is triggered during directory listings.")
		]
		public override bool TransferNotifyListings
		{
			get
			{
				return base.TransferNotifyListings;
			}
			set
			{				
				bool changed = (TransferNotifyListings != value);
				
				sslFTPClient.TransferNotifyListings = value;
				sshFTPClient.TransferNotifyListings = value;
				sshSCPClient.TransferNotifyListings = value;
				httpClient.TransferNotifyListings = value;

				if (changed)
					OnPropertyChanged("TransferNotifyListings");
			}
		}

		/// <summary>
		/// Begins a new asynchronous InvokeCommandSSH request. SFTP only.
		/// </summary>
		/// <param name="command">Command to execute</param>
		/// <param name="arguments">Arguments to command</param>
		/// <param name="callback">Callback delegate</param>
		/// <param name="state">State of the user</param>
		public virtual IAsyncResult BeginInvokeCommandSSH(string command, string[] arguments, AsyncCallback callback, object state)
		{
			// Anything but SFTP is rejected here at call time, before a task is queued.
			CheckFTPType(false);
			// The object array follows the parameter order of the method tagged with the same
			// MethodIdentifier.
			return BeginTask(
				MethodIdentifier.InvokeCommandSSH, false, callback, state, 
				new Object[] { command, arguments });
		}
		
		/// <summary>
		/// Ends an asynchronous InvokeCommandSSH request.
		/// </summary>
		/// <param name="asyncResult">Async result</param>
		/// <exception cref="Exception">Any exception that occured executing the asynchronous operation</exception>		
		public virtual string EndInvokeCommandSSH(IAsyncResult asyncResult)
		{	
			CheckFTPType(false);
			// The next line blocks the caller until the queued task ends.
			CheckAsyncResult(asyncResult, MethodIdentifier.InvokeCommandSSH);
			((FTPTask) asyncResult).WaitForCompletion();
			return (string) ((FTPTask) asyncResult).GetResult();
		}
		
		/// <summary>
		/// Changes the file-mode mask for the given path.
		/// </summary>
		/// <param name="path">Path to change the mask for</param>
		/// <param name="permissions">The new file-mode mask</param>
		/// <param name="callback">Callback delegate</param>
		/// <param name="state">State of user</param>
		public virtual IAsyncResult BeginChangeMode(string permissions, string path, AsyncCallback callback, object state)
		{
			CheckFTPType(false);
			return BeginTask(
				MethodIdentifier.ChangeMode, false, callback, state,
				new Object[] { permissions, path });
		}

		/// <summary>
		/// Ends an asynchronous ChangeMode request.
		/// </summary>
		/// <param name="asyncResult">Async result</param>
		/// <exception cref="Exception">Any exception that occured executing the asynchronous operation</exception>		
		public virtual FTPReply EndChangeMode(IAsyncResult asyncResult)
		{	
			CheckFTPType(false);
			CheckAsyncResult(asyncResult, MethodIdentifier.ChangeMode);
			((FTPTask) asyncResult).WaitForCompletion();
			return (FTPReply) ((FTPTask) asyncResult).GetResult();
		}

		/// <summary>
		/// Begin and asynchronous ChangeOwner operation.
		/// </summary>
		/// <param name="ownerID">The new owner ID</param>
		/// <param name="path">Path in which to change owner</param>
		/// <param name="callback">Callback delegate</param>
		/// <param name="state">State of user</param>
		public virtual IAsyncResult BeginChangeOwner(int ownerID, string path, AsyncCallback callback, object state)
		{
			CheckFTPType(false);
			return BeginTask(
				MethodIdentifier.ChangeOwner, false, callback, state,
				new Object[] { ownerID, path });
		}

		/// <summary>
		/// Ends an asynchronous ChangeOwner request.
		/// </summary>
		/// <param name="asyncResult">Async result</param>
		/// <exception cref="Exception">Any exception that occured executing the asynchronous operation</exception>		
		public virtual FTPReply EndChangeOwner(IAsyncResult asyncResult)
		{	
			CheckFTPType(false);
			CheckAsyncResult(asyncResult, MethodIdentifier.ChangeOwner);
			((FTPTask) asyncResult).WaitForCompletion();
			return (FTPReply) ((FTPTask) asyncResult).GetResult();
		}

		/// <summary>
		/// Begin and asynchronous ChangeGroup operation.
		/// </summary>
		/// <param name="groupID">The new group ID</param>
		/// <param name="path">Path in which to change the group</param>
		/// <param name="callback">Callback delegate</param>
		/// <param name="state">State of user</param>
		public virtual IAsyncResult BeginChangeGroup(int groupID, string path, AsyncCallback callback, object state)
		{
			CheckFTPType(false);
			return BeginTask(
				MethodIdentifier.ChangeGroup, false, callback, state,
				new Object[] { groupID, path });
		}

		/// <summary>
		/// Ends an asynchronous ChangeGroup request.
		/// </summary>
		/// <param name="asyncResult">Async result</param>
		/// <exception cref="Exception">Any exception that occured executing the asynchronous operation</exception>		
		public virtual FTPReply EndChangeGroup(IAsyncResult asyncResult)
		{	
			CheckFTPType(false);
			CheckAsyncResult(asyncResult, MethodIdentifier.ChangeGroup);
			((FTPTask) asyncResult).WaitForCompletion();
			return (FTPReply) ((FTPTask) asyncResult).GetResult();
		}

		/// <summary>
		/// Begin asynchronous create symbolic link operation.
		/// </summary>
		/// <param name="linkPath">Link path to create</param>
		/// <param name="targetPath">Target path to create link to</param>
		/// <param name="callback">Callback delegate</param>
		/// <param name="state">State of user</param>
		public virtual IAsyncResult BeginCreateSymbolicLink(string linkPath, string targetPath, AsyncCallback callback, object state)
		{
			CheckFTPType(false);
			return BeginTask(
				MethodIdentifier.CreateSymbolicLink, false, callback, state,
				new Object[] { linkPath, targetPath });
		}

		/// <summary>
		/// Ends an asynchronous CreateSymbolicLink request.
		/// </summary>
		/// <param name="asyncResult">Async result</param>
		/// <exception cref="Exception">Any exception that occured executing the asynchronous operation</exception>		
		public virtual FTPReply EndCreateSymbolicLink(IAsyncResult asyncResult)
		{	
			CheckFTPType(false);
			CheckAsyncResult(asyncResult, MethodIdentifier.CreateSymbolicLink);
			((FTPTask) asyncResult).WaitForCompletion();
			return (FTPReply) ((FTPTask) asyncResult).GetResult();
		}

		public override ILogTag LogTag
		{
			get 
			{
				return base.LogTag;
			}
			set
			{
				// One assignment chain gives all three clients and the base the same tag. The
				// constructor's LogTag = LogTag relies on this to copy the base tag onto new
				// clients.
				sslFTPClient.LogTag =
					sshFTPClient.LogTag =
					sshSCPClient.LogTag =
					base.LogTag = value;
			}
		}

		/// <summary>
		/// Validates the response from the server
		/// </summary>
		/// <param name="sender">Object that raised event</param>
		/// <param name="e">Arguments for event</param>
		private void OnValidateServer(Object sender, ServerValidationEventArgs e)
		{
			// One ValidatingServer handler on this component therefore sees both FTPS certificate
			// checks and SSH host-key checks.
			RaiseValidatingServer(e);
		}

		/// <summary>
		/// Connect to the default server.
		/// This method handles the autoSecure flag in addition to the auto-login handling 
		/// performed by the base class.
		/// </summary>
		override public void Connect() 
		{
			// The whole connect, secure and login sequence holds clientLock, so no other operation
			// that takes clientLock can interleave with a half-open connection.
			lock (clientLock)
			{
				bool loggedIn = false;

				try 
				{						
					// A null, empty or whitespace-only LocalDirectory falls back to the process's
					// current directory.
					if (LocalDirectory == null || LocalDirectory.Trim() == "")
					{
						LocalDirectory = Directory.GetCurrentDirectory();
						log.Debug("Set LocalDirectory to " + localDir);
					}

					// Can't connect without a host name
					if (ServerAddress == null || ServerAddress.Trim() == "")
						throw new ArgumentNullException("ServerAddress");	

					// Raise an event indicating a connection is being made
					OnConnecting();			

					// This is set on every connect from the protocol at that moment, so changing
					// Protocol between connections takes effect.
					sslFTPClient.IsImplicitFTPS = (ftpType == FileTransferProtocol.FTPSImplicit);

					// If validation is set, but there is no handler, throw an exception
					if (ftpType != FileTransferProtocol.FTP
						&& ftpType != FileTransferProtocol.HTTP 
						&& ServerValidation == SecureFTPServerValidationType.Callback
						&& ValidatingServer == null)
					{
						// This is checked before any network activity, and only for the secure
						// protocols. FTP and HTTP are exempt.
						throw new FTPException("ServerValidation is Callback but the ValidatingServer is not being handled.");
					}

					// must have known hosts if validation is required
					if (ftpType == FileTransferProtocol.SFTP || ftpType == FileTransferProtocol.SCP)
					{
						// Each SSH protocol checks its own client's ServerValidation. With an
						// empty known-hosts list, any mode other than None or Callback fails here,
						// before connecting.
						if (KnownHosts.NumHosts == 0)
						{
							if ((ftpType == FileTransferProtocol.SFTP && 
									sshFTPClient.ServerValidation != SecureFTPServerValidationType.None && 
									sshFTPClient.ServerValidation != SecureFTPServerValidationType.Callback) ||
								(ftpType == FileTransferProtocol.SCP &&
									sshSCPClient.ServerValidation != SecureFTPServerValidationType.None &&
									sshSCPClient.ServerValidation != SecureFTPServerValidationType.Callback))
							{
								log.Debug("ServerValidation=" + ServerValidation);
								throw new FTPException("No known hosts provided - use SecureFTPConnection.KnownHosts to add some (safe), or set ServerValidation to None (unsafe).");
							}
						}
					}

					// HTTP or SSH should try and login immediately, because they have special connection logic
					if (ftpType == FileTransferProtocol.SFTP ||
						ftpType == FileTransferProtocol.HTTP ||
						ftpType == FileTransferProtocol.SCP)
					{
						// For these protocols login happens inside ActiveClient.Connect, so
						// LoggingIn is raised before it. The catch below raises LoggedIn with
						// false, and the success path later raises it with true, so the two events
						// stay paired.
						OnLoggingIn(UserName, Password, false);
					}

					// Connect the underlying client
					try
					{
						ActiveClient.Connect();
					}
					catch (Exception)
					{
						if (ftpType == FileTransferProtocol.SFTP ||
							ftpType == FileTransferProtocol.HTTP ||							
							ftpType == FileTransferProtocol.SCP)
						{
							OnLoggedIn(UserName, Password, false);
						}

						throw;
					}
						
					// Handle auto-secure features of the SECURED protocols					
					if (autoSecure && ftpType == FileTransferProtocol.FTPSImplicit)
					{
						try 
						{
							sslFTPClient.Auth();							
						}
						catch (FTPException fe) 
						{
							// Ignore error and just log it - this isn't required by
							// implicit servers
							log.Warn("Implicit FTP server does not support PBSZ/PROT - ignoring error: " + fe.Message);
						}
					}
					else if (autoSecure && ftpType == FileTransferProtocol.FTPSExplicit)
					{
						try 
						{
							SecureConnection();
						} 
						catch (FTPException fe)
						{
							// Some servers require a login before allowing PBSZ/PROT, so if this
							// happens, then login and then try again
							if (fe.ReplyCode == 530 && !useUnencryptedData)
							{
								// Only a 530 while data protection is wanted takes this path: log
								// in first, then send PBSZ and PROT. When PerformAutoLogin returns
								// true, the later login step is skipped. With UseUnencryptedData
								// set, a 530 is rethrown instead.
								log.Debug("Login required prior to PBSZ/PROT - logging in (" + fe.Message + ")");
								loggedIn = PerformAutoLogin();
								// PBSZ must precede PROT, and TLS uses a buffer size of 0.
								sslFTPClient.Pbsz(0);
								sslFTPClient.Prot(SSLFTPDataProtectionType.Private);
							}
							else
							{
								// Otherwise, just throw the exception normally
								throw;
							}
						}
					}
								
					// Login after the partial connection, depending on the protocol and how the login details
					// were set.
					if (ftpType == FileTransferProtocol.SFTP ||
						ftpType == FileTransferProtocol.HTTP ||
						ftpType == FileTransferProtocol.SCP)
					{
						// Just mark the event as done, since the login is automatic for this protocol
						OnLoggedIn(UserName, Password, true);
						loggedIn = true;
					}
					else if (!loggedIn)
					{
						// By now, the client is either connected and secured (explicit/implicit), or 
						// is connected and not-secured, so login as normal					
						loggedIn = PerformAutoLogin();
					}
								
					OnConnected(null);
				} 
				catch (Exception ex)
				{
					// Close the connection/client if the connect fails
					try 
					{
						// Close is called only if the underlying client got connected. An error
						// from Close is logged and dropped, so the caller sees the original
						// exception after OnConnected has reported it.
						if (ActiveClient.IsConnected)
							Close();
					}
					catch (Exception ex2)
					{
						log.Error(ex2.Message, ex2);
					}

					OnConnected(ex);
					throw;
				}

				// PostLogin runs outside the try, after OnConnected(null) has been raised. An
				// exception from it does not close the connection or raise OnConnected again.
				if (loggedIn)
					PostLogin();
			}
		}

		/// <summary>
		/// Executes operations that occur after login.
		/// </summary>
		public override void PostLogin()
		{
			// If not using SCP, then pass post login execution onto the super-class.
			// this enables post login instructions for FTP and SFTP to work.
			if (ftpType != FileTransferProtocol.SCP)
				base.PostLogin();

			// Drop to clear command channel if required
			if (autoSecure && ftpType == FileTransferProtocol.FTPSExplicit &&
				useUnencryptedCommands)
			{
				// The command channel is cleared after login, so the credentials were sent while
				// it was still encrypted.
				log.Debug("Switching command channel to unencrypted");
				sslFTPClient.ClearControlChannel();				
			}
		}

		/// <summary>
		/// Initiates an SSL or TLS handshake with the server.
		/// </summary>
		public void SecureConnection()
		{	
			// This is a no-op when the control channel is already secure, so calling it twice
			// starts no second handshake.
			if (IsControlChannelSecure == false)
			{
				lock (clientLock)
				{					
					try 
					{
						OnSecuringConnection();
						sslFTPClient.Auth(minSslVersion, maxSslVersion, !useUnencryptedData);
					}
					finally 
					{
						// This is raised even when Auth throws. Its argument carries
						// IsControlChannelSecure, so handlers can tell success from failure.
						OnSecuredConnection();
					}
				}
			}
		}

		/// <summary>
		/// Invokes an FTP admin command against the server (FTP/FTPS only).
		/// </summary>
		/// <param name="command">Command to execute</param>		
		/// <param name="arguments">Arguments to command</param>
		/// <returns>Output from the server</returns>
		/// <exception cref="FTPException">If an error occurs</exception>
		/// <exception cref="ObjectDisposedException">If the client is disposed</exception>
		public virtual IAsyncResult BeginInvokeAdminCommand(string command, string[] arguments, AsyncCallback callback, object state)
		{	
			// There is no protocol check here. An unsupported protocol is rejected only inside
			// InvokeAdminCommand, when the task runs.
			return BeginTask(
				MethodIdentifier.InvokeAdminCommand, false, callback, state, 
				new Object[] { command, arguments });
		}
		
		/// <summary>
		/// Ends an asynchronous InvokeAdminCommand request.
		/// </summary>
		/// <param name="asyncResult">Async result</param>
		/// <exception cref="Exception">Any exception that occured executing the asynchronous operation</exception>		
		public virtual string EndInvokeAdminCommand(IAsyncResult asyncResult)
		{	
			CheckAsyncResult(asyncResult, MethodIdentifier.InvokeAdminCommand);
			((FTPTask) asyncResult).WaitForCompletion();
			return (string) ((FTPTask) asyncResult).GetResult();
		}

		/// <summary>
		/// Invokes an FTP admin command against the server (FTP/FTPS only).
		/// </summary>
		/// <param name="command">Command to execute</param>		
		/// <param name="arguments">Arguments to command</param>
		/// <returns>Output from the server</returns>
		/// <exception cref="FTPException">If an error occurs</exception>
		/// <exception cref="ObjectDisposedException">If the client is disposed</exception>
		[MethodIdentifier(MethodIdentifier.InvokeAdminCommand, typeof(string), typeof(string[]))]
		public string InvokeAdminCommand(string command, params string[] arguments)
		{
			StringBuilder buf = new StringBuilder(command);
			if (arguments != null)
			{
				foreach (string arg in arguments)
				{
					buf.Append(" ");
					buf.Append(arg);
				}
			}

			lock (clientLock)
			{
				if (ftpType == FileTransferProtocol.SFTP)			
				{
					// For SFTP the joined text goes to ResolveServerPath and its result is
					// returned; no SITE command is involved.
					return sshFTPClient.ResolveServerPath(buf.ToString());
				}
				else if (ftpType == FileTransferProtocol.FTP || 
							ftpType == FileTransferProtocol.FTPSImplicit 
						|| ftpType == FileTransferProtocol.FTPSExplicit)
				{
					// This is sent as a SITE command. The result is read from LastValidReply, not
					// from this call, taking the first data line when there is one.
					sslFTPClient.Site(buf.ToString());
					// A one-line reply ("200 result") holds the result in its text.
					return LastValidReply.ReplyData != null ? LastValidReply.ReplyData[0] : LastValidReply.ReplyText;
				}
				else
				{	
					// SCP and HTTP end up here.
					throw new FTPException("Admin commands cannot be used with this protocol (" + 
						ftpType.ToString() + ")");
				}
			}			
		}

		/// <summary>
		/// Raises the <see cref="SecuringConnection"/> event.
		/// </summary>
		/// <seealso cref="SecuringConnection"/>
		protected virtual void OnSecuringConnection()
		{
			// Every raiser here checks areEventsEnabled first, so suppressed events are simply not
			// raised.
			if (areEventsEnabled && SecuringConnection != null)
				InvokeEventHandler(SecuringConnection, this,
					new SSLFTPSecureEventArgs(false));
		}

		/// <summary>
		/// Raises the <see cref="SecuredConnection"/> event.
		/// </summary>
		/// <seealso cref="SecuredConnection"/>
		protected virtual void OnSecuredConnection()
		{
			if (areEventsEnabled && SecuredConnection != null)
				InvokeEventHandler(SecuredConnection, this,
					new SSLFTPSecureEventArgs(IsControlChannelSecure));
		}
		
		internal override App.Ftp.Events.EventAggregator NewEventAggregator()
		{
			return new EventAggregation.EventAggregatorSecurity(this);
		}

		/// <summary>
		/// Raises the <see cref="SecuredConnection"/> event.
		/// </summary>
		protected internal void RaiseSecuredConnection(SSLFTPSecureEventArgs e)
		{
			if (areEventsEnabled && SecuredConnection != null)
				InvokeEventHandler(SecuredConnection, this,
					e);
		}

		/// <summary>
		/// Raises the <see cref="SecuringConnection"/> event.
		/// </summary>
		protected internal void RaiseSecuringConnection(SSLFTPSecureEventArgs e)
		{
			if (areEventsEnabled && SecuringConnection != null)
				InvokeEventHandler(SecuringConnection, this,
					e);
		}

		/// <summary>
		/// Raises the <see cref="ValidatingServer"/> event.
		/// </summary>
		/// <param name="e">Arguments for the event</param>
		/// <seealso cref="ValidatingServer"/>
		protected internal void RaiseValidatingServer(ServerValidationEventArgs e)
		{
			if (areEventsEnabled && ValidatingServer != null)
				InvokeEventHandler(true, false, ValidatingServer, this, e);
		}

		/// <summary>
		/// Returns an XML representation of the client.
		/// </summary>
		/// <param name="writer">XmlWriter to which to write the XML</param>
		public override void WriteXml(XmlWriter writer)
		{			
			// Base properties go first, then the names in simpleXmlProperties in list order.
			// ParseXml reads them back in the same sequence.
			base.WriteXml(writer);

			// serialize all string and scalar types
			foreach (String property in simpleXmlProperties)
				SerializeProperty(writer, property);

			// serialize client certificate
			if (ClientCertificate != null)
			{
				writer.WriteStartElement("ClientCertificate");
				SerializeProperty(writer, "CertFile", ClientCertificate);
				SerializeProperty(writer, "CertFilePassword", ClientCertificate);
				SerializeProperty(writer, "KeyFile", ClientCertificate);
				SerializeProperty(writer, "KeyFilePassword", ClientCertificate);
				writer.WriteEndElement();
			}

			// serialize server validation certificate
			if (ServerValidationCertificate != null)
			{
				writer.WriteStartElement("ServerValidationCertificate");
				SerializeProperty(writer, "CertFile", ServerValidationCertificate);				
				writer.WriteEndElement();
			}

			// serialize client key
			if (ClientPrivateKeyBytes != null)
			{
				// The key bytes are encoded with KeyBlobDecoder.Encode and stored as ASCII text.
				// DeserializeClientPrivateKeyBytes reverses this with Decode.
				writer.WriteElementString(
					"ClientPrivateKeyBytes",
					Encoding.ASCII.GetString(Codecs.KeyBlobDecoder.Encode(ClientPrivateKeyBytes)));
			}

			// serialize keyboard-interactive prompts
			if (KBIPrompts != null)
			{
				writer.WriteStartElement("KBIPrompts");
				foreach (SSHAuthPrompt prompt in KBIPrompts)
				{
					writer.WriteStartElement("SSHAuthPrompt");
					writer.WriteElementString("Prompt", prompt.Prompt);
					writer.WriteElementString("Response", prompt.Response);
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}

			// Write out known hosts file names - these will be sync'd to SCP too
			SerializeProperty(writer, "KnownHostsFile", KnownHosts);
		}

		/// <summary>
		/// Reads the client's state from the given XML element
		/// </summary>
		/// <param name="element">Element to read from</param>
        protected override void ParseXml(XmlElement element)
		{
			base.ParseXml(element);

			// This is set after base.ParseXml, so only the assignments in this method run with
			// loadingProperties true.
			loadingProperties = true;

			// deserialize all string and scalar types
			foreach (String property in simpleXmlProperties)
			{
				DeserializeProperty(element, property); 
			}

			// deserialize client certificate
			DeserializeClientCertificate(element);

			// deserialize server validation certificate
			DeserializeServerValidationCertificate(element);

			// deserialize client key
			DeserializeClientPrivateKeyBytes(element);

			// deserialize kbi prompts
			DeserializeKBIPrompts(element);

			// Read known hosts file names - these will be sync'd to SCP too
			DeserializeProperty(element, "KnownHostsFile", KnownHosts);

			loadingProperties = false;
		}

		/// <summary>
		/// Deserialize the client certificate
		/// </summary>
		private void DeserializeClientCertificate(XmlElement element)
		{
			// deserialize client certificate
			XmlElement certEl = (XmlElement) element.SelectSingleNode("ClientCertificate");
			if (certEl != null)
			{							
				String certFile = null;
				String certFilePasssword = null;

				if (certEl.SelectSingleNode("CertFile") != null)
				{
					certFile = certEl.SelectSingleNode("CertFile").InnerText;
				}

				if (certEl.SelectSingleNode("CertFilePassword") != null)
				{
					certFilePasssword = certEl.SelectSingleNode("CertFilePassword").InnerText;
				}

				// A missing CertFile or CertFilePassword element passes null to CreateFromFile.
				ClientCertificate = SSLFTPCertificate.CreateFromFile(
					certFile, 
					certFilePasssword);

				if (ClientCertificate != null)
				{					
					String keyFile = null;
					String keyFilePasssword = null;

					if (certEl.SelectSingleNode("KeyFile") != null)
					{
						keyFile = certEl.SelectSingleNode("KeyFile").InnerText;
					}

					if (certEl.SelectSingleNode("KeyFilePassword") != null)
					{
						keyFilePasssword = certEl.SelectSingleNode("KeyFilePassword").InnerText;
					}

					// A private key is attached only when a certificate was created and a KeyFile
					// element exists. KeyFilePassword may be null.
					if (keyFile != null)
					{
						ClientCertificate.AssociatePrivateKey(
							keyFile,
							keyFilePasssword);
					}
				}
			}
			else 
			{
				// A missing element clears the current value, so loading XML without
				// ClientCertificate removes one set earlier. The other Deserialize methods behave
				// the same way.
				ClientCertificate = null;
			}

		}

		/// <summary>
		/// Deserialize the server validation certificate
		/// </summary>
		private void DeserializeServerValidationCertificate(XmlElement element)
		{
			// deserialize server validation certificate
			XmlElement certEl = (XmlElement) element.SelectSingleNode("ServerValidationCertificate");
			if (certEl != null)
			{							
				String certFile = null;
				
				if (certEl.SelectSingleNode("CertFile") != null)
				{
					certFile = certEl.SelectSingleNode("CertFile").InnerText;
				}				

				ServerValidationCertificate = SSLFTPCertificate.CreateFromFile(certFile); 
			}
			else 
			{
				ServerValidationCertificate = null;
			}

		}

		/// <summary>
		/// Deserialize client private key
		/// </summary>
		private void DeserializeClientPrivateKeyBytes(XmlElement element)
		{
			XmlElement keyEl = (XmlElement) element.SelectSingleNode("ClientPrivateKeyBytes");
			if (keyEl != null)
			{
				// Set key bytes - these will be synced to SCP too
				string text = keyEl.InnerText;
				ClientPrivateKeyBytes = Codecs.KeyBlobDecoder.Decode(Encoding.ASCII.GetBytes(text));
			}
			else 
			{
				ClientPrivateKeyBytes = null;
			}
		}

		/// <summary>
		/// Deserialize keyboard interactive prompts
		/// </summary>
		private void DeserializeKBIPrompts(XmlElement element)
		{
			// deserialize keyboard interactive prompts
			if (element.SelectSingleNode("KBIPrompts") != null)
			{
				ArrayList arrayList = new ArrayList();
				XmlElement kbiEl = (XmlElement) element.SelectSingleNode("KBIPrompts");
				foreach (XmlElement promptEl in kbiEl.SelectNodes("SSHAuthPrompt"))
				{

					String prompt = null;
					String response = null;
					if (promptEl.SelectSingleNode("Prompt") != null)
					{
						prompt =  promptEl.SelectSingleNode("Prompt").InnerText;
					}

					if (promptEl.SelectSingleNode("Response") != null)
					{
						response = promptEl.SelectSingleNode("Response").InnerText;
					}

					// An entry lacking Prompt or Response is skipped with a warning, so the array
					// can be shorter than the number of SSHAuthPrompt elements. An empty
					// KBIPrompts element yields an empty array, not null.
					if (prompt != null && response != null)
					{
						arrayList.Add(new SSHAuthPrompt(prompt, response));
					}
					else 
					{
						log.Warn("Incomplete SSHAuthPrompt");						
					}
				}

				KBIPrompts = (SSHAuthPrompt[]) arrayList.ToArray(typeof(SSHAuthPrompt));
			}
			else 
			{
				KBIPrompts = null;
			}
		}

		/// <summary>
		/// Throw an exception if the FTP type is incorrect
		/// </summary>
		/// <param name="ftpOnly">True for FTP or FTPS</param>
		/// <exception cref="SSLFTPException">If the check fails</exception>
		protected override void CheckFTPType (bool ftpOnly)
		{
			if (ftpOnly)
			{				
				// With ftpOnly true, only FTP, FTPSImplicit and FTPSExplicit pass.
				if (ftpType == FileTransferProtocol.SFTP || ftpType == FileTransferProtocol.SCP || ftpType == FileTransferProtocol.HTTP)
					throw new SSLFTPException("Method/property only valid for FTP and FTPS");
			}

			// With ftpOnly false, only SFTP passes; SCP and HTTP are rejected as well.
			if (!ftpOnly && ftpType != FileTransferProtocol.SFTP)
				throw new SSLFTPException("Method/property only valid for SFTP");
		}		

		/// <summary>
		/// Retrieve the default server port by protocol
		/// </summary>
		private int GetDefaultServerPort(FileTransferProtocol ftpType) 
		{
			// This switches on the parameter, which hides the field of the same name. That lets
			// the Protocol setter ask for the old and the new protocol's port separately.
			switch (ftpType) 
			{
				case FileTransferProtocol.FTPSImplicit :
					return 990;

				case FileTransferProtocol.SFTP :
				case FileTransferProtocol.SCP :
					return SSHSCPClient.DefaultControlPort;

				case FileTransferProtocol.HTTP :
					return 80;

				default :
					// FTP and FTPSExplicit both use 21.
					return 21;
			}
		}

		/// <summary>
		/// Returns the complete URL, including the directory, user-name and password.
		/// </summary>
		/// <returns>Complete URL</returns>
		public override String GetURL()
		{
			return GetURL(true, true, true);
		}

		/// <summary>
		/// Returns the URL of the server to which this component is communicating. If the directory is specified, 
		/// this is included in the URL.
		/// </summary>
		/// <param name="includeDirectory">True if the directory is to be included in the URL</param>
		/// <param name="includeUserName">True if the user-name is to be included in the URL</param>
		/// <param name="includePassword">True if the password is to be included in the URL (if applicable)</param>
		/// <returns>Complete URL</returns>
		public override String GetURL(bool includeDirectory, bool includeUserName, bool includePassword)
		{
			if (Protocol == FileTransferProtocol.HTTP)
			{			
				// HTTP returns the bare ServerAddress and ignores all three flags.
				return ServerAddress;
			}
			else
			{				
				if (includePassword && !includeUserName)
					throw new System.ArgumentException("Cannot include password in URL without also including the user-name");

				StringBuilder url = new StringBuilder();

				// Add protocol
				switch(Protocol)
				{
					case FileTransferProtocol.FTP:
						url.Append("ftp");
						break;
					case FileTransferProtocol.FTPSImplicit:
						// Implicit FTPS uses the scheme ftpsi, while explicit uses ftps.
						url.Append("ftpsi");
						break;
					case FileTransferProtocol.FTPSExplicit:
						url.Append("ftps");
						break;
					case FileTransferProtocol.SFTP:
						url.Append("sftp");
						break;
					case FileTransferProtocol.SCP:
						url.Append("scp");
						break;
				}
				url.Append("://");

				// Maybe add user-name and password
				if (includeUserName)
				{
					url.Append(UserName);
					if (includePassword)
					{
						url.Append(":" + Password);
					}
					url.Append("@");
				}

				// Add host-name
				url.Append(ServerAddress);

				// Maybe add port-number
				if (GetDefaultServerPort(Protocol) != ServerPort)
				{
					url.Append(":" + ServerPort);
				}
		
				// Maybe add directory
				if (includeDirectory)
				{					
					// A directory without a leading slash gets one, so "pub" becomes "/pub".
					if (!ServerDirectory.StartsWith("/"))
						url.Append("/");

					url.Append(ServerDirectory);
				}

				return url.ToString();
			}
		}		
	}
}
