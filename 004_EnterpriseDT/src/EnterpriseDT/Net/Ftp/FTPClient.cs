using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using EnterpriseDT.Util;
using EnterpriseDT.Util.Debug;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// An FTP client (RFC 959 with the common extensions: SIZE, MDTM, MFMT, REST, FEAT, EPSV and
	/// EPRT). It sends one command at a time on its control connection and opens a data
	/// connection for each transfer and listing.
	/// </summary>
	public class FTPClient : IFileTransferClient
	{
		/// <summary>Standard FTP port.</summary>
		public const int CONTROL_PORT = 21;

		private Logger log = Logger.GetLogger("FTPClient");

		#region Fields used by the extended clients

		/// <summary>The control connection (null while not connected).</summary>
		protected internal FtpControlConnection control;
		/// <summary>The data connection of the current transfer.</summary>
		protected internal FTPDataSocket data;
		/// <summary>The server.</summary>
		protected internal string remoteHost;
		/// <summary>The server's port.</summary>
		protected internal int controlPort = CONTROL_PORT;
		/// <summary>Socket timeout in milliseconds.</summary>
		protected internal int timeout = 120000;
		/// <summary>The last reply with an expected code.</summary>
		protected internal FTPReply lastValidReply;
		/// <summary>Tag of the log lines of this client.</summary>
		protected internal ILogTag logTag = new LogTag("FTPClient");
		/// <summary>Throttles transfers (null for no limit).</summary>
		protected internal BandwidthThrottler throttler;
		/// <summary>
		/// Held by the connection that drives this client during each operation, so a keep-alive
		/// test does not cut into it.
		/// </summary>
		internal readonly object syncRoot = new object();

		#endregion

		private Encoding controlEncoding;
		private Encoding dataEncoding;
		private FTPConnectMode connectMode = FTPConnectMode.PASV;
		private FTPTransferType transferType = FTPTransferType.ASCII;
		private int serverWakeupInterval;
		private bool showHiddenFiles;
		private bool strictReturnCodes;
		private bool autoPassiveIPSubstitution = true;
		private bool synchronizePassiveConnections;
		private PortRange activePortRange = new PortRange();
		private IPAddress activeIPAddress;
		private FTPFileFactory fileFactory;
		private CultureInfo parsingCulture = CultureInfo.InvariantCulture;
		private TimeSpan timeDifference = TimeSpan.Zero;
		private int transferBufferSize = 65535;
		private long monitorInterval = 4096;
		private bool transferNotifyListings;
		private bool deleteOnFailure = true;
		private bool closeStreamsAfterTransfer = true;
		private string[] welcomeMessage;
		private long lastBytesTransferred;
		private string lastFileTransferred;
		private bool resume;
		private long resumeMarker;
		private volatile bool cancelTransfer;
		private DateTime lastWakeup;
		private int pendingWakeups;
		private TransferCompleteStrings transferCompleteStrings = new TransferCompleteStrings();

		#region Events

		/// <summary>Raised when a command has been sent.</summary>
		public event FTPMessageHandler CommandSent;
		/// <summary>Raised when a reply has been read.</summary>
		public event FTPMessageHandler ReplyReceived;
		/// <summary>Raised as data moves.</summary>
		public event BytesTransferredHandler BytesTransferred;
		/// <summary>Raised when a transfer starts.</summary>
		public event TransferHandler TransferStartedEx;
		/// <summary>Raised when a transfer ends.</summary>
		public event TransferHandler TransferCompleteEx;

		#endregion

		/// <summary>A client with no server set.</summary>
		public FTPClient()
		{
		}

		#region Properties

		/// <summary>Host name or address of the server.</summary>
		public virtual string RemoteHost
		{
			get { return remoteHost; }
			set
			{
				CheckConnection(false);
				remoteHost = value;
			}
		}

		/// <summary>Port of the server (21 unless set).</summary>
		public int ControlPort
		{
			get { return controlPort; }
			set
			{
				CheckConnection(false);
				controlPort = value;
			}
		}

		/// <summary>Socket timeout in milliseconds (0 for none).</summary>
		public int Timeout
		{
			get { return timeout; }
			set
			{
				timeout = value;
				if (control != null)
					control.Timeout = value;
			}
		}

		/// <summary>Encoding of commands, replies and file names (UTF-8 if null).</summary>
		public Encoding ControlEncoding
		{
			get { return controlEncoding; }
			set
			{
				controlEncoding = value;
				if (control != null)
					control.Encoding = value;
			}
		}

		/// <summary>Encoding of ASCII transfers (bytes are kept as they are if null).</summary>
		public Encoding DataEncoding
		{
			get { return dataEncoding; }
			set { dataEncoding = value; }
		}

		/// <summary>Passive (the default) or active data connections.</summary>
		public FTPConnectMode ConnectMode
		{
			get { return connectMode; }
			set { connectMode = value; }
		}

		/// <summary>ASCII or binary; set on the server at once while connected.</summary>
		public virtual FTPTransferType TransferType
		{
			get { return transferType; }
			set
			{
				if (IsConnected && value != transferType)
				{
					string type = value == FTPTransferType.ASCII ? "A" : "I";
					lastValidReply = control.ValidateReply(control.SendCommand("TYPE " + type), "200");
				}
				transferType = value;
			}
		}

		/// <summary>True while connected.</summary>
		public bool IsConnected
		{
			get { return control != null && control.IsOpen; }
		}

		/// <summary>
		/// Seconds between NOOP commands sent during long transfers (0 for none).
		/// </summary>
		public int ServerWakeupInterval
		{
			get { return serverWakeupInterval; }
			set { serverWakeupInterval = value; }
		}

		/// <summary>Whether listings include hidden files (LIST -a).</summary>
		public bool ShowHiddenFiles
		{
			get { return showHiddenFiles; }
			set { showHiddenFiles = value; }
		}

		/// <summary>Whether reply codes must match exactly, not only by their first digit.</summary>
		public bool StrictReturnCodes
		{
			get { return strictReturnCodes; }
			set
			{
				strictReturnCodes = value;
				if (control != null)
					control.strictReturnCodes = value;
			}
		}

		/// <summary>Whether the address of a PASV reply is replaced by the server's address.</summary>
		public bool AutoPassiveIPSubstitution
		{
			get { return autoPassiveIPSubstitution; }
			set
			{
				autoPassiveIPSubstitution = value;
				if (control != null)
					control.autoPassiveIPSubstitution = value;
			}
		}

		/// <summary>Whether passive data connections of all clients are made one at a time.</summary>
		public bool SynchronizePassiveConnections
		{
			get { return synchronizePassiveConnections; }
			set
			{
				synchronizePassiveConnections = value;
				if (control != null)
					control.synchronizePassiveConnections = value;
			}
		}

		/// <summary>Local ports for active-mode data connections.</summary>
		public PortRange ActivePortRange
		{
			get { return activePortRange; }
			set
			{
				activePortRange = value != null ? value : new PortRange();
				if (control != null)
					control.activePortRange = activePortRange;
			}
		}

		/// <summary>Address sent in PORT commands (the control connection's local address if null).</summary>
		public IPAddress ActiveIPAddress
		{
			get { return activeIPAddress; }
			set
			{
				activeIPAddress = value;
				if (control != null)
					control.activeIPAddress = value;
			}
		}

		/// <summary>Parses listings (chosen from the SYST reply if not set).</summary>
		public FTPFileFactory FTPFileFactory
		{
			get { return fileFactory; }
			set { fileFactory = value; }
		}

		/// <summary>Culture of month names and times in listings.</summary>
		public CultureInfo ParsingCulture
		{
			get { return parsingCulture; }
			set
			{
				parsingCulture = value;
				if (fileFactory != null)
					fileFactory.ParsingCulture = value;
			}
		}

		/// <summary>Added to the times the server reports.</summary>
		public TimeSpan TimeDifference
		{
			get { return timeDifference; }
			set { timeDifference = value; }
		}

		/// <summary>True if listing times include seconds.</summary>
		public bool TimeIncludesSeconds
		{
			get { return fileFactory != null && fileFactory.TimeIncludesSeconds; }
		}

		/// <summary>Size of the transfer buffers.</summary>
		public int TransferBufferSize
		{
			get { return transferBufferSize; }
			set
			{
				if (value <= 0)
					throw new ArgumentOutOfRangeException("TransferBufferSize");
				transferBufferSize = value;
			}
		}

		/// <summary>Bytes between BytesTransferred events.</summary>
		public long TransferNotifyInterval
		{
			get { return monitorInterval; }
			set { monitorInterval = value; }
		}

		/// <summary>Whether listings raise BytesTransferred.</summary>
		public bool TransferNotifyListings
		{
			get { return transferNotifyListings; }
			set { transferNotifyListings = value; }
		}

		/// <summary>Whether a failed download deletes the partial local file.</summary>
		public bool DeleteOnFailure
		{
			get { return deleteOnFailure; }
			set { deleteOnFailure = value; }
		}

		/// <summary>Whether stream transfers close the stream when done.</summary>
		public bool CloseStreamsAfterTransfer
		{
			get { return closeStreamsAfterTransfer; }
			set { closeStreamsAfterTransfer = value; }
		}

		/// <summary>Lines of the server's welcome message.</summary>
		public string[] WelcomeMessage
		{
			get { return welcomeMessage; }
		}

		/// <summary>The last reply with an expected code.</summary>
		public FTPReply LastValidReply
		{
			get { return lastValidReply; }
		}

		/// <summary>Bytes moved by the last transfer.</summary>
		public long LastBytesTransferred
		{
			get { return lastBytesTransferred; }
		}

		/// <summary>Remote name of the last file transferred.</summary>
		public string LastFileTransferred
		{
			get { return lastFileTransferred; }
		}

		/// <summary>True if the next transfer resumes.</summary>
		public bool IsResuming
		{
			get { return resume; }
		}

		/// <summary>Tag of the log lines of this client.</summary>
		public ILogTag LogTag
		{
			get { return logTag; }
			set { logTag = value; }
		}

		/// <summary>Local end of the control connection (null while not connected).</summary>
		public IPEndPoint LocalEndPoint
		{
			get { return control == null ? null : control.LocalEndPoint; }
		}

		#endregion

		#region Connecting and logging in

		/// <summary>Connects to the server and reads its welcome message.</summary>
		public virtual void Connect()
		{
			CheckConnection(false);
			if (remoteHost == null)
				throw new FTPException("RemoteHost not set.");
			if (controlPort < 0)
				controlPort = CONTROL_PORT;
			control = new FtpControlConnection(null, null, remoteHost, controlPort, timeout, controlEncoding, logTag);
			InitializeNewFTPConnection();
		}

		/// <summary>
		/// Opens the control connection just set in <see cref="control"/> and reads the welcome
		/// message.
		/// </summary>
		protected void InitializeNewFTPConnection()
		{
			control.CommandSent += new FTPMessageHandler(OnCommandSent);
			control.ReplyReceived += new FTPMessageHandler(OnReplyReceived);
			control.strictReturnCodes = strictReturnCodes;
			control.autoPassiveIPSubstitution = autoPassiveIPSubstitution;
			control.synchronizePassiveConnections = synchronizePassiveConnections;
			control.activePortRange = activePortRange;
			control.activeIPAddress = activeIPAddress;
			try
			{
				control.Open();
				FTPReply reply = control.ReadReply();
				if (reply.ReplyCode == "120")
					reply = control.ReadReply();
				lastValidReply = control.ValidateReply(reply, "220");
				ArrayList lines = new ArrayList();
				lines.Add(reply.ReplyText);
				if (reply.ReplyData != null)
					lines.AddRange(reply.ReplyData);
				welcomeMessage = (string[])lines.ToArray(typeof(string));
				transferType = FTPTransferType.ASCII;
				fileFactory = null;
			}
			catch
			{
				QuitImmediately();
				throw;
			}
		}

		/// <summary>
		/// Throws unless the client is connected (shouldBeConnected) or not connected.
		/// </summary>
		protected void CheckConnection(bool shouldBeConnected)
		{
			if (shouldBeConnected && !IsConnected)
				throw new FTPException("The FTP client has not yet connected to the server.  The requested action cannot be performed until after a connection has been established.");
			if (!shouldBeConnected && IsConnected)
				throw new FTPException("The FTP client has already been connected to the server.  The requested action must be performed before a connection is established.");
		}

		/// <summary>Logs in with USER and PASS.</summary>
		public void Login(string user, string password)
		{
			if (User(user))
				Password(password);
		}

		/// <summary>Sends USER; returns true if the server wants a password.</summary>
		public bool User(string user)
		{
			CheckConnection(true);
			FTPReply reply = control.SendCommand("USER " + user);
			lastValidReply = control.ValidateReply(reply, "230", "331");
			return reply.ReplyCode == "331";
		}

		/// <summary>Sends PASS.</summary>
		public void Password(string password)
		{
			CheckConnection(true);
			FTPReply reply = control.SendCommand("PASS " + password);
			lastValidReply = control.ValidateReply(reply, "230", "202", "332");
		}

		/// <summary>Sends ACCT.</summary>
		public void Account(string accountInfo)
		{
			CheckConnection(true);
			FTPReply reply = control.SendCommand("ACCT " + accountInfo);
			lastValidReply = control.ValidateReply(reply, "230", "202");
		}

		/// <summary>Logs out (QUIT) and closes the connection.</summary>
		public virtual void Quit()
		{
			CheckConnection(true);
			try
			{
				FTPReply reply = control.SendCommand("QUIT");
				lastValidReply = control.ValidateReply(reply, "221", "226");
			}
			finally
			{
				QuitImmediately();
			}
		}

		/// <summary>Closes the connection without QUIT.</summary>
		public virtual void QuitImmediately()
		{
			cancelTransfer = true;
			CloseDataSocket();
			if (control != null)
			{
				try
				{
					control.Close();
				}
				catch (Exception ex)
				{
					log.Debug("Closing control connection: " + ex.Message);
				}
				control = null;
			}
		}

		/// <summary>
		/// Sends NOOP; returns false (without throwing) if the server does not answer. While
		/// another thread runs an operation on the client the connection is in use, and true is
		/// returned without a test.
		/// </summary>
		public bool TestConnection()
		{
			if (!IsConnected)
				return false;
			if (!System.Threading.Monitor.TryEnter(syncRoot))
				return true;
			try
			{
				lastValidReply = control.ValidateReply(control.SendCommand("NOOP"), "200", "250");
				return true;
			}
			catch (Exception ex)
			{
				log.Warn("Connection test failed: " + ex.Message);
				return false;
			}
			finally
			{
				System.Threading.Monitor.Exit(syncRoot);
			}
		}

		#endregion

		#region Commands

		/// <summary>Sends a command and returns the reply, whatever its code.</summary>
		public FTPReply SendCommand(string command)
		{
			CheckConnection(true);
			return control.SendCommand(command);
		}

		/// <summary>
		/// Returns the reply if its code is one of the expected codes, else throws an FTPException
		/// made from it.
		/// </summary>
		public FTPReply ValidateReply(FTPReply reply, params string[] expectedReplyCodes)
		{
			lastValidReply = control.ValidateReply(reply, expectedReplyCodes);
			return lastValidReply;
		}

		/// <summary>Reads the reply that ends a transfer and checks it.</summary>
		public void ValidateTransfer()
		{
			CheckConnection(true);
			FTPReply reply = control.ReadReply();
			for (; pendingWakeups > 0 && reply.ReplyCode == "200"; pendingWakeups--)
				reply = control.ReadReply();
			for (; pendingWakeups > 0; pendingWakeups--)
				control.ReadReply();
			string code = reply.ReplyCode;
			if ((code == "426" || code == "450") && transferCompleteStrings.Matches(reply.ReplyText))
			{
				// Some servers report a transfer as aborted while saying it is complete.
				lastValidReply = reply;
				return;
			}
			lastValidReply = control.ValidateReply(reply, "225", "226", "250");
		}

		/// <summary>
		/// The six comma-separated numbers of a PASV reply ("h1,h2,h3,h4,p1,p2"), or null.
		/// </summary>
		public string ParsePassiveModeReply(string replyText)
		{
			return FtpControlConnection.ParsePassiveModeReply(replyText);
		}

		/// <summary>
		/// Sends a command and checks its reply against the valid codes (any code if none are
		/// given); returns the reply text.
		/// </summary>
		public string Quote(string command, string[] validCodes)
		{
			CheckConnection(true);
			FTPReply reply = control.SendCommand(command);
			if (validCodes != null && validCodes.Length > 0)
				lastValidReply = control.ValidateReply(reply, validCodes);
			else
				lastValidReply = reply;
			return reply.ReplyText;
		}

		/// <summary>Sends SITE; returns true if the server accepted the command (200), false if not implemented (202).</summary>
		public bool Site(string command)
		{
			CheckConnection(true);
			FTPReply reply = control.SendCommand("SITE " + command);
			lastValidReply = control.ValidateReply(reply, "200", "202", "250");
			return reply.ReplyCode != "202";
		}

		/// <summary>The features listed by FEAT.</summary>
		public string[] Features()
		{
			CheckConnection(true);
			FTPReply reply = control.SendCommand("FEAT");
			lastValidReply = control.ValidateReply(reply, "211", "500", "502");
			if (reply.ReplyCode != "211" || reply.ReplyData == null)
				return new string[0];
			ArrayList features = new ArrayList();
			for (int i = 0; i < reply.ReplyData.Length; i++)
			{
				string line = reply.ReplyData[i].Trim();
				if (i == reply.ReplyData.Length - 1 && !reply.ReplyData[i].StartsWith(" "))
					continue;
				if (line.Length > 0)
					features.Add(line);
			}
			return (string[])features.ToArray(typeof(string));
		}

		/// <summary>The system type from SYST.</summary>
		public string GetSystem()
		{
			CheckConnection(true);
			FTPReply reply = control.SendCommand("SYST");
			lastValidReply = control.ValidateReply(reply, "200", "213", "215", "250");
			return reply.ReplyText;
		}

		/// <summary>The server's help for a command (HELP).</summary>
		public string Help(string command)
		{
			CheckConnection(true);
			FTPReply reply = control.SendCommand(command == null || command.Length == 0 ? "HELP" : "HELP " + command);
			lastValidReply = control.ValidateReply(reply, "211", "214");
			StringBuilder sb = new StringBuilder(reply.ReplyText);
			if (reply.ReplyData != null)
				foreach (string line in reply.ReplyData)
					sb.Append("\n").Append(line);
			return sb.ToString();
		}

		#endregion

		#region Directories

		/// <summary>The working directory (PWD).</summary>
		public string Pwd()
		{
			CheckConnection(true);
			FTPReply reply = control.SendCommand("PWD");
			lastValidReply = control.ValidateReply(reply, "257");
			string text = reply.ReplyText;
			int start = text.IndexOf('"');
			if (start < 0)
				return text.Trim();
			// A quote inside the name is doubled.
			StringBuilder dir = new StringBuilder();
			for (int i = start + 1; i < text.Length; i++)
			{
				if (text[i] == '"')
				{
					if (i + 1 < text.Length && text[i + 1] == '"')
					{
						dir.Append('"');
						i++;
					}
					else
						break;
				}
				else
					dir.Append(text[i]);
			}
			return dir.ToString();
		}

		/// <summary>Changes the working directory (CWD).</summary>
		public void ChDir(string dir)
		{
			CheckConnection(true);
			FTPReply reply = control.SendCommand("CWD " + dir);
			lastValidReply = control.ValidateReply(reply, "200", "250");
		}

		/// <summary>Changes to the parent directory (CDUP).</summary>
		public void CdUp()
		{
			CheckConnection(true);
			FTPReply reply = control.SendCommand("CDUP");
			lastValidReply = control.ValidateReply(reply, "200", "250");
		}

		/// <summary>Creates a directory (MKD).</summary>
		public void MkDir(string dir)
		{
			CheckConnection(true);
			FTPReply reply = control.SendCommand("MKD " + dir);
			lastValidReply = control.ValidateReply(reply, "200", "250", "257");
		}

		/// <summary>Removes a directory (RMD).</summary>
		public void RmDir(string dir)
		{
			CheckConnection(true);
			FTPReply reply = control.SendCommand("RMD " + dir);
			lastValidReply = control.ValidateReply(reply, "200", "250", "257");
		}

		/// <summary>Names in the working directory.</summary>
		public string[] Dir()
		{
			return Dir(null, false);
		}

		/// <summary>Names in a directory.</summary>
		public string[] Dir(string dirname)
		{
			return Dir(dirname, false);
		}

		/// <summary>Names (NLST) or full listing lines (LIST) of a directory.</summary>
		public virtual string[] Dir(string dirname, bool full)
		{
			CheckConnection(true);
			string command = full ? (showHiddenFiles ? "LIST -a" : "LIST") : "NLST";
			if (dirname != null && dirname.Length > 0)
				command += " " + dirname;
			return ReadListing(command, dirname);
		}

		/// <summary>Entries of the working directory.</summary>
		public FTPFile[] DirDetails()
		{
			return DirDetails(null);
		}

		/// <summary>Entries of a directory (LIST, parsed).</summary>
		public virtual FTPFile[] DirDetails(string dirname)
		{
			return DirDetails(dirname, (FTPFileCallback)null);
		}

		/// <summary>Entries of a directory, each also handed to the callback.</summary>
		public virtual FTPFile[] DirDetails(string dirname, FTPFileCallback dirListCallback)
		{
			string[] lines = Dir(dirname, true);
			if (fileFactory == null)
			{
				string system = null;
				try
				{
					system = GetSystem();
				}
				catch (FTPException ex)
				{
					log.Debug("SYST failed (" + ex.Message + "); detecting the listing format");
				}
				fileFactory = new FTPFileFactory(system);
				fileFactory.ParsingCulture = parsingCulture;
			}
			FTPFile[] files = fileFactory.Parse(lines);
			foreach (FTPFile file in files)
			{
				if (timeDifference != TimeSpan.Zero && file.LastModified != DateTime.MinValue)
					file.LastModified = file.LastModified + timeDifference;
				if (dirListCallback != null)
					dirListCallback(file);
			}
			return files;
		}

		private string[] ReadListing(string command, string dirname)
		{
			cancelTransfer = false;
			lastBytesTransferred = 0;
			ArrayList lines = new ArrayList();
			try
			{
				OpenDataSocket();
				FTPReply reply = control.SendCommand(command);
				if (reply.ReplyCode == "450" || reply.ReplyCode == "550" && command.StartsWith("NLST"))
				{
					// No files: some servers answer NLST of an empty directory like this.
					lastValidReply = reply;
					return new string[0];
				}
				lastValidReply = control.ValidateReply(reply, "125", "150");
				Encoding encoding = controlEncoding != null ? controlEncoding : new UTF8Encoding(false);
				long sinceUpdate = 0;
				using (StreamReader reader = new StreamReader(GetInputStream(), encoding))
				{
					string line;
					while ((line = reader.ReadLine()) != null)
					{
						lines.Add(line);
						lastBytesTransferred += line.Length + 2;
						sinceUpdate += line.Length + 2;
						if (transferNotifyListings && sinceUpdate >= monitorInterval)
						{
							OnBytesTransferred(new BytesTransferredEventArgs(dirname, lastBytesTransferred, 0));
							sinceUpdate = 0;
						}
					}
				}
				CloseDataSocket();
				ValidateTransfer();
				if (transferNotifyListings)
					OnBytesTransferred(new BytesTransferredEventArgs(dirname, lastBytesTransferred, 0));
			}
			finally
			{
				CloseDataSocket();
			}
			return (string[])lines.ToArray(typeof(string));
		}

		#endregion

		#region Files

		/// <summary>Deletes a file (DELE).</summary>
		public void Delete(string remoteFile)
		{
			CheckConnection(true);
			FTPReply reply = control.SendCommand("DELE " + remoteFile);
			lastValidReply = control.ValidateReply(reply, "200", "250");
		}

		/// <summary>Renames a file (RNFR, RNTO).</summary>
		public void Rename(string from, string to)
		{
			CheckConnection(true);
			FTPReply reply = control.SendCommand("RNFR " + from);
			lastValidReply = control.ValidateReply(reply, "350");
			reply = control.SendCommand("RNTO " + to);
			lastValidReply = control.ValidateReply(reply, "250");
		}

		/// <summary>Size of a file (SIZE).</summary>
		public long Size(string remoteFile)
		{
			CheckConnection(true);
			FTPReply reply = control.SendCommand("SIZE " + remoteFile);
			lastValidReply = control.ValidateReply(reply, "213");
			string text = reply.ReplyText.Trim();
			int space = text.IndexOf(' ');
			if (space > 0)
				text = text.Substring(0, space);
			long size;
			if (!long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out size))
				throw new MalformedReplyException("Failed to parse SIZE reply: " + reply.ReplyText);
			return size;
		}

		/// <summary>Modification time of a file (MDTM), in local time.</summary>
		public DateTime ModTime(string remoteFile)
		{
			CheckConnection(true);
			FTPReply reply = control.SendCommand("MDTM " + remoteFile);
			lastValidReply = control.ValidateReply(reply, "213");
			string text = reply.ReplyText.Trim();
			string[] formats = { "yyyyMMddHHmmss", "yyyyMMddHHmmss.f", "yyyyMMddHHmmss.ff", "yyyyMMddHHmmss.fff" };
			DateTime time;
			if (!DateTime.TryParseExact(text, formats, CultureInfo.InvariantCulture,
				DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out time))
				throw new MalformedReplyException("Failed to parse MDTM reply: " + reply.ReplyText);
			return time.ToLocalTime() + timeDifference;
		}

		/// <summary>Sets the modification time of a file (MFMT).</summary>
		public void SetModTime(string remoteFile, DateTime modTime)
		{
			CheckConnection(true);
			string time = (modTime - timeDifference).ToUniversalTime().ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
			FTPReply reply = control.SendCommand("MFMT " + time + " " + remoteFile);
			lastValidReply = control.ValidateReply(reply, "213", "253");
		}

		/// <summary>True if the file exists (SIZE, or NLST if the server has no SIZE).</summary>
		public bool Exists(string remoteFile)
		{
			CheckConnection(true);
			FTPReply reply = control.SendCommand("SIZE " + remoteFile);
			if (reply.ReplyCode == "213")
				return true;
			if (reply.ReplyCode == "550")
				return false;
			string[] names = Dir(remoteFile, false);
			return names.Length > 0;
		}

		#endregion

		#region Transfers

		/// <summary>Makes the next transfer resume where the destination ends.</summary>
		public void Resume()
		{
			if (transferType == FTPTransferType.ASCII)
				throw new FTPException("Resume only supported for BINARY transfers");
			resume = true;
			resumeMarker = 0;
		}

		/// <summary>Makes the next download start at the offset.</summary>
		public void ResumeDownload(long offset)
		{
			Resume();
			resumeMarker = offset;
		}

		/// <summary>Cancels a pending resume.</summary>
		public void CancelResume()
		{
			resume = false;
			resumeMarker = 0;
		}

		/// <summary>Stops the current transfer; it ends with an FTPTransferCancelledException.</summary>
		public virtual void CancelTransfer()
		{
			cancelTransfer = true;
		}

		/// <summary>Uploads a local file.</summary>
		public void Put(string localPath, string remoteFile)
		{
			Put(localPath, remoteFile, false);
		}

		/// <summary>Uploads a local file, or appends it to the remote file.</summary>
		public virtual void Put(string localPath, string remoteFile, bool append)
		{
			using (FileStream input = new FileStream(localPath, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				TransferEventArgs args = new TransferEventArgs(localPath, remoteFile, TransferDirection.UPLOAD, transferType);
				OnTransferStarted(args);
				Upload(input, remoteFile, append, true);
				OnTransferComplete(args);
			}
		}

		/// <summary>Uploads a stream.</summary>
		public long Put(Stream srcStream, string remoteFile)
		{
			return Put(srcStream, remoteFile, false);
		}

		/// <summary>Uploads a stream, or appends it to the remote file.</summary>
		public virtual long Put(Stream srcStream, string remoteFile, bool append)
		{
			TransferEventArgs args = new TransferEventArgs(srcStream, remoteFile, TransferDirection.UPLOAD, transferType);
			OnTransferStarted(args);
			try
			{
				Upload(srcStream, remoteFile, append, false);
			}
			finally
			{
				if (closeStreamsAfterTransfer)
					srcStream.Close();
			}
			OnTransferComplete(args);
			return lastBytesTransferred;
		}

		/// <summary>Uploads bytes.</summary>
		public void Put(byte[] bytes, string remoteFile)
		{
			Put(bytes, remoteFile, false);
		}

		/// <summary>Uploads bytes, or appends them to the remote file.</summary>
		public virtual void Put(byte[] bytes, string remoteFile, bool append)
		{
			MemoryStream input = new MemoryStream(bytes, false);
			TransferEventArgs args = new TransferEventArgs(input, remoteFile, TransferDirection.UPLOAD, transferType);
			OnTransferStarted(args);
			Upload(input, remoteFile, append, false);
			OnTransferComplete(args);
		}

		private void Upload(Stream input, string remoteFile, bool append, bool seekable)
		{
			CheckConnection(true);
			cancelTransfer = false;
			lastBytesTransferred = 0;
			lastFileTransferred = remoteFile;
			long offset = 0;
			bool resuming = resume;
			resume = false;
			try
			{
				if (resuming)
				{
					offset = resumeMarker > 0 ? resumeMarker : RemoteSizeOrZero(remoteFile);
					if (offset > 0 && input.CanSeek)
						input.Seek(offset, SeekOrigin.Begin);
				}
				OpenDataSocket();
				string command = append ? "APPE " : "STOR ";
				if (resuming && offset > 0)
				{
					lastValidReply = control.ValidateReply(control.SendCommand("REST " + offset), "350");
				}
				FTPReply reply = control.SendCommand(command + remoteFile);
				lastValidReply = control.ValidateReply(reply, "125", "150", "151", "350");
				if (throttler != null)
					throttler.Reset();
				Stream output = GetOutputStream();
				try
				{
					if (transferType == FTPTransferType.ASCII)
						CopyAsciiUpload(input, output, remoteFile, offset);
					else
						CopyBinary(input, output, remoteFile, offset);
				}
				finally
				{
					try
					{
						output.Close();
					}
					catch (Exception ex)
					{
						log.Debug("Closing data stream: " + ex.Message);
					}
					CloseDataSocket();
				}
				if (cancelTransfer)
					ThrowCancelled();
				ValidateTransfer();
				OnBytesTransferred(new BytesTransferredEventArgs(remoteFile, lastBytesTransferred, offset));
			}
			finally
			{
				CloseDataSocket();
			}
		}

		private long RemoteSizeOrZero(string remoteFile)
		{
			try
			{
				return Size(remoteFile);
			}
			catch (FTPException)
			{
				return 0;
			}
		}

		/// <summary>Downloads a remote file into a local file.</summary>
		public virtual void Get(string localPath, string remoteFile)
		{
			bool resuming = resume;
			long offset = 0;
			if (resuming)
			{
				FileInfo info = new FileInfo(localPath);
				offset = resumeMarker > 0 ? resumeMarker : (info.Exists ? info.Length : 0);
				resumeMarker = offset;
			}
			bool existed = File.Exists(localPath);
			FileStream output = new FileStream(localPath, resuming ? FileMode.OpenOrCreate : FileMode.Create, FileAccess.Write, FileShare.None);
			TransferEventArgs args = new TransferEventArgs(localPath, remoteFile, TransferDirection.DOWNLOAD, transferType);
			bool ok = false;
			try
			{
				if (resuming)
				{
					output.SetLength(offset);
					output.Seek(offset, SeekOrigin.Begin);
				}
				OnTransferStarted(args);
				Download(output, remoteFile);
				ok = true;
			}
			finally
			{
				output.Close();
				if (!ok && deleteOnFailure && !resuming)
				{
					try
					{
						File.Delete(localPath);
					}
					catch (Exception ex)
					{
						log.Warn("Could not delete " + localPath + ": " + ex.Message);
					}
				}
			}
			OnTransferComplete(args);
		}

		/// <summary>Downloads a remote file into a stream.</summary>
		public virtual void Get(Stream destStream, string remoteFile)
		{
			TransferEventArgs args = new TransferEventArgs(destStream, remoteFile, TransferDirection.DOWNLOAD, transferType);
			OnTransferStarted(args);
			try
			{
				Download(destStream, remoteFile);
			}
			finally
			{
				if (closeStreamsAfterTransfer)
					destStream.Close();
			}
			OnTransferComplete(args);
		}

		/// <summary>Downloads a remote file into memory.</summary>
		public virtual byte[] Get(string remoteFile)
		{
			MemoryStream output = new MemoryStream();
			TransferEventArgs args = new TransferEventArgs(output, remoteFile, TransferDirection.DOWNLOAD, transferType);
			OnTransferStarted(args);
			Download(output, remoteFile);
			OnTransferComplete(args);
			return output.ToArray();
		}

		private void Download(Stream output, string remoteFile)
		{
			CheckConnection(true);
			cancelTransfer = false;
			lastBytesTransferred = 0;
			lastFileTransferred = remoteFile;
			bool resuming = resume;
			long offset = resuming ? resumeMarker : 0;
			resume = false;
			resumeMarker = 0;
			try
			{
				OpenDataSocket();
				if (resuming && offset > 0)
					lastValidReply = control.ValidateReply(control.SendCommand("REST " + offset), "350");
				FTPReply reply = control.SendCommand("RETR " + remoteFile);
				lastValidReply = control.ValidateReply(reply, "125", "150");
				if (throttler != null)
					throttler.Reset();
				Stream input = GetInputStream();
				try
				{
					if (transferType == FTPTransferType.ASCII)
						CopyAsciiDownload(input, output, remoteFile, offset);
					else
						CopyBinary(input, output, remoteFile, offset);
				}
				finally
				{
					try
					{
						input.Close();
					}
					catch (Exception ex)
					{
						log.Debug("Closing data stream: " + ex.Message);
					}
					CloseDataSocket();
				}
				if (cancelTransfer)
					ThrowCancelled();
				ValidateTransfer();
				output.Flush();
				OnBytesTransferred(new BytesTransferredEventArgs(remoteFile, lastBytesTransferred, offset));
			}
			finally
			{
				CloseDataSocket();
			}
		}

		private void ThrowCancelled()
		{
			// The server answers the aborted transfer (426 or 226); the reply is read so the
			// control connection stays in step.
			try
			{
				lastValidReply = control.ReadReply();
			}
			catch (Exception ex)
			{
				log.Debug("Reading reply of cancelled transfer: " + ex.Message);
			}
			throw new FTPTransferCancelledException("Transfer cancelled.");
		}

		private void CopyBinary(Stream input, Stream output, string remoteFile, long offset)
		{
			byte[] buffer = new byte[transferBufferSize];
			long sinceUpdate = 0;
			int count;
			while (!cancelTransfer && (count = input.Read(buffer, 0, buffer.Length)) > 0)
			{
				output.Write(buffer, 0, count);
				Progress(remoteFile, offset, count, ref sinceUpdate);
			}
			output.Flush();
		}

		/// <summary>Local line ends (LF or CRLF) become CRLF.</summary>
		private void CopyAsciiUpload(Stream input, Stream output, string remoteFile, long offset)
		{
			byte[] buffer = new byte[transferBufferSize];
			MemoryStream converted = new MemoryStream(transferBufferSize * 2);
			long sinceUpdate = 0;
			bool lastWasCR = false;
			int count;
			while (!cancelTransfer && (count = input.Read(buffer, 0, buffer.Length)) > 0)
			{
				converted.SetLength(0);
				for (int i = 0; i < count; i++)
				{
					byte b = buffer[i];
					if (b == '\n' && !lastWasCR)
						converted.WriteByte((byte)'\r');
					converted.WriteByte(b);
					lastWasCR = b == '\r';
				}
				output.Write(converted.GetBuffer(), 0, (int)converted.Length);
				Progress(remoteFile, offset, count, ref sinceUpdate);
			}
			output.Flush();
		}

		/// <summary>CRLF becomes the local line end.</summary>
		private void CopyAsciiDownload(Stream input, Stream output, string remoteFile, long offset)
		{
			byte[] buffer = new byte[transferBufferSize];
			MemoryStream converted = new MemoryStream(transferBufferSize * 2);
			byte[] newLine = Encoding.ASCII.GetBytes(Environment.NewLine);
			long sinceUpdate = 0;
			bool pendingCR = false;
			int count;
			while (!cancelTransfer && (count = input.Read(buffer, 0, buffer.Length)) > 0)
			{
				converted.SetLength(0);
				for (int i = 0; i < count; i++)
				{
					byte b = buffer[i];
					if (pendingCR)
					{
						pendingCR = false;
						if (b == '\n')
						{
							converted.Write(newLine, 0, newLine.Length);
							continue;
						}
						converted.WriteByte((byte)'\r');
					}
					if (b == '\r')
						pendingCR = true;
					else if (b == '\n')
						converted.Write(newLine, 0, newLine.Length);
					else
						converted.WriteByte(b);
				}
				output.Write(converted.GetBuffer(), 0, (int)converted.Length);
				Progress(remoteFile, offset, count, ref sinceUpdate);
			}
			if (pendingCR)
				output.WriteByte((byte)'\r');
			output.Flush();
		}

		private void Progress(string remoteFile, long offset, int count, ref long sinceUpdate)
		{
			lastBytesTransferred += count;
			sinceUpdate += count;
			if (sinceUpdate >= monitorInterval)
			{
				OnBytesTransferred(new BytesTransferredEventArgs(remoteFile, lastBytesTransferred, offset));
				sinceUpdate = 0;
			}
			if (throttler != null)
				throttler.ThrottleTransfer(lastBytesTransferred);
			if (serverWakeupInterval > 0 && (DateTime.Now - lastWakeup).TotalSeconds >= serverWakeupInterval)
			{
				// The reply is read with the transfer's own (ValidateTransfer), since servers
				// answer commands only between transfers.
				lastWakeup = DateTime.Now;
				control.WriteCommand("NOOP");
				pendingWakeups++;
			}
		}

		/// <summary>Opens the data connection for the next command.</summary>
		private void OpenDataSocket()
		{
			CloseDataSocket();
			lastWakeup = DateTime.Now;
			pendingWakeups = 0;
			data = control.CreateDataSocket(connectMode);
			data.Timeout = timeout;
		}

		private void CloseDataSocket()
		{
			FTPDataSocket d = data;
			data = null;
			if (d != null)
			{
				try
				{
					d.Close();
				}
				catch (Exception ex)
				{
					log.Debug("Closing data socket: " + ex.Message);
				}
			}
		}

		/// <summary>The stream uploads are written to.</summary>
		protected virtual Stream GetOutputStream()
		{
			return data.DataStream;
		}

		/// <summary>The stream downloads and listings are read from.</summary>
		protected virtual Stream GetInputStream()
		{
			return data.DataStream;
		}

		#endregion

		#region Event raising

		private void OnCommandSent(object sender, FTPMessageEventArgs e)
		{
			if (CommandSent != null)
				CommandSent(this, e);
		}

		private void OnReplyReceived(object sender, FTPMessageEventArgs e)
		{
			if (ReplyReceived != null)
				ReplyReceived(this, e);
		}

		/// <summary>Raises BytesTransferred.</summary>
		protected void OnBytesTransferred(BytesTransferredEventArgs e)
		{
			if (BytesTransferred != null)
				BytesTransferred(this, e);
		}

		/// <summary>Raises TransferStartedEx.</summary>
		protected void OnTransferStarted(TransferEventArgs e)
		{
			if (TransferStartedEx != null)
				TransferStartedEx(this, e);
		}

		/// <summary>Raises TransferCompleteEx.</summary>
		protected void OnTransferComplete(TransferEventArgs e)
		{
			if (TransferCompleteEx != null)
				TransferCompleteEx(this, e);
		}

		#endregion

		/// <summary>"host:port".</summary>
		public override string ToString()
		{
			return remoteHost + ":" + controlPort;
		}
	}
}
