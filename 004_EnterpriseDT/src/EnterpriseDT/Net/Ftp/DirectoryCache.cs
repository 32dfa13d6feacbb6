using System;
using System.Collections;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// Listings of a connection kept by absolute path: each successful listing is stored, and
	/// any change made through the connection (upload, deletion, renaming, directories created
	/// or removed) empties the cache.
	/// </summary>
	internal class DirectoryCache
	{
		private ExFTPConnection connection;
		private Hashtable listings = new Hashtable();

		internal DirectoryCache(ExFTPConnection connection)
		{
			this.connection = connection;
			connection.DirectoryListed += new FTPDirectoryListEventHandler(OnDirectoryListed);
			connection.Uploaded += new FTPFileTransferEventHandler(OnFileChanged);
			connection.Deleted += new FTPFileTransferEventHandler(OnFileChanged);
			connection.RenamedFile += new FTPFileRenameEventHandler(OnRenamed);
			connection.CreatedDirectory += new FTPDirectoryEventHandler(OnDirectoryChanged);
			connection.DeletedDirectory += new FTPDirectoryEventHandler(OnDirectoryChanged);
		}

		/// <summary>The cached listing of the path, or null.</summary>
		internal FTPFile[] Get(string path)
		{
			lock (listings)
				return (FTPFile[])listings[Key(path)];
		}

		/// <summary>Forgets the listing of the path.</summary>
		internal void Remove(string path)
		{
			lock (listings)
				listings.Remove(Key(path));
		}

		/// <summary>Forgets all listings.</summary>
		internal void Clear()
		{
			lock (listings)
				listings.Clear();
		}

		/// <summary>Stops caching and forgets all listings.</summary>
		internal void Shutdown()
		{
			connection.DirectoryListed -= new FTPDirectoryListEventHandler(OnDirectoryListed);
			connection.Uploaded -= new FTPFileTransferEventHandler(OnFileChanged);
			connection.Deleted -= new FTPFileTransferEventHandler(OnFileChanged);
			connection.RenamedFile -= new FTPFileRenameEventHandler(OnRenamed);
			connection.CreatedDirectory -= new FTPDirectoryEventHandler(OnDirectoryChanged);
			connection.DeletedDirectory -= new FTPDirectoryEventHandler(OnDirectoryChanged);
			Clear();
		}

		private static string Key(string path)
		{
			if (path == null)
				return "";
			return path.Length > 1 ? path.TrimEnd('/') : path;
		}

		private void OnDirectoryListed(object sender, FTPDirectoryListEventArgs e)
		{
			if (e.Succeeded && e.FileInfos != null && e.DirectoryPath != null
				&& e.DirectoryPath.IndexOfAny(WildcardFilter.WILDCARDS) < 0)
			{
				lock (listings)
					listings[Key(e.DirectoryPath)] = e.FileInfos;
			}
		}

		private void OnFileChanged(object sender, FTPFileTransferEventArgs e)
		{
			Clear();
		}

		private void OnRenamed(object sender, FTPFileRenameEventArgs e)
		{
			Clear();
		}

		private void OnDirectoryChanged(object sender, FTPDirectoryEventArgs e)
		{
			Clear();
		}
	}
}
