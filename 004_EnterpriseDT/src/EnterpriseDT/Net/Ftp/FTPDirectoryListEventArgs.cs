using System;

namespace EnterpriseDT.Net.Ftp
{

	using System;

	/// <summary>
	/// The EventArgs containing directory list information.  This is used for the
	/// DirectoryListed event.
	/// </summary>
	public class FTPDirectoryListEventArgs : FTPEventArgs
	{

		private string dirPath;

		private FTPFile[] files;

		private Exception exception;

		/// <summary>
		/// Internal constructor to create the args.
		/// </summary>
		/// <param name="dirPath">Path of the directory being listed.</param>
		internal FTPDirectoryListEventArgs(string dirPath)
		{
			// This constructor leaves files and exception null, so FileInfos returns null and
			// Succeeded returns true.
			this.dirPath = dirPath;
		}

		/// <summary>
		/// Internal constructor to create the args.
		/// </summary>
		/// <param name="dirPath">Path of the directory that was listed.</param>
		/// <param name="files">Files found in the directory.</param>
		/// <param name="ex">Exception that occurred, or null.</param>
		internal FTPDirectoryListEventArgs(string dirPath, FTPFile[] files,
			Exception ex)
		{
			this.dirPath = dirPath;
			// The array is kept by reference. It may be null, and FileInfos then returns null.
			this.files = files;
			this.exception = ex;
		}

		/// <summary>
		/// Obtain the information for directory listed.
		/// </summary>
		public FTPFile[] FileInfos
		{
			get
			{
				return this.files;
			}
		}

		/// <summary>
		/// Get the directory that was listed.
		/// </summary>
        [Obsolete("Use DirectoryName or DirectoryPath")]
		[System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
		public string Directory
		{
			get
			{
				// Returns the same value as DirectoryPath and is kept only for older callers.
				return this.dirPath;
			}
		}

		/// <summary>
		/// Get the name of the directory that was listed.
		/// </summary>
		public string DirectoryName
		{
			get
			{
				// Worked out again from the stored path on every read; nothing is cached.
				return EnterpriseDT.Util.PathUtil.GetFileName(this.dirPath);
			}
		}

		/// <summary>
		/// Get the path of the directory that was listed.
		/// </summary>
		public string DirectoryPath
		{
			get
			{
				return this.dirPath;
			}
		}

		/// <summary>
		/// Check that the transfer completed without any errors.
		/// </summary>
		public bool Succeeded
		{
			get
			{
				// True whenever no exception was given, including when files is null.
				return (this.exception == null);
			}
		}

		/// <summary>
		/// Get the resultant exception that occurred, or null if there
		/// was no error.
		/// </summary>
		public Exception Exception
		{
			get
			{
				return (this.exception);
			}
		}
	}
}
