using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using EnterpriseDT.Util;
using EnterpriseDT.Util.Debug;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// An FTP connection as a component: it keeps the settings of the connection (server, user,
	/// directories, transfer options), drives the client of the selected protocol and raises an
	/// event before and after each operation.
	/// </summary>
	[DefaultEvent("Connected")]
	public class FTPConnection : Component, IFTPComponent
	{
		private Logger log = Logger.GetLogger("FTPConnection");

		#region Fields used by the extended connections

		/// <summary>The FTP client.</summary>
		protected internal FTPClient ftpClient;
		/// <summary>The protocol in use.</summary>
		protected FileTransferProtocol ftpType = FileTransferProtocol.FTP;
		/// <summary>The local working directory (null for the process's).</summary>
		protected string localDir;
		/// <summary>The server's working directory, as last reported.</summary>
		protected string remoteDir;
		/// <summary>Held by every operation on the client (the FTP client's own lock).</summary>
		protected internal object clientLock;
		/// <summary>True during a transfer.</summary>
		protected bool isTransferringData;
		/// <summary>Whether events are raised.</summary>
		protected bool areEventsEnabled = true;
		/// <summary>Tag of the log lines of this connection.</summary>
		protected ILogTag logTag;

		/// <summary>Number of a pooled copy of a connection (-1 for the main connection).</summary>
		internal int _ConnectionInstanceNumber = -1;

		#endregion

		private IFileTransferClient activeClient;
		private string userName;
		private string password;
		private string accountInfo;
		private bool autoLogin = true;
		private bool autoFeatures = true;
		private bool useGuiThread = true;
		private Control parentControl;
		private string name;
		private string publicIPAddress;
		private string initialServerDir;
		private FTPTransferType transferType = FTPTransferType.BINARY;
		private string[] serverFeatures;
		private static int connectionCount;

		#region Events

		private PropertyChangedEventHandler propertyChanged;

		/// <summary>Raised before connecting.</summary>
		public event FTPConnectionEventHandler Connecting;
		/// <summary>Raised after connecting (and logging in, if AutoLogin is set).</summary>
		public event FTPConnectionEventHandler Connected;
		/// <summary>Raised before closing.</summary>
		public event FTPConnectionEventHandler Closing;
		/// <summary>Raised after closing.</summary>
		public event FTPConnectionEventHandler Closed;
		/// <summary>Raised before logging in.</summary>
		public event FTPLogInEventHandler LoggingIn;
		/// <summary>Raised after logging in.</summary>
		public event FTPLogInEventHandler LoggedIn;
		/// <summary>Raised when a command is sent.</summary>
		public event FTPMessageHandler CommandSent;
		/// <summary>Raised when a reply is received.</summary>
		public event FTPMessageHandler ReplyReceived;
		/// <summary>Raised as data moves.</summary>
		public event BytesTransferredHandler BytesTransferred;
		/// <summary>Raised before an upload; may cancel it.</summary>
		public event FTPFileTransferEventHandler Uploading;
		/// <summary>Raised after an upload.</summary>
		public event FTPFileTransferEventHandler Uploaded;
		/// <summary>Raised before a download; may cancel it.</summary>
		public event FTPFileTransferEventHandler Downloading;
		/// <summary>Raised after a download.</summary>
		public event FTPFileTransferEventHandler Downloaded;
		/// <summary>Raised before a remote file is deleted; may cancel it.</summary>
		public event FTPFileTransferEventHandler Deleting;
		/// <summary>Raised after a remote file is deleted.</summary>
		public event FTPFileTransferEventHandler Deleted;
		/// <summary>Raised before a remote file is renamed; may cancel it.</summary>
		public event FTPFileRenameEventHandler RenamingFile;
		/// <summary>Raised after a remote file is renamed.</summary>
		public event FTPFileRenameEventHandler RenamedFile;
		/// <summary>Raised before a remote directory is created; may cancel it.</summary>
		public event FTPDirectoryEventHandler CreatingDirectory;
		/// <summary>Raised after a remote directory is created.</summary>
		public event FTPDirectoryEventHandler CreatedDirectory;
		/// <summary>Raised before a remote directory is deleted; may cancel it.</summary>
		public event FTPDirectoryEventHandler DeletingDirectory;
		/// <summary>Raised after a remote directory is deleted.</summary>
		public event FTPDirectoryEventHandler DeletedDirectory;
		/// <summary>Raised before the server directory changes; may cancel it.</summary>
		public event FTPDirectoryEventHandler ServerDirectoryChanging;
		/// <summary>Raised after the server directory changes.</summary>
		public event FTPDirectoryEventHandler ServerDirectoryChanged;
		/// <summary>Raised before the local directory changes; may cancel it.</summary>
		public event FTPDirectoryEventHandler LocalDirectoryChanging;
		/// <summary>Raised after the local directory changes.</summary>
		public event FTPDirectoryEventHandler LocalDirectoryChanged;
		/// <summary>Raised before a directory is listed.</summary>
		public event FTPDirectoryListEventHandler DirectoryListing;
		/// <summary>Raised after a directory is listed.</summary>
		public event FTPDirectoryListEventHandler DirectoryListed;

		/// <summary>Raised when a property changes.</summary>
		[Category("Property Changed")]
		public event PropertyChangedEventHandler PropertyChanged
		{
			add { propertyChanged += value; }
			remove { propertyChanged -= value; }
		}

		#endregion

		#region Construction

		/// <summary>A connection with no server set.</summary>
		public FTPConnection() : this(new FTPClient())
		{
		}

		/// <summary>A connection added to a container.</summary>
		public FTPConnection(IContainer container) : this()
		{
			container.Add(this);
		}

		/// <summary>A connection that works through the given FTP client.</summary>
		protected FTPConnection(FTPClient ftpClient)
		{
			this.ftpClient = ftpClient;
			this.activeClient = ftpClient;
			this.clientLock = ftpClient.syncRoot;
			lock (typeof(FTPConnection))
			{
				connectionCount++;
				logTag = new LogTag("FTPConnection#" + connectionCount);
			}
			ftpClient.LogTag = logTag;
			ftpClient.CommandSent += new FTPMessageHandler(ftpClient_CommandSent);
			ftpClient.ReplyReceived += new FTPMessageHandler(ftpClient_ReplyReceived);
			ftpClient.BytesTransferred += new BytesTransferredHandler(ftpClient_BytesTransferred);
		}

		#endregion

		#region Properties

		/// <summary>The client of the protocol in use.</summary>
		[Browsable(false)]
		protected internal IFileTransferClient ActiveClient
		{
			get { return activeClient; }
			set { activeClient = value; }
		}

		/// <summary>File transfer protocol to use (only FTP for this class).</summary>
		[Category("Connection"), DefaultValue(FileTransferProtocol.FTP)]
		public virtual FileTransferProtocol Protocol
		{
			get { return ftpType; }
			set
			{
				CheckConnection(false);
				if (value != FileTransferProtocol.FTP)
					throw new FTPException("FTPConnection only supports standard FTP.  " + value + " is supported in SecureFTPConnection.");
				ftpType = value;
			}
		}

		/// <summary>Name of the connection.</summary>
		[Category("Connection"), DefaultValue(null)]
		public string Name
		{
			get { return name; }
			set
			{
				bool changed = name != value;
				name = value;
				if (changed)
					OnPropertyChanged("Name");
			}
		}

		/// <summary>The domain-name or IP address of the server.</summary>
		[Category("Connection"), DefaultValue(null)]
		public virtual string ServerAddress
		{
			get { return activeClient.RemoteHost; }
			set
			{
				bool changed = ServerAddress != value;
				ftpClient.RemoteHost = value;
				if (changed)
					OnPropertyChanged("ServerAddress");
			}
		}

		/// <summary>Port on the server.</summary>
		[Category("Connection"), DefaultValue(21)]
		public virtual int ServerPort
		{
			get { return activeClient.ControlPort; }
			set
			{
				bool changed = ServerPort != value;
				ftpClient.ControlPort = value;
				if (changed)
					OnPropertyChanged("ServerPort");
			}
		}

		/// <summary>User-name of the account on the server.</summary>
		[Category("Connection"), DefaultValue(null)]
		public virtual string UserName
		{
			get { return userName; }
			set
			{
				CheckConnection(false);
				bool changed = userName != value;
				userName = value;
				if (changed)
					OnPropertyChanged("UserName");
			}
		}

		/// <summary>Password of the account on the server; may change while connected (the
		/// manager does when the admin password changes), for the next login.</summary>
		[Category("Connection"), DefaultValue(null), PasswordPropertyText(true)]
		public virtual string Password
		{
			get { return password; }
			set
			{
				bool changed = password != value;
				password = value;
				if (changed)
					OnPropertyChanged("Password");
			}
		}

		/// <summary>Account information sent with ACCT if the server asks for it.</summary>
		[Category("Connection"), DefaultValue(null)]
		public string AccountInfo
		{
			get { return accountInfo; }
			set
			{
				bool changed = accountInfo != value;
				accountInfo = value;
				if (changed)
					OnPropertyChanged("AccountInfo");
			}
		}

		/// <summary>Whether Connect also logs in.</summary>
		[Category("Connection"), DefaultValue(true)]
		public bool AutoLogin
		{
			get { return autoLogin; }
			set
			{
				bool changed = autoLogin != value;
				autoLogin = value;
				if (changed)
					OnPropertyChanged("AutoLogin");
			}
		}

		/// <summary>Whether the server's features (FEAT) are read after logging in.</summary>
		[Category("FTP/FTPS"), DefaultValue(true)]
		public bool AutoFeatures
		{
			get { return autoFeatures; }
			set
			{
				bool changed = autoFeatures != value;
				autoFeatures = value;
				if (changed)
					OnPropertyChanged("AutoFeatures");
			}
		}

		/// <summary>Whether the address of PASV replies is replaced by the server's address.</summary>
		[Category("FTP/FTPS"), DefaultValue(true)]
		public bool AutoPassiveIPSubstitution
		{
			get { return ftpClient.AutoPassiveIPSubstitution; }
			set
			{
				bool changed = AutoPassiveIPSubstitution != value;
				ftpClient.AutoPassiveIPSubstitution = value;
				if (changed)
					OnPropertyChanged("AutoPassiveIPSubstitution");
			}
		}

		/// <summary>Whether passive data connections are made one at a time.</summary>
		[Category("FTP/FTPS"), DefaultValue(false)]
		public bool SynchronizePassiveConnections
		{
			get { return ftpClient.SynchronizePassiveConnections; }
			set
			{
				bool changed = SynchronizePassiveConnections != value;
				ftpClient.SynchronizePassiveConnections = value;
				if (changed)
					OnPropertyChanged("SynchronizePassiveConnections");
			}
		}

		/// <summary>Passive or active data connections.</summary>
		[Category("FTP/FTPS"), DefaultValue(FTPConnectMode.PASV)]
		public FTPConnectMode ConnectMode
		{
			get { return ftpClient.ConnectMode; }
			set
			{
				bool changed = ConnectMode != value;
				ftpClient.ConnectMode = value;
				if (changed)
					OnPropertyChanged("ConnectMode");
			}
		}

		/// <summary>Address sent in PORT commands (e.g. of a NAT router); the local address if null.</summary>
		[Category("FTP/FTPS"), DefaultValue(null)]
		public string PublicIPAddress
		{
			get { return publicIPAddress; }
			set
			{
				bool changed = publicIPAddress != value;
				ftpClient.ActiveIPAddress = value == null || value.Trim().Length == 0 ? null : AddressResolver.Resolve(value);
				publicIPAddress = value;
				if (changed)
					OnPropertyChanged("PublicIPAddress");
			}
		}

		/// <summary>Local ports for active-mode data connections.</summary>
		[Category("FTP/FTPS"), TypeConverter(typeof(ExpandableObjectConverter)),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public PortRange ActivePortRange
		{
			get { return ftpClient.ActivePortRange; }
		}

		/// <summary>Whether reply codes must match exactly.</summary>
		[Category("FTP/FTPS"), DefaultValue(false)]
		public bool StrictReturnCodes
		{
			get { return ftpClient.StrictReturnCodes; }
			set
			{
				bool changed = StrictReturnCodes != value;
				ftpClient.StrictReturnCodes = value;
				if (changed)
					OnPropertyChanged("StrictReturnCodes");
			}
		}

		/// <summary>Include hidden files in listings.</summary>
		[Category("FTP/FTPS"), DefaultValue(false)]
		public virtual bool ShowHiddenFiles
		{
			get { return ftpClient.ShowHiddenFiles; }
			set
			{
				bool changed = ShowHiddenFiles != value;
				ftpClient.ShowHiddenFiles = value;
				if (changed)
					OnPropertyChanged("ShowHiddenFiles");
			}
		}

		/// <summary>Added to the times the server reports.</summary>
		[Category("FTP/FTPS"), DefaultValue(typeof(TimeSpan), "00:00:00")]
		public TimeSpan TimeDifference
		{
			get { return ftpClient.TimeDifference; }
			set
			{
				bool changed = TimeDifference != value;
				ftpClient.TimeDifference = value;
				if (changed)
					OnPropertyChanged("TimeDifference");
			}
		}

		/// <summary>Socket timeout in milliseconds (0 for none).</summary>
		[Category("Transfer"), DefaultValue(120000)]
		public virtual int Timeout
		{
			get { return activeClient.Timeout; }
			set
			{
				bool changed = Timeout != value;
				ftpClient.Timeout = value;
				if (changed)
					OnPropertyChanged("Timeout");
			}
		}

		/// <summary>Size of the transfer buffers.</summary>
		[Category("Transfer"), DefaultValue(65535)]
		public virtual int TransferBufferSize
		{
			get { return activeClient.TransferBufferSize; }
			set
			{
				bool changed = TransferBufferSize != value;
				ftpClient.TransferBufferSize = value;
				if (changed)
					OnPropertyChanged("TransferBufferSize");
			}
		}

		/// <summary>Bytes between BytesTransferred events.</summary>
		[Category("Transfer"), DefaultValue(4096L)]
		public virtual long TransferNotifyInterval
		{
			get { return activeClient.TransferNotifyInterval; }
			set
			{
				bool changed = TransferNotifyInterval != value;
				ftpClient.TransferNotifyInterval = value;
				if (changed)
					OnPropertyChanged("TransferNotifyInterval");
			}
		}

		/// <summary>Whether listings raise BytesTransferred.</summary>
		[Category("Transfer"), DefaultValue(false)]
		public virtual bool TransferNotifyListings
		{
			get { return activeClient.TransferNotifyListings; }
			set
			{
				bool changed = TransferNotifyListings != value;
				ftpClient.TransferNotifyListings = value;
				if (changed)
					OnPropertyChanged("TransferNotifyListings");
			}
		}

		/// <summary>Whether a failed download deletes the partial local file.</summary>
		[Category("Transfer"), DefaultValue(true)]
		public virtual bool DeleteOnFailure
		{
			get { return activeClient.DeleteOnFailure; }
			set
			{
				bool changed = DeleteOnFailure != value;
				ftpClient.DeleteOnFailure = value;
				if (changed)
					OnPropertyChanged("DeleteOnFailure");
			}
		}

		/// <summary>Whether stream transfers close the stream when done.</summary>
		[Category("Transfer"), DefaultValue(true)]
		public virtual bool CloseStreamsAfterTransfer
		{
			get { return activeClient.CloseStreamsAfterTransfer; }
			set
			{
				bool changed = CloseStreamsAfterTransfer != value;
				ftpClient.CloseStreamsAfterTransfer = value;
				if (changed)
					OnPropertyChanged("CloseStreamsAfterTransfer");
			}
		}

		/// <summary>ASCII or binary transfers; binary unless set.</summary>
		[Category("Transfer"), DefaultValue(FTPTransferType.BINARY)]
		public FTPTransferType TransferType
		{
			get { return transferType; }
			set
			{
				bool changed = transferType != value;
				lock (clientLock)
				{
					if (IsConnected)
						activeClient.TransferType = value;
					transferType = value;
				}
				if (changed)
					OnPropertyChanged("TransferType");
			}
		}

		/// <summary>Encoding of ASCII transfers.</summary>
		[Category("Transfer"), DefaultValue(null)]
		public virtual Encoding DataEncoding
		{
			get { return ftpClient.DataEncoding; }
			set
			{
				bool changed = DataEncoding != value;
				ftpClient.DataEncoding = value;
				if (changed)
					OnPropertyChanged("DataEncoding");
			}
		}

		/// <summary>Encoding of commands and file names.</summary>
		[Category("FTP/FTPS"), DefaultValue(null)]
		public virtual Encoding CommandEncoding
		{
			get { return ftpClient.ControlEncoding; }
			set
			{
				bool changed = CommandEncoding != value;
				ftpClient.ControlEncoding = value;
				if (changed)
					OnPropertyChanged("CommandEncoding");
			}
		}

		/// <summary>Parses listings (chosen from the server's SYST reply if null).</summary>
		[Category("FTP/FTPS"), DefaultValue(null)]
		public FTPFileFactory FileInfoParser
		{
			get { return ftpClient.FTPFileFactory; }
			set
			{
				bool changed = FileInfoParser != value;
				ftpClient.FTPFileFactory = value;
				if (changed)
					OnPropertyChanged("FileInfoParser");
			}
		}

		/// <summary>Culture of month names and times in listings.</summary>
		[Category("FTP/FTPS")]
		public CultureInfo ParsingCulture
		{
			get { return ftpClient.ParsingCulture; }
			set
			{
				bool changed = !object.Equals(ParsingCulture, value);
				ftpClient.ParsingCulture = value;
				if (changed)
					OnPropertyChanged("ParsingCulture");
			}
		}

		/// <summary>True if listing times include seconds.</summary>
		[Browsable(false)]
		public bool TimeIncludesSeconds
		{
			get { return activeClient is FTPClient ? ((FTPClient)activeClient).TimeIncludesSeconds : true; }
		}

		/// <summary>Whether event handlers run on the GUI thread when there is one.</summary>
		[Category("Behavior"), DefaultValue(true)]
		public bool UseGuiThreadIfAvailable
		{
			get { return useGuiThread; }
			set
			{
				bool changed = useGuiThread != value;
				useGuiThread = value;
				if (changed)
					OnPropertyChanged("UseGuiThreadIfAvailable");
			}
		}

		/// <summary>The control (such as a form's control bound to this connection) on whose
		/// thread event handlers run; without one, the application's first open form.</summary>
		[Browsable(false), DefaultValue(null), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Control ParentControl
		{
			get { return parentControl; }
			set { parentControl = value; }
		}

		/// <summary>Whether events are raised.</summary>
		[Browsable(false), DefaultValue(true)]
		public bool EventsEnabled
		{
			get { return areEventsEnabled; }
			set { areEventsEnabled = value; }
		}

		/// <summary>The local working directory (the process's if null).</summary>
		[Category("Connection"), DefaultValue(null)]
		public string LocalDirectory
		{
			get { return localDir; }
			set
			{
				if (localDir == value)
					return;
				string newDir = value == null ? null : RelativePathToAbsolute(localDir, value);
				if (!RaiseDirectoryEvent(LocalDirectoryChanging, true, localDir, newDir, false, null))
					return;
				string oldDir = localDir;
				localDir = newDir;
				RaiseDirectoryEvent(LocalDirectoryChanged, false, oldDir, newDir, false, null);
				OnPropertyChanged("LocalDirectory");
			}
		}

		/// <summary>
		/// The server's working directory. Setting it changes directory on the server at once, or
		/// after logging in if not connected.
		/// </summary>
		[Category("Connection"), DefaultValue(null)]
		public string ServerDirectory
		{
			get
			{
				if (!IsConnected)
					return initialServerDir;
				if (remoteDir == null)
				{
					lock (clientLock)
						remoteDir = activeClient.Pwd();
				}
				return remoteDir;
			}
			set
			{
				if (IsConnected)
					ChangeWorkingDirectory(value);
				else
				{
					bool changed = initialServerDir != value;
					initialServerDir = value;
					if (changed)
						OnPropertyChanged("ServerDirectory");
				}
			}
		}

		/// <summary>Version of this library.</summary>
		[Browsable(false)]
		public Version Version
		{
			get { return Assembly.GetExecutingAssembly().GetName().Version; }
		}

		/// <summary>True while connected.</summary>
		[Browsable(false)]
		public bool IsConnected
		{
			get { return activeClient.IsConnected; }
		}

		/// <summary>True during a transfer.</summary>
		[Browsable(false)]
		public virtual bool IsTransferring
		{
			get { return isTransferringData; }
		}

		/// <summary>Lines of the server's welcome message.</summary>
		[Browsable(false)]
		public virtual string[] WelcomeMessage
		{
			get { return ftpClient.WelcomeMessage; }
		}

		/// <summary>The features reported by FEAT after logging in (null if not read).</summary>
		[Browsable(false)]
		public string[] ServerFeatures
		{
			get { return serverFeatures; }
		}

		/// <summary>The last reply with an expected code.</summary>
		[Browsable(false)]
		public FTPReply LastValidReply
		{
			get { return ftpClient.LastValidReply; }
		}

		/// <summary>Bytes moved by the last transfer.</summary>
		[Browsable(false)]
		public long LastBytesTransferred
		{
			get { return activeClient.LastBytesTransferred; }
		}

		/// <summary>Remote name of the last file transferred.</summary>
		[Browsable(false)]
		public string LastFileTransferred
		{
			get { return activeClient.LastFileTransferred; }
		}

		/// <summary>Local end of the control connection (null while not connected).</summary>
		[Browsable(false)]
		public IPEndPoint LocalEndPoint
		{
			get { return ftpClient.LocalEndPoint; }
		}

		/// <summary>Tag of the log lines of this connection.</summary>
		[Browsable(false)]
		public virtual ILogTag LogTag
		{
			get { return logTag; }
			set
			{
				logTag = value;
				ftpClient.LogTag = value;
			}
		}

		#endregion

		#region Connecting, logging in and closing

		/// <summary>Connects, and logs in if AutoLogin is set.</summary>
		public virtual void Connect()
		{
			lock (clientLock)
			{
				bool loggedIn = false;
				try
				{
					if (ServerAddress == null || ServerAddress.Trim() == "")
						throw new ArgumentNullException("ServerAddress");
					OnConnecting();
					activeClient.Connect();
					loggedIn = PerformAutoLogin();
					OnConnected(null);
				}
				catch (Exception ex)
				{
					try
					{
						if (activeClient.IsConnected)
							activeClient.QuitImmediately();
					}
					catch (Exception ex2)
					{
						log.Error(ex2.Message, ex2);
					}
					OnConnected(ex);
					throw;
				}
				if (loggedIn)
					PostLogin();
			}
		}

		/// <summary>Logs in if AutoLogin is set; returns true if it did.</summary>
		protected virtual bool PerformAutoLogin()
		{
			if (!autoLogin)
				return false;
			LoginInternal();
			return true;
		}

		/// <summary>Logs in with UserName, Password and AccountInfo.</summary>
		public virtual void Login()
		{
			lock (clientLock)
			{
				LoginInternal();
				PostLogin();
			}
		}

		private void LoginInternal()
		{
			CheckFTPType(true);
			OnLoggingIn(userName, password, false);
			bool ok = false;
			try
			{
				if (ftpClient.User(userName))
					ftpClient.Password(password);
				if (ftpClient.LastValidReply.ReplyCode == "332")
					ftpClient.Account(accountInfo);
				ok = true;
			}
			finally
			{
				OnLoggedIn(userName, password, ok);
			}
		}

		/// <summary>Sends the user name (USER) only.</summary>
		public virtual void SendUserName(string user)
		{
			lock (clientLock)
			{
				CheckFTPType(true);
				OnLoggingIn(user, null, false);
				ftpClient.User(user);
				userName = user;
			}
		}

		/// <summary>Sends the password (PASS) after SendUserName, completing the login.</summary>
		public virtual void SendPassword(string loginPassword)
		{
			lock (clientLock)
			{
				CheckFTPType(true);
				bool ok = false;
				try
				{
					ftpClient.Password(loginPassword);
					password = loginPassword;
					ok = true;
				}
				finally
				{
					OnLoggedIn(userName, loginPassword, ok);
				}
				PostLogin();
			}
		}

		/// <summary>
		/// Run after logging in: reads the server's features, sets the transfer type and goes to
		/// ServerDirectory if one was set before connecting.
		/// </summary>
		public virtual void PostLogin()
		{
			lock (clientLock)
			{
				if (activeClient == ftpClient && autoFeatures)
				{
					try
					{
						serverFeatures = ftpClient.Features();
					}
					catch (Exception ex)
					{
						log.Debug("FEAT failed: " + ex.Message);
					}
				}
				activeClient.TransferType = transferType;
				remoteDir = null;
				if (initialServerDir != null && initialServerDir.Trim().Length > 0)
					activeClient.ChDir(initialServerDir);
				remoteDir = activeClient.Pwd();
			}
		}

		/// <summary>Logs out and closes.</summary>
		public void Close()
		{
			Close(false);
		}

		/// <summary>Closes; an abrupt close sends no QUIT and throws nothing.</summary>
		public virtual void Close(bool abruptClose)
		{
			Close(abruptClose, null);
		}

		/// <summary>Closes because of ex (null for a normal close).</summary>
		internal virtual void Close(bool abruptClose, Exception ex)
		{
			OnClosing(ex);
			try
			{
				if (abruptClose)
					activeClient.QuitImmediately();
				else
				{
					lock (clientLock)
						activeClient.Quit();
				}
			}
			catch (Exception e)
			{
				if (!abruptClose)
				{
					OnClosed(e);
					throw;
				}
				log.Debug("Abrupt close: " + e.Message);
			}
			finally
			{
				remoteDir = null;
			}
			OnClosed(ex);
		}

		/// <summary>Closes the connection when the component is disposed.</summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && IsConnected)
			{
				try
				{
					Close(true);
				}
				catch (Exception ex)
				{
					log.Debug("Close on dispose: " + ex.Message);
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>Stops the current transfer.</summary>
		public virtual void CancelTransfer()
		{
			activeClient.CancelTransfer();
		}

		/// <summary>Makes the next transfer resume.</summary>
		[Obsolete("Use ResumeNextTransfer")]
		public virtual void ResumeTransfer()
		{
			activeClient.Resume();
		}

		/// <summary>Makes the next transfer resume where the destination file ends.</summary>
		public virtual void ResumeNextTransfer()
		{
			activeClient.Resume();
		}

		/// <summary>Makes the next download start at the offset.</summary>
		public virtual void ResumeNextDownload(long offset)
		{
			activeClient.ResumeDownload(offset);
		}

		/// <summary>Cancels a pending resume.</summary>
		public void CancelResume()
		{
			activeClient.CancelResume();
		}

		/// <summary>Marks this connection as busy (or no longer busy) with a transfer run by another.</summary>
		internal void InternalSend(bool transferring)
		{
			isTransferringData = transferring;
		}

		#endregion

		#region Uploads

		/// <summary>Uploads a local file.</summary>
		public virtual void UploadFile(string localPath, string remoteFile)
		{
			UploadFile(localPath, remoteFile, false);
		}

		/// <summary>Uploads a local file, or appends it to the remote file.</summary>
		[Obsolete("Use UploadFile(string, string, WriteMode)")]
		public virtual void UploadFile(string localPath, string remoteFile, bool append)
		{
			UploadFile(localPath, remoteFile, append ? WriteMode.Append : WriteMode.Overwrite);
		}

		/// <summary>Uploads a local file, replacing, appending to or resuming the remote file.</summary>
		public void UploadFile(string localPath, string remoteFile, WriteMode writeMode)
		{
			lock (clientLock)
			{
				CheckConnection(true);
				string path = RelativePathToAbsolute(localDir, localPath);
				FileInfo info = new FileInfo(path);
				bool append = writeMode == WriteMode.Append;
				if (!RaiseTransferEvent(Uploading, true, path, remoteFile, info.Exists ? info.Length : -1, append, null))
				{
					RaiseTransferEvent(Uploaded, false, path, remoteFile, -1, append, null, true);
					return;
				}
				Exception error = null;
				try
				{
					isTransferringData = true;
					if (writeMode == WriteMode.Resume)
						activeClient.Resume();
					activeClient.Put(path, remoteFile, append);
				}
				catch (Exception ex)
				{
					error = ex;
					throw;
				}
				finally
				{
					isTransferringData = false;
					RaiseTransferEvent(Uploaded, false, path, remoteFile, error == null ? activeClient.LastBytesTransferred : -1, append, error);
				}
			}
		}

		/// <summary>Uploads a stream.</summary>
		public virtual void UploadStream(Stream srcStream, string remoteFile)
		{
			UploadStream(srcStream, remoteFile, false);
		}

		/// <summary>Uploads a stream, or appends it to the remote file.</summary>
		public virtual void UploadStream(Stream srcStream, string remoteFile, bool append)
		{
			lock (clientLock)
			{
				CheckConnection(true);
				FTPFileTransferEventArgs before = new FTPFileTransferEventArgs(true, srcStream, remoteFile, remoteDir, -1, DateTime.Now, append, false, null);
				if (!RaiseCancelable(Uploading, before))
				{
					RaiseTransferEvent(Uploaded, new FTPFileTransferEventArgs(false, srcStream, remoteFile, remoteDir, -1, DateTime.Now, append, true, null));
					return;
				}
				Exception error = null;
				try
				{
					isTransferringData = true;
					activeClient.Put(srcStream, remoteFile, append);
				}
				catch (Exception ex)
				{
					error = ex;
					throw;
				}
				finally
				{
					isTransferringData = false;
					RaiseTransferEvent(Uploaded, new FTPFileTransferEventArgs(false, srcStream, remoteFile, remoteDir,
						error == null ? activeClient.LastBytesTransferred : -1, DateTime.Now, append, false, error));
				}
			}
		}

		/// <summary>Uploads bytes.</summary>
		public virtual void UploadByteArray(byte[] bytes, string remoteFile)
		{
			UploadByteArray(bytes, remoteFile, false);
		}

		/// <summary>Uploads bytes, or appends them to the remote file.</summary>
		public virtual void UploadByteArray(byte[] bytes, string remoteFile, bool append)
		{
			lock (clientLock)
			{
				CheckConnection(true);
				FTPFileTransferEventArgs before = new FTPFileTransferEventArgs(true, bytes, remoteFile, remoteDir, bytes.Length, DateTime.Now, append, false, null);
				if (!RaiseCancelable(Uploading, before))
				{
					RaiseTransferEvent(Uploaded, new FTPFileTransferEventArgs(false, bytes, remoteFile, remoteDir, -1, DateTime.Now, append, true, null));
					return;
				}
				Exception error = null;
				try
				{
					isTransferringData = true;
					activeClient.Put(bytes, remoteFile, append);
				}
				catch (Exception ex)
				{
					error = ex;
					throw;
				}
				finally
				{
					isTransferringData = false;
					RaiseTransferEvent(Uploaded, new FTPFileTransferEventArgs(false, bytes, remoteFile, remoteDir,
						error == null ? bytes.Length : -1, DateTime.Now, append, false, error));
				}
			}
		}

		#endregion

		#region Downloads

		/// <summary>Downloads a remote file into a local file.</summary>
		public virtual void DownloadFile(string localPath, string remoteFile)
		{
			DownloadFile(localPath, remoteFile, WriteMode.Overwrite);
		}

		/// <summary>Downloads a remote file, replacing or resuming the local file.</summary>
		public void DownloadFile(string localPath, string remoteFile, WriteMode writeMode)
		{
			lock (clientLock)
			{
				CheckConnection(true);
				string path = RelativePathToAbsolute(localDir, localPath);
				if (!RaiseTransferEvent(Downloading, true, path, remoteFile, -1, false, null))
				{
					RaiseTransferEvent(Downloaded, false, path, remoteFile, -1, false, null, true);
					return;
				}
				Exception error = null;
				try
				{
					isTransferringData = true;
					if (writeMode == WriteMode.Resume)
						activeClient.Resume();
					else if (writeMode == WriteMode.Append)
						activeClient.ResumeDownload(0);
					activeClient.Get(path, remoteFile);
				}
				catch (Exception ex)
				{
					error = ex;
					throw;
				}
				finally
				{
					isTransferringData = false;
					RaiseTransferEvent(Downloaded, false, path, remoteFile, error == null ? activeClient.LastBytesTransferred : -1, false, error);
				}
			}
		}

		/// <summary>Downloads a remote file into a stream.</summary>
		public virtual void DownloadStream(Stream destStream, string remoteFile)
		{
			lock (clientLock)
			{
				CheckConnection(true);
				if (!RaiseCancelable(Downloading, new FTPFileTransferEventArgs(true, destStream, remoteFile, remoteDir, -1, DateTime.Now, false, false, null)))
				{
					RaiseTransferEvent(Downloaded, new FTPFileTransferEventArgs(false, destStream, remoteFile, remoteDir, -1, DateTime.Now, false, true, null));
					return;
				}
				Exception error = null;
				try
				{
					isTransferringData = true;
					activeClient.Get(destStream, remoteFile);
				}
				catch (Exception ex)
				{
					error = ex;
					throw;
				}
				finally
				{
					isTransferringData = false;
					RaiseTransferEvent(Downloaded, new FTPFileTransferEventArgs(false, destStream, remoteFile, remoteDir,
						error == null ? activeClient.LastBytesTransferred : -1, DateTime.Now, false, false, error));
				}
			}
		}

		/// <summary>Downloads a remote file into memory.</summary>
		public virtual byte[] DownloadByteArray(string remoteFile)
		{
			lock (clientLock)
			{
				CheckConnection(true);
				if (!RaiseCancelable(Downloading, new FTPFileTransferEventArgs(true, (byte[])null, remoteFile, remoteDir, -1, DateTime.Now, false, false, null)))
				{
					RaiseTransferEvent(Downloaded, new FTPFileTransferEventArgs(false, (byte[])null, remoteFile, remoteDir, -1, DateTime.Now, false, true, null));
					return null;
				}
				Exception error = null;
				byte[] bytes = null;
				try
				{
					isTransferringData = true;
					bytes = activeClient.Get(remoteFile);
					return bytes;
				}
				catch (Exception ex)
				{
					error = ex;
					throw;
				}
				finally
				{
					isTransferringData = false;
					RaiseTransferEvent(Downloaded, new FTPFileTransferEventArgs(false, bytes, remoteFile, remoteDir,
						bytes != null ? bytes.Length : -1, DateTime.Now, false, false, error));
				}
			}
		}

		#endregion

		#region Files and directories

		/// <summary>Deletes a remote file; false if a handler cancelled it.</summary>
		public virtual bool DeleteFile(string remoteFile)
		{
			lock (clientLock)
			{
				CheckConnection(true);
				if (!RaiseTransferEvent(Deleting, true, null, remoteFile, -1, false, null))
				{
					RaiseTransferEvent(Deleted, false, null, remoteFile, -1, false, null, true);
					return false;
				}
				Exception error = null;
				try
				{
					activeClient.Delete(remoteFile);
				}
				catch (Exception ex)
				{
					error = ex;
					throw;
				}
				finally
				{
					RaiseTransferEvent(Deleted, false, null, remoteFile, -1, false, error);
				}
				return true;
			}
		}

		/// <summary>Renames a remote file; false if a handler cancelled it.</summary>
		public virtual bool RenameFile(string from, string to)
		{
			lock (clientLock)
			{
				CheckConnection(true);
				FTPFileRenameEventArgs before = new FTPFileRenameEventArgs(true, from, to, false, null);
				if (!RaiseCancelable(RenamingFile, before))
				{
					InvokeIfEnabled(RenamedFile, new FTPFileRenameEventArgs(false, from, to, true, null));
					return false;
				}
				Exception error = null;
				try
				{
					activeClient.Rename(from, to);
				}
				catch (Exception ex)
				{
					error = ex;
					throw;
				}
				finally
				{
					InvokeIfEnabled(RenamedFile, new FTPFileRenameEventArgs(false, from, to, false, error));
				}
				return true;
			}
		}

		/// <summary>Creates a remote directory.</summary>
		public virtual void CreateDirectory(string directory)
		{
			lock (clientLock)
			{
				CheckConnection(true);
				string path = AbsoluteRemotePath(directory);
				if (!RaiseDirectoryEvent(CreatingDirectory, true, null, path, false, null))
				{
					RaiseDirectoryEvent(CreatedDirectory, false, null, path, true, null);
					return;
				}
				Exception error = null;
				try
				{
					activeClient.MkDir(directory);
				}
				catch (Exception ex)
				{
					error = ex;
					throw;
				}
				finally
				{
					RaiseDirectoryEvent(CreatedDirectory, false, null, path, false, error);
				}
			}
		}

		/// <summary>Removes an empty remote directory.</summary>
		public virtual void DeleteDirectory(string directory)
		{
			lock (clientLock)
			{
				CheckConnection(true);
				if (!OnDeletingDirectory(directory))
				{
					OnDeletedDirectory(directory, true, null);
					return;
				}
				Exception error = null;
				try
				{
					activeClient.RmDir(directory);
				}
				catch (Exception ex)
				{
					error = ex;
					throw;
				}
				finally
				{
					OnDeletedDirectory(directory, false, error);
				}
			}
		}

		/// <summary>The server's working directory (PWD).</summary>
		[Obsolete("Use FTPConnection.ServerDirectory.")]
		public virtual string GetWorkingDirectory()
		{
			lock (clientLock)
			{
				CheckConnection(true);
				remoteDir = activeClient.Pwd();
				return remoteDir;
			}
		}

		/// <summary>Changes the server's working directory; false if a handler cancelled it.</summary>
		public virtual bool ChangeWorkingDirectory(string directory)
		{
			lock (clientLock)
			{
				CheckConnection(true);
				string oldDir = remoteDir;
				string newDir = AbsoluteRemotePath(directory);
				if (!RaiseDirectoryEvent(ServerDirectoryChanging, true, oldDir, newDir, false, null))
				{
					RaiseDirectoryEvent(ServerDirectoryChanged, false, oldDir, newDir, true, null);
					return false;
				}
				Exception error = null;
				try
				{
					activeClient.ChDir(directory);
					remoteDir = activeClient.Pwd();
				}
				catch (Exception ex)
				{
					error = ex;
					throw;
				}
				finally
				{
					RaiseDirectoryEvent(ServerDirectoryChanged, false, oldDir, error == null ? remoteDir : newDir, false, error);
				}
				return true;
			}
		}

		/// <summary>Changes to the parent of the server's working directory.</summary>
		public virtual bool ChangeWorkingDirectoryUp()
		{
			lock (clientLock)
			{
				CheckConnection(true);
				string oldDir = remoteDir;
				string newDir = oldDir == null ? null : PathUtil.GetFolderPath(oldDir.TrimEnd('/'));
				if (!RaiseDirectoryEvent(ServerDirectoryChanging, true, oldDir, newDir, false, null))
				{
					RaiseDirectoryEvent(ServerDirectoryChanged, false, oldDir, newDir, true, null);
					return false;
				}
				Exception error = null;
				try
				{
					activeClient.CdUp();
					remoteDir = activeClient.Pwd();
				}
				catch (Exception ex)
				{
					error = ex;
					throw;
				}
				finally
				{
					RaiseDirectoryEvent(ServerDirectoryChanged, false, oldDir, error == null ? remoteDir : newDir, false, error);
				}
				return true;
			}
		}

		/// <summary>Size of a remote file.</summary>
		public virtual long GetSize(string remoteFile)
		{
			lock (clientLock)
			{
				CheckConnection(true);
				return activeClient.Size(remoteFile);
			}
		}

		/// <summary>Modification time of a remote file.</summary>
		public virtual DateTime GetLastWriteTime(string remoteFile)
		{
			lock (clientLock)
			{
				CheckConnection(true);
				return activeClient.ModTime(remoteFile);
			}
		}

		/// <summary>Sets the modification time of a remote file.</summary>
		public virtual void SetLastWriteTime(string remoteFile, DateTime lastWriteTime)
		{
			lock (clientLock)
			{
				CheckConnection(true);
				activeClient.SetModTime(remoteFile, lastWriteTime);
			}
		}

		/// <summary>True if the remote file exists.</summary>
		public virtual bool Exists(string remoteFile)
		{
			lock (clientLock)
			{
				CheckConnection(true);
				return activeClient.Exists(remoteFile);
			}
		}

		/// <summary>True if the remote directory exists (tried by changing into it and back).</summary>
		public virtual bool DirectoryExists(string remoteDirectory)
		{
			lock (clientLock)
			{
				CheckConnection(true);
				string current = activeClient.Pwd();
				try
				{
					activeClient.ChDir(remoteDirectory);
				}
				catch (FileTransferException)
				{
					return false;
				}
				activeClient.ChDir(current);
				return true;
			}
		}

		/// <summary>Entries of the server's working directory.</summary>
		public virtual FTPFile[] GetFileInfos()
		{
			return GetFileInfos("");
		}

		/// <summary>Entries of a remote directory (or of the files matching a wildcard).</summary>
		public virtual FTPFile[] GetFileInfos(string directory)
		{
			lock (clientLock)
			{
				CheckConnection(true);
				OnDirectoryListing(directory);
				FTPFile[] files = null;
				Exception error = null;
				try
				{
					files = activeClient.DirDetails(directory);
					string basePath = AbsoluteRemotePath(directory == null || directory.IndexOfAny(WildcardFilter.WILDCARDS) < 0
						? directory : directory.Substring(0, directory.LastIndexOf('/') + 1));
					foreach (FTPFile file in files)
					{
						if (file.Path == null)
							file.Path = PathUtil.Combine(basePath, file.Name);
					}
					return files;
				}
				catch (Exception ex)
				{
					error = ex;
					throw;
				}
				finally
				{
					OnDirectoryListed(directory, files, error);
				}
			}
		}

		/// <summary>Names in the server's working directory.</summary>
		public virtual string[] GetFiles()
		{
			return GetFiles("");
		}

		/// <summary>Names in a remote directory.</summary>
		public virtual string[] GetFiles(string directory)
		{
			return GetFiles(directory, false);
		}

		/// <summary>Names (or full listing lines) of a remote directory.</summary>
		public virtual string[] GetFiles(string directory, bool full)
		{
			lock (clientLock)
			{
				CheckConnection(true);
				return activeClient.Dir(directory, full);
			}
		}

		#endregion

		#region Commands

		/// <summary>
		/// Sends an FTP command and checks the reply against the valid codes (any code if none are
		/// given).
		/// </summary>
		public virtual FTPReply InvokeFTPCommand(string command, params string[] validCodes)
		{
			lock (clientLock)
			{
				CheckFTPType(true);
				CheckConnection(true);
				FTPReply reply = ftpClient.SendCommand(command);
				if (validCodes != null && validCodes.Length > 0)
					ftpClient.ValidateReply(reply, validCodes);
				return reply;
			}
		}

		/// <summary>Sends a SITE command with its arguments.</summary>
		public virtual FTPReply InvokeSiteCommand(string command, params string[] arguments)
		{
			StringBuilder sb = new StringBuilder("SITE ").Append(command);
			if (arguments != null)
				foreach (string arg in arguments)
					sb.Append(' ').Append(arg);
			return InvokeFTPCommand(sb.ToString(), "200", "202", "250");
		}

		/// <summary>The server's features (FEAT).</summary>
		public virtual string[] GetFeatures()
		{
			lock (clientLock)
			{
				CheckFTPType(true);
				CheckConnection(true);
				serverFeatures = ftpClient.Features();
				return serverFeatures;
			}
		}

		/// <summary>The server's system type (SYST).</summary>
		public virtual string GetSystemType()
		{
			lock (clientLock)
			{
				CheckFTPType(true);
				CheckConnection(true);
				return ftpClient.GetSystem();
			}
		}

		/// <summary>The server's help for a command (HELP).</summary>
		public virtual string GetCommandHelp(string command)
		{
			lock (clientLock)
			{
				CheckFTPType(true);
				CheckConnection(true);
				return ftpClient.Help(command);
			}
		}

		/// <summary>The URL of the connection, with directory, user name and password.</summary>
		public virtual string GetURL()
		{
			return GetURL(true, true, true);
		}

		/// <summary>The URL of the connection.</summary>
		public virtual string GetURL(bool includeDirectory, bool includeUserName, bool includePassword)
		{
			if (includePassword && !includeUserName)
				throw new ArgumentException("Cannot include password in URL without also including the user-name");
			StringBuilder url = new StringBuilder("ftp://");
			if (includeUserName)
			{
				url.Append(UserName);
				if (includePassword)
					url.Append(":").Append(Password);
				url.Append("@");
			}
			url.Append(ServerAddress);
			if (ServerPort != 21)
				url.Append(":").Append(ServerPort);
			if (includeDirectory && ServerDirectory != null)
			{
				if (!ServerDirectory.StartsWith("/"))
					url.Append("/");
				url.Append(ServerDirectory);
			}
			return url.ToString();
		}

		/// <summary>Links this connection with another component (nothing to do here).</summary>
		public void LinkComponent(IFTPComponent component)
		{
		}

		#endregion

		#region Checks and helpers

		/// <summary>Throws unless connected (shouldBeConnected) or not connected.</summary>
		protected void CheckConnection(bool shouldBeConnected)
		{
			if (shouldBeConnected && !IsConnected)
				throw new FTPException("The FTP client has not yet connected to the server.  The requested action cannot be performed until after a connection has been established.");
			if (!shouldBeConnected && IsConnected)
				throw new FTPException("The FTP client has already been connected to the server.  The requested action must be performed before a connection is established.");
		}

		/// <summary>Throws if the method is for FTP only and the protocol is another.</summary>
		protected virtual void CheckFTPType(bool ftpOnly)
		{
			if (ftpOnly && (ftpType == FileTransferProtocol.SFTP || ftpType == FileTransferProtocol.SCP || ftpType == FileTransferProtocol.HTTP))
				throw new FTPException("Method/property only valid for FTP and FTPS");
		}

		/// <summary>A local path made absolute against a directory (the process's if null).</summary>
		protected internal string RelativePathToAbsolute(string absolutePath, string relativePath)
		{
			if (relativePath == null)
				return absolutePath;
			if (Path.IsPathRooted(relativePath))
				return relativePath;
			return Path.GetFullPath(Path.Combine(absolutePath != null ? absolutePath : Directory.GetCurrentDirectory(), relativePath));
		}

		/// <summary>A remote path made absolute against the server directory.</summary>
		private string AbsoluteRemotePath(string path)
		{
			if (path == null || path.Length == 0 || path == ".")
				return remoteDir;
			return PathUtil.IsAbsolute(path) ? path : PathUtil.Combine(remoteDir, path);
		}

		#endregion

		#region Raising events

		/// <summary>Raises PropertyChanged.</summary>
		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (areEventsEnabled && propertyChanged != null)
				InvokeEventHandler(propertyChanged, this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>Raises Connecting.</summary>
		protected void OnConnecting()
		{
			if (areEventsEnabled && Connecting != null)
				InvokeEventHandler(Connecting, this, new FTPConnectionEventArgs(ServerAddress, ServerPort, false, null));
		}

		/// <summary>Raises Connected (with the error, if connecting failed).</summary>
		protected virtual void OnConnected(Exception exception)
		{
			if (areEventsEnabled && Connected != null)
				InvokeEventHandler(Connected, this, new FTPConnectionEventArgs(ServerAddress, ServerPort, IsConnected, exception));
		}

		/// <summary>Raises Closing.</summary>
		protected virtual void OnClosing(Exception ex)
		{
			if (areEventsEnabled && Closing != null)
				InvokeEventHandler(Closing, this, new FTPConnectionEventArgs(ServerAddress, ServerPort, IsConnected, ex));
		}

		/// <summary>Raises Closed.</summary>
		protected void OnClosed(Exception ex)
		{
			if (areEventsEnabled && Closed != null)
				InvokeEventHandler(Closed, this, new FTPConnectionEventArgs(ServerAddress, ServerPort, IsConnected, ex));
		}

		/// <summary>Raises LoggingIn.</summary>
		protected void OnLoggingIn(string user, string pass, bool hasLoggedIn)
		{
			if (areEventsEnabled && LoggingIn != null)
				InvokeEventHandler(LoggingIn, this, new FTPLogInEventArgs(user, pass, hasLoggedIn));
		}

		/// <summary>Raises LoggedIn.</summary>
		protected void OnLoggedIn(string user, string pass, bool hasLoggedIn)
		{
			if (areEventsEnabled && LoggedIn != null)
				InvokeEventHandler(LoggedIn, this, new FTPLogInEventArgs(user, pass, hasLoggedIn));
		}

		/// <summary>Raises DeletingDirectory; false if a handler cancelled.</summary>
		protected internal bool OnDeletingDirectory(string directory)
		{
			return RaiseDirectoryEvent(DeletingDirectory, true, null, AbsoluteRemotePath(directory), false, null);
		}

		/// <summary>Raises DeletedDirectory.</summary>
		protected internal void OnDeletedDirectory(string directory, bool cancelled, Exception ex)
		{
			RaiseDirectoryEvent(DeletedDirectory, false, null, AbsoluteRemotePath(directory), cancelled, ex);
		}

		/// <summary>Raises DirectoryListing.</summary>
		protected internal void OnDirectoryListing(string directory)
		{
			if (areEventsEnabled && DirectoryListing != null)
				InvokeEventHandler(DirectoryListing, this, new FTPDirectoryListEventArgs(AbsoluteRemotePath(directory)));
		}

		/// <summary>Raises DirectoryListed.</summary>
		protected internal void OnDirectoryListed(string directory, FTPFile[] files, Exception ex)
		{
			if (areEventsEnabled && DirectoryListed != null)
				InvokeEventHandler(DirectoryListed, this, new FTPDirectoryListEventArgs(AbsoluteRemotePath(directory), files, ex));
		}

		private bool RaiseTransferEvent(FTPFileTransferEventHandler handler, bool before, string localPath,
			string remoteFile, long size, bool append, Exception ex)
		{
			return RaiseTransferEvent(handler, before, localPath, remoteFile, size, append, ex, false);
		}

		private bool RaiseTransferEvent(FTPFileTransferEventHandler handler, bool before, string localPath,
			string remoteFile, long size, bool append, Exception ex, bool cancelled)
		{
			if (!areEventsEnabled || handler == null)
				return true;
			FTPFileTransferEventArgs e = new FTPFileTransferEventArgs(before, localPath, remoteFile, remoteDir, size, DateTime.Now, append, cancelled, ex);
			InvokeEventHandler(handler, this, e);
			return !before || !e.Cancel;
		}

		private void RaiseTransferEvent(FTPFileTransferEventHandler handler, FTPFileTransferEventArgs e)
		{
			if (areEventsEnabled && handler != null)
				InvokeEventHandler(handler, this, e);
		}

		private bool RaiseCancelable(Delegate handler, FTPCancelableEventArgs e)
		{
			if (!areEventsEnabled || handler == null)
				return true;
			InvokeEventHandler(handler, this, e);
			return !e.Cancel;
		}

		private void InvokeIfEnabled(Delegate handler, EventArgs e)
		{
			if (areEventsEnabled && handler != null)
				InvokeEventHandler(handler, this, e);
		}

		private bool RaiseDirectoryEvent(FTPDirectoryEventHandler handler, bool before, string oldDir, string newDir,
			bool cancelled, Exception ex)
		{
			if (!areEventsEnabled || handler == null)
				return true;
			FTPDirectoryEventArgs e = new FTPDirectoryEventArgs(before, oldDir, newDir, cancelled, ex);
			InvokeEventHandler(handler, this, e);
			return !before || !e.Cancel;
		}

		/// <summary>Raises Uploading with the given arguments.</summary>
		protected internal void RaiseUploading(FTPFileTransferEventArgs e) { RaiseTransferEvent(Uploading, e); }
		/// <summary>Raises Uploaded with the given arguments.</summary>
		protected internal void RaiseUploaded(FTPFileTransferEventArgs e) { RaiseTransferEvent(Uploaded, e); }
		/// <summary>Raises Downloading with the given arguments.</summary>
		protected internal void RaiseDownloading(FTPFileTransferEventArgs e) { RaiseTransferEvent(Downloading, e); }
		/// <summary>Raises Downloaded with the given arguments.</summary>
		protected internal void RaiseDownloaded(FTPFileTransferEventArgs e) { RaiseTransferEvent(Downloaded, e); }
		/// <summary>Raises Deleting with the given arguments.</summary>
		protected internal void RaiseDeleting(FTPFileTransferEventArgs e) { RaiseTransferEvent(Deleting, e); }
		/// <summary>Raises Deleted with the given arguments.</summary>
		protected internal void RaiseDeleted(FTPFileTransferEventArgs e) { RaiseTransferEvent(Deleted, e); }
		/// <summary>Raises RenamingFile with the given arguments.</summary>
		protected internal void RaiseRenamingFile(FTPFileRenameEventArgs e) { InvokeIfEnabled(RenamingFile, e); }
		/// <summary>Raises RenamedFile with the given arguments.</summary>
		protected internal void RaiseRenamedFile(FTPFileRenameEventArgs e) { InvokeIfEnabled(RenamedFile, e); }
		/// <summary>Raises CreatingDirectory with the given arguments.</summary>
		protected internal void RaiseCreatingDirectory(FTPDirectoryEventArgs e) { InvokeIfEnabled(CreatingDirectory, e); }
		/// <summary>Raises CreatedDirectory with the given arguments.</summary>
		protected internal void RaiseCreatedDirectory(FTPDirectoryEventArgs e) { InvokeIfEnabled(CreatedDirectory, e); }
		/// <summary>Raises DeletingDirectory with the given arguments.</summary>
		protected internal void RaiseDeletingDirectory(FTPDirectoryEventArgs e) { InvokeIfEnabled(DeletingDirectory, e); }
		/// <summary>Raises DeletedDirectory with the given arguments.</summary>
		protected internal void RaiseDeletedDirectory(FTPDirectoryEventArgs e) { InvokeIfEnabled(DeletedDirectory, e); }
		/// <summary>Raises CommandSent with the given arguments.</summary>
		protected internal void RaiseCommandSent(FTPMessageEventArgs e) { InvokeIfEnabled(CommandSent, e); }
		/// <summary>Raises ReplyReceived with the given arguments.</summary>
		protected internal void RaiseReplyReceived(FTPMessageEventArgs e) { InvokeIfEnabled(ReplyReceived, e); }
		/// <summary>Raises BytesTransferred with the given arguments.</summary>
		protected internal void RaiseBytesTransferred(BytesTransferredEventArgs e) { InvokeIfEnabled(BytesTransferred, e); }

		/// <summary>Passes on a command sent by the client.</summary>
		protected internal virtual void ftpClient_CommandSent(object sender, FTPMessageEventArgs e)
		{
			RaiseCommandSent(e);
		}

		/// <summary>Passes on a reply received by the client.</summary>
		protected internal virtual void ftpClient_ReplyReceived(object sender, FTPMessageEventArgs e)
		{
			RaiseReplyReceived(e);
		}

		/// <summary>Passes on the progress of the client's transfer.</summary>
		protected internal void ftpClient_BytesTransferred(object sender, BytesTransferredEventArgs e)
		{
			RaiseBytesTransferred(e);
		}

		/// <summary>Runs an event handler, on the GUI thread if there is one.</summary>
		protected virtual void InvokeEventHandler(Delegate eventHandler, object sender, EventArgs e)
		{
			InvokeEventHandler(true, eventHandler, sender, e);
		}

		/// <summary>
		/// Runs an event handler, on the GUI thread if preferred and there is one. Messages,
		/// progress, listings and errors hand nothing back, so a worker holding the connection
		/// does not wait for the GUI thread, which may itself be waiting for the connection.
		/// For other events the worker waits, but lets go of the connection until the handler
		/// has run (no exchange with the server is under way when they are raised).
		/// </summary>
		protected virtual void InvokeEventHandler(bool preferGuiThread, Delegate eventHandler, object sender, EventArgs e)
		{
			bool notification = e is FTPMessageEventArgs || e is BytesTransferredEventArgs
				|| e is FTPDirectoryListEventArgs || e is FTPErrorEventArgs;
			Control gui = preferGuiThread && useGuiThread && !notification && Monitor.IsEntered(clientLock) ? GuiControl(parentControl) : null;
			if (gui == null || !gui.InvokeRequired)
			{
				InvokeEventHandler(preferGuiThread, notification, eventHandler, sender, e);
				return;
			}
			if (e is FTPEventArgs)
				((FTPEventArgs)e).IsGuiThread = true;
			bool done = false;
			gui.BeginInvoke(new MethodInvoker(delegate
			{
				try
				{
					InvokeEventHandler(preferGuiThread, false, eventHandler, sender, e);
				}
				finally
				{
					lock (clientLock)
					{
						done = true;
						Monitor.PulseAll(clientLock);
					}
				}
			}));
			while (!done)
				Monitor.Wait(clientLock);
		}

		/// <summary>
		/// Runs an event handler, on the GUI thread if preferred and there is one (without waiting
		/// if permitAsync). An exception thrown by a handler is logged, not passed on.
		/// </summary>
		protected virtual void InvokeEventHandler(bool preferGuiThread, bool permitAsync, Delegate eventHandler, object sender, EventArgs e)
		{
			try
			{
				InvokeDelegate(preferGuiThread, permitAsync, eventHandler, sender, e);
			}
			catch (Exception ex)
			{
				Exception inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
				log.Error("Exception in event handler " + eventHandler.Method.Name, inner);
			}
		}

		/// <summary>Runs a delegate, on the GUI thread if preferred and there is one.</summary>
		internal void InvokeDelegate(bool preferGuiThread, bool permitAsync, Delegate del, params object[] args)
		{
			Control gui = preferGuiThread && useGuiThread ? GuiControl(parentControl) : null;
			if (gui != null && gui.InvokeRequired)
			{
				foreach (object arg in args)
					if (arg is FTPEventArgs)
						((FTPEventArgs)arg).IsGuiThread = true;
				if (permitAsync)
					gui.BeginInvoke(del, args);
				else
					gui.Invoke(del, args);
			}
			else
			{
				del.DynamicInvoke(args);
			}
		}

		private static Control GuiControl(Control parentControl)
		{
			try
			{
				if (parentControl != null && parentControl.IsHandleCreated && !parentControl.IsDisposed)
					return parentControl;
				FormCollection forms = Application.OpenForms;
				if (forms.Count > 0 && forms[0].IsHandleCreated && !forms[0].IsDisposed)
					return forms[0];
			}
			catch (Exception)
			{
				// No Windows Forms here: handlers run on the calling thread.
			}
			return null;
		}

		#endregion

		/// <summary>The URL without the password.</summary>
		public override string ToString()
		{
			return GetURL(false, true, false);
		}
	}
}
