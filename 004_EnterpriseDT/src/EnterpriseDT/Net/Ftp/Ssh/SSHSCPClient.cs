using System;
using System.IO;
using System.Net.Sockets;

using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Net.Ssh;

using EnterpriseDT.Util.Debug;

using SshReceivers;

namespace EnterpriseDT.Net.Ftp.Ssh {

  /// <summary>
  /// SCP client
  /// </summary>
  public class SSHSCPClient : IExFileTransferClient {

    private static Logger log = Logger.GetLogger("SSHSCPClient");

    protected const int DEFAULT_MONITOR_INTERVAL = 4096; // 4K

    protected const int DEFAULT_TIMEOUT          = 120000; // 120 secs

    protected const int BLOCKSIZE                = 65535; // 64K
    
    protected ILogTag logTag = new EnterpriseDT.Util.Debug.LogTag("SSHSCPClient");
  
    // externals

    protected SecureFTPCompatibilityFlags compatFlags;

    /*@{*/
    /// Protocol handlers
    
    internal SSHSession                       Session  = null;
    
    internal ChannelParameters                Profile  = null;

    internal SshConnectionReceiver            KbiPromptSet = null;

    protected SSHAuthPrompt[] prompts = null;
    
    /*@}*/    

    protected int timeout = DEFAULT_TIMEOUT;

	/// <summary>
	/// This is the standard SSH port. It is read by the field initializer, so changing it affects
	/// only clients created afterwards.
	/// </summary>
	internal static int DefaultControlPort = 22;
	
    protected int controlPort = DefaultControlPort;
    
    protected string remoteHost          = null;
    
    protected string remoteIPAddress     = null;
    
    protected string cwd                 = "";
    
    protected bool cancelTransfer        = false;

    protected bool resume                = false;
        
    protected bool deleteOnFailure       = true;

    protected long monitorInterval       = DEFAULT_MONITOR_INTERVAL;

    protected bool transferNotifyListings = false;
    
    protected FTPTransferType transferType = FTPTransferType.BINARY;

    protected SSHCompressionAlgorithm compressionAlg = SSHCompressionAlgorithm.All;

    protected int transferBufferSize = BLOCKSIZE;
    
    protected SecureFTPServerValidationType serverValidation = SecureFTPServerValidationType.None;
    
    protected KnownHostsManager knownHostsManager = new KnownHostsManager();
    
    protected bool closeStreamsAfterTransfer = true;    

    protected internal EnterpriseDT.Util.Socks.SocksContext socks = null;

    protected internal EnterpriseDT.Net.Proxy.ProxySettings _proxySettings = new EnterpriseDT.Net.Proxy.ProxySettings();

    /// <summary>
    /// Enables / disables the detection of transfer mode for file listings
    /// </summary>
    protected bool detectTransferMode = false;

    protected BandwidthThrottler throttler;

    protected long lastBytesTransferred;

    protected string lastFileTransferred;

    protected StandardSocket socket;

    /// <summary>
    /// The event triggered when a server is being validated
    /// </summary>
    public event ServerValidationHandler ValidatingServer;    

    /// <summary>
    /// The event triggered when a transfer has started
    /// </summary>
    public event TransferHandler TransferStartedEx;

    /// <summary>
    /// The event triggered when a transfer has completed
    /// </summary>
    public event TransferHandler TransferCompleteEx;

    /// <summary>
    /// The event triggered when a transfer has been cancelled
    /// </summary>
    public event TransferHandler TransferCancelled;

    /// <summary>
    /// The event triggered as bytes are transferred
    /// </summary>
    public event BytesTransferredHandler BytesTransferred;

    /// <summary>
    /// The event triggered when a command is sent
    /// </summary>
    public event FTPMessageHandler CommandSent;

    /// <summary>
    /// The event triggered when a reply is received
    /// </summary>
    public event FTPMessageHandler ReplyReceived;

    /// <summary>
    /// Called to trigger the TransferStartedEx event.
    /// </summary>
    /// <param name="e">Details of the current transfer.</param>
    protected virtual void OnTransferStartedEx(TransferEventArgs e) {
      if (TransferStartedEx != null) {
        TransferStartedEx(this, e);
      }
    }

    /// <summary>
    /// Called to trigger the TransferCompleteEx event.
    /// </summary>
    /// <param name="e">Details of the current transfer.</param>
    protected virtual void OnTransferCompleteEx(TransferEventArgs e) {
      if (TransferCompleteEx != null) {
        TransferCompleteEx(this, e);
      }
    }
        
    /// <summary>
    /// Called to trigger the TransferCancelled event.
    /// </summary>
    /// <param name="e">Details of the current transfer.</param>
    protected virtual void OnTransferCancelled(TransferEventArgs e) {
      if (TransferCancelled != null) {
        TransferCancelled(this, e);
      }
    }
        
    /// <summary>
    /// Called to trigger the BytesTransferred event.
    /// </summary>
    /// <param name="e">Details of the current transfer progress.</param>
    protected virtual void OnBytesTransferred(BytesTransferredEventArgs e) {
      if (BytesTransferred != null) {
        BytesTransferred(this, e);
      }
    }
    
    /// <summary>
    /// Called to trigger the CommandSent event.
    /// </summary>
    /// <param name="e">Details of the current command.</param>
    protected virtual void OnCommandSent(FTPMessageEventArgs e) {
      if (CommandSent != null) {
        CommandSent(this, e);
      }
    }
  
    /// <summary>
    /// Called to trigger the ReplyReceived event.
    /// </summary>
    /// <param name="e">Details of the received message.</param>
    protected virtual void OnReplyReceived(FTPMessageEventArgs e) {
      if (ReplyReceived != null) {
        ReplyReceived(this, e);
      }
    }
  
    /// <summary>
    /// Enables / disables the deletion of a file if a failure occurs while
    /// it is transferred.
    /// </summary>
    [System.ComponentModel.DefaultValue(true)]
    [System.ComponentModel.Category("Transfer")]
    [System.ComponentModel.Description("Controls whether or not a file is deleted when a failure occurs while it is transferred.")]
    public bool DeleteOnFailure {
      get {
        return deleteOnFailure;
      }
      set {
        deleteOnFailure = value;
      }
    }

    /// <summary>
    /// Controls whether streams for local files only are closed once the
    /// transfer is complete (i.e. whether the StreamContext.Stream will be closed).
    /// </summary>
    [System.ComponentModel.DefaultValue(true)]
    [System.ComponentModel.Description("Controls whether or not streams are closed after a transfer has completed")]
    [System.ComponentModel.Category("Transfer")]
    public bool CloseStreamsAfterTransfer {
      get {
        return closeStreamsAfterTransfer;
      }
      set {
        closeStreamsAfterTransfer = value;
      }
    }
        
    /// <summary>
    /// Gets/sets the socket timeout in milliseconds.  If the timeout if set to zero
    /// then no timeout checking is performed.
    /// </summary>
    public virtual int Timeout {
      get {
        return timeout;
      }
      set {
        timeout = value;
        // Profile is created in the constructor, so it is never null here. Each transfer reads
        // Timeout again when it builds its transfer buffer.
        Profile.Timeout = value;
      }
    }
    
    /// <summary>
    /// Controls whether or not login retries are used if a username / password
    /// combination fails authentication.
    /// </summary>
    public bool RetryAuth {
      get {
        return Profile.GetRetryAuth();
      }
      set {
        Profile.SetRetryAuth(value);
      }
    }
    
    /// <summary>
    /// Controls whether or not hidden files are listed when a
    /// directory listing is retrieved.
    /// </summary>
    public bool ShowHiddenFiles {
      get {
        return false;
      }
      set {
        throw new NotSupportedException("This operation is not currently supported.");
      }
    }
    
    /// <summary>
    /// Gets the message received when logging on to the server.
    /// </summary>
    public string[] WelcomeMessage {
      get {
		  string welcome = ((ISessionBanner)Session).GetServerVersion();
		  // This returns null when the session reports no server version.
		  if (welcome == null)
		  {
			  return null;
		  }
		  // Splitting only on '\n' leaves any '\r' at the end of each line.
		  return welcome.Split(new char[] {'\n'});
      }
    }        
        
    /// <summary>
    /// Gets the number of bytes transferred in the last upload / download.
    /// The transfer may have completed or been cancelled, or failed.
    /// </summary>
    public long LastBytesTransferred {
      get {
        return lastBytesTransferred;
      }
    }
    
    /// <summary>
    /// Gets the name of the last file which was transferred.  If an operation is
    /// currently in progress this will be the file currently being transferred,
    /// otherwise it will have the same value as if the transfer had just completed.
    /// </summary>
    public string LastFileTransferred {
      get {
        return lastFileTransferred;
      }
    }
 
    /// <summary>
    /// Returns true is the client is connected to the remote server.
    /// </summary>
    public virtual bool IsConnected {
      get {
        // A session that exists but has been closed counts as disconnected.
        return Session != null && !Session.IsClosed();
      }
    }
        
    /// <summary>
    /// Tests the connection by checking whether the client is connected.
    /// </summary>
    public virtual bool TestConnection() {
      return IsConnected;
    }
    
    /// <summary>
    /// Gets or sets the current transfer type.
    /// </summary>
    [System.ComponentModel.Description("The type of file transfer to use, i.e. BINARY or ASCII.")]
    [System.ComponentModel.DefaultValue(FTPTransferType.BINARY)]
    [System.ComponentModel.Category("Transfer")]
    public virtual FTPTransferType TransferType {
      get {
        return transferType;
      }
      set {
        // Only BINARY is accepted, so the stored value never changes in practice.
        if (value != FTPTransferType.BINARY) {
          throw new NotSupportedException("ASCII transfers are not supported in SCP.");
        }
        transferType = value;
        log.Debug("Set transfer type = " + value);
      }
    }
    
    /// <summary>
    /// Size of the transfer buffer.
    /// </summary>
    [System.ComponentModel.Category("Transfer")]
    [System.ComponentModel.Description("The size of the transfer buffer used, i.e. the size of each chunk")]
    [System.ComponentModel.DefaultValue(BLOCKSIZE)]
    public int TransferBufferSize
    {
      get
      {
        return transferBufferSize;
      }
      set
      {
        // The buffer is allocated at the start of each transfer, so a new size takes effect from
        // the next transfer.
        if (value <= 0) {
          throw new ArgumentException("TransferBufferSize must be greater than 0.");
        }
        transferBufferSize = value;
      }        
    }
    
