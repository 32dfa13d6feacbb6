using System;
using System.IO;
using EnterpriseDT.Util;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// Base of the event arguments of the FTP components.
	/// </summary>
	public class FTPEventArgs : EventArgs
	{
		private int taskID = -1;
		private int connectionInstanceNumber = -1;
		private bool isGuiThread;

		/// <summary>
		/// ID of the asynchronous task during which the event was raised (-1 for none).
		/// </summary>
		public int TaskID
		{
			get { return taskID; }
			set { taskID = value; }
		}

		/// <summary>
		/// Number of the pooled connection that raised the event (-1 for the main connection).
		/// </summary>
		public int ConnectionInstanceNumber
		{
			get { return connectionInstanceNumber; }
			set { connectionInstanceNumber = value; }
		}

		/// <summary>
		/// True if the handler is being run on the GUI thread.
		/// </summary>
		public bool IsGuiThread
		{
			get { return isGuiThread; }
			set { isGuiThread = value; }
		}
	}

	/// <summary>
	/// Arguments of the Connecting, Connected, Closing and Closed events.
	/// </summary>
	public class FTPConnectionEventArgs : FTPEventArgs
	{
		private string serverAddress;
		private int serverPort;
		private bool isConnected;
		private Exception exception;

		internal FTPConnectionEventArgs(string serverAddress, int serverPort, bool isConnected, Exception ex)
		{
			this.serverAddress = serverAddress;
			this.serverPort = serverPort;
			this.isConnected = isConnected;
			this.exception = ex;
		}

		/// <summary>Address of the server.</summary>
		public string ServerAddress { get { return serverAddress; } }

		/// <summary>Port of the server.</summary>
		public int ServerPort { get { return serverPort; } }

		/// <summary>True if connected when the event was raised.</summary>
		public bool IsConnected { get { return isConnected; } }

		/// <summary>The error that ended the operation, if any.</summary>
		public Exception Exception { get { return exception; } }

		/// <summary>True if no error occurred.</summary>
		public bool Succeeded { get { return exception == null; } }
	}

	/// <summary>
	/// Arguments of the upload, download and delete events.
	/// </summary>
	public class FTPFileTransferEventArgs : FTPCancelableEventArgs
	{
		private string localPath;
		private Stream stream;
		private byte[] bytes;
		private string remoteFile;
		private string remoteDirectory;
		private long fileSize;
		private DateTime lastWriteTime;
		private bool append;

		internal FTPFileTransferEventArgs(bool canBeCancelled, string localPath, string remoteFile,
			string remoteDirectory, long fileSize, DateTime lastWriteTime, bool append, bool cancelled, Exception ex)
			: base(canBeCancelled, cancelled, ex)
		{
			this.localPath = localPath;
			this.remoteFile = remoteFile;
			this.remoteDirectory = remoteDirectory;
			this.fileSize = fileSize;
			this.lastWriteTime = lastWriteTime;
			this.append = append;
		}

		internal FTPFileTransferEventArgs(bool canBeCancelled, Stream stream, string remoteFile,
			string remoteDirectory, long fileSize, DateTime lastWriteTime, bool append, bool cancelled, Exception ex)
			: this(canBeCancelled, (string)null, remoteFile, remoteDirectory, fileSize, lastWriteTime, append, cancelled, ex)
		{
			this.stream = stream;
		}

		internal FTPFileTransferEventArgs(bool canBeCancelled, byte[] bytes, string remoteFile,
			string remoteDirectory, long fileSize, DateTime lastWriteTime, bool append, bool cancelled, Exception ex)
			: this(canBeCancelled, (string)null, remoteFile, remoteDirectory, fileSize, lastWriteTime, append, cancelled, ex)
		{
			this.bytes = bytes;
		}

		/// <summary>Path of the local file (null for streams and byte arrays).</summary>
		public string LocalPath
		{
			get { return localPath; }
			set { localPath = value; }
		}

		/// <summary>Local file name, null when the transfer uses a stream or a byte array.</summary>
		public string LocalFile { get { return localPath; } }

		/// <summary>The stream transferred, if any.</summary>
		public Stream Stream { get { return stream; } }

		/// <summary>The bytes transferred, if any.</summary>
		public byte[] Bytes { get { return bytes; } }

		/// <summary>The remote file as given by the caller.</summary>
		public string RemoteFile
		{
			get { return remoteFile; }
			set { remoteFile = value; }
		}

		/// <summary>Name of the remote file without its directory.</summary>
		public string RemoteFileName { get { return PathUtil.GetFileName(remoteFile); } }

		/// <summary>Full path of the remote file.</summary>
		public string RemotePath
		{
			get { return PathUtil.IsAbsolute(remoteFile) ? remoteFile : PathUtil.Combine(remoteDirectory, remoteFile); }
		}

		/// <summary>Directory of the remote file.</summary>
		public string RemoteDirectory
		{
			get
			{
				string folder = PathUtil.IsAbsolute(remoteFile) ? PathUtil.GetFolderPath(remoteFile) : null;
				return string.IsNullOrEmpty(folder) ? remoteDirectory : folder;
			}
		}

		/// <summary>Size of the file in bytes (-1 if not known).</summary>
		public long FileSize { get { return fileSize; } }

		/// <summary>Size of the remote file in bytes (-1 if not known).</summary>
		public long RemoteFileSize { get { return fileSize; } }

		/// <summary>Modification time of the file.</summary>
		public DateTime LastWriteTime { get { return lastWriteTime; } }

		/// <summary>True if the upload appends to the remote file.</summary>
		public bool Append { get { return append; } }
	}

	/// <summary>
	/// Arguments of the RenamingFile and RenamedFile events.
	/// </summary>
	public class FTPFileRenameEventArgs : FTPCancelableEventArgs
	{
		private string oldFilePath;
		private string newFilePath;

		internal FTPFileRenameEventArgs(bool canBeCancelled, string oldFilePath, string newFilePath, bool cancelled, Exception ex)
			: base(canBeCancelled, cancelled, ex)
		{
			this.oldFilePath = oldFilePath;
			this.newFilePath = newFilePath;
		}

		/// <summary>Old path as given.</summary>
		public string OldFilePath { get { return oldFilePath; } }

		/// <summary>Old name without its directory.</summary>
		public string OldFileName { get { return PathUtil.GetFileName(oldFilePath); } }

		/// <summary>New path as given.</summary>
		public string NewFilePath { get { return newFilePath; } }

		/// <summary>New name without its directory.</summary>
		public string NewFileName { get { return PathUtil.GetFileName(newFilePath); } }
	}

	/// <summary>
	/// Arguments of the directory events (changing, creating and deleting directories).
	/// </summary>
	public class FTPDirectoryEventArgs : FTPCancelableEventArgs
	{
		private string oldDirectoryPath;
		private string newDirectoryPath;
		private DateTime lastWriteTime;

		internal FTPDirectoryEventArgs(bool canBeCancelled, string oldDirectoryPath, string newDirectoryPath, bool cancelled, Exception ex)
			: this(canBeCancelled, oldDirectoryPath, newDirectoryPath, DateTime.MinValue, cancelled, ex)
		{
		}

		internal FTPDirectoryEventArgs(bool canBeCancelled, string oldDirectoryPath, string newDirectoryPath,
			DateTime lastWriteTime, bool cancelled, Exception ex)
			: base(canBeCancelled, cancelled, ex)
		{
			this.oldDirectoryPath = oldDirectoryPath;
			this.newDirectoryPath = newDirectoryPath;
			this.lastWriteTime = lastWriteTime;
		}

		/// <summary>Path of the directory before the change.</summary>
		public string OldDirectory { get { return oldDirectoryPath; } }

		/// <summary>Path of the directory before the change.</summary>
		public string OldDirectoryPath { get { return oldDirectoryPath; } }

		/// <summary>Path of the new (created, deleted or current) directory.</summary>
		public string NewDirectory { get { return newDirectoryPath; } }

		/// <summary>Path of the new (created, deleted or current) directory.</summary>
		public string NewDirectoryPath { get { return newDirectoryPath; } }

		/// <summary>Name of the new directory without its parent.</summary>
		public string NewDirectoryName { get { return PathUtil.GetFileName(newDirectoryPath); } }

		/// <summary>Path of the directory the event is about.</summary>
		public string DirectoryPath { get { return newDirectoryPath; } }

		/// <summary>Modification time of the directory, if known.</summary>
		public DateTime LastWriteTime { get { return lastWriteTime; } }
	}

	/// <summary>
	/// Progress of a transfer.
	/// </summary>
	public class BytesTransferredEventArgs : FTPEventArgs
	{
		private string remoteFile;
		private long byteCount;
		private long resumeOffset;

		/// <summary>Creates the arguments for remoteFile after byteCount bytes.</summary>
		public BytesTransferredEventArgs(string remoteFile, long byteCount, long resumeOffset)
		{
			this.remoteFile = remoteFile;
			this.byteCount = byteCount;
			this.resumeOffset = resumeOffset;
		}

		/// <summary>The remote file being transferred.</summary>
		public string RemoteFile { get { return remoteFile; } }

		/// <summary>Bytes transferred so far in this transfer.</summary>
		public long ByteCount { get { return byteCount; } }

		/// <summary>Offset at which the transfer was resumed (0 if not resumed).</summary>
		public long ResumeOffset { get { return resumeOffset; } }
	}

	/// <summary>
	/// Start and end of a transfer in a client (FTP, SFTP, SCP or HTTP).
	/// </summary>
	public class TransferEventArgs : EventArgs
	{
		private string localFilePath;
		private Stream dataStream;
		private string remoteFilename;
		private TransferDirection direction;
		private FTPTransferType transferType;

		/// <summary>A transfer of a local file.</summary>
		public TransferEventArgs(string localFilePath, string remoteFilename, TransferDirection direction, FTPTransferType transferType)
		{
			this.localFilePath = localFilePath;
			this.remoteFilename = remoteFilename;
			this.direction = direction;
			this.transferType = transferType;
		}

		/// <summary>A transfer from or to a stream.</summary>
		public TransferEventArgs(Stream dataStream, string remoteFilename, TransferDirection direction, FTPTransferType transferType)
			: this((string)null, remoteFilename, direction, transferType)
		{
			this.dataStream = dataStream;
		}

		/// <summary>The local file (null for streams).</summary>
		public string LocalFilePath { get { return localFilePath; } }

		/// <summary>The stream (null for local files).</summary>
		public Stream DataStream { get { return dataStream; } }

		/// <summary>The remote file.</summary>
		public string RemoteFilename { get { return remoteFilename; } }

		/// <summary>Upload or download.</summary>
		public TransferDirection Direction { get { return direction; } }

		/// <summary>ASCII or binary.</summary>
		public FTPTransferType TransferType { get { return transferType; } }
	}
}
