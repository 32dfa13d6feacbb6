using System;
using System.IO;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Collections;
using System.Threading;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using EnterpriseDT.Net.Ssh;
using EnterpriseDT.Net.Ssh.Tallelio.PKI;
using EnterpriseDT.Util;
using EnterpriseDT.Util.Socks;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.Proxy; 
using Sftp.Messaging;
namespace EnterpriseDT.Net.Ftp.Ssh {
  
  /// <summary>
  /// Implementation of the SFTP client.
  /// </summary>
  public class SSHFTPClient : IExFileTransferClient, IFileTransferClient {

    private static Logger LOG = Logger.GetLogger("SSHFTPClient"); 
    
    /// <summary>
    /// Each read and write in a transfer moves up to chunkSize bytes; this value only sets the
    /// default progress interval.
    /// </summary>
    private const int BUFFER_SIZE = 4096;
    private const int CHANNEL_OPEN_TIMEOUT = 120000;
    private const int DEFAULT_CHUNKSIZE = 65535;
    
    private const byte CR = 0x0d;
    private const byte LF = 0x0a;

    // SFTP open flags
    private const int FXF_READ = 1;
    /// <summary>
    /// Open flags are bits that are ORed together. A new upload sends FXF_CREAT | FXF_TRUNC |
    /// FXF_WRITE = 8 | 16 | 2 = 26.
    /// </summary>
    private const int FXF_WRITE = 2;
    private const int FXF_CREAT = 8;
    private const int FXF_TRUNC = 16;

    // SFTP status code for a missing file
    private const int SSH_FX_NO_SUCH_FILE = 2;
    
    public const string DEFAULT_UMASK = "0022";
    public const string DEFAULT_PERMISSIONS = "0777";
    
      
    /// <summary>
    /// Construct an SFTP client
    /// </summary>
    public SSHFTPClient() {            
      Initialize();      
      // Both strings are parsed as octal: "0022" gives 18 and "0777" gives 511.
      umask = Convert.ToInt32(DEFAULT_UMASK, 8);
      permissions = Convert.ToInt32(DEFAULT_PERMISSIONS, 8);
      proto = new SshAuthConfig();
      proto.SetAuthenticationType(AuthenticationType.Password);
      proto.SetHostKeyCallback(new HostKeyValidationCallback(VerifyHostKey));
      proto.SetTimeout(timeoutMs);
      wrapper = new MultipleFileHandler(this);
    }//constructor
     
    private int umask;
    private int permissions;  
        
    private SecureFTPCompatibilityFlags compatFlags; 
    