    /// <summary>
    /// Returns the current transfer notification monitor interval.
    /// The monitor interval defines the frequency with which the
    /// client fires its 'BytesTransferred' event during a file transfer.  If the
    /// monitor interval is set to 1024 then the client will trigger the event for
    /// every 1024 bytes transferred.
    /// </summary>
    [System.ComponentModel.Description("The frequency of transfer notifications in bytes")]
    [System.ComponentModel.DefaultValue(DEFAULT_MONITOR_INTERVAL)]
    [System.ComponentModel.Category("Transfer")]
    public long TransferNotifyInterval {
      get {
        return monitorInterval;
      }
      set {
        // Zero is rejected, since the progress check compares a running count against this value.
        if (value <= 0) {
          throw new ArgumentException("TransferNotifyInterval must be greater than 0.");
        }
        monitorInterval = value;
      }
    }

    /// <summary>
    /// Controls whether or not BytesTransferred events are triggered during
    /// directory listings.
    /// </summary>
    [System.ComponentModel.DefaultValue(true)]
    [System.ComponentModel.Category("Transfer")]
    [System.ComponentModel.Description("Controls if BytesTransferred is triggered during directory listings.")]
    public bool TransferNotifyListings {
      get {
        return transferNotifyListings;
      }
      set {
        transferNotifyListings = value;
      }
    }

    /// <summary>
    /// Gets or sets the maximum rate for file transfers.  This value
    /// is in bytes/sec.  The default value is -1 which implies no
    /// limit.  Setting the rate to 65536 for example will prevent
    /// file transfers exceeding 64K per second.
    /// </summary>
    [System.ComponentModel.Description("Controls maximum transfer rate in bytes/sec.")]
    [System.ComponentModel.Category("Transfer")]
    [System.ComponentModel.DefaultValue(-1)]
    public int MaxTransferRate {
      get {
        if (throttler != null) {
          return throttler.Threshold;
        }
        return -1;
      }
      set {
        // Zero or a negative value removes throttling, and the getter then reports -1.
        if (value <= 0) {
          throttler = null;
          log.Debug("No limit now set on transfers");
        }
        else {
          log.Debug("Setting transfer limit of {0} bytes/sec", value.ToString());
          // An existing throttler is reused and only its threshold changes.
          if (throttler == null) {
            throttler = new BandwidthThrottler(value);
          }
          else {
            throttler.Threshold = value;
          }
        }
      }
    }
    

    /// <summary>
    /// Gets or sets the socks context used when connecting the control and data
    /// channels.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [Obsolete("Use ProxySettings")]
    public EnterpriseDT.Util.Socks.SocksContext SocksContext {
      get {
        return socks;
      }
      set {
        CheckConnection(false);
        socks = value;
      }            
    }


    /// <summary>
    /// Gets/sets the proxy settings used when connecting to a specific
    /// resource utilising a proxy server
    /// </summary>
    public EnterpriseDT.Net.Proxy.ProxySettings ProxySettings
    {
      get { return _proxySettings; }
      set 
      {
        CheckConnection(false);
        _proxySettings = value;
      }
    }
                
    /// <summary>
    /// Gets or sets the flags used regarding compatibility with
    /// different SSH servers.
    /// </summary>
    public SecureFTPCompatibilityFlags ServerCompatibility {
      get {
        return compatFlags;
      }
      set {
        CheckConnection(false);
        compatFlags = value;
      }
    }

    /// <summary>
    /// Controls the way in which authentication is performed.
    /// The choice is either through password authentication or through
    /// public key authentication.
    /// </summary>
    [System.ComponentModel.Category("Authentication")]
    [System.ComponentModel.Description("Current authentication type being used")]
    public AuthenticationType AuthenticationMethod {
      get {
        return Profile.GetAuthenticationTypes();
      }
      set {
        Profile.SetAuthenticationTypes(value);
      }
    }
    
    /// <summary>
    /// Gets or sets the prompts to use with keyboard-interactive authentication.
    /// </summary>
    [System.ComponentModel.Category("Authentication")]
    [System.ComponentModel.Description("List of prompts used for keyboard interactive authentication")]
    [System.ComponentModel.DefaultValue(null)]
    public virtual SSHAuthPrompt[] KBIPrompts {
      get {
        return prompts;
      }
      set {
        prompts = value;
        // The stored prompts are also what Connect uses to rebuild the prompt set, so they survive
        // a reconnect.
        KbiPromptSet.SetAuthPrompts(value);
      }
    }
    
    /// <summary>
    /// Controls the public key algorithm that the client prefers to use
    /// to authenticate a server.
    /// </summary>
    [System.ComponentModel.Category("Authentication")]
    [System.ComponentModel.Description("Preferred algorithms to use for server authentication via public key")]
    public SSHPublicKeyAlgorithm PreferredHostKeyAlgorithms {
      get {
        return SshKeyMapping.HostKeyAlgorithmConverter.ToSshAlgorithms(Profile.GetHostKeyAlgorithmList());
      }
      set {
        CheckConnection(false);
        if (value != PreferredHostKeyAlgorithms) // the same algorithms keep their order of preference
          Profile.SetHostKeyAlgorithms(SshKeyMapping.HostKeyAlgorithmConverter.ToTallelioAlgorithms(value));
      }
    }
    
    /// <summary>
    /// Controls the SSH compression algorithm that the client prefers to use
    /// to compress data sent between the client and server.
    /// </summary>
    [System.ComponentModel.Category("Transfer")]
    [System.ComponentModel.Description("Preferred algorithms to use for data compression")]
    public SSHCompressionAlgorithm PreferredCompressionAlgorithms {
      get {
        return compressionAlg;
      }
      set {
        CheckConnection(false);
        compressionAlg = value;
        Profile.SetCompressionAlgorithms(CipherMapping.CompressionConverter.ToNames(value));
      }
    }
    
    /// <summary>
    /// Controls the SSH MAC algorithm that the client prefers to use.
    /// </summary>
    [System.ComponentModel.Description("Preferred MAC algorithms to use")]
    [System.ComponentModel.Category("Transfer")]
    public SSHMACAlgorithm PreferredMACAlgorithms {
      get {
        return CipherMapping.MACConverter.ToEnum(Profile.GetMACAlgorithmList());
      }
      set {
        CheckConnection(false);
        Profile.SetMACAlgorithms(CipherMapping.MACConverter.ToNames(value));
      }
    }
    
    /// <summary>
    /// Controls the SSH encryption algorithm that the client prefers to use.
    /// </summary>
    [System.ComponentModel.Description("Preferred algorithms to use for encryption")]
    [System.ComponentModel.Category("Authentication")]
    public SSHCipherAlgorithm PreferredCipherAlgorithms {
      get {
        return CipherMapping.CipherConverter.ToSshCiphers(Profile.GetCipherAlgorithmList());
      }
      set {
        CheckConnection(false);
        if (value != PreferredCipherAlgorithms) // the same algorithms keep their order of preference
          Profile.SetCipherAlgorithms(CipherMapping.CipherConverter.ToTallelioCiphers(value));
      }
    }
    
    /// <summary>
    /// Controls the SSH key exchange methods that the client prefers to use.
    /// </summary>
    [System.ComponentModel.Description("Preferred key exchange methods to use")]
    [System.ComponentModel.Category("Authentication")]
    public SSHKeyExchangeMethod PreferredKeyExchangeMethods {
      get {
        return SshKeyExchange.KeyExchangeAlgorithmConverter.ToSshKeyExchangeMethods(Profile.GetKeyExchangeMethodList());
      }
      set {
        CheckConnection(false);
        if (value != PreferredKeyExchangeMethods) // the same algorithms keep their order of preference
          Profile.SetKeyExchangeMethods(SshKeyExchange.KeyExchangeAlgorithmConverter.ToTallelioKeyExchangeMethods(value));
      }
    }
    
    /// <summary>
    /// Gets or sets the path of the private key file used to authenticate the client when
    /// performing public key authentication.
    /// </summary>
    [System.ComponentModel.DefaultValue(null)]
    [System.ComponentModel.Category("Authentication")]
    [System.ComponentModel.Description("Path of the private key file used to authenticate the client")]
    public string ClientPrivateKeyFile {
      get {
        return Profile.GetPrivateKeyFile();
      }
      set {
        CheckConnection(false);
        Profile.SetPrivateKeyFile(value);
      }
    }

    /// <summary>
    /// Gets or sets the bytes of the private key used to authenticate the client when
    /// performing public key authentication.
    /// </summary>
    [System.ComponentModel.Category("Authentication")]
    [System.ComponentModel.DefaultValue(null)]
    [System.ComponentModel.Description("Byte array containing the private key used to authenticate the client")]
    public byte[] ClientPrivateKeyBytes {
      get {
        return Profile.GetPrivateKeyBytes();
      }
      set {
        CheckConnection(false);
        Profile.SetPrivateKeyBytes(value);
      }
    }
    
    /// <summary>
    /// Controls the way in which remote servers are validated.  If set to Automatic
    /// remote servers can be validated via stored public keys, but no name checks
    /// are performed.  If set to Callback the ValidatingServer event will
    /// be triggered before a connection is made.  This allows the caller to perform
    /// validation on a per connection attempt basis.  If set to None, no validation
    /// is performed at all - this is the default.  The Callback Type is the preferred
    /// mechanism for validating the server identity.
    /// </summary>
    [System.ComponentModel.Category("Authentication")]
    [System.ComponentModel.Description("Controls the way in which remote servers are validated.")]
    [System.ComponentModel.DefaultValue(SecureFTPServerValidationType.None)]
    public SecureFTPServerValidationType ServerValidation {
      get {
        return serverValidation;
      }
      set {
        CheckConnection(false);
        serverValidation = value;
      }
    }
    
    /// <summary>
    /// Returns the Manager of the known hosts used for server validation.
    /// You can use the manager to maintain the list of known hosts
    /// and associated public keys.  If ServerValidation is set to Automatic
    /// then the server identity is checked by HostName (and IP address).  The
    /// public key used by the remote is checked against the list of known hosts and
    /// if there is a match then the connection is authenticated.
    /// </summary>
    [System.ComponentModel.Description("Manager of the list of known hosts used to authenticate the server")]
    [System.ComponentModel.Category("Authentication")]
    public KnownHostsManager KnownHosts {
      get {
          return knownHostsManager;
      }
      set
      {
          knownHostsManager = value;
      }
    }
    
    /// <summary>
    /// Controls the user name sent in the login sequence.
    /// </summary>
    [System.ComponentModel.Category("Authentication")]
    [System.ComponentModel.DefaultValue(null)]
    [System.ComponentModel.Description("User-name of account on the server.")]
    public string UserName {
      get {
        return Profile.UserName;
      }
      set {
        Profile.UserName = value;
      }
    }

