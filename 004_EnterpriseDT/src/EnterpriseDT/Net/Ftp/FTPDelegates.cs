using System;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>Decides whether a file takes part in a multiple-file operation.</summary>
	public delegate bool FileFilter(FTPFile file);

	/// <summary>Receives each entry of a listing as it is parsed.</summary>
	public delegate void FTPFileCallback(FTPFile file);

	/// <summary>Handles command and reply messages.</summary>
	public delegate void FTPMessageHandler(object sender, FTPMessageEventArgs e);

	/// <summary>Handles progress of a transfer.</summary>
	public delegate void BytesTransferredHandler(object sender, BytesTransferredEventArgs e);

	/// <summary>Handles the start and end of a transfer in a client.</summary>
	public delegate void TransferHandler(object sender, TransferEventArgs e);

	/// <summary>Handles connecting, connected, closing and closed.</summary>
	public delegate void FTPConnectionEventHandler(object sender, FTPConnectionEventArgs e);

	/// <summary>Handles logging in and logged in.</summary>
	public delegate void FTPLogInEventHandler(object sender, FTPLogInEventArgs e);

	/// <summary>Handles uploads, downloads and deletions of files.</summary>
	public delegate void FTPFileTransferEventHandler(object sender, FTPFileTransferEventArgs e);

	/// <summary>Handles renaming of files.</summary>
	public delegate void FTPFileRenameEventHandler(object sender, FTPFileRenameEventArgs e);

	/// <summary>Handles directory changes, creations and deletions.</summary>
	public delegate void FTPDirectoryEventHandler(object sender, FTPDirectoryEventArgs e);

	/// <summary>Handles directory listings.</summary>
	public delegate void FTPDirectoryListEventHandler(object sender, FTPDirectoryListEventArgs e);

	/// <summary>Handles errors.</summary>
	public delegate void FTPErrorEventHandler(object sender, FTPErrorEventArgs e);
}