    /// <summary>
    /// Add event listener to receive validation requests from server.
    /// </summary>
    public event ServerValidationHandler ValidatingServer 
    {             
      // Synchronized add and remove lock the instance, so concurrent subscriptions cannot lose a
      // handler. The same applies to every event below.
      [MethodImpl(MethodImplOptions.Synchronized)]
      add {
        validateServerHandler += value;             
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove 
      {
        validateServerHandler -= value;
      }
    }//end method ValidatingServer
    
    /// <summary>
    /// Triggered when a transfer is started
    /// </summary>
    public event TransferHandler TransferStartedEx {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add {          
        transferStartedHandler += value;          
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove {
        transferStartedHandler -= value;
      }
    }//end method TransferStartedEx

    /// <summary>
    /// Triggered when a transfer is completed
    /// </summary>
    public event TransferHandler TransferCompleteEx {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add {          
        transferCompleteHandler += value;          
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove {
        transferCompleteHandler -= value;
      }
    }//end method TransferCompleteEx
    
    /// <summary>
    /// Triggered when a transfer has been cancelled
    /// </summary>
    public event TransferHandler TransferCancelled {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add {          
        transferCancelledHandler += value;          
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove {
        transferCancelledHandler -= value;
      }
    }//end method TransferCancelled
    
    /// <summary>
    /// Adds a BytesTransferredHandler to the list of handlers
    /// receiving notification from transfers from this client.
    /// </summary>
    public event BytesTransferredHandler BytesTransferred {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add {          
        bytesTransferredHandler += value;          
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove {
        bytesTransferredHandler -= value;
      }
    }//end method BytesTransferred       

    /// <summary>
    /// Triggered when a command is sent to the SFTP server.
    /// </summary>
    public event FTPMessageHandler CommandSent {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add   {          
        commandSentHandler += value;          
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove {
        commandSentHandler -= value;
      }
    }//end event CommandSent

    /// <summary>
    /// Triggered when a connection or reply is received from the
    /// SFTP server
    /// </summary>
    public event FTPMessageHandler ReplyReceived {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add {          
        replyReceivedHandler += value;          
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove {
        replyReceivedHandler -= value;
      }
    }//end event ReplyReceived
          
    /// <summary>
    /// CR LF is the client-side separator in ASCII transfers. It replaces the server's terminator
    /// on download and is replaced by it on upload.
    /// </summary>
    private byte[] NEW_LINE_SEPARATOR = { (byte)CR, (byte)LF };
    private string localNewLineSeparator = Convert.ToString((byte)LF); 
    
    /// <summary>
    /// Controls whether files are deleted when upload/download fails
    /// </summary>
    [DefaultValue(true), Category("Transfer"), Description("Controls whether or not a file is deleted when a failure occurs while it is transferred.")]
    public bool DeleteOnFailure {
      get { return deleteOnFailure; }
      set { deleteOnFailure = value; }
    }//end property DeleteOnFailure                   
    private bool deleteOnFailure = true; 

    [DefaultValue(true), Category("Transfer"), Description("Controls whether or not streams are closed after a transfer has completed")]
    public bool CloseStreamsAfterTransfer {
      get { return closeStreamsAfterTransfer; }
      set { closeStreamsAfterTransfer = value; }
    }//end property CloseStreamsAfterTransfer             
    /// <summary>
    /// Controls whether or not streams are closed after a transfer has completed
    /// </summary>          
    private bool closeStreamsAfterTransfer = true;                             
    
    /// <summary>
    /// Timeout value used during connection, data connections
    /// and during invocations of all blocking methods.
    /// Value specfied in milliseconds.
    /// Default is 120,000 - i.e. 2 minutes
    /// </summary>
    internal int timeoutMs = CHANNEL_OPEN_TIMEOUT;    
    public int Timeout {
      get {return timeoutMs;}
      set {
        // The value is also pushed into the live MessageStore. Connect builds a new MessageStore
        // from timeoutMs, so the value carries over to later connections. The same value bounds
        // the wait for the SSH channel to open.
        timeoutMs = value; 
        proto.SetTimeout(value);
        messageStore.SetTimeout(value);
      }//end set
    }//end property Timeout
    
    /// <summary>
    /// If FileTransferClient.ShowHiddenFiles is set to true (default), hidden files will
    /// be returned by <see cref = "ListNames(string path)"/> and 
    /// <see cref = "FileTransferClient.ListFiles(string path, StringBuilder sb, bool sendFeedback)"/>.
    /// If set to false, hidden files will not be returned.
    /// </summary>
    public bool ShowHiddenFiles {
      get {
        // no support from protocol for hidden files       
        return false;
      }//end get
      set {
        // Hidden files are never filtered, so the getter always reports false and any assignment
        // is refused.
        throw new System.NotSupportedException("This operation is not currently supported.");
      }//end set
    }//end property ShowHiddenFiles
    
    /// <summary>
    /// Whether or not, we are connected to the SFTP server
    /// </summary>           
    public bool IsConnected {
      get {
        // Only the SFTP channel counts. Quit and QuitImmediately null it, which makes this false
        // even if the SSH session object still exists.
        return sessionChannelInfo != null && !sessionChannelInfo.IsClosed;
      }//end get
    }//end property IsConnected
    
    /// <summary>
    /// Get/Set transfer type 
    /// </summary>           
    [DefaultValue(FTPTransferType.BINARY), Category("Transfer"), Description("The type of file transfer to use, i.e. BINARY or ASCII.")]
    public FTPTransferType TransferType {
      get {
        return transferType;
      }//end get
      set {
        this.transferType = value;
        LOG.Debug("Set transfer type = " + value);
      }//end set
    }//end property TransferType
    private FTPTransferType transferType = FTPTransferType.BINARY;   

    /// <summary>
    /// The size of the transfer buffer used during normal file transfer.
    /// The value is in bytes and defaults to 65535.
    /// </summary>
    /// 
    [DefaultValue(65535), Category("Transfer"), Description("The size of the transfer buffer used, i.e. the size of each chunk")]
    public int TransferBufferSize {
      get {return chunkSize;}
      set {
        if (value <= 0)
          throw new ArgumentException("TransferBufferSize must be greater than 0.");        
        // The value is the size of each read buffer. The ASCII path also sizes its conversion
        // buffer at twice this value.
        chunkSize = value;
      }//end set
    }//end property TransferBufferSize
    private int chunkSize = DEFAULT_CHUNKSIZE;
    
    /// <summary>
    /// The frequency that transfer notifications are sent in terms of number of bytes.
    /// Defaults to 4096 - i.e. at most every 4096 bytes.
    /// </summary>
    [DefaultValue(BUFFER_SIZE), Category("Transfer"), Description("The frequency of transfer notifications in bytes")]
    public long TransferNotifyInterval {
      get {return transferRateNotifyInterval;}
      set {
        if (value <= 0)
          throw new ArgumentException("TransferNotifyInterval must be greater than 0.");
        // Events fire only after more than this many bytes since the last event, so a value below
        // chunkSize still gives at most one event per chunk.
        transferRateNotifyInterval = value;
      }//end set      
    }//end property TransferNotifyInterval
    private long transferRateNotifyInterval = BUFFER_SIZE;
    
    /// <summary>
    /// Specifies whether or not the client should trigger BytesTransferred events during
    /// listings/directory operations.
    /// </summary>
    /// <seealso cref="TransferNotifyInterval"/> 
    bool transferNotifyListings;
    [DefaultValue(true), Category("Transfer"), Description("Controls if BytesTransferred is triggered during directory listings.")]
    public bool TransferNotifyListings {
      get {return transferNotifyListings;}
      set {transferNotifyListings = value;}
    }//end property TransferNotifyListings
    
    private bool parallelMode = true;
    [DefaultValue(false), Category("Transfer"), Description("Controls if uploads are performed in parallel mode.")]
    public bool ParallelTransferMode {
      get {
        return parallelMode;
      }//end get
      set {
        parallelMode = value;
      }//end set
    }//end property ParallelTransferMode

    private BandwidthThrottler bandwidthThrottler;
    [DefaultValue(-1), Category("Transfer"), Description("Controls maximum transfer rate in bytes/sec.")]
    public int MaxTransferRate {
      get {
        if (bandwidthThrottler != null)
          return bandwidthThrottler.Threshold;
        return -1;
      }//end get
      set {
        // Zero or a negative value removes throttling, and the getter then reports -1.
        if (value <= 0) {
          bandwidthThrottler = null;
          LOG.Debug("No limit now set on transfers");
        } else {
          LOG.Debug("Setting transfer limit of {0} bytes/sec", value);
          // An existing throttler is kept and only its threshold changes. Each transfer calls
          // Reset on it before the first chunk.
          if (bandwidthThrottler == null)          
            bandwidthThrottler = new BandwidthThrottler(value);          
          else          
            bandwidthThrottler.Threshold = value;          
        }//else
      }//end set
    }//end property MaxTransferRate
    
    /// <summary>
    /// Acccess the configuration of socks
    /// </summary>
    internal protected SocksContext socks = null;    
    [Obsolete("Use ProxySettings")] 
    public SocksContext SocksContext {
      get {
        return this.socks;
      }//end get
      set {
        CheckNotConnected(false);
        this.socks = value;
      }//end set
    }//end property SocksContext

    /// <summary>
    /// Acccess the configuration of proxies
    /// </summary>
    protected internal ProxySettings _proxySettings = new ProxySettings();
    public ProxySettings ProxySettings {
      get {
        return _proxySettings;
      }//end get
      set {
        CheckNotConnected(false);
        _proxySettings = value;
      }//end set
    }//end property ProxySettings

    /// <summary>
    /// Allows the client to specify any compatibility flags that should be taken into account
    /// when the client communicates with the server.  
    /// </summary>
    public SecureFTPCompatibilityFlags ServerCompatibility {
      get {
        return compatFlags;
      }//end get
      set {
        CheckNotConnected(false);
        this.compatFlags = value; 
      }//end set
    }//end property ServerCompatibility

    /// <summary>
    /// Return the umask being used e.g. "0022"
    /// </summary>
    public string UMask {
      get {      
        return ToOctalString(umask);
      }//end get
      set {        
        // The text is parsed as octal, so "0022" gives 18. A digit 8 or 9 makes Convert.ToInt32
        // throw FormatException. The new mask affects later new-file uploads and MkDir.
        this.umask = Convert.ToInt32(value, 8);
      }//end set
    }//end property UMask    

    /// <summary>
    /// Return the file permisions being used e.g: "0777"
    /// </summary>
    public string DefaultPermissions {
      get {        
        return ToOctalString(permissions);
      }//end get
    }//end method DefaultPermissions 

    /// <summary>
    /// Provides access to the authentication method used by the client.
    /// </summary>
    [Category("Authentication"), Description("Current authentication type being used")]
    public AuthenticationType AuthenticationMethod {
      get { return proto.GetAuthenticationType(); } 
      set { proto.SetAuthenticationType(value); }
    }//method AuthenticationMethod

    private SSHAuthPrompt[] authenticationPromptsField = null;
    /// <summary>
    /// Provides access to the list of authentication prompts to be used if the client specifies 
    /// keyboard-interactive authentication.
    /// </summary>
    [Category("Authentication"), DefaultValue(null), Description("List of prompts used for keyboard interactive authentication")]
    public SSHAuthPrompt[] KBIPrompts {
      get { return authenticationPromptsField; } 
      set {
        authenticationPromptsField = value;
        // The prompts go to the current authenticator. Initialize hands the stored field to the
        // new authenticator on every Connect.
        authenticator.SetPrompts(value);
      }//end set
    }//end property KBIPrompts

    /// <summary>
    /// Provides access to the preferred server host key type (public key algorithm) -  either
    /// RSA or DSA.
    /// </summary>
    [Category("Authentication"), Description("Preferred algorithms to use for server authentication via public key")]
    public SSHPublicKeyAlgorithm PreferredHostKeyAlgorithms {
      get { return HostKeyAlgorithmConverter.FromNames(proto.GetPreferredHostKeyAlgorithms()); } 
      set { 
        CheckNotConnected(false);
        proto.SetPreferredHostKeyAlgorithms(HostKeyAlgorithmConverter.ToNames(value));
      }//end set
    }//end property PreferredHostKeyAlgorithms  
    
    private SSHCompressionAlgorithm compression = SSHCompressionAlgorithm.All;
    /// <summary>
    /// Controls whether the specified data compression algorithm(s) should be used.
    /// </summary>
    [Category("Transfer"), Description("Preferred algorithms to use for data compression")]
    public SSHCompressionAlgorithm PreferredCompressionAlgorithms 
    {
      get { return compression; }
      set 
      { 
        CheckNotConnected(false);
        compression = value;
        proto.SetCompressionAlgorithms(CompressionAlgorithmConverter.ToNames(value));
      }//end set
    }//end property PreferredCompressionAlgorithms
            
    /// <summary>
    /// Provides access to the MAC algorithms that will be preferred by the client
    /// when connecting to the remote host.
    /// </summary>
    [Category("Transfer"), Description("Preferred MAC algorithms to use")]
    public SSHMACAlgorithm PreferredMACAlgorithms 
    {
      get { return MacAlgorithmConverter.FromNames(proto.GetPreferredMacAlgorithms()); }
      set 
      { 
        CheckNotConnected(false);
        proto.SetPreferredMacAlgorithms(MacAlgorithmConverter.ToNames(value));
      }//end set
    }//end property PreferredMACAlgorithms
   
    /// <summary>
    /// Provides access to the cipher/encryption algorithms that will be preferred by the client
    /// when connecting to the remote host.
    /// </summary>
    [Category("Authentication"), Description("Preferred algorithms to use for encryption")]
    public SSHCipherAlgorithm PreferredCipherAlgorithms 
    {
      get { return CipherAlgorithmConverter.FromNames(proto.GetPreferredCiphers()); }
      set 
      { 
        CheckNotConnected(false);
        proto.SetPreferredCiphers(CipherAlgorithmConverter.ToNames(value));
      }//end set
    }//end property PreferredCipherAlgorithms
 
    /// <summary>
    /// Provides access to the key exchange method(s) that will be preferred by the client
    /// when connecting to the remote host.
    /// </summary>
    [Category("Authentication"), Description("Preferred key exchange methods to use")]
    public SSHKeyExchangeMethod PreferredKeyExchangeMethods {
      get { return KeyExchangeAlgorithmConverter.FromNames(proto.GetPreferredKeyExchangeMethods()); } 
      set { 
        CheckNotConnected(false);
        proto.SetPreferredKeyExchangeMethods(KeyExchangeAlgorithmConverter.ToNames(value));
      }//end set
    }//end property PreferredKeyExchangeMethods
    
    /// <summary>
    /// Path to private key file.
    /// </summary>
    [Category("Authentication"), Description("Path of the private key file used to authenticate the client"), DefaultValue(null)]
    public string ClientPrivateKeyFile {
      get { return proto.GetPrivateKeyFile(); }
      set {
        CheckNotConnected(false);
        proto.SetPrivateKeyFile(value);
      }//end set
    }//end property ClientPrivateKeyFile

    /// <summary>
    /// Bytes of private key
    /// </summary>
    [Category("Authentication"), Description("Byte array containing the private key used to authenticate the client"), DefaultValue(null)]
    public byte[] ClientPrivateKeyBytes {
      get { return proto.GetPrivateKeyBytes(); }
      set {
        CheckNotConnected(false);
        proto.SetPrivateKeyBytes(value);
      }//end set
    }//end property ClientPrivateKeyBytes
    
    SecureFTPServerValidationType serverValidation = SecureFTPServerValidationType.None;
    /// <summary>
    /// Controls the way in which remote servers are validated.
    /// Defaults to None.
    /// </summary>
    [Category("Authentication"), Description("Controls the way in which remote servers are validated."), DefaultValue(SecureFTPServerValidationType.None)]
    public SecureFTPServerValidationType ServerValidation {
      get { return serverValidation; }
      set {
        CheckNotConnected(false);
        serverValidation = value;
      }//end set
    }//end property ServerValidation
    
    /// <summary>
    /// Manages the known hosts used to validate that the remote server's public key is correct.
    /// </summary>
    KnownHostsManager knownHosts = new KnownHostsManager();
    [Category("Authentication"), Description("Manager of the list of known hosts used to authenticate the server")]
    public KnownHostsManager KnownHosts {
      get { return knownHosts; }
      set { knownHosts = value; }
    }//end property KnownHosts

    [Category("Authentication"), Description("User-name of account on the server."), DefaultValue(null)]
    public string UserName {
      get { return proto.GetUserName(); }
      set { 
        CheckNotConnected(false);
        proto.SetUserName(value);
      }//end set
    }//end property UserName
    
    [Category("Authentication"), Description("Password of account on the server."), DefaultValue(null)]
    public string Password {
      get { return proto.GetPassword(); }
      set {
        CheckNotConnected(false);
        proto.SetPassword(value);
        // The password doubles as the private key passphrase unless a passphrase is already set.
        // Setting ClientPrivateKeyPassphrase afterwards replaces it.
        if (proto.GetPrivateKeyPassphrase() == null) {
          proto.SetPrivateKeyPassphrase(value);
        }//fi
      }//end set
    }//end property Password

    [Category("Authentication"), Description("Passphrase of private key file."), DefaultValue(null)]
    public string ClientPrivateKeyPassphrase {
      get {return proto.GetPrivateKeyPassphrase();}
      set {
        CheckNotConnected(false);
        proto.SetPrivateKeyPassphrase(value);
      }//end set
    }//end property ClientPrivateKeyPassphrase

    public string RemoteHost {
      get { return remoteHost; }
      set {
        CheckNotConnected(false);
        remoteHost = value;
      }//end set
    }//end property RemoteHost

    internal int controlPort = defaultPort;
    public int ControlPort {
      get { return controlPort; }
      set {
        CheckNotConnected(false);
        controlPort = value;
      }//end set
    }//end property ControlPort

    public int WindowSize {
      get { return proto.GetWindowSize(); }
      set {
        CheckNotConnected(false);
        proto.SetWindowSize(value);
      }//end set
    }//end property WindowSize

    public int MaxPacketSize {
      get { return proto.GetMaxPacketSize(); }
      set {
        CheckNotConnected(false);
        proto.SetMaxPacketSize(value);
      }//end set   
    }//end property MaxPacketSize
    #region Connection, Authentication & Quit Methods 
    
    /// <summary>
    /// A fresh MessageStore and KeyboardAuthHandler are built from timeoutMs and the stored
    /// KBIPrompts, so nothing from an earlier session is reused.
    /// </summary>
    private void Initialize() {   
      messageStore = new MessageStore(timeoutMs);
      authenticator = new KeyboardAuthHandler(messageStore);
      authenticator.SetPrompts(authenticationPromptsField);    
    }//end method Initialize

    /// <summary>
    /// Connect to the remote host.
    /// </summary>    
    public void Connect() {
                                       
      // Initialize must come before validation. ValidateAuthenticationSettings may install a
      // fallback password prompt, and it has to land on the new authenticator, not one that is
      // about to be replaced.
      Initialize(); 
      CheckNotConnected(false);      

      // This runs before the socket exists, so a configuration error has nothing to close. It also
      // lies outside the try below, so the SshConfigException reaches the caller unconverted.
      ValidateAuthenticationSettings(proto); 
     
      // AddressFamily.InterNetwork limits the control connection to IPv4.
      StandardSocket socket = new StandardSocket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

      // invoke CommandSent
      if (commandSentHandler != null) {        
        commandSentHandler(this, new FTPMessageEventArgs("CONNECT " + hostIP));          
      }//end if                                                            

      // if socks context or proxy settings are specified, then connect via the proxy
      ProxyConnector sockProxy = GetSocksProxy(socks, _proxySettings);
      
      // With a proxy, the TCP connection goes to the proxy end point and the proxy is then asked
      // for host:port. Without one, the host is resolved and connected to directly.
      ConnectSocketArguments(socket, remoteHost, controlPort, sockProxy);      

      try {
        try {
          // Authentication and configuration failures are rethrown as SFTP exception types. Any
          // other exception passes unchanged to the outer catch, which closes the socket.
          this.connInfo = SshSession.Create(proto, authenticator, socket.Socket);
        } catch(SshAuthException sax) {          
          throw new SFTPAuthenticationException(sax.Message);  
        } catch(SshConfigException sx) {
          throw new SFTPException(sx.Message);
        } //end catch

        // invoke ReplyReceived
        if (replyReceivedHandler != null) 
        {
          replyReceivedHandler(this, new FTPMessageEventArgs("OK"));
        }
        
        // set the newline separator
        setNewLineSeparator(connInfo.GetServerLineTerminator());

        if (commandSentHandler != null) 
        {        
          commandSentHandler(this, new FTPMessageEventArgs("OPEN SFTP"));          
        }
        
        // Open the SFTP channel, and initialize the SFTP layer   
        sessionChannelInfo = connInfo.OpenSftpChannel(authenticator);                      
        // Messages raised by the channel are forwarded as ReplyReceived, not as CommandSent.
        sessionChannelInfo.CommandSent += new FTPMessageHandler(RelayChannelMessage);
        // The authenticator is polled for the channel-open state in the loop below, so it must be
        // attached before the wait starts.
        authenticator.AttachChannel(sessionChannelInfo);                 
        sessionChannelInfo.SetMessageStore(messageStore);

        DateTime before = DateTime.Now;
        // The check repeats every 100 ms. CheckChannelOpenTimeout throws once timeoutMs has
        // passed, and never does when timeoutMs is zero or less.
        while (!authenticator.IsChannelOpen()) {
          LOG.Info("Waiting for SSH channel to be opened");
          Thread.Sleep(100);
          CheckChannelOpenTimeout(before, "Timed out waiting for SSH channel to be opened");
        }
        
        // invoke ReplyReceived
        if (replyReceivedHandler != null) {
          replyReceivedHandler(this, new FTPMessageEventArgs("OK"));
        }

        LOG.Debug("SSH channel opened");
        
        // invoke CommandSent
        if (commandSentHandler != null) {        
          commandSentHandler(this, new FTPMessageEventArgs("INIT"));          
        }//end if
        
        // Initialize the SFTP protocol
        sessionChannelInfo.Init();
        
        // invoke ReplyReceived
        if (replyReceivedHandler != null)
        {
          replyReceivedHandler(this, new FTPMessageEventArgs("OK"));
        }//end if        
        
        // workingDirectory is fetched last. Every relative path resolved after connecting is
        // joined to it.
        LOG.Debug("Connect() succeeded");
        
        // store the remote server's view of the current working directory
        workingDirectory = sessionChannelInfo.GetWorkingDirectory();

      } catch (Exception e) {
        
        // Only the socket is closed here. The bare throw keeps the original exception and its
        // stack trace.
        LOG.Error("Failed to connect - closing connection", e);
        
        // Close the socket
        try {    
          socket.Close();
        } catch (Exception) {
          // ignore          
        }//catch
        
        // Pass up fault
        throw;
      }//catch
    }//method: Connect
    private LineTerminatorType lineTerminatorType;

    internal LineTerminatorType GetLineTerminator() {
      return lineTerminatorType;
    }//end method GetLineTerminator

    internal void SetLineTerminator(LineTerminatorType value) {
      lineTerminatorType = value;
    }//end method SetLineTerminator

    /// <summary>
    /// This is applied once per Connect, so SetLineTerminator only takes effect on the next
    /// Connect. Automatic adopts the server's terminator string, and NewMac and Unix both give
    /// "\n". A value matching no case leaves the previous separator in place.
    /// </summary>
    private void setNewLineSeparator(string serverTerminator) 
    {
      switch (lineTerminatorType) 
      {
        case (LineTerminatorType.Automatic):
          {
            localNewLineSeparator = serverTerminator;
            break;
          }//end case
        case (LineTerminatorType.OldMac):
          {
            localNewLineSeparator = "\r";
            break;
          }//end case
        case (LineTerminatorType.NewMac):
          {
            localNewLineSeparator = "\n";
            break;
          }//end case
        case (LineTerminatorType.Unix):
          {
            localNewLineSeparator = "\n";
            break;
          }//end case
        case (LineTerminatorType.Windows):
          {
            localNewLineSeparator = "\r\n";
            break;
          }//end case
      }//end switch            
    }//end setNewLineSeparator
       
    /// <summary>
    /// Allows the client to be notified of events within the SFTP layer.
    /// </summary>
    internal void RelayChannelMessage(object sender, FTPMessageEventArgs e) 
    {
      // This receives the channel's CommandSent messages and reports them to subscribers as
      // replies.
      if (replyReceivedHandler != null) 
      {        
        replyReceivedHandler(this, e);          
      }//end if    
    }//end method RelayChannelMessage
    
    /// <summary>
    /// Check that we have enough info to start authentication.
    /// </summary>
    /// <param name="p"></param>
    private void ValidateAuthenticationSettings(SshAuthConfig p) {
      // Every missing setting is collected first, so one SshConfigException lists all the problems
      // at once.
      StringBuilder sb = new StringBuilder("");
      // A null passphrase fails validation here. Because the Password setter fills an unset
      // passphrase, setting Password alone satisfies this check.
      if (p.GetAuthenticationType() == AuthenticationType.PublicKey) {
        if (ClientPrivateKeyPassphrase == null) {
          sb.Append("ClientPrivateKeyPassphrase property must be set to passphrase of the private key. ");
        }//fi
        if (ClientPrivateKeyFile == null && ClientPrivateKeyBytes == null) {
          sb.Append("ClientPrivateKeyFile property must be set to the full path of the private key (or ClientPrivateKeyBytes must be set). ");
        }//fi
      } else if (p.GetAuthenticationType() == AuthenticationType.PublicKeyAndPassword) {
        if (Password == null) {
          sb.Append("Password property must be set. ");
        }//fi
        if (ClientPrivateKeyPassphrase == null) {
          sb.Append("ClientPrivateKeyPassphrase property must be set to passphrase of the private key. ");
        }//fi
        if (ClientPrivateKeyFile == null && ClientPrivateKeyBytes == null) {
          sb.Append("ClientPrivateKeyFile property must be set to the full path of the private key (or ClientPrivateKeyBytes must be set). ");
        }//fi
      } else if (p.GetAuthenticationType() == AuthenticationType.Password) {
        if (Password == null) {
          sb.Append("Password property must be set. ");
        }//fi
        if (UserName == null) {
          sb.Append("UserName property must be set. ");
        }//fi
        // For password authentication without KBIPrompts, the password also becomes the single
        // keyboard-interactive answer. Only the authenticator gets the prompt; the KBIPrompts
        // field stays null.
        if (Password != null && authenticationPromptsField == null) {
          LOG.Debug("Setting up fallback kbi prompt based on supplied password");
          SSHAuthPrompt[] prompts = new SSHAuthPrompt[1];
          prompts[0] = new SSHPasswordPrompt(Password);
          authenticator.SetPrompts(prompts);
        }//end if
      } else if (p.GetAuthenticationType() == AuthenticationType.KeyboardInteractive) {
        if (UserName == null) {
          sb.Append("UserName property must be set. ");
        }//fi
        // For keyboard-interactive, Password stands in for missing prompts. It is an error only
        // when neither is set.
        if (authenticationPromptsField == null) {
          if (Password != null) {
            LOG.Warn("Setting up kbi prompt based on supplied password");
            SSHAuthPrompt[] prompts = new SSHAuthPrompt[1];
            prompts[0] = new SSHPasswordPrompt(Password);
            authenticator.SetPrompts(prompts);
          } else {    
            sb.Append("KBIPrompts property must be set for keyboard-interactive. ");
          }//else
        }//fi
      }//end elseif
      if (sb.Length > 0) {
        LOG.Error(sb.ToString());
        throw new SshConfigException(sb.ToString());
      }//fi
    }//end method ValidateAuthenticationSettings
    
    /// <summary>
    /// Create the proxy used to connect to the remote host, if any.
    /// </summary>
    /// <returns>proxy connector, or null for a direct connection</returns>
    private ProxyConnector GetSocksProxy(SocksContext socks, ProxySettings proxySettings) {
      ProxyConnector sockProxy = null;
      // The obsolete SocksContext takes precedence whenever it is non-null, even if ProxySettings
      // names a proxy.
      if (socks != null) {
        sockProxy = ProxyConnectionFactory.Create(socks);
        System.Net.IPEndPoint server = new IPEndPoint(socks.ProxyAddress, socks.ProxyPort);        
        sockProxy.SetProxyEndPoint(server);
      } else if (proxySettings != null && proxySettings.ProxyType != ProxyType.NoProxy) {
        sockProxy = ProxyConnectionFactory.Create(proxySettings);
        // ProxySettings.ProxyAddress is resolved through DNS on each connect. SocksContext
        // supplies the address ready to use.
        System.Net.IPEndPoint server = new IPEndPoint(DnsResolver.Resolve(proxySettings.ProxyAddress), proxySettings.ProxyPort);
        sockProxy.SetProxyEndPoint(server);
      }//fi
      return sockProxy;
    }//end method GetSocksProxy
    
    /// <summary>
    /// Connect a socket to the supplied host and port - using a proxy if
    /// supplied.
    /// </summary>
    /// <param name="socket"></param>
    /// <param name="host"></param>
    /// <param name="port"></param>
    /// <param name="sockProxy"></param>
    private void ConnectSocketArguments(StandardSocket socket, string host, int port, ProxyConnector sockProxy) {      

      if (sockProxy == null) {
        // Only this direct path assigns hostIP. On a proxied connection it keeps whatever value it
        // had before, and the host-key checks still use it as a second lookup key.
        IPAddress addr = DnsResolver.Resolve(remoteHost);
        hostIP = addr.ToString();
        if (LOG.DebugEnabled) {
          LOG.Debug("Connecting directly to SFTP server " + hostIP + ":" + port);          
        }//fi
        socket.Connect(new IPEndPoint(addr, port));          
        if (LOG.DebugEnabled) {
          LOG.Debug("Connected successfully to SFTP server " + hostIP + ":" + port);          
        }//fi
      } else {
        if (LOG.DebugEnabled) {
          LOG.Debug("Connecting to proxy " + sockProxy.GetProxyEndPoint().Address + ":" + sockProxy.GetProxyEndPoint().Port);
        }//fi
        socket.Connect(sockProxy.GetProxyEndPoint());        
        if (LOG.DebugEnabled) {
          LOG.Debug("Sending proxy connect request " + host + ":" + port);          
        }//fi
        sockProxy.Connect(socket, host, port);          
      }//end else              
    }//end method ConnectSocketArguments

    /// <summary>
    /// Quit SFTP session cleanly, allowing the sub-channels to close
    /// </summary>    
    public void Quit() {                 
                       
      CheckNotConnected(true);
                   
      // Quit closes the SFTP channel itself, whereas QuitImmediately closes the underlying socket.
      // Both null sessionChannelInfo, after which every operation fails CheckNotConnected(true).
      LOG.Debug("Quit() called");
      
      // invoke CommandSent
      if (commandSentHandler != null) {        
        commandSentHandler(this, new FTPMessageEventArgs("QUIT"));          
      }//end if      
            
      // Close the SFTP channel        
      sessionChannelInfo.Close();    
      
      // invoke ReplyReceived
      if (replyReceivedHandler != null) 
      {        
        replyReceivedHandler(this, new FTPMessageEventArgs("CLOSED OK"));          
      }//end if      
                 
      // Get rid of channel info
      sessionChannelInfo = null;
    }//end method Quit

    /// <summary>
    /// Quit SFTP session immediately
    /// </summary>    
    public void QuitImmediately() {
      
      CheckNotConnected(true);
      
      LOG.Debug("QuitImmediately() called");
      
      // Close underlying socket completely
      sessionChannelInfo.SocketClose();
      // Clearing the channel makes IsConnected false, so later calls are rejected instead of using
      // a closed socket.
      sessionChannelInfo = null; 
    }//end method QuitImmediately

    #endregion //Connection, Authentication & Quit methods
    #region GetMethods

    /// <summary>
    /// Get a remote file,storing into a local file. If the specified local path is a directory, 
    /// a file will be created in the directory with the same name as the remote file.<p>
    /// If FileTransferClient.Resume() has been called, and the transfer mode is binary, then the 
    /// transfer will be resumed from the last transfer point.
    /// </summary>
    /// <param name="local">Filename for local file</param>
    /// <param name="remote">Absolute or relative filename for remote file</param>                                              
    public void Get(string local, string remote) {
      
      LOG.Debug("Get(" + local + "," + remote + ")");
      
      // See if local file is actually a directory within which to store remote file
      if (Directory.Exists(local)) {
        // remote is appended as given, so "sub/a.txt" becomes a path under local whose directory
        // must already exist for FileStream to open it.
        local = Path.Combine(local, remote);
        LOG.Debug("Setting local path to " + local);             
      }//fi
      
      FileInfo localFile = new FileInfo(local);
      resumePoint = 0;
      if (localFile.Exists) {
        // The check runs before the stream is opened, so a read-only target fails with an
        // SFTPException naming the file instead of an IO error.
        if ((localFile.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
          throw new SFTPException(localFile.FullName + " is readonly - cannot write");
        }//end if  
          
        // The resume point is the current local length. If there is no local file, the download
        // starts at 0 even with resume set.
        if (resumeSet) {                  
          resumePoint = localFile.Length;
        } else {
          resumePoint = 0;                              
        }//end else            
      }//end if              
      
      FileMode fileMode;
      // Append keeps the existing bytes and creates the file if it is missing. Create truncates
      // it.
      if (resumeSet) {
        fileMode = FileMode.Append;
      } else {
        fileMode = FileMode.Create;
      }//else
      // The stream is handed over to DownloadToStream. Because the local path is non-null there,
      // it is always closed after the transfer.
      FileStream fs = new FileStream(localFile.FullName, fileMode);
          
      DownloadToStream(fs, local, remote);                                                                 
    }//method Get
      
    /// <summary>
    ///Get a remote file,storing into a stream
    /// </summary>
    /// <param name="local">Local output stream</param>
    /// <param name="remote">Absolute or relative filename for remote file</param>
    public void Get(Stream local, string remote) {
      LOG.Debug("Get(stream," + remote + ")");
      // With a null local path, resumePoint is forced to 0 in DownloadToStream, so stream
      // downloads never resume.
      DownloadToStream(local, null, remote);
    }//method Get

    public byte[] Get(string remoteFile) {
      // turn closeStreams off due to the memory stream
      bool closeStreams = closeStreamsAfterTransfer;
      // With a null local path, DownloadToStream closes the target stream when this flag is set.
      // That would leave the MemoryStream closed before its contents are read back.
      closeStreamsAfterTransfer = false;

      MemoryStream ostream = new MemoryStream();
      Get(ostream, remoteFile);
      byte[] data = new byte[ostream.Length];
      // GetBuffer returns the internal array, which can be longer than the data, so only the first
      // Length bytes are copied.
      Array.Copy(ostream.GetBuffer(), 0, data, 0, ostream.Length);

      // leave streams the way we originally found them
      closeStreamsAfterTransfer = closeStreams;
      ostream.Close();
      
      return data;
    }//method Get

    
    /// <summary>
    /// Internal method invoked by Get() methods 
    /// </summary>
    /// <param name="ostream">Output stream</param>
    /// <param name="localPath">Path of local file (optional)</param>
    /// <param name="remoteFile">Remote filename (absolute or relative)</param>
    internal void DownloadToStream(Stream ostream, string localPath, string remoteFile) {     
      CheckNotConnected(true);
      ReadStream istream = null;
      Exception ex = null;
      try {        
        // Translate path to an absolute one
        string remotePath = ResolveRemotePath(remoteFile);
                   
        // invoke CommandSent                
        if (commandSentHandler != null) {        
          commandSentHandler(this, new FTPMessageEventArgs("RETR " + remotePath));          
        }//end if

        // Check for remote file - sftp will give an SSH message if the file does
        // not exist which we may as well raise now rather than later.
        GetFileAttrs(remotePath);
                
        istream = new ReadStream(sessionChannelInfo.OpenFile(remotePath, FXF_READ, null));                                     
        // Only file downloads skip ahead. The remote stream is positioned past the bytes already
        // present locally, for example 1000 bytes when the partial file holds 1000.
        if (localPath != null && resumePoint > 0) {
          LOG.Debug("Resuming get transfer => skipping " + resumePoint + " bytes");
          istream.Seek(resumePoint, SeekOrigin.Begin);
        }//fi
        else {
          resumePoint = 0;    
        }//end else
            
        if (transferStartedHandler != null) {
          if (localPath != null) {            
            // LocalFilePath may be modified by the handlers
            TransferEventArgs args = new TransferEventArgs(localPath, remoteFile, TransferDirection.DOWNLOAD, transferType);
            transferStartedHandler(this, args);
            // A handler may replace LocalFilePath. The new value is used for delete-on-failure and
            // the completion event, but the bytes still go to the stream that is already open.
            localPath = args.LocalFilePath;                        
          } else {
            transferStartedHandler(this, new TransferEventArgs(ostream, remoteFile, TransferDirection.DOWNLOAD, transferType));            
          }//else
        }//end if
        
        if (transferType.Equals(FTPTransferType.ASCII)) {
          // On download, occurrences of localNewLineSeparator (the server's terminator under
          // Automatic) are replaced by CR LF. UploadFromStream passes the same two arrays the
          // other way round.
          ReadWriteASCII(istream, ostream, System.Text.Encoding.ASCII.GetBytes(localNewLineSeparator), NEW_LINE_SEPARATOR, TransferDirection.DOWNLOAD, remoteFile); 
        } else {
          // The stream is already positioned, so resumePoint is passed only so that progress
          // events report the offset.
          ReadWriteBinary(istream, ostream, TransferDirection.DOWNLOAD, remoteFile, resumePoint); 
        }//end else
        
      } catch (Exception getEx) {
        ex = getEx;
      }//catch
      finally {
        try {
          if (istream != null)
            istream.Close();
        } catch (Exception ex2) {
          LOG.Error("Failed to close input stream in Get()", ex2);
        }//end catch
        // A stream passed in by the caller is closed only when CloseStreamsAfterTransfer is set. A
        // stream opened for a local path is always closed.
        try {
          // close the ostream if streams are to be closed or if it is a local file
          if (ostream != null && (closeStreamsAfterTransfer || localPath != null))
            ostream.Close();
        } catch (Exception ex1) {
          LOG.Error("Failed to close output stream in Get()", ex1);              
        }//end catch
        
        //Throw exception if it occurred on get - we want to make sure we closed both streams down first - 
        //Just in case there was an error closing the input stream first - we still want to try to close 
        //the output stream.
        if (ex != null) {
          LOG.Error("Caught exception", ex);
          // This deletes the whole local file, including bytes kept from an earlier resumed
          // attempt. Caller-supplied streams are never touched.
          if (deleteOnFailure && localPath != null) {
            FileInfo del = new FileInfo(localPath);
            del.Delete(); 
          }//end if
          throw ex;            
        }//end if     
        
        // invoke the TransferCompleteEx handlers        
        if (transferCompleteHandler != null) {
          // This is reached only without an exception, because the throw above leaves the finally
          // block first.
          if (localPath != null)
            transferCompleteHandler(this, new TransferEventArgs(localPath, remoteFile, TransferDirection.DOWNLOAD, transferType));
          else
            transferCompleteHandler(this, new TransferEventArgs(ostream, remoteFile, TransferDirection.DOWNLOAD, transferType));
        }//end if
        
        // invoke the ReplyReceived event
        if (replyReceivedHandler != null) 
        {        
          // we only get here if no exception occurred
          replyReceivedHandler(this, new FTPMessageEventArgs("OK"));
        }//end if                
      }//end finally
    }//method DownloadToStream
    #endregion //GetMethods

    #region PutMethods
    /// <summary>
    /// Put a local file to the remote server.
    /// If FileTransferClient.Resume() has been called, and the transfer mode is binary, then the 
    /// transfer will be resumed from the last transfer point.
    /// </summary>
    /// <param name="localPath">Path of local file</param>
    /// <param name="remoteFile">Remote filename (absolute or relative)</param>  
    public void Put(string localPath, string remoteFile) {
      Put(localPath, remoteFile, false);
    }//end method Put
    
    /// <summary>
    /// Put a local file to the remote server.
    /// If FileTransferClient.Resume() has been called, and the transfer mode is binary, then the 
    /// transfer will be resumed from the last transfer point.
    /// </summary>
    /// <param name="local">Path of local file</param>
    /// <param name="remote">Remote filename (absolute or relative)</param>  
    public void Put(string local, string remote, bool append) 
    {             
      FileInfo localFile = new FileInfo(local);
         
      LOG.Debug("Put(" + localFile.FullName + "," + remote + ")");
      
      Stream input = null;      
      
      try {
        input = new FileStream(localFile.FullName, FileMode.Open, FileAccess.Read);
      } catch (Exception e) {
        string msg = "Failed to open file '" + local + "'";
        LOG.Error(msg, e);
        // Only the message is carried over. The underlying IO exception is logged, not wrapped.
        throw new FTPException(msg);
      }//end catch

			try
			{
				// When the remote path is an existing directory, the file goes inside it under its
				// local name. For example, "/up" gives "/up/a.txt", and "/up/" avoids a double
				// slash.
				RemoteFileInfo attr = GetFileAttrs(remote);
				if (attr.IsDirectory())
					remote = remote + (remote.EndsWith("/")?"":"/") + localFile.Name;
			}
			catch (SFTPException ex)
			{
				// A failed stat, typically because the target does not exist yet, is ignored, and
				// remote is then used as the file name.
				LOG.Debug("Catching and ignoring exception: " + ex.Message);
			}

      UploadFromStream(input, local, remote, append);    
    }//method Put  
    
    /// <summary>
    /// Put a stream
    /// </summary>
    /// <param name="input">Source of data</param>
    /// <param name="remote">Absolute or relative remote path</param>        
    public long Put(Stream input, string remote) {      
			return Put(input, remote, false);
		}//method Put
    
    public long Put(Stream input, string remote, bool append) {      
      return UploadFromStream(input, null, remote, append);
    }//method Put  
   
    #region Byte array methods 
    /// <summary>
    /// Put a byte array full of data.
    /// </summary>
    /// <param name="bytes">byte array full of data</param>
    /// <param name="remote">filename to create from the contents of the byte array</param>
    public void Put(byte[] bytes, string remote) 
    {
      Put(bytes, remote, false);
    }//end method 

    /// <summary>
    /// Put a byte array full of data.
    /// </summary>
    /// <param name="bytes">byte array full of data</param>
    /// <param name="remote">filename to create from the contents of the byte array</param>
    public void Put(byte[] bytes, string remote, bool append) 
    {      
      // The local path is null, so the MemoryStream is closed only when CloseStreamsAfterTransfer
      // is set.
      MemoryStream mStream = new MemoryStream(bytes);
      UploadFromStream(mStream, null, remote, append);
    }//end method
    #endregion //Byte array methods    
    /// <summary>
    /// Internal method invoked by Put() methods
    /// </summary>
    /// <param name="istream">Input stream</param>
    /// <param name="localPath">Path of local file (optional)</param>
    /// <param name="remoteFile">Remote filename (absolute or relative)</param>    
    internal long UploadFromStream(Stream istream, string localPath, string remoteFile, bool append) {                
                  
      CheckNotConnected(true);         
      
      // Translate path to an absolute one
      string remotePath = ResolveRemotePath(remoteFile);
      LOG.Debug("Remote path=" + remotePath);
      
      // invoke CommandSent       
      if (commandSentHandler != null) 
      {     
        string action = (append ? "APPE " : "STOR ");
        commandSentHandler(this, new FTPMessageEventArgs(action + remotePath));          
      }//end if

      WriteStream ostream = null;
      long startOffset = 0;
      int oldperm = 0;
      long transferAmount = 0;
      try {
        // Any SFTPException in this block falls through to the catch below, which creates or
        // truncates the file with default permissions. That includes a failed stat of a missing
        // file and a failed OpenFile on an existing one.
        try {        
          // Open the existing file, keeping its permissions
          RemoteFileInfo attr = GetFileAttrs(remotePath);
          startOffset = attr.GetSize();      
          // Resume applies only when the remote file already holds data. For example, with a
          // remote size of 1000, the input skips its first 1000 bytes and the rest is appended.
          if (resumeSet && startOffset > 0) {
            append = true;
            LOG.Debug("Resuming at resumepoint=" + startOffset);        
          } else {
            startOffset = 0;
          }//end else
          
          int flags = 0;
          // Without append the existing file is truncated. With append only FXF_WRITE is sent, so
          // writing continues at the end.
          if (!append) 
            flags = FXF_CREAT | FXF_TRUNC;
          RemoteFileInfo newAttr = new RemoteFileInfo();
          // The existing file keeps its permissions. oldperm remembers them for the comparison
          // after the transfer.
          newAttr.SetPermissions(oldperm = attr.GetPermissions());
          
          RemoteFileEntry handle = sessionChannelInfo.OpenFile(remotePath, flags | FXF_WRITE, newAttr);
          ostream = new WriteStream(parallelMode, handle, append);
          if (resumeSet && startOffset > 0) {
            // A resumed upload needs a seekable input. The skip assumes the first startOffset
            // bytes of the input match what the server already has.
            istream.Seek(startOffset, SeekOrigin.Begin);
          }//fi
            
        } catch (SFTPException e) {
          LOG.Debug("Catching and ignoring exception: " + e.Message);
          RemoteFileInfo attr = new RemoteFileInfo();
          // A new file gets the default permissions minus the umask, and any append or resume
          // request is dropped. With the defaults, 0777 & ~0022 = 0755.
          attr.SetPermissions(oldperm = permissions & ~this.umask);
          ostream = new WriteStream(parallelMode, sessionChannelInfo.OpenFile(remotePath, FXF_CREAT | FXF_TRUNC | FXF_WRITE, attr), false);          
        }//end catch
              
        // invoke transferStartedHandler                
        if (transferStartedHandler != null) {        
          if (localPath != null)
            transferStartedHandler(this, new TransferEventArgs(localPath, remoteFile, TransferDirection.UPLOAD, transferType));
          else
            transferStartedHandler(this, new TransferEventArgs(istream, remoteFile, TransferDirection.UPLOAD, transferType));
        }//end if
        if (transferType.Equals(FTPTransferType.ASCII)) {
          // On upload, CR LF in the source becomes the bytes of localNewLineSeparator, the inverse
          // of the download mapping.
          transferAmount = ReadWriteASCII(istream, ostream, NEW_LINE_SEPARATOR, System.Text.Encoding.ASCII.GetBytes(localNewLineSeparator), TransferDirection.UPLOAD, remoteFile); 
        } else {
          // The input is already positioned, so startOffset is passed only for progress events.
          transferAmount = ReadWriteBinary(istream, ostream, TransferDirection.UPLOAD, remoteFile, startOffset);         
        }//end else
      } finally {
        try {
          // The remote handle is closed even on failure. The input is closed only if it was opened
          // from a local path or the flag asks for it.
          if (ostream != null)
            ostream.Close();
        } catch (Exception ex1) {
          LOG.Error("Failed to close output stream in put()", ex1);
        }//end catch
        try {
          if (istream != null && (closeStreamsAfterTransfer || localPath != null))
            istream.Close();
        } catch (Exception ex2) {
          LOG.Error("Failed to close input stream in put()", ex2);
        }//end catch
      }//end finally

      // invoke the TransferCompleteEx handlers        
      if (transferCompleteHandler != null) {        
        // There is no catch, so completion events and the OK reply happen only when the transfer
        // succeeded.
        if (localPath != null)
          transferCompleteHandler(this, new TransferEventArgs(localPath, remoteFile, TransferDirection.UPLOAD, transferType));
        else
          transferCompleteHandler(this, new TransferEventArgs(istream, remoteFile, TransferDirection.UPLOAD, transferType));
      }//end if
      
      // invoke the ReplyReceived event
      if (replyReceivedHandler != null) 
      {        
        // we only get here if no exception occurred
        replyReceivedHandler(this, new FTPMessageEventArgs("OK"));
      }//end if                
      
      // restore any permissions that were set during upload
      if ((compatFlags & SecureFTPCompatibilityFlags.SSHDisableChmodAfterPut) == 0) {
        // If the mode read back after the upload differs from oldperm, it is set explicitly. A
        // chmod failure is only logged and does not fail the upload. The SSHDisableChmodAfterPut
        // flag skips both the extra stat and the chmod.
        try {
          int nowpermissions = GetFileAttrs(remoteFile).GetPermissions();
          if (oldperm != nowpermissions) {
            ChMod(oldperm, remotePath);
          }//fi
        } catch (Exception ex) {
          LOG.Warn("Could not chmod remote file (" + ex.Message + ") - skipping");
        }//catch
      }//fi
      
      // This is the number of bytes written in this call, after ASCII conversion, excluding any
      // resumed prefix.
      return transferAmount;
      
    }//method UploadFromStream    
    #endregion //PutMethods
    #region Directory Methods
    /// <summary>
    /// Move up one leve to the parent directory.
    /// </summary>
    public void CdUp() {
      // ".." is joined to the working directory, and ChDir then stores the path the server returns
      // for it.
      ChDir("..");
    }//end method CdUp    
    
    /// <summary>
    /// Change the current directory to the remote directory specified.
    /// CAUTION: Specifying a directory with a relative path (unless starting with ".") 
    /// will cause that relative path to be relative to the current working directory 
    /// as reported by this client.  That current working directory may not actually exist
    /// on the remote system.  Using an absolute path is sometimes the best way to be
    /// sure that the path will be created relative to the chroot environment.
    /// </summary>
    /// <param name="dir">remote directory</param>
    public void ChDir(string dir) 
    {      
      CheckNotConnected(true);
      
      LOG.Debug("ChDir(" + dir + ")");
            
      // invoke CommandSent
      if (commandSentHandler != null) {        
        commandSentHandler(this, new FTPMessageEventArgs("CD " + dir));          
      }

      string wd;      
      // An empty name is sent as "." unresolved, so the server interprets it itself, not against
      // workingDirectory.
      if (dir == "") {
        wd = ".";        
      } else {
        wd = ResolveRemotePath(dir);        
      }//end else
      
      // Resolve the canonical path on the server
      RemoteFileEntry resp1 = sessionChannelInfo.RealPath(wd);
      // workingDirectory takes the server's answer, not the locally joined string.
      wd = resp1.GetPath();
      
      LOG.Debug("ChDir(actual=" + wd + ")");
      sessionChannelInfo.SendACKPacket(resp1.GetRequestId());
      // The stored directory changes only after RealPath returned. A failed call leaves the
      // previous directory in place.
      workingDirectory = wd;         

      // invoke ReplyReceived
      if (replyReceivedHandler != null) {
        replyReceivedHandler(this, new FTPMessageEventArgs("OK"));
      }//end if
    }//end method ChDir
    
    /// <summary>
    /// List the current directory - equivalent to: Dir(".",false);
    /// </summary>
    public string[] Dir() {
      // "." is joined to the working directory and the trailing "/." is stripped, so this lists
      // workingDirectory itself.
      return Dir(".");
    }//end method Dir
    
    #region Listing methods
    /// <summary>
    /// Get directory listing for current directory, optionally with full path listing
    /// </summary>
    /// <param name="dirname">directory to list</param>
    /// <param name="full">flag to request the long listing form for each directory entry</param>
    /// <returns>array of names or long listing lines</returns>    
    public string[] Dir(string dirname, bool full) 
    {
      CheckNotConnected(true);
      string[] files;

      ArrayList fileList = GetFiles(dirname);
      files = new string[fileList.Count];
      for (int i = 0; i < fileList.Count; i++) 
      {
        RemoteFileEntry entry = (RemoteFileEntry)fileList[i];
        if (full) 
        {
          files[i] = entry.GetLongName();
        } 
        else 
        {
          files[i] = entry.GetFileName();
        }//end else
      }//end for
      return files;
    }//end method Dir

    /// <summary>
    /// List the specified directory - equivalent to: Dir(dirname,false);
    /// </summary>
    public string[] Dir(string dirname) 
    {
      return Dir(dirname, false);
    }//end method Dir

    /// <summary>
    /// Get directory listing for specified directory as a FTPFile array.
    /// </summary>
    public FTPFile[] DirDetails(string dirname) 
    {
      CheckNotConnected(true);
      ArrayList list = GetFiles(dirname);
      FTPFile[] files = new FTPFile[list.Count];
      for (int i = 0; i < list.Count; i++)
      {
        RemoteFileEntry entry = (RemoteFileEntry)list[i];
        RemoteFileInfo attr = entry.GetAttributes();
        DateTime mtime = attr.GetModifiedTime();
        FTPFile file = new FTPFile(-1, entry.GetLongName(), entry.GetFileName(), attr.GetSize(), attr.IsDirectory(), ref mtime);
        file.Owner = attr.GetOwner();
        file.Group = attr.GetGroup();
        file.Path = entry.GetPath();
        file.Permissions = attr.GetPermissionString();
        file.Link = attr.IsLink();
        if (attr.IsLink()) 
        {
          // Link paths are built from dirname as given, for example "docs" + "/" + "ln", and
          // resolved against the working directory. Each link costs one extra ReadLink round trip.
          string path = (dirname.Length > 0?dirname+"/"+entry.GetFileName():entry.GetFileName());
          file.LinkedName = GetSymbolicLinkTarget(path);
        }

        files[i] = file;
      }
      return files;
    }//end method DirDetails       

    /// <summary>
    /// Get directory listing for current directory as a FTPFile array.
    /// </summary>    
    public FTPFile[] DirDetails()
    {
      // An empty name resolves to the working directory.
      return DirDetails("");
    }//end method DirDetails       
    #endregion
    /// <summary>
    /// Get a remote directory listing as a list of file entries, handling wildcards.
    /// </summary>
    /// <param name="dirname"></param>
    /// <returns></returns>
    private ArrayList GetFiles(string dirname) 
    {   
      // This list will be populated with file entry objects            
      ArrayList result = new ArrayList();
      if (HasWildcard(dirname)) {     
        // wildcard: split into the target directory and the file pattern.
        // Intended to support strings like "../foo*", "../foo*/"
        // and "/bar/foo/"
        string filePattern = dirname;
        string targetDir = "";
        int slashPos = -1;
        // Examples: "../foo*" splits into target "../" and pattern "foo*". "foo*" has no slash, so
        // the target stays "" and resolves to the working directory.
        int lastSlashPos = dirname.LastIndexOf('/');
        slashPos = lastSlashPos;
        if (lastSlashPos > 0 && slashPos < dirname.Length) {
          filePattern = dirname.Substring(slashPos+1);
          targetDir = dirname.Substring(0, dirname.Length-filePattern.Length);
        }//end if
               
        // fetch from the target dir
        ArrayList entries = lsDir(targetDir);
        WildcardFilter fileSelector = new WildcardFilter(filePattern);

        // add the filtered files to the result           
        for (int i = 0; i < entries.Count; i++) {
          RemoteFileEntry entry = (RemoteFileEntry) entries[i];
          if (fileSelector.Accept(entry.GetFileName())) {
            result.Add(entry);
          }//end if        
        }//end for
      } else {
        try{          
          // If the name cannot be listed, for example because it is a file, a single stat entry is
          // returned instead. Exceptions from lsDir are swallowed, while those from LStat
          // propagate.
          result = lsDir(dirname);          
        } catch (Exception){
          result.Add(LStat(dirname));
        }//end catch
      }//end else  
      return result;    
    }//end method GetFiles

    /// <summary>
    /// Determines if the specified file (wildcard) text contains wildcard characters. 
    /// </summary>
    /// <param name="file"></param>
    /// <returns></returns>
    private bool HasWildcard(string file) {      
      // A wildcard anywhere in the string counts, including in the directory part.
      for (int i=0; i<WildcardFilter.WILDCARDS.Length; i++) {
        if (file.IndexOf(WildcardFilter.WILDCARDS[i]) >= 0) {
          return true; 
        }//fi
      }//end for   
      return false;          
    }//end method HasWildcards
    
    /// <summary>
    /// Stat a file.  Similar to GetFileAttrs(path) but returns a file entry
    /// </summary>    
    private RemoteFileEntry LStat(string path)  {      
      // Translate path to an absolute one
      string remotePath = ResolveRemotePath(path);      
            
      // The path is canonicalised first, so the returned entry carries the server's absolute path.
      string canonicalPath = sessionChannelInfo.GetCanonicalPath(remotePath);
      RemoteFileInfo attrs = sessionChannelInfo.GetStat(canonicalPath);      
          
      return new RemoteFileEntry(canonicalPath, attrs, sessionChannelInfo);
    }//end method LStat
    
    /// <summary>
    /// List directory specified by path, returning list of file entries
    /// </summary>
    private ArrayList lsDir(string path) {
      
      string remotePath = ResolveRemotePath(path);
      // The canonical path is the one shown in the LIST event and used to open the directory.
      string absDir = sessionChannelInfo.GetCanonicalPath(remotePath);
      
      return lsDir(new RemoteFileEntry(absDir, null, sessionChannelInfo));
    }//end method lsDir
    
    /// <summary>
    /// List directory, using SFTP protocol specified by dirEntry, returning list of file entries
    /// </summary>
    private ArrayList lsDir(RemoteFileEntry dirEntry) {
      
      // invoke commandSentHandler
      if (commandSentHandler != null) 
      {        
        commandSentHandler(this, new FTPMessageEventArgs("LIST " + dirEntry.GetPath()));          
      }//end if      
      
      sessionChannelInfo.OpenDir(dirEntry);

      // list the files into the output list            
      ArrayList list = new ArrayList();
      long lastTransfer = 0;
      long bytesTransferred = 0;      
      int n = 0;
      // ReadDir signals the end with -1. Any other return value is added to the progress counters.
      while ( (n = sessionChannelInfo.ReadDir(dirEntry, list)) != -1) {
        lastTransfer += n;
        bytesTransferred += n;

        // Listing progress is suppressed while abortTransfer is set. The flag is cleared only when
        // a file transfer starts, and the final notification below ignores it.
        if (TransferNotifyListings && bytesTransferredHandler != null && !abortTransfer) {
          // NOTE: lastTransfer could be greater than transferRateNotifyInterval by 1+ chunks
          if ((bytesTransferred) >= transferRateNotifyInterval) {
            // lastTransfer is the running total. bytesTransferred counts only since the last event
            // and is compared with >=, whereas file transfers use >.
            bytesTransferredHandler(this, new BytesTransferredEventArgs(dirEntry.GetPath(), lastTransfer, 0));
            bytesTransferred = 0;
          }//fi
        }//fi
      }//end while
      // The directory handle is closed only after ReadDir has reported the end.
      dirEntry.Close(); 
      
       // fire the last transfer rate indicator
      if (TransferNotifyListings && bytesTransferredHandler != null) {
        bytesTransferredHandler(this, new BytesTransferredEventArgs(dirEntry.GetPath(), lastTransfer, 0));               
      }//end if  
      
      // invoke ReplyReceived
      if (replyReceivedHandler != null) 
      {        
        replyReceivedHandler(this, new FTPMessageEventArgs("OK"));          
      }//end if      
      
      return list;
    }//end method lsDir
    #endregion //Directory Methods
    #region Misc Methods

    /// <summary>
    /// Create the specified directory.  The path may be absolute or relative.
    /// </summary>
    /// <param name="dir">directory to create</param>
    public void MkDir(string dir) {
      
      CheckNotConnected(true);
      
      string remoteDir = ResolveRemotePath(dir);
      
      // invoke commandSentHandler
      if (commandSentHandler != null) {        
        commandSentHandler(this, new FTPMessageEventArgs("MKD " + remoteDir));          
      }//end if      
      
      sessionChannelInfo.MkDir(remoteDir);
      
      // invoke ReplyReceived
      if (replyReceivedHandler != null) {        
        replyReceivedHandler(this, new FTPMessageEventArgs("OK"));          
      }//end if        

      try
      {
        // With the defaults, 0777 ^ 0022 = 0755. A chmod failure is only logged, and the created
        // directory remains.
        ChMod(permissions ^ umask, remoteDir);
      }
      catch (Exception ex)
      {
        LOG.Warn("Could not chmod remote directory (" + ex.Message + ") - skipping");
      }      

    }//end method MkDir
    
    /// <summary>
    /// Get the remote working directory
    /// </summary>
    public string Pwd() {      
      CheckNotConnected(true);
      return workingDirectory;
    }//end method Pwd
    
    /// <summary>
    /// Remove a directory on the server. The directory must be empty to be deleted
    /// </summary>
    /// <param name="path">Path of directory to remove</param>
    public void RmDir(string path) {      
      
      CheckNotConnected(true);
      
      // Translate path to an absolute one
      string remotePath = ResolveRemotePath(path);    
      
      // invoke commandSentHandler
      if (commandSentHandler != null) {        
        commandSentHandler(this, new FTPMessageEventArgs("RMD " + remotePath));          
      }//end if
                  
      // The stat comes first, so a non-directory is refused with an SFTPException before any
      // remove request is sent. The message uses the path as the caller gave it.
      RemoteFileInfo attr = sessionChannelInfo.GetStat(remotePath);
      if (attr.IsDirectory()) {
        sessionChannelInfo.RmDir(remotePath);        
      } else {
        throw new SFTPException(path + " : is not a directory");
      }//end else

      // invoke ReplyReceived
      if (replyReceivedHandler != null) {        
        replyReceivedHandler(this, new FTPMessageEventArgs("OK"));          
      }//end if        
    }//end method RmDir
    #region CRC methods
    /// <summary>
    /// Get the calculated CRC of a local file
    /// </summary>
    /// <param name="path">The full path of the local file</param>
    /// <returns>The CRC value</returns>
    public uint GetLocalCRC(string path)
    {
      EnterpriseDT.Util.CRC32 crcCalc = new EnterpriseDT.Util.CRC32();
      return crcCalc.CalculateCRC(path);
    }

    /// <summary>
    /// Get the calculated CRC of a remote file - not supported
    /// </summary>
    /// <param name="path">The full path of the remote file</param>
    /// <returns>The CRC value</returns>
    public uint GetRemoteCRC(string path)
    {
      throw new System.NotSupportedException("This operation is not currently supported.");
    }
    #endregion //CRC methods
    #region File methods
    /// <summary>
    /// Set the permissions of a remote file
    /// </summary>
    /// <param name="permissions">an integer of the form 0744 etc</param>
    /// <param name="path">path of file on server</param>
    public void ChMod(int permissions, string path) {
         
      CheckNotConnected(true);
      
      LOG.Debug("ChMod(" + System.Convert.ToString(permissions,8) + "," + path + ")");           
      string remotePath = ResolveRemotePath(path);      
      
      // invoke commandSentHandler
      if (commandSentHandler != null) {        
        commandSentHandler(this, new FTPMessageEventArgs(
          "CHMOD " + 
          System.Convert.ToString(permissions,8) +
          " " +
          remotePath));          
      }//end if
      
      LOG.Debug("Chmod(actual=" + remotePath + ")");
      sessionChannelInfo.SetStat(remotePath, permissions);
      
      // invoke ReplyReceived
      if (replyReceivedHandler != null) {        
        replyReceivedHandler(this, new FTPMessageEventArgs("OK"));          
      }//end if      

    }//method ChMod

    /// <summary>
    /// Delete a file on the server
    /// </summary>
    /// <param name="path">path of file to delete, relative to the current remote directory or absolute</param>
    public void Delete(string path) {
      CheckNotConnected(true); 
      
      string remotePath = ResolveRemotePath(path);
      // invoke commandSentHandler
      if (commandSentHandler != null) {        
        commandSentHandler(this, new FTPMessageEventArgs("DELE " + remotePath));          
      }//end if
      
      // The stat comes first so that a directory is refused before a delete request is sent.
      RemoteFileInfo attr = sessionChannelInfo.GetStat(remotePath);
      if (attr.IsDirectory()) {
        throw new SFTPException("Can't delete a directory using Delete()");
      }//fi
      // Looks OK
      sessionChannelInfo.DeleteFile(remotePath);
      
      // invoke ReplyReceived
      if (replyReceivedHandler != null) {        
        replyReceivedHandler(this, new FTPMessageEventArgs("OK"));          
      }//end if        
    }//method Delete
    
    /// <summary>
    /// Returns the real path of a file - useful for resolving symbolic links .. etc
    /// </summary>
    /// <param name="path">Path of file on server</param>
    /// <returns>Absolute path</returns>
    internal string GetRealPath(string path) {
      CheckNotConnected(true);      
      // The path is passed without ResolveRemotePath, so a relative path is interpreted by the
      // server, not against workingDirectory.
      return sessionChannelInfo.ResolveRealPath(path); 
    }//method GetRealPath

    /// <summary>
    /// Get last modified time of a remote file
    /// </summary>
    /// <param name="path">Path of file on server</param>    
    public DateTime ModTime(string path) {
      CheckNotConnected(true);
      LOG.Debug("ModTime('" + path + "')");
      
      string remotePath = ResolveRemotePath(path);
      
      // invoke commandSentHandler
      if (commandSentHandler != null) {        
        commandSentHandler(this, new FTPMessageEventArgs("MDTM " + remotePath));          
      }//end if             
      
      RemoteFileInfo attr = sessionChannelInfo.GetStat(remotePath);
      
      // invoke ReplyReceived
      if (replyReceivedHandler != null) {        
        replyReceivedHandler(this, new FTPMessageEventArgs("OK"));          
      }//end if        
      
      // GetMtime is in seconds after RemoteFileInfo.UnixEpoch. For example, 86400 gives one day
      // after it, before conversion to local time.
      DateTime date = RemoteFileInfo.UnixEpoch.AddSeconds(attr.GetMtime());

      // convert date to local time
      return TimeZone.CurrentTimeZone.ToLocalTime(date);
    }//end method ModTime       

    /// <summary>
    /// Sets the last modified time of a remote file
    /// </summary>
    /// <param name="path">Path of file on server</param>
    /// <param name="modTime">New modification time for the file</param>
    public void SetModTime(string path, DateTime modTime) {
      CheckNotConnected(true);
      LOG.Debug("SetModTime('" + path + "')");
      
      string remotePath = ResolveRemotePath(path);
      // The current attributes are read first so that the file's existing mode can be sent back
      // with the new time.
      RemoteFileInfo attr = sessionChannelInfo.GetStat(remotePath);
            
      // invoke commandSentHandler
      if (commandSentHandler != null) {        
        commandSentHandler(this, new FTPMessageEventArgs("MDTM " + remotePath));          
      }//end if             
      
      // convert date to GMT time
      DateTime gmtModTime = TimeZone.CurrentTimeZone.ToUniversalTime(modTime);            
      // Only mtime and mode are set on newAttr. The seconds are cast to int, so the offset from
      // UnixEpoch must fit in an Int32.
      RemoteFileInfo newAttr = new RemoteFileInfo();

      // set time
      newAttr.SetMtime((int) (gmtModTime - RemoteFileInfo.UnixEpoch).TotalSeconds);
      
      // keep the existing mode
      newAttr.SetMode(attr.GetMode());
      
      // apply to server
      sessionChannelInfo.SetFileAttrs(remotePath, newAttr);

      // invoke ReplyReceived
      if (replyReceivedHandler != null) {        
        replyReceivedHandler(this, new FTPMessageEventArgs("OK"));          
      }//end if              
    }//end method SetModTime

    /// <summary>
    /// Rename a file or directory.
    /// </summary>
    /// <param name="from">old name of file on server</param>
    /// <param name="to">new name of file on server</param>
    public void Rename(string from, string to) {              
      
      CheckNotConnected(true);
      LOG.Debug("Rename('" + from + "'=>'" + to + "')");
      
      string fromPath = ResolveRemotePath(from);
      string toPath = ResolveRemotePath(to);
      
      // invoke commandSentHandler
      if (commandSentHandler != null) {        
        commandSentHandler(this, new FTPMessageEventArgs("REN " + fromPath + " " + toPath));          
      }//end if     
             
      sessionChannelInfo.Rename(fromPath, toPath);
      
      // invoke ReplyReceived
      if (replyReceivedHandler != null) 
      {        
        replyReceivedHandler(this, new FTPMessageEventArgs("OK"));          
      }//end if              
    }//end method Rename

#endregion //File methods   
#region Existence and size methods

    /// <summary>
    /// Check whether or not a file/folder exists
    /// </summary>
    /// <param name="path">Name on server</param>
    public bool Exists(string path) {      
      try {
        
        CheckNotConnected(true);
        LOG.Debug("Exists('" + path + "')");
        
        string remotePath = ResolveRemotePath(path);
        
        // invoke commandSentHandler
        if (commandSentHandler != null) {        
          commandSentHandler(this, new FTPMessageEventArgs("ATTR " + remotePath));          
        }//end if
        
        sessionChannelInfo.GetStat(remotePath);
        
        // invoke ReplyReceived
        if (replyReceivedHandler != null) 
        {        
          replyReceivedHandler(this, new FTPMessageEventArgs("OK"));          
        }//end if                        
        return true;
      } catch (FileTransferException ex) {
        // SSH_FX_NO_SUCH_FILE means the path is missing, which is a normal false result with an OK
        // reply. Any other code is reported as ERROR and rethrown.
        if (ex.ReplyCode == SSH_FX_NO_SUCH_FILE) {

          // invoke ReplyReceived
          if (replyReceivedHandler != null) 
          {        
            replyReceivedHandler(this, new FTPMessageEventArgs("OK"));          
          }//end if                
          return false;
        }//end if

        // invoke ReplyReceived
        if (replyReceivedHandler != null) 
        {        
          replyReceivedHandler(this, new FTPMessageEventArgs("ERROR - " + ex.Message));          
        }//end if                
        throw;
      }//end catch
    }//end method Exists

    /// <summary>
    /// Get the size of a remote file
    /// </summary>
    /// <param name="path">the file name</param>
    /// <returns>the file's size in bytes</returns>    
    public long Size(string path) {
      CheckNotConnected(true);
      LOG.Debug("Size('" + path + "')");
      
      string remotePath = ResolveRemotePath(path);
      
      // invoke commandSentHandler
      if (commandSentHandler != null) {        
        commandSentHandler(this, new FTPMessageEventArgs("ATTR " + remotePath));          
      }//end if
      
      try {
        
        RemoteFileInfo attr = sessionChannelInfo.GetStat(remotePath);

        // invoke ReplyReceived
        if (replyReceivedHandler != null) 
        {        
          replyReceivedHandler(this, new FTPMessageEventArgs("OK"));          
        }//end if        
        return attr.GetSize();
      } catch (Exception ex) {
        
        // invoke ReplyReceived
        if (replyReceivedHandler != null) 
        {        
          replyReceivedHandler(this, new FTPMessageEventArgs("ERROR - " + ex.Message));          
        }//end if                
        throw ex;
      }//end catch
    }//end method Size
    #endregion //Existence and size methods
    #region Transfer Control Methods
        
    /// <summary>
    /// Turn off resuming of interrupted downloads/uploads.
    /// </summary>
    /// <seealso cref="Resume"/>
    public void CancelResume() {
      resumeSet = false;
    }//end method CancelResume
    
    /// <summary>
    /// Cancel the current upload/download (i.e. transfer) operation
    /// </summary>           
    public void CancelTransfer() {
      // The flag is checked once per chunk by the transfer loops, so the cancel takes effect at
      // the next read.
      abortTransfer = true;
    }//end method CancelTransfer
    
    /// <summary>
    /// Causes the client to resume failed downloads/uploads for supported servers
    /// must be called before upload/download.
    /// NOTE: To turn off resuming, call CancelResume().
    /// </summary>
    /// <remarks>Default is FALSE.  This method sets the ResumeSet flag to TRUE.
    /// <see cref="CancelResume"/></remarks>    
    public void Resume() {
      // ASCII conversion changes byte counts (CR LF to LF drops one byte per line), so sizes on
      // the two sides would not mark the same point. The check runs only here, and the flag stays
      // set until CancelResume.
      if (transferType.Equals(FTPTransferType.ASCII)) {
        throw new SFTPException("Resume only supported for BINARY transfers");
      }//fi
      resumeSet = true;
    }//end method Resume

#endregion //Transfer Control Methods      
    #endregion //Misc Methods
#region FTP Wrapper Methods    
    /// <summary>
    /// Sets the number of file transfers before sleeping
    /// </summary>    
    public int CountBeforeSleep {
      get {
        return wrapper.CountBeforeSleep;
      }//end get
      set {        
        wrapper.CountBeforeSleep = value;
      }//end set
    }//end property CountBeforeSleep

    /// <summary>
    /// Sets whether or not interval based sleeping is used during 
    /// mput, mget or mdelete operations.
    /// </summary>    
    public bool SleepEnabled {
      get {
        return wrapper.SleepEnabled;
      }//end get
      set {        
        wrapper.SleepEnabled = value;
      }//end set
    }//end property SleepEnabled

    /// <summary>
    /// Sets the sleep time during batch transfers.
    /// Can be used to avoid overloading the server
    /// </summary>    
    public int SleepTime {
      get {
        return wrapper.SleepTime;
      }//end get
      set {        
        wrapper.SleepTime = value;
      }//end set
    }//end property SleepTime

    bool transferMode = true;
    /// <summary>
    /// Sets whether or not the transfer mode is detected during
    /// multiple file transfers.
    /// </summary>    
    public bool DetectTransferMode {
      get {
        return transferMode;
      }//end get
      set {        
        transferMode = value;
      }//end set
    }//end property DetectTransferMode
    #region Multiple Delete Methods
    /// <summary>
    /// Delete all files from the current remote directory matching a particular wildcard 
    /// pattern, e.g "*.gif"
    /// </summary>
    /// <param name="wildcard">wildcard pattern to match e.g. "*.gif" - removes gif's only</param>
    public void MultipleDelete(string wildcard) {
      wrapper.DeleteFilesCurrentDir(wildcard);
    }//end method MultipleDelete

    /// <summary>
    /// Delete all files from the current remote directory matching a filter
    /// </summary>
    /// <param name="filter">FileFilter matching filenames to delete</param>
    public void MultipleDelete(FileFilter filter) {
      wrapper.DeleteFilesCurrentDir(filter);
    }//end method MultipleDelete

    /// <summary>
    /// Delete all files from the specified remote directory matching a particular wildcard 
    /// pattern (or recurse matching subdirectories), e.g. "remotedir","*.gif", true
    /// </summary>
    /// <param name="remoteDir">remote directory</param>
    /// <param name="wildcard">wildcard matching filenames to delete</param>
    /// <param name="recurse">recurse into subdirectories to apply matching</param>    
    public void MultipleDelete(string remoteDir, string wildcard, bool recurse) {
      wrapper.DeleteFiles(remoteDir, wildcard, recurse);
    }//end method MultipleDelete

    /// <summary>
    /// Delete all files from the specified remote directory matching a filter
    /// (or recurse matching subdirectories)
    /// </summary>
    /// <param name="remoteDir">remote directory</param>
    /// <param name="filter">FileFilter matching filenames to delete</param>
    /// <param name="recurse">recurse into subdirectories to apply matching</param>    
    public void MultipleDelete(string remoteDir, FileFilter filter, bool recurse) {
      wrapper.DeleteFiles(remoteDir, filter, recurse);
    }//end method MultipleDelete

    /// <summary>
    /// Delete the specified remote directory
    /// </summary>
    /// <param name="remoteDir">remote directory</param>
    public void MultipleDeleteDirectories(string remoteDir) {
      wrapper.Delete(remoteDir);
    }//end method MultipleDeleteDirectories    
    #endregion //Multiple Delete Methods
    #region Multiple Put Methods

    /// <summary>
    /// Upload all files from the specified local directory into the remote directory, matching
    /// a particular wildcard pattern, e.g "c:\*.gif".
    /// </summary>
    /// <param name="localDir">local working directory</param>
    /// <param name="wildcard">wildcard matching filenames to upload</param>
    public void MultiplePut(string localDir, string wildcard) {
      wrapper.PutFilesIntoCurrentDir(localDir, wildcard, transferMode);
    }//end method MultiplePut

    /// <summary>
    /// Upload all files from the specified local directory into the remote directory, matching
    /// a filter.
    /// </summary>
    /// <param name="localDir">local working directory</param>
    /// <param name="filter">FileFilter matching filenames to upload</param>
    public void MultiplePut(string localDir, FileFilter filter) {
      wrapper.PutFilesIntoCurrentDir(localDir, filter, transferMode);
    }//end method MultiplePut

    /// <summary>
    /// Upload all files from the specified local directory into the specified remote directory 
    /// (or recurse matching subdirectories), matching a particular wildcard pattern, 
    /// e.g "localdir","remotedir","*.gif",true
    /// </summary>
    /// <param name="localDir">local directory</param>
    /// <param name="remoteDir">remote directory to put files into</param>
    /// <param name="wildcard">wildcard filename filer</param>
    /// <param name="recurse">recurse into local subdirectories to put</param>
    public void MultiplePut(string localDir, string remoteDir, string wildcard, bool recurse) {
      wrapper.Put(localDir, remoteDir, wildcard, transferMode, recurse);
    }//end method MultiplePut

    /// <summary>
    /// Upload all files from the specified local directory into the specified remote directory 
    /// (or recurse matching subdirectories), matching a filter
    /// </summary>
    /// <param name="localDir">local directory</param>
    /// <param name="remoteDir">remote directory to put files into</param>
    /// <param name="filter">FileFilter matching filenames to apply the operation to</param>
    /// <param name="recurse">recurse into subdirectories to apply operation to</param>
    public void MultiplePut(string localDir, string remoteDir, FileFilter filter, bool recurse) {
      wrapper.Put(localDir, remoteDir, filter, transferMode, recurse);
    }//end method MultiplePut    
    #endregion //Multiple Put Methods
    #region Multiple Get Methods
    /// <summary>
    /// Download all files from the current remote directory into the specified local directory, matching
    /// a particular wildcard pattern, e.g "*.gif".
    /// </summary>
    /// <param name="localDir">local working directory</param>
    /// <param name="wildcard">wildcard matching files to download e.g. "*.gif"</param>
    public void MultipleGet(string localDir, string wildcard) {
      wrapper.GetFilesFromCurrentDir(localDir, wildcard, transferMode);
    }//end method MultipleGet

    /// <summary>
    /// Download all files from the current remote directory into the specified local directory, matching
    /// a filter.
    /// </summary>
    /// <param name="localDir">local working directory</param>
    /// <param name="filter">FileFilter matching filenames to download</param>
    public void MultipleGet(string localDir, FileFilter filter) {
      wrapper.GetFilesFromCurrentDir(localDir, filter, transferMode);
    }//end method MultipleGet    

    /// <summary>
    /// Download all files from the specified remote directory into the specified local directory
    /// (or recurse matching subdirectories), matching a particular wildcard pattern, 
    /// e.g "localdir","remotedir","*.gif",true
    /// </summary>
    /// <param name="localDir">local directory</param>
    /// <param name="remoteDir">remote directory where files to download reside</param>
    /// <param name="wildcard">wildcard matching filenames to download</param>
    /// <param name="recurse">recurse into subdirectories to apply matching</param>
    public void MultipleGet(string localDir, string remoteDir, string wildcard, bool recurse) {
      wrapper.Get(localDir, remoteDir, wildcard, transferMode, recurse);
    }//end method MultipleGet

    /// <summary>
    /// Download all files from the specified remote directory into the specified local directory
    /// (or recurse matching subdirectories), matching a filter
    /// </summary>
    /// <param name="localDir">local directory</param>
    /// <param name="remoteDir">remote directory where files to download reside</param>
    /// <param name="filter">FileFilter matching filenames to download</param>
    /// <param name="recurse">recurse into subdirectories to apply operation to</param>
    public void MultipleGet(string localDir, string remoteDir, FileFilter filter, bool recurse) {
      wrapper.Get(localDir, remoteDir, filter, transferMode, recurse);
    }//end method MultipleGet    
    #endregion // Multiple Get Methods    
    #endregion //FTP Wrapper Methods


    #region Private Methods

    /// <summary>
    /// error=false means the call must happen while disconnected, which is the case for the
    /// configuration setters. error=true means an open SFTP channel is required.
    /// </summary>
    private void CheckNotConnected(bool error) {
      if (!error) {
        if (IsConnected) {
          throw new SFTPException("The SFTP client has already been connected to the server.  The requested action must be performed before a connection is established.");                    
        }//fi
      } else {
        if (!IsConnected) {
          throw new SFTPException("The SFTP client has not yet connected to the server.  The requested action cannot be performed until after a connection has been established.");                    
        }//fi
      }//else
    }//end method CheckNotConnected
        
    /// <summary>
    /// Copy the input stream to the output stream, converting each occurrence of
    /// serverLineSeparator into localLineSeparator
    /// </summary>
    /// <param name="istream">Input stream</param>
    /// <param name="ostream">Output stream</param>
    /// <param name="serverLineSeparator">Line separator to be replaced</param> 
    /// <param name="localLineSeparator">Line separator to write instead</param>
    /// <param name="tDir"></param>
    private long ReadWriteASCII(Stream istream, Stream ostream, byte[] serverLineSeparator, byte[] localLineSeparator, TransferDirection tDir, string resource) {
      
      // totalTransferred counts bytes written after conversion, not bytes read. For example, CR LF
      // to LF turns "a\r\nb" (4 bytes) into 3.
      long totalTransferred = 0;
      long fileOffset = 0;
      byte[] ibuf = new byte[chunkSize];            
      
      byte[] readMatchBytes = new byte[serverLineSeparator.Length]; 
      int readMatchCount = 0;

      // MemoryStream - used to hold block of data then convert to bytes which are
      // written to the output stream
      MemoryStream mStream = new MemoryStream(chunkSize * 2);                
      
      // if was previously cancelled, clear that flag
      if (abortTransfer)
        abortTransfer = false;
      // reset the bandwidth throttle
      if (bandwidthThrottler != null)
        bandwidthThrottler.Reset();   
             
      // readMatchCount carries across reads, so a separator split between chunks is still
      // recognised. A chunk ending in CR followed by one starting with LF completes a CR LF match.
      for (int n; (n = istream.Read(ibuf, 0, ibuf.Length)) > 0; ) {
        
        // if transfer has been cancelled
        if (abortTransfer) {          
          // This runs after a read but before that chunk is written, so the chunk just read is
          // dropped.
          LOG.Info("Transfer has been cancelled by client request");  
          if (transferCancelledHandler != null) {
            transferCancelledHandler(this, new TransferEventArgs(tDir.Equals(TransferDirection.UPLOAD) ? istream : ostream, resource, tDir, transferType));
          }//end if
          throw new FTPTransferCancelledException("Transfer cancelled.");
        }//end if
        
        // The buffer is reused for every chunk. Twice chunkSize covers a one-byte separator
        // becoming two bytes on every input byte, and the MemoryStream grows if more is needed.
        mStream.Seek(0, SeekOrigin.Begin);
        mStream.SetLength(0);
        
        // A byte that breaks a partial match first flushes the held bytes unchanged and is then
        // written itself.
        for (int i = 0; i < n; i++) {          
          if (ibuf[i] == serverLineSeparator[readMatchCount]) {
            // record the match
            readMatchBytes[readMatchCount] = ibuf[i];
            readMatchCount++;
            
            // all bytes matched?
            if (readMatchCount == serverLineSeparator.Length) {
              // write the local line separator
              mStream.Write(localLineSeparator, 0, localLineSeparator.Length);                    
              totalTransferred += localLineSeparator.Length;              
              readMatchCount = 0;
            }//end if
          } else {
            if (readMatchCount > 0) {              
              // write the matched bytes to the output stream 
              mStream.Write(readMatchBytes, 0, readMatchCount);                    
              totalTransferred += readMatchCount;              
            }//end if
            
            // write the char to the output stream
            mStream.WriteByte(ibuf[i]);                          
            totalTransferred++;
            readMatchCount = 0;
          }//end else
        }//end for
        
        // convert the stream to a byte[]
        byte[] trueBytes = mStream.ToArray();
        
        // write the byte array out                
        ostream.Write(trueBytes, 0, trueBytes.Length);       
        fileOffset += trueBytes.Length;
        
        // apply the throttle
        if (bandwidthThrottler != null) {
          // The throttle receives the running total since Reset, not the size of this chunk.
          bandwidthThrottler.ThrottleTransfer(totalTransferred);
        }//fi
        
        // Burst rate transfer information at defined intervals...        
        if (bytesTransferredHandler != null)
        {          
          // fileOffset holds the bytes written since the last event. With the 4096 default and
          // 65535-byte reads, almost every chunk fires an event.
          if (fileOffset > transferRateNotifyInterval) {
            // NOTE: fileOffset can actually be larger than transferRateNotifyInterval because
            // of the buffer size (n read is typically up to chunkSize bytes)
            
            fileOffset = 0;
            // Send progress notification to the client - how many bytes have been transferred
            bytesTransferredHandler(this, new BytesTransferredEventArgs(resource, totalTransferred, 0));                            
          }//end if
        }//end if         
      }//end for
      
      // left-over match bytes from last series of reads
      if (readMatchCount > 0) {
        // write the matched bytes to the output stream 
        ostream.Write(readMatchBytes, 0, readMatchCount);                    
        totalTransferred += readMatchCount;              
      }//end if        
      return totalTransferred;
    }//end method ReadWriteASCII

    /// <summary>
    /// Copy the input stream to the output stream - 
    /// this WILL NOT handle line separator conversion.
    /// </summary>
    /// <param name="istream">Input stream</param>
    /// <param name="ostream">Output stream</param>    
    /// <param name="tDir">transfer direction</param>
    private long ReadWriteBinary(Stream istream, Stream ostream, TransferDirection tDir, string resource, long fileOffset) {
      
      // This counts only bytes moved in this call. A resumed prefix is reported separately through
      // fileOffset.
      long totalTransferred = 0;
      byte[] ibuf = new byte[chunkSize];
      long bytesSinceNotify = 0;      
      
      // clear any previous cancellation
      abortTransfer = false;

      // reset the bandwidth throttle
      if (bandwidthThrottler != null)
        bandwidthThrottler.Reset();
      
      // abortTransfer was cleared just above, so a CancelTransfer issued before this transfer
      // started is discarded.
      for (int n = 0; (n = istream.Read(ibuf, 0, ibuf.Length)) > 0; ) {        
        
        // If transfer has been cancelled, send notification and throw exception..
        if (abortTransfer) {  
          LOG.Info("Transfer has been cancelled by client request");
          if (transferCancelledHandler != null) {
            transferCancelledHandler(this, new TransferEventArgs(tDir.Equals(TransferDirection.UPLOAD) ? istream : ostream, resource, tDir, transferType));
          }//end if
          throw new FTPTransferCancelledException("Transfer cancelled.");
        }//fi

        // Only n bytes are written, because the last read is usually shorter than the buffer.
        ostream.Write(ibuf, 0, n);   
        totalTransferred += n;
        bytesSinceNotify += n;    
               
        // apply the throttle
        if (bandwidthThrottler != null) {
          bandwidthThrottler.ThrottleTransfer(totalTransferred);
        }//fi
        
        // Burst rate transfer information at defined intervals...        
        if (bytesTransferredHandler != null)
        {          
          // The comparison is strict, so an event needs more than the interval since the last one.
          if (bytesSinceNotify > transferRateNotifyInterval) {
            // NOTE: bytesSinceNotify can actually be larger than transferRateNotifyInterval because
            // of the buffer size (n read is typically up to chunkSize bytes)            
            bytesSinceNotify = 0;

            // Send progress notification to the client - how many bytes have been transferred
            bytesTransferredHandler(this, new BytesTransferredEventArgs(resource, totalTransferred, fileOffset));                            
          }
        }
      }//end for
      return totalTransferred;    
    }//end method ReadWriteBinary            
    
    #region SSH protocol specific private methods (basic and extended)        
    /// <summary>
    /// Determine the the target of a Symbolic Link (i.e. non portable extension of SFTP standard).
    /// </summary>    
    /// <param name="link">filename of link on server</param>    
    public string GetSymbolicLinkTarget(string link) 
    {
      LOG.Debug("Getting link target for '" + link + "'");      
      string remotePath = ResolveRemotePath(link);            
      LOG.Debug("Resolved link: " + remotePath);
      string target = sessionChannelInfo.ReadLink(remotePath);
      LOG.Debug("Link target: " + target);
      return target;            
    }//method GetSymbolicLinkTarget
    
    /// <summary>
    /// Get remote file attributes
    /// </summary>
    /// <param name="fullPath">full path of file on server</param>        
    private RemoteFileInfo GetFileAttrs(string fullPath) 
    {
      CheckNotConnected(true);
      string remotePath = ResolveRemotePath(fullPath);            
    
      return sessionChannelInfo.GetStat(remotePath);
    }//end method GetFileAttrs

#endregion //SSH protocol specific methods (basic and extended)    
#region Private Helper Methods

    /// <summary>
    /// Convert the relative filename to an absolute one by catenating 
    /// it with the remote working directory.
    /// </summary>
    /// <param name="file">absolute or relative file name</param>
    /// <returns>absolute file name.</returns>
    private string ResolveRemotePath(string file) {
      
      LOG.Debug("ResolveRemotePath('" + file+  "')");
      string resolvedFile = file;
      
      // a relative filename was specified
      if (!file.StartsWith("/")) {
        // A relative name is joined to the working directory. For example, "/home/u" and "a.txt"
        // give "/home/u/a.txt", and a root of "/" avoids "//". ".." segments are left for the
        // server.
        resolvedFile = workingDirectory + (workingDirectory.EndsWith("/")?"":"/") + file;
      }//end if
            
      // strip a trailing "/." or "/"            
      if (resolvedFile.EndsWith("/.")) {
        // "/." becomes "/", and "/home/u/." becomes "/home/u".
        if (resolvedFile.Equals("/.")) {
          resolvedFile = "/";
        } else {
          resolvedFile = resolvedFile.Substring(0, resolvedFile.Length - 2);
        }//end if
      } else if (resolvedFile.EndsWith("/") && resolvedFile.Length > 1) {
        // "/home/u/" becomes "/home/u", while "/" alone is kept.
        resolvedFile = resolvedFile.Substring(0, resolvedFile.Length - 1);
      }//end elseif      
            
      LOG.Debug("Resolved to '" + resolvedFile +  "'");
      return resolvedFile;
    }//end method ResolveRemotePath
       
    /// <summary>
    /// Check to see if the channel open has timed out - throw exception if we have exceeded the
    /// timeout
    /// </summary>
    /// <param name="before"></param>
    /// <param name="message"></param>
    private void CheckChannelOpenTimeout(DateTime before, string message) {
      // A zero or negative timeoutMs means the wait never times out.
      if ( (DateTime.Now - before).TotalMilliseconds > timeoutMs && timeoutMs > 0) {      
        LOG.Error(message);
        throw new SFTPException(message);
      }//fi
    }//end method CheckChannelOpenTimeout

    /// <summary>
    /// Convert an integer permissions into an octal string form
    /// </summary>
    /// <param name="permissions"></param>
    /// <returns></returns>
    private string ToOctalString(int permissions) {
      // 493 gives "755", which is padded to "0755". Results longer than four digits are not cut.
      string res = System.Convert.ToString(permissions, 8);      
      StringBuilder sb = new StringBuilder();
      for (int i = res.Length; i < 4; i++) {
        sb.Append("0");
      }//end for
      sb.Append(res);
      return sb.ToString();            
    }//end method ToOctalString

    /// <summary>
    /// Validate the supplied server host key according to the server validation type.
    ///  <param name="hostkey">host key supplied from remote host that is being checked</param>
    /// </summary>
    internal bool VerifyHostKey(ServerHostKeyInfo hostkey) {
      PublicKey pk = hostkey.GetPublicKey();
      string keyAlg = KeyAlgorithmNames.ToName(pk.Algorithm);
      switch (serverValidation) {
        // No check is made, and any key is accepted.
        case SecureFTPServerValidationType.None:
          return true;
        case SecureFTPServerValidationType.Automatic:          
          // must match against the same host name and be of the same type
          return IsValidKey(pk, keyAlg);                                                      
        case SecureFTPServerValidationType.AutomaticNoNameCheck:          
          LOG.Debug("HostKeyChecker checking for " + keyAlg + " public key matching supplied public key");
          // Any stored key of the same algorithm is accepted, whatever host it was stored for.
          foreach (PublicKey spKey in knownHosts.GetHostKeys(keyAlg)) {
            if (spKey.Equals(pk)) {
              return true;
            }//fi
          }//end foreach
          LOG.Error("No stored public key matches supplied public key");
          return false;
        case SecureFTPServerValidationType.Callback:          
          LOG.Debug("HostKeyChecker checking public key via callback");
          // invoke the ValidatingServer event - if it was registered - the 
          // handlers decide whether or not the key is valid.          
          if (validateServerHandler != null) {
            ServerValidationEventArgs args = new ServerValidationEventArgs();
            args.SSHPublicKey = pk; 
            // If the key has been previously stored, it is marked valid
            // before the callback is invoked
            if (knownHosts.IsKeyLoaded(hostIP, pk) || knownHosts.IsKeyLoaded(remoteHost, pk)) {
              args.IsValid = true;
            }//fi
            validateServerHandler(this, args);
            return args.IsValid;
          } else {
            LOG.Error("ValidatingServer event must be set for SecureFTPServerValidationType.Callback");
            return false;
          }//end else
        default:
          LOG.Error("Invalid server validation type: " + serverValidation);
          return false;
      }//end switch
    }//end method VerifyHostKey
    
        /// <summary>
    /// Check stored public key to see that it matches
    /// what the host is returning
    /// </summary>
    /// <param name="pk"></param>
    /// <param name="keyAlg"></param>
    private bool IsValidKey(PublicKey pk, string keyAlg) {
      LOG.Debug("HostKeyChecker checking for " + keyAlg + " public key of '" + remoteHost + "'");
      // The host name is looked up first, then hostIP. Only keys of the offered algorithm are
      // compared.
      PublicKey spk = knownHosts.GetHostKey(remoteHost, keyAlg);
      if (spk == null) {
        spk = knownHosts.GetHostKey(hostIP, keyAlg);              
      }//end if
        
      if (spk == null) {
        LOG.Error("No " + keyAlg + " public key found for host '" + remoteHost + "'");
        return false;
      } else if (!spk.Equals(pk)) {      
        LOG.Error("Stored public key for host '" + remoteHost + "' does not match supplied key");
        return false;
      }//end if
      return true;
    }//end method IsValidKey

#endregion //Private Helper Methods

    #endregion //Private Methods

    #region Private Members
    
    // Actual working directory on server
    private string workingDirectory;    
    
    // The socket address of the remote host
    private string hostIP;
    /// <summary>
    /// Assignable flag indicating whether or not an existing ASCII/BINARY
    /// transfer should be aborted.
    /// </summary>
    private bool abortTransfer = false;
    
    /// <summary>
    /// The file offset for resumed downloads
    /// </summary>
    long resumePoint = 0;      
    private bool resumeSet = false;

    /// <summary>
    /// Handler that is notified when we need to validate a remote server.
    /// </summary> 
    ServerValidationHandler validateServerHandler;

    /// <summary>
    /// Handler for multiple file operations
    /// </summary>
    MultipleFileHandler wrapper;
      
    #endregion //Private Members       
    #region SSH protocol members    
        
    // default SSH port
    internal static int defaultPort = 22;
    internal string remoteHost; 
    
    /// <summary>
    /// Configuration of secure shell protocol
    /// </summary>
    SshAuthConfig proto;
    
    /// <summary>
    /// The SSH session
    /// </summary>
    SshSession connInfo;
    
    /// <summary>
    /// The SFTP channel through which the secure FTP service is accessed
    /// </summary>    
    SftpChannel sessionChannelInfo;

    /// <summary>
    /// Store of messages received from the server
    /// </summary>
    MessageStore messageStore;

    /// <summary>
    /// The authentication handler
    /// </summary>
    KeyboardAuthHandler authenticator;

    /// <summary>
    /// Handler that notifies transfer start, end, cancel
    /// </summary>
    TransferHandler transferStartedHandler;    
    TransferHandler transferCompleteHandler;
    TransferHandler transferCancelledHandler;
    
    /// <summary>
    /// Notifies clients about progress of bytes transferred
    /// </summary>
    BytesTransferredHandler bytesTransferredHandler;
    
    /// <summary>
    /// Delegate for SFTP layer used to wire to 
    /// client message handlers
    /// </summary>
    FTPMessageHandler commandSentHandler;
    FTPMessageHandler replyReceivedHandler;
    #endregion //SSH protocol members
  }//end class SSHFTPClient
}//end namespace