    /// <summary>
    /// Controls the password sent in the login sequence.  This is the primary
    /// mechanism used to supply the password.  However, if it is not supplied
    /// the client will fallback onto the KBIPrompts property.
    /// </summary>
    [System.ComponentModel.DefaultValue(null)]
    [System.ComponentModel.Category("Authentication")]
    [System.ComponentModel.Description("Password of account on the server.")]
    public string Password {
      get {
        return Profile.Password;
      }
      set {
        Profile.Password = value;
        
        // fix up the passphrase as well if not yet set
        if (Profile.GetPrivateKeyPassphrase() == null) {
          // The passphrase defaults to the password only while it is unset. Setting
          // ClientPrivateKeyPassphrase later always overrides it. Setting it first keeps it when
          // Password is set afterwards.
          Profile.SetPrivateKeyPassphrase(value);
        }
      }
    }
    
    /// <summary>
    /// Controls the passphrase sent in the login sequence.  This is the passphrase
    /// which is used to access the client's authentication key (private key).
    /// </summary>
    [System.ComponentModel.Category("Authentication")]
    [System.ComponentModel.Description("Passphrase of private key file.")]
    [System.ComponentModel.DefaultValue(null)]
    public string ClientPrivateKeyPassphrase {
      get {
        return Profile.GetPrivateKeyPassphrase();
      }
      set {
        CheckConnection(false);        
        Profile.SetPrivateKeyPassphrase(value);        
      }
    }

    /// <summary>
    /// Controls the host to which the client will connect.
    /// </summary>
    public string RemoteHost {
      get {
        return remoteHost;
      }
      set {
        CheckConnection(false);
        remoteHost = value;
      }
    }
    
    /// <summary>
    /// Controls the control port to which the client will connect.
    /// </summary>
    public int ControlPort {
      get {
        return controlPort;
      }
      set {
        CheckConnection(false);
        controlPort = value;
      }
    }
    
    /// <summary>
    /// Gets or sets the window size used with SSH.
    /// </summary>
    public int WindowSize {
      get {
        return Profile.WindowSize;
      }
      set {
        CheckConnection(false);
        Profile.WindowSize = value;
      }
    }

    /// <summary>
    /// Gets or sets the maximum packet size used with SSH.
    /// </summary>
    public int MaxPacketSize {
      get {
        return Profile.GetMaxPacketSize();
      }
      set {
        CheckConnection(false);
        Profile.SetMaxPacketSize(value);
      }
    }
    
    /// <summary>
    /// Gets or sets whether an initial window adjust is sent by the client.
    /// </summary>
    public bool SendInitialWindowAdjust {
      get {
        return Profile.SendInitialWindowAdjust;
      }
      set {
        CheckConnection(false);
        Profile.SendInitialWindowAdjust = value;
      }
    }
    
    
    /// <summary>
    /// Gets or sets the number of transfers of a multiple-file operation before a sleep.
    /// </summary>
    public virtual int CountBeforeSleep { get; set; }

    /// <summary>
    /// Gets or sets whether multiple-file operations sleep after CountBeforeSleep transfers.
    /// </summary>
    public virtual bool SleepEnabled { get; set; }

    /// <summary>
    /// Gets or sets the length of a sleep in milliseconds.
    /// </summary>
    public virtual int SleepTime { get; set; }

    /// <summary>
    /// Returns true if the client is currently resuming a transfer.  This
    /// will be true if resume is in progress and false otherwise. Note that
    /// multiple files may be transferred within a single resume
    /// operation.
    /// </summary>
    public bool IsResuming {
      get {
        return resume;
      }
    }
    
    /// <summary>
    /// Gets or sets a LogTag identifier that is used in the log file
    /// for each command.
    /// </summary>
    public EnterpriseDT.Util.Debug.ILogTag LogTag
    {
      get{ return logTag; } 
      set{ logTag = value; }
    }

    /// <summary>
    /// Creates a new SSH client.
    /// </summary>
    public SSHSCPClient() {
      InitKbiPromptSet();
      Profile = new ChannelParameters();
      Profile.SetAuthenticationTypes(AuthenticationType.Password);
      // Every host key presented during SSHSession.Open is passed to VerifyServerKey.
      Profile.SetHostKeyVerification(new ConnectionFilters.ConnectionFilter(VerifyServerKey));
      Profile.Timeout = timeout;
    }    

    /// <summary>
    /// Creates the keyboard-interactive prompt set from the current prompts.
    /// </summary>
    private void InitKbiPromptSet() {
      KbiPromptSet = new SshConnectionReceiver();
      // With no prompts set, the set receives null until ValidateAuthSettings installs a fallback.
      KbiPromptSet.SetAuthPrompts(prompts);
    }

    /// <summary>
    /// Connects to the server.  Perforns login and other initialisation.
    /// </summary>
    /// <exception cref="SSHException">SSHException thrown if there 
    /// was a problem whilst setting up SSH.</exception>
    /// <exception cref="SFTPException">SFTPException raised if there was a serious error
    /// returned by the server.  In this case you should examine the properties of SFTPException
    /// to determine whether the error is server-specific.</exception>
    /// <exception cref="IOException">IOException thrown if there was a communication failure
    /// connecting to and communicating with the server - i.e. there was a problem communicating
    /// with the underlying socket.
    /// </exception>
    public virtual void Connect() {
      
      // A fresh prompt set is built from the stored prompts on every connect. This has to come
      // before ValidateAuthSettings, which may install a fallback password prompt into it.
      InitKbiPromptSet();

      // Connecting an already-connected client throws here, before any socket is created.
      CheckConnection(false);
      
      // Authentication settings are checked before any socket exists, so a misconfiguration fails
      // without touching the network.
      ValidateAuthSettings(Profile);

      socket = new StandardSocket(System.Net.Sockets.AddressFamily.InterNetwork, 
        System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp, logTag);

      if (CommandSent != null) {
        FTPMessageEventArgs connectArgs = new FTPMessageEventArgs("CONNECT " + remoteIPAddress);
        CommandSent(this, connectArgs);
      }

      // SOCKS settings take precedence over ProxySettings. A null connector means a direct
      // connection to remoteHost.
      ProxyConnectorBase con = CreateProxyConnector(socks, this._proxySettings);

      // connect to control channel

      ConnectSocket(socket, remoteHost, controlPort, con);
            
      try {

        // open the SSH session

        try {
          // Host-key verification happens inside Open through VerifyServerKey. A rejected key
          // surfaces as one of the exceptions translated below.
          Session = SSHSession.Open(Profile, KbiPromptSet, socket.Socket, logTag);
          Session.SetCloseBehindConnect(false);
        } catch (EnterpriseDT.Net.Ssh.Tallelio.SSHC.SSHAuthenticationException se) {
          // Library exceptions are rethrown as the SFTP exception types this client documents.
          throw new SFTPAuthenticationException(se.Message);
        } catch (EnterpriseDT.Net.Ssh.Tallelio.SSHC.SSHException se ) {
          throw new SFTPException(se.Message);
        }

        if (ReplyReceived != null) {
          FTPMessageEventArgs okArgs = new FTPMessageEventArgs("OK");
          ReplyReceived(this, okArgs);
        }

        log.Debug("Connected to SSH server");

      } catch (Exception ex) {
        // On any failure the socket is closed and the original exception rethrown unchanged.
        log.Error("Failed to connect - closing connection", ex);
        CloseSocket();
        throw;
      }
      
    }

    /// <summary>
    /// Issue a command directly on the SSH session.
    /// </summary>
    /// <param name="command">the command to execute</param>
    /// <returns>the response (stdout)</returns>
    /// <exception cref="IOException">if an IO error occurs</exception>
    /// <exception cref="SFTPException">if the command fails</exception>
    public string ExecuteCommand(string command) {

      CheckConnection(true);
      
      log.Debug("ExecuteCommand(" + command + ")");
      
	  ChannelInputStream cmd = CreateExecChannel();

      SSHExecRequest channel = Session.ExecCommand(cmd, command);
	
	  // wait for command channel to be open
	  
	  DateTime start = DateTime.Now;
	  // The open wait and the completion wait each restart the timeout clock, so each phase gets
	  // the full Timeout on its own.
	  while (!cmd.IsOpen()) {
		log.Info("Waiting for SSH exec channel to be opened");
		System.Threading.Thread.Sleep(10);
		CheckTimeout(start, "Timed out waiting for SSH exec channel to be opened");
	  }
	  
	  // wait for command to complete
	  
	  start = DateTime.Now;
	  // This polls every 50 ms. A dropped connection ends the wait with an IOException instead of
	  // waiting for the timeout.
	  while (!cmd.IsComplete()) {
        log.Info("Waiting for command to complete");
		System.Threading.Thread.Sleep(50);
		
		// check the client is still connected
		
		if (!TestConnection()) {
		  string errMsg = "Connection failed";
		  log.Error(errMsg);
	      throw new IOException(errMsg);
		}

		CheckTimeout(start, "Timed out waiting for command to complete");
	  }
	  
	  // The channel is closed before the outcome is examined, so a failed command also releases
	  // its channel.
	  channel.Close();
	  
      // On failure the command's output becomes the exception message instead of a return value.
      if (cmd.IsSuccess()) {
        return cmd.GetResponse();
      }
      else {
        throw new SFTPException(cmd.GetResponse());
      }
    }
    
    /// <summary>
    /// Overriding this changes the stream ExecuteCommand waits on and reads its response from.
    /// </summary>
    internal virtual ChannelInputStream CreateExecChannel() {
      return new ChannelInputStream();
    }
    
    internal void RaiseReplyReceived(object sender, FTPMessageEventArgs args)
    {
      if (ReplyReceived != null) {
        // The given sender is ignored and this client is reported as the sender.
        ReplyReceived(this, args);
      }
    }

