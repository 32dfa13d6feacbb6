using System;
using System.Collections;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// The recursive operations (directory uploads, downloads, deletions and listings) of a
	/// connection, done through the connection's own operations so its events are raised.
	/// </summary>
	internal class ConnRecursiveOperations : AbstractRecursiveOperations
	{
		private ExFTPConnection connection;

		internal ConnRecursiveOperations(ExFTPConnection connection)
		{
			this.connection = connection;
		}

		internal override FTPFile[] ListRemoteFiles(string directory)
		{
			return connection.GetFileInfos(directory);
		}

		internal override string[] GetDirectoryNames()
		{
			ArrayList names = new ArrayList();
			foreach (FTPFile file in connection.GetFileInfos(""))
				names.Add(file.Name);
			return (string[])names.ToArray(typeof(string));
		}

		internal override void DeleteFile(string filename)
		{
			connection.DeleteFile(filename);
		}

		internal override void DeleteDirectory(string directory)
		{
			connection.DeleteDirectory(directory);
		}

		internal override void CreateDirectory(string directory)
		{
			connection.CreateDirectory(directory);
		}

		internal override void DownloadFile(string path, string remotefile)
		{
			connection.DownloadFile(path, remotefile, WriteMode.Overwrite);
		}

		internal override void UploadFile(string path, string remotefile)
		{
			connection.UploadFile(path, remotefile, WriteMode.Overwrite);
		}

		internal override void ChangeWorkingDirectory(string directory)
		{
			connection.ChangeWorkingDirectory(directory);
		}

		internal override void ChangeWorkingDirectoryUp()
		{
			connection.ChangeWorkingDirectoryUp();
		}

		internal override FTPTransferType TransferType
		{
			get { return connection.TransferType; }
			set { connection.TransferType = value; }
		}

		internal override string GetCurrentDirectory()
		{
			return connection.ServerDirectory;
		}
	}
}
