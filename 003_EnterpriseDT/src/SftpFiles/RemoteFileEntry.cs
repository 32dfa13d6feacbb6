using System;
using System.Text;
using EnterpriseDT.Net.Ftp.Ssh;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Util.Debug;
using System.Runtime.CompilerServices;
using SftpClient;
using Sftp.Attributes;

namespace SftpFiles
{
	/// <summary>
	/// Represents a remote SFTP file or directory.
	/// </summary>
	internal class RemoteFileEntry
	{
		/// <summary>Path separator.</summary>
		private const string separator = "/";
		/// <summary>Name of the file.</summary>
		private string fileName;
		/// <summary>The listing line for this file.</summary>
		private string listing;
		/// <summary>[optional] File handle</summary>
		private byte[] handle;
		/// <summary>[optional] Attributes</summary>
		private SftpFileAttributes attrs;
		/// <summary>SFTP instance</summary>
		private SftpSession sftp;
		/// <summary>Full path</summary>
		private string fullPath;
		/// <summary>Logger</summary>
		private static Logger logger = Logger.GetLogger("SFTPFile");

		/// <summary>
		/// Constructs the file with the path provided.
		/// </summary>
		/// <param name="path">Full path</param>
		/// <param name="attrs">[optional] Attributes</param>
		/// <param name="sftp">SFTP instance</param>
		public RemoteFileEntry(string path, SftpFileAttributes attrs, SftpSession sftp)
		{
			this.fullPath = path;
			// The name is the text after the last "/". For example, "/home/a/b.txt" gives "b.txt".
			// A path with no "/" is used whole, and a trailing "/" gives an empty name.
			this.fileName = this.validatePath(path);
			this.attrs = attrs;
			this.sftp = sftp;

			// Without attributes the listing stays null until GetAttributes is first called.
			if (attrs != null)
			{
				/* Construct a LIST-style line from the given attributes */
				this.listing = this.constructListing(attrs);
			}
		}

		/// <summary>
		/// Read the file attributes for this file from the server
		/// </summary>
		/// <returns>~SftpFileAttributes</returns>
		public SftpFileAttributes GetAttributes()
		{
			// Attributes are fetched once and cached. The listing is rebuilt at the same time.
			if (this.attrs == null)
			{
				try
				{
					if (this.sftp != null)
					{
						// lstat reports on a symbolic link itself rather than its target, which
						// lets IsLink return true.
						this.attrs = this.sftp.lstat(this.fullPath);
					}
					else
					{
						this.attrs = new SftpFileAttributes();
					}
				}
				catch (SFTPException)
				{
					// A server error yields empty attributes instead of an exception. Because they
					// are cached, the lookup is not retried.
					this.attrs = new SftpFileAttributes();
				}
				this.listing = this.constructListing(this.attrs);
			}

			return this.attrs;
		}

		///<returns>
		/// Returns the name of the file.
		///</returns>
		public string GetFileName() 
		{
			return this.fileName;
		}

		/// <summary>
		/// Returns a LIST-style line for this file.
		/// </summary>
		/// <returns>File listing name</returns>
		public string GetLongName()
		{
			return this.listing;
		}

		/// <summary>
		/// Sets the LIST-style line for this file.
		/// </summary>
		/// <param name="longName">File listing name</param>
		public void SetLongName(string longName)
		{
			listing = longName;
		}

		/// <summary>
		/// Returns the full path.
		/// </summary>
		/// <returns>Full path</returns>
		public string GetFullPath()
		{
			return this.fullPath;
		}

		/// <summary>
		/// Determines whether this is a directory.
		/// </summary>
		/// <returns>True if this is a directory.</returns>
		public bool IsDirectory()
		{
			// This and the other Is* checks may make a server round trip on first use.
			return this.GetAttributes().IsDirectory();
		}

		/// <summary>
		/// Determines whether this is a symbolic link.
		/// </summary>
		/// <returns>True if this object refers to a symlink.</returns>
		public bool IsLink()
		{
			return this.GetAttributes().IsSymbolicLink();
		}

		/// <summary>
		/// Determines whether this file is readable.
		/// </summary>
		/// <returns>True if readable.</returns>
		public bool IsReadable()
		{
			return this.GetAttributes().IsReadable();
		}

