using System;
using System.Collections.Generic;
using System.IO;
using EnterpriseDT.Net.Ftp;
using System.Xml;
using EnterpriseDT.Util.Debug;
using EnterpriseDT.Util;
using EnterpriseDT.Net.FtpServer.Core;
using LogTagging;

namespace FtpGateway
{
	/// <summary>
	/// Gateway connection.  This is an encapsulation of an FTP connection to another FTP server.
	/// It overrides the conventional behaviour of a SessionToken, but many of the virtual methods
	/// are inappropriate for a data adapter between sessions to servers.  We must be careful to
	/// ensure that all uses of the methods inherited from the base class are inside block contexts
	/// to ensure that the the thread-specific Logger Debug tag is managed properly.  The thread
	/// specific Debug tag is used to trace calls to the external server.
	/// </summary>
	internal class GatewaySession : SessionToken
	{
		#region Fields
		/// <summary>
		/// This object's logger
		/// </summary>
		Logger fLogger;

		/// <summary>
		/// This object's logger tag
		/// </summary>			
		LogTag fLogTag;

		/// <summary>
		/// Our external connection to the remote server
		/// </summary>
		SecureFTPConnection fConnection;

		/// <summary>
		/// Working directory determined by connected server
		/// </summary>
		string fWorkingDirectory;

		/// <summary>
		/// The list of plug-ins that are using this connection
		/// </summary>
		List<IPlugIn> fPlugIns;
		#endregion

		/// <summary>
		/// Constructor
		/// </summary>
		public GatewaySession(string config)
		{
			// The logger is created before the connection so that the constructor can log if
			// configuration fails.
			fLogger = Logger.GetLogger("GatewayConnection");

			fPlugIns = new List<IPlugIn>();
			fConnection = new SecureFTPConnection();
			// The tag extends the caller's current tag with ":Gateway", so remote calls trace back
			// to the session that opened this connection. This line must run before ReadXml in
			// case reading the configuration logs under the connection's tag.
			fConnection.LogTag = fLogTag = new LogTag(Logger.GetTag().GetLogTag() + ":Gateway");						

			// Read incoming xml
			fConnection.ReadXml(new XmlTextReader(new StringReader(config)));

			// These shouldn't be changeable by an XML config --- don't want people using this
			// plug-in to hack a browser and then have no action on the external server when
			// the user requests the file, etc
			fConnection.ConcurrentTransferSettings.Enabled = false;
			// These settings are applied after ReadXml, so any value for them in the XML config is
			// always overridden.
			fConnection.EventsEnabled = false;
			fConnection.CacheListings = false;
			fConnection.KeepAliveIdle = true;
			fConnection.KeepAliveTransfer = false;
		}

		/// <summary>
		/// Dispose
		/// </summary>
		public override void Dispose()
		{
			// We don't do anything here: we must manage our connection lifetime ourselves
			// and therefore must not listen to events by the super-class which would cause
			// this connection to shut down.
		}

		/// <summary>
		/// Add plug-in which is using this connection
		/// </summary>
		/// <param name="plugIn">Plug-In</param>
		public void AddPlugIn(IPlugIn plugIn)
		{
			// Add and remove can come from several extensions at once, so both lock the same list
			// and a close can't race with a new registration.
			lock (fPlugIns)
			{
				fLogger.Debug("Adding plug-in {0}", plugIn.GetType().Name);
				// Adding the same extension twice keeps one entry, so a single RemovePlugIn is
				// enough to drop it.
				if (!fPlugIns.Contains(plugIn))
				{
					fPlugIns.Add(plugIn);
				}
			}
		}

