using System;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Util.Debug;
namespace FtpClient
{
	// **********************************************************************
	/// <summary> Client specific implementation of recursive operations
	/// </summary>
	internal class MultipleFileHandler:AbstractRecursiveOperations
	{
		// The logger instance
		private static Logger log;
		
        // The FTP client instance
        private IFileTransferClient ftpClient;
		
		// *******************************************************************
		/// <summary> Constructor for this class.</summary>
		internal MultipleFileHandler(IFileTransferClient ftp)
		{
			// Stores the client as given, so this handler shares its connection, working directory
			// and transfer mode with any other user of the same client.
			ftpClient = ftp;
		}
		
		// *******************************************************************
		static MultipleFileHandler()
		{
			// The static constructor runs once per type, so every instance writes to this one
			// logger.
			log = Logger.GetLogger("ClientRecursiveOperations");
		}
		
		// *******************************************************************
		/// <summary> Gets the remote working directory</summary>
		/// <returns>The working directory</returns>
		internal override string GetCurrentDirectory()
		{
			// This is whatever the server reports. Recursive walks move it only through
			// ChangeDirectory and ChangeToParentDirectory.
			return ftpClient.Pwd();
		}
		
		// *******************************************************************
		/// <summary> Gets a detailed list of files in a remote directory</summary>
		/// <param name="path">Path of directory</param>
		/// <returns>Array of remote file details</returns>
		internal override FTPFile[] ListRemoteFiles(string path)
		{
			log.Debug("ClientDirDetails(" + path + ")");
			// The path is passed on unchanged, so a relative path resolves against the server's
			// current directory.
			return ftpClient.DirDetails(path);
		}
		
		// *******************************************************************
		/// <summary> Gets a list of files in the current directory</summary>
		/// <returns>Array of remote file names</returns>
		internal override string[] GetDirectoryNames()
		{
			log.Debug("ClientDir()");
			// Lists only the current directory, so callers must ChangeDirectory first.
			return ftpClient.Dir();
		}
		
		// *******************************************************************
		/// <summary> Gets or sets the type of file to be transferred.</summary>
		internal override FTPTransferType TransferType
		{
			set
			{
				// This changes the mode on the shared client, so it stays in effect for later
				// transfers outside this handler.
				ftpClient.TransferType = value;
			}
			
			get
			{
				return ftpClient.TransferType;
			}
			
		}
		
		// *******************************************************************
		/// <summary> Changes to the parent directory</summary>
		/// <exception>  Exception if connection fails. </exception>
		internal override void  ChangeWorkingDirectoryUp()
		{
			log.Debug("ChangeWorkingDirectoryUp()");
			ftpClient.CdUp();
		}
		
		// *******************************************************************
		/// <summary> Changes the working directory</summary>
		/// <param name="directory">The directory to change to.
		/// </param>
		/// <exception>  Exception if connection fails. </exception>
		internal override void  ChangeWorkingDirectory(string directory)
		{
			log.Debug("ChangeWorkingDirectory(" + directory + ")");
			ftpClient.ChDir(directory);
		}
		
		// *******************************************************************
		/// <summary> Delete a file from the server</summary>
		/// <param name="fileName">The name of the file to delete.
		/// </param>
		/// <exception>  Exception if error occurs.
		/// </exception>
		internal override void  DeleteFile(string fileName)
		{
			log.Debug("DeleteFile(" + fileName + ")");
			ftpClient.Delete(fileName);
		}
		
		// *******************************************************************
		/// <summary> Delete a directory on the server</summary>
		/// <param name="directoryName">The name of the directory to delete.
		/// </param>
		/// <exception>  Exception if error occurs. </exception>
		internal override void  DeleteDirectory(string directoryName)
		{
			log.Debug("DeleteDirectory(" + directoryName + ")");
			ftpClient.RmDir(directoryName);
		}


        // *******************************************************************
        /// <summary> Create a new directory on the server
        /// 
        /// </summary>
        /// <param name="dirName">The name of the directory to create.
        /// </param>
        /// <exception>  Exception if error occurs. </exception>
        internal override void CreateDirectory(string dirName)
		{
			log.Debug("CreateDirectory(" + dirName + ")");
			ftpClient.MkDir(dirName);
		}

        // *******************************************************************
        /// <summary> Download a file from the remote server</summary>
        /// <param name="localPath">local path
        /// </param>
        /// <param name="remoteFile">remote filename
        /// </param>
        /// <exception>  Exception if a file transfer error occurs </exception>
        internal override void DownloadFile(string localPath, string remoteFile)
		{
			log.Debug("DownloadFile(" + localPath + "," + remoteFile + ")");
			// Local path comes first for both Get and Put. This method and UploadFile keep that
			// order.
			ftpClient.Get(localPath, remoteFile);
		}


        // *******************************************************************
        /// <summary> Upload a file to the server</summary>
        /// <param name="localPath">local path
        /// </param>
        /// <param name="remoteFile">remote filename
        /// </param>
        /// <exception>  Exception if a file transfer error occurs </exception>
        internal override void UploadFile(string localPath, string remoteFile)
		{
			log.Debug("UploadFile(" + localPath + "," + remoteFile + ")");
			ftpClient.Put(localPath, remoteFile);
		}
	}
}
