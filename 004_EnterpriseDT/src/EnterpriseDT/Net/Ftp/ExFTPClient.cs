using System;
using System.IO;
using EnterpriseDT.Util;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Util.Socks;
using EnterpriseDT.Net.Zlib;
using EnterpriseDT.Net.Proxy;
using FtpClient;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// Extended FTP Client that implements many of the commonly required
	/// extension features of FTP.
	/// </summary>
	/// <remarks>
	/// <para>The enhancements over <see cref="FTPClient"/> are as follows:
	/// <list type="bullet">
	/// <item><description>CRCs can be calculated on remote files allowing for checksum comparison</description></item>
	/// <item><description>Recursive directory listing is supported</description></item>
	/// <item><description>Recursive directory deletion and multiple file deletion is supported</description></item>
	/// <item><description>Multiple GET and PUT operations provided using wildcard filenames</description></item>
	/// <item><description>Supports the modified extension mode Z (Deflate)</description></item>
	/// <item><description>Provides bandwidth throttling options to cap throughput rates</description></item>
	/// <item><description>Provides support for sleeping between transfers to allow other operations to use resources</description></item>
	/// <item><description>Can automatically recognise the transfer mode of a file (see <see cref="ExFTPClient.DetectTransferMode"/>)</description></item>
	/// <item><description>Supports outbound proxies</description></item>
	/// </list>
	/// </para>
	/// <para><b>Transfer bandwidth limiting</b></para>
	/// <para>The client can be configured to limit the rate of data transfer.
	/// Set the rate limit by using the
	/// <see cref="ExFTPClient.MaxTransferRate"/> property.
	/// </para>
	/// <para><b>Transfer sleeping</b></para>
	/// <para>
	/// For <see cref="ExFTPClient"/> transfers sleeping can be activated and controlled to provide time for other activities
	/// </para>
	/// </remarks>
	/// <example>
	/// The following code illustrates setting up sleeping
	/// <code>
	/// ExFTPClient ftp = new ExFTPClient(); 
	/// ftp.SleepEnabled = true; 
	/// ftp.CountBeforeSleep = 1000; 
	/// ftp.SleepTime = 500;
	/// </code>
	/// </example>
	/// <example>
	/// This example illustrates bandwidth throttling
	/// <code>
	/// // Limit transfer to 10KB/sec
	/// ftp.MaxTransferRate = 10000;
	/// // Remove transfer limit
	/// ftp.MaxTransferRate = -1;
	/// </code>
	/// </example>
	public class ExFTPClient : FTPClient, IExFileTransferClient
	{
		private Logger m_logger = Logger.GetLogger("ExFTPClient");

		#region Instance fields

		/// <summary>
		/// The SOCKS context (null if not to use a SOCKS server)
		/// </summary>
		protected internal SocksContext socks = null;

		/// <summary>
		/// Settings for proxying to servers and through firewalls
		/// </summary>
		private ProxySettings m_proxySettings = new ProxySettings();

		/// <summary>
		/// Whether to detect transfer mode automatically or not
		/// </summary>
		private bool m_detectTransferMode = true;

		/// <summary>
		/// Performs multiple and recursive transfer operations
		/// </summary>
		private MultipleFileHandler m_converter;

		/// <summary>
		/// Whether connect mode extensions are forced on the control connection
		/// </summary>
		private bool m_forceConnectModeEx = false;
		/// <summary>
		/// Set only by EnableModeZCompression and cleared by Connect. It controls whether data
		/// streams are compressed.
		/// </summary>
		private bool m_enableModeZExtension = false;

		#endregion

		/// <summary>
		/// Creates a new, default ExFTPClient instance with no remote host set.
		/// </summary>
		public ExFTPClient():base()
		{
			// The batch engine is given this client. Sleep settings and recursive operations all
			// go through it.
			m_converter = new MultipleFileHandler(this);
		}

		/// <summary>
		/// Opens the socket connection to the server. 
		/// </summary>
		public override void Connect()
		{
			// Reset state as it's possible to reconnect using same object
			m_enableModeZExtension = false;
			// Connecting is only allowed while not already connected. A connected client throws
			// here.
			CheckConnection(false);
			if( RemoteHost == null )
			{
				throw new FTPException("RemoteHost not set.");
			}
			// A negative port means none was chosen, and the standard FTP control port is used.
			if( ControlPort < 0)
			{
				ControlPort = 21;
			}
			if (m_logger.DebugEnabled) 
			{
				m_logger.Debug("Connecting to " + RemoteHost + ":" + ControlPort);
			}

			// The SOCKS context and proxy settings are read here, once per connection. That is why
			// their setters require the client to be disconnected.
			FtpControlConnection s = new FtpControlConnection(this.socks, this.m_proxySettings,
				RemoteHost, ControlPort,
				timeout, this.ControlEncoding, logTag);

			// The flag is copied before the connection is installed and initialised. That way it
			// already applies to InitConnection.
			s.ForceConnectModeExtensions = m_forceConnectModeEx;
			control = s;

			InitializeNewFTPConnection();
		}

		/// <summary>
		/// Calculates the local CRC of the file passed and returns a decimal value.
		/// </summary>
		/// <param name="path">The local path to the file to CRC</param>
		/// <returns>The returned CRC value as a long decimal</returns>
		public uint GetLocalCRC(string path)
		{
			// A new CRC32 is created for each call, so no state is carried between files.
			CRC32 crc = new CRC32();
			return crc.CalculateCRC(path);
		}

		/// <summary>
		/// Gets the CRC of the remote file and returns it as a decimal value.
		/// </summary>
		/// <param name="path">The remote path to the file to CRC</param>
		/// <returns>The returned CRC value as a decimal unsigned integer</returns>
		/// <remarks>
		/// <para>If the remote host does not support the extension this method will throw
		/// a FTPException.</para>
		/// </remarks>
		public uint GetRemoteCRC(string path)
		{
			// A live connection is required before XCRC is sent.
			CheckConnection(true);
			FTPReply r = control.SendCommand("XCRC " + path);
			// Only a 250 reply is accepted. Any other code throws before parsing, which is what
			// happens when the server lacks XCRC.
			lastValidReply = control.ValidateReply(r,"250");
			// eg 250 db0007bf (.CRC shows at end)
			string crc = lastValidReply.ReplyText.TrimEnd(new char[]{'.'});
			// The reply text is read as hexadecimal, so "db0007bf" gives 3674212287. Any text
			// other than hex digits and surrounding spaces raises a FormatException, and more than
			// eight significant digits raises an OverflowException.
			return UInt32.Parse(crc, System.Globalization.NumberStyles.HexNumber);	
		}

		/// <summary>
		/// Enables ModeZ transfer mode for subsequent transfers.  Mode Z is not 
		/// part of any RFC and so may not be supported.
		/// </summary>
		public void EnableModeZCompression()
		{	
			// A live connection is required before MODE Z is sent.
			CheckConnection(true);
			FTPReply r = control.SendCommand("MODE Z");
			lastValidReply = control.ValidateReply(r,"200");
			// The flag is set only after the server answers 200. A rejected MODE Z throws first,
			// so transfers stay uncompressed.
			m_enableModeZExtension = true;
		}

		/// <summary>
		/// Overrides the base method to compress data being sent when MODE Z is enabled
		/// </summary>
		/// <returns></returns>
		protected override Stream GetOutputStream()
		{
			Stream outputStream;
			try
			{
				outputStream = data.DataStream;

				// Compression is applied on top of whatever stream the data connection factory
				// returns. It uses level 8 and only while MODE Z is on.
				if (this.m_enableModeZExtension)
				{
					outputStream = new ZOutputStream(outputStream, 8);
					m_logger.Info("Using MODE Z for data");
				}
			}
			catch (Exception e)
			{
				m_logger.Debug("GetOutputStream(): " + e.Message);
				throw new IOException("Failed to create output stream");
			}

			return outputStream;
		}

		/// <summary>
		/// Overrides the base method to decompress data being received when MODE Z is enabled
		/// </summary>
		/// <returns></returns>
		protected override Stream GetInputStream()
		{
			Stream inStream;
			try
			{
				inStream = data.DataStream;

				// Incoming data is inflated only when MODE Z was accepted. Otherwise the server's
				// plain data would fail to decompress.
				if (this.m_enableModeZExtension)
				{
					inStream = new ZInputStream(inStream);
					m_logger.Info("Using MODE Z for data");
				}
			}
			catch (Exception e)
			{
				m_logger.Debug("GetInputStream(): " + e.Message);
				throw new IOException("Failed to create input stream");
			}
			return inStream;
		}

		/// <summary>
		/// The maximum number of bytes a second to transfer for get/put/append operations (bytes/sec). Set this to
		/// -1 for no limit.
		/// </summary>
		public int MaxTransferRate
		{
			get	
			{
				if (throttler != null)
				{
					return throttler.Threshold;
				}
				else
				{
					return -1;
				}
			}
			set	
			{
				// Zero and negative values both remove the throttler. The getter then reports -1,
				// so setting 0 reads back as -1.
				if (value <= 0)
				{
					throttler = null;
					m_logger.Debug("No limit now set on transfers");
				}
				else
				{
					m_logger.Debug("Setting transfer limit of {0} bytes/sec", value);
					// An existing throttler is kept and only its threshold changes.
					if (throttler == null)
					{
						throttler = new BandwidthThrottler(value);
					}
					else
					{
						throttler.Threshold = value;
					}
				}
			}
		}

		/// <summary>
		/// The number of files to transfer before sleeping
		/// </summary>
		public int CountBeforeSleep
		{
			// Sleep settings live in the batch engine and affect only the multiple and recursive
			// operations.
			get {return this.m_converter.CountBeforeSleep;}
			set {this.m_converter.CountBeforeSleep = value;}
		}

		/// <summary>
		/// Whether to attempt sleeping between file transfers or not
		/// </summary>
		public bool SleepEnabled
		{
			get {return this.m_converter.SleepEnabled;}
			set {this.m_converter.SleepEnabled = value;}
		}

		/// <summary>
		/// The sleep time in milliseconds
		/// </summary>
		public int SleepTime
		{
			get {return this.m_converter.SleepTime;}
			set {this.m_converter.SleepTime = value;}
		}

		/// <summary>
		/// Whether the transfer mode is detected or not
		/// </summary>
		public bool DetectTransferMode
		{
			get {return this.m_detectTransferMode;}
			set {this.m_detectTransferMode = value;}
		}

		/// <summary>
		/// Whether connect mode extensions are forced on the control connection.
		/// </summary>
		public bool ForceConnectModeExtensions
		{
			get {return this.m_forceConnectModeEx;}
			set
			{
				m_forceConnectModeEx = value;
				// Before Connect there is no connection, so the value is only stored and applied
				// when Connect builds one.
				if (control != null)
				{
					control.ForceConnectModeExtensions = value;
				}
			}
		}

		/// <summary>
		/// Returns a directory listing of a remote (server) directory optionally containing subdirectories
		/// </summary>
		/// <param name="directory"></param>
		/// <param name="includeSubdirectories">Whether to recurse into subdirectories or not</param>
		/// <returns></returns>
		public FTPFile[] DirDetails(string directory, bool includeSubdirectories)
		{
			if (includeSubdirectories)
			{
				// Recursion is done by the batch engine, which returns all entries in one array.
				return this.m_converter.DirDetails(directory);
			}
			else
			{
				// This calls the single-argument overload, which lists only the given directory.
				return this.DirDetails(directory);
			}
		}

		/// <summary>
		/// Deletes all files in the current remote directory matching the filter passed
		/// </summary>
		/// <param name="wildcard"></param>
		public void MultipleDelete(string wildcard)
		{
			this.m_converter.DeleteFilesCurrentDir(wildcard);
		}

		/// <summary>
		/// Deletes all files in the current remote directory matching the filter passed
		/// </summary>
		/// <param name="filter"></param>
		public void MultipleDelete(FileFilter filter)
		{
			this.m_converter.DeleteFilesCurrentDir(filter);
		}

		/// <summary>
		/// Deletes all matching files in the remote directory specified, recursing into subdirectories if required
		/// </summary>
		/// <param name="remoteDir">The remote directory to remove files from</param>
		/// <param name="wildcard"></param>
		/// <param name="recurse">Whether to recurse subdirectories or not</param>
		public void MultipleDelete(string remoteDir, string wildcard, bool recurse)
		{
			this.m_converter.DeleteFiles(remoteDir, wildcard, recurse);
		}

		/// <summary>
		/// Deletes all matching files in the remote directory specified, recursing into subdirectories if required
		/// </summary>
		/// <param name="remoteDir">The remote directory to remove files from</param>
		/// <param name="filter">The filter to apply to each file</param>
		/// <param name="recurse">Whether to recurse subdirectories or not</param>
		public void MultipleDelete(string remoteDir, FileFilter filter, bool recurse)
		{
			this.m_converter.DeleteFiles(remoteDir, filter, recurse);
		}

		/// <summary>
		/// Deletes directories and their subdirectories and files
		/// </summary>
		/// <param name="remoteDir">The remote directory to remove files from</param>
		public void MultipleDeleteDirectories(string remoteDir)
		{
			this.m_converter.Delete(remoteDir);
		}

		/// <summary>
		/// Transfers all files in the local directory matching the wildcard to the current remote directory
		/// </summary>
		/// <param name="localDir"></param>
		/// <param name="wildcard"></param>
		public void MultiplePut(string localDir, string wildcard)
		{
			// The current DetectTransferMode value is passed per call. Changing it affects only
			// later batch operations.
			this.m_converter.PutFilesIntoCurrentDir(localDir, wildcard, this.m_detectTransferMode);
		}

		/// <summary>
		/// Transfers all files in the local directory matching the wildcard to the current remote directory
		/// </summary>
		/// <param name="localDir"></param>
		/// <param name="filter"></param>
		public void MultiplePut(string localDir, FileFilter filter)
		{
			this.m_converter.PutFilesIntoCurrentDir(localDir, filter, this.m_detectTransferMode);
		}

		/// <summary>
		/// Sends all files in the local directory specified matching the wildcard, to the remote directory specified.
		/// Any files in subdirectories are transferred additionally if the recurse flag is set.
		/// </summary>
		/// <param name="localDir">The local directory to transfer from</param>
		/// <param name="remoteDir">The remote directory to transfer files to</param>
		/// <param name="wildcard"></param>
		/// <param name="recurse">Whether to recurse subdirectories or not</param>
		public void MultiplePut(string localDir, string remoteDir, string wildcard, bool recurse)
		{
			this.m_converter.Put(localDir, remoteDir, wildcard, this.m_detectTransferMode, recurse);
		}

		/// <summary>
		/// Sends all files in the local directory specified matching the wildcard, to the remote directory specified.
		/// Any files in subdirectories are transferred additionally if the recurse flag is set.
		/// </summary>
		/// <param name="localDir">The local directory to transfer from</param>
		/// <param name="remoteDir">The remote directory to transfer files to</param>
		/// <param name="filter"></param>
		/// <param name="recurse">Whether to recurse subdirectories or not</param>
		public void MultiplePut(string localDir, string remoteDir, FileFilter filter, bool recurse)
		{
			this.m_converter.Put(localDir, remoteDir, filter, this.m_detectTransferMode, recurse);
		}

		/// <summary>
		/// Transfers all files in the current remote directory matching the wildcard to the local directory
		/// </summary>
		/// <param name="localDir"></param>
		/// <param name="wildcard"></param>
		public void MultipleGet(string localDir, string wildcard)
		{
			this.m_converter.GetFilesFromCurrentDir(localDir, wildcard, this.m_detectTransferMode);
		}

		/// <summary>
		/// Transfers all files in the current remote directory matching the wildcard to the local directory
		/// </summary>
		/// <param name="localDir"></param>
		/// <param name="filter"></param>
		public void MultipleGet(string localDir, FileFilter filter)
		{
			this.m_converter.GetFilesFromCurrentDir(localDir, filter, this.m_detectTransferMode);
		}

		/// <summary>
		/// Receives all files from the remote directory specified matching the wildcard, to the local directory specified.
		/// Any files in subdirectories are transferred additionally if the recurse flag is set.
		/// </summary>
		/// <param name="localDir">The local directory to transfer to</param>
		/// <param name="remoteDir">The remote directory to transfer files from</param>
		/// <param name="wildcard"></param>
		/// <param name="recurse">Whether to recurse subdirectories or not</param>
		public void MultipleGet(string localDir, string remoteDir, string wildcard, bool recurse)
		{
			this.m_converter.Get(localDir, remoteDir, wildcard, this.m_detectTransferMode, recurse);
		}

		/// <summary>
		/// Receives all files from the remote directory specified matching the wildcard, to the local directory specified.
		/// Any files in subdirectories are transferred additionally if the recurse flag is set.
		/// </summary>
		/// <param name="localDir">The local directory to transfer to</param>
		/// <param name="remoteDir">The remote directory to transfer files from</param>
		/// <param name="filter"></param>
		/// <param name="recurse">Whether to recurse subdirectories or not</param>
		public void MultipleGet(string localDir, string remoteDir, FileFilter filter, bool recurse)
		{
			this.m_converter.Get(localDir, remoteDir, filter, this.m_detectTransferMode, recurse);
		}

		/// <summary>
		/// Gets or sets the settings for outbound proxies and firewalls
		/// </summary>
		[Obsolete("Use ProxySettings")]
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public SocksContext SocksContext
		{
			get	{return socks;}
			set
			{
				// The context is read only by Connect, so it may only be replaced while
				// disconnected.
				CheckConnection(false);
				socks = value;
			}
		}

		/// <summary>
		/// Gets or sets the settings for outbound proxies and firewalls
		/// </summary>
		public ProxySettings ProxySettings
		{
			get	{return m_proxySettings;}
			set
			{
				// The settings are read only by Connect, so they may only be replaced while
				// disconnected.
				CheckConnection(false);
				m_proxySettings = value;
			}
		}
	}
}
