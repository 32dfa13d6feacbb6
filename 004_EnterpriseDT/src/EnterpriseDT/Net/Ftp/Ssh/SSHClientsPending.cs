using System;
using System.IO;
using System.Text;
using EnterpriseDT.Net.Proxy;
using EnterpriseDT.Net.Ssh;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Util.Socks;

namespace EnterpriseDT.Net.Ftp.Ssh
{
	/// <summary>
	/// The settings side of the SCP client, for SecureFTPConnection to compile and keep its SFTP
	/// and SCP settings while the SSH client itself (004 SSHSCPClient.cs and SSHFTPClient.cs, on
	/// the client side of the SSH library) is not built; those files replace this one. Connecting
	/// is refused, so the operations see an unconnected client.
	/// </summary>
	public class SSHSCPClient : IExFileTransferClient
	{
		internal static int DefaultControlPort = 22;

		private string remoteHost;
		private int controlPort = DefaultControlPort;
		private int timeout = 120000;
		private string userName;
		private string password;
		private FTPTransferType transferType = FTPTransferType.BINARY;
		private int transferBufferSize = 65535;
		private long transferNotifyInterval = 4096;
		private bool transferNotifyListings;
		private bool deleteOnFailure = true;
		private bool closeStreamsAfterTransfer = true;
		private bool detectTransferMode = true;
		private int maxTransferRate = -1;
		private ProxySettings proxySettings = new ProxySettings();
		private SocksContext socksContext;
		private KnownHostsManager knownHosts = new KnownHostsManager();

		/// <summary>Raised when the server's host key is checked.</summary>
		public event ServerValidationHandler ValidatingServer;
		/// <summary>Raised when a command is sent.</summary>
		public event FTPMessageHandler CommandSent;
		/// <summary>Raised when a reply is received.</summary>
		public event FTPMessageHandler ReplyReceived;
		/// <summary>Raised when a transfer starts.</summary>
		public event TransferHandler TransferStartedEx;
		/// <summary>Raised when a transfer ends.</summary>
		public event TransferHandler TransferCompleteEx;
		/// <summary>Raised as data moves.</summary>
		public event BytesTransferredHandler BytesTransferred;

		public string RemoteHost { get { return remoteHost; } set { remoteHost = value; } }
		public int ControlPort { get { return controlPort; } set { controlPort = value; } }
		public virtual int Timeout { get { return timeout; } set { timeout = value; } }
		public string UserName { get { return userName; } set { userName = value; } }
		public string Password { get { return password; } set { password = value; } }
		public virtual FTPTransferType TransferType { get { return transferType; } set { transferType = value; } }
		public int TransferBufferSize { get { return transferBufferSize; } set { transferBufferSize = value; } }
		public long TransferNotifyInterval { get { return transferNotifyInterval; } set { transferNotifyInterval = value; } }
		public bool TransferNotifyListings { get { return transferNotifyListings; } set { transferNotifyListings = value; } }
		public bool DeleteOnFailure { get { return deleteOnFailure; } set { deleteOnFailure = value; } }
		public bool CloseStreamsAfterTransfer { get { return closeStreamsAfterTransfer; } set { closeStreamsAfterTransfer = value; } }
		public virtual bool DetectTransferMode { get { return detectTransferMode; } set { detectTransferMode = value; } }
		public int MaxTransferRate { get { return maxTransferRate; } set { maxTransferRate = value; } }
		public ProxySettings ProxySettings { get { return proxySettings; } set { proxySettings = value; } }
		public SocksContext SocksContext { get { return socksContext; } set { socksContext = value; } }
		public KnownHostsManager KnownHosts { get { return knownHosts; } set { knownHosts = value; } }
		public int CountBeforeSleep { get; set; }
		public bool SleepEnabled { get; set; }
		public int SleepTime { get; set; }
		public bool RetryAuth { get; set; }
		public SecureFTPCompatibilityFlags ServerCompatibility { get; set; }
		public SecureFTPServerValidationType ServerValidation { get; set; }
		public AuthenticationType AuthenticationMethod { get; set; }
		public virtual SSHAuthPrompt[] KBIPrompts { get; set; }
		public SSHPublicKeyAlgorithm PreferredHostKeyAlgorithms { get; set; }
		public SSHCompressionAlgorithm PreferredCompressionAlgorithms { get; set; }
		public SSHMACAlgorithm PreferredMACAlgorithms { get; set; }
		public SSHCipherAlgorithm PreferredCipherAlgorithms { get; set; }
		public SSHKeyExchangeMethod PreferredKeyExchangeMethods { get; set; }
		public string ClientPrivateKeyFile { get; set; }
		public byte[] ClientPrivateKeyBytes { get; set; }
		public string ClientPrivateKeyPassphrase { get; set; }
		public int WindowSize { get; set; }
		public int MaxPacketSize { get; set; }
		public bool SendInitialWindowAdjust { get; set; }
		public ILogTag LogTag { get; set; }