    internal void ValidateAuthSettings(ChannelParameters info)
    {
      // All problems are collected so that one exception reports every missing setting.
      System.Text.StringBuilder errorMessage = new System.Text.StringBuilder("");
        
      if (info.GetAuthenticationTypes() == AuthenticationType.PublicKey)
      {
        if (ClientPrivateKeyPassphrase == null)
        {
          errorMessage.Append("ClientPrivateKeyPassphrase property must be set to passphrase of the private key. ");
        }
        if (ClientPrivateKeyFile == null && ClientPrivateKeyBytes == null)
        {
          errorMessage.Append("ClientPrivateKeyFile property must be set to the full path of the private key (or ClientPrivateKeyBytes must be set). ");
        }            
      }
      else if (info.GetAuthenticationTypes() == AuthenticationType.PublicKeyAndPassword)
      {
        if (Password == null)
        {
          errorMessage.Append("Password property must be set. ");
        }
        if (ClientPrivateKeyPassphrase == null)
        {
          errorMessage.Append("ClientPrivateKeyPassphrase property must be set to passphrase of the private key. ");
        }
        if (ClientPrivateKeyFile == null && ClientPrivateKeyBytes == null)
        {
          errorMessage.Append("ClientPrivateKeyFile property must be set to the full path of the private key (or ClientPrivateKeyBytes must be set). ");
        }
      }
      else if (info.GetAuthenticationTypes() == AuthenticationType.Password)
      {
        if (Password == null)
        {
          errorMessage.Append("Password property must be set. ");
        }
        if (UserName == null)
        {
          errorMessage.Append("UserName property must be set. ");
        }
        // In password mode the password is also offered as a keyboard-interactive answer, unless
        // prompts were supplied.
        if (Password != null && prompts == null)
        {
          log.Debug("Setting up fallback kbi prompt based on supplied password");
          SSHAuthPrompt[] setPrompts = new SSHAuthPrompt[] { new SSHPasswordPrompt(Password) };
          KbiPromptSet.SetAuthPrompts(setPrompts);
        }
      } 
      else if (info.GetAuthenticationTypes() == AuthenticationType.KeyboardInteractive)
      {
        if (UserName == null)
        {
          errorMessage.Append("UserName property must be set. ");
        }
        // Explicit prompts take precedence over the password. The password is used only when no
        // prompts exist.
        if (prompts == null)
        {
          if (Password != null) {
            log.Warn("Setting up kbi prompt based on supplied password");
            SSHAuthPrompt[] setPrompts = new SSHAuthPrompt[] { new SSHPasswordPrompt(Password) };
            KbiPromptSet.SetAuthPrompts(setPrompts);
          }
          else {
            errorMessage.Append("KBIPrompts property must be set for keyboard-interactive. ");
          }
        }
      }
 
      // The exception is thrown before any connection attempt and carries every collected message.
      if (errorMessage.Length > 0)
      {
        log.Error(errorMessage.ToString());
        throw new EnterpriseDT.Net.Ssh.Tallelio.SSHC.SSHException(errorMessage.ToString());      
      }
      
    }

	internal ProxyConnectorBase CreateProxyConnector(EnterpriseDT.Util.Socks.SocksContext socksContext, 
		EnterpriseDT.Net.Proxy.ProxySettings proxySettings) 
	{			
		ProxyConnectorBase con = null;

		// The SOCKS context is used as given, while proxy settings have their address resolved
		// here.
		if (socksContext != null) 
		{
			con = ProxyConnectorFactory.BuildSocksProxyConnector(socksContext);
			System.Net.IPEndPoint pSocks = new System.Net.IPEndPoint(socksContext.ProxyAddress, socksContext.ProxyPort);
			con.SetProxyEndpoint(pSocks);
		}
		else if (proxySettings != null && proxySettings.ProxyType != EnterpriseDT.Net.Proxy.ProxyType.NoProxy)
		{
			con = ProxyConnectorFactory.BuildConnector(proxySettings);
			System.Net.IPEndPoint pSocks = new System.Net.IPEndPoint(AddressResolver.Resolve(
				proxySettings.ProxyAddress), proxySettings.ProxyPort);
			con.SetProxyEndpoint(pSocks);
		}

		return con;
	}

    internal void ConnectSocket(StandardSocket socket, string serverAdd, int serverPort, ProxyConnectorBase con) 
	{
      
      // connect to control channel

      if (con == null) {

        System.Net.IPAddress remoteIP = AddressResolver.Resolve(remoteHost);
        // remoteIPAddress is updated only on this direct path. It is used by host-key validation.
        remoteIPAddress = remoteIP.ToString();
        
		if (log.DebugEnabled) {
		  log.Debug("Connecting directly to SFTP server " + remoteIPAddress + ":" + serverPort);
		}
        
        socket.Connect(new System.Net.IPEndPoint(remoteIP, serverPort), timeout);
		
		if (log.DebugEnabled) {
		  log.Debug("Connected successfully to SFTP server " + remoteIPAddress + ":" + serverPort);
        }

      } else {
		 
		if (log.DebugEnabled) {
		  log.Debug("Connecting to proxy " + con.GetProxyEndpoint().Address + ":" + con.GetProxyEndpoint().Port);
        }      
        // The TCP connection goes to the proxy endpoint, which was resolved when the connector was
        // built.
        socket.Connect(con.GetProxyEndpoint(), timeout); 
		
		if (log.DebugEnabled) {
		  log.Debug("Sending proxy connect request " + serverAdd + ":" + serverPort);
        }      
        // The server name and port are passed to the proxy as given, without resolving them
        // locally.
        con.Connect(socket, serverAdd, serverPort); 

      }

    }
    
    /// <summary>
    /// Logs off the client from the remote server and closes the connection.
    /// </summary>
    /// <exception cref="SFTPException">SFTPException thrown if there 
    /// was a problem reported by the server.</exception>
    /// <exception cref="IOException">IOException thrown if there was a communication failure.
    /// If this is the case there may well be an underlying socket problem..
    /// </exception>
    public virtual void Quit() {

      // Quit requires a live session and throws if the client is not connected.
      CheckConnection(true);
      
      log.Debug("Quit() called");
	  
      if (CommandSent != null) {
        FTPMessageEventArgs quitArgs = new FTPMessageEventArgs("QUIT");
        CommandSent(this, quitArgs);
      }
            
      if (Session != null) {
        // The disconnect message is sent before the session is closed.
        Session.SendDisconnect("");
      }

      if (ReplyReceived != null) {
        FTPMessageEventArgs closedArgs = new FTPMessageEventArgs("CLOSED OK");
        ReplyReceived(this, closedArgs);
      }

      if (Session != null) {
        Session.Close();
      }

    }

    /// <summary>
    /// Logs off the client from the remote server and closes the connection.
    /// This command does not wait for a reply from the server.
    /// </summary>
    /// <exception cref="SFTPException">SFTPException thrown if there 
    /// was a problem reported by the server.</exception>
    /// <exception cref="IOException">IOException thrown if there was a communication failure.
    /// If this is the case there may well be an underlying socket problem..
    /// </exception>
    public virtual void QuitImmediately() {
      
      log.Debug("QuitImmediately() called");
	  
      // No state check is made here, so this can be called whether or not the client is connected.
      if (Session != null) {
        Session.Close();
      }

      CloseSocket();
      
    }

