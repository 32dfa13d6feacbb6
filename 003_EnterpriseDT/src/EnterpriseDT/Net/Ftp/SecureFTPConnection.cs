using System;
using System.IO;
using System.Text;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Security;
using System.Windows.Forms;
using System.Xml;
using EnterpriseDT.Net.Proxy;
using EnterpriseDT.Net;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Util;
using EnterpriseDT.Util.Socks;
using EnterpriseDT.Net.Ftp.Ssl;
using EnterpriseDT.Net.Ftp.Ssh;
using EnterpriseDT.Net.Ssh;
using App.Ftp.Design;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// Secure FTP connection component suitable for drag and drop placement on a form.
	/// </summary>
	[
		Designer(typeof(ConnectionDesigner), typeof(IDesigner)),
		DesignerSerializer(typeof(SecureFtpConnectionSerializer), typeof(ConnectionDesignerSerializerBase)),
		ToolboxBitmap(typeof (SecureFTPConnection))
	]
	public class SecureFTPConnection : ExFTPConnection
	{
#region Fields

		private SSLFTPClient sslFTPClient;
		private SSHFTPClient sshFTPClient;

		private static ArrayList propertyList;
		private System.ComponentModel.Container components = null;
		private Logger logger = Logger.GetLogger("SecureFTPConnection");
		private bool secureWithSSL = true;
		private SSLFTPSSLVersion securityProtocol=SSLFTPSSLVersion.DETECT;

		private bool useUnencryptedCommands; // controls behaviour of FTPES where we downgrade the command channel to clear text

		/// <summary>
		/// Occurs when the component is securing the connection to the server
		/// </summary>             
		[Description("Occurs when the component is securing the connection to the server.")]
		[Category("Security")]
		public virtual event SSLFTPSecureEventHandler SecuringConnection
		{
			add
			{
				securingConnection += value;
			}
			remove
			{
				securingConnection -= value;
			}
		}
		private SSLFTPSecureEventHandler securingConnection;

		/// <summary>
		/// Occurs when the component has secured the connection to the server
		/// </summary>              
		[Description("Occurs when the component has secured the connection to the server.")]
		[Category("Security")]
		public virtual event SSLFTPSecureEventHandler SecuredConnection
		{
			add
			{
				securedConnection += value;
			}
			remove
			{
				securedConnection -= value;
			}
		}
		private SSLFTPSecureEventHandler securedConnection;

		/// <summary>
		/// Occurs when the server's identity needs to be validated if ServerValidation=Callback
		/// </summary>
		[Description("Occurs when the server's identity needs to be validated if ServerValidation=Callback.")]
		[Category("Security")]
		public virtual event ServerValidationHandler ValidatingServer
		{
			add
			{
				validatingServer += value;
			}
			remove
			{
				validatingServer -= value;
			}
		}
		private ServerValidationHandler validatingServer;

#endregion

#region Static Members

		/// <summary>
		/// Enumerate the names of all the properties that can be serialized.
		/// </summary>
		static SecureFTPConnection()
		{
			// initialize properties list
			propertyList = new ArrayList();
			// Each entry names a property of this class. WriteXml and ParseXml walk this list in
			// order, so a new serializable scalar property must be added here to persist.
			propertyList.Add("AuthenticationMethod");
			propertyList.Add("AutoSecure");
			propertyList.Add("CipherSuites");
			propertyList.Add("ClientPrivateKeyFile");
			propertyList.Add("ClientPrivateKeyPassphrase");
			propertyList.Add("DefaultPermissions");
			propertyList.Add("PreferredCipherAlgorithms");
			propertyList.Add("PreferredHostKeyAlgorithms");
			propertyList.Add("PreferredKeyExchangeMethods");
			propertyList.Add("ServerCommonName");
			propertyList.Add("ServerCompatibility");
			propertyList.Add("SSHWindowSize");
			propertyList.Add("SSHMaxPacketSize");
			propertyList.Add("ParallelTransferMode");
			propertyList.Add("ServerValidation");
			propertyList.Add("UMask");
			propertyList.Add("UseUnencryptedCommands");
		}
#endregion

#region Constructors
 
		/// <summary>
		/// Construct a container specific instance of the FTPConnection component.
		/// </summary>
		/// <param name="container">The container to add to.</param>
		/// <remarks>Not intended for use by users.</remarks>
		public SecureFTPConnection(IContainer container) : this()
		{
			// this() has already built the component, so the container receives a fully
			// constructed instance.
			container.Add(this);
		}

		/// <summary>
		/// Construct an instance of the FTPConnection component.
		/// </summary>
		public SecureFTPConnection() : this(new SSLFTPClient())
		{
			components = new System.ComponentModel.Container();
		}

		/// <summary>
		/// Construct an instance of the FTPConnection component with the specified FTP client.
		/// </summary>
		/// <param name="sslFTPClient">Client to use for FTP communications</param>
		private SecureFTPConnection(SSLFTPClient sslFTPClient) : base(sslFTPClient)
		{
			// The SSH client reuses the SSL client's ProxySettings object, so both start out with
			// the same proxy. Its command, reply and byte-count events go to the same handlers the
			// connection uses. Server validation from both clients is routed into one
			// ValidatingServer event.
			this.sslFTPClient = sslFTPClient;
			this.sshFTPClient = new SSHFTPClient();
			sshFTPClient.ProxySettings = sslFTPClient.ProxySettings;
			sshFTPClient.CommandSent += new FTPMessageHandler(ftpClient_CommandSent);
			sshFTPClient.ReplyReceived += new FTPMessageHandler(ftpClient_ReplyReceived);
			sshFTPClient.ValidatingServer += new ServerValidationHandler(SecureFTPConnection_ValidatingServer);
			sslFTPClient.ValidatingServer += new ServerValidationHandler(SecureFTPConnection_ValidatingServer);
			sshFTPClient.BytesTransferred += new BytesTransferredHandler(ftpClient_BytesTransferred);
		}

#endregion

#region Properties

		/// <summary>
		/// Get/sets the IP address or domain-name of the FTP server.
		/// </summary>
		[
			Description("The domain-name or IP address of the FTP server."),
			DefaultValue(null),
			PropertyOrder(1),
			Category("Connection")
		]
		public override string ServerAddress
		{
			get
			{
				return base.ServerAddress;
			}
			set
			{
				// The change check runs before assignment, because the getter reads the new value
				// afterwards. The address goes to all three clients, so it survives a later change
				// of Protocol.
				bool raiseChanged = (ServerAddress!=value); 
				sslFTPClient.RemoteHost = value;
				sshFTPClient.RemoteHost = value;
				httpClient.RemoteHost = value;
				if(raiseChanged)
					OnPropertyChanged("ServerAddress");
			}
		}

		/// <summary>
		/// Get/sets the port on the server to which to connect the control-channel.
		/// </summary>
		[
			Description("Port on the server to which to connect the control-channel."),
			DefaultValue(21),
			PropertyOrder(2),
			Category("Connection")
		]
		public override int ServerPort
		{
			set
			{
				bool raiseChanged = (ServerPort!=value);
				sslFTPClient.ControlPort = value;
				sshFTPClient.ControlPort = value;
				httpClient.ControlPort = value;
				if(raiseChanged)
					OnPropertyChanged("ServerPort");
			}
			get
			{
				return base.ServerPort;
			}
		}
		/// <summary>
		/// Get/sets the invariant user-name with which to log into the server.
		/// </summary>
		[
			Description("User-name of account on the server."),
			DefaultValue(null),
			Category("Connection"),
			PropertyOrder(3)
		]
		public override string UserName
		{
			get
			{
				return base.UserName;
			}
			set
			{
				bool raiseChanged = (UserName!=value); 
				// The SSH client is set explicitly here, and base.UserName does the rest.
				sshFTPClient.UserName = value;
				base.UserName = value;
				if(raiseChanged)
					OnPropertyChanged("UserName");
			}
		}

		/// <summary>
		/// Get/sets the secret password with which to log into the server.
		/// </summary>
		[
			Description("Password of account on the server."),
			Editor(typeof(PasswordEditor), typeof(UITypeEditor)),
			TypeConverter(typeof(SensitiveStringConverter)),
			DefaultValue(null),
			Category("Connection"),
			PropertyOrder(4)
		]
		public override string Password
		{
			get
			{
				return base.Password;
			}
			set
			{
				bool raiseChanged = (Password!=value); 
				sshFTPClient.Password = value;
				base.Password = value;
				if(raiseChanged)
					OnPropertyChanged("Password");
			}
		}

		/// <summary>
		/// Gets/sets the <see cref="ExFTPConnection.Protocol"/> used
		/// </summary>
		[
		Description("File transfer protocol to use."),
		DefaultValue(FileTransferProtocol.FTP),
		RefreshProperties(RefreshProperties.All),
		Category("Connection"),
		PropertyOrder(0)
		]
		public override FileTransferProtocol Protocol
		{
			get
			{
				return ftpType;
			}
			set
			{
				CheckConnection(false);
				bool raiseChanged = (ftpType!=value); 
				switch(value)
				{
					case FileTransferProtocol.SFTP:
						MultiTransferSleepEnabled = false; // prevent sleeps
						ActiveClient = sshFTPClient;
						break;
					case FileTransferProtocol.HTTP:
						ActiveClient = this.httpClient;
						break;
					default:
						ActiveClient = sslFTPClient;
						break;
				}
				// This check must run before ftpType is updated, because it compares the port with
				// the old protocol's default. For example, switching FTP to SFTP with the port
				// still at 21 moves it to SSHFTPClient.defaultPort. A port of 2121 stays as it is.
				if(ServerPort==GetDefaultServerPort(ftpType)) // change port if it looks as though user hasn't manually changed it
				{
					ServerPort = GetDefaultServerPort(value);
				}
				ftpType = value;
				if(raiseChanged)
					OnPropertyChanged("Protocol");
			}
		}

		/// <summary>
		/// Get/sets the transfer rate limit in bytes/sec - 
		/// disables limit if value if less than zero.
		/// </summary>
		[
			Description("Controls maximum transfer rate in bytes/sec."),
			DefaultValue(-1),
			Category("Transfer")
		]
		public override int MaxTransferRate
		{
			get {return base.MaxTransferRate;}
			set
			{
				logger.Debug("Setting transfer limit of {0} bytes/sec", value);
				bool raiseChanged = (this.MaxTransferRate!=value);
				// All three clients get the same limit, so switching Protocol keeps it.
				sslFTPClient.MaxTransferRate = value;
				sshFTPClient.MaxTransferRate = value;
				httpClient.MaxTransferRate = value;
				if(raiseChanged)
					OnPropertyChanged("MaxTransferRate");
			}
		}

		[Description("Enable/disable compression for transfers."), DefaultValue(false), Category("Transfer")]
		public override bool CompressionPreferred
		{
			get {return compressionPreferred_;}
			set
			{
				bool raiseChanged = (compressionPreferred_!=value);
				compressionPreferred_ = value;

				if(raiseChanged)
				{
					// Under SFTP the change only edits the negotiation preferences, which take
					// effect on the next connect. Under FTP/FTPS, MODE Z is requested only when
					// already connected, and a refusal is logged rather than thrown. HTTP is
					// ignored.
					if(compressionPreferred_)
					{
						if(ftpType==FileTransferProtocol.SFTP)
						{
							SetSftpCompression();
						}
						else if(ftpType!=FileTransferProtocol.HTTP)
						{
							if(IsConnected)
							{
								try
								{
									sslFTPClient.EnableModeZCompression();
								}
								catch(Exception ex)
								{
									logger.Warn("Failed to enable MODE Z compression: "+ex.Message);
								}
							}
						}
					}
					else if(ftpType==FileTransferProtocol.SFTP)
					{
						SetSftpNoCompression();
					}
					OnPropertyChanged("CompressionPreferred");
				}
			}
		}

		private void SetSftpCompression()
		{
			SSHCompressionAlgorithm prefs = sshFTPClient.PreferredCompressionAlgorithms;
			// If zlib is already allowed, the preference list is only rewritten when None is also
			// set, so that zlib comes first. Otherwise the preferences are replaced outright by
			// AllPreferZlib, and any other customisation is lost.
			if((prefs & SSHCompressionAlgorithm.Zlib)!=0)
			{
				if((prefs & SSHCompressionAlgorithm.None)!=0)
				{ // both are set - clear the 'none' bit
					sshFTPClient.PreferredCompressionAlgorithms=SSHCompressionAlgorithm.AllPreferZlib;
				}
				logger.Info("zlib compression preferred");
			}
			else
			{
				sshFTPClient.PreferredCompressionAlgorithms=SSHCompressionAlgorithm.AllPreferZlib;
				logger.Warn("PreferredCompressionAlgorithms changed to prefer zlib");
			}
		}

		private void SetSftpNoCompression()
		{
			SSHCompressionAlgorithm prefs = sshFTPClient.PreferredCompressionAlgorithms;
			// This only resets the preferences to All when zlib was allowed. If zlib was never
			// allowed, the preferences are left untouched.
			if((prefs & SSHCompressionAlgorithm.Zlib)!=0)
			{
				sshFTPClient.PreferredCompressionAlgorithms=SSHCompressionAlgorithm.All;
				logger.Info("none compression preferred");
			}
		}

		/// <summary>
		/// Get/sets the settings to use for a SOCKS proxy.
		/// </summary>
		[
			EditorBrowsable(EditorBrowsableState.Never),
			Browsable(false),
			Obsolete("Use ProxySettings"),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public override SocksContext SocksProxySettings
		{
			get
			{ 
				// The active client's context is read. The setter writes only the SSL and SSH
				// clients.
				return ExActiveClient.SocksContext;
			}
			set
			{
				sslFTPClient.SocksContext = value;
				sshFTPClient.SocksContext = value;
			}
		}

		/// <summary>
		/// Get/sets the settings to for HTTP and SOCKS proxies.
		/// </summary>
		[
			Description("Settings for HTTP and SOCKS proxies."),
			TypeConverter(typeof(ExpandableObjectConverter)),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
			DefaultValue(null),
			Category("Connection"),
			PropertyOrder(9)
		]
		public override ProxySettings ProxySettings
		{
			get
			{
				return ExActiveClient.ProxySettings;
			}
			set
			{
				// Equality is checked before any client is updated, so that the getter still
				// returns the old settings. The same object is shared by all three clients.
				// OnProxySettingsChanged is subscribed to the new object's changes.
				bool raiseChanged = !object.Equals(this.ProxySettings, value); 
				sslFTPClient.ProxySettings = value;
				sshFTPClient.ProxySettings = value;
				httpClient.ProxySettings = value;
				value.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnProxySettingsChanged);
				if(raiseChanged)
					OnPropertyChanged("ProxySettings");
			}
		}

		/// <summary>
		/// Controls various server security compatibility features.
		/// </summary>
		[
			Description(" Controls various server security compatibility features."),
			DefaultValue(SecureFTPCompatibilityFlags.Standard),
			Category("FTPS/SFTP")
		]
		public SecureFTPCompatibilityFlags ServerCompatibility
		{
			get {return sslFTPClient.ServerCompatibility;}
			set 
			{
				bool raiseChanged = (ServerCompatibility!=value);
				sslFTPClient.ServerCompatibility = value;
				sshFTPClient.ServerCompatibility = value;
				if(raiseChanged)
					OnPropertyChanged("ServerCompatibility");
			}
		}

		/// <summary>
		/// Method by which the server's certificate (FTPS) or public key (SFTP) is validated
		/// </summary>
		[
			Description("Method by which the server's certificate (FTPS) or public key (SFTP) is validated."), 
			DefaultValue(SecureFTPServerValidationType.None),
			Category("FTPS/SFTP")
		]
		public SecureFTPServerValidationType ServerValidation
		{
			get {return sslFTPClient.ServerValidation;}
			set 
			{
				// The getter reads the SSL client, so the two clients are always set together to
				// stay in step.
				bool raiseChanged = (ServerValidation!=value);
				CheckConnection(false);
				sslFTPClient.ServerValidation = value;
				sshFTPClient.ServerValidation = value;
				if(raiseChanged)
					OnPropertyChanged("ServerValidation");
			}
		}

		/// <summary>
		/// The certificate used to validate the server's certificate (only if it is self-signed).
		/// </summary>
		[
			Description("The certificate used to validate the server's certificate (only if it is self-signed)."),
			Editor(typeof(CertificateEditor), typeof(UITypeEditor)),
			DefaultValue(null),
			Category("FTP/FTPS")
		]
		public SSLFTPCertificate ServerValidationCertificate
		{
			get {return sslFTPClient.ServerValidationCertificate;}
			set 
			{
				bool raiseChanged = !object.Equals(this.ServerValidationCertificate, value);
				sslFTPClient.ServerValidationCertificate = value;
				if(raiseChanged)
					OnPropertyChanged("ServerValidationCertificate");
			}
		}

		/// <summary>
		/// Determines if the component will automatically switch to SSL/TLS in upon connection.
		/// </summary>
		[
			Description(" Determines if the component will automatically switch to SSL/TLS in upon connection."),
			DefaultValue(true),
			Category("FTP/FTPS")
		]
		public bool AutoSecure
		{
			get {return secureWithSSL;}
			set
			{
				bool raiseChanged = (AutoSecure!=value);
				secureWithSSL = value;
				if(raiseChanged)
					OnPropertyChanged("AutoSecure");
			}
		}

		/// <summary>
		/// Gets/sets the FTP/FTPS flavour used
		/// </summary>
		[
			Obsolete("Use FTPConnection.Protocol"),
			DefaultValue(FileTransferProtocol.FTP),
			EditorBrowsable(EditorBrowsableState.Never),
			Browsable(false),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public FileTransferProtocol SecureFTPType
		{
			get {return this.Protocol;}
			set 
			{
				// The change check uses the old Protocol. Both Protocol and SecureFTPType change
				// notifications are raised.
				bool raiseChanged = (this.SecureFTPType!=value);
				CheckConnection(false);
				this.Protocol = value;
				if(raiseChanged)
					OnPropertyChanged("SecureFTPType");
			}
		}

		/// <summary>
		/// Get/sets the ssl protocol and version used to secure the client->server connection.
		/// </summary>
		[
			Description(" SSL/TLS version to use."),
			DefaultValue(SSLFTPSSLVersion.DETECT),
			Category("FTP/FTPS")
		]
		public SSLFTPSSLVersion SSLVersion
		{
			get
			{
				return securityProtocol;
			}
			set
			{
				bool raiseChanged = (this.SSLVersion!=value);
				CheckConnection(false);
				// This is stored only here and is read when SecureConnection secures an explicit
				// connection.
				securityProtocol = value;
				if(raiseChanged)
					OnPropertyChanged("SSLVersion");
			}
		}

		/// <summary>
		/// Get/sets the cipher-suites permissible during establishment of a secure connection.
		/// </summary>
		[
			Description(" Get/sets the cipher-suites permissible during establishment of a secure connection."),
			DefaultValue(SSLFTPCipherSuite.SECURE_CIPHERS),
			Category("FTP/FTPS")
		]
		public SSLFTPCipherSuite CipherSuites
		{
			get {return sslFTPClient.CipherSuites;}
			set 
			{
				bool raiseChanged = (this.CipherSuites!=value);
				sslFTPClient.CipherSuites = value;
				if(raiseChanged)
					OnPropertyChanged("CipherSuites");
			}
		}

		/// <summary>
		/// Get/set the name to be used when performing a name-check during the validation of the server.
		/// </summary>
		/// <seealso cref="ServerValidation"/>
		[
			Description(" The name to be used when performing a name-check during the validation of the server certificate."),
			DefaultValue(null),
			Category("FTP/FTPS")
		]
		public string ServerCommonName
		{
			get {return sslFTPClient.ServerCommonName;}
			set 
			{
				bool raiseChanged = (ServerCommonName!=value);
				sslFTPClient.ServerCommonName = value;
				if(raiseChanged)
					OnPropertyChanged("ServerCommonName");
			}
		}

		/// <summary>
		/// Switches to an unencrypted command channel
		/// </summary>
		[
			Description(" Switches to an unencrypted command channel"),
			Category("FTP/FTPS"),
			DefaultValue(false)
		]
		public bool UseUnencryptedCommands
		{
			get { return useUnencryptedCommands; }
			set 
			{
				bool raiseChanged = (useUnencryptedCommands!=value);
				// While disconnected, only the flag is recorded. PostLogin acts on it after the
				// next successful login.
				if(!IsConnected)
				{
					logger.Debug("Setting useUnencryptedCommands="+value);
					// set flag to control post login behaviour
					this.useUnencryptedCommands = value;
				}
				else 
				{
					// Once connected, the switch is one-way. Only true is accepted, and only under
					// explicit FTPS. ClearControlChannel runs before the flag is stored, so if it
					// throws, the flag keeps its old value.
					if(!value)
					{
						string msg = "Cannot switch back to encrypted commands";
						logger.Error(msg);
						throw new SSLFTPException(msg);
					}

					if(ftpType!=FileTransferProtocol.FTPSExplicit)
					{
						string msg = "Already connected with an incompatible protocol. FTPSExplicit is required";
						logger.Error(msg);
						throw new SSLFTPException(msg);
					}

					logger.Debug("Switching command channel to unencrypted");
					sslFTPClient.ClearControlChannel();

					logger.Debug("Setting UseUnencryptedCommands="+value);
					this.useUnencryptedCommands = value;
				}
				if(raiseChanged)
					OnPropertyChanged("UseUnencryptedCommands");
			}
		}

		/// <summary>
		/// Get/set the client certificate to be presented to the server.
		/// </summary>
		[
			Description(" The certificate to be presented to the server."),
			Editor(typeof(CertificatePrompter), typeof(UITypeEditor)),
			DefaultValue(null),
			Category("FTP/FTPS")
		]
		public SSLFTPCertificate ClientCertificate
		{
			get {return sslFTPClient.ClientCertificate;}
			set 
			{
				bool raiseChanged = !object.Equals(ClientCertificate, value);
				sslFTPClient.ClientCertificate = value;
				if(raiseChanged)
					OnPropertyChanged("ClientCertificate");
			}
		}

		/// <summary>
		/// Get the certificate presented by the server.
		/// </summary>
		[
			Browsable(false)
		]
		public SSLFTPCertificate ServerCertificate
		{
			get {return sslFTPClient.ServerCertificate;}
		}


		[Browsable(false)]
		internal override bool IsControlChannelSecure
		{
			get
			{
				// This reports the SSL client's state whatever Protocol is selected.
				return sslFTPClient.IsControlChannelSecure;
			}
		}
		/// <summary>
		/// Get/sets the UMask.
		/// </summary>
		[
			Description("File creation mode mask applied to the default permissions to create the final permission set."),
			DefaultValue("0022"),
			Category("SFTP")
		]
		public string UMask
		{
			get
			{
				return sshFTPClient.UMask;
			}
			set
			{
				bool raiseChanged = (UMask!=value);
				sshFTPClient.UMask=value;
				if(raiseChanged)
					OnPropertyChanged("UMask");
			}
		}

		/// <summary>
		/// Gets the DefaultPermissions.
		/// </summary>
		[Browsable(false)]
		public string DefaultPermissions
		{
			get
			{
				return sshFTPClient.DefaultPermissions;
			}
		}

		/// <summary>
		/// Gets the AuthenticationType.
		/// </summary>
		[
			Description("Current authentication type being used"),
			DefaultValue(AuthenticationType.Password),
			Category("SFTP")
		]
		public AuthenticationType AuthenticationMethod
		{
			get
			{
				return sshFTPClient.AuthenticationMethod;
			}
			set
			{
				bool raiseChanged = (AuthenticationMethod!=value);
				sshFTPClient.AuthenticationMethod=value;
				if(raiseChanged)
					OnPropertyChanged("AuthenticationMethod");
			}
		}

		/// <summary>
		/// Path of the private key file used to authenticate the client.
		/// </summary>
		[
			Description("Path of the private key file used to authenticate the client."),
			Editor(typeof(PrivateKeyFileEditor), typeof(UITypeEditor)),
			DefaultValue(null),
			RefreshProperties(RefreshProperties.All),
			Category("SFTP")
		]
		public string ClientPrivateKeyFile
		{
			get
			{
				return sshFTPClient.ClientPrivateKeyFile;
			}
			set
			{
				bool raiseChanged = (ClientPrivateKeyFile!=value);
				sshFTPClient.ClientPrivateKeyFile = value;
				if(raiseChanged)
					OnPropertyChanged("ClientPrivateKeyFile");
			}
		}

		[Browsable(false)]
		public byte[] ClientPrivateKeyBytes
		{
			get
			{
				return sshFTPClient.ClientPrivateKeyBytes;
			}
			set
			{
				// Keys are compared by content, so assigning an equal copy raises no change.
				bool raiseChanged = !ByteArrayComparer.AreEqual(ClientPrivateKeyBytes, value);
				sshFTPClient.ClientPrivateKeyBytes = value;
				if(raiseChanged)
					OnPropertyChanged("ClientPrivateKeyBytes");
			}
		}

		/// <summary>
		/// Passphrase of the private key file used to authenticate the client.
		/// </summary>
		[
			Description("Passphrase of the private key file used to authenticate the client."),
			Editor(typeof(PassphraseEditor), typeof(UITypeEditor)),
			TypeConverter(typeof(SensitiveStringConverter)),
			DefaultValue(null),
			Category("SFTP")
		]
		public string ClientPrivateKeyPassphrase
		{
			get
			{
				return sshFTPClient.ClientPrivateKeyPassphrase;
			}
			set
			{
				bool raiseChanged = (ClientPrivateKeyPassphrase!=value);
				sshFTPClient.ClientPrivateKeyPassphrase = value;
				if(raiseChanged)
					OnPropertyChanged("ClientPrivateKeyPassphrase");
			}
		}

		/// <summary>
		/// List of prompts used for keyboard interactive authentication
		/// </summary>
		[
			Description("List of prompts used for keyboard interactive authentication"),
			DefaultValue(null),
			Category("SFTP")
		]
		public SSHAuthPrompt[] KBIPrompts 
		{
			get {return sshFTPClient.KBIPrompts;}
			set 
			{
				bool raiseChanged = !PromptsEqual(KBIPrompts,value);
				sshFTPClient.KBIPrompts = value;
				if(raiseChanged)
					OnPropertyChanged("KBIPrompts");
			}
		}

		private bool PromptsEqual(SSHAuthPrompt[] a, SSHAuthPrompt[] b)
		{
			// Two null arrays count as equal. So do matching null slots at the same index, and
			// non-null slots are compared with Equals.
			if(a==null && b==null)
				return true;
			if(a==null || b==null)
				return false;
			if(a.Length != b.Length)
				return false;
			for(int i=0; i<a.Length; i++)
			{
				if(a[i]!=null || b[i]!=null)
				{
					if(a[i]==null || b[i]==null)
						return false;
					if(!a[i].Equals(b[i]))
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Gets the list of known hosts used to authenticate the server.
		/// </summary>
		[
			Description("Manager of the list of known hosts used to authenticate the server."),
			TypeConverter(typeof(ExpandableObjectConverter)),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
			Category("SFTP")
		]
		public KnownHostsManager KnownHosts
		{
			get {return sshFTPClient.KnownHosts;}
		}

		/// <summary>
		/// Gets/sets the PreferredKeyExchangeMethods to use.
		/// </summary>
		[
			Description("Preferred key exchange methods to use"),
			DefaultValue(SSHKeyExchangeMethod.All),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
			Category("SFTP")
		]
		public SSHKeyExchangeMethod PreferredKeyExchangeMethods
		{
			get
			{
				return sshFTPClient.PreferredKeyExchangeMethods;
			}
			set
			{
				bool raiseChanged = (PreferredKeyExchangeMethods!=value);
				sshFTPClient.PreferredKeyExchangeMethods=value;
				if(raiseChanged)
					OnPropertyChanged("PreferredKeyExchangeMethods");
			}
		}

		/// <summary>
		/// Gets/sets the HostKeyAlgorithms to use.
		/// </summary>
		[
			Description("Preferred algorithms to use for server authentication via public key"),
			DefaultValue(SSHPublicKeyAlgorithm.ALL),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
			Category("SFTP")
		]
		public SSHPublicKeyAlgorithm PreferredHostKeyAlgorithms
		{
			get
			{
				return sshFTPClient.PreferredHostKeyAlgorithms;
			}
			set
			{
				bool raiseChanged = (PreferredHostKeyAlgorithms!=value);
				sshFTPClient.PreferredHostKeyAlgorithms=value;
				if(raiseChanged)
					OnPropertyChanged("PreferredHostKeyAlgorithms");
			}
		}

		/// <summary>
		/// Gets/sets the CipherAlgorithms to use.
		/// </summary>
		[
			Description("Preferred algorithms to use for encryption"),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
			DefaultValue(SSHCipherAlgorithm.All),
			Category("SFTP")
		]
		public SSHCipherAlgorithm PreferredCipherAlgorithms
		{
			get
			{
				return sshFTPClient.PreferredCipherAlgorithms;
			}
			set
			{
				bool raiseChanged = (PreferredCipherAlgorithms!=value);
				sshFTPClient.PreferredCipherAlgorithms=value;
				if(raiseChanged)
					OnPropertyChanged("PreferredCipherAlgorithms");
			}
		}

		/// <summary>
		/// Gets/sets the preferred CompressionAlgorithms to use.
		/// </summary>
		[
			Description("Preferred algorithms to use for compression"),
			DefaultValue(SSHCompressionAlgorithm.All),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
			Category("SFTP")
		]
		public SSHCompressionAlgorithm PreferredCompressionAlgorithms
		{
			get
			{
				return sshFTPClient.PreferredCompressionAlgorithms;
			}
			set
			{
				bool raiseChanged = (PreferredCompressionAlgorithms!=value);
				sshFTPClient.PreferredCompressionAlgorithms=value;
				if(raiseChanged)
					OnPropertyChanged("PreferredCompressionAlgorithms");
			}
		}

		/// <summary>
		/// Gets/sets the preferred MACAlgorithms to use.
		/// </summary>
		[
			Description("Preferred MAC algorithms to use"),
			DefaultValue(SSHMACAlgorithm.All),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
			Category("SFTP")
		]
		public SSHMACAlgorithm PreferredMACAlgorithms
		{
			get
			{
				return sshFTPClient.PreferredMACAlgorithms;
			}
			set
			{
				bool raiseChanged = (PreferredMACAlgorithms!=value);
				sshFTPClient.PreferredMACAlgorithms=value;
				if(raiseChanged)
					OnPropertyChanged("PreferredMACAlgorithms");
			}
		}

		/// <summary>
		/// Gets/sets the ServerLineTerminatorType to use.
		/// </summary>
		[
			Description("Server line terminator to use"),
			DefaultValue(LineTerminatorType.Automatic),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
			Category("SFTP")
		]
		public LineTerminatorType ServerLineTerminator
		{
			get
			{
				return sshFTPClient.GetLineTerminator();
			}
			set
			{
				bool raiseChanged = (ServerLineTerminator!=value);
				sshFTPClient.SetLineTerminator(value);
				if(raiseChanged)
					OnPropertyChanged("ServerLineTerminator");

			}
		}

		/// <summary>
		/// Gets/sets the WindowSize to use.
		/// </summary>
		[
			Description("SSH window size"),
			DefaultValue(131071),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
			Category("SFTP")
		]
		public int SSHWindowSize
		{
			get
			{
				return sshFTPClient.WindowSize;
			}
			set
			{
				bool raiseChanged = (SSHWindowSize!=value);
				sshFTPClient.WindowSize=value;
				if(raiseChanged)
					OnPropertyChanged("SSHWindowSize");
			}
		}

		/// <summary>
		/// Gets/sets the MaxPacketSize to use.
		/// </summary>
		[
			Description("SSH maximum packet size."),
			DefaultValue(65535),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
			Category("SFTP")
		]
		public int SSHMaxPacketSize
		{
			get
			{
				return sshFTPClient.MaxPacketSize;
			}
			set
			{
				bool raiseChanged = (SSHMaxPacketSize!=value);
				sshFTPClient.MaxPacketSize=value;
				if(raiseChanged)
					OnPropertyChanged("SSHMaxPacketSize");
			}
		}

		/// <summary>
		/// Gets/sets ParallelTransferMode.
		/// </summary>
		[
			Description("Parallel transfer mode"), 
			DefaultValue(true),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
			Category("SFTP")
		]
		public bool ParallelTransferMode
		{
			get
			{
				return sshFTPClient.ParallelTransferMode;
			}
			set
			{
				bool raiseChanged = (ParallelTransferMode!=value);
				sshFTPClient.ParallelTransferMode=value;
				if(raiseChanged)
					OnPropertyChanged("ParallelTransferMode");
			}
		}

		/// <summary>
		/// Determines if stream-based transfer-methods should close the stream once the transfer is completed.
		/// </summary>
		[
			DefaultValue(true),
			Category("Transfer"),
			Description("Determines if stream-based transfer-methods should close the stream once the transfer is completed.")
		]
		public override bool CloseStreamsAfterTransfer
		{
			get {return base.CloseStreamsAfterTransfer;}
			set
			{
				bool raiseChanged = (CloseStreamsAfterTransfer!=value);
				sslFTPClient.CloseStreamsAfterTransfer = value;
				sshFTPClient.CloseStreamsAfterTransfer = value;
				httpClient.CloseStreamsAfterTransfer = value;
				if(raiseChanged)
					OnPropertyChanged("CloseStreamsAfterTransfer");
			}
		}

		/// <summary>
		/// Get/sets whether to delete the remote file if put() fails and changes
		/// made the destination file
		/// </summary>
		[
			DefaultValue(true),
			Category("Transfer"),
			Description("Controls whether or not a file is deleted when a failure occurs while it is transferred.")
		]
		public override bool DeleteOnFailure
		{
			get {return base.DeleteOnFailure;}
			set
			{
				bool raiseChanged = (this.DeleteOnFailure!=value);
				sslFTPClient.DeleteOnFailure = value;
				sshFTPClient.DeleteOnFailure = value;
				httpClient.DeleteOnFailure = value;
				if(raiseChanged)
					OnPropertyChanged("DeleteOnFailure");
			}
		}

		/// <summary>
		/// Get/set the TCP timeout on the sockets.
		/// </summary>
		[
			DefaultValue(120000),
			Category("Transfer"),
			Description("TCP timeout (in milliseconds) on the underlying sockets (0 means none).")
		]
		public override int Timeout
		{
			get {return base.Timeout;}
			set
			{
				bool raiseChanged = (this.Timeout!=value);
				sslFTPClient.Timeout = value;
				sshFTPClient.Timeout = value;
				httpClient.Timeout = value;
				if(raiseChanged)
					OnPropertyChanged("Timeout");
			}
		}

		/// <summary>
		/// Determines whether to include hidden files in operations that involve directory listings.
		/// </summary>
		[
			Description("Include hidden files in operations that involve directory listings."),
			DefaultValue(false),
			Category("FTP/FTPS")
		]
		public override bool ShowHiddenFiles
		{
			get {return base.ShowHiddenFiles;}
			set
			{
				bool raiseChanged = (this.ShowHiddenFiles!=value);
				// Only the FTP/FTPS client receives this setting.
				sslFTPClient.ShowHiddenFiles = value;
				if(raiseChanged)
					OnPropertyChanged("ShowHiddenFiles");
			}
		}

		/// <summary>
		/// Get/sets the buffer-size used for reading from and writing to the data sockets.
		/// </summary>
		[
			Description("The size of the buffers used in writing to and reading from the data sockets."), 
			Category("Transfer"),
			DefaultValue(4096)
		]
		public override int TransferBufferSize
		{
			get {return base.TransferBufferSize;}
			set
			{
				bool raiseChanged = (this.TransferBufferSize!=value);
				sslFTPClient.TransferBufferSize = value;
				sshFTPClient.TransferBufferSize = value;
				httpClient.TransferBufferSize = value;
				if(raiseChanged)
					OnPropertyChanged("TransferBufferSize");
			}
		}

		/// <summary>
		/// Get/sets the interval between TransferNotify events.
		/// </summary>
		[
			Description("The number of bytes transferred between each notification of the BytesTransferred event."),
			DefaultValue(4096L),
			Category("Transfer")
		]
		public override long TransferNotifyInterval
		{
			get {return base.TransferNotifyInterval;}
			set
			{
				bool raiseChanged = (this.TransferNotifyInterval!=value);
				sslFTPClient.TransferNotifyInterval = value;
				sshFTPClient.TransferNotifyInterval = value;
				httpClient.TransferNotifyInterval = value;
				if(raiseChanged)
					OnPropertyChanged("TransferNotifyInterval");
			}
		}

		/// <summary>
		/// Get/sets if BytesTransferred event is triggered during
		/// directory listings.
		/// </summary>
		[
			Description("Controls if BytesTransferred event is triggered during directory listings."), 
			DefaultValue(false),
			Category("Transfer")
		]
		public override bool TransferNotifyListings
		{
			get {return base.TransferNotifyListings;}
			set
			{
				bool raiseChanged = (this.TransferNotifyListings!=value);
				sslFTPClient.TransferNotifyListings = value;
				sshFTPClient.TransferNotifyListings = value;
				httpClient.TransferNotifyListings = value;
				if(raiseChanged)
					OnPropertyChanged("TransferNotifyListings");
			}
		}

#endregion

#region Event handling for the SFTPClient events

		// handle server validation events from the clients and reraise them
		private void SecureFTPConnection_ValidatingServer(object sender, ServerValidationEventArgs e)
		{
			RaiseValidatingServer(e);
		}

#endregion

#region Methods
		/// <summary>
		/// Connect to the server, login, and send the current <see cref="ExFTPConnection.ExtraInitCommands"/>.
		/// </summary>
		public override void Connect()
		{
			// Synchronize with clientLock to ensure method & property invocations
			// are serialized
			lock(clientLock)
			{
				bool loginSuccess = false;
				try
				{
					// retrieve locked local directory
					if(this.LocalDirectory==null)
					{
						// With no local directory set, the process's current directory is used.
						this.LocalDirectory = Directory.GetCurrentDirectory();
						logger.Debug("Set LocalDirectory to "+localDir);
					}

					// check required properties
					if(this.ServerAddress==null)
					{
						throw new FTPException("ServerAddress not set");
					}

					// notify
					OnConnecting();

					// initial setup
					if(ftpType==FileTransferProtocol.FTPSImplicit)
					{
						sslFTPClient.IsImplicitFTPS = true;
					}

					// This applies to every protocol except plain FTP, including HTTP. With
					// Callback validation and no ValidatingServer handler, no server could ever be
					// accepted, so the connect is refused up front.
					if(this.ftpType!=FileTransferProtocol.FTP && 
						this.ServerValidation==SecureFTPServerValidationType.Callback &&
						validatingServer==null)
					{
						throw new FTPException("ServerValidation is Callback but the ValidatingServer is not being handled.");
					}

					// need to check KnownHosts here because SSHFTPClient doesn't handle this condition
					if(ftpType==FileTransferProtocol.SFTP && sshFTPClient.ServerValidation!=SecureFTPServerValidationType.None 
						&& sshFTPClient.ServerValidation!=SecureFTPServerValidationType.Callback
						&& this.KnownHosts.NumHosts==0)
					{
						logger.Debug("ServerValidation="+ServerValidation);
						throw new FTPException("No known hosts provided - use SecureFTPConnection.KnownHosts to add some (safe), or set ServerValidation to None (unsafe).");
					}

					// connect
					if(ftpType==FileTransferProtocol.SFTP || ftpType==FileTransferProtocol.HTTP)
					{
						// For SFTP and HTTP the login happens inside ActiveClient.Connect, so
						// LoggingIn is raised before the connect. If the connect fails, a matching
						// LoggedIn with success=false is raised before rethrowing, so every
						// LoggingIn is followed by exactly one LoggedIn.
						OnLoggingIn(this.UserName, this.Password, false);
					}
					try
					{
						this.ActiveClient.Connect();			
					}
					catch(Exception)
					{
						if(ftpType==FileTransferProtocol.SFTP || ftpType==FileTransferProtocol.HTTP)
						{
							OnLoggedIn(this.UserName, this.Password, false);
						}
						throw;
					}

					// if required, secure
					if(secureWithSSL && ftpType==FileTransferProtocol.FTPSImplicit)
					{
						try
						{
							sslFTPClient.Auth();
						}
						catch(FTPException ex)
						{
							logger.Warn("Implicit FTP server does not support PBSZ/PROT - ignoring error: "+ex.Message);
						}
					}
					else if(secureWithSSL && ftpType==FileTransferProtocol.FTPSExplicit)
					{
						try
						{
							this.SecureConnection();
						}
						catch(FTPException ex)
						{
							// A 530 reply here means the server wants a login before PBSZ/PROT, so
							// the login is done first and the two commands are then sent directly.
							// Buffer size 0 is passed, and the data channel protection is set to
							// Private. Because loginSuccess is set, the auto-login further down is
							// not repeated. Any other FTPException is rethrown and handled by the
							// outer catch.
							if(ex.ReplyCode==530)
							{
								logger.Error("Login required prior to PBSZ/PROT - logging in ("+ex.Message+")");
								loginSuccess = PerformAutoLogin();
								sslFTPClient.Pbsz(0);
								sslFTPClient.Prot(SSLFTPDataProtectionType.Private);
							}
							else
								throw;
						}
					}

					// login
					if(ftpType==FileTransferProtocol.SFTP || ftpType==FileTransferProtocol.HTTP)
					{
						OnLoggedIn(this.UserName, this.Password, true);
						loginSuccess = true;			
					}
					else
					{
						if(!loginSuccess)
							loginSuccess = PerformAutoLogin();
					}
					OnConnected(ActiveClient.IsConnected);
				}
				catch
				{
					try
					{
						if(this.ActiveClient.IsConnected)
							this.Close();
					}
					catch(Exception ex)
					{
						logger.Error(ex.Message, ex);
					}
					OnConnected(ActiveClient.IsConnected);
					throw;
				}

				// perform post-login actions
				if(loginSuccess)
				{
					PostLogin();
				}
			}
		}

		protected override void PostLogin()
		{
			base.PostLogin ();

			// if useUnencryptedCommands==true, and login/secure was successful
			// switch back to plain command channel
			if(secureWithSSL && ftpType==FileTransferProtocol.FTPSExplicit && useUnencryptedCommands)
			{
				logger.Debug("Switching command channel to unencrypted");
				sslFTPClient.ClearControlChannel();
			}

		}

		/// <summary>
		/// Request secure data and control channels.
		/// </summary>
		/// <seealso cref="Connect()"/>
		public void SecureConnection()
		{
			// If the control channel is already secure, this does nothing and raises no events.
			if(!this.IsControlChannelSecure)
			{
				lock(clientLock)
				{
					try
					{
						OnSecuringConnection();
						sslFTPClient.Auth(securityProtocol);
					}
					finally
					{
						OnSecuredConnection();
					}
				}
			}
		}

		internal string SendAdminCommand(string command, params string[] args)
		{
			// assemble command-line into instance of StringBuilder
			StringBuilder buf = new StringBuilder(command);
			foreach(string arg in args)
			{
				buf.Append(" ");
				buf.Append(arg);
			}

			// execute
			lock(clientLock)
			{
				// Under SFTP the assembled line goes to GetRealPath. Under the FTP variants it is
				// sent as SITE, and the first line of the reply is returned. HTTP throws.
				if(ftpType==FileTransferProtocol.SFTP)
				{
					return sshFTPClient.GetRealPath(buf.ToString());
				}
				else if(ftpType==FileTransferProtocol.FTP || ftpType==FileTransferProtocol.FTPSExplicit || ftpType==FileTransferProtocol.FTPSImplicit)
				{
					sslFTPClient.Site(buf.ToString());
					return LastValidReply.ReplyData[0];
				}
				else
					throw new FTPException("Admin commands cannot be used with this protocol ("+ftpType+")");

			}
		}

#endregion

#region Event-raising
 
		protected virtual void OnSecuringConnection()
		{
			// Events are raised only when events are enabled and a handler is attached.
			if(areEventsEnabled && securingConnection!=null)
				InvokeEventHandler(securingConnection, this, new SSLFTPSecureEventArgs(false));
		}

		protected virtual void OnSecuredConnection()
		{
			if(areEventsEnabled && securedConnection!=null)
				InvokeEventHandler(securedConnection, this, new SSLFTPSecureEventArgs(IsControlChannelSecure));
		}

		internal override EventAggregator NewEventAggregator()
		{
			return new SecureFTPEventAggregator(this);
		}

		/// <summary>
		/// Called to raise SecuredConnection event.
		/// </summary>
		/// <remarks>Not for general use.</remarks>
		/// <param name="e"></param>
		protected internal void RaiseSecuredConnection(SSLFTPSecureEventArgs e)
		{
			if(areEventsEnabled && securedConnection!=null)
				InvokeEventHandler(securedConnection, this, e);
		}

		/// <summary>
		/// Called to raise SecuringConnection event.
		/// </summary>
		/// <remarks>Not for general use.</remarks>
		/// <param name="e"></param>
		protected internal void RaiseSecuringConnection(SSLFTPSecureEventArgs e)
		{
			if(areEventsEnabled && securingConnection!=null)
				InvokeEventHandler(securingConnection, this, e);
		}

		/// <summary>
		/// Called to raise ValidatingServer event.
		/// </summary>
		/// <param name="e"></param>
		protected internal void RaiseValidatingServer(ServerValidationEventArgs e)
		{
			if(areEventsEnabled && validatingServer!=null)
				InvokeEventHandler(validatingServer, this, e);
		}

#endregion

#region Serialization

		
		/// <summary>
		/// Write XML settings of the component.
		/// </summary>
		/// <param name="writer">The destination for writing the XML.</param> 
		/// <remarks> Use this method to write values of this instance to a named XML element,
		/// or use <see cref="XmlSerializer"/> and the IXmlSerializable methods as required for more
		/// complex requirements.</remarks>
		/// <example>
		/// <code lang="cs">
		/// SecureFTPConnection conn = new SecureFTPConnection();		
		///	conn.Protocol = FileTransferProtocol.SFTP;
		///	conn.ServerAddress = "sftp.server.example";
		///	conn.UserName = "admin";
		///	conn.Password = "password";
		///
		///	System.Xml.XmlWriterSettings writerSettings =  new XmlWriterSettings();
		///	writerSettings.Indent = true;
		///	System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create("FTPConfig.xml", writerSettings);
		///	writer.WriteStartElement("FTPConnection");
		///	conn.WriteXml(writer);
		///	writer.WriteEndElement();
		///	writer.Close();
		/// </code>
		/// </example>
		/// <seealso cref="ReadXml"/>
		public override void WriteXml(System.Xml.XmlWriter writer) 
		{
			base.WriteXml (writer);

			foreach(string prop in propertyList)
			{
				WriteProperty(writer, prop);
			}

			// Certificates, prompts and known hosts are objects, so they are written as nested
			// elements here. They are not part of propertyList.
			if(ClientCertificate!=null)
			{
				writer.WriteStartElement("ClientCertificate");
				WriteProperty(writer, "CertFile", this.ClientCertificate); // read-only
				WriteProperty(writer, "CertFilePassword", this.ClientCertificate);
				WriteProperty(writer, "KeyFile", this.ClientCertificate);
				WriteProperty(writer, "KeyFilePassword", this.ClientCertificate);
				writer.WriteEndElement();
			}

			if(this.ServerValidationCertificate!=null)
			{
				writer.WriteStartElement("ServerValidationCertificate");
				WriteProperty(writer, "CertFile", this.ServerValidationCertificate); // read-only
				writer.WriteEndElement();
			}

			if(KBIPrompts!=null)
			{
				writer.WriteStartElement("KBIPrompts");
				foreach(SSHAuthPrompt prompt in KBIPrompts)
				{
					writer.WriteStartElement("SSHAuthPrompt");
					writer.WriteElementString("Prompt", prompt.Prompt);
					writer.WriteElementString("Response", prompt.Response);
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}

			WriteProperty(writer, "KnownHostsFile", KnownHosts); // read-only
		}

		/// <summary>
		/// Read the XML settings of the instance.
		/// </summary>
		/// <param name="element">The element whence to read.</param>
		/// <example>
		/// <code lang="cs">
		/// SecureFTPConnection conn = new SecureFTPConnection();		
		///	XmlDocument doc = new XmlDocument();
		///	doc.Load("FTPConfig.xml")); // contains output of WriteXml in the example above
		///	conn.ReadXml(doc.DocumentElement);
		/// </code>
		/// </example>
		/// <seealso cref="WriteXml"/>
		protected override void ParseXml(System.Xml.XmlElement element)
		{
			base.ParseXml (element);
			// loadingProperties is raised only around this class's own reads, after base.ParseXml
			// has finished.
			loadingProperties=true;
			foreach(string prop in propertyList)
			{
				ReadProperty(element, prop);
			}
			// Missing certificate or prompt elements reset those properties to null. Reading a
			// file therefore replaces any earlier values rather than merging with them.
			ReadClientCertificateProperty(element);
			ReadServerValidationCertificateProperty(element);
			ReadKBIPromptsProperty(element);
			ReadProperty(element, "KnownHostsFile", KnownHosts);
			loadingProperties = false;
		}

		private void ReadClientCertificateProperty(System.Xml.XmlElement element)
		{
			System.Xml.XmlElement cert = 
				(XmlElement)element.SelectSingleNode("ClientCertificate");

			if(cert!=null)
			{
				string certFile = null;
				string certFilePassword = null;
				if(cert.SelectSingleNode("CertFile")!=null)
				{
					certFile = cert.SelectSingleNode("CertFile").InnerText;
				}

				if(cert.SelectSingleNode("CertFilePassword")!=null)
				{
					certFilePassword = cert.SelectSingleNode("CertFilePassword").InnerText;
				}

				this.ClientCertificate = SSLFTPCertificate.CreateFromFile(certFile, certFilePassword);
				
				// A private key is only attached when the certificate was created and a KeyFile
				// element exists. A KeyFilePassword on its own is ignored.
				if(this.ClientCertificate!=null)
				{
					string keyFile = null;
					string keyFilePassword = null;
					if(cert.SelectSingleNode("KeyFile")!=null)
					{
						keyFile = cert.SelectSingleNode("KeyFile").InnerText;
					}
					if(cert.SelectSingleNode("KeyFilePassword")!=null)
					{
						keyFilePassword = cert.SelectSingleNode("KeyFilePassword").InnerText;
					}
					if(keyFile!=null)
					{
						this.ClientCertificate.AssociatePrivateKey(keyFile, keyFilePassword);
					}
				}
			}
			else
				this.ClientCertificate = null;
		}

		private void ReadServerValidationCertificateProperty(System.Xml.XmlElement element)
		{
			System.Xml.XmlElement cert = 
				(XmlElement)element.SelectSingleNode("ServerValidationCertificate");

			if(cert!=null)
			{
				string certFile = null;
				if(cert.SelectSingleNode("CertFile")!=null)
				{
					certFile = cert.SelectSingleNode("CertFile").InnerText;
				}

				this.ServerValidationCertificate = SSLFTPCertificate.CreateFromFile(certFile);
			}
			else
				this.ServerValidationCertificate = null;
		}

		private void ReadKBIPromptsProperty(System.Xml.XmlElement element)
		{
			if(element.SelectSingleNode("KBIPrompts")!=null)
			{
				ArrayList promptsList = new ArrayList();
				XmlElement prompts = 
					(XmlElement)element.SelectSingleNode("KBIPrompts");

				foreach(System.Xml.XmlElement prompt in prompts.SelectNodes("SSHAuthPrompt"))
				{
					string promptStr = null;
					string respondsStr = null;

					if(prompt.SelectSingleNode("Prompt")!=null)
					{
						promptStr = prompt.SelectSingleNode("Prompt").InnerText;
					}

					if(prompt.SelectSingleNode("Response")!=null)
					{
						respondsStr = prompt.SelectSingleNode("Response").InnerText;
					}

					// A prompt missing either its Prompt or its Response is skipped with a
					// warning, not stored half-filled. A KBIPrompts element with no usable entries
					// gives an empty array, not null.
					if(promptStr!=null && respondsStr!=null)
						promptsList.Add(new SSHAuthPrompt(promptStr, respondsStr));
					else
						logger.Warn("Incomplete SSHAuthPrompt");
				}

				this.KBIPrompts = 
					(SSHAuthPrompt[])promptsList.ToArray(typeof(SSHAuthPrompt));
			}
			else
				this.KBIPrompts = null;
		}

		protected override System.ComponentModel.ISite NewSite()
		{
			// When the component is not sited, a site with a null container is created.
			return 
				new SecureFTPSite(this, Site!=null?Site.Container:null);
		}
#endregion

#region Private methods

		protected override void CheckFTPType(bool ftpOnly)
		{
			// With ftpOnly true, SFTP is rejected. With ftpOnly false, everything except SFTP is
			// rejected, including HTTP.
			if(ftpOnly==true && this.ftpType==FileTransferProtocol.SFTP)
			{
				throw new SSLFTPException("Method/property not valid for SFTP");
			}
			if(ftpOnly==false && this.ftpType!=FileTransferProtocol.SFTP)
			{
				throw new SSLFTPException("Method/property not valid for FTP and FTPS");
			}
		}

		/// <summary>
		/// Determine the default server port based on the protocol used
		/// </summary>
		/// <param name="ftpType"></param>
		/// <returns></returns>
		private int GetDefaultServerPort(FileTransferProtocol ftpType)
		{
			// Explicit FTPS and plain FTP both fall through to 21.
			switch(ftpType)
			{
				case FileTransferProtocol.FTPSImplicit:
					return 990;
				case FileTransferProtocol.SFTP:
					return SSHFTPClient.defaultPort;
				case FileTransferProtocol.HTTP:
					return 80;
			}
			return 21;
		}

		/// <summary>
		/// Get the URL connected to or intended to be connected to.
		/// </summary>
		/// <returns>The URL of ServerAddress.</returns>
		public override string GetURL()
		{
			return this.GetURL(true, true, true);
		}

		/// <summary>
		/// Get the URL connected to or intended to be connected to.
		/// </summary>
		/// <returns></returns>
		public override string GetURL(bool includeDirectory, bool includeUserName, bool includePassword)
		{
			// for case of HTTP, just return the ServerAddress
			if(Protocol==FileTransferProtocol.HTTP)
			{
				return ServerAddress;
			}

			// A password cannot appear without a user name, because it is written as
			// user:password@ in the URL.
			if(includePassword && !includeUserName)
				throw new ArgumentException("Cannot include password in URL without also including the user-name");

			// build URL
			StringBuilder buf = new StringBuilder();
			switch(Protocol)
			{
				case FileTransferProtocol.FTP:
					buf.Append("ftp"); break;
				case FileTransferProtocol.FTPSExplicit:
					buf.Append("ftps"); break;
				case FileTransferProtocol.FTPSImplicit:
					buf.Append("ftpsi"); break;
				case FileTransferProtocol.SFTP:
					buf.Append("sftp"); break;
			}
			buf.Append("://");
			if(includeUserName)
			{
					buf.Append(UserName);
					if(includePassword)
					{
						buf.Append(":"+Password);
					}
				buf.Append("@");
			}
			buf.Append(ServerAddress);
			if(GetDefaultServerPort(Protocol)!=ServerPort)
				buf.Append(":"+ServerPort);

			// and dir
			if(includeDirectory)
			{
				// A leading slash is added when missing, so a relative directory still forms a
				// valid path.
				if(!ServerDirectory.StartsWith("/"))
					buf.Append("/");
				buf.Append(ServerDirectory);
			}

			return buf.ToString();
		}

		/// <summary>
		/// Display the SOCKS proxy editor
		/// </summary>
		/// <param name="parent">The parent window.</param>
		public void ShowSocksProxyEditor(IWin32Window parent)
		{
			SocksProxyEditorDialog ssd = 
				new SocksProxyEditorDialog();
			if(ssd.ShowDialog(parent)==DialogResult.OK)
			{
				this.SocksProxySettings = ssd.GetSocksContext();
			}
		}
	
#endregion
	}
}
