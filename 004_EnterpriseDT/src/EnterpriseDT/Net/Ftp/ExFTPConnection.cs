using System;
using System.Xml.Serialization;
using System.IO;
using System.Net;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Schema;
using EnterpriseDT.Util;
using EnterpriseDT.Util.Socks;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.Proxy;
using EnterpriseDT.Net.Ftp.Http;
using System.Globalization;
using System.Collections.Generic;
using ConnectionManagement;
using FtpTaskProcessing;
using PoolLeasing;
using App.Ftp.Events;
using FtpSynchronization;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// Extends <see cref="FTPConnection"/> to add extra features, such as increased
	/// support for firewalls and transferring non-standard file
	/// types. <code>ExFTPConnection</code>
	/// is the recommended class
	/// for use with the norremexFTPnet/PRO library.
	/// </summary>
	[Serializable]
    public partial class ExFTPConnection : FTPConnection, ICloneable, IXmlSerializable, ISerializable
    {
        #region Instance fields
        private System.ComponentModel.Container components = null;
        private Logger log;

        /// <summary>
        /// The pool of connections for concurrent transfers. It is passed to both the settings
        /// object and the task processor, so they act on the same pool.
        /// </summary>
        private ConnectionPool pool;
        private ConcurrentTransferSettings poolSettings;
        private FtpTaskProcessor taskProcessor;             // the asynchronous task processor - one for all pool connections and this one
        private FTPTask currentTask;        // task currently being processed
        private object currentTaskLock;     // locks currentTask member
        private static int taskCounter = 1; // handed out to each async task
        private static object taskCounterLock = new object();   // locks taskCounter

        /// <summary>
        /// HTTP client handling HTTP connections.
        /// </summary>
        protected HttpClient httpClient;

        private ConnRecursiveOperations rops;  // does the (recursive) work for upload,
          // download, delete

        bool detectTransferMode = true;

        /// <summary>
        /// A static list of the property names that are saved and loaded as plain element text; it
        /// is filled in the static constructor.
        /// </summary>
        private static ArrayList simpleXmlProperties;
        private bool keepConnectionAliveIdle = true;
        private bool keepConnectionAliveTransfer = false;
        /// <summary>
        /// The period in seconds, used by the idle keep-alive thread and copied into the client's
        /// wakeup interval by KeepAliveTransfer.
        /// </summary>
        private int keepAliveTime = 30;
        private Thread keepAliveThread;
        private bool keepAliveRunning;
        private static int keepAliveThreadCount = 0;
        private static Object keepAliveThreadCountMutex = new Object();

        /// <summary>
        /// This stays at MinValue until the keep-alive thread starts and resets it; after that,
        /// every server reply updates it.
        /// </summary>
        private DateTime lastReplyTime = DateTime.MinValue;
        /// <summary>
        /// Set while ParseXml applies values, so their setters raise no PropertyChanged events.
        /// </summary>
        protected bool loadingProperties;

        private FtpSynchronizer synchronizer;
        private FTPSyncRules defaultSyncRules = new FTPSyncRules();

        /// <summary>
        /// The number of retries after the first attempt, so 3 allows four attempts in total.
        /// </summary>
        private int retryCount = 3;
        /// <summary>
        /// Milliseconds slept before each retry.
        /// </summary>
        private int retryDelay = 5000;
        private bool integrityCheckTransfers;
        private bool forceConnectModeExtensions;
        protected bool compressionPreferred_;
        /// <summary>
        /// Cleared once the server cannot supply a CRC; set again at each login.
        /// </summary>
        private bool crcSupported = true;

        /// <summary>
        /// CacheListings keeps these in step: dirCache exists while isDirCached is true and is
        /// dropped when it becomes false.
        /// </summary>
        private bool isDirCached;
        private DirectoryCache dirCache;
        #endregion

        #region Events

        /// <summary>
        /// These delegates back the public events below, in the same order as the events are
        /// declared.
        /// </summary>
        private FTPErrorEventHandler abg;
        private FTPSyncEventHandler abh;
        private FTPSyncEventHandler abi;
        private FTPSyncFileEventHandler abj;
        private FTPLoadSaveEventHandler abk;
        private FTPLoadSaveEventHandler abl;
        private FTPLoadSaveEventHandler abm;
        private FTPTaskEventHandler abn;
        private FTPTaskEventHandler abo;
        private FTPTaskEventHandler abp;
        private FTPTaskEventHandler abq;

        /// <summary>
        /// Occurs when the component encounters an error.
        /// </summary>
        [Category("Connection"), Description("Occurs when the component encounters an error.")]
        public virtual event FTPErrorEventHandler Error
        {
            // MethodImplOptions.Synchronized on an instance accessor locks this, so subscribing
            // and unsubscribing are serialized with any other code that locks the connection.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { abg += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { abg -= value; }
        }

        /// <summary>
        /// Triggered before synchronization actions are begun.
        /// </summary>
        [Category("Transfer"), Description("Triggered before synchronization actions are begun.")]
        public event FTPSyncEventHandler Synchronizing
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { abh += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { abh -= value; }
        }

        /// <summary>
        /// Triggered when synchronization actions have been completed.
        /// </summary>
        [Category("Transfer"), Description("Triggered when synchronization actions have been completed.")]
        public event FTPSyncEventHandler Synchronized
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { abi += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { abi -= value; }
        }

        /// <summary>
        /// Triggered when a decision is being made on how to synchronize a particular 
        /// file (i.e. transfer, delete or skip).
        /// </summary>
        [Category("Transfer"), Description("Triggered when a decision is being made on how to synchronize a particular file (i.e. transfer, delete or skip).")]
        public event FTPSyncFileEventHandler SynchronizingFile
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { abj += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { abj -= value; }
        }

        /// <summary>
        /// Occurs when properties are loaded from a file.
        /// </summary>
        [Category("Property Changed"), Description("Occurs when properties are loaded from a file.")]
        public virtual event FTPLoadSaveEventHandler PropertiesLoaded
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { abk += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { abk -= value; }
        }

        /// <summary>
        /// Occurs when properties are cleared.
        /// </summary>
        [Category("Property Changed"), Description("Occurs when properties are cleared.")]
        public virtual event FTPLoadSaveEventHandler PropertiesCleared
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { abl += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { abl -= value; }
        }

        /// <summary>
        /// Occurs when properties are saved to a file.
        /// </summary>
        [Category("Property Changed"), Description("Occurs when properties are saved to a file.")]
        public virtual event FTPLoadSaveEventHandler PropertiesSaved
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { abm += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { abm -= value; }
        }
        
        /// <summary>
        /// Occurs when an asynchronous task is queued.
        /// </summary>
        [Category("Async Tasks"), Description("Occurs when an asynchronous task is queued.")]
        public event FTPTaskEventHandler TaskQueued
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { abn += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { abn -= value; }
        }

        /// <summary>
        /// Occurs just before an asynchronous task is about to run.
        /// </summary>
        [Category("Async Tasks"), Description("Occurs just before an asynchronous task is about to run.")]
        public event FTPTaskEventHandler TaskRunning
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { abo += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { abo -= value; }
        }

        /// <summary>
        /// Occurs after an asynchronous task has completed.
        /// </summary>
        [Category("Async Tasks"), Description("Occurs after an asynchronous task has completed.")]
        public event FTPTaskEventHandler TaskCompleted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { abp += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { abp -= value; }
        }

        /// <summary>
        /// Occurs after an asynchronous task has been cancelled
        /// </summary>
        [Category("Async Tasks"), Description("Occurs after an asynchronous task has been cancelled")]
        public event FTPTaskEventHandler TaskCancelled
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { abq += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { abq -= value; }
        }

		#endregion

		#region Construction
        /// <summary>
        /// Creates a connection with no server set, working through an ExFTPClient.
        /// </summary>
        public ExFTPConnection() : this(new ExFTPClient())
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExFTPConnection(System.ComponentModel.IContainer container)
			: this()
		{
			// Registering with the container makes it dispose this connection together with its
			// other components.
			container.Add(this);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected ExFTPConnection(ExFTPClient ftpClient)
            : base(ftpClient)
        {
            this.log = Logger.GetLogger("ExFTPConnection");
            this.currentTaskLock = new Object();
            this.httpClient = new HttpClient();

            // The pool must exist before the settings, the task processor and every Begin or Sync
            // method that consults it.
            pool = new ConnectionPool(this);
            this.poolSettings = new ConcurrentTransferSettings(pool);
            // Pool setting changes surface as PropertyChanged events named
            // "ConcurrentTransferSettings.<name>".
            this.poolSettings.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(poolSettings_PropertyChanged);
            this.taskProcessor = new FtpTaskProcessor(this, pool);
            this.rops = new ConnRecursiveOperations(this);
            synchronizer = new FtpSynchronizer(this);

            // watch for proxy changes
            ExActiveClient.ProxySettings.PropertyChangedHandler += new System.ComponentModel.PropertyChangedEventHandler(OnProxySettingsChanged);
            // HTTP progress goes to the same handler as the FTP client's progress, so
            // BytesTransferred listeners see transfers over both protocols.
            httpClient.BytesTransferred += new BytesTransferredHandler(ftpClient_BytesTransferred);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExFTPConnection(SerializationInfo information, StreamingContext context)
            : this()
        {
            // The rest of the state is restored from the XML string stored by GetObjectData.
            ReadXml(information.GetString("XML"));
        }

        /// <summary>
        /// Initialise the connection with sensible values.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static ExFTPConnection()
		{
			// The order of this list is the element order in saved XML and also the order in which
			// ParseXml applies the values. Every name must be a public property of the runtime
			// type; otherwise SerializeProperty throws and saving fails.
			simpleXmlProperties = new ArrayList();
			simpleXmlProperties.Add("Name");
            // Protocol is applied before ServerPort on load because the Protocol setter can move
            // the port between 21 and 80. The saved ServerPort is applied afterwards and wins;
            // when none was saved, its DefaultValue of 21 is applied.
            simpleXmlProperties.Add("Protocol");
            simpleXmlProperties.Add("AutoLogin");
			simpleXmlProperties.Add("AutoFeatures");
			simpleXmlProperties.Add("AutoPassiveIPSubstitution");
			simpleXmlProperties.Add("CloseStreamsAfterTransfer");
			simpleXmlProperties.Add("CompressionPreferred");
			simpleXmlProperties.Add("ConnectMode");
			simpleXmlProperties.Add("DeleteOnFailure");
			simpleXmlProperties.Add("DetectTransferMode");
			simpleXmlProperties.Add("ForceConnectModeExtensions");
			simpleXmlProperties.Add("IntegrityCheckTransfers");
			simpleXmlProperties.Add("KeepAliveIdle");
			simpleXmlProperties.Add("KeepAlivePeriodSecs");
			simpleXmlProperties.Add("KeepAliveTransfer");
			simpleXmlProperties.Add("LocalDirectory");
			simpleXmlProperties.Add("MaxTransferRate");
			simpleXmlProperties.Add("MultiTransferCountBeforeSleep");
			simpleXmlProperties.Add("MultiTransferSleepEnabled");
			simpleXmlProperties.Add("MultiTransferSleepTime");
			simpleXmlProperties.Add("Password");
			simpleXmlProperties.Add("AccountInfo");
			simpleXmlProperties.Add("SynchronizePassiveConnections");
			simpleXmlProperties.Add("PublicIPAddress");
			simpleXmlProperties.Add("ServerAddress");
			simpleXmlProperties.Add("ServerDirectory");
			simpleXmlProperties.Add("ServerPort");
			simpleXmlProperties.Add("ShowHiddenFiles");
			simpleXmlProperties.Add("StrictReturnCodes");
			simpleXmlProperties.Add("TimeDifference");
			simpleXmlProperties.Add("Timeout");
			simpleXmlProperties.Add("TransferBufferSize");
			simpleXmlProperties.Add("TransferNotifyInterval");		
			simpleXmlProperties.Add("TransferNotifyListings");
			simpleXmlProperties.Add("TransferType");
			simpleXmlProperties.Add("UseGuiThreadIfAvailable");
			simpleXmlProperties.Add("UserName");
			simpleXmlProperties.Add("Version");
		}

        /// <summary>
        /// Creates a new connection of the same type with the same properties.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual object Clone()
        {
            // The runtime type needs a public parameterless constructor. The properties are then
            // copied through the XML round trip in CopyProperties.
            ExFTPConnection copy = (ExFTPConnection) Activator.CreateInstance(this.GetType());
            copy.CopyProperties(this);
            return copy;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (IsConnected)
                {
                    // Disposing closes abruptly, so a dead or failing connection does not make
                    // Dispose throw.
                    Close(true, null);
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
		#endregion

		#region Properties

        /// <summary>
        /// File transfer protocol to use.
        /// </summary>
        [Category("Connection")]
        [Description("File transfer protocol to use.")]
        [DefaultValue(FileTransferProtocol.FTP)]
        [PropertyOrder(0)]
        public override FileTransferProtocol Protocol
        {
            get { return ftpType; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                CheckConnection(false);
                switch (value)
                {
                    case FileTransferProtocol.FTP:
                    case FileTransferProtocol.HTTP:
                        bool changed = ftpType != value;
                        if (value == FileTransferProtocol.HTTP)
                        {
                            // From here on, ExActiveClient reaches the chosen client. Settings
                            // that the setters below write to both clients survive the switch;
                            // settings stored only on the active client (proxy, SOCKS,
                            // MaxTransferRate) do not follow.
                            this.ActiveClient = this.httpClient;
                        }
                        else
                        {
                            this.ActiveClient = this.ftpClient;
                        }
                        // ftpType still holds the old protocol here, which is why the assignment
                        // to ftpType comes after these checks. Only the stock ports move: FTP on
                        // 21 becomes HTTP on 80, HTTP on 80 becomes FTP on 21, and any other port
                        // is kept.
                        if (changed && ((object)ftpType).Equals((object)FileTransferProtocol.FTP) && this.ServerPort == 21)
                        {
                            // automatically change the port
                            this.ServerPort = 80;
                        }
                        else if (changed && ((object)ftpType).Equals((object)FileTransferProtocol.HTTP) && this.ServerPort == 80)
                        {
                            // automatically change the port
                            this.ServerPort = 21;
                        }
                        this.ftpType = value;
                        if (changed)
                        {
                            // The event fires only for a real change, although ActiveClient is
                            // reassigned even when the value is the same.
                            OnPropertyChanged("Protocol");
                        }
                        break;
                    default:
                        // Any other protocol value is rejected before ActiveClient, the port or
                        // ftpType are touched.
                        throw new FTPException("ExFTPConnection only supports standard FTP and HTTP.  " + value + " is supported in SecureFTPConnection.\nSecureFTPConnection is available in norremexFTPnet/PRO (www.vendor.example/products/ftppro).");
                }
            }
        }
		/// <summary>
		/// TCP timeout (in milliseconds) on the underlying sockets (0 means none).
		/// </summary>
		[Description("TCP timeout (in milliseconds) on the underlying sockets (0 means none).")]
		[DefaultValue(120000)]
		[Category("Transfer")]
		public override int Timeout
		{
			get { return base.Timeout; }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Both clients get the value, so it still applies after Protocol switches the
				// active client. The comparison is made before the writes because afterwards the
				// getter already returns the new value.
				bool changed = this.Timeout != value;
				this.ftpClient.Timeout = value;
                this.httpClient.Timeout = value;
				if (changed) OnPropertyChanged("Timeout");
			}
		}

		/// <summary>
		/// The size of the buffers used in writing to and reading from the 
		/// data sockets.
		/// </summary>
		[Description("The size of the buffers used in writing to and reading from the data sockets.")]
		[DefaultValue(65535)]
		[Category("Transfer")]
		public override int TransferBufferSize
		{
			get { return base.TransferBufferSize; }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Written to both clients, as with Timeout.
				bool changed = this.TransferBufferSize != value;
				this.ftpClient.TransferBufferSize = value;
                this.httpClient.TransferBufferSize = value;
				if (changed)
					OnPropertyChanged("TransferBufferSize");
			}
		}

		/// <summary>
		/// Determines if stream-based transfer-methods should close the 
		/// stream once the transfer is completed.
		/// </summary>
		[DefaultValue(true)]
		[Category("Transfer"), Description("Determines if stream-based transfer-methods should close the stream once the transfer is completed.")]
		public override bool CloseStreamsAfterTransfer
		{
			get { return base.CloseStreamsAfterTransfer; }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set 
			{
				// Written to both clients, as with Timeout.
				bool changed = this.CloseStreamsAfterTransfer != value;
				this.ftpClient.CloseStreamsAfterTransfer = value;
                this.httpClient.CloseStreamsAfterTransfer = value;
				if (changed)
					OnPropertyChanged("CloseStreamsAfterTransfer");
			}
		}

		/// <summary>
		/// The number of bytes transferred between each notification of the 
		/// BytesTransferred event.
		/// </summary>
		[Category("Transfer"), Description("The number of bytes transferred between each notification of the BytesTransferred event.")]
		[DefaultValue(4096L)]
		public override long TransferNotifyInterval
		{
			get { return base.TransferNotifyInterval; }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// Written to both clients, as with Timeout.
				bool changed = this.TransferNotifyInterval != value;
				this.ftpClient.TransferNotifyInterval = value;
                this.httpClient.TransferNotifyInterval = value;
				if (changed)
					OnPropertyChanged("TransferNotifyInterval");
			}
		}

		/// <summary>
		/// Controls if BytesTransferred event is triggered during directory listings.
		/// </summary>
		[Category("Transfer"), Description("Controls if BytesTransferred event is triggered during directory listings.")]
		[DefaultValue(false)]
        public override bool TransferNotifyListings
		{
			get { return base.TransferNotifyListings; }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set 
			{ 
				// Written to both clients, as with Timeout.
				bool changed = this.TransferNotifyListings != value;
				this.ftpClient.TransferNotifyListings = value;
                this.httpClient.TransferNotifyListings = value;
				if (changed)
					OnPropertyChanged("TransferNotifyListings");
			}
		}

		/// <summary>
        /// Enable integrity checking for transfers in binary mode.
		/// </summary>
		[DefaultValue(false)]
		[Category("FTP/FTPS"), Description("Enable integrity checking for transfers in binary mode.")]
		public bool IntegrityCheckTransfers
		{
			get { return integrityCheckTransfers; }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				bool changed = integrityCheckTransfers != value;
				integrityCheckTransfers = value;
				if (changed)
					OnPropertyChanged("IntegrityCheckTransfers");
			}
		}

		/// <summary>
		/// Force the use of EPRT and EPSV extensions even for IPv4.
		/// </summary>
		[DefaultValue(false)]
		[Category("FTP/FTPS"), Description("Force the use of EPRT and EPSV extensions even for IPv4.")]
		public bool ForceConnectModeExtensions
		{
			get { return forceConnectModeExtensions; }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				bool changed = forceConnectModeExtensions != value;
				forceConnectModeExtensions = value;
				((ExFTPClient) ftpClient).ForceConnectModeExtensions = value;
				if (changed)
					OnPropertyChanged("ForceConnectModeExtensions");
			}
		}

		/// <summary>
		/// Enable/disable MODE Z compression for transfers.
		/// </summary>
		[DefaultValue(false)]
		[Category("Transfer"), Description("Enable/disable MODE Z compression for transfers.")]
		public virtual bool CompressionPreferred 
		{
			get { return compressionPreferred_; }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set 
			{ 
				bool changed = compressionPreferred_ != value;
				compressionPreferred_ = value;
				// Turning compression on while connected sends the MODE Z request at once; when
				// not connected, PostLogin makes the request. Clearing the flag sends nothing and
				// only affects later logins.
				if (compressionPreferred_)
				{
					// may fail, e.g. if client is not an ExFTPclient
					if (changed && IsConnected)
					{
						try {
							((ExFTPClient) ftpClient).EnableModeZCompression();
						}
						catch (Exception ex) {
							log.Warn("Failed to enable MODE Z compression: " + ex.Message);
						}
					}
				} 
				if (changed)
					OnPropertyChanged("CompressionPreferred");
			}
		}

		/// <summary>
        /// The character-encoding to use for data transfers in ASCII mode only.
		/// </summary>
		[Category("FTP/FTPS/HTTP"), Description("The character-encoding to use for data transfers in ASCII mode only.")]
		[DefaultValue(null)]
		public override Encoding DataEncoding 
		{
			get { return base.DataEncoding; }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set 
			{ 
				// This is a reference comparison, so a different Encoding instance for the same
				// character set still counts as a change.
				bool changed = ((object)this.DataEncoding) != ((object)value);
				this.ftpClient.DataEncoding = value;
                this.httpClient.DataEncoding = value;
				if (changed)
					OnPropertyChanged("DataEncoding");
			}
		}

		/// <summary>
		/// The domain-name or IP address of the FTP server.
		/// </summary>
		[Description("The domain-name or IP address of the FTP server.")]
		[Category("Connection")]
		[DefaultValue(null)]
		public override string ServerAddress 
		{
			get { return base.ServerAddress; }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set 
			{ 
				bool changed = this.ServerAddress != value;
				// Both clients get the host, so switching Protocol keeps the same server.
				this.ftpClient.RemoteHost = value;
				this.httpClient.RemoteHost = value;
				if (changed)
					OnPropertyChanged("ServerAddress");
			}
		}

		/// <summary>
		/// Port on the server to which to connect.
		/// </summary>
		[Description("Port on the server to which to connect.")]
		[Category("Connection")]
		[DefaultValue(21)]
		public override int ServerPort 
		{
			get { return base.ServerPort; }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set 
			{
				bool changed = this.ServerPort != value;
				// Both clients get the port. The Protocol setter relies on this when it moves the
				// port between 21 and 80.
				this.ftpClient.ControlPort = value;
				this.httpClient.ControlPort = value;
                if (changed)
					OnPropertyChanged("ServerPort");
			}
		}

		/// <summary>
		/// Controls whether or not a file is deleted when a failure occurs while 
		/// it is transferred.
		/// </summary>
		[DefaultValue(true)]
		[Category("Transfer"), Description("Controls whether or not a file is deleted when a failure occurs while it is transferred.")]
		public override bool DeleteOnFailure
		{
			get { return base.DeleteOnFailure; }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set 
			{ 
				bool changed = this.DeleteOnFailure != value;
				// Written to both clients, as with Timeout.
				this.ftpClient.DeleteOnFailure = value;
                this.httpClient.DeleteOnFailure = value;
				if (changed)
					OnPropertyChanged("DeleteOnFailure");
			}
		}

		/// <summary>
		/// User-name of account on the server.
		/// </summary>
		[Category("Connection"), Description("User-name of account on the server.")]
		[DefaultValue(null)]
		[PropertyOrder(3)]
		public override string UserName 
		{ 
			get { return base.UserName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set 
			{ 
				bool changed = this.UserName != value;
				// HttpClient keeps its own copy of the user name, next to whatever base.UserName
				// stores.
				this.httpClient.UserName = value;
				base.UserName = value; 
				if (changed) OnPropertyChanged("UserName") ;
			}
		}

		/// <summary>
		/// Password of account on the server.
		/// </summary>
		[Category("Connection"), Description("Password of account on the server.")]
		[DefaultValue(null)]
		[PropertyOrder(4)]
		public override string Password 
		{ 
			get { return base.Password; } 
            [MethodImpl(MethodImplOptions.NoInlining)]
			set 
			{ 
				bool changed = this.Password != value;
				// HttpClient keeps its own copy of the password, next to whatever base.Password
				// stores.
				this.httpClient.Password = value;
				base.Password = value; 
				if (changed) OnPropertyChanged("Password") ;
			}
		}

		/// <summary>
		/// <code>True</code> if the connection is currently busy performing a 
		/// file-transfer operation, or if the asynchronous task-processor
		/// is busy.
		/// </summary>
        [Browsable(false)]
		public override bool IsTransferring
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get 
			{
				// This also counts tasks queued or running on pooled connections, not just a
				// transfer on this connection.
				return base.IsTransferring || pool.HasTasks();	
			}
		}

		/// <summary>
		///  The character-encoding to use for FTP control commands.
		/// </summary>
		[DefaultValue(null)]
		[Category("FTP/FTPS"), Description("The character-encoding to use for FTP control commands.")]
		public override Encoding CommandEncoding 
		{
			get { return base.CommandEncoding; } 
            [MethodImpl(MethodImplOptions.NoInlining)]
			set 
			{ 
				base.CommandEncoding = value;
			}
		}

		/// <summary>
		/// Determines whether or not "sleeping" is enabled during multiple
		/// FTP/FTPS data transfers.
		/// </summary>
		[DefaultValue(false)]
		[Category("FTP/FTPS"), Description("Determines whether or not \"sleeping\" is enabled during multiple FTP/FTPS data transfers.")]
		public virtual bool MultiTransferSleepEnabled
		{
			get { return rops.SleepEnabled; }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set 
			{ 
                bool changed = this.MultiTransferSleepEnabled != value;
                rops.SleepEnabled = value; 
                if (changed)
                    OnPropertyChanged("MultiTransferSleepEnabled");
			}
		}

		/// <summary>
		/// Number of transfers before "sleeping" during multiple FTP/FTPS
		/// data transfers.
		/// </summary>
		[DefaultValue(100)]
		[Category("FTP/FTPS"), Description("Number of transfers before \"sleeping\" during multiple FTP/FTPS data transfers.")]
		public virtual int MultiTransferCountBeforeSleep
		{
			get { return rops.CountBeforeSleep; }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set 
			{ 
				bool changed = this.MultiTransferCountBeforeSleep != value;
                rops.CountBeforeSleep = value; 
                if (changed)
                    OnPropertyChanged("MultiTransferCountBeforeSleep");
			}
		}

		/// <summary>
		/// Number of seconds spent "sleeping" during multiple FTP/FTPS
		/// data transfers.
		/// </summary>
		[DefaultValue(60)]
		[Category("FTP/FTPS"), Description("Number of seconds spent \"sleeping\" during multiple FTP/FTPS data transfers.")]
		public virtual int MultiTransferSleepTime
		{
			get { return rops.SleepTime; }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set 
			{
                bool changed = this.MultiTransferSleepTime != value;
				rops.SleepTime = value; 
                if (changed)
                    OnPropertyChanged("MultiTransferSleepTime");
			}
		}

        /// <summary>
        /// Determines whether the transfer mode in operations involving multiple files is
        /// automatically changed between ASCII and binary as appropriate.
        /// </summary>
        [DefaultValue(true)]
        [Category("Transfer"), Description("Determines whether the transfer mode in operations involving multiple files is automatically changed between ASCII and binary as appropriate.")]
        public bool DetectTransferMode
        {
            get { return detectTransferMode; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                bool changed = DetectTransferMode != value;
                detectTransferMode = value;
                if (changed)
                    OnPropertyChanged("DetectTransferMode");
            }
        }

        /// <summary>
        /// Obsolete - use ProxySettings
        /// </summary>
        [Obsolete("Use ProxySettings")]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public virtual EnterpriseDT.Util.Socks.SocksContext SocksProxySettings
        {
            get { return ExActiveClient.SocksContext; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { ExActiveClient.SocksContext = value; }
        }

        /// <summary>
        /// Settings for HTTP and SOCKS proxies.
        /// </summary>
        [Category("Connection"), Description("Settings for HTTP and SOCKS proxies.")]
        [DefaultValue(null)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PropertyOrder(9)]
        public virtual EnterpriseDT.Net.Proxy.ProxySettings ProxySettings
        {
            // Proxy settings belong to the active client, so after a Protocol change this returns
            // the other client's settings.
            get { return ExActiveClient.ProxySettings; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                bool changed = ProxySettings != value;
                ExActiveClient.ProxySettings = value;
                // value must not be null, because a change handler is attached to it. Changes
                // inside the settings are then raised as "ProxySettings.<name>".
                value.PropertyChangedHandler += new System.ComponentModel.PropertyChangedEventHandler( OnProxySettingsChanged);
                if (changed) OnPropertyChanged("ProxySettings");
            }
        }

        /// <summary>
        /// If KeepAliveTransfer is set then the client will periodically contact the server 
        /// during large transfers so that the connection doesn't time out.
        /// </summary>
        [Category("Connection"),Description("If KeepAliveTransfer is set then the client will periodically contact the server during large transfers so that the connection doesn't time out.")]
        [PropertyOrder(11)]
        [DefaultValue(false)]
        public bool KeepAliveTransfer 
        {
            get { return keepConnectionAliveTransfer; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                bool changed = KeepAliveTransfer != value;
                keepConnectionAliveTransfer = value;
                if (!keepConnectionAliveTransfer) 
                {
                    // The client's wakeup interval is set to zero while KeepAliveTransfer is off.
                    ftpClient.ServerWakeupInterval = 0;
                } 
                else 
                {
                    // The period is copied at this moment. A later change to KeepAlivePeriodSecs
                    // reaches the client only when KeepAliveTransfer is set again.
                    ftpClient.ServerWakeupInterval = this.KeepAlivePeriodSecs;
                }
                if (changed)
                    OnPropertyChanged("KeepAliveTransfer");
            }
        }

        /// <summary>
        /// If KeepAliveIdle is set then the client will periodically contact the server 
        /// in idle time so that the connection doesn't time out.
        /// </summary>
        [Category("Connection"), Description("If KeepAliveIdle is set then the client will periodically contact the server in idle time so that the connection doesn't time out.")]
        [DefaultValue(true)]
        [PropertyOrder(10)]
        public bool KeepAliveIdle 
        {
            get { return keepConnectionAliveIdle; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set 
            {
                bool changed = this.KeepAliveIdle != value;
                // The thread starts at once only when already connected; otherwise OnConnected
                // starts it later if the flag is set. Setting false signals any running thread to
                // stop.
                if (value && IsConnected) 
                {
                    StartKeepAliveThread();
                } 
                else 
                {
                    StopKeepAliveThread();
                }
                this.keepConnectionAliveIdle = value;
                if (changed)
                    OnPropertyChanged("KeepAliveIdle");
            }
        }
		
        /// <summary>
        /// KeepAlivePeriodSecs is the period (in seconds) at which the client contacts the server 
        /// so that the connection doesn't time out.
        /// </summary>
        [Category("Connection"), Description("KeepAlivePeriodSecs is the period (in seconds) at which the client contacts the server so that the connection doesn't time out.")]
        [PropertyOrder(12)]
        [DefaultValue(30)]
        public int KeepAlivePeriodSecs 
        {
            get { return keepAliveTime; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set 
            {
                // Zero and negative periods are rejected. Values from 1 to 9 are accepted but
                // logged as a warning.
                if (value <= 0)
                {
                    throw new ArgumentException("KeepAlivePeriodSecs must be greater that zero.");
                }
                if (value < 10) 
                {
                    log.Warn("Values of KeepAlivePeriodSecs less than " + 10 + " seconds are not advised.");
                }
                bool changed = this.KeepAlivePeriodSecs != value;
                keepAliveTime = value;
                if (changed)
                    OnPropertyChanged("KeepAlivePeriodSecs");
            }
        }

        /// <summary>
        /// Rules that are used during synchronization operations when no other rules are specified.
        /// </summary>
        [Category ("Transfer")]
        [Description("Rules that are used during synchronization operations when no other rules are specified.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public FTPSyncRules DefaultSyncRules
        {
            get { return defaultSyncRules; }
        }

        /// <summary>
        /// Number of times to retry a failing file-transfer before giving up.
        /// </summary>
        [Category ("Transfer"), Description("Number of times to retry a failing file-transfer before giving up.")]
        [DefaultValue(3)]
        public int RetryCount
        {
            get { return retryCount; }
            // Negative values are clamped, e.g. -5 becomes 0, and a count of 0 turns the retry
            // loops off.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { retryCount = Math.Max(0, value); }
        }

        /// <summary>
        /// Milliseconds to wait for before retrying a failing file-transfer
        /// (if RetryCount&gt;0).
        /// </summary>
        [Category ("Transfer"), Description("Milliseconds to wait for before retrying a failing file-transfer (if RetryCount>0).")]
        [DefaultValue(5000)]
        public int RetryDelay
        {
            get { return retryDelay; }
            // Negative delays are clamped to 0, which means retries follow immediately without
            // sleeping.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { retryDelay = Math.Max(0, value); }
        }

        /// <summary>
        /// Controls maximum transfer rate in bytes/sec.
        /// </summary>
        [DefaultValue(-1)]
        [Category("Transfer"), Description("Controls maximum transfer rate in bytes/sec.")]
        public virtual int MaxTransferRate
        {
            get { return ExActiveClient.MaxTransferRate; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                log.Debug("Setting transfer limit of {0} bytes/sec", value);
                // Only the active client is updated, so this has to be set after Protocol has been
                // chosen.
                bool changed = ExActiveClient.MaxTransferRate != value;
                ExActiveClient.MaxTransferRate = value; 
                if (changed)
                    OnPropertyChanged("MaxTransferRate"); 
            }
        }

        /// <summary>
        /// Indicates if the control channel is secure (i.e. can be used for
        /// secure data-transfers).
        /// </summary>
        internal virtual bool IsControlChannelSecure
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return false; }
        }

        /// <summary>
        /// Get the the active client (either the FTP client or the HttpClient).
        /// </summary>
        protected internal IExFileTransferClient ExActiveClient
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (IExFileTransferClient) ActiveClient; }
        }

        /// <summary>
        /// The asynchronous task currently being processed.
        /// </summary>
        internal FTPTask CurrentTask
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                // Reads and writes go through currentTaskLock, the same lock InvokeEventHandler
                // takes when it labels events with the current task ID.
                lock (currentTaskLock)
                {
                    return currentTask;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set {
                lock (currentTaskLock)
                {
                    currentTask = value;
                }
            }
        }

        /// <summary>
        /// Provides access to the asynchronous task processor.
        /// </summary>
        internal FtpTaskProcessor TaskProcessor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return taskProcessor; }
        }

        /// <summary>
        /// Returns the methods that do non-single file-transfer e.g recursive 
        /// deletes, directory downloads.
        /// </summary>
        internal AbstractRecursiveOperations RecursiveOperations
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return rops; }
        }

        /// <summary>
        /// Settings for concurrent transfers.
        /// </summary>
        [Category("Connection"), Description("Settings for concurrent transfers.")]
        [PropertyOrder(13)]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ConcurrentTransferSettings ConcurrentTransferSettings
        {
            get { return poolSettings; }
        }

        /// <summary>
        /// Enable/Disable the directory listing cache
        /// </summary>
        [DefaultValue(false)]
        [Category("Transfer"), Description("Cache directory listings")]
        public bool CacheListings
        {
            get
            {
                return this.isDirCached;
            }
            set
            {
                // Disabling shuts the cache down and discards it, so enabling it again starts
                // empty. Setting the current value again changes nothing.
                bool oldval = isDirCached;
                isDirCached = value;
                if (oldval && !isDirCached && this.dirCache != null)
                {
                    this.dirCache.Shutdown();
                    this.dirCache = null;
                }
                else if (!oldval && isDirCached)
                {
                    this.dirCache = new DirectoryCache(this);
                }
            }
        }
		
		#endregion

		#region Other public methods

        /// <summary>
        /// Overloads <see cref="FTPConnection.Connect()"/> to optionally log-in and 
        /// detect server features.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.Connect)]
        public override void Connect()
        {
            pool.Connect();
            base.Connect();
        }
 
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void PostLogin()
        {
            base.PostLogin ();
            // Reset on each login so CRC support is checked again for the new session.
            crcSupported = true;

            // MODE Z compression must be enabled post-login as it is
            // mode independent, therefore compression would be enabled
            // in the PASV response.
            if ((int)ftpType == 0 
                || ftpType == FileTransferProtocol.FTPSExplicit 
                || ftpType == FileTransferProtocol.FTPSImplicit)
            {
                // may fail, e.g. if client is not an ExFTPclient
                if (compressionPreferred_) {
                    // A refused MODE Z request is logged, and the login still succeeds.
                    try {
                        ((ExFTPClient) ftpClient).EnableModeZCompression();
                    }
                    catch (Exception ex) {
                        log.Warn("Failed to enable MODE Z compression: " + ex.Message);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool PerformAutoLogin()
        {
            if (((object)Protocol).Equals((object)FileTransferProtocol.HTTP))
            {
                // HTTP has no login exchange here: the credentials are copied to the HttpClient
                // for later requests, and the login events are raised around that copy.
                OnLoggingIn(UserName, Password, false);
                ((HttpClient)ActiveClient).UserName = UserName;
                ((HttpClient)ActiveClient).Password = Password;
                OnLoggedIn(UserName, Password, true);
                // HTTP auto-login always reports success.
                return true;
            }
            return base.PerformAutoLogin();
        }
         
        /// <summary>
        /// Stops all asynchronous processing - any current transfer is aborted, queued transfers
        /// are removed and the queue becomes disabled.
        /// </summary>
        /// <param name="interruptCurrentTransfer">Indicates if the current transfer (if any) 
        /// should be interrupted.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public void AbortAsynchronous(bool interruptCurrentTransfer) 
		{
            // base.IsTransferring is used so that only a transfer on this connection is cancelled;
            // pooled work is dealt with by the two calls below.
            if (interruptCurrentTransfer && base.IsTransferring)
            {
                CancelTransfer();
            }
			// abort processing in the taskprocessor, and have it dequeue all tasks 
			// pending
			taskProcessor.AbortQueuedTasks(null);

            // remove the channels in the pool
            pool.RemoveChannels();
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.Close, typeof(bool))]
        public override void Close(bool abruptClose)
        {
            Close(abruptClose, null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Close(bool abruptClose, Exception ex)
        {
            // clear the cache
            ClearDirectoryCache();

            // Order matters here: cached listings are dropped, async work is stopped, pooled
            // connections are closed, and only then is the main connection closed. A running
            // transfer is interrupted only on an abrupt close.
            AbortAsynchronous(abruptClose);
            // Pooled connections are closed only when pooling is enabled.
            if (pool.Enabled)
            {
                pool.Close(abruptClose, ex);
            }
            base.Close (abruptClose, ex);
        }

        /// <summary>
        /// Asynchronous method to <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.Connect()" />.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginConnect(AsyncCallback callback, object state)
        {
            try
            {
                // The tag labels log lines written while the task is being queued. It is cleared
                // again so it does not stay attached to the caller's thread.
                Logger.SetTag(logTag);
                return BeginTask(MethodIdentifier.Connect, false, callback, state);
            }
            finally
            {
                Logger.ClearTag();
            }
        }

        /// <summary>
        /// Blocks until the connect operation is complete. Must be called after the asynchronous
        /// connect has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginConnect"/>(..).
        /// Throws the exception thrown by <see cref=" EnterpriseDT.Net.Ftp.ExFTPConnection.Connect"/> if
        /// anything went wrong with the synchronous method.
        /// </summary>
        /// <param name="asyncResult">The asynchronous operation.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void EndConnect(IAsyncResult asyncResult)
        {
            CheckAsyncResult(asyncResult, MethodIdentifier.Connect);
            ((FTPTask)asyncResult).WaitForCompletion();
        }

        /// <summary>
        /// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.Close()" />.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginClose(AsyncCallback callback, object state)
        {
            // The parameterless form passes true, so it closes abruptly.
            return BeginTask(MethodIdentifier.Close, false, callback, state, true);
        }

        /// <summary>
        /// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.FTPConnection.Close(bool)" />.
        /// </summary>
        /// <param name="abruptClose">Indicates if the close operation should fail silently.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginClose(bool abruptClose, AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.Close, false, callback, state, abruptClose);
        }

        /// <summary>
        /// Blocks until the close operation is complete. Must be called after the asynchronous
        /// close has been started with <see cref="BeginClose"/>(..). An exception thrown by the
        /// synchronous close is thrown by this method.
        /// </summary>
        /// <param name="asyncResult">The asynchronous close operation.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void EndClose(IAsyncResult asyncResult)
        {
            CheckAsyncResult(asyncResult, MethodIdentifier.Close);
            ((FTPTask)asyncResult).WaitForCompletion();
        }

        /// <summary>
        /// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.Login()" />.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginLogin(AsyncCallback callback, object state)
        {
            CheckFTPType(true);
            return BeginTask(MethodIdentifier.Login, false, callback, state);
        }

        /// <summary>
        /// Blocks until the login is complete. Must be called after the asynchronous login has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginLogin"/>(..).
        /// An exception thrown by <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.Login()" /> is thrown by this method.
        /// </summary>
        /// <param name="asyncResult">The asynchronous login operation.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void EndLogin(IAsyncResult asyncResult)
        {
            CheckFTPType(true);
            CheckAsyncResult(asyncResult, MethodIdentifier.Login);
            ((FTPTask)asyncResult).WaitForCompletion();
        }

        /// <summary>
        /// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.FTPConnection.SendUserName(string)" />.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginSendUserName(string user, AsyncCallback callback, object state)
        {
            CheckFTPType(true);
            return BeginTask(MethodIdentifier.SendUserName, false, callback, state, user);
        }

        /// <summary>
        /// Blocks until the send user name operation is complete. Must be called after the asynchronous
        /// sendusername has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginSendUserName"/>(..).
        /// An exception thrown by <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.SendUserName(string)" /> is thrown 
        /// by this method.
        /// </summary>
        /// <param name="asyncResult">The asynchronous sendusername operation.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void EndSendUserName(IAsyncResult asyncResult)
        {
            CheckFTPType(true);
            CheckAsyncResult(asyncResult, MethodIdentifier.SendUserName);
            ((FTPTask)asyncResult).WaitForCompletion();
        }

        /// <summary>
        /// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.FTPConnection.SendPassword(string)" />.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginSendPassword(string password, AsyncCallback callback, object state)
        {
            CheckFTPType(true);
            return BeginTask(MethodIdentifier.SendPassword, false, callback, state, password);
        }

        /// <summary>
        /// Blocks until the send password operation is complete. Must be called after the asynchronous
        /// sendpassword has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginSendPassword"/>(..).
        /// An exception thrown by <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.SendPassword(string)" /> is thrown
        /// by this method.
        /// </summary>
        /// <param name="asyncResult">The asynchronous sendpassword operation.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void EndSendPassword(IAsyncResult asyncResult)
        {
            CheckFTPType(true);
            CheckAsyncResult(asyncResult, MethodIdentifier.SendPassword);
            ((FTPTask)asyncResult).WaitForCompletion();
        }

        #region Overridden base methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.Login)]
        public override void Login()
        {
            base.Login();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.SendUserName, typeof(string))]
        public override void SendUserName(string user)
        {
            base.SendUserName (user);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.SendPassword, typeof(string))]
        public override void SendPassword(string loginPassword)
        {
            base.SendPassword (loginPassword);
        }

        /// <summary>
        /// Tries to resume an interrupted file-transfer. This method assumes that
        /// the FTPConnection.RemoteFile and  FTPConnection.LocalFile
        /// properties still refer to the file for which transfer was cancelled.
        /// The mode of transfer is determined from
        /// that already in force.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.ResumeTransfer)]
        [Obsolete("Use ResumeNextTransfer")]
        public override void ResumeTransfer()
        {
            base.ResumeTransfer();
        }

        /// <summary> 
        /// As for <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.ResumeTransfer()"/>, however the
        /// client assumes that the remote server can support restarting file-
        /// transfers through the transferring of the local file size (supported by many
        /// UNIX servers as the resume extension to the FTP protocol).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.ResumeNextTransfer)]
        public override void ResumeNextTransfer()
	    {
            base.ResumeNextTransfer();
        }

        /// <summary> 
        /// As for ResumeNextTransfer(), however the client assumes that the remote
        /// server can support restarting the download of a file by restarting 
        /// transfers from a particular offset. It is assumes that the last offset used 
        /// is the correct one for the local file.
        /// </summary>
        [MethodIdentifier(MethodIdentifier.ResumeNextDownload, typeof(long))]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ResumeNextDownload(long offset)
        {
            base.ResumeNextDownload (offset);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CancelTransfer()
        {
            // Cancelling also stops a running synchronization and removes pooled channels, so
            // pooled transfers end together with the main one.
            synchronizer.Cancel();
            base.CancelTransfer ();
            pool.RemoveChannels();
        }

        #endregion
        
        #endregion

        #region Other asynchronous methods

        /// <summary>
		/// Attempts to cancel an asynchronous task that was queued or running. If
		/// the task is found and can be cancelled the method returns true. If the task
		/// is currently running it is cancelled asynchronously - so a status of false
		/// may be reported even though the task was cancelled. The TaskCancelled event will
		/// be fired when the task can is removed from the queue/interrupted.
		/// </summary>
		/// <param name="task">The asynchronous task returned by any of the 
		/// BeginXYZ methods.</param>
		/// <returns>true if cancel succeeded, false otherwise</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool CancelTask(IAsyncResult task)
		{
			try
			{
				Logger.SetTag(logTag);
				// Only tasks returned by this connection's Begin methods carry a TaskID; any other
				// IAsyncResult is rejected.
				if (! (task is FTPTask))
				{
					throw new ArgumentException("Only an object returned by a connection's BeginXYZ() method may be passed to CancelTask.");
				}

				FTPTask ftpTask = (FTPTask) task;
				return CancelTask(ftpTask.TaskID);
			}
			finally
			{
				Logger.ClearTag();
			}
		}

		/// <summary>
		/// Attempts to cancel an asynchronous task that was queued or running. If
		/// the task is found and can be cancelled the method returns true. If the task
		/// is currently running it is cancelled asynchronously - so a status of false
		/// may be reported even though the task was cancelled. The TaskCancelled event will
		/// be fired when the task can is removed from the queue/interrupted.
		/// </summary>
		/// <param name="taskID">The asynchronous task ID.</param>
		/// <returns>true if cancel succeeded, false otherwise</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool CancelTask(int taskID)
		{
			return taskProcessor.CancelTask(taskID);
		}
		/// <summary>
		/// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.ResumeTransfer()" />.
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginResumeTransfer(AsyncCallback callback, object state)
		{
            return BeginTask(MethodIdentifier.ResumeTransfer, false, callback, state);
        }

        /// <summary>
        /// Blocks until the resume transfer operation is complete. Must be called after the asynchronous
        /// resume transfer has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginResumeTransfer"/>(..).
        /// An exception thrown by <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.ResumeTransfer()" /> is thrown
        /// by this method.
        /// </summary>
		/// <param name="asyncResult">The asynchronous resume operation.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void EndResumeTransfer(IAsyncResult asyncResult)
		{
			CheckAsyncResult(asyncResult, MethodIdentifier.ResumeTransfer);
            ((FTPTask)asyncResult).WaitForCompletion();
		}

		/// <summary>
		/// Transfers a file from the server this FTPConnection is connected
		/// to to the server this connection is connected to using the FXP protocol.
		/// Both servers must support PASV and EPSV commands. Any overwriting of the 
		/// destination file is done by the server and not by the client.
		/// </summary>
		/// <param name="destination">FTPConnection for server to transfer to</param>
		/// <param name="sourceFile">FTP path for source file</param>
		/// <param name="destinationFile">FTP path for destination file</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[MethodIdentifier(MethodIdentifier.TransferFileFXP, typeof(ExFTPConnection), typeof(string), typeof(string))]
		public void TransferFileFXP(ExFTPConnection destination, string sourceFile, string destinationFile)
        {
			// Both ends must use plain FTP, because the data flows directly between the two
			// servers, set up through PASV on one side and PORT on the other.
			if (this.Protocol != FileTransferProtocol.FTP ||
				destination.Protocol != FileTransferProtocol.FTP)
			{
				throw new FTPException("FXP is only supported for standard FTP");
			}

			FTPClient source = ftpClient;
			FTPClient target = (FTPClient) destination.ActiveClient;

			// make it obvious to DataSocketFactory so it knows what transfer-handler
			// to use
			isTransferringData = true;

			destination.InternalSend(true);

			try
			{
				// set to passive on the source machine
				FTPReply passReply = source.SendCommand("PASV");
				// The source must answer PASV with 227. The host and port parsed from that reply
				// are passed on unchanged in the PORT command, so the target server connects to
				// the source.
				source.ValidateReply(passReply, "227");
				string replyText = passReply.ReplyText;
				string pasvArgStr = source.ParsePassiveModeReply(replyText);
				if (pasvArgStr == null)
				{
					throw new EnterpriseDT.Net.Ftp.MalformedReplyException("Malformed PASV reply: " + replyText);
				}
				StringBuilder buf = new StringBuilder("PORT ").Append(pasvArgStr);

				// set passive was successful, now send port command to target
				passReply = target.SendCommand(buf.ToString());
				string[] validCodes = {"200", "250"};
				target.ValidateReply(passReply, validCodes);

				// issue the STOR command to the target
				passReply = target.SendCommand("STOR " + destinationFile);
				// The target receives STOR before the source receives RETR, so the source starts
				// sending only after the target has accepted the upload.
				string[] validCodes2 = {"125", "150", "151", "350"};
				target.ValidateReply(passReply, validCodes2);

				// issue the RETR command to the source
				passReply = source.SendCommand("RETR " + sourceFile);
				string[] validCodes3 = {"125", "150"};
				source.ValidateReply(passReply, validCodes3);

				// get the transfer confirmations
				target.ValidateTransfer();
				// The completion replies are read from both servers, target first; either one
				// failing throws after the data has already moved.
				source.ValidateTransfer();
			}
			finally 
			{
				// undo the above change
				isTransferringData = false;

				// This runs even when a command is rejected, so the destination always leaves the
				// sending state it was put into above.
				destination.InternalSend(false);
			}


		}
 
        /// <summary>
        /// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.TransferFileFXP" />.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginTransferFileFXP(ExFTPConnection destination, string sourceFile, string destinationFile, 
            AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.TransferFileFXP, false, callback, state, 
                destination, sourceFile, destinationFile);
        }

        /// <summary>
        /// Blocks until the transfer file FXP operation is complete. Must be called after the asynchronous
        /// transfer file FXP has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginTransferFileFXP"/>(..).
        /// An exception thrown by <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.TransferFileFXP" /> is thrown
        /// by this method.
        /// </summary>
        /// <param name="asyncResult">The asynchronous transfer file fxp operation.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void EndTransferFileFXP(IAsyncResult asyncResult)
        {
            CheckAsyncResult(asyncResult, MethodIdentifier.TransferFileFXP);
            ((FTPTask)asyncResult).WaitForCompletion();
        }
	
		#region UploadXYZ methods
        #region UploadFile methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.UploadStream, typeof(Stream), typeof(string))]
        public override void UploadStream(Stream srcStream, string remoteFile)
        {
            base.UploadStream(srcStream, remoteFile);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.UploadByteArray, typeof(byte[]), typeof(string))]
        public override void UploadByteArray(byte[] bytes, string remoteFile)
		{
            base.UploadByteArray(bytes, remoteFile);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.UploadStream, typeof(Stream), typeof(string), typeof(bool))]
        public override void UploadStream(Stream srcStream, string remoteFile, bool append)
        {
            base.UploadStream (srcStream, remoteFile, append);
        }
	
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.UploadByteArray, typeof(byte[]), typeof(string), typeof(bool))]
        public override void UploadByteArray (byte[] bytes, string remoteFile, bool append)
        {
            base.UploadByteArray (bytes, remoteFile, append);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("Use UploadFile(string, string, WriteMode)")]
        public override void UploadFile(string localPath, string remoteFile, bool append)
        {
            WriteMode writeMode = append ? WriteMode.Append : WriteMode.Overwrite;
            // Without pooling, the upload runs on this thread. With pooling, it is queued and this
            // call blocks until the task finishes.
            if (! poolSettings.Enabled)
            {
                SyncUploadFile(localPath, remoteFile, writeMode);
                return;
            }

            // wait upon finish of async task
            ((FTPTask)BeginUploadFile(localPath, remoteFile, writeMode, null, null)).WaitForCompletion();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.UploadFile, typeof(string), typeof(string), typeof(WriteMode))]
        protected void SyncUploadFile(string localPath, string remoteFile, WriteMode writeMode)
        {
			// resume is only supported during binary transfers
			if (writeMode == WriteMode.Resume
				&& this.TransferType != FTPTransferType.BINARY)
			{
				log.Debug("Can't resume if not binary mode - overwriting");
				// A resume requested in ASCII mode becomes a plain overwrite rather than being
				// rejected.
				writeMode = WriteMode.Overwrite;
			}

			// wait until the main connection is available
			// and do the task there
			lock (clientLock)
            {
                // always throw exception if no retry or appending
                if (retryCount == 0 || writeMode == WriteMode.Append)
                {
                    // Appends and a RetryCount of zero get exactly one attempt, and any exception
                    // reaches the caller unchanged. An append stays out of the retry loop because
                    // that loop switches every later binary attempt to Resume.
                    base.UploadFile (localPath, remoteFile, writeMode);
                }
                else 
                {
                    // Attempts are numbered from 1, and ProcessTransferException allows another
                    // attempt while the number is at most RetryCount. With the defaults
                    // (RetryCount 3, RetryDelay 5000) that makes four attempts in total, with up
                    // to 15 seconds of sleeping before the fourth failure is rethrown to the
                    // caller.
                    int attempts = 1;
                    while (true)
                    {		
                        try
                        {
                            // switch to resume if binary and not first pass
                            if (attempts > 1 && this.TransferType == FTPTransferType.BINARY)
                            {
                                // Later binary attempts continue from where the remote copy
                                // stopped instead of sending the whole file again. ASCII transfers
                                // always start over, because line-ending conversion makes local
                                // and remote byte counts differ.
                                writeMode = WriteMode.Resume;
                            }

                            log.Debug("Attempt {0}: {1} {2}", attempts, remoteFile, writeMode);
                            // The connection is checked before every attempt because the retry
                            // handling may have closed it after a failed test and not managed to
                            // reopen it.
                            if (IsConnected)
                            {
                                base.UploadFile(localPath, remoteFile, writeMode);
                                break;
                            }
                            else 
                            {
                                log.Warn("Connection broken - attempt failed");
                                // throw exception so we go through the exception processing below
                                throw new IOException("Connection broken");
                            }
                        }
                        catch (Exception ex)
                        {
                            if (ProcessTransferException(ex, attempts)) 
                            {
                                attempts++;
                            }
				            else 
					        {
                                throw;          // make sure stack trace is preserved
					        }
                        }
                    }
                }
                // This runs once, after the attempt that succeeded, and still under clientLock, so
                // no other locked operation can change the transfer type or local directory before
                // the check. Appends are flagged so the check can skip them.
                IntegrityCheckTransfer(localPath, remoteFile, writeMode == WriteMode.Append);
            }
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void IntegrityCheckTransfer(string localPath, string remoteFile, bool append)
        {
            if (integrityCheckTransfers)
            {
                // HTTP, SCP, appends and ASCII mode are not checked. In those cases a warning is
                // logged and the transfer still counts as successful.
                if (ftpType != FileTransferProtocol.HTTP
                   && ftpType != FileTransferProtocol.SCP
                   && !append
                   && this.TransferType == FTPTransferType.BINARY)
                {
                    // crcSupported is cleared the first time the server cannot supply a CRC and
                    // set again in PostLogin. The server is therefore asked once per login, and
                    // later transfers in the same session go straight to the size comparison.
                    if(crcSupported) 
                    {
                        // The FTPIntegrityCheckException clause must stay ahead of the
                        // FTPException one. Only a real mismatch should propagate; an FTPException
                        // or NotSupportedException from the CRC request selects the size fallback
                        // instead.
                        try 
                        {
                            IntegrityCheckTransferCRC(localPath, remoteFile);
                        }
                        catch (FTPIntegrityCheckException) 
                        {
                            // thrown if integrity check failed
                            throw;
                        }
                        catch (FTPException ex) 
                        {
                            crcSupported = false;
                            log.Debug("CRC checking not supported. Using size (" + ex.Message + ")");
                            IntegrityCheckTransferSize(localPath, remoteFile);
                        }
                        catch (System.NotSupportedException ex) 
                        {
                            crcSupported = false;
                            log.Debug("CRC checking not supported. Using size (" + ex.Message + ")");
                            IntegrityCheckTransferSize(localPath, remoteFile);

                        }
                    }
                    else 
                    {
                        log.Debug("CRC checking not supported. Using size");
                        IntegrityCheckTransferSize(localPath, remoteFile);
                    }
                }
                else
                {
                    log.Warn("Could not integrity check transfer - must be binary, FTP/FTPS and not append mode");
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void IntegrityCheckTransferCRC(string localPath, string remoteFile) 
        {
            // get CRC of remote file
            uint rCRC = this.ExActiveClient.GetRemoteCRC(remoteFile);           

            // get CRC of local file
            string absPath = localPath;
            // The local CRC must come from the same file the transfer used, so a relative path is
            // resolved against the local directory when one is set.
            if (localDir != null) 
            {
                // resolve local path
                absPath = RelativePathToAbsolute(localDir, localPath);
            }
            uint lCRC = this.ExActiveClient.GetLocalCRC(absPath);

            // The CRCs are compared as unsigned 32-bit values. The failure message lists the local
            // value first, then the remote one, e.g. "(305419896 != 2271560481)".
            if (rCRC == lCRC)
            {
                log.Debug("CRCs match - files identical");
            }
            else
            {
                string message = string.Format("Integrity check failure - CRCs do not match ({0} != {1})", lCRC, rCRC);
                log.Error(message);
                throw new FTPIntegrityCheckException(message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void IntegrityCheckTransferSize(string localPath, string remoteFile) 
        {
            // SIZE is requested in binary mode because in ASCII mode the reported size may count
            // converted line endings. The caller's transfer type is put back straight afterwards.
            FTPTransferType tType = TransferType;
            if (tType == FTPTransferType.ASCII)
                TransferType = FTPTransferType.BINARY;
            
            // get size of remote file
            long rSize = ExActiveClient.Size(remoteFile);
             
            if (tType == FTPTransferType.ASCII)
                TransferType = FTPTransferType.ASCII;
            
            // get size of local file - resolve relative to the local dir if it
            // was set by the user
            string absPath = localPath;
            if (localDir != null)
            {
                absPath = RelativePathToAbsolute(localDir, localPath);
            }
            FileInfo info = new FileInfo(absPath);

            // For example, a local file of 1048576 bytes and a remote SIZE of 1048000 fail with
            // "sizes do not match (1048576 != 1048000)". Equal sizes are accepted without
            // comparing any content.
            if (rSize == info.Length)
            {
                log.Debug("Sizes match - files assumed identical");
            }
            else
            {
                // size mismatch after transfer - exception
                string message = "Integrity check failure - sizes do not match (" + info.Length +
                    " != " + rSize + ")";
                log.Error(message);
                throw new FTPIntegrityCheckException(message);
            }
        }
        #endregion
        #region UploadDirectory methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.UploadDirectory, typeof(string), typeof(string))]
        public virtual void UploadDirectory(string localDirectory, string remoteDirectory)
        {
            UploadMultiple(localDirectory, remoteDirectory, "*", true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void UploadMultiple(string localDirectory, string wildcard)
        {
            if (!poolSettings.Enabled)
            {
                this.SyncUploadMultiple(localDirectory, wildcard);
                return;
            }

            // wait upon finish of async task
            ((FTPTask)this.BeginUploadMultiple(localDirectory, wildcard, null, null)).WaitForCompletion();
        }

		/// <summary>
		/// Transfers all the files that match the supplied wildcard-expression from the supplied local directory 
		/// to the current connection directory
		/// </summary>
		/// <param name="localDirectory">Path to local directory containing files to transfer</param>
		/// <param name="wildcard">File-name expression </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.UploadMultiple, typeof(string), typeof(string))]
        protected void SyncUploadMultiple(string localDirectory, string wildcard)
		{
			// wait until the main connection is available
			// and do the task there
			lock(clientLock)
			{
                // resolve local path
                string localDir = localDirectory;
                // this.localDir is the connection's directory field, and the local variable of the
                // same name shadows it inside this block.
                if (this.localDir != null) 
                {
                    localDir = RelativePathToAbsolute(this.localDir, localDirectory);
                }

                rops.PutFilesIntoCurrentDir(localDir, wildcard, detectTransferMode);
			}
		}

        /// <summary>
        /// This function transfers all the files as selected in the filefilter from the supplied local directory
        /// to the current directory
        /// </summary>
        /// <param name="localDirectory">Path to local directory containing files to transfer</param>
        /// <param name="filter">a filter deciding which file to use</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void UploadMultiple(string localDirectory, FileFilter filter)
        {
            if (!poolSettings.Enabled)
            {
                this.SyncUploadMultiple(localDirectory, filter);
                return;
            }

            // wait upon finish of async task
            ((FTPTask)this.BeginUploadMultiple(localDirectory, filter, null, null)).WaitForCompletion();
        }

        /// <summary>
        /// This function transfers all the files that match the supplied filter from the supplied local directory
        /// to the current connection directory.
        /// </summary>
        /// <param name="localDirectory">Path to local directory containing files to transfer</param>
        /// <param name="filter">a filter deciding which file to use</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.UploadMultiple, typeof(string), typeof(FileFilter))]
        protected void SyncUploadMultiple(string localDirectory, FileFilter filter)
        {
            // wait until the main connection is available
            // and do the task there
            lock (clientLock)
            {
                // resolve local path
                string localDir = localDirectory;
                if (this.localDir != null)
                {
                    localDir = RelativePathToAbsolute(this.localDir, localDirectory);
                }

                rops.PutFilesIntoCurrentDir(localDir, filter, detectTransferMode);
            }
        }

		/// <summary>
		/// Transfers the files that match the supplied wildcard-expression from the supplied local directory to
		/// the supplied remote directory on the connected server
		/// </summary>
		/// <param name="localDirectory">Path to local directory containing files to transfer</param>
		/// <param name="remoteDirectory">
		/// name of directory to create and upload local directory to
		/// </param>
		/// <param name="wildcard">
		/// File-name expression indicating which files to transfer in each directory
		/// </param>
		/// <param name="includeSubDirs">
		/// <code>true</code> to traverse local tree-structure and
		/// upload all files of matching names; <code>false</code> to just 
		/// transfer those files in <code>localDirectory</code>.
		/// </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void UploadMultiple(string localDirectory, string remoteDirectory, 
            string wildcard, bool includeSubDirs)
		{
			if (!poolSettings.Enabled)
			{
                this.SyncUploadMultiple(localDirectory, remoteDirectory, wildcard, includeSubDirs);
				return;
			}

			// wait upon finish of async task
            ((FTPTask)this.BeginUploadMultiple(localDirectory, remoteDirectory, wildcard, includeSubDirs, null, null)).WaitForCompletion();
		}
	
		/// <summary>
		/// Transfers the files that match the supplied wildcard-expression from the supplied local directory to
		/// the supplied remote directory on the connected server
		/// </summary>
		/// <param name="localDirectory">Path to local directory containing files to transfer</param>
		/// <param name="remoteDirectory">
		/// name of directory to create and upload local directory to
		/// </param>
		/// <param name="wildcard">
		/// File-name expression indicating which files to transfer in each directory
		/// </param>
		/// <param name="includeSubDirs">
		/// <code>true</code> to traverse local tree-structure and
		/// upload all files of matching names; <code>false</code> to just 
		/// transfer those files in <code>localDirectory</code>.
		/// </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.UploadMultiple, typeof(string), typeof(string), typeof(string), typeof(bool))]
        protected void SyncUploadMultiple(string localDirectory, string remoteDirectory, 
            string wildcard, bool includeSubDirs)
		{
			// wait until the main connection is available
			// and do the task there
			lock(clientLock)
			{
                // resolve local path
                string localDir = localDirectory;
                if (this.localDir != null) 
                {
                    localDir = RelativePathToAbsolute(this.localDir, localDirectory);
                }

                rops.Put(localDir, remoteDirectory, wildcard,
					detectTransferMode, includeSubDirs);
            }
		}

		/// <summary>
		/// Transfers the files that match the supplied wildcard-expression from the supplied local directory to
		/// the supplied remote directory on the connected server
		/// </summary>
		/// <param name="localDirectory">Path to local directory containing files to transfer</param>
		/// <param name="remoteDirectory">
		/// name of directory to create and upload local directory to
		/// </param>
		/// <param name="filter"> A callback to select the file</param>
		/// <param name="includeSubDirs">
		/// <code>true</code> to traverse local tree-structure and
		/// upload all files of matching names; <code>false</code> to just 
		/// transfer those files in <code>localDirectory</code>.
		/// </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void UploadMultiple(string localDirectory, string remoteDirectory, 
            FileFilter filter, bool includeSubDirs)
		{
			if (!poolSettings.Enabled)
			{
				this.SyncUploadMultiple(localDirectory, remoteDirectory, filter, includeSubDirs);
				return;
			}
            
			// wait upon finish of async task
            ((FTPTask)this.BeginUploadMultiple(localDirectory, remoteDirectory, filter, includeSubDirs, null, null)).WaitForCompletion();
		}
        
        /// <summary>
        /// This function transfers all the files as selected in the filefilter from the supplied local directory
        /// to the current directory
        /// </summary>
        /// <param name="localDirectory">Path to local directory containing files to transfer</param>
        /// <param name="remoteDirectory">
        /// name of directory to create and upload local directory to
        /// </param>
        /// <param name="filter"> A callback to select the file</param>
        /// <param name="includeSubDirs">
        /// <code>true</code> to traverse local tree-structure and
        /// upload all files of matching names; <code>false</code> to just 
        /// transfer those files in <code>localDirectory</code>.
        /// </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.UploadMultiple, typeof(string), typeof(string), typeof(FileFilter), typeof(bool))]
        protected void SyncUploadMultiple(string localDirectory, string remoteDirectory, 
            FileFilter filter, bool includeSubDirs)
        {
            // wait until the main connection is available
            // and do the task there
            lock (clientLock)
            {
                // resolve local path
                string localDir = localDirectory;
                if (this.localDir != null)
                {
                    localDir = RelativePathToAbsolute(this.localDir, localDirectory);
                }

                rops.Put(localDir, remoteDirectory, filter,
                    detectTransferMode, includeSubDirs);
            }
        }
        
        /// <summary>
        /// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.UploadFile(string, string, WriteMode)" />.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginUploadFile(string localPath, string remoteFile, AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.UploadFile, true, callback, state, 
                localPath, remoteFile, WriteMode.Overwrite);
        }

        /// <summary>
        /// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.UploadFile(string, string, WriteMode)" />.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("Use BeginUploadFile(string, string, WriteMode, AsyncCallback, object)")]
        public virtual IAsyncResult BeginUploadFile(string localPath, string remoteFile, bool append, AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.UploadFile, true, callback, state, 
                localPath, remoteFile, append ? WriteMode.Append : WriteMode.Overwrite);
        }

        /// <summary>
        /// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.UploadFile(string, string, WriteMode)" />.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginUploadFile(string localPath, string remoteFile, WriteMode writeMode, 
            AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.UploadFile, true, callback, state, 
                localPath, remoteFile, writeMode);
        }

        /// <summary>
        /// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.UploadDirectory(string, string)" />.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginUploadDirectory(string localDirectory, string remoteDirectory, AsyncCallback callback, object state)
        {
            if (! pool.Enabled)
            {
                return BeginTask(MethodIdentifier.UploadDirectory, false, callback, state, localDirectory, remoteDirectory);
            }
            else 
            {
                // With pooling on, a directory upload runs as a synchronization of every file in
                // the tree. That is why EndUploadDirectory also accepts a Synchronize task.
                FTPSyncRules syncRules = FTPSyncRules.CreateAllFiles(
                    TransferDirection.UPLOAD, true);
                return this.BeginSynchronize(syncRules, localDirectory, remoteDirectory, 
                    callback, state);
            }
        }

        /// <summary>
        /// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.UploadDirectory(string, string)" />.
        /// </summary>
        /// <param name="asyncResult">The asynchronous uploaddirectory method.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void EndUploadDirectory(IAsyncResult asyncResult)
        {
            // Synchronize is accepted as well because BeginUploadDirectory returns a
            // synchronization task when the pool is enabled.
            CheckAsyncResult(asyncResult, MethodIdentifier.UploadDirectory, MethodIdentifier.Synchronize);
            ((FTPTask)asyncResult).WaitForCompletion();
        }
        
        /// <summary>
        /// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.UploadMultiple(string, string)" />.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginUploadMultiple(string localDirectory, string wildcard, 
            AsyncCallback callback, object state)
        {
            if (!pool.Enabled)
            {
                return BeginTask(MethodIdentifier.UploadMultiple, true, callback, state, 
                    localDirectory, wildcard);
            }

            FTPSyncRules syncRules = FTPSyncRules.CreateAllFiles(TransferDirection.UPLOAD, true);
            syncRules.FilterType = FTPFilterType.Wildcard;
            syncRules.FileNameFilter = wildcard;
            // Uploads set TransferAlways, so every matching file is sent whatever the comparison
            // rules decide. The download versions leave the value that CreateAllFiles gave.
            syncRules.TransferAlways = true;
            // A null server directory makes BeginSynchronize use the current ServerDirectory.
            return this.BeginSynchronize(syncRules, localDirectory, (string)null,
                callback, state);
        }

        /// <summary>
        /// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.UploadMultiple(string, FileFilter)" />.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginUploadMultiple(string localDirectory, FileFilter filter, AsyncCallback callback, object state)
        {
            if (!pool.Enabled)
            {
                return BeginTask(MethodIdentifier.UploadMultiple, true, callback, state, 
                    localDirectory, filter);
            }

            FTPSyncRules syncRules = FTPSyncRules.CreateAllFiles(TransferDirection.UPLOAD, true);
            syncRules.FilterType = FTPFilterType.Callback;
            syncRules.FilterCallback = filter;
            syncRules.TransferAlways = true;
            return this.BeginSynchronize(syncRules, localDirectory, (string) null,
                callback, state);
        }

        /// <summary>
        /// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.UploadMultiple(string, string, string, bool)" />.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginUploadMultiple(string localDirectory, string remoteDirectory, string wildcard, 
            bool includeSubDirs, AsyncCallback callback, object state)
        {
            if (!pool.Enabled)
            {
                return BeginTask(MethodIdentifier.UploadMultiple, true, callback, state,
                    localDirectory, remoteDirectory, wildcard, includeSubDirs);
            }

            FTPSyncRules syncRules = FTPSyncRules.CreateAllFiles(TransferDirection.UPLOAD, includeSubDirs);
            syncRules.FilterType = FTPFilterType.Wildcard;
            syncRules.FileNameFilter = wildcard;
            syncRules.TransferAlways = true;
            return this.BeginSynchronize(syncRules, localDirectory, remoteDirectory, callback, state);
        }

        /// <summary>
        /// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.UploadMultiple(string, string, FileFilter, bool)" />.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginUploadMultiple(string localDirectory, string remoteDirectory, FileFilter filter, 
			bool includeSubDirs, AsyncCallback callback, object state)
        {
            if (!pool.Enabled)
            {
                return BeginTask(MethodIdentifier.UploadMultiple, true, callback, state, 
                    localDirectory, remoteDirectory, filter, includeSubDirs);
            }

            FTPSyncRules syncRules = FTPSyncRules.CreateAllFiles(TransferDirection.UPLOAD, includeSubDirs);
            syncRules.FilterType = FTPFilterType.Callback;
            syncRules.FilterCallback = filter;
            syncRules.TransferAlways = true;
            return this.BeginSynchronize(syncRules, localDirectory, remoteDirectory, callback, state);
        }

        /// <summary>
        /// Blocks until the upload file operation is complete. Must be called after the asynchronous
        /// upload file has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginUploadFile"/>(..).
        /// An exception thrown by <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.UploadFile" /> is thrown
        /// by this method.
        /// </summary>
		/// <param name="asyncResult">The asynchronous uploadfile operation.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void EndUploadFile(IAsyncResult asyncResult)
		{
			CheckAsyncResult(asyncResult, MethodIdentifier.UploadFile);
            ((FTPTask)asyncResult).WaitForCompletion();
		}

        /// <summary>
        /// Blocks until the upload multiple operation is complete. Must be called after the asynchronous
        /// upload multiple has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginUploadMultiple"/>(..).
        /// An exception thrown by <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.UploadMultiple" /> is thrown
        /// by this method.
        /// </summary>
		/// <param name="asyncResult">The asynchronous uploadmultiple operation.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void EndUploadMultiple(IAsyncResult asyncResult)
		{
			// Synchronize is accepted because, with pooling on, every BeginUploadMultiple overload
			// returns a synchronization task.
			CheckAsyncResult(asyncResult, MethodIdentifier.UploadMultiple, MethodIdentifier.Synchronize);
            ((FTPTask)asyncResult).WaitForCompletion();
		}
		#endregion
        #region UploadStream methods		
		/// <summary>
		/// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.UploadStream(Stream, string)" />.
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginUploadStream(Stream srcStream, string remoteFile, AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.UploadStream, true, callback, state, 
                srcStream, remoteFile);
        }

        /// <summary>
        /// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.UploadStream(Stream, string, bool)" />.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginUploadStream(Stream srcStream, string remoteFile, bool append, AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.UploadStream, true, callback, state, 
                srcStream, remoteFile, append);
        }

        /// <summary>
        /// Blocks until the upload file operation is complete. Must be called after the asynchronous
        /// upload file has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginUploadStream"/>(..).
        /// An exception thrown by <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.UploadStream" /> is thrown
        /// by this method.
        /// </summary>
		/// <param name="asyncResult">The asynchronous uploadstream operation.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void EndUploadStream(IAsyncResult asyncResult)
        {
            CheckAsyncResult(asyncResult, MethodIdentifier.UploadStream);
            ((FTPTask)asyncResult).WaitForCompletion();
        }
        #endregion
        #region UploadBytes methods
		/// <summary>
		/// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.UploadByteArray(byte[], string)" />.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginUploadByteArray(byte[] bytes, string remoteFile, AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.UploadByteArray, true, callback, state, 
                bytes, remoteFile);
		}

		/// <summary>
		/// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.UploadByteArray(byte[], string, bool)" />.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginUploadByteArray(byte[] bytes, string remoteFile, bool append, 
            AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.UploadByteArray, true, callback, state, 
                bytes, remoteFile, append);
		}

        /// <summary>
        /// Blocks until the upload byte array operation is complete. Must be called after the asynchronous
        /// upload file has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginUploadByteArray"/>(..).
        /// An exception thrown by <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.UploadByteArray" /> is thrown
        /// by this method.
        /// </summary>
		/// <param name="asyncResult">The asynchronous uploadbytearray operation.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void EndUploadByteArray(IAsyncResult asyncResult)
		{
			CheckAsyncResult(asyncResult, MethodIdentifier.UploadByteArray);
            ((FTPTask)asyncResult).WaitForCompletion();
		}
		#endregion
		#endregion
	
		#region DownloadXYZ methods
        #region DownloadStream methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.DownloadStream, typeof(Stream), typeof(string))]
        public override void DownloadStream(Stream destStream, string remoteFile)
        {
            base.DownloadStream(destStream, remoteFile);
        }
        #endregion
        #region DownloadBytes methods		
		/// <summary>
		/// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.DownloadByteArray()" />.
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginDownloadByteArray(string remoteFile, AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.DownloadByteArray, true, callback, state, 
                remoteFile);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.DownloadByteArray, typeof(string))]
        public override byte[] DownloadByteArray(string remoteFile)
        {
            return base.DownloadByteArray(remoteFile);
        }

		/// <summary>
		/// Blocks until the down byte array operation is complete. Must be called after the asynchronous
		/// download byte array has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginDownloadByteArray(string, AsyncCallback, object)"/>(..).
		/// An exception thrown by <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.DownloadByteArray(string)" /> is thrown
		/// by this method.
		/// </summary>
		/// <param name="asyncResult">The asynchronous downloadbytearray operation.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual byte[] EndDownloadByteArray(IAsyncResult asyncResult)
		{
			CheckAsyncResult(asyncResult, MethodIdentifier.DownloadByteArray);
			// CheckAsyncResult has already confirmed a DownloadByteArray task, so the result is
			// the downloaded byte array.
			return (byte[]) ((FTPTask) asyncResult).GetResult();
		}
		#endregion
        #region DownloadFile methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void DownloadFile(string localPath, string remoteFile)
        {
            if (! poolSettings.Enabled)
            {
                // A new TransferParameters supplies the HTTP method and parameters that are used
                // when the protocol is HTTP.
                SyncDownloadFile(localPath, remoteFile, WriteMode.Overwrite, new TransferParameters());
                return;
            }

            // wait upon finish of async task
            ((FTPTask)this.BeginDownloadFile(localPath, remoteFile, null, null)).WaitForCompletion();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DownloadFile(string localPath, string remoteFile, TransferParameters transferParams)
        {
            if (!poolSettings.Enabled)
            {
                SyncDownloadFile(localPath, remoteFile, WriteMode.Overwrite, transferParams);
                return;
            }

            // wait upon finish of async task
            ((FTPTask)this.BeginDownloadFile(localPath, remoteFile, transferParams, null, null)).WaitForCompletion();
        }
        
		/// <summary>
		/// Transfers a file from the server to the local system.
		/// </summary>
		/// <param name="localPath">Path and file-name to give local file</param>
		/// <param name="remoteFile">Name of remote file</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.DownloadFile, typeof(string), typeof(string), typeof(WriteMode), typeof(TransferParameters))]
        protected void SyncDownloadFile(string localPath, string remoteFile, WriteMode writeMode, TransferParameters transferParams)
		{
			// wait until the main connection is available
			// and do the task there
			lock(clientLock)
			{
                // always throw exception if no retry
                if (retryCount == 0) 
                {
                    if (((object)Protocol).Equals((object)FileTransferProtocol.HTTP))
                    {
                        ((HttpClient)ActiveClient).HttpMethod = transferParams.HttpMethod;
                        ((HttpClient)ActiveClient).HttpParameters.Clear();
                        ((HttpClient)ActiveClient).HttpParameters.Add(
                            transferParams.HttpParameters);
                    }
                    base.DownloadFile(localPath, remoteFile, writeMode);
                    if (((object)Protocol).Equals((object)FileTransferProtocol.HTTP))
                    {
                        ((HttpClient)ActiveClient).HttpMethod = HttpMethod.GET;
                        ((HttpClient)ActiveClient).HttpParameters.Clear();
                    }
                } else
                {
                    // Attempts are counted the same way as in SyncUploadFile: RetryCount 3 allows
                    // up to four attempts, and later binary attempts resume.
                    int attempts = 1;
                    while (true)
                    {
                        try
                        {
                            // switch to resume if binary and not first pass
                            if (attempts > 1 && this.TransferType == FTPTransferType.BINARY)
                            {
                                writeMode = WriteMode.Resume;
                            }

                            log.Debug("Attempt #" + attempts);
                            // The HTTP method and parameters are applied again on every attempt,
                            // replacing whatever an earlier transfer left on the shared
                            // HttpClient.
                            if (((object)Protocol).Equals((object)FileTransferProtocol.HTTP))
                            {
                                // the asynchronous calls pass no parameters: a plain GET, as DownloadFile's
                                transferParams = transferParams ?? new TransferParameters();
                                ((HttpClient)ActiveClient).HttpMethod = transferParams.HttpMethod;
                                ((HttpClient)ActiveClient).HttpParameters.Clear();
                                ((HttpClient)ActiveClient).HttpParameters.Add(
                                    transferParams.HttpParameters);
                            } 
                            
                            // A closed connection is turned into an IOException so that it is
                            // retried like any other network failure.
                            if (IsConnected)
                            {
                                base.DownloadFile(localPath, remoteFile, writeMode);
                                break;
                            }
                            else 
                            {
                                log.Warn("Connection broken - attempt failed");
                                // throw exception so we go through the exception processing below
                                throw new IOException("Connection broken");
                            }
                        }
                        catch (Exception ex)
                        {
                            if (ProcessTransferException(ex, attempts))                     
                            {
                                attempts++;
                            }
                            else 
                            {
                                throw;          // make sure stack trace is preserved
                            }
                        }
                    }

                    // Revert the transfer parameters to the default state
                    if (((object)Protocol).Equals((object)FileTransferProtocol.HTTP))
                    {
                        ((HttpClient)ActiveClient).HttpMethod = HttpMethod.GET;
                        ((HttpClient)ActiveClient).HttpParameters.Clear();
                    }
                }
                // Downloads are always checked as non-append, so with IntegrityCheckTransfers on,
                // every binary FTP download is verified before this method returns.
                IntegrityCheckTransfer(localPath, remoteFile, false);
            }
		}
        #endregion
        #region DownloadDirectory methods

        /// <summary>
		/// Transfers a remote directory and its contents to the supplied local directory.
		/// </summary>
		/// <param name="localDirectory">
		/// Path to local directory to transfer file to
		/// </param>
		/// <param name="remoteDirectory">
		/// Path to remote directory hosting files to transfer
		/// </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.DownloadDirectory, typeof(string), typeof(string))]
        public virtual void DownloadDirectory(string localDirectory, string remoteDirectory)
		{
			DownloadMultiple(localDirectory, remoteDirectory, "*", true);
		}
		
		/// <summary>
		/// Transfers all the files that match the supplied wildcard-expression from the current server directory 
		/// to the supplied local directory.
		/// </summary>
		/// <param name="localDirectory">Path to local directory to transfer file to</param>
		/// <param name="wildcard">File-name expression </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DownloadMultiple(string localDirectory, string wildcard)
		{
			if (!poolSettings.Enabled)
			{
                this.SyncDownloadMultiple(localDirectory, wildcard);
				return;
			}

			// wait upon finish of async task
            ((FTPTask)this.BeginDownloadMultiple(localDirectory, wildcard, null, null)).WaitForCompletion();
		}

		/// <summary>
		/// Transfers all the files that match the supplied wildcard-expression from the server to the the supplied local directory.
		/// </summary>
		/// <param name="localDirectory">Path to local directory to transfer file to</param>
		/// <param name="wildcard">File-name expression </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.DownloadMultiple, typeof(string), typeof(string))]
        protected void SyncDownloadMultiple(string localDirectory, string wildcard)
        {
			// wait until the main connection is available
			// and do the task there
			lock(clientLock)
			{
                // resolve local path
                string localDir = localDirectory;
                if (this.localDir != null) 
                {
                    localDir = RelativePathToAbsolute(this.localDir, localDirectory);
                }

                rops.GetFilesFromCurrentDir(localDir, wildcard,	detectTransferMode);
			}
		}

        /// <summary>
        /// Transfers all the files that match the supplied filter from the server to the the supplied local directory.
        /// </summary>
        /// <param name="localDirectory">Path to local directory to transfer file to</param>
        /// <param name="filter">Filter for selecting which files to transfer</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DownloadMultiple(string localDirectory, FileFilter filter)
        {
            if (!poolSettings.Enabled)
            {
                this.SyncDownloadMultiple(localDirectory, filter);
                return;
            }

            // wait upon finish of async task
            ((FTPTask)this.BeginDownloadMultiple(localDirectory, filter, null, null)).WaitForCompletion();
        }

        /// <summary>
        /// Transfers all the files that match the supplied filter from the server to the the supplied local directory.
        /// </summary>
        /// <param name="localDirectory">Path to local directory to transfer file to</param>
        /// <param name="filter">Filter for selecting which files to transfer</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.DownloadMultiple, typeof(string), typeof(FileFilter))]
        protected void SyncDownloadMultiple(string localDirectory, FileFilter filter)
        {
            // wait until the main connection is available
            // and do the task there
            lock (clientLock)
            {
                // resolve local path
                string localDir = localDirectory;
                if (this.localDir != null)
                {
                    localDir = RelativePathToAbsolute(this.localDir, localDirectory);
                }

                rops.GetFilesFromCurrentDir(localDir, filter, detectTransferMode);
            }
        }
		/// <summary>
		/// Transfers each of the files constituting the tree rooted at the supplied remote directory to the supplied local directory.
		/// Files that do not already exist in the local directory will be created.
		/// </summary>
		/// 
		/// <param name="localDirectory">Path to local directory to transfer file to</param>
		/// <param name="remoteDirectory">Path to remote directory hosting files to transfer</param>
		/// <param name="wildcard">File-name expression indicating which files to transfer in each directory</param>
		/// <param name="includeSubDirs">
		/// <code>true</code> to traverse remote directory tree and
		/// download all files of matching names; <code>false</code> to just transfer those files
		/// in <code>remoteDirectory</code>.
		/// </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DownloadMultiple(string localDirectory, string remoteDirectory, 
            string wildcard, bool includeSubDirs)
        {
			if (!poolSettings.Enabled)
			{
                this.SyncDownloadMultiple(localDirectory, remoteDirectory, wildcard, includeSubDirs);
				return;
			}

			// wait upon finish of async task
            ((FTPTask)this.BeginDownloadMultiple(localDirectory, remoteDirectory, wildcard, includeSubDirs, null, null)).WaitForCompletion();
		}
	
		/// <summary>
		/// Transfers each of the files constituting the tree rooted at the supplied remote directory to the supplied local directory.
		/// Files that do not already exist in the local directory will be created.
		/// </summary>
		/// <param name="localDirectory">Path to local directory to transfer file to</param>
		/// <param name="remoteDirectory">Path to remote directory hosting files to transfer</param>
		/// <param name="wildcard">File-name expression indicating which files to transfer in each directory</param>
		/// <param name="includeSubDirs">
		/// <code>true</code> to traverse remote directory tree and
		/// download all files of matching names; <code>false</code> to just transfer those files
		/// in <code>remoteDirectory</code>.
		/// </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.DownloadMultiple, typeof(string), typeof(string), typeof(string), typeof(bool))]
        protected void SyncDownloadMultiple(string localDirectory, string remoteDirectory, 
            string wildcard, bool includeSubDirs)
        {
			// wait until the main connection is available
			// and do the task there
			lock(clientLock)
			{
                // resolve local path
                string localDir = localDirectory;
                if (this.localDir != null) 
                {
                    localDir = RelativePathToAbsolute(this.localDir, localDirectory);
                }

                rops.Get(localDir, remoteDirectory, wildcard,
					detectTransferMode, includeSubDirs);
			}
		}

		/// <summary>
		/// Transfers each of the files constituting the tree rooted at the supplied remote directory to the supplied local directory.
		/// Files that do not already exist in the local directory will be created.
		/// </summary>
		/// <param name="localDirectory">Path to local directory to transfer file to</param>
		/// <param name="remoteDirectory">Path to remote directory hosting files to transfer</param>
		/// <param name="filter">Filter for selecting which files to transfer</param>
		/// <param name="includeSubDirs">
		/// <code>true</code> to traverse remote directory tree and
		/// download all files of matching names; <code>false</code> to just transfer those files
		/// in <code>remoteDirectory</code>.
		/// </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DownloadMultiple(string localDirectory, string remoteDirectory, 
            FileFilter filter, bool includeSubDirs)
        {
			if (!poolSettings.Enabled)
			{
				this.SyncDownloadMultiple(localDirectory, remoteDirectory, filter, includeSubDirs);
				return;
			}

			// wait upon finish of async task
            ((FTPTask)this.BeginDownloadMultiple(localDirectory, remoteDirectory, filter, includeSubDirs, null, null)).WaitForCompletion();
		}
	
		/// <summary>
		/// Transfers each of the files constituting the tree rooted at the supplied remote directory to the supplied local directory.
		/// Files that do not already exist in the local directory will be created.
		/// </summary>
		/// <param name="localDirectory">Path to local directory to transfer file to</param>
		/// <param name="remoteDirectory">Path to remote directory hosting files to transfer</param>
		/// <param name="filter">Filter for selecting which files to transfer</param>
		/// <param name="includeSubDirs">
		/// <code>true</code> to traverse remote directory tree and
		/// download all files of matching names; <code>false</code> to just transfer those files
		/// in <code>remoteDirectory</code>.
		/// </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.DownloadMultiple, typeof(string), typeof(string), typeof(FileFilter), typeof(bool))]
        protected void SyncDownloadMultiple(string localDirectory, string remoteDirectory, 
            FileFilter filter, bool includeSubDirs)
        {
			// wait until the main connection is available
			// and do the task there
			lock(clientLock)
			{
                // resolve local path
                string localDir = localDirectory;
                if (this.localDir != null) 
                {
                    localDir = RelativePathToAbsolute(this.localDir, localDirectory);
                }

                rops.Get(localDir, remoteDirectory, filter,
					detectTransferMode, includeSubDirs);
			}
		}

        /// <summary>
        /// Asynchronous method to <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.DownloadFile(string, string)" />.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginDownloadFile(string localPath, string remoteFile, AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.DownloadFile, true, callback, state, 
                localPath, remoteFile, WriteMode.Overwrite, new TransferParameters());
        }

        /// <summary>
        /// Asynchronous method to <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.DownloadFile(string, string, WriteMode)" />.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginDownloadFile(string localPath, string remoteFile, WriteMode writeMode,
            AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.DownloadFile, true, callback, state,
                localPath, remoteFile, writeMode, new TransferParameters());
        }

        /// <summary>
        /// Asynchronous method to <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.DownloadFile(string, string, TransferParameters)" />.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginDownloadFile(string localPath, string remoteFile, 
            TransferParameters transferParams, AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.DownloadFile, true, callback, state,
                localPath, remoteFile, WriteMode.Overwrite, transferParams);
        }

		///	<summary>
		/// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.DownloadDirectory(string, string)" />.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginDownloadDirectory(string localDirectory, string remoteDirectory, 
            AsyncCallback callback, object state)
        {
            if (!pool.Enabled)
            {
                return BeginTask(MethodIdentifier.DownloadDirectory, false, callback, state,
                    localDirectory, remoteDirectory);
            }

            FTPSyncRules syncRules = FTPSyncRules.CreateAllFiles(
                TransferDirection.DOWNLOAD, true);
            return this.BeginSynchronize(syncRules, localDirectory, remoteDirectory,
                callback, state);
        }

        /// <summary>
        /// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.DownloadMultiple(string, string)" />.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginDownloadMultiple(string localDirectory, string wildcard,
            AsyncCallback callback, object state)
        {
            if (!pool.Enabled)
            {
                return BeginTask(MethodIdentifier.DownloadMultiple, true, callback, state,
                    localDirectory, wildcard);
            }

            // Unlike the upload versions, TransferAlways is not set here, so the comparison rules
            // decide which files are fetched.
            FTPSyncRules syncRules = FTPSyncRules.CreateAllFiles(
                TransferDirection.DOWNLOAD, true);
            syncRules.FilterType = FTPFilterType.Wildcard;
            syncRules.FileNameFilter = wildcard;
            return this.BeginSynchronize(syncRules, localDirectory, (string) null,
                callback, state);
        }

        /// <summary>
        /// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.DownloadMultiple(string, FileFilter)" />.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginDownloadMultiple(string localDirectory, FileFilter filter,
            AsyncCallback callback, object state)
        {
            if (!pool.Enabled)
            {
                return BeginTask(MethodIdentifier.DownloadMultiple, true, callback, state,
                    localDirectory, filter);
            }

            FTPSyncRules syncRules = FTPSyncRules.CreateAllFiles(
                TransferDirection.DOWNLOAD, true);
            syncRules.FilterType = FTPFilterType.Callback;
            syncRules.FilterCallback = filter;
            return this.BeginSynchronize(syncRules, localDirectory, (string) null,
                callback, state);
        }
		
		/// <summary>
		/// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.DownloadMultiple(string, string, string, bool)" />.
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginDownloadMultiple(string localDirectory, string remoteDirectory, string wildcard,
            bool includeSubDirs, AsyncCallback callback, object state)
        {
            if (!pool.Enabled)
            {
                return BeginTask(MethodIdentifier.DownloadMultiple, true, callback, state,
                    localDirectory, remoteDirectory, wildcard, includeSubDirs);
            }

            FTPSyncRules syncRules = FTPSyncRules.CreateAllFiles(
                TransferDirection.DOWNLOAD, includeSubDirs);
            syncRules.FilterType = FTPFilterType.Wildcard;
            syncRules.FileNameFilter = wildcard;
            return this.BeginSynchronize(syncRules, localDirectory, remoteDirectory,
                callback, state);
        }
        
        /// <summary>
        /// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.DownloadMultiple(string, string, FileFilter, bool)" />.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginDownloadMultiple(string localDirectory, string remoteDirectory, FileFilter filter,
            bool includeSubDirs, AsyncCallback callback, object state)
        {
            if (!pool.Enabled)
            {
                return BeginTask(MethodIdentifier.DownloadMultiple, true, callback, state,
                    localDirectory, remoteDirectory, filter, includeSubDirs);
            }

            FTPSyncRules syncRules = FTPSyncRules.CreateAllFiles(
                TransferDirection.DOWNLOAD, includeSubDirs);
            syncRules.FilterType = FTPFilterType.Callback;
            syncRules.FilterCallback = filter;
            return this.BeginSynchronize(syncRules, localDirectory, remoteDirectory,
                callback, state);
        }
		
		/// <summary>
		/// Blocks until the download file operation is complete. Must be called after the asynchronous
		/// download file has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginDownloadFile(string, string, AsyncCallback, object)"/>(..).
		/// An exception thrown by <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.DownloadFile(string, string)" /> is thrown
		/// by this method.
		/// </summary>
		/// <param name="asyncResult">The asynchronous downloadfile operation.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void EndDownloadFile(IAsyncResult asyncResult)
		{
			CheckAsyncResult(asyncResult, MethodIdentifier.DownloadFile);
            ((FTPTask)asyncResult).WaitForCompletion();
		}

		/// <summary>
		/// Blocks until the download directory operation is complete. Must be called after the asynchronous
		/// download directory has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginDownloadDirectory"/>(..).
		/// An exception thrown by <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.DownloadDirectory" /> is thrown
		/// by this method.
		/// </summary>
		/// <param name="asyncResult">The asynchronous downloaddirectory operation.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void EndDownloadDirectory(IAsyncResult asyncResult)
		{
			// Synchronize is accepted because, with pooling on, BeginDownloadDirectory returns a
			// synchronization task.
			CheckAsyncResult(asyncResult, MethodIdentifier.DownloadDirectory, MethodIdentifier.Synchronize);
            ((FTPTask)asyncResult).WaitForCompletion();
		}

		/// <summary>
		/// Blocks until the download multiple operation is complete. Must be called after the asynchronous
		/// download multiple has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginDownloadMultiple"/>(..).
		/// An exception thrown by <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.DownloadMultiple" /> is thrown
		/// by this method.
		/// </summary>
		/// <param name="asyncResult">The asynchronous downloadmultiple operation.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void EndDownloadMultiple(IAsyncResult asyncResult)
		{
			// Synchronize is accepted because, with pooling on, BeginDownloadMultiple returns a
			// synchronization task.
			CheckAsyncResult(asyncResult, MethodIdentifier.DownloadMultiple, MethodIdentifier.Synchronize);
            ((FTPTask)asyncResult).WaitForCompletion();
		}
		#endregion
        #region DownloadStream methods		
		/// <summary>
		/// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.DownloadStream(Stream, string)" />.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginDownloadStream(Stream destStream, string remoteFile, 
            AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.DownloadStream, true, callback, state,
                destStream, remoteFile);
		}

        /// <summary>
        /// Blocks until the download file operation is complete. Must be called after the asynchronous
        /// download file has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginDownloadStream"/>(..).
        /// An exception thrown by <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.DownloadStream" /> is thrown
        /// by this method.
        /// </summary>
		/// <param name="asyncResult">The asynchronous downloadstream operation.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void EndDownloadStream(IAsyncResult asyncResult)
		{
			CheckAsyncResult(asyncResult, MethodIdentifier.DownloadStream);
            ((FTPTask)asyncResult).WaitForCompletion();
		}
		#endregion
	    #endregion
        #region Delete methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.DeleteFile, typeof(string))]
        public override bool DeleteFile(string remoteFile)
        {
            return base.DeleteFile(remoteFile);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.DeleteDirectory, typeof(string))]
        public override void DeleteDirectory(string directory)
        {
            base.DeleteDirectory (directory);
        }

        /// <summary>
		/// Deletes all files matching the supplied wildcard-expression from the current server directory.
		/// </summary>
		/// <param name="wildcard">File-name wildcard expression </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.DeleteMultipleFiles, typeof(string))]
        public virtual void DeleteMultipleFiles(string wildcard)
		{
			// wait until the main connection is available
			// and do the task there
			lock(clientLock)
			{
                rops.DeleteFilesCurrentDir(wildcard);
			}
		}

		/// <summary>
		/// Deletes all files matching the supplied filter from the current server directory.
		/// </summary>
		/// <param name="filter">filter for selecting which files to delete</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.DeleteMultipleFiles, typeof(FileFilter))]
        public virtual void DeleteMultipleFiles(FileFilter filter)
        {
			// wait until the main connection is available
			// and do the task there
			lock(clientLock)
			{
                rops.DeleteFilesCurrentDir(filter);
			}
		}

		/// <summary>
		/// Deletes any files matching the supplied file-name expression from the supplied remote directory.
		/// </summary>
		
		/// <param name="remoteDirectory">Directory from which to delete files</param>
		/// <param name="wildcard">File-name wildcard expression</param>
		/// <param name="includeSubDirs">
		/// <code>true</code> to traverse remote directory tree and
		/// delete all files of matching names; <code>false</code> to just delete those files
		/// in <code>remoteDirectory</code>.
		/// </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.DeleteMultipleFiles, typeof(string), typeof(string), typeof(bool))]
        public virtual void DeleteMultipleFiles(string remoteDirectory, string wildcard, bool includeSubDirs)
		{
			// wait until the main connection is available
			// and do the task there
			lock(clientLock)
			{
                rops.DeleteFiles(remoteDirectory, wildcard, includeSubDirs);
			}
		}

		/// <summary>
		/// Deletes any files matching the supplied file-name filter from the supplied remote directory.
		/// </summary>
		
		/// <param name="remoteDirectory">Directory from which to delete files</param>
		/// <param name="filter">Filter for selecting which files to transfer</param>
		/// <param name="includeSubDirs">
		/// <code>true</code> to traverse remote directory tree and
		/// delete all files for which the filter returns true; 
		/// <code>false</code> to just delete those files
		/// in <code>remoteDirectory</code>.
		/// </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.DeleteMultipleFiles, typeof(string), typeof(FileFilter), typeof(bool))]
        public virtual void DeleteMultipleFiles(string remoteDirectory, FileFilter filter, bool includeSubDirs)
        {
			// wait until the main connection is available
			// and do the task there
			lock(clientLock)
			{
                rops.DeleteFiles(remoteDirectory, filter, includeSubDirs);
			}
		}
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.DeleteDirectoryTree, typeof(string))]
        public virtual void DeleteDirectoryTree(string remoteDirectory)
		{
			// wait until the main connection is available
			// and do the task there
			lock(clientLock)
			{
				Exception ex = null;
				bool cancelled = false;
				try
				{
                    // A handler returning false cancels the delete, and DeletedDirectory is then
                    // raised with cancelled set.
                    if (OnDeletingDirectory(remoteDirectory))
                    {
                        // do the delete
                        rops.Delete(remoteDirectory);
                    }
                    else 
                    {
                        // delete was cancelled
				        cancelled = true;
                    }
				}
				catch(Exception e)
				{
					ex = e;
					throw;
				}
				finally 
				{
					// This is always raised, carrying the exception when one occurred; the
					// exception itself is still rethrown.
					OnDeletedDirectory(remoteDirectory, cancelled, ex);
				}
            }
		}

        /// <summary>
        /// Asynchronous method to <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.DeleteMultipleFiles(string)" />.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginDeleteMultipleFiles(string wildcard, AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.DeleteMultipleFiles, false, callback, state, wildcard);
        }

		/// <summary>
		/// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.DeleteMultipleFiles(FileFilter)" />.
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginDeleteMultipleFiles(FileFilter filter, AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.DeleteMultipleFiles, false, callback, state, filter);
        }

		/// <summary>
		/// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.DeleteMultipleFiles(string, string, bool)" />.
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginDeleteMultipleFiles(string remoteDirectory, string wildcard, bool includeSubDirs, 
            AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.DeleteMultipleFiles, false, callback, state, 
                remoteDirectory, wildcard, includeSubDirs);
        }

		/// <summary>
		/// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.DeleteMultipleFiles(string, FileFilter, bool)" />.
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginDeleteMultipleFiles(string remoteDirectory, FileFilter filter, bool includeSubDirs,
            AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.DeleteMultipleFiles, false, callback, state,
                remoteDirectory, filter, includeSubDirs);
        }

		/// <summary>
		/// Blocks until the delete multiple files operation is complete. Must be called after the asynchronous
		/// delete multiple files has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginDeleteMultipleFiles"/>(..).
		/// An exception thrown by <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.DeleteMultipleFiles" /> is thrown
		/// by this method.
		/// </summary>
		/// <param name="asyncResult">The asynchronous deletemultiple operation.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void EndDeleteMultipleFiles(IAsyncResult asyncResult)
		{
			CheckAsyncResult(asyncResult, MethodIdentifier.DeleteMultipleFiles);
            ((FTPTask)asyncResult).WaitForCompletion();
		}

		///	<summary>
		/// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.DeleteDirectory(string)" />.
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginDeleteDirectory(string remoteDirectory, AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.DeleteDirectory, false, callback, state, remoteDirectory);
        }

		/// <summary>
		/// Blocks until the delete directory operation is complete. Must be called after the asynchronous
		/// delete directory has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginDeleteDirectory" />(..).
		/// An exception thrown by <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.DeleteDirectory(string)" /> is thrown
		/// by this method.
		/// </summary>
		/// <param name="asyncResult">The asynchronous deletedirectory operation.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void EndDeleteDirectory(IAsyncResult asyncResult)
		{
			CheckAsyncResult(asyncResult, MethodIdentifier.DeleteDirectory);
            ((FTPTask)asyncResult).WaitForCompletion();
		}
		#endregion
        #region Synchronization methods

        /// <summary>
        /// Synchronizes the current local and server directories. Refer to <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.DefaultSyncRules"/>
        /// for details on synchronization options that were used.
        /// </summary>
        /// <returns>The result of the synchronization operation.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FTPSyncResults Synchronize()
        {
            return Synchronize(null, null, null);
        }

        /// <summary>
        /// Synchronizes the supplied local and server directories. Refer to <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.DefaultSyncRules"/>
        /// for details on synchronization options.
        /// </summary>
        /// <param name="localDirectory">The local directory to synchronize.</param>
        /// <param name="serverDirectory">The server directory to synchronize (path is 
        /// loosely-typed - AS/400 format also allowed).</param>
        /// <returns>The result of the synchronization operation</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FTPSyncResults Synchronize(string localDirectory, string serverDirectory)
        {
            return Synchronize(localDirectory, serverDirectory, null);
        }

        /// <summary>
        /// Synchronizes the current local and server directories using the supplied <see cref="EnterpriseDT.Net.Ftp.FTPSyncRules"/>.
        /// </summary>
        /// <param name="syncRules">Rules that specify the details of synchronization.</param>
        /// <returns>The result of the synchronization operation.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FTPSyncResults Synchronize(FTPSyncRules syncRules)
        {
            return Synchronize(null, null, syncRules);
        }

        /// <summary>
        /// Synchronizes the supplied directories using the supplied <see cref="EnterpriseDT.Net.Ftp.FTPSyncRules"/>.
        /// </summary>
        /// <param name="localDirectory">The local directory to synchronize.</param>
        /// <param name="serverDirectory">The server directory to synchronize (path is 
        /// loosely-typed - AS/400 format also allowed).</param>
        /// <param name="syncRules">Rules that specify the details of synchronization.</param>
        /// <returns>The result of the synchronization operation</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FTPSyncResults Synchronize(string localDirectory, string serverDirectory, 
            FTPSyncRules syncRules)
        {
            // Null arguments fall back to DefaultSyncRules, LocalDirectory and ServerDirectory.
            CheckConnection(true);
            return this.synchronizer.Synchronize(
                syncRules != null ? syncRules : this.defaultSyncRules, 
                localDirectory != null ? localDirectory : LocalDirectory,
                serverDirectory != null ? serverDirectory : ServerDirectory);
        }

        /// <summary>
        /// Asynchronously synchronizes the current local and server directories.
        /// Refer to <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.DefaultSyncRules"/>
        /// for details on synchronization options that will be used.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginSynchronize(AsyncCallback callback, object state)
        {
            return BeginSynchronize(null, null, null, callback, state);
        }

        /// <summary>
        /// Asynchronously synchronizes the supplied local and server directories. Refer to 
        /// <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.DefaultSyncRules"/>
        /// for details on synchronization options.
        /// </summary>
        /// <param name="localDirectory">The local directory to synchronize.</param>
        /// <param name="serverDirectory">The server directory to synchronize (path is 
        /// loosely-typed - AS/400 format also allowed).</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginSynchronize(string localDirectory, string serverDirectory, 
            AsyncCallback callback, object state)
        {
            return BeginSynchronize(null, localDirectory, serverDirectory, callback, state);
        }

        /// <summary>
        /// Asynchronously synchronizes the current local and server directories using the supplied 
        /// <see cref="EnterpriseDT.Net.Ftp.FTPSyncRules"/>.
        /// </summary>
        /// <param name="syncRules">Rules that specify the details of synchronization.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginSynchronize(FTPSyncRules syncRules, AsyncCallback callback, object state)
        {
            return BeginSynchronize(syncRules, null, null, callback, state);
        }

        /// <summary>
        /// Asynchronously synchronizes the supplied directories using the supplied 
        /// <see cref="EnterpriseDT.Net.Ftp.FTPSyncRules"/>.
        /// </summary>
        /// <param name="localDirectory">The local directory to synchronize.</param>
        /// <param name="serverDirectory">The server directory to synchronize (path is 
        /// loosely-typed - AS/400 format also allowed).</param>
        /// <param name="syncRules">Rules that specify the details of synchronization.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginSynchronize(FTPSyncRules syncRules, string localDirectory, string serverDirectory,
            AsyncCallback callback, object state)
        {
            // handle nulls
            if (syncRules == null)
            {
                // Nulls fall back the same way as in the synchronous Synchronize.
                syncRules = this.defaultSyncRules;
            }
            if (localDirectory == null)
            {
                localDirectory = this.LocalDirectory;
            }
            if (serverDirectory == null)
            {
                serverDirectory = this.ServerDirectory;
            }

            return this.synchronizer.BeginSynchronize(syncRules, 
                localDirectory, serverDirectory, callback, state);
        }

        /// <summary>
        /// Completes an asynchronous synchronization - waits until the synchronization
        /// is complete, throwing any exception thrown.
        /// </summary>
        /// <param name="asyncResult">The asynchronous synchronization operation.</param>
        /// <returns>The result of the synchronization operation</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual FTPSyncResults EndSynchronize(IAsyncResult asyncResult)
        {
            return this.synchronizer.EndSynchronize(asyncResult);
        }
		#endregion
	    #region Other FTP/FTPS methods
        /// <summary>
        /// Sends the supplied ftp command with the supplied arguments, appending to 
        /// the name of the current control command prefixed with 
        /// SITE, and returns the server's reply.
        /// </summary>
        /// <param name="command">FTP command.</param>
        /// <param name="arguments">Arguments to the command.</param>
        /// <returns>The reply object from the SITE target.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.InvokeSiteCommand, typeof(string), typeof(string[]))]
        public override FTPReply InvokeSiteCommand(string command, params string[] arguments)
        {
            return base.InvokeSiteCommand (command, arguments);
        }

        /// <summary>
        /// Sends the supplied command to the server and ensuure the last
        /// line of the reply has one of the codes supplied.
        /// </summary>
        /// <param name="command">The FTP command to be sent</param>
        /// <param name="validCodes">Valid reply codes</param>
        /// <returns>reply object from request</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.InvokeFTPCommand, typeof(string), typeof(string[]))]
        public override FTPReply InvokeFTPCommand(string command, params string[] validCodes)
        {
            return base.InvokeFTPCommand (command, validCodes);
        }

        /// <summary>
        /// Get the features supported by the server.
        /// </summary>
        /// <returns>the features the server supports</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.GetFeatures)]
        public override String[] GetFeatures()
        {
            return base.GetFeatures();
        }

        /// <summary>
        /// Gets the system type returned by the server
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.GetSystemType)]
        public override String GetSystemType()
        {
            return base.GetSystemType();
        }

        /// <summary>
        /// Returns the help for the supplied site command.
        /// </summary>
        /// <param name="command">command</param>
        /// <returns>command's response to HELP command</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.GetCommandHelp, typeof(String))]
        public override String GetCommandHelp(String command)
        {
            return base.GetCommandHelp(command);
        }
		/// <summary>
		/// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.InvokeFTPCommand" />.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginInvokeFTPCommand(String command, String[] validCodes, 
            AsyncCallback callback, object state)
        {
            CheckFTPType(true);
            return BeginTask(MethodIdentifier.InvokeFTPCommand, false, callback, state, 
                command, validCodes);
        }

        /// <summary>
        /// Blocks until the FTP command is complete. Must be called after the asynchronous
        /// invoke FTP Command has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginInvokeFTPCommand(String, string[], AsyncCallback, object)"/>(..).
        /// An exception thrown by <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.InvokeFTPCommand(String, string[])" /> is thrown
        /// by this method.
        /// </summary>
		/// <param name="asyncResult">The asynchronous invoke ftp command.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public virtual FTPReply EndInvokeFTPCommand(IAsyncResult asyncResult)
		{
            CheckFTPType(true);
			CheckAsyncResult(asyncResult, MethodIdentifier.InvokeFTPCommand);
            ((FTPTask)asyncResult).WaitForCompletion();
            return (FTPReply) ((FTPTask)asyncResult).GetResult();
		}

		/// <summary>
		/// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.InvokeSiteCommand" />.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginInvokeSiteCommand(String command, String[] arguments, 
            AsyncCallback callback, object state)
        {
            CheckFTPType(true);
            return BeginTask(MethodIdentifier.InvokeSiteCommand, false, callback, state, 
                command, arguments);
        }

        /// <summary>
        /// Blocks until the site command is complete. Must be called after the asynchronous
        /// invoke site Command has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginInvokeSiteCommand(String, string[], AsyncCallback, object)"/>(..).
        /// An exception thrown by <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.InvokeSiteCommand(String, string[])" /> is thrown
        /// by this method.
        /// </summary>
		/// <param name="asyncResult">The asynchronous invoke site command.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public virtual FTPReply EndInvokeSiteCommand(IAsyncResult asyncResult)
		{
            CheckFTPType(true);
			CheckAsyncResult(asyncResult, MethodIdentifier.InvokeSiteCommand);
            return (FTPReply) ((FTPTask)asyncResult).GetResult();
		}

		/// <summary>
		/// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.GetFeatures" />.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginGetFeatures(AsyncCallback callback, object state)
        {
            CheckFTPType(true);
            return BeginTask(MethodIdentifier.GetFeatures, false, callback, state);
        }

        /// <summary>
        /// Blocks until the get features command is complete. Must be called after the asynchronous
        /// invoke get features has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginGetFeatures(AsyncCallback, object)"/>(..).
        /// An exception thrown by <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.GetFeatures" /> is thrown
        /// by this method.
        /// </summary>
		/// <param name="asyncResult">The asynchronous getfeatures method.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public virtual string[] EndGetFeatures(IAsyncResult asyncResult)
        {
            CheckFTPType(true);
            CheckAsyncResult(asyncResult, MethodIdentifier.GetFeatures);
            ((FTPTask)asyncResult).WaitForCompletion();
            return (string[]) ((FTPTask)asyncResult).GetResult();
        }

		/// <summary>
		/// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.GetSystemType" />.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginGetSystemType(AsyncCallback callback, object state)
        {
            CheckFTPType(true);
            return BeginTask(MethodIdentifier.GetSystemType, false, callback, state);
        }

        /// <summary>
        /// Blocks until the get system type command is complete. Must be called after the asynchronous
        /// invoke get system type has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginGetSystemType(AsyncCallback, object)"/>(..).
        /// An exception thrown by <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.GetSystemType" /> is thrown
        /// by this method.
        /// </summary>
		/// <param name="asyncResult">The asynchronous getsystemtype method.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public virtual String EndGetSystemType(IAsyncResult asyncResult)
        {
            CheckFTPType(true);
            CheckAsyncResult(asyncResult, MethodIdentifier.GetSystemType);
            ((FTPTask)asyncResult).WaitForCompletion();
            return (String) ((FTPTask)asyncResult).GetResult();
        }

		/// <summary>
		/// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.GetCommandHelp" />.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginGetCommandHelp(string command, AsyncCallback callback, object state)
        {
            CheckFTPType(true);
            return BeginTask(MethodIdentifier.GetCommandHelp, false, callback, state, command);
        }

        /// <summary>
        /// Blocks until the get command help command is complete. Must be called after the asynchronous
        /// invoke get command help has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginGetCommandHelp(String, AsyncCallback, object)"/>(..).
        /// An exception thrown by <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.GetCommandHelp(String)" /> is thrown
        /// by this method.
        /// </summary>
		/// <param name="asyncResult">The asynchronous getcommandhelp method.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public virtual String EndGetCommandHelp(IAsyncResult asyncResult)
        {
            CheckFTPType(true);
            CheckAsyncResult(asyncResult, MethodIdentifier.GetCommandHelp);
            ((FTPTask)asyncResult).WaitForCompletion();
            return (String) ((FTPTask)asyncResult).GetResult();
        }
        #endregion
        #region GetFileInfos methods		
        /// <summary>
        /// Gets un-parsed directory-listing of directory supplied.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.GetFileInfos)]
        public override FTPFile[] GetFileInfos()
        {
            return GetFileInfos("");
        }

        /// <summary>
        /// Gets un-parsed directory-listing of directory supplied.
        /// </summary>
        /// <param name="directory">Path of directory to list</param>
        /// <returns>Array of detail-lines</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.GetFileInfos, typeof(string))]
        public override FTPFile[] GetFileInfos(string directory)
        {
            FTPFile[] listing = this.GetFileInfosFromCache(directory);
            // A cache hit still raises DirectoryListing and DirectoryListed (with no exception),
            // so listeners see the same events as for a server listing.
            if (listing != null)
            {
                // notify
                OnDirectoryListing(directory);
                OnDirectoryListed(directory, listing, null);
            }
            else 
            {
                listing = base.GetFileInfos(directory);
            }

            return listing;
        }

        /// <summary>
        /// Indicates if there is a listing in the cache.
        /// </summary>
        /// <returns>true if there is a listing in the cache</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsListingInCache(string directory)
        {
            return GetFileInfosFromCache(directory) != null;
        }

        /// <summary>
        /// Gets a listing from the cache.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal FTPFile[] GetFileInfosFromCache(string directory)
        {
            if (directory == null)
            {
                directory = "";
            }
            // Cache keys are absolute paths; a relative name is combined with the current server
            // directory. ClearDirectoryCache(string) resolves names the same way so that the keys
            // match.
            string absPath = PathUtil.IsAbsolute(directory) ?
                directory : PathUtil.Combine(this.remoteDir, directory);

            // A request with a wildcard, such as "*.txt" or "a?.log", always bypasses the cache.
            bool isWildcard = directory.IndexOf("?") >= 0 || directory.IndexOf("*")
                    >= 0;

            // perform cached version and fall-through if not present
            if (isDirCached && ! isWildcard && dirCache != null)
            {
                FTPFile[] listing;
                if ((listing = dirCache.Get(absPath)) != null)
                {
                    return listing;
                }
            }
            // Null means caching is off, the request has a wildcard, or there is no entry for the
            // path.
            return null;
        }

        /// <summary>
        /// Gets un-parsed directory-listing of the current directory. This method strips out the
        /// full path so it the FTP equivalent of .NET <code>DirectoryInfo.GetFiles</code>.
        /// </summary>
        /// <returns>Array of detail-lines</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.GetFiles)]
        public override string[] GetFiles()
        {
            return base.GetFiles();
        }

        /// <summary>
        /// Gets un-parsed directory-listing of directory supplied. This method strips out the
        /// full path so it the FTP equivalent of .NET <code>DirectoryInfo.GetFiles</code>.
        /// </summary>
        /// <param name="directory">Path of directory to list</param>
        /// <returns>Array of detail-lines</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.GetFiles, typeof(string))]
        public override string[] GetFiles(string directory)
        {
            return base.GetFiles(directory);
        }

        /// <summary>
        /// Gets un-parsed directory-listing of directory supplied. This method strips out the
        /// full path so it the FTP equivalent of .NET <code>DirectoryInfo.GetFiles</code>.
        /// </summary>
        /// <param name="directory">Path of directory to list</param>
        /// <param name="full">True for full path, false for filename alone</param>
        /// <returns>Array of detail-lines</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.GetFiles, typeof(string), typeof(bool))]
        public override string[] GetFiles(string directory, bool full)
        {
            return base.GetFiles(directory, full);
        }
        
        /// <summary>
        /// Gets a detailed directory listing of the supplied remote directory.
        /// </summary>
        /// <param name="directory">Remote directory to list</param>
        /// <param name="includeSubdirectories">
        /// <code>True</code> to include subdirectories, <code>false</code> to do
        /// just the supplied directory
        /// </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.GetFileInfos, typeof(string), typeof(bool))]
        public FTPFile[] GetFileInfos(string directory, bool includeSubdirectories)
        {
            FTPFile[] listing;
            if (includeSubdirectories)
            {
                // do a recursive get
                // wait until main connection available, then do task
                lock (clientLock)
                {
                    // A recursive listing holds clientLock for the whole walk.
                    listing = rops.DirDetails(directory);
                }
            } else {
                // Now do just the supplied directory
                return GetFileInfos(directory);
            }

            return listing;
        }
        
        /// <summary>
        /// Interface to same method in AbstractRecursive ops - get recursive listing
        /// excluding all files that don't match supplied wildcard (can be subdirectory and wildcard
        /// e.g. sub/a*.*)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.GetFileInfos, typeof(string), typeof(string), typeof(bool))]
        public FTPFile[] GetFileInfos(string directory, string wildcard, bool includeSubdirectories)
        {
            FTPFile[] listing;

            // wait until main connection available, then do task
            lock (clientLock) 
            {
                if (includeSubdirectories)
                {
                    listing = rops.DirDetails(directory, wildcard);            
                }
                else 
                {
                    // do the wildcard next directory explicitly, as without it, we'll do a LIST * which won't
                    // work on servers like Unix, since * isn't a valid file
                    if (( directory == null || directory == "" ) )
                    {
                        // For example, an empty directory with the wildcard "*.zip" lists "*.zip"
                        // in the current directory.
                        directory =  wildcard;
                    }
                    else if ( wildcard != null && wildcard.Length > 0 )
                    {
                        directory = directory.Trim();
                        if ( ! directory.EndsWith("/") )
                        {
                            directory += "/";
                        }
                        directory +=  wildcard;                        
                    }

                    listing = GetFileInfos(directory);
                }
            }

            return (listing);
        }

        /// <summary>
        /// Interface to same method in AbstractRecursive ops - get recursive listing
        /// excluding all files that don't match supplied wildcard (can be subdirectory and 
        /// wildcard e.g. sub/a*.*)
        /// </summary>
        /// <param name="directory">directory to list</param>
        /// <param name="wildcard">wildcard to use in the listing</param>
        /// <param name="includeSubdirectories">TRUE to include subdirs</param>
        /// <param name="exceptions">hashtable for exceptions that occurred on a per-directory basis</param>
        /// <returns>array of file details matching wildcard</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.GetFileInfos, typeof(string), typeof(string), typeof(bool), typeof(Hashtable))]
        internal FTPFile[] GetFileInfos(string directory, string wildcard, bool includeSubdirectories, Hashtable exceptions)
        {
            FTPFile[] listing;

            // wait until main connection available, then do task
            lock (clientLock) 
            {
                try 
                {
                    listing = GetFileInfos(directory, wildcard, includeSubdirectories);
                } catch (Exception e) 
                {
                    // Errors are recorded per directory and an empty listing is returned, so one
                    // bad directory does not stop the caller. A directory listed twice keeps only
                    // its last error.
                    exceptions[directory] = e;
                    listing = new FTPFile[0];
                }
            }

            return listing;
        }
        #endregion
        #region Directory handling methods
        
        /// <summary>
		/// Makes the supplied directory.
		/// </summary>
		/// <param name="directory">Directory to make</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.CreateDirectory, typeof(string))]
        public override void CreateDirectory(string directory)
        {
            base.CreateDirectory (directory);
        }
         
		/// <summary>
		/// Gets name of connection's working directory.
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.GetWorkingDirectory)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Use FTPConnection.ServerDirectory.")]
        public override string GetWorkingDirectory()
        {
            return base.GetWorkingDirectory ();
        }

		/// <summary>
		/// Changes working directory on connected FTP server.
		/// </summary>
		/// <param name="directory">name of directory to change to</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.ChangeWorkingDirectory, typeof(string))]
        public override bool ChangeWorkingDirectory(string directory)
        {
            return base.ChangeWorkingDirectory (directory);
        }

		/// <summary>
		/// Changes working directory to parent directory on server.
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.ChangeWorkingDirectoryUp)]
        public override bool ChangeWorkingDirectoryUp()
        {
            return base.ChangeWorkingDirectoryUp();
        }

        /// <summary>
        /// Clears the listing cache
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearDirectoryCache()
        {
            if (dirCache != null)
            {
                dirCache.Clear();
            }
        }

        /// <summary>
        /// Clears the specified directory from the listings cache
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearDirectoryCache(string directory)
        {
            // Resolved in the same way as in GetFileInfosFromCache, so the key matches the stored
            // entry.
            string absPath = PathUtil.IsAbsolute(directory)
                ? directory : PathUtil.Combine(this.remoteDir, directory);
            if (dirCache != null)
            {
                dirCache.Remove(absPath);
            }
        }

        /// <summary>
        /// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.GetFileInfos()" />.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginGetFileInfos(AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.GetFileInfos, false, callback, state);
        }

        /// <summary>
        /// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.GetFileInfos(string)" />.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginGetFileInfos(string directory, AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.GetFileInfos, false, callback, state, directory);
        }

        /// <summary>
        /// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.GetFileInfos(string, bool)" />.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginGetFileInfos(string directory, bool includeSubdirectories, 
            AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.GetFileInfos, false, callback, state, 
                directory, includeSubdirectories);
        }

        /// <summary>
        /// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.GetFileInfos(string, string, bool)" />.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginGetFileInfos(string directory, string wildcard, bool includeSubdirectories, 
            AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.GetFileInfos, false, callback, state,
                directory, wildcard, includeSubdirectories);
        }
        
        /// <summary>
        /// Asynchronous version of 
        /// <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.GetFileInfos(string, string, bool, Hashtable)" />.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal IAsyncResult BeginGetFileInfos(string directory, string wildcard, bool includeSubdirectories, Hashtable exceptions,
            AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.GetFileInfos, false, callback, state, 
                directory, wildcard, includeSubdirectories, exceptions);
        }

		/// <summary>
		/// Blocks until the get file infos command is complete. Must be called after the asynchronous
		/// get file infos has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginGetFileInfos"/>(..).
		/// An exception thrown by <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.GetFileInfos" /> is thrown
		/// by this method.
		/// </summary>
		/// <param name="asyncResult">The asynchronous getfileinfos operation.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual FTPFile[] EndGetFileInfos(IAsyncResult asyncResult)
		{
			CheckAsyncResult(asyncResult, MethodIdentifier.GetFileInfos);
			return (FTPFile[]) ((FTPTask) asyncResult).GetResult();
		}

        /// <summary>
        /// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.GetFiles()" />.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginGetFiles(AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.GetFiles, false, callback, state);
        }

        /// <summary>
        /// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.GetFiles(string)" />.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginGetFiles(string directory, AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.GetFiles, false, callback, state, directory);
        }

		/// <summary>
		/// Blocks until the get files command is complete. Must be called after the asynchronous
		/// get files has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginGetFiles"/>(..).
		/// An exception thrown by <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.GetFiles" /> is thrown
		/// by this method.
		/// </summary>
		/// <param name="asyncResult">The asynchronous getfiles operation.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual string[] EndGetFiles(IAsyncResult asyncResult)
		{
			CheckAsyncResult(asyncResult, MethodIdentifier.GetFiles);
			return (String[]) ((FTPTask) asyncResult).GetResult();
		}
		
		/// <summary>
		/// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.DeleteDirectoryTree" />.
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginDeleteDirectoryTree(string directory , AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.DeleteDirectoryTree, false, callback, state, directory);
        }

		/// <summary>
		/// Blocks until the delete directory tree command is complete. Must be called after the asynchronous
		/// delete directory tree has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginDeleteDirectoryTree"/>(..).
		/// An exception thrown by <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.DeleteDirectoryTree" /> is thrown
		/// by this method.
		/// </summary>
		/// <param name="asyncResult">The asynchronous deletedirectorytree operation.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void EndDeleteDirectoryTree(IAsyncResult asyncResult)
		{
			CheckAsyncResult(asyncResult, MethodIdentifier.DeleteDirectoryTree);
            ((FTPTask)asyncResult).WaitForCompletion();
		}
		
		/// <summary>
		/// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.CreateDirectory(string)" />.
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginCreateDirectory(string directory , AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.CreateDirectory, false, callback, state, directory);
        }

        /// <summary>
        /// Blocks until the create directory operation is complete. Must be called after the asynchronous
        /// create directory has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginCreateDirectory"/>(..).
        /// An exception thrown by <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.CreateDirectory" /> is thrown
        /// by this method.
        /// </summary>
        /// <param name="asyncResult">The asynchronous createdirectory operation.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void EndCreateDirectory(IAsyncResult asyncResult)
        {
            CheckAsyncResult(asyncResult, MethodIdentifier.CreateDirectory);
            ((FTPTask)asyncResult).WaitForCompletion();
        }

		/// <summary>
		/// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.GetWorkingDirectory" />.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("Use FTPConnection.ServerDirectory.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual IAsyncResult BeginGetWorkingDirectory(AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.GetWorkingDirectory, false, callback, state);
        }

		/// <summary>
		/// Blocks until the get working directory command is complete. Must be called after the asynchronous
		/// get working directory has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginGetWorkingDirectory"/>(..).
		/// An exception thrown by <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.GetWorkingDirectory" /> is thrown
		/// by this method.
		/// </summary>
		/// <param name="asyncResult">The asynchronous getworkingdirectory operation.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
        [Obsolete("Use FTPConnection.ServerDirectory.")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual string EndGetWorkingDirectory(IAsyncResult asyncResult)
		{
			CheckAsyncResult(asyncResult, MethodIdentifier.GetWorkingDirectory);
			return (String) ((FTPTask) asyncResult).GetResult();
		}
		
		/// <summary>
		/// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.ChangeWorkingDirectory" />.
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginChangeWorkingDirectory(string directory, AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.ChangeWorkingDirectory, false, callback, state, directory);
        }

		/// <summary>
		/// Blocks until the change working directory command is complete. Must be called after the asynchronous
		/// change working directory has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginChangeWorkingDirectory"/>(..).
		/// An exception thrown by <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.ChangeWorkingDirectory" /> is thrown
		/// by this method.
		/// </summary>
		/// <param name="asyncResult">The asynchronous changeworkingdirectory operation.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool EndChangeWorkingDirectory(IAsyncResult asyncResult)
		{
            IAsyncResult iAsyncResult = asyncResult;
            CheckAsyncResult(iAsyncResult, MethodIdentifier.ChangeWorkingDirectory);
            return (bool)((FTPTask)asyncResult).GetResult();
		}

		/// <summary>
		/// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.ChangeWorkingDirectoryUp" />.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginChangeWorkingDirectoryUp(AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.ChangeWorkingDirectoryUp, false, callback, state);
        }

        /// <summary>
        /// Blocks until the change working directory up command is complete. Must be called after the asynchronous
        /// change working directory up has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginChangeWorkingDirectoryUp"/>(..).
        /// An exception thrown by <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.ChangeWorkingDirectoryUp" /> is thrown
        /// by this method.
        /// </summary>
        /// <param name="asyncResult">The asynchronous changeworkingdirectoryup operation.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool EndChangeWorkingDirectoryUp(IAsyncResult asyncResult)
        {
            CheckAsyncResult(asyncResult, MethodIdentifier.ChangeWorkingDirectoryUp);
            return (bool)((FTPTask)asyncResult).GetResult();
        }
        #endregion
        #region Miscellaneous methods

        /// <summary>
        /// Renames a file/directory on the remote server.
        /// </summary>
		/// <param name="from">remote path of file/directory before renaming</param>
		/// <param name="to">remote path after renaming</param>
		/// <exception cref="System.IO.IOException">if the file could not be renamed</exception>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.RenameFile, typeof(string), typeof(string))]
        public override bool RenameFile(string from, string to)
        {
            return base.RenameFile(from, to);
        }

        /// <summary>
        /// Returns the size (in bytes) of the remote file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.GetSize, typeof(string))]
        public override long GetSize(string remoteFile)
        {
            return base.GetSize(remoteFile);
        }

        /// <summary>
        /// Indicates if a file exists on the server.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.Exists, typeof(string))]
        public override bool Exists(string remoteFile)
        {
            return base.Exists(remoteFile);
        }

        /// <summary>
        /// Indicates if a directory exists on the server.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.DirectoryExists, typeof(string))]
        public override bool DirectoryExists(string remoteDirectory)
        {
            return base.DirectoryExists(remoteDirectory);
        }

        /// <summary>
        /// Returns the file last modified time as a DateTime.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [MethodIdentifier(MethodIdentifier.GetLastWriteTime, typeof(string))]
        public override DateTime GetLastWriteTime(string remoteFile)
        {
            return base.GetLastWriteTime(remoteFile);
        }

        /// <summary>
        /// Asynchronous method to <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.DeleteFile(string)" />.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginDeleteFile(string remoteFile, AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.DeleteFile, false, callback, state, remoteFile);
        }

        /// <summary>
        /// Blocks until the delete command is complete. Must be called after the asynchronous
        /// delete has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginDeleteFile"/>(..).
        /// An exception thrown by <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.DeleteFile" /> is thrown
        /// by this method.
        /// </summary>
        /// <param name="asyncResult">The asynchronous delete method.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool EndDeleteFile(IAsyncResult asyncResult)
        {
            CheckAsyncResult(asyncResult, MethodIdentifier.DeleteFile);
            FTPTask task = (FTPTask)asyncResult;
            task.WaitForCompletion();
            return (bool)task.GetResult();
        }

        /// <summary>
        /// Asynchronous method to <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.RenameFile(string, string)" />.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginRenameFile(string from, string to, AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.RenameFile, false, callback, state, from, to);
        }

        /// <summary>
        /// Blocks until the rename operation is complete. Must be called after the asynchronous
        /// rename has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginRenameFile"/>(..).
        /// An exception thrown by <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.RenameFile" /> is thrown
        /// by this method.
        /// </summary>
        /// <param name="asyncResult">The asynchronous rename method.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool EndRenameFile(IAsyncResult asyncResult)
        {
            CheckAsyncResult(asyncResult, MethodIdentifier.RenameFile);
            return (bool)((FTPTask)asyncResult).GetResult();
        }

		/// <summary>
		/// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.Exists" />.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginExists(string remoteFile, AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.Exists, false, callback, state, remoteFile);
        }

        /// <summary>
        /// Blocks until the exists operation is complete. Must be called after the asynchronous
        /// exists has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginExists"/>(..).
        /// An exception thrown by <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.Exists" /> is thrown
        /// by this method.
        /// </summary>
        /// <param name="asyncResult">The asynchronous exists method.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool EndExists(IAsyncResult asyncResult)
        {
            CheckAsyncResult(asyncResult, MethodIdentifier.Exists);
            return (bool)((FTPTask)asyncResult).GetResult();
        }

		/// <summary>
		/// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.DirectoryExists" />.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginDirectoryExists(string remoteDirectory, AsyncCallback callback, object state)
        {
            return BeginTask(MethodIdentifier.DirectoryExists, false, callback, state, remoteDirectory);
        }

        /// <summary>
        /// Blocks until the directory exists operation is complete. Must be called after the asynchronous
        /// directory exists has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginDirectoryExists"/>(..).
        /// An exception thrown by <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.DirectoryExists" /> is thrown
        /// by this method.
        /// </summary>
        /// <param name="asyncResult">The asynchronous directory exists method.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual bool EndDirectoryExists(IAsyncResult asyncResult)
        {
            CheckAsyncResult(asyncResult, MethodIdentifier.DirectoryExists);
            return (bool)((FTPTask)asyncResult).GetResult();
        }

		/// <summary>
		/// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.GetSize" />.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual IAsyncResult BeginGetSize(string remoteFile, AsyncCallback callback, object state)
		{
			return BeginTask(MethodIdentifier.GetSize, false, callback, state, remoteFile);
		}

		/// <summary>
		/// Blocks until the get file size command is complete. Must be called after the asynchronous
		/// get size has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginGetSize" />(..).
		/// An exception thrown by <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.GetSize" /> is thrown
		/// by this method.
		/// </summary>
		/// <param name="asyncResult">The asynchronous getsize method.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual long EndGetSize(IAsyncResult asyncResult)
		{
			CheckAsyncResult(asyncResult, MethodIdentifier.GetSize);
			return (long) ((FTPTask) asyncResult).GetResult();
		}
		
		/// <summary>
		/// Asynchronous version of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.GetLastWriteTime" />.
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual IAsyncResult BeginGetLastWriteTime(string remoteFile, AsyncCallback callback, object state)
		{
			return BeginTask(MethodIdentifier.GetLastWriteTime, false, callback, state, remoteFile);
		}

        /// <summary>
        /// Blocks until the get file last write time command is complete. Must be called after the asynchronous
        /// get last write time has been started with <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.BeginGetLastWriteTime"/>(..).
        /// An exception thrown by <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.GetLastWriteTime" /> is thrown
        /// by this method.
        /// </summary>
        /// <param name="asyncResult">The asynchronous getlastwritetime method.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual DateTime EndGetLastWriteTime(IAsyncResult asyncResult)
		{
			CheckAsyncResult(asyncResult, MethodIdentifier.GetLastWriteTime);
			return (DateTime) ((FTPTask) asyncResult).GetResult();
		}
		#endregion
		#endregion
        #region Producing and consuming the XML
		/// <summary>
		/// Clears all properties by copying the defaults of a newly created connection.
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ClearProperties()
		{
			CheckConnection(false);

			// Create a dummy instance to get the default configuration
			// Then overwrite this instance with this copy
			SecureFTPConnection props = new SecureFTPConnection();
			// Copying from a newly constructed connection resets every property that WriteXml
			// covers.
			this.CopyProperties(props);

			// notify listeners
			if (abl != null)
				abl(this, new FTPLoadSaveEventArgs(FTPLoadSaveEventArgs.LoadSaveType.Clear, null));
		}
		
		/// <summary>
		/// Loads FTPConnection properties from XML file. The XML should be in the 
		/// format generated by the base class.
		/// </summary>
		/// <code>
		/// &lt;?xml version="1.0" encoding="utf-8"?&gt;
		/// &lt;FTPConnection xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance" xmlns:xsd="http://www.w3.org/2001/XMLSchema"&gt;
		///		&lt;TransferType&gt;BINARY&lt;/TransferType&gt;
		///		&lt;TimeDifference&gt;0&lt;/TimeDifference&gt;
		///		&lt;AutoLogin&gt;false&lt;/AutoLogin&gt;
		///		&lt;ServerPort&gt;21&lt;/ServerPort&gt;
		///		&lt;ConnectMode&gt;PASV&lt;/ConnectMode&gt;
		///		&lt;UserName&gt;username&lt;/UserName&gt;
		///	&lt;/FTPConnection&gt;
		/// </code>
		/// <remarks>
		/// Values specified in the XML override those set on the object when it was 
		/// created.
		/// </remarks>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Load(string filePath)
		{
			log.Debug("Loading properties from " + filePath);

			// Create an input-stream from the file and set about 
			// loading it
			FileStream inputStream = File.OpenRead(filePath);
			// PropertiesLoaded is raised only after the stream has been read and closed.
			Load(inputStream);
			inputStream.Close();

			// notify listeners
			RaisePropertiesLoaded(new FTPLoadSaveEventArgs(FTPLoadSaveEventArgs.LoadSaveType.Load, filePath));
		}

		/// <summary>
		/// Load configuration from an input-stream, rather than a file.
		/// </summary>
		/// <param name="inputStream">stream to read properties from</param>
		/// <remarks>
		/// <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.Load(string)"/>
		/// </remarks>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Load(Stream inputStream)
		{
			CheckConnection(false);
			
			log.Debug("Loading properties from input-stream");

			// Create the xml document to hold the properties
            XmlDocument doc = new XmlDocument();
            // With no resolver, DTDs and external entities referenced by the file are not fetched.
            doc.XmlResolver = null;
			doc.Load(inputStream);
			ParseXml(doc.DocumentElement);
		}

		/// <summary>
		/// Saves this connection's properties to the given file as XML, in the format 
		/// produced by an implementation of <see cref="EnterpriseDT.Net.Ftp.ExFTPConnection.WriteXml(XmlWriter)"/>.
		/// </summary>
		/// <param name="filePath">output file where XML should be written</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Save(string filePath)
		{
			// Create an output-stream to the file and write
			// the XML
			FileStream outputStream = File.Create(filePath);
			Save(outputStream);
			outputStream.Close();

			// notify listeners
			RaisePropertiesSaved(new FTPLoadSaveEventArgs(FTPLoadSaveEventArgs.LoadSaveType.Save, filePath));
		}
		
		/// <summary>
		/// Saves this connection's properties to an output-stream, rather than to a file.
		/// </summary>
		/// <param name="outputStream">output-stream where XML should be written</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Save(Stream outputStream)
		{
			// Create the xml serializer
			XmlSerializer serializer = new XmlSerializer(this.GetType());

			// Serialize the connection object to the outputstream in XML
			serializer.Serialize(outputStream, this);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetObjectData(SerializationInfo info, StreamingContext context) 
        {
            // The whole configuration travels as one XML string, which the serialization
            // constructor reads back.
            info.AddValue("XML", GetXml());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public String GetXml() 
        {
            MemoryStream strm = new MemoryStream();
            XmlSerializer serializer = new XmlSerializer(this.GetType());
            serializer.Serialize(strm, this);
            
            return Encoding.UTF8.GetString(strm.ToArray());
        }

        /// <summary>
		/// Produce the XML (element name ExFTPConnection as defined by the base class, but with 
		/// extended properties). Does not start the element.
		/// </summary>
		/// <param name="writer">XML output stream</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void WriteXml(XmlWriter writer)
		{
			// Simple properties are written only when they differ from their DefaultValue. A
			// missing element reads back as that default.
			foreach (string propertyName in simpleXmlProperties)
			{
				SerializeProperty(writer, propertyName);
			}

			// serialize the active port data
            if (!object.Equals(ActivePortRange.LowPort, GetDefaultValue("LowPort", ActivePortRange))
                || !object.Equals(ActivePortRange.HighPort, GetDefaultValue("HighPort", ActivePortRange))
                || !object.Equals(ActivePortRange.UseOSAssignment, GetDefaultValue("UseOSAssignment", ActivePortRange)) )
            {
                // If any of the three values differs from its default, all three are written,
                // since the reader expects LowPort and HighPort together.
                writer.WriteStartElement("ActivePortRange");
                writer.WriteElementString("LowPort", ActivePortRange.LowPort.ToString());
                writer.WriteElementString("HighPort", ActivePortRange.HighPort.ToString());
                writer.WriteElementString("UseOSAssignment", ActivePortRange.UseOSAssignment.ToString());
                writer.WriteEndElement();
            }

            // serialize the command-encoding
            if (CommandEncoding != null)
            {
                // Stored as the web name, e.g. "utf-8". On load "UTF-8" in any case becomes a
                // UTF8Encoding without a byte-order mark.
                writer.WriteElementString("CommandEncoding", CommandEncoding.WebName);
            }

			// serialize the file-parser
			if (FileInfoParser != null)
			{
				// This stores the parser's type name without the assembly. On load, Type.GetType
				// finds such a name only in the calling assembly or mscorlib; a failure there is
				// logged and the current parser is kept.
				writer.WriteElementString("FileInfoParser", 
					FileInfoParser.FileParser.GetType().ToString());
			}

            // serialize the culture
            if (this.ParsingCulture != null && !object.Equals(this.ParsingCulture, GetDefaultValue("ParsingCulture", this)))
            {
                // Stored as the LCID number and rebuilt on load with new CultureInfo(int).
                writer.WriteElementString("ParsingCulture", this.ParsingCulture.LCID.ToString());
            }

			SerializeSocks(writer);

			// Concurrency settings
			if (!object.Equals(this.ConcurrentTransferSettings.Enabled, GetDefaultValue("Enabled", this.ConcurrentTransferSettings)) 
                || !object.Equals(this.ConcurrentTransferSettings.PoolMode, GetDefaultValue("PoolMode", this.ConcurrentTransferSettings)) 
                || !object.Equals(this.ConcurrentTransferSettings.MaxConnections, GetDefaultValue("MaxConnections", this.ConcurrentTransferSettings))
				|| !object.Equals(this.ConcurrentTransferSettings.AutoRequeue, GetDefaultValue("AutoRequeue", this.ConcurrentTransferSettings))
				|| !object.Equals(this.ConcurrentTransferSettings.FallBackToMainConnection, GetDefaultValue("FallBackToMainConnection", this.ConcurrentTransferSettings)))
			{
				// Written as one block when any setting differs from its default. The reader needs
				// all five elements; if one is missing, the values read before it stay set and the
				// rest keep their old values.
				writer.WriteStartElement("ConcurrentTransferSettings");
				writer.WriteElementString("Enabled", this.ConcurrentTransferSettings.Enabled.ToString());
                writer.WriteElementString("PoolMode", this.ConcurrentTransferSettings.PoolMode.ToString());
				writer.WriteElementString("MaxConnections", this.ConcurrentTransferSettings.MaxConnections.ToString());
				writer.WriteElementString("AutoRequeue", this.ConcurrentTransferSettings.AutoRequeue.ToString());
                writer.WriteElementString("FallBackToMainConnection", this.ConcurrentTransferSettings.FallBackToMainConnection.ToString());
				writer.WriteEndElement();
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XmlSchema GetSchema()
        {
            // No schema is published; IXmlSerializable allows null here.
            return null;
        }

        /// <summary>
        /// Reads in a partial XML scheme to bring in the FTP properties.
        /// </summary>
        /// <param name="xml">xml in string serialized string</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadXml(string xml)
        {
            XmlTextReader reader = new XmlTextReader(new StringReader(xml));
            // With no resolver, as in Load, external references in the string are not fetched.
            reader.XmlResolver = null;
            ReadXml(reader);
        }

		/// <summary>
		/// Reads in a partial XML scheme to bring in the FTP properties.
		/// </summary>
		/// <param name="reader">input XML source</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadXml(XmlReader reader)
		{
			XmlDocument doc = new XmlDocument();

			// Get the document element containing the properties and parse
			doc.Load(reader);
			ReadXml(doc);
		}
        
		/// <summary>
		/// Parses the XML properties from the document into bean properties.
		/// </summary>
		/// <param name="doc">XML doc object representing root of property tree</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadXml(XmlDocument doc)
        {
            ParseXml(doc.DocumentElement);
        }
        
		[MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void ParseXml(XmlElement element)
		{
			log.Debug("Parsing properties");

			// set a flag so updates to the properties (and therefore propertychanged
			// events do not get triggered while we are loading these properties)
			loadingProperties = true;
            
			// Get all the non-object property values
			foreach (string propertyName in simpleXmlProperties)
            {
			    // Every listed property is assigned. A missing element resets the property to its
			    // DefaultValue instead of keeping the current value.
			    DeserializeProperty(element, propertyName);
			}

            // Handle the non-simple ones    
            DeserializeProperty(element, "CommandEncoding");
            // Stored as an LCID, which DeserializeProperty turns back into a CultureInfo.
            DeserializeProperty(element, "ParsingCulture");

			// Handle the file-info parser
			DeserializeFileParser(element);
			
            // deserialize active ports
            DeserializeActivePortRange(element);

			// Concurrent settings
			DeserializeConcurrentTransferSettings(element);

			// deserialize Socks
			DeserializeSocks(element);
            
            // deserialization complete - property events permitted again
			loadingProperties = false;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeserializeFileParser(XmlElement element)
        {
		    try 
			{
				XmlNode node = element.SelectSingleNode("FileInfoParser");
				if (node != null && node.InnerText != null) 
				{
					// Any failure, including an unknown type name, is logged and leaves the
					// current parser in place.
					FTPFileParser parser = (FTPFileParser) Activator.CreateInstance(Type.GetType(node.InnerText));
					this.FileInfoParser = new FTPFileFactory(parser);
				}
			}
	        catch(Exception ex)
			{
				log.Error("Could not create FileInfoParser", ex);
			}

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeserializeActivePortRange(XmlElement element)
        {
            if (element.SelectSingleNode("ActivePortRange") != null)
            {
                try
                {
                    XmlNode activePortNode = element.SelectSingleNode("ActivePortRange");
                    ActivePortRange.LowPort = int.Parse(activePortNode.SelectSingleNode("LowPort").InnerText);
                    ActivePortRange.HighPort = int.Parse(activePortNode.SelectSingleNode("HighPort").InnerText);
                    XmlNode osAssignNode = activePortNode.SelectSingleNode("UseOSAssignment");
                    if (osAssignNode != null)
                    {
                        ActivePortRange.UseOSAssignment = bool.Parse(osAssignNode.InnerText);
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Could not parse ActivePortRange", ex);
                }
            }
            else
            {
                // These values are applied when the element is absent. They must equal the
                // DefaultValue attributes that WriteXml compares against, or a save followed by a
                // load would change the range. UseOSAssignment keeps its current value.
                ActivePortRange.LowPort = 1024;
                ActivePortRange.HighPort = 5000;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeserializeConcurrentTransferSettings(XmlElement element)
        {
            if (element.SelectSingleNode("ConcurrentTransferSettings") != null)
            {
                try
                {
                    XmlNode concurNode = element.SelectSingleNode("ConcurrentTransferSettings");
                    this.ConcurrentTransferSettings.Enabled = bool.Parse(concurNode.SelectSingleNode("Enabled").InnerText);
                    this.ConcurrentTransferSettings.PoolMode = (PoolMode) Enum.Parse(typeof(PoolMode), (concurNode.SelectSingleNode("PoolMode").InnerText));
                    this.ConcurrentTransferSettings.MaxConnections = int.Parse(concurNode.SelectSingleNode("MaxConnections").InnerText);
                    this.ConcurrentTransferSettings.AutoRequeue = bool.Parse(concurNode.SelectSingleNode("AutoRequeue").InnerText);
                    this.ConcurrentTransferSettings.FallBackToMainConnection = bool.Parse(concurNode.SelectSingleNode("FallBackToMainConnection").InnerText);
                }
                catch (Exception ex)
                {
                    log.Error("Could not parse ConcurrentTransferSettings", ex);
                }
            }
            else
            {
                // These values are applied when the element is absent. They must match the
                // DefaultValue attributes used by WriteXml, or a save followed by a load would
                // change the pool settings.
                this.ConcurrentTransferSettings.Enabled = false;
                this.ConcurrentTransferSettings.PoolMode = PoolMode.Automatic;
                this.ConcurrentTransferSettings.MaxConnections = 3;
                this.ConcurrentTransferSettings.AutoRequeue = true;
                this.ConcurrentTransferSettings.FallBackToMainConnection = true;
            }
        }
        
		/// <summary>
		/// Searches for the named bean property in this class and if it finds it, writes it to 
		/// the XML document.
		/// </summary>
		/// <param name="writer">output stream</param>
		/// <param name="propertyName">Name of bean property in this class to search for</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SerializeProperty(XmlWriter writer, string propertyName)
		{
			SerializeProperty(writer, propertyName, this);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SerializeProperty(XmlWriter writer, string propertyName, object instance)
		{
			PropertyInfo property = instance.GetType().GetProperty(propertyName);
			if (property == null)
			{
				// Unlike DeserializeProperty, which only warns, an unknown name here throws.
				throw new SerializationException("Property not found: " + propertyName);
			}
            object value = property.GetValue(instance, new object[0]);
			// Values are written with ToString: enums as their names, bools as True or False,
			// which Enum.Parse and bool.Parse accept on load. value cannot be null once
			// HasNonDefaultValue returns true.
			if(HasNonDefaultValue(instance, propertyName))
			{
				writer.WriteElementString(propertyName, value.ToString());
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool HasNonDefaultValue(object instance, params string[] propertyNames)
		{
			foreach (string propertyName in propertyNames)
			{
				PropertyInfo property = instance.GetType().GetProperty(propertyName);
				object defaultValue = GetDefaultValue(propertyName, instance);
				object value = property.GetValue(instance, new object[0]);
				// Null never counts as non-default, so a property set to null is left out of the
				// XML and reads back as its default.
				if ((value != null) && (!object.Equals(value, defaultValue)))
				{
					return true;
				}
			}

			return false;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetDefaultValue(string propertyName, object instance)
		{
			PropertyInfo property = instance.GetType().GetProperty(propertyName);
			// PropertyInfo ignores the inherit flag, so an override must carry its own
			// [DefaultValue], as the overridden properties in this class do. Without the attribute
			// the default is null, and every non-null value is written.
			object[] attributes = property.GetCustomAttributes(typeof(DefaultValueAttribute), false);
			if (attributes != null && attributes.Length > 0)
			{
				return ((DefaultValueAttribute) attributes[0]).Value;
			}
			else 
			{
				return null;
			}
		}

		/// <summary>
		/// Searches for the named member in the XML document and if it finds it, sets its 
		/// value to the one in Xml, doing type conversions as required.
		/// </summary>
		/// <param name="element">element to search</param>
		/// <param name="propertyName">name of property tag</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DeserializeProperty(XmlElement element, string propertyName)
		{
			DeserializeProperty(element, propertyName, this);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DeserializeProperty(XmlElement element, string propertyName, object instance)
		{
		    try 
			{
				if (instance == null)
				{
					log.Warn("Instance is null");
					return;
				}
				// Select the named element from the document using XML path expression
				PropertyInfo property = instance.GetType().GetProperty(propertyName);
				if (property == null)
				{
					log.Warn("No such property: " + propertyName);
					return;
				}
				// Read-only properties are skipped without a warning.
				if (! property.CanWrite)
				{
					return;
				}
				XmlNode valueNode = element.SelectSingleNode(propertyName);
		
				if (valueNode != null)
				{
					// type conversion and casting where necessary
					object value = null;
					if (property.PropertyType == typeof(string))
					{
						value = valueNode.InnerText;
					}
					else if (property.PropertyType == typeof(int)
						|| property.PropertyType.IsSubclassOf(typeof(int)))
					{
						value = int.Parse(valueNode.InnerText);
					}
					else if (property.PropertyType == typeof(bool))
					{
						value = bool.Parse(valueNode.InnerText);
					}
					else if (property.PropertyType.IsEnum)
					{
						value = Enum.Parse(property.PropertyType, valueNode.InnerText);
					}
					else if (property.PropertyType == typeof(long))
					{
						value =  long.Parse(valueNode.InnerText);
					}
					else if (property.PropertyType == typeof(Encoding))
					{
						// For example, "utf-8" gives new UTF8Encoding(false), i.e. no byte-order
						// mark. Any other name goes through Encoding.GetEncoding, and an unknown
						// name throws; the catch below logs it.
						if("UTF-8" == valueNode.InnerText.ToUpper())
						{
							value= new UTF8Encoding(false);
						}
						else
						{
							value = Encoding.GetEncoding(valueNode.InnerText);
						}
					}
                    else if (property.PropertyType == typeof(CultureInfo))
                    {
                        value = new CultureInfo(Int32.Parse(valueNode.InnerText));
                    }
					else if (property.PropertyType == typeof(FTPFileFactory))
					{
						value = new FTPFileFactory(valueNode.InnerText);
					}
					else if (property.PropertyType == typeof(IPAddress))
					{
						value = IPAddress.Parse(valueNode.InnerText);
					}
					else if (property.PropertyType == typeof(TimeSpan))
					{
						value = TimeSpan.Parse(valueNode.InnerText);
					}
					else
					{
						log.Warn("Property of type " + property.PropertyType.FullName + " could not be deserialized.");
					}

					if (value != null || (!property.PropertyType.IsValueType && !property.PropertyType.IsPrimitive))
					{
						property.SetValue(instance, value, null);
					}
				 }
				 else
				 {
					// For a missing element the property is reset to its DefaultValue when it has
					// one; otherwise it is left unchanged.
					SetDefaultPropertyValue(instance, property);
				 }
			 }
			 catch(Exception ex)
			 {
				// A parse error affects only this property, and loading carries on with the next
				// one.
				log.Error("Could not parse property " + propertyName, ex);
			 }
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetDefaultPropertyValue(object instance, string propertyName)
		{
			SetDefaultPropertyValue(instance, instance.GetType().GetProperty(propertyName));
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetDefaultPropertyValue(object instance, PropertyInfo property)
		{
			DefaultValueAttribute defaultAttribute = 
				(DefaultValueAttribute) this.GetAttribute(property, typeof(DefaultValueAttribute));
			if (defaultAttribute != null)
			{
				object defaultObject = defaultAttribute.Value;
				// A DefaultValue given as text for a property that is not a string is converted
				// through the property type's TypeConverter.
				if (defaultObject is string && property.PropertyType != typeof(string))
				{
					// use TypeConverter to convert the string back to the type the
					// attribute is representing
					TypeConverter converter = TypeDescriptor.GetConverter(property.PropertyType);
					if (converter != null)
					{
						defaultObject = converter.ConvertFromString((string) defaultObject);
					}
				}
				property.SetValue(instance, defaultObject, null);
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SerializeSocks(XmlWriter writer) 
		{
            if (ProxySettings != null)
            {
                // The ProxySettings block is written only when at least one of its eight
                // properties differs from its default.
                if (HasNonDefaultValue(ProxySettings, "ProxyAddress", "ProxyPort",
                    "PublicProxyAddress", "UserName", "Password", "ProxyType","NullAuthenticationEnabled","PasswordAuthenticationEnabled"))
                {
                    writer.WriteStartElement("ProxySettings");
                    SerializeProperty(writer, "ProxyAddress", ProxySettings);
                    SerializeProperty(writer, "ProxyPort", ProxySettings);
                    SerializeProperty(writer, "PublicProxyAddress", ProxySettings);
                    SerializeProperty(writer, "UserName", ProxySettings);
                    SerializeProperty(writer, "Password", ProxySettings);
                    SerializeProperty(writer, "ProxyType", ProxySettings);
                    SerializeProperty(writer, "NullAuthenticationEnabled", ProxySettings);
                    SerializeProperty(writer, "PasswordAuthenticationEnabled", ProxySettings);
                    writer.WriteEndElement();
                }
            }

			SocksContext socksContext = SocksProxySettings;
			if (socksContext != null)
			{
				// This block is written whenever a SOCKS context exists, even if all its values
				// are defaults.
				writer.WriteStartElement("SocksProxySettings");
				// The class name goes into the Type attribute; DeserializeSocks recognises only
				// Socks4Context and Socks5Context.
				writer.WriteAttributeString("Type", socksContext.GetType().Name);
                SerializeProperty(writer, "ProxyAddress", socksContext);
				SerializeProperty(writer, "ProxyPort", socksContext);
                SerializeProperty(writer, "PublicProxyAddress", socksContext);

                if (socksContext is Socks4Context)
				{
					SerializeProperty(writer, "UseClientNameResolution", socksContext);
					SerializeProperty(writer, "UserName", socksContext);
				} 
				else if (socksContext is Socks5Context) 
				{
					Socks5Context s5Context = (Socks5Context) socksContext;
					foreach (Socks5AuthMethod method in s5Context.AuthMethods)
					{
						writer.WriteStartElement("Socks5AuthMethod");
						// Each method is stored by its numeric code. On load, code 0 maps to
						// Socks5NoAuthMethod and code 2 to Socks5UserNamePasswordAuthMethod; any
						// other code is skipped.
						writer.WriteAttributeString("Code", method.Code.ToString());
						if (method is Socks5UserNamePasswordAuthMethod) 
						{
							SerializeProperty(writer, "UserName", method);
							SerializeProperty(writer, "Password", method);
						}
						writer.WriteEndElement();
					}
				}

				writer.WriteEndElement();
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeserializeSocks(XmlElement parentElement) 
		{
            XmlElement element = (XmlElement) parentElement.SelectSingleNode("ProxySettings");
            if (element != null)
            {
                DeserializeProperty(element, "ProxyAddress", ProxySettings);
                DeserializeProperty(element, "ProxyPort", ProxySettings);
                DeserializeProperty(element, "PublicProxyAddress", ProxySettings);
                DeserializeProperty(element, "UserName", ProxySettings);
                DeserializeProperty(element, "Password", ProxySettings);
                DeserializeProperty(element, "ProxyType", ProxySettings);
                DeserializeProperty(element, "NullAuthenticationEnabled", ProxySettings);
                DeserializeProperty(element, "PasswordAuthenticationEnabled", ProxySettings);
                
            }
            else
            {
                try
                {
                    // With no ProxySettings element, every proxy field is reset to its default.
                    SetDefaultPropertyValue(ProxySettings, "ProxyAddress");
                    SetDefaultPropertyValue(ProxySettings, "ProxyPort");
                    SetDefaultPropertyValue(ProxySettings, "PublicProxyAddress");
                    SetDefaultPropertyValue(ProxySettings, "UserName");
                    SetDefaultPropertyValue(ProxySettings, "Password");
                    SetDefaultPropertyValue(ProxySettings, "ProxyType");
                    SetDefaultPropertyValue(ProxySettings, "NullAuthenticationEnabled");
                    SetDefaultPropertyValue(ProxySettings, "PasswordAuthenticationEnabled");
                }
                catch (Exception ex)
                {
                    log.Warn("Could not set default property value for ProxySettings", ex);
                }
            }
            
            element = (XmlElement) parentElement.SelectSingleNode("SocksProxySettings");
			if (element != null) 
			{
				string type = element.Attributes["Type"].Value;
                SocksContext socksContext;
				if (type == typeof(Socks4Context).Name) 
				{
					// Assigning SocksProxySettings replaces the active client's SOCKS context
					// before its fields are read.
					socksContext = SocksProxySettings = new Socks4Context();
					DeserializeProperty(element, "UseClientNameResolution", socksContext);
					DeserializeProperty(element, "UserName", socksContext);
				}
				else if (type == typeof(Socks5Context).Name) 
				{
					socksContext = SocksProxySettings = new Socks5Context();
					foreach (XmlNode node in element.SelectNodes("Socks5AuthMethod")) 
					{
						switch (Byte.Parse(node.Attributes["Code"].Value)) 
						{
							case (byte) 0 :
								((Socks5Context) socksContext).AuthMethods.Add(new Socks5NoAuthMethod());
								break;
							case (byte) 2 :
								Socks5UserNamePasswordAuthMethod method = new Socks5UserNamePasswordAuthMethod();
								DeserializeProperty((XmlElement) node, "UserName", method);
								DeserializeProperty((XmlElement) node, "Password", method);
								((Socks5Context) socksContext).AuthMethods.Add(method);
								break;
						}
					}
				}
				else 
				{
					log.Warn("Unknown SocksProxySettings type: " + type);
					// An unknown type leaves the address, port and public address unread.
					return;
				}
				DeserializeProperty(element, "ProxyAddress", socksContext);
				DeserializeProperty(element, "ProxyPort", socksContext);
				DeserializeProperty(element, "PublicProxyAddress", socksContext);
			}
		}
		
		#endregion

		#region Overridden base methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnConnected(Exception exception)
		{
			base.OnConnected(exception);
			// The idle thread starts only after a successful connect, only when KeepAliveIdle is
			// set, and never for SFTP, SCP or HTTP.
			if (exception == null 
				&& this.Protocol != FileTransferProtocol.SFTP
				&& this.Protocol != FileTransferProtocol.SCP
				&& this.Protocol != FileTransferProtocol.HTTP
				&& keepConnectionAliveIdle)
			{
				StartKeepAliveThread();
			}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnClosing(Exception ex)
		{
			// The thread is signalled before the base close runs, so it stops scheduling tests
			// once it sees the flag.
			StopKeepAliveThread();
			base.OnClosing (ex);
		}

		/// <summary>
		/// Called when a connection attempt is successful. Starts the keep alive thread.
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartKeepAliveThread() 
        {
            // There is at most one keep-alive thread per connection; starting again while one
            // exists is ignored.
            if (this.keepAliveThread != null) 
            {
                return;
            }

            this.keepAliveThread = new Thread(new ThreadStart(this.KeepAliveRun));
            
            // make sure we hit only one critical section at a time
            lock(keepAliveThreadCountMutex) 
            {
                // The counter is static, so thread names stay distinct across every connection in
                // the process: _0, _1, _2 and so on.
                this.keepAliveThread.Name = "ExFTPConnection_KeepAlive_" + keepAliveThreadCount;
                keepAliveThreadCount++;
            }
            
            // The thread is created as a foreground thread, the Thread default, so it keeps the
            // process alive until its loop exits.
            this.keepAliveThread.Start();
        }

		/// <summary>
		/// Called when a connection is closed. Signals the keep alive thread to stop.
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StopKeepAliveThread() 
        {
			// This only signals the thread. It notices on its next poll, and the caller does not
			// wait for it to finish.
			keepAliveRunning = false;
        }

		/// <summary>
		/// Called on the keep alive thread. Every so often, tests the connection's
		/// health.
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void KeepAliveRun() 
        {
			try
			{
			    Logger.SetTag(logTag);

				log.Debug("Starting KeepAlive thread with period {0}s", this.keepAliveTime);
				this.keepAliveRunning = true;
				// This is reset at start because lastReplyTime begins at MinValue. Without the
				// reset, the first pass would test the connection straight away instead of waiting
				// a full period.
				this.lastReplyTime = DateTime.Now;
				// The loop polls every 500 ms. With KeepAlivePeriodSecs at 30, a test therefore
				// runs between 30 and 30.5 seconds after the last reply. The loop also ends within
				// about half a second of the connection closing or StopKeepAliveThread clearing
				// the flag.
				while ( IsConnected && keepAliveRunning ) 
				{
					TimeSpan elapsedSinceLastReply = DateTime.Now - lastReplyTime;
					// No test runs while a transfer or a pooled task is in progress, since
					// IsTransferring covers both.
					if (!IsTransferring && (elapsedSinceLastReply.TotalSeconds > keepAliveTime))
					{
						log.Debug("KeepAlive - testing connection");
						TestConnection();
					}

					Thread.Sleep(500);
				}
				log.Debug("KeepAlive thread finished.");

				this.keepAliveRunning = false;
				// Clearing the field lets StartKeepAliveThread create a fresh thread after a later
				// connect.
				this.keepAliveThread = null;
			}
			finally
			{
				Logger.ClearTag();
			}

        }
				
		/// <summary>
		/// Store time of last reply for keep alive thread
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal protected override void ftpClient_ReplyReceived(object sender, FTPMessageEventArgs e)
        {
			base.ftpClient_ReplyReceived (sender, e);
			// Any reply, including replies to the user's own commands, counts as activity and
			// postpones the next keep-alive test.
			lastReplyTime = DateTime.Now;
		}
		
		/// <summary>
		/// Test the connection is still open - used by keep alive thread. If the
		/// test fails the connection is closed.
		/// </summary>
		/// <returns>true if connection tested okay</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool TestConnection()
		{
            // When the client is not connected, the result is false and nothing is closed.
            if (!ActiveClient.IsConnected)
            {
                log.Debug("Testing connection - not connected");
                return false;
            }

            log.Debug("Testing connection");

            if (ActiveClient.TestConnection())
            {
                return true;
            }

			// fail - close the connection
			log.Error("Connection test failed.  Closing...");
			// A failed test closes the connection abruptly and swallows any error from the close,
			// so callers only ever see false.
			try 
            {
				Close(true);
			} catch (Exception) 
            {
				// ignore
			}
				
			return false;
		}

		/// <summary>
		/// Subclasses can pick up events when proxy settings are changed.
		/// Pass this up to the NotifyProperty event handler
		/// </summary>
		/// <param name="sender">notifier</param>
		/// <param name="e">event args</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnProxySettingsChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Changes inside the proxy settings are raised as "ProxySettings.<name>".
			OnPropertyChanged("ProxySettings." + e.PropertyName);
		}

		/// <summary>
		/// Pass property change events to <code>NotifyProperty</code> to  alert users
		/// that they have changed
		/// Intercept it here because we want to inhibit events during loading of properties from Xml in a Load
		/// </summary>
		/// <param name="propertyName">property name</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnPropertyChanged(string propertyName)
		{
			if (loadingProperties)
				// property events disabled during Load
				return;

			base.OnPropertyChanged(propertyName);
		}
        
        /// <summary>
        /// Raises the property-changed event.
        /// </summary>
        /// <param name="sender">The concurrent transfer settings object in use.</param>
        /// <param name="e">The event args.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void poolSettings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Pool setting changes are raised as "ConcurrentTransferSettings.<name>".
            OnPropertyChanged("ConcurrentTransferSettings." + e.PropertyName);
        }

        /// <summary>
		/// Raised before synchronization begins, giving listeners the chance to 
		/// cancel.
		/// </summary>
		/// <returns><code>true</code> if listeners have not suppressed 
		/// event, <code>false</code> otherwise</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected internal virtual bool OnSynchronizing(string localDirectory, string serverDirectory)
		{
			// With no handler, synchronization goes ahead. With a handler, setting Cancel on the
			// args stops it.
			if (abh != null)
			{
                FTPSyncEventArgs e = new FTPSyncEventArgs(localDirectory, serverDirectory, 
                    true, false, null, null);
				RaiseSynchronizing(e);
                return ! e.Cancel;
			}
            return true;
		}

		/// <summary>
		/// Raised when synchronization has completed.
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected internal virtual void OnSynchronized(string localDirectory, string serverDirectory, 
			bool cancelled, Exception ex, FTPSyncResults results)
		{
            RaiseSynchronized(new FTPSyncEventArgs(localDirectory, serverDirectory, false, 
                cancelled, ex, results));
		}

		/// <summary>
		/// Raised when a particular file is about to be synchronized (i.e. uploaded, 
		/// downloaded, deleted or skipped).
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected internal virtual void OnSynchronizingFile(FTPSyncFileEventArgs e)
		{
			if (abj != null)
			{
                // The handler runs directly on the calling thread, so any change it makes to e is
                // visible to the caller as soon as this method returns.
                abj(this, e);
			}
		}

        /// <summary>
        /// Raised when a new task has been queued
        /// </summary>
        /// <param name="e">info about event</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected internal virtual void OnTaskQueued(FTPTaskEventArgs e)
        {
            RaiseTaskQueuedEvent(e);
        }
        
        /// <summary>
        /// Raised when an asynchronous task is about to begin processing
        /// </summary>
        /// <param name="e">info about event</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected internal virtual void OnTaskRunning(FTPTaskEventArgs e)
        {
            RaiseTaskRunningEvent(e);
        }

        /// <summary>
        /// Raised when an asynchronous task has finished processing, successfully
        /// or otherwise
        /// </summary>
        /// <param name="e">info about event</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected internal virtual void OnTaskCompleted(FTPTaskEventArgs e)
        {
            RaiseTaskCompletedEvent(e);
        }

        /// <summary>
        /// Raised when an asynchronous task has been cancelled
        /// </summary>
        /// <param name="e">info about event</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected internal virtual void OnTaskCancelled(FTPTaskEventArgs e)
        {
            RaiseTaskCancelledEvent(e);
        }

        /// <summary>
        /// Check if the exception thrown during file-transfer means we should
        /// retry.
        /// </summary>
        /// <param name="ex">exception thrown</param>
        /// <param name="attemptNumber">attempt number</param>
        /// <returns>true if we should retry, false otherwise</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ProcessTransferException(Exception ex, int attemptNumber)
        {
            // Only IOException, SocketException, MalformedReplyException and
            // ObjectDisposedException are retried. Anything else, such as an FTPException for a
            // refused command, ends the loop at once and is rethrown by the caller.
            if ( !((ex is IOException) ||
                (ex is System.Net.Sockets.SocketException) ||
                (ex is MalformedReplyException) ||
                (ex is ObjectDisposedException)) )
            {
                return false;
            }

            // With RetryCount 3, failures on attempts 1, 2 and 3 lead to another attempt. A
            // failure on attempt 4 returns false, and the caller rethrows it.
            if (attemptNumber <= retryCount)
            {
                if (retryDelay > 0)
                {
                    // The delay blocks the calling thread, which in the Sync transfer methods
                    // still holds clientLock, so other locked operations on this connection wait
                    // as well.
                    Thread.Sleep(retryDelay);
                }
                log.Error("Transfer error on attempt #" + attemptNumber + " retrying: ", ex);
                // A reconnect is tried only when AutoLogin is on and a live test fails.
                // TestConnection closes a dead connection before Connect opens a new one.
                if (AutoLogin && !TestConnection())
                {
                    log.Warn("Connection broken - attempting reconnect");
                    try
                    {
                        Connect();
                    } catch (Exception e)
                    {
                        log.Error("Reconnection attempt failed - giving up", e);
                        return true;
                    }
                }
                return true;
            }
            else 
            {
                if (attemptNumber > 0) 
                {
                    log.Info("Failed " + attemptNumber + " attempts - giving up");
                }
                return false;
            }
        }

        /// <summary>
        /// Increases the priority of the supplied task. If the task is already first (i.e. it
        /// is running) or has already been given priority it is unaffected
        /// </summary>
        /// <param name="task">task to elevate priority</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void PrioritizeTask(FTPTask task)
        {
            taskProcessor.PrioritizeTask(task);
        }

        /// <summary>
        /// Raises the Error event.
        /// </summary>
        /// <param name="e">Holds information about the event</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected internal virtual void OnError(FTPErrorEventArgs e)
        {
            // Nothing is logged or raised when events are disabled or no handler is attached.
            if (areEventsEnabled && this.abg != null)
            {
                Exception actualEx = e.Exception;
                // Exceptions thrown through reflection arrive wrapped in
                // TargetInvocationException. The chain is unwrapped so handlers receive the
                // original error.
                while (actualEx is System.Reflection.TargetInvocationException && actualEx.InnerException != null) 
                {
                    log.Debug("Drilling into " + actualEx.GetType().FullName + ": " + actualEx.Message);
                    actualEx = actualEx.InnerException;
                }

                log.Error("Error event while executing " + e.SyncMethodName + 
                    " - notifying Error event-handlers", actualEx);
                InvokeEventHandler(this.abg, this, 
                    new FTPErrorEventArgs(actualEx, e.SyncMethodName, e.Arguments));
                log.Error("Event-handlers notified successfully");
            }
        }
        #endregion

        #region Private methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetAttribute(PropertyInfo property, Type attributeType)
        {
            object[] attributes = property.GetCustomAttributes(attributeType, true);
            if (attributes != null && attributes.Length > 0)
            {
                return attributes[0];
            }
            else
            {
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal virtual EventAggregator NewEventAggregator()
        {
            return new EventAggregator(this);
        }

        /// <summary>
        /// Check the object is of the required type to be considered an IAsyncResult
        /// for this connection and throw exception if not.
        /// </summary>
        /// <param name="asyncResult">IAsyncResult to check</param>
        /// <exception cref="System.ArgumentException">Thrown if the object does not
        /// pass validation.
        /// </exception>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CheckAsyncResult(IAsyncResult asyncResult, params MethodIdentifier[] methodIdentifiers)
        {
            // Only tasks created by BeginTask are accepted; any other IAsyncResult implementation
            // is rejected.
            if (! (asyncResult is FTPTask))
            {
                throw new ArgumentException("Incompatible IAsyncResult parameter.");
            }

			FTPTask task = (FTPTask) asyncResult;
			bool isMatching = false;
			// A match with any one identifier is enough. Several identifiers are passed where a
			// Begin method can return more than one kind of task.
			foreach (MethodIdentifier methodIdentifier in methodIdentifiers)
			{
				if (task.MethodIdentifier == methodIdentifier)
				{
					isMatching = true;
				}
			}

			// if it matches any of the accepted method identifieres, it is valid.
			if (isMatching)
			{
				return;
			}

			// if not, fail
			throw new ArgumentException("Mismatching End method called.  Please use End" + 
				task.MethodIdentifier + "(IAsyncResult) method instead.");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal IAsyncResult BeginTask(MethodIdentifier methodIdentifier, bool usePool, 
            AsyncCallback callback, object state, params object[] args)
        {
            // Each task gets its own lease and a new ID before it is queued.
            PooledConnectionLease lease = new PooledConnectionLease(this);

            FTPTask task = new FTPTask(this, NextTaskID(), usePool, lease, 
                callback, state, methodIdentifier, args);
            return taskProcessor.EnqueueTask(task);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int NextTaskID()
        {
            int retValue;

            // make atomic
            lock(taskCounterLock)
            {
                // A static counter under a static lock, so IDs are unique across all connections
                // in the process. The first task gets 1, and IDs stay positive until the counter
                // passes int.MaxValue.
                retValue = taskCounter++;
            }

            return retValue;
        }

        /// <summary>
        /// Invokes the supplied event handler in the GUI thread if there is one.
        /// </summary>
        /// <param name="eventHandler">Event handler to invoke.</param>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event args.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InvokeEventHandler(Delegate eventHandler, 
            object sender, EventArgs e)
        {
            InvokeEventHandler(true, eventHandler, sender, e);
        }

        /// <summary>
        /// Invokes the supplied event handler in the GUI thread if there is one and requested.
        /// </summary>
        /// <param name="preferGuiThread">TRUE to prefer the event handler to be invoked in the GUI thread.</param>
        /// <param name="eventHandler">Event handler to invoke.</param>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event args.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InvokeEventHandler(bool preferGuiThread, Delegate eventHandler,
            object sender, EventArgs e)
        {
            // for FTP events, use the object's current task-ID to label the event
            if (e is FTPEventArgs)
            {
                FTPEventArgs fftpArgs = (FTPEventArgs) e;
                // A negative TaskID means the event has not been labelled yet. It then gets the
                // current task's ID, or -1 when no task is running.
                if (fftpArgs.TaskID < 0)
                {
                    lock(currentTaskLock)
                    {
                        fftpArgs.TaskID = (currentTask != null ? currentTask.TaskID : -1);
                    }
                }
            }

            base.InvokeEventHandler(preferGuiThread, eventHandler, sender, e);
        }

        /// <summary>
        /// Invokes the supplied event handler in the GUI thread if there is one and requested.
        /// </summary>
        /// <param name="preferGuiThread">TRUE to prefer the event handler to be invoked in the GUI thread.</param>
        /// <param name="permitAsync">If TRUE then indicates that the event handler may be invoked on the calling thread while this method returns.</param>
        /// <param name="eventHandler">Event handler to invoke</param>
        /// <param name="sender">The sender object</param>
        /// <param name="e">The event args</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InvokeEventHandler(bool preferGuiThread, bool permitAsync, Delegate eventHandler,
            object sender, EventArgs e)
        {
            // for FTP events, use the object's current task-ID to label the event
            if (e is FTPEventArgs)
            {
                FTPEventArgs fftpArgs = (FTPEventArgs) e;
                // Labelled in the same way as in the overload above.
                if (fftpArgs.TaskID < 0)
                {
                    lock(currentTaskLock)
                    {
                        fftpArgs.TaskID = (currentTask != null ? currentTask.TaskID : -1);
                    }
                }
            }

            base.InvokeEventHandler(preferGuiThread, permitAsync, eventHandler, sender, e);
        }
		
		/// <summary>
		/// Copies all properties from the supplied connection into this one.
		/// </summary>
		/// <param name="source">connection to copy properties from</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void CopyProperties(ExFTPConnection source)
		{
			using (MemoryStream preCopyStream = new MemoryStream())
			{
				// Properties are copied by writing the source's XML and reading it back. Exactly
				// what WriteXml covers is copied: the simple list, the port range, the encoding,
				// the parser, the culture, and the proxy and pool settings.
				XmlTextWriter preCopyWriter = new XmlTextWriter(preCopyStream, Encoding.UTF8);
				preCopyWriter.WriteStartDocument();
				// The root element name is never checked on read; ParseXml only looks at child
				// elements.
				preCopyWriter.WriteStartElement(source.GetType().Name);
				source.WriteXml(preCopyWriter);
				preCopyWriter.WriteEndElement();
				preCopyWriter.WriteEndDocument();
				// The writer is flushed before the stream is rewound, so the reader sees the
				// complete document.
				preCopyWriter.Flush();
				preCopyStream.Seek(0, SeekOrigin.Begin);
				XmlTextReader preCopyReader = new XmlTextReader(preCopyStream);
				ReadXml(preCopyReader);
				preCopyWriter.Close();
				preCopyReader.Close();
			}
		}

        /// <summary>
        /// Raise the error event
        /// </summary>
        /// <param name="e">event details</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected internal void RaiseError(FTPErrorEventArgs e)
        {
            OnError(e);
        }

        /// <summary>
        /// Raise the properties loaded event
        /// </summary>
        /// <param name="e">event data</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected internal void RaisePropertiesLoaded(FTPLoadSaveEventArgs e)
        {
            if (areEventsEnabled && this.abk != null)
            {
                InvokeEventHandler(this.abk, this, e);
            }
        }

        /// <summary>
        /// Raise the properties saved event
        /// </summary>
        /// <param name="e">event data</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected internal void RaisePropertiesSaved(FTPLoadSaveEventArgs e)
        {
            if (areEventsEnabled && this.abm != null)
            {
                InvokeEventHandler(this.abm, this, e);
            }
        }

        /// <summary>
        /// Raise the synchronized event.
        /// </summary>
        /// <param name="e">The event data.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected internal void RaiseSynchronized(FTPSyncEventArgs e)
        {
            if (areEventsEnabled && this.abi != null)
            {
                InvokeEventHandler(this.abi, this, e);
            }
        }

        /// <summary>
        /// Raise the synchronizing event.
        /// </summary>
        /// <param name="e">The event data.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected internal void RaiseSynchronizing(FTPSyncEventArgs e)
        {
            if (areEventsEnabled && this.abh != null)
            {
                InvokeEventHandler(this.abh, this, e);
            }
        }

        /// <summary>
        /// Raise the synchronizingfile event.
        /// </summary>
        /// <param name="e">The event data.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected internal void RaiseSynchronizingFile(FTPSyncFileEventArgs e)
        {
            if (areEventsEnabled && this.abj != null)
            {
                InvokeEventHandler(this.abj, this, e);
            }
        }
        
        /// <summary>
        /// Raise the task queued event
        /// </summary>
        /// <param name="e">event args</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void RaiseTaskQueuedEvent(FTPTaskEventArgs e)
        {
            if (areEventsEnabled && this.abn != null)
            {
                // The task events are raised with preferGuiThread set to false.
                InvokeEventHandler(false, abn, this, e);
            }
        }

        /// <summary>
        /// Raise the task running event
        /// </summary>
        /// <param name="e">event args</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void RaiseTaskRunningEvent(FTPTaskEventArgs e)
        {
            if (areEventsEnabled && this.abo != null)
            {
                InvokeEventHandler(false, abo, this, e);
            }
        }

        /// <summary>
        /// Raise the task completed event
        /// </summary>
        /// <param name="e">event args</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void RaiseTaskCompletedEvent(FTPTaskEventArgs e)
        {
            if (areEventsEnabled && this.abp != null)
            {
                InvokeEventHandler(false, abp, this, e);
            }
        }

        /// <summary>
        /// Raise the task cancelled event
        /// </summary>
        /// <param name="e">event args</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void RaiseTaskCancelledEvent(FTPTaskEventArgs e)
        {
            if (areEventsEnabled && this.abq != null)
            {
                InvokeEventHandler(false, abq, this, e);
            }
        }
        #endregion
    }
}