		public SSHSCPClient()
		{
			RetryAuth = true;
			ServerCompatibility = SecureFTPCompatibilityFlags.Standard;
			ServerValidation = SecureFTPServerValidationType.None;
			PreferredHostKeyAlgorithms = SSHPublicKeyAlgorithm.ALL;
			PreferredCompressionAlgorithms = SSHCompressionAlgorithm.All;
			PreferredMACAlgorithms = SSHMACAlgorithm.All;
			PreferredCipherAlgorithms = SSHCipherAlgorithm.All;
			PreferredKeyExchangeMethods = SSHKeyExchangeMethod.DiffieHellmanGroup1Sha1 | SSHKeyExchangeMethod.DiffieHellmanGroup14Sha1;
			WindowSize = 131071;
			MaxPacketSize = 65535;
			SendInitialWindowAdjust = true;
		}

		public bool IsConnected { get { return false; } }
		public string[] WelcomeMessage { get { return null; } }
		public long LastBytesTransferred { get { return 0; } }
		public string LastFileTransferred { get { return null; } }
		public bool IsResuming { get { return false; } }

		/// <summary>Refused: the SSH client is not built.</summary>
		public virtual void Connect()
		{
			throw new SFTPException("SFTP and SCP are not available: the SSH client is not built yet");
		}

		/// <summary>Throws because the client never connects.</summary>
		protected void CheckConnection()
		{
			throw new SFTPException("The SSH client is not connected");
		}