    /// <summary>
    /// Downloads a file from the server to the local file specified.
    /// </summary>
    /// <param name="local">the full pathname of the local file being written</param>
    /// <param name="remote">the remote file being downloaded</param>
    /// <exception cref="IOException">
    /// An IO Error occured during the transfer.  This is typically some underlying 
    /// file or socket error.</exception>
    /// <exception cref="SFTPException">
    /// A serious server-reported error occured that needs to be investigated.</exception>
    /// <exception cref="FTPTransferCancelledException">
    /// Transfer was interrupted by the caller. Thrown by the TransferCancelled event.</exception>
    public virtual void Get(string local, string remote) {
      
      log.Debug("Get(" + local + "," + remote + ")");

      // This is set before any checks, so a failed call still reports the file it was attempting.
      lastFileTransferred = remote;

      // does local exist and is it a directory?

      if (Directory.Exists(local)) {
        // When local names an existing directory, the file is written inside it under the remote
        // name.
        local = Path.Combine(local, remote);
        log.Debug("Setting local path to " + local);
      }

      FileInfo lfi = new FileInfo(local);

      // Check to make sure that local isn't readonly

      if (lfi.Exists) {
        // An existing read-only file is rejected here with a clear message rather than failing
        // when it is opened for writing.
        if ((lfi.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
          throw new SFTPException(lfi.FullName + " is readonly - cannot write");
        }
      }
      
      Stream lfileStream;
      
      // FileMode.Create truncates any existing file before the transfer starts. FileShare.Read
      // lets other readers open it meanwhile.
      lfileStream = new FileStream(lfi.FullName, FileMode.Create, 
        FileAccess.Write, FileShare.Read);
                  
      Get(lfileStream, local, remote);

    }

    /// <summary>
    /// Retrieves a remote file and stores it on the specified stream.
    /// If the stream is a network stream, this command may not close the stream
    /// when it completes.
    /// </summary>
    /// <param name="local">the local file to write</param>
    /// <param name="remote">the remote file to read</param>
    /// <exception cref="IOException">
    /// An IO Error occured during the transfer.  This is typically some underlying 
    /// file or socket error.</exception>
    /// <exception cref="SFTPException">
    /// A serious server-reported error occured that needs to be investigated.</exception>
    /// <exception cref="FTPTransferCancelledException">
    /// Transfer was interrupted by the caller. Thrown by the TransferCancelled event.</exception>
    public void Get(Stream local, string remote) {
                  
      log.Debug("Get(stream," + remote + ")");
                  
      Get(local, null, remote);
      
    }

    /// <summary>
    /// Returns a byte array containing the remote file.
    /// </summary>
    /// <exception cref="IOException">
    /// An IO Error occured during the transfer.  This is typically some underlying 
    /// file or socket error.</exception>
    /// <exception cref="SFTPException">
    /// A serious server-reported error occured that needs to be investigated.</exception>
    /// <exception cref="FTPTransferCancelledException">
    /// Transfer was interrupted by the caller. Thrown by the TransferCancelled event.</exception>
    public byte[] Get(string remoteFile) {
      
      bool closeOld = closeStreamsAfterTransfer;
      
      // The memory stream must stay open after the transfer so its length and contents can still
      // be read.
      closeStreamsAfterTransfer = false;
      
      try {

        using (MemoryStream ms = new MemoryStream()) {
        
          Get(ms, remoteFile);
        
          // GetBuffer returns the whole internal array, which can be longer than the data, so only
          // Length bytes are copied.
          byte[] bytes = new byte[ms.Length];
        
          Array.Copy(ms.GetBuffer(), 0, bytes, 0, ms.Length);
        
          ms.Close();

          return bytes;
        
        }

      } finally {
        // The caller's setting is restored even when the download throws.
        closeStreamsAfterTransfer = closeOld;
      }
      
    }

    /// <summary>
    /// Retrieves a remote file and stores it on the specified stream.
    /// If the stream is a network stream, this command may not close the stream
    /// when it completes.
    /// </summary>
    /// <param name="local">the stream to write the file to</param>
    /// <param name="localFile">the name of the local file</param>
    /// <param name="remote">the name of the remote file to transfer</param>
    /// <exception cref="IOException">
    /// An IO Error occured during the transfer.  This is typically some underlying 
    /// file or socket error.
    /// </exception>
    /// <exception cref="SFTPException">
    /// A serious server-reported error occured that needs to be investigated.
    /// </exception>
    /// <exception cref="FTPTransferCancelledException">
    /// Transfer was interrupted by the caller. Thrown by the TransferCancelled event.
    /// </exception>
    internal virtual void Get(Stream local, string localFile, string remote) {
        
      CheckConnection(true);
      
      lastFileTransferred = remote;

      if (CommandSent != null) {
        FTPMessageEventArgs getArgs = new FTPMessageEventArgs("RETR " + remote);
        CommandSent(this, getArgs);
      }

      ScpSession ps = new ScpSession(KbiPromptSet);
      ps.OpenStream(new TransferBuffers.TransferBuffer(TransferBuffers.TransferBuffer.Direction.Write, Timeout));

      // Path.Combine uses the local separator, so backslashes are turned into forward slashes for
      // the remote side. Example: cwd "/data" and remote "f.txt" give "/data/f.txt". A rooted
      // remote replaces cwd entirely. An empty cwd leaves remote unchanged.
      string remoteFile = Path.Combine(cwd, remote).Replace("\\", "/");

      // scp -f runs the remote scp as the sending side, so the file flows from server to client.
      string command = "scp -f " + QuoteRemotePath(remoteFile);

      ScpTransfer2 cmd = Session.OpenScp(ps, command);
	  cmd.TransferBuffer = ps.GetTransferBuffer();
	
      // wait for command channel to be open
	  
      DateTime start = DateTime.Now;
      // This polls every 10 ms until the SCP channel reports open, bounded by Timeout.
      while (!ps.IsOpen()) {
        log.Info("Waiting for SCP channel to be opened");
        System.Threading.Thread.Sleep(10);
        CheckTimeout(start, "Timed out waiting for SSH exec channel to be opened");
      }

      // Any failure is held here rather than thrown at once, so the stream is closed and the
      // partial file removed before the error reaches the caller.
      Exception transferEx = null;

      try {

        if (TransferStartedEx != null) {
          if (localFile != null) {
            TransferEventArgs eventArgs = new TransferEventArgs(localFile, 
              remote, TransferDirection.DOWNLOAD, transferType); 
            TransferStartedEx(this, eventArgs);
            // A handler may redirect LocalFilePath. The redirected path is the one deleted on
            // failure and reported on completion.
            localFile = eventArgs.LocalFilePath;
          }  else {
            TransferStartedEx(this, new TransferEventArgs(local, remote, 
              TransferDirection.DOWNLOAD, transferType));
          }
        }

        long size = cmd.RemoteSize();
        // The count restarts with each download. After a failure it holds the bytes written before
        // the error.
        lastBytesTransferred = 0;
        long bytesRead = 0;
        byte[] buffer = new byte[transferBufferSize];
        // The cancel flag is reset at the start of every transfer, so a CancelTransfer call made
        // before this point is lost.
        cancelTransfer = false;

        if (throttler != null) {
          throttler.Reset();  
        }

        // The loop ends as soon as the declared remote size has been read, so a server sending
        // more bytes than that size leaves the surplus unread. A zero-length remote file never
        // enters the loop but still completes normally.
        while (lastBytesTransferred < size) {
            
          // Each read asks for at most the bytes still owed, so it never asks past the declared
          // size. Example: a 150000-byte file with a 65535-byte buffer reads 65535, then 65535,
          // then 18930.
          int bytesChunk = cmd.ReadBuffer(buffer, 0, 
              size - lastBytesTransferred < (long) buffer.Length ? (int) (size - lastBytesTransferred) : buffer.Length);

          // Cancellation is checked only after a read returns. A read that blocks therefore delays
          // the cancel, and the chunk just read is discarded rather than written.
          if (cancelTransfer) {
            log.Info("Transfer has been cancelled by client request");
            if (TransferCancelled != null) {
              TransferCancelled(this, new TransferEventArgs(local, remote,
                 TransferDirection.DOWNLOAD, transferType));
            }
            throw new FTPTransferCancelledException("Transfer cancelled.", lastBytesTransferred);
          }
            
          // A return of -1 before the declared size is reached is treated as a truncated transfer,
          // not as success.
          if (bytesChunk == -1) {
            throw new IOException("SCP received an unexpected EOF");
          }
            
          local.Write(buffer, 0, bytesChunk);

          lastBytesTransferred += bytesChunk;
          
          bytesRead += bytesChunk;
            
          if (throttler != null) {
            throttler.ThrottleTransfer(lastBytesTransferred);
          }
        
          if (BytesTransferred != null) {
            // The event fires only when the count since the last event strictly exceeds the
            // interval, and the count is then reset to zero. With the default 4096 interval and
            // 65535 buffer, every full chunk fires. With a 100000 interval, events fire after
            // every second 65535-byte chunk.
            if (bytesRead > monitorInterval) {
              bytesRead = 0;
              BytesTransferred(this, new BytesTransferredEventArgs(
                remote, lastBytesTransferred, 0)); 
            }
          }
        }
          
        cmd.CompleteDownload();
        cmd.Close();

      } catch (Exception e) {
        transferEx = e;
      }
      finally {
        
        try {
          if (local != null) {
            // A non-null localFile means this client opened the stream itself, so it is always
            // closed. A caller's stream is closed only when CloseStreamsAfterTransfer is set.
            if (closeStreamsAfterTransfer || localFile != null) {
              local.Close();
              }
          }
        } catch (Exception e) {
          log.Error("Failed to close output stream in Get()", e);
        }

        if (transferEx != null) {
          
          log.Error("Caught exception", transferEx);
        
          // The local file is deleted only after its stream has been closed above. Stream-only
          // downloads have no localFile and are never deleted.
          if (deleteOnFailure && localFile != null) {
            // on failure, try to delete any local file.
            FileInfo file = new FileInfo(localFile);
            file.Delete ();
          }
          
          throw transferEx;
          
        } else {

          // Completion events and the OK reply are raised only when no exception was held.
          if (TransferCompleteEx != null) {
            if (localFile != null) {
              TransferCompleteEx(this, new TransferEventArgs(localFile, remote, 
                TransferDirection.DOWNLOAD, transferType));
            } else {
              TransferCompleteEx(this, new TransferEventArgs(local, remote, 
                TransferDirection.DOWNLOAD, transferType));
            }
          } 

          if (ReplyReceived != null) {
            FTPMessageEventArgs serverArgs = new FTPMessageEventArgs("OK");
            ReplyReceived(this, serverArgs);
          }
      
        }

      }

    }

    /// <summary>
    /// Transfers a file from the client to the server.
    /// </summary>
    /// <param name="localPath">the full pathname of the local file to be transferred</param>
    /// <param name="remoteFile">the name of the remote file to write to</param>
    /// <exception cref="IOException">
    /// An IO Error occured during the transfer.  This is typically some underlying 
    /// file or socket error.</exception>
    /// <exception cref="SFTPException">
    /// A serious server-reported error occured that needs to be investigated.</exception>
    /// <exception cref="FTPTransferCancelledException">
    /// Transfer was interrupted by the caller. Thrown by the TransferCancelled event.</exception>
    public virtual void Put(string localPath, string remoteFile) {

      FileInfo fileInfo = new FileInfo(localPath);
      
      log.Debug("Put(" + fileInfo.FullName + "," + remoteFile + ")");
      
      lastFileTransferred = remoteFile;

      Stream ft = null;
      
      try {

        // Open failures are wrapped in an FTPException naming the file, and the original exception
        // is only logged.
        ft = (Stream)new FileStream(
          fileInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.Read);
        
      } catch (Exception e) {
        string errMsg = "Failed to open file '" + fileInfo + "'";
        log.Error(errMsg, e);
        throw new FTPException(errMsg);
      }
     
      // The length is taken from the file when Put is called and is sent as the declared size.
      UploadStream(ft, localPath, fileInfo.Length, remoteFile);

    }

    /// <summary>
    /// Transfers a file from the client to the server overwriting
    /// the remote file if it already exists.
    /// </summary>
    /// <exception cref="IOException">
    /// An IO Error occured during the transfer.  This is typically some underlying 
    /// file or socket error.</exception>
    /// <exception cref="SFTPException">
    /// A serious server-reported error occured that needs to be investigated.</exception>
    /// <exception cref="FTPTransferCancelledException">
    /// Transfer was interrupted by the caller. Thrown by the TransferCancelled event.</exception>
    public virtual void Put(string local, string remote, bool append) {
      
      if (append) {
        throw new NotSupportedException("Append is not supported in SCP."); 
      }
 
      FileInfo fileInfo = new FileInfo(local);

      log.Debug("Put(" + fileInfo.FullName + "," + remote + ")");

      lastFileTransferred = remote;

      Stream ft = null;
      try {

        ft = (Stream)new FileStream(fileInfo.FullName, 
           FileMode.Open, FileAccess.Read, FileShare.Read);
      
      } catch (Exception e) {
        
        string errMsg = "Failed to open file '" + local + "'";
        log.Error(errMsg, e);
        throw new FTPException(errMsg);
      
      }

      UploadStream(ft, local, fileInfo.Length, remote);


    }
    
    /// <summary>
    /// Transfers a stream from the client to the server.
    /// </summary>
    /// <param name="input">a stream to be written to the server</param>
    /// <param name="remote">the name of the remote file to write to</param>
    /// <returns>the number of bytes written</returns>
    /// <exception cref="NotSupportedException">
    /// This operation is not supported in SCP.
    /// </exception>
    public virtual long Put(Stream input, string remote) {
      
      throw new NotSupportedException("This operation is not currently supported.");

    }

    /// <summary>
    /// Transfers a stream from the client to the server.
    /// </summary>
    /// <param name="input">a stream to be written to the server</param>
    /// <param name="remote">the name of the remote file to write to</param>
    /// <param name="append">true if appending</param>
    /// <returns>the number of bytes written</returns>
    /// <exception cref="NotSupportedException">
    /// This operation is not supported in SCP.
    /// </exception>
    public virtual long Put(Stream input, string remote, bool append) {
      
      throw new NotSupportedException("This operation is not currently supported.");
      
    }

    /// <summary>
    /// Writes the given bytes to a remote file on the server.  Useful for writing small files
    /// without the need to deal with streams.
    /// </summary>
    /// <exception cref="IOException">
    /// An IO Error occured during the transfer.  This is typically some underlying 
    /// file or socket error.
    /// </exception>
    /// <exception cref="SFTPException">
    /// A serious server-reported error occured that needs to be investigated.
    /// </exception>
    /// <exception cref="FTPTransferCancelledException">
    /// Transfer was interrupted by the caller. Thrown by the TransferCancelled event.</exception>
    public virtual void Put(byte[] bytes, string remote) {
      Put(bytes, remote, false);
    }

    /// <summary>
    /// Writes the given bytes to a remote file on the server.  Useful for writing small files
    /// without the need to deal with streams.
    /// </summary>
    /// <exception cref="IOException">
    /// An IO Error occured during the transfer.  This is typically some underlying 
    /// file or socket error.
    /// </exception>
    /// <exception cref="SFTPException">
    /// A serious server-reported error occured that needs to be investigated.
    /// </exception>
    /// <exception cref="FTPTransferCancelledException">
    /// Transfer was interrupted by the caller. Thrown by the TransferCancelled event.</exception>
    public virtual void Put(byte[] bytes, string remote, bool append) {      
      
      if (append) {
        throw new NotSupportedException("Append is not supported in SCP."); 
      }
      MemoryStream data = new MemoryStream(bytes);
      // No local path is passed, so a failure never deletes anything and the stream's closing
      // follows CloseStreamsAfterTransfer.
      UploadStream(data, null, bytes.Length, remote);

    }
    
    /// <summary>
    /// Uploads the local file with the given length to the remote file with the given
    /// remote path.  This method will cause the localFile to be closed after the transfer
    /// has taken place.
    /// </summary>
    /// <exception cref="IOException">
    /// An IO Error occured during the transfer.  This is typically some underlying 
    /// file or socket error.
    /// </exception>
    /// <exception cref="SFTPException">
    /// A serious server-reported error occured that needs to be investigated.
    /// </exception>
    /// <exception cref="FTPTransferCancelledException">
    /// Transfer was interrupted by the caller. Thrown by the TransferCancelled event.</exception>
    private long UploadStream(Stream input, string localFile,
      long fileLength, string remote) {

      CheckConnection(true);

      lastFileTransferred = remote;

      log.Debug("Remote path=" + remote);

      ScpSession ps = new ScpSession(KbiPromptSet);
      ps.OpenStream(new TransferBuffers.TransferBuffer(TransferBuffers.TransferBuffer.Direction.Write, Timeout));
      
      // The path is built as in Get, with separators normalised for the remote side.
      string remoteFile = Path.Combine(cwd, remote).Replace("\\", "/");

      // scp -t runs the remote scp as the receiving side for the file named here.
      string command = "scp -t " + QuoteRemotePath(remoteFile);

      // The remote path has already gone into the command. From here on only its last segment is
      // used, as the name sent in the file header and in the events.
      remote = EnterpriseDT.Util.PathUtil.GetFileName(remote);

      ScpTransfer2 cmd = Session.OpenScp(ps, command);
	  cmd.TransferBuffer = ps.GetTransferBuffer();
	
      // wait for command channel to be open
	  
      DateTime start = DateTime.Now;
      // This is the same bounded 10 ms wait as in Get, and it must finish before the server
      // acknowledgement is read.
      while (!ps.IsOpen()) {
        log.Info("Waiting for SCP channel to be opened");
        System.Threading.Thread.Sleep(10);
        CheckTimeout(start, "Timed out waiting for SSH exec channel to be opened");
      }

      if (CommandSent != null) {
        FTPMessageEventArgs putArgs = new FTPMessageEventArgs("STOR " + remote);
        CommandSent(this, putArgs); 
      }
        
      try {

        if (TransferStartedEx != null) {
          if (localFile != null) {
            TransferStartedEx(this, new TransferEventArgs(localFile, 
              remote, TransferDirection.UPLOAD, transferType));
          } else {
            TransferStartedEx(this, new TransferEventArgs(input, remote, 
              TransferDirection.UPLOAD, transferType));
          }
        }

        // The server's acknowledgement must be read before the header is sent. The header declares
        // fileLength, which has to equal the number of bytes the loop below will send.
        cmd.RemoteOK();

        cmd.SetRemoteFormat(remote, fileLength);
        
        cancelTransfer = false;
        
        if (throttler != null) {
          throttler.Reset();
        }

        // The count restarts with each upload and is also the return value.
        lastBytesTransferred = 0;
        byte[] buffer = new byte[transferBufferSize];
        int bytesRead;
        long p = 0;

        // Input is read until it returns 0. The byte count sent is whatever the stream yields,
        // independent of fileLength.
        while ((bytesRead = input.Read(buffer, 0, buffer.Length)) > 0) {
          
          // As in Get, cancellation is checked after a read, so the chunk just read is never
          // written.
          if (cancelTransfer) {
            log.Info("Transfer has been cancelled by client request");
            if (TransferCancelled != null) {
              TransferCancelled(this, new TransferEventArgs(input, remote, 
                TransferDirection.UPLOAD, transferType));
            }
            throw new FTPTransferCancelledException("Transfer cancelled.", 
              lastBytesTransferred);          
          }
           
          cmd.WriteBuffer(buffer, 0, bytesRead);
 
          lastBytesTransferred += bytesRead;

          p += bytesRead;

          if (throttler != null) {
            throttler.ThrottleTransfer(lastBytesTransferred);
          }
        
          if (BytesTransferred != null) {
            // The same strict greater-than rule as Get applies, with the counter reset after each
            // event.
            if (p > monitorInterval) {
              p = 0;
              BytesTransferred(this, 
                new BytesTransferredEventArgs(remote, lastBytesTransferred, 0));
            }
          }
        }
 
        cmd.RemoteFileTransferred();

        cmd.Close();

      } finally {

        try {
          if (input != null) {
            // Put opens the file itself and passes its path, so it is always closed. Put(byte[])
            // passes null, so its memory stream is closed only by the CloseStreamsAfterTransfer
            // setting.
            if (closeStreamsAfterTransfer || localFile != null) {
              input.Close();
            }
          }
        } catch (Exception e) {
          log.Error("Failed to close input stream in put()", e);
        }
        
      }

      // This is reached only if the try block finished without throwing. An exception skips the
      // completion event and the OK reply.
      if (TransferCompleteEx != null) {
        if (localFile != null) {
          TransferCompleteEx(this, new TransferEventArgs(localFile, 
            remote, TransferDirection.UPLOAD, transferType));
        } else {
          TransferCompleteEx(this, new TransferEventArgs(input, remote, 
            TransferDirection.UPLOAD, transferType));
        }
      }

      if (ReplyReceived != null) {
        FTPMessageEventArgs serverArgs = new FTPMessageEventArgs("OK");
        ReplyReceived(this, serverArgs);
      }
       
      return lastBytesTransferred;
      
    }

    /// <summary>
    /// Quotes a remote path so that it is passed to the remote command as a single argument.
    /// </summary>
    private static string QuoteRemotePath(string path) {
      System.Text.StringBuilder quoted = new System.Text.StringBuilder("\"");
      foreach (char ch in path) {
        // Inside double quotes a POSIX shell still treats ", $ and ` specially, so each is
        // prefixed with a backslash. Example: a$b"c becomes "a\$b\"c".
        if (ch == '"' || ch == '$' || ch == '`') {
          quoted.Append('\\');
        }
        quoted.Append(ch);
      }
      quoted.Append('"');
      return quoted.ToString();
    }

    /// <summary>
    /// Changes the remote directory to the parent directory.
    /// <exception cref="IOException">if an IO error occurs</exception>
    /// <exception cref="SFTPException">if an FTP protocol error occurs</exception>
    /// </summary>  
    public virtual void CdUp() {

      // "/" is already the top and stays as it is.
      if (cwd != "/") {
        // Trailing slashes are dropped first, so "/a/b/" is treated like "/a/b".
        cwd = cwd.TrimEnd('/');
        int ix = cwd.LastIndexOf('/');
        // Examples: "/a/b" becomes "/a", and "/a" becomes "/". A relative "a" has no slash and is
        // left unchanged.
        if (ix > 0) {
          cwd = cwd.Substring(0, ix);
        } else if (ix == 0) {
          cwd = "/";
        }
      }
      
    }
    
    /// <summary>
    /// Changes the remote directory.
    /// </summary>  
    /// <exception cref="IOException">if an IO error occurs</exception>
    /// <exception cref="SFTPException">if an FTP protocol error occurs</exception> 
    public virtual void ChDir(string dir) {

      if (dir == null) {
        throw new ArgumentNullException("dir");
      }
      
      log.Debug("CurrentDir=" + cwd + "; ChangeDir=" + dir);

      // Only the exact string ".." moves up. "../x" is appended literally like any other relative
      // name.
      if (dir == "..") {
        CdUp();
      } else if (dir.StartsWith("/")) {      
        // An absolute directory replaces cwd unchecked. Nothing here asks the server whether it
        // exists.
        cwd = dir;
      } else if (cwd.EndsWith("/")) {
        cwd = cwd + dir;
      } else {
        // Exactly one separator is inserted. With the initial empty cwd, "x" becomes "/x".
        cwd = cwd + "/" + dir;
      }
      
      
    }
    
    /// <summary>
    /// Obtains a directory listing of files and directories in the
    /// current working directory.
    /// </summary>
    /// <exception cref="IOException">if an IO error occurs</exception>
    /// <exception cref="SFTPException">if an FTP protocol error occurs</exception> 
    public virtual string[] Dir() {
      throw new NotSupportedException("This operation is not currently supported.");
    }

    /// <summary>
    /// Obtains a directory listing of files and directories in the
    /// specified directory, optionally listing subdirectories.
    /// </summary>
    /// <exception cref="IOException">if an IO error occurs</exception>
    /// <exception cref="SFTPException">if an FTP protocol error occurs</exception>
    public virtual string[] Dir(string dirname, bool full) {
      throw new NotSupportedException("This operation is not currently supported.");
    }

    /// <summary>
    /// Provides a directory listing of files and directories in the
    /// given directory that match the given filter.
    /// </summary>
    /// <exception cref="IOException">if an IO error occurs</exception>
    /// <exception cref="SFTPException">if an FTP protocol error occurs</exception>
    public virtual string[] Dir(string dirname) {
      throw new NotSupportedException("This operation is not currently supported.");
    }
        
    /// <summary>
    /// Obtains a directory listing for the specified directory.
    /// </summary>
    /// <exception cref="IOException">if an IO error occurs</exception>
    /// <exception cref="SFTPException">if an FTP protocol error occurs</exception>
    public virtual FTPFile[] DirDetails(string dirname) {
      throw new NotSupportedException("This operation is not currently supported.");
    }
    
    /// <summary>
    /// Gets a list of file details in the current working directory.
    /// </summary>
    /// <exception cref="IOException">if an IO error occurs</exception>
    /// <exception cref="SFTPException">if an FTP protocol error occurs</exception>
    public virtual FTPFile[] DirDetails() {
      throw new NotSupportedException("This operation is not currently supported.");
    }
    
    /// <summary>
    /// Creates a directory.
    /// </summary>
    /// <exception cref="IOException">if an IO error occurs</exception>
    /// <exception cref="SFTPException">if an FTP protocol error occurs</exception>
    public virtual void MkDir(string dir) {
      throw new NotSupportedException("This operation is not currently supported.");
    }
    
    /// <summary>
    /// Returns the current working directory.
    /// </summary>    
    /// <exception cref="IOException">if an IO error occurs</exception>
    /// <exception cref="SFTPException">if an FTP protocol error occurs</exception> 
    public virtual string Pwd() {
      return cwd;
    }    
    
    /// <summary>
    /// Removes a directory.
    /// </summary>
    /// <exception cref="IOException">if an IO error occurs</exception>
    /// <exception cref="SFTPException">if an FTP protocol error occurs</exception>
    /// <param name="path">The relative or absolute path of the directory
    /// to be removed.</param>
    public virtual void RmDir(string path) {
      throw new NotSupportedException("This operation is not currently supported.");
    }
        
    /// <summary>
    /// Calculates the CRC value for a given file on the local file system.
    /// <param name="path">the path of the file to query</param>
    /// </summary>
    public uint GetLocalCRC(string path) {
      
      EnterpriseDT.Util.CRC32 gen = new EnterpriseDT.Util.CRC32();
      return gen.CalculateCRC(path);
    }
    
    /// <summary>
    /// Calculates the CRC value for a given file on the remote file system.
    /// This server feature can be used to detect whether a file has changed
    /// since the last transfer
    /// <param name="path">the path of the file to query</param>
    /// </summary>
    public uint GetRemoteCRC(string path) {
      throw new NotSupportedException("This operation is not currently supported.");
    }

    /// <summary>
    /// Removes a file.
    /// </summary>  
    /// <param name="path">The relative or absolute path of the file to remove.</param>
    /// <exception cref="IOException">if an IO error occurs</exception>
    /// <exception cref="SFTPException">if an FTP protocol error occurs</exception>
    public virtual void Delete(string path) {
      throw new NotSupportedException("This operation is not currently supported.");
    }
           
    /// <summary>
    /// Obtains the last modification time of a file.
    /// </summary>
    /// <param name="path">the path of the file to query</param>
    /// <exception cref="IOException">if an IO error occurs</exception>
    /// <exception cref="SFTPException">if an FTP protocol error occurs</exception>
    public virtual DateTime ModTime(string path) {
      throw new NotSupportedException("This operation is not currently supported.");
    }         

    /// <summary>
    /// Sets the last modification time of a file.
    /// </summary>
    /// <param name="path">the path of the file to query</param>
    /// <param name="modTime">the modification time</param>
    /// <exception cref="IOException">if an IO error occurs</exception>
    /// <exception cref="SFTPException">if an FTP protocol error occurs</exception>
    public virtual void SetModTime(string path, DateTime modTime) {
      throw new NotSupportedException("This operation is not currently supported.");
    }
    
    /// <summary>
    /// Renames a file on the server.
    /// </summary>
    /// <param name="from">the path to rename</param>
    /// <param name="to">the target path</param>
    /// <exception cref="IOException">if an IO error occurs</exception>
    /// <exception cref="SFTPException">if an FTP protocol error occurs</exception>
    public virtual void Rename(string from, string to) {
      throw new NotSupportedException("This operation is not currently supported.");
    }
    
    /// <summary>
    /// Queries if files or directories exists at a given
    /// location.
    /// </summary>
    /// <param name="path">the path to query</param>
    /// <exception cref="IOException">if an IO error occurs</exception>
    /// <exception cref="SFTPException">if an FTP protocol error occurs</exception>
    public virtual bool Exists(string path) {
      throw new NotSupportedException("This operation is not currently supported.");
    }

    /// <summary>
    /// Obtains the size in bytes of a remote file.
    /// </summary>
    /// <param name="path">the path of the file to query</param>
    /// <exception cref="IOException">if an IO error occurs</exception>
    /// <exception cref="SFTPException">if an FTP protocol error occurs</exception>
    public virtual long Size(string path) {
      throw new NotSupportedException("This operation is not currently supported.");
    }
    
    /// <summary>
    /// Cancels a resume that is in progress.  The resume in progress will
    /// cease before the next file is downloaded / uploaded.
    /// </summary>
    public void CancelResume() {
      resume = false;
    }
    
    /// <summary>
    /// Cancels any transfer that is in progress.  The transfer will
    /// be cancelled as soon as possible - generally it terminates
    /// when the next packet is transferred.
    /// </summary>
    public void CancelTransfer()  {
      // The throttler is told to cancel as well as the transfer loop, so both stop on the next
      // check.
      if (throttler != null) {
        throttler.Cancel();
      }
      cancelTransfer = true;
    }

    /// <summary>
    /// Resumes an upload / download operation that has previously failed.
    /// Not supported for SCP transfers.
    /// </summary>
    /// <exception cref="NotSupportedException">always</exception>
    public virtual void Resume() {
      throw new NotSupportedException("Resume not supported for SCP transfers");
    }

    /// <summary>
    /// Downloads a file via an offset.  Not supported for SCP transfers.
    /// </summary>
    /// <param name="offset">the offset from which to resume</param>
    public virtual void ResumeDownload(long offset) {
      throw new NotSupportedException("Resume not supported for SCP transfers");
    }
    
    /// <summary>
    /// Enables / disables the detection of the transfer mode.  Setting this
    /// property is not supported in SCP transfers.
    /// </summary>
    public virtual bool DetectTransferMode {
      get {
        return detectTransferMode;
      }
      set {
        throw new NotSupportedException("Not supported in SCP transfers");
      }
    }

    /// <summary>
    /// Obtains a directory listing for the specified directory.
    /// This method is not supported through the extended FTP client interface at this time.
    /// </summary>
    /// <param name="directory">The directory to enumerate.</param>
    /// <param name="includeSubdirectories">True if subdirectories should be included.  False otherwise.</param>
    /// <exception cref="IOException">if an IO error occurs</exception>
    /// <exception cref="SFTPException">if an FTP protocol error occurs</exception>
    public virtual FTPFile[] DirDetails(string directory, bool includeSubdirectories) {
      throw new NotSupportedException("This operation is not currently supported.");
    }

    /// <summary>
    /// Obtains a directory listing for the specified directory.
    /// </summary>
    /// <param name="dirname">The directory to enumerate.</param>
    /// <param name="dirListCallback">The object used to check the status of the 
    /// directory listing.  Callers can use this to abort the listing before it
    /// is complete if desired.
    /// This method is not supported through the extended FTP client interface at this time.
    /// The standard file transfer client code should be used.</param>
    /// <exception cref="IOException">if an IO error occurs</exception>
    /// <exception cref="SFTPException">if an FTP protocol error occurs</exception>   
    public virtual FTPFile[] DirDetails(string dirname, FTPFileCallback dirListCallback) {
      throw new NotSupportedException("This operation is not currently supported.");
    }

    /// <summary>
    /// Deletes multiple files matching a given wildcard from the current
    /// server directory.
    /// 
    /// This method is not supported through the extended FTP client interface
    /// at this time.  Please use the standard file transfer client code instead.
    /// </summary>
    /// <param name="wildcard">A wildcard representing the files to delete, e.g.
    /// *.txt.</param>
    /// <exception cref="IOException">if an IO error occurs</exception>
    /// <exception cref="SFTPException">if an FTP protocol error occurs</exception>    
    public virtual void MultipleDelete(string wildcard) {
      throw new NotSupportedException("This operation is not currently supported.");
    }

    /// <summary>
    /// Deletes multiple files matching a given wildcard from the current
    /// server directory.
    /// 
    /// This method is not supported through the extended FTP client interface
    /// at this time.  Please use the standard file transfer client code instead.
    /// </summary>
    /// <param name="filter">A filter implementation used to control which files
    /// are deleted.</param>
    /// <exception cref="IOException">if an IO error occurs</exception>
    /// <exception cref="SFTPException">if an FTP protocol error occurs</exception>
    public virtual void MultipleDelete(FileFilter filter) {
      throw new NotSupportedException("This operation is not currently supported.");
    }

    /// <summary>
    /// Deletes multiple files matching a given wildcard from the current
    /// server directory.  This operation can be recursive if desired.
    /// 
    /// This method is not supported through the extended FTP client interface
    /// at this time.  Please use the standard file transfer client code instead.
    /// </summary>
    /// <param name="remoteDir">The remote directory from which files should be
    /// deleted.</param>
    /// <param name="wildcard">A wildcard representing the files to delete, e.g.
    /// *.txt.</param>
    /// <param name="recurse">True if sub-directories should be recursively
    /// deleted.</param>
    /// <exception cref="IOException">if an IO error occurs</exception>
    /// <exception cref="SFTPException">if an FTP protocol error occurs</exception>    
    public virtual void MultipleDelete(
        string remoteDir, string wildcard, bool recurse) {
      throw new NotSupportedException("This operation is not currently supported.");
    }

    /// <summary>
    /// Deletes multiple files matching a given wildcard from the current
    /// server directory.  This operation can be recursive if desired.
    /// 
    /// This method is not supported through the extended FTP client interface
    /// at this time.  Please use the standard file transfer client code instead.
    /// </summary>
    /// <param name="remoteDir">The remote directory from which files should be
    /// deleted.</param>
    /// <param name="filter">A filter implementation used to control which files
    /// are deleted.</param>
    /// <param name="recurse">True if sub-directories should be recursively
    /// deleted.</param>
    /// <exception cref="IOException">if an IO error occurs</exception>
    /// <exception cref="SFTPException">if an FTP protocol error occurs</exception>    
    public virtual void MultipleDelete(
      string remoteDir, FileFilter filter, bool recurse
    ) {
      throw new NotSupportedException("This operation is not currently supported.");
    }

    /// <summary>
    /// Deletes a remote directory - sub-directories are removed recursively, along
    /// with all files within the directory structure.
    /// 
    /// This method is not supported through the extended FTP client interface
    /// at this time.  Please use the standard file transfer client code instead.
    /// </summary>
    /// <param name="remoteDir">The remote directory from which files should be
    /// deleted.</param>
    /// <exception cref="IOException">if an IO error occurs</exception>
    /// <exception cref="SFTPException">if an FTP protocol error occurs</exception>
    public virtual void MultipleDeleteDirectories(string remoteDir) {
      throw new NotSupportedException("This operation is not currently supported.");
    }

    /// <summary>
    /// Uploads multiple files matching the given wildcard from a local directory to
    /// the current server directory.
    /// 
    /// This method is not supported through the extended FTP client interface
    /// at this time.  Please use the standard file transfer client code instead.
    /// </summary>
    /// <param name="localDir">The local directory containing the files.</param>
    /// <param name="wildcard">A wildcard representing the files to upload e.g. *.txt.</param>
    /// <exception cref="IOException">if an IO error occurs</exception>
    /// <exception cref="SFTPException">if an FTP protocol error occurs</exception>
    public virtual void MultiplePut(
        string localDir, string wildcard) {
      throw new NotSupportedException("This operation is not currently supported.");
    }

    /// <summary>
    /// Uploads multiple files matching the given wildcard from a local directory to
    /// the current server directory.
    /// 
    /// This method is not supported through the extended FTP client interface
    /// at this time.  Please use the standard file transfer client code instead.
    /// </summary>
    /// <param name="localDir">The local directory containing the files.</param>
    /// <param name="filter">A filter implementation used to control which files
    /// are transferred.</param>
    /// <exception cref="IOException">if an IO error occurs</exception>
    /// <exception cref="SFTPException">if an FTP protocol error occurs</exception>
    public virtual void MultiplePut(
        string localDir, FileFilter filter) {
      throw new NotSupportedException("This operation is not currently supported.");
    }

    /// <summary>
    /// Uploads multiple files matching the given wildcard from a local directory 
    /// to the server.
    /// 
    /// This method is not supported through the extended FTP client interface
    /// at this time.  Please use the standard file transfer client code instead.
    /// </summary>
    /// <param name="localDir">The local directory containing the files.</param>
    /// <param name="remoteDir">The remote directory in which the files will
    /// be placed.</param>
    /// <param name="wildcard">A wildcard representing the files to upload e.g.
    /// *.txt</param>
    /// <param name="recurse">True if sub-directories should be recursively 
    /// uploaded.</param>
    /// <exception cref="IOException">if an IO error occurs</exception>
    /// <exception cref="SFTPException">if an FTP protocol error occurs</exception>
    public virtual void MultiplePut(string localDir, string remoteDir, 
        string wildcard, bool recurse) {
      throw new NotSupportedException("This operation is not currently supported.");
    }

    /// <summary>
    /// Uploads multiple files matching the given filter from a local directory
    /// to the current server directory.  The upload operation is optionally
    /// recursive.
    /// 
    /// This method is not supported through the extended FTP client interface
    /// at this time.  Please use the standard file transfer client code instead.
    /// </summary>
    /// <param name="localDir">The local directory containing the files.</param>
    /// <param name="remoteDir">The remote directory in which the files will
    /// be placed.</param>
    /// <param name="filter">A filter implementation used to control which files
    /// are transferred.</param>
    /// <param name="recurse">True if sub-directories should be recursively 
    /// uploaded.</param>
    /// <exception cref="IOException">if an IO error occurs</exception>
    /// <exception cref="SFTPException">if an FTP protocol error occurs</exception>
    public virtual void MultiplePut(
      string localDir, string remoteDir, FileFilter filter, bool recurse) {
      throw new NotSupportedException("This operation is not currently supported.");
    }

    /// <summary>
    /// Downloads multiple files matching the given wildcard from the current
    /// server directory to the specified local directory.
    /// 
    /// This method is not supported through the extended FTP client interface
    /// at this time.  Please use the standard file transfer client code instead.
    /// </summary>
    /// <param name="localDir">The local directory to which files will be
    /// downloaded.</param>
    /// <param name="wildcard">A wildcard representing the files to download e.g.
    /// </param>
    /// <exception cref="IOException">if an IO error occurs</exception>
    /// <exception cref="SFTPException">if an FTP protocol error occurs</exception>    
    public virtual void MultipleGet(
        string localDir, string wildcard) {
      throw new NotSupportedException("This operation is not currently supported.");
    }

    /// <summary>
    /// Downloads multiple files matching the given wildcard from the current
    /// server directory to the specified local directory.
    /// 
    /// This method is not supported through the extended FTP client interface
    /// at this time.  Please use the standard file transfer client code instead.
    /// </summary>
    /// <param name="localDir">The local directory to which files will be
    /// downloaded.</param>
    /// <param name="filter">A filter implementation used to control which files
    /// are downloaded.</param>
    /// <exception cref="IOException">if an IO error occurs</exception>
    /// <exception cref="SFTPException">if an FTP protocol error occurs</exception>
    public virtual void MultipleGet(
        string localDir, FileFilter filter) {
      throw new NotSupportedException("This operation is not currently supported.");
    }

    /// <summary>
    /// Downloads multiple files matching the given wildcard from the server
    /// directory to the specified local directory.
    /// 
    /// This method is not supported through the extended FTP client interface
    /// at this time.  Please use the standard file transfer client code instead.
    /// </summary>
    /// <param name="localDir">The local directory to which files will be
    /// downloaded.</param>
    /// <param name="remoteDir">The remote directory from which files will be
    /// downloaded.</param>
    /// <param name="wildcard">A wildcard representing the files to download e.g.
    /// *.txt.</param>
    /// <param name="recurse">True if sub-directories should be recursively 
    /// downloaded.</param>
    /// <exception cref="IOException">if an IO error occurs</exception>
    /// <exception cref="SFTPException">if an FTP protocol error occurs</exception>
    public virtual void MultipleGet(
        string localDir, string remoteDir, string wildcard, bool recurse) {
      throw new NotSupportedException("This operation is not currently supported.");
    }

    /// <summary>
    /// Downloads multiple files matching the given filter from the specified remote
    /// directory to the specified local directory.
    /// 
    /// This method is not supported through the extended FTP client interface
    /// at this time.  Please use the standard file transfer client code instead.
    /// </summary>
    /// <param name="localDir">The local directory to which files will be
    /// downloaded.</param>
    /// <param name="remoteDir">The remote directory from which files will be
    /// downloaded.</param>
    /// <param name="filter">A filter implementation used to control which files
    /// are downloaded.</param>
    /// <param name="recurse">True if sub-directories should be recursively 
    /// downloaded.</param>
    /// <exception cref="IOException">if an IO error occurs</exception>
    /// <exception cref="SFTPException">if an FTP protocol error occurs</exception>
    public virtual void MultipleGet(
      string localDir, string remoteDir, FileFilter filter, bool recurse) {
      throw new NotSupportedException("This operation is not currently supported.");
    }

    /// <summary>
    /// Checks if the client is connected and in the required state.
    /// </summary>
    /// <param name="shouldBeConnected">Indicates whether the client should be
    /// connected or not.</param>
    protected void CheckConnection(bool shouldBeConnected) {
      
      // Setters that take false may only be used before connecting. Transfer methods pass true and
      // fail when not connected.
      if (shouldBeConnected && !IsConnected) {
        throw new SFTPException("The SFTP client has not yet connected to the server.  " 
            + "The requested action cannot be performed until after a connection has been " 
            + "established.");
      }
      
      if (!shouldBeConnected && IsConnected) {
        throw new SFTPException("The SFTP client has already been connected to the server.  "
            + "The requested action must be performed before a connection is established.");
      }
      
    }

    /// <summary>
    /// Checks if a timeout has occured given the start time.
    /// </summary>
    protected void CheckTimeout(DateTime start, string msg)
    {
        
	  DateTime current = DateTime.Now;
	  TimeSpan diff = current - start;
	  // A Timeout of zero or less disables the check. Example: with 120000, the exception comes on
	  // the first poll after more than 120 seconds have passed since start.
	  if ((diff.TotalMilliseconds > timeout) && (timeout > 0)) {
        log.Error(msg);
		throw new SFTPException(msg);
      }        
    
    }
    
    /// <summary>
    /// Close off our socket.
    /// </summary>
    protected void CloseSocket() {
      try {
        if (socket != null) {
          socket.Close();
        }
      }
      catch (Exception) { }
      // The socket reference is cleared even if closing it threw.
      socket = null;
    }

    /// <summary>
    /// Validates the remote server (used as an event handler).
    /// </summary>
    /// <param name="info">the connection details holding the remote public key</param>
    /// <returns>true to accept the connection, false to deny</returns>
    internal bool VerifyServerKey(ConnectionInfos.ConnectionInfo2 info) {
            
      EnterpriseDT.Net.Ssh.Tallelio.PKI.PublicKey remoteHostKey = info.GetPublicKey();

      string algorithm = AlgorithmValidator.GetAlgorithmName(remoteHostKey.Algorithm);
      
      // The return value decides whether the SSH handshake continues. False refuses the server.
      switch (serverValidation) {
      case SecureFTPServerValidationType.None:
        // Any host key is accepted with this setting.
        return true;
      case SecureFTPServerValidationType.Automatic:
        return ValidateKnownHost(remoteHostKey, algorithm);
      case SecureFTPServerValidationType.AutomaticNoNameCheck:
        log.Debug("HostKeyChecker checking for " + algorithm + 
          " public key matching supplied public key");
        // Any stored key of the same algorithm is accepted, whichever host it was stored for.
        foreach (EnterpriseDT.Net.Ssh.Tallelio.PKI.PublicKey publicKey in 
          knownHostsManager.getHostKeys(algorithm)) 
        {
          if (publicKey.Equals(remoteHostKey)) {
            return true;
          }
        }   
        log.Error("No stored public key matches supplied public key"); 
        return false;   
      case SecureFTPServerValidationType.Callback:
 
        log.Debug("HostKeyChecker checking public key via callback");
        
        if (ValidatingServer != null) {
        
          ServerValidationEventArgs args = new ServerValidationEventArgs();
          args.SSHPublicKey = remoteHostKey;
          // IsValid starts as true when the key is already known for the host's address or name.
          // The handler sees that value and may override it.
          if (knownHostsManager.IsKeyLoaded(remoteIPAddress, remoteHostKey) 
             || knownHostsManager.IsKeyLoaded(remoteHost, remoteHostKey)) 
          {
            args.IsValid = true;
          }
          ValidatingServer(this, args);
           return args.IsValid;
        
        } else {
          log.Error("ValidatingServer event must be set for " + 
            "SecureFTPServerValidationType.Callback");
        }
        // Callback mode without a ValidatingServer handler always refuses the server.
        return false;
      default:
          // Unrecognised validation types refuse the server.
          log.Error("Invalid server validation type: " + serverValidation);
          return false;
      }
    }
    
    /// <summary>
    /// Validates the remote server
    /// </summary>
    /// <param name="remoteHostKey">the remote public key</param>
    /// <param name="algorithm">the key algorithm</param>
    /// <returns>true to accept the connection, false to deny</returns>
    private bool ValidateKnownHost(
      EnterpriseDT.Net.Ssh.Tallelio.PKI.PublicKey remoteHostKey, string algorithm) 
    {

      log.Debug("HostKeyChecker checking for " + algorithm + " public key of '" + 
        remoteHost + "'");

      // check to see if the remote host has a public key for the algorithm in question
      // of the type passed in.

      EnterpriseDT.Net.Ssh.Tallelio.PKI.PublicKey publicKey = 
        knownHostsManager.getHostKey(remoteHost, algorithm); 

      // The host-name entry is looked up first. The IP entry is used only when no name entry
      // exists for this algorithm.
      if (publicKey == null) {
        publicKey = knownHostsManager.getHostKey(remoteIPAddress, algorithm);
      }

      if (publicKey == null) {
        log.Error("No " + algorithm + " public key found for host '" + remoteHost + "'");
        return false;
      }

      // check that the supplied public key matches the one we have stored away for the remote host

      if (!publicKey.Equals(remoteHostKey)) {
        // Only the first stored key found is compared. A mismatching name entry fails even if the
        // IP entry would match.
        log.Error("Stored public key for host '" + remoteHost + "' does not match supplied key");
        return false;
      }

      return true;      
    }


  }
}