		/// <summary>
		/// Remove plug-in we no longer need
		/// </summary>
		/// <param name="plugIn">Plug-In</param>
		public void RemovePlugIn(IPlugIn plugIn)
		{
			lock (fPlugIns)
			{
				fLogger.Debug("Removing plug-in {0}", plugIn.GetType().Name);
				// Removing an extension that was never added does nothing, but the count is still
				// checked, so this call can close the connection even when the list was already
				// empty.
				fPlugIns.Remove(plugIn);
				fLogger.Debug("{0} plug-ins left", fPlugIns.Count);

				if (fPlugIns.Count == 0)
				{
					fLogger.Debug("Closing gateway connection as no plug-ins are referencing it");
					try
					{	
						// The connection closes only when the last user is removed; later calls on
						// this object go to a closed connection.
						fConnection.Close();
					}
					catch (Exception ex)
					{
						try
						{
							// If the normal close fails, it is retried with true. The warning is
							// logged only if that retry succeeds; if the retry also throws, both
							// errors are discarded.
							fConnection.Close(true);
							fLogger.Warn("Failed to close connection: " + ex.Message);
						}
						catch (Exception)
						{}
					}
				}
			}
		}

		/// <summary>
		/// Override username to set on behalf of server
		/// </summary>
		public string UserName
		{
			get
			{
				return fConnection.UserName;
			}
			set
			{
				fConnection.UserName = value;
			}
		}

		/// <summary>
		/// Override password to set on behalf of server
		/// </summary>
		public string Password
		{
			get
			{
				return fConnection.Password;
			}
			set
			{
				fConnection.Password = value;
			}
		}

		/// <summary>
		/// Working Directory
		/// </summary>
		internal string GetConnectedDirectory()
		{
			// This value is set only in Connect and is null until then; it does not follow later
			// changes to ServerDirectory.
			return fWorkingDirectory;
		}

		/// <summary>
		/// Override server directory for this user
		/// </summary>
		public string ServerDirectory
		{
			get
			{
				// Every call to the remote server runs inside a LogTagScope, so its trace uses
				// this connection's tag and the caller's tag comes back afterwards.
				using (new LogTagScope(this))
				{
					return this.fConnection.ServerDirectory;
				}
			}
			set
			{
				using (new LogTagScope(this))
				{
					this.fConnection.ServerDirectory = value;
				}
			}
		}

		/// <summary>
		/// Provide a log tag object for this connection class
		/// </summary>
		/// <returns>ILogTag</returns>
		public ILogTag GetLogTag()
		{
			return this.fLogTag;
		}

		/// <summary>
		/// Connect to the server
		/// </summary>
		public void Connect()
		{
			using (new LogTagScope(this))
			{
				fConnection.Connect();
				// The directory is read right after connecting, so it records the server's
				// starting directory for this login.
				fWorkingDirectory = fConnection.ServerDirectory;
			}
		}

		/// <summary>
		/// Begin download from the external server
		/// </summary>
		/// <param name="data">Stream to download to</param>
		/// <param name="name">Name of the file to download</param>
		/// <param name="callback">Callback</param>
		/// <param name="state">state</param>
		/// <returns>IAsyncResult</returns>
		public IAsyncResult BeginDownload(Stream data, string name, AsyncCallback callback, object state)
		{
			IAsyncResult ar;

			using (new LogTagScope(this))
			{
				// Only the start of the transfer is covered by the scope; the callback and
				// EndDownload run under whatever tag their own thread has.
				ar = fConnection.BeginDownloadStream(data, name, callback, state);
			}

			return ar;
		}

		/// <summary>
		/// Begin upload to the external server
		/// </summary>
		/// <param name="data">Stream we are uploading from</param>
		/// <param name="name">Name of the file to upload to</param>
		/// <param name="callback">Callback</param>
		/// <param name="state">state</param>
		/// <returns>IAsyncResult</returns>
		public IAsyncResult BeginUpload(Stream data, string name, bool appendMode, AsyncCallback callback, object state)
		{
			IAsyncResult ar;

			using (new LogTagScope(this))
			{
				ar = fConnection.BeginUploadStream(data, name, appendMode, callback, state);
			}

			return ar;
		}
																		
		/// <summary>
		/// Checks whether a directory exists
		/// </summary>
		/// <param name="name">directory name to check</param>
		/// <returns>True if it exists</returns>
		internal bool HasDirectory(string name)
		{
			bool exists;

			using (new LogTagScope(this))
			{
				exists = fConnection.DirectoryExists(name);
			}

			return exists;
		}