		public string ExecuteCommand(string command) { CheckConnection(); return null; }
		public bool TestConnection() { return false; }
		public virtual void Quit() { CheckConnection(); }
		public virtual void QuitImmediately() { }
		public virtual void Get(string localPath, string remoteFile) { CheckConnection(); }
		public void Get(Stream destStream, string remoteFile) { CheckConnection(); }
		public byte[] Get(string remoteFile) { CheckConnection(); return null; }
		public virtual void Put(string localPath, string remoteFile) { CheckConnection(); }
		public virtual void Put(string localPath, string remoteFile, bool append) { CheckConnection(); }
		public virtual long Put(Stream srcStream, string remoteFile) { CheckConnection(); return 0; }
		public virtual long Put(Stream srcStream, string remoteFile, bool append) { CheckConnection(); return 0; }
		public virtual void Put(byte[] bytes, string remoteFile) { CheckConnection(); }
		public virtual void Put(byte[] bytes, string remoteFile, bool append) { CheckConnection(); }
		public virtual void CdUp() { CheckConnection(); }
		public virtual void ChDir(string dir) { CheckConnection(); }
		public virtual string Pwd() { CheckConnection(); return null; }
		public virtual string[] Dir() { CheckConnection(); return null; }
		public virtual string[] Dir(string dirname) { CheckConnection(); return null; }
		public virtual string[] Dir(string dirname, bool full) { CheckConnection(); return null; }
		public virtual FTPFile[] DirDetails() { CheckConnection(); return null; }
		public virtual FTPFile[] DirDetails(string dirname) { CheckConnection(); return null; }
		public virtual FTPFile[] DirDetails(string dirname, FTPFileCallback dirListCallback) { CheckConnection(); return null; }
		public virtual FTPFile[] DirDetails(string directory, bool includeSubdirectories) { CheckConnection(); return null; }
		public virtual void MkDir(string dir) { CheckConnection(); }
		public virtual void RmDir(string dir) { CheckConnection(); }
		public virtual bool Exists(string remoteFile) { CheckConnection(); return false; }
		public virtual void Delete(string remoteFile) { CheckConnection(); }
		public virtual void Rename(string from, string to) { CheckConnection(); }
		public virtual long Size(string remoteFile) { CheckConnection(); return 0; }
		public virtual DateTime ModTime(string remoteFile) { CheckConnection(); return DateTime.MinValue; }
		public virtual void SetModTime(string remoteFile, DateTime modTime) { CheckConnection(); }
		public void CancelTransfer() { }
		public virtual void Resume() { }
		public virtual void ResumeDownload(long offset) { }
		public void CancelResume() { }
		public uint GetLocalCRC(string path) { return new EnterpriseDT.Util.CRC32().CalculateCRC(path); }
		public uint GetRemoteCRC(string path) { CheckConnection(); return 0; }
		public virtual void MultipleDelete(string wildcard) { CheckConnection(); }
		public virtual void MultipleDelete(FileFilter filter) { CheckConnection(); }
		public virtual void MultipleDelete(string remoteDir, string wildcard, bool recurse) { CheckConnection(); }
		public virtual void MultipleDelete(string remoteDir, FileFilter filter, bool recurse) { CheckConnection(); }
		public virtual void MultipleDeleteDirectories(string remoteDir) { CheckConnection(); }
		public virtual void MultiplePut(string localDir, string wildcard) { CheckConnection(); }
		public virtual void MultiplePut(string localDir, FileFilter filter) { CheckConnection(); }
		public virtual void MultiplePut(string localDir, string remoteDir, string wildcard, bool recurse) { CheckConnection(); }
		public virtual void MultiplePut(string localDir, string remoteDir, FileFilter filter, bool recurse) { CheckConnection(); }
		public virtual void MultipleGet(string localDir, string wildcard) { CheckConnection(); }
		public virtual void MultipleGet(string localDir, FileFilter filter) { CheckConnection(); }
		public virtual void MultipleGet(string localDir, string remoteDir, string wildcard, bool recurse) { CheckConnection(); }
		public virtual void MultipleGet(string localDir, string remoteDir, FileFilter filter, bool recurse) { CheckConnection(); }
	}

	/// <summary>
	/// The settings side of the SFTP client (see SSHSCPClient above); replaced by 004
	/// SSHFTPClient.cs once the SSH client is built.
	/// </summary>
	public class SSHFTPClient : SSHSCPClient
	{
		private Encoding filenameEncoding = Encoding.UTF8;

		public string UMask { get; set; }
		public string DefaultPermissions { get { return "0777"; } }
		public Encoding FilenameEncoding { get { return filenameEncoding; } set { filenameEncoding = value; } }
		public LineTerminatorType ServerLineTerminator { get; set; }
		public bool ParallelTransferMode { get; set; }

		public SSHFTPClient()
		{
			UMask = "0022";
			ParallelTransferMode = true;
		}

		public void ChMod(int permissions, string path) { CheckConnection(); }
		public void ChangeOwner(int ownerID, string path) { CheckConnection(); }
		public void ChangeGroup(int groupID, string path) { CheckConnection(); }
		public void CreateSymbolicLink(string linkPath, string targetPath) { CheckConnection(); }
		public string ResolveServerPath(string path) { CheckConnection(); return null; }
	}
}
