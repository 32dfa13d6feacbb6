using System;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>Protocol used by a connection.</summary>
	public enum FileTransferProtocol
	{
		/// <summary>Plain FTP.</summary>
		FTP = 0,
		/// <summary>FTP over TLS, secured from the first byte (port 990).</summary>
		FTPSImplicit = 1,
		/// <summary>FTP over TLS, secured by AUTH TLS.</summary>
		FTPSExplicit = 2,
		/// <summary>SSH file transfer.</summary>
		SFTP = 3,
		/// <summary>HTTP.</summary>
		HTTP = 4,
		/// <summary>SSH secure copy.</summary>
		SCP = 5
	}

	/// <summary>Representation used for data transfers.</summary>
	public enum FTPTransferType
	{
		/// <summary>Text, with line endings converted (TYPE A).</summary>
		ASCII,
		/// <summary>Bytes as they are (TYPE I).</summary>
		BINARY
	}

	/// <summary>Who opens the data connection.</summary>
	public enum FTPConnectMode
	{
		/// <summary>The server connects to the client (PORT/EPRT).</summary>
		ACTIVE,
		/// <summary>The client connects to the server (PASV/EPSV).</summary>
		PASV
	}

	/// <summary>Direction of a transfer.</summary>
	public enum TransferDirection
	{
		/// <summary>Local to remote.</summary>
		UPLOAD,
		/// <summary>Remote to local.</summary>
		DOWNLOAD
	}

	/// <summary>How an upload or download treats an existing destination file.</summary>
	public enum WriteMode
	{
		/// <summary>Replace the destination.</summary>
		Overwrite,
		/// <summary>Add to the end of the destination.</summary>
		Append,
		/// <summary>Continue from the size of the destination.</summary>
		Resume
	}

	/// <summary>How FTPSyncRules.FileNameFilter is read.</summary>
	public enum FTPFilterType
	{
		/// <summary>Wildcards (* and ?).</summary>
		Wildcard,
		/// <summary>Regular expressions.</summary>
		RegularExpression,
		/// <summary>FTPSyncRules.FilterCallback decides.</summary>
		Callback
	}

	/// <summary>What synchronization does with one pair of files.</summary>
	public enum FTPSyncFileAction
	{
		/// <summary>Nothing.</summary>
		None,
		/// <summary>Upload the local file.</summary>
		Upload,
		/// <summary>Download the remote file.</summary>
		Download,
		/// <summary>Delete the local file.</summary>
		DeleteLocal,
		/// <summary>Delete the remote file.</summary>
		DeleteRemote
	}

	/// <summary>Whether the main connection takes part in concurrent transfers.</summary>
	public enum PoolMode
	{
		/// <summary>The main connection is used for transfers only when no other is free.</summary>
		Automatic,
		/// <summary>The main connection is one of the pool's connections.</summary>
		MainConnectionInPool,
		/// <summary>Transfers use the pool's own connections only.</summary>
		MainConnectionNotInPool
	}
}
