using System;
using System.IO;
using EnterpriseDT.Net.Proxy;
using EnterpriseDT.Util.Socks;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// The operations that every client (FTP/FTPS, SFTP, SCP, HTTP) offers; a connection works
	/// through whichever client its protocol selects.
	/// </summary>
	public interface IFileTransferClient
	{
		/// <summary>Host name or address of the server.</summary>
		string RemoteHost { get; set; }
		/// <summary>Port of the server.</summary>
		int ControlPort { get; set; }
		/// <summary>Socket timeout in milliseconds (0 for none).</summary>
		int Timeout { get; set; }
		/// <summary>True while connected.</summary>
		bool IsConnected { get; }
		/// <summary>ASCII or binary transfers.</summary>
		FTPTransferType TransferType { get; set; }
		/// <summary>Size of the transfer buffers.</summary>
		int TransferBufferSize { get; set; }
		/// <summary>Bytes between BytesTransferred events.</summary>
		long TransferNotifyInterval { get; set; }
		/// <summary>Whether listings raise BytesTransferred.</summary>
		bool TransferNotifyListings { get; set; }
		/// <summary>Whether a failed download deletes the partial local file.</summary>
		bool DeleteOnFailure { get; set; }
		/// <summary>Whether stream transfers close the stream when done.</summary>
		bool CloseStreamsAfterTransfer { get; set; }
		/// <summary>Lines of the server's welcome message.</summary>
		string[] WelcomeMessage { get; }
		/// <summary>Bytes moved by the last transfer.</summary>
		long LastBytesTransferred { get; }
		/// <summary>Remote name of the last file transferred.</summary>
		string LastFileTransferred { get; }
		/// <summary>True if the next transfer resumes.</summary>
		bool IsResuming { get; }

		/// <summary>Raised when a transfer starts.</summary>
		event TransferHandler TransferStartedEx;
		/// <summary>Raised when a transfer ends.</summary>
		event TransferHandler TransferCompleteEx;
		/// <summary>Raised as data moves.</summary>
		event BytesTransferredHandler BytesTransferred;

		/// <summary>Connects to the server.</summary>
		void Connect();
		/// <summary>Checks that the server still answers.</summary>
		bool TestConnection();
		/// <summary>Logs out and closes.</summary>
		void Quit();
		/// <summary>Closes at once.</summary>
		void QuitImmediately();

		/// <summary>Downloads to a local file.</summary>
		void Get(string localPath, string remoteFile);
		/// <summary>Downloads to a stream.</summary>
		void Get(Stream destStream, string remoteFile);
		/// <summary>Downloads into memory.</summary>
		byte[] Get(string remoteFile);
		/// <summary>Uploads a local file.</summary>
		void Put(string localPath, string remoteFile);
		/// <summary>Uploads or appends a local file.</summary>
		void Put(string localPath, string remoteFile, bool append);
		/// <summary>Uploads a stream.</summary>
		long Put(Stream srcStream, string remoteFile);
		/// <summary>Uploads or appends a stream.</summary>
		long Put(Stream srcStream, string remoteFile, bool append);
		/// <summary>Uploads bytes.</summary>
		void Put(byte[] bytes, string remoteFile);
		/// <summary>Uploads or appends bytes.</summary>
		void Put(byte[] bytes, string remoteFile, bool append);

		/// <summary>Changes to the parent directory.</summary>
		void CdUp();
		/// <summary>Changes the working directory.</summary>
		void ChDir(string dir);
		/// <summary>The working directory.</summary>
		string Pwd();
		/// <summary>Names in the working directory.</summary>
		string[] Dir();
		/// <summary>Names in a directory.</summary>
		string[] Dir(string dirname);
		/// <summary>Names (or full lines) in a directory.</summary>
		string[] Dir(string dirname, bool full);
		/// <summary>Entries of the working directory.</summary>
		FTPFile[] DirDetails();
		/// <summary>Entries of a directory.</summary>
		FTPFile[] DirDetails(string dirname);
		/// <summary>Entries of a directory, each also handed to the callback.</summary>
		FTPFile[] DirDetails(string dirname, FTPFileCallback dirListCallback);
		/// <summary>Creates a directory.</summary>
		void MkDir(string dir);
		/// <summary>Removes a directory.</summary>
		void RmDir(string dir);
		/// <summary>True if the file exists.</summary>
		bool Exists(string remoteFile);
		/// <summary>Deletes a file.</summary>
		void Delete(string remoteFile);
		/// <summary>Renames a file.</summary>
		void Rename(string from, string to);
		/// <summary>Size of a file.</summary>
		long Size(string remoteFile);
		/// <summary>Modification time of a file.</summary>
		DateTime ModTime(string remoteFile);
		/// <summary>Sets the modification time of a file.</summary>
		void SetModTime(string remoteFile, DateTime modTime);

		/// <summary>Stops the current transfer.</summary>
		void CancelTransfer();
		/// <summary>Makes the next transfer resume.</summary>
		void Resume();
		/// <summary>Makes the next download start at the offset.</summary>
		void ResumeDownload(long offset);
		/// <summary>Cancels a pending resume.</summary>
		void CancelResume();
	}

	/// <summary>
	/// The further operations of the extended clients: checksums, throttling, proxies and
	/// operations on many files.
	/// </summary>
	public interface IExFileTransferClient : IFileTransferClient
	{
		/// <summary>Whether the transfer mode follows each file's extension.</summary>
		bool DetectTransferMode { get; set; }
		/// <summary>Transfers between sleeps.</summary>
		int CountBeforeSleep { get; set; }
		/// <summary>Whether to sleep between transfers.</summary>
		bool SleepEnabled { get; set; }
		/// <summary>Length of a sleep.</summary>
		int SleepTime { get; set; }
		/// <summary>Bytes per second (-1 for no limit).</summary>
		int MaxTransferRate { get; set; }
		/// <summary>SOCKS proxy (obsolete).</summary>
		SocksContext SocksContext { get; set; }
		/// <summary>Proxy settings.</summary>
		ProxySettings ProxySettings { get; set; }

		/// <summary>CRC of a local file.</summary>
		uint GetLocalCRC(string path);
		/// <summary>CRC of a remote file.</summary>
		uint GetRemoteCRC(string path);
		/// <summary>Entries of a directory, optionally of its subdirectories too.</summary>
		FTPFile[] DirDetails(string directory, bool includeSubdirectories);

		/// <summary>Deletes matching files of the working directory.</summary>
		void MultipleDelete(string wildcard);
		/// <summary>Deletes matching files of the working directory.</summary>
		void MultipleDelete(FileFilter filter);
		/// <summary>Deletes matching files of a directory.</summary>
		void MultipleDelete(string remoteDir, string wildcard, bool recurse);
		/// <summary>Deletes matching files of a directory.</summary>
		void MultipleDelete(string remoteDir, FileFilter filter, bool recurse);
		/// <summary>Deletes a directory tree.</summary>
		void MultipleDeleteDirectories(string remoteDir);
		/// <summary>Uploads matching files into the working directory.</summary>
		void MultiplePut(string localDir, string wildcard);
		/// <summary>Uploads matching files into the working directory.</summary>
		void MultiplePut(string localDir, FileFilter filter);
		/// <summary>Uploads matching files into a directory.</summary>
		void MultiplePut(string localDir, string remoteDir, string wildcard, bool recurse);
		/// <summary>Uploads matching files into a directory.</summary>
		void MultiplePut(string localDir, string remoteDir, FileFilter filter, bool recurse);
		/// <summary>Downloads matching files of the working directory.</summary>
		void MultipleGet(string localDir, string wildcard);
		/// <summary>Downloads matching files of the working directory.</summary>
		void MultipleGet(string localDir, FileFilter filter);
		/// <summary>Downloads matching files of a directory.</summary>
		void MultipleGet(string localDir, string remoteDir, string wildcard, bool recurse);
		/// <summary>Downloads matching files of a directory.</summary>
		void MultipleGet(string localDir, string remoteDir, FileFilter filter, bool recurse);
	}

	/// <summary>
	/// A component that can be linked with other FTP components (e.g. a connection with a
	/// watcher or a view).
	/// </summary>
	public interface IFTPComponent
	{
		/// <summary>Links this component with another.</summary>
		void LinkComponent(IFTPComponent component);
	}
}