		/// <summary>
		/// Determines whether this file is writable.
		/// </summary>
		/// <returns>True if writable.</returns>
		public bool IsWritable()
		{
			return this.GetAttributes().IsWritable();
		}

		/// <summary>
		/// Determines whether this file is executable.
		/// </summary>
		/// <returns>True if executable.</returns>
		public bool IsExecutable()
		{
			return this.GetAttributes().IsExecutable();
		}

		/// <summary>
		/// Determines whether the file handle is valid on the SFTP connection.
		/// </summary>
		/// <returns>True if the handle is valid.</returns>
		public bool ValidateContents()
		{
			if (this.sftp == null)
			{
				return false;
			}
			return this.sftp.IsValidHandle(this.handle);
		}
		
		/// <summary>
		/// Returns the file handle.
		/// </summary>
		/// <returns>File handle or null.</returns>
		public byte[] GetContents()
		{
			return this.handle;
		}

		/// <summary>
		/// Assigns a file handle.
		/// </summary>
		/// <param name="h">~fileHandle</param>
		public void SetContents(byte[] h)
		{
			this.handle = h;
		}

		/// <summary>
		/// Provides access to the internal SFTP client object used by this
		/// file so that commands can be sent on the same connection.
		/// </summary>
		/// <returns>~SftpSession</returns>
		internal SftpSession GetSftpConnection()
		{
			return this.sftp;
		}

		/// <summary>
		/// Closes the open file.
		/// </summary>
		public void Close()
		{
			// Requires a channel. Entries built with a null SftpChannel cannot be closed.
			this.sftp.CloseFile(this);
		}

		/// <summary>
		/// Returns the file part of a path
		/// </summary>
		/// <param name="path">Full path</param>
		/// <returns>File name</returns>
		private string validatePath(string path)
		{
			int separatorPos = path.LastIndexOf(separator);
			if (separatorPos >= 0)
			{
				return path.Substring(separatorPos + 1);
			}
			return path;
		}

		/// <summary>
		/// Constructs a LIST-style string listing for the given file.
		/// </summary>
		/// <param name="attrs">File attributes</param>
		/// <returns>Listing line</returns>
		private string constructListing(SftpFileAttributes attrs)
		{
			StringBuilder sb = new StringBuilder();
			//Permissions
			string permissions = attrs.GetPermissionString();
			// Permissions are right-aligned to 10 columns, owner and group left-aligned to 8, size
			// right-aligned to 8, and date right-aligned to 12. For example, size 1234 becomes
			// four spaces then "1234". Longer values are not truncated and push later columns
			// right.
			sb.Append(this.formatLeft(10 - permissions.Length))
				.Append(permissions).Append("   1 ");

			//Owner
			sb.Append(attrs.User).Append(this.formatLeft(8 - attrs.User.Length)).Append(" ");

			//Group
			sb.Append(attrs.Group).Append(this.formatLeft(8 - attrs.Group.Length)).Append(" ");

			//File Size
			string fileSize = Convert.ToString(attrs.Size);
			sb.Append(this.formatLeft(8 - fileSize.Length)).Append(fileSize).Append(" ");

			//Modified Date and Time
			string mDateTime = attrs.GetModifyDate().ToLocalTime().ToString("MMM dd HH:mm", System.Globalization.CultureInfo.InvariantCulture);
			sb.Append(this.formatLeft(12 - mDateTime.Length)).Append(mDateTime).Append(" ").Append(this.fileName);
			return sb.ToString();
		}

		/// <summary>
		/// Returns a string containing white space characters equal to the left padding length.
		/// </summary>
		/// <param name="leftPadding">Padding length</param>
		/// <returns>Padding string</returns>
		private string formatLeft(int leftPadding)
		{
			// Zero or negative padding yields no spaces.
			if (leftPadding > 0)
			{
				return new string(' ', leftPadding);
			}

			//just return empty white space
			return String.Empty;
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>A string that represents the current object.</returns>
		public override string ToString()
		{
			// GetAttributes here may trigger a server lstat.
			return this.GetFileName()
				+ " [AP=" + this.GetFullPath() + ", O=" + this.ValidateContents() + ", " + this.GetAttributes()
				+ ", LN=" + this.GetLongName() + "]";
		}
	}
}
