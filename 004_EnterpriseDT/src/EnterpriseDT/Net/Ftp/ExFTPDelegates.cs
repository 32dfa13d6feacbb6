using System;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>Handles loading, saving and clearing of properties.</summary>
	public delegate void FTPLoadSaveEventHandler(object sender, FTPLoadSaveEventArgs e);

	/// <summary>Handles the start and end of a synchronization.</summary>
	public delegate void FTPSyncEventHandler(object sender, FTPSyncEventArgs e);

	/// <summary>Handles the decision for each file of a synchronization.</summary>
	public delegate void FTPSyncFileEventHandler(object sender, FTPSyncFileEventArgs e);

	/// <summary>Handles asynchronous task events.</summary>
	public delegate void FTPTaskEventHandler(object sender, FTPTaskEventArgs e);

	/// <summary>Handles changes found by FTPFileSystemWatcher.</summary>
	public delegate void FTPFileChangeEventHandler(object sender, FTPFileChangeEventArgs e);

	/// <summary>Handles validation of the server's certificate or host key.</summary>
	public delegate void ServerValidationHandler(object sender, ServerValidationEventArgs e);
}