		/// <summary>
		/// Whether a file or directory exists
		/// </summary>
		/// <param name="name">File/directory name</param>
		/// <returns>Whether it exists or not</returns>
		internal bool PathExists(string name)
		{
			bool exists;

			using (new LogTagScope(this))
			{
				exists = fConnection.Exists(name);
			}

			return exists;
		}

		/// <summary>
		/// Retrieve the size of the named file/directory
		/// </summary>
		/// <param name="name">Name of file/directory to retrieve size of</param>
		/// <returns>The size</returns>
		internal long GetFileSize(string name)
		{
			long size;

			using (new LogTagScope(this))
			{
				size = fConnection.GetSize(name);
			}

			return size;
		}

		/// <summary>
		/// Cancel the current transfer
		/// </summary>
		internal void CancelTransfer()
		{
			using (new LogTagScope(this))
			{
				fConnection.CancelTransfer();
			}
		}

		/// <summary>
		/// Resume next download
		/// </summary>
		/// <param name="position"></param>
		internal void ResumeNextDownload  (long position)
		{
			using (new LogTagScope(this))
			{
				// This affects only the next download started through BeginDownload.
				fConnection.ResumeNextDownload(position);
			}
		}

		/// <summary>
		/// Get file info objects about the given directory (or just the given
		/// file, if this is not a directory).
		/// </summary>
		/// <returns></returns>
		/// <param name="pathname">The name of a file or directory to retreive info for:
		/// if a directory, list the files under it (non recursive)</param>
		internal FTPFile[] ListFiles(string pathname)
		{
			FTPFile[] files;

			using (new LogTagScope(this))
			{
				files = fConnection.GetFileInfos(pathname);
			}

			return files;
		}

		/// <summary>
		/// Retrieve the last modified time of the given file.  The time
		/// may be inaccurate due to timezone differences between the client
		/// and the server.
		/// </summary>
		/// <param name="pathname">Pathname of the file to check</param>
		/// <returns>DateTime of last modification</returns>
		internal DateTime GetModifiedTime(string pathname)
		{
			DateTime date;

			using (new LogTagScope(this))
			{
				// The time comes from the remote server and is not adjusted for its time zone.
				date = fConnection.GetLastWriteTime(pathname);
			}

			return date;
		}

		/// <summary>
		/// Create a directory at the given location.  Will not create 
		/// intermediate directories.
		/// </summary>
		/// <param name="pathname">Pathname of directory to create</param>
		internal void CreateDirectory(string pathname)
		{
			using (new LogTagScope(this))
			{
				fConnection.CreateDirectory(pathname);
			}
		}

		/// <summary>
		/// Delete the specified file
		/// </summary>
		/// <param name="pathname">Filename</param>
		internal void DeleteFile(string pathname)
		{
			using (new LogTagScope(this))
			{
				fConnection.DeleteFile(pathname);
			}
		}

		/// <summary>
		/// Delete an empty directory
		/// </summary>
		/// <param name="pathname">Directory name</param>
		internal void DeleteDirectory(string pathname)
		{
			using (new LogTagScope(this))
			{
				fConnection.DeleteDirectory(pathname);
			}
		}

		/// <summary>
		/// Rename the given source pathname to a new name using the specified scheme
		/// </summary>
		/// <param name="pathnameFrom">Old name</param>
		/// <param name="newFilename">New filename</param>
		internal void RenameFile(string pathnameFrom, string newFilename)
		{
			using (new LogTagScope(this))
			{
				fConnection.RenameFile(pathnameFrom, newFilename);
			}
		}

		/// <summary> 
		/// Closes the connection
		/// </summary>
		/// <param name="quitCommand">Not used</param>
		internal void CloseConnection  (bool quitCommand)
		{
			// The quitCommand argument is not used.
			using (new LogTagScope(this))
			{
				fConnection.Close();
			}
		}
	}
}
