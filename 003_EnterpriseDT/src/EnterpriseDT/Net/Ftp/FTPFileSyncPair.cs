using System;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// Stores an FTPFile from a &#8220;local&#8221; perspective, paired together
	/// with other FTPFile object from a &#8220;remote&#8221; perspective.
	/// </summary>
	public class FTPFileSyncPair : IComparable
	{
		/// <summary>
		/// create a file-pair consisting of a local file and it's
		/// equivalent remote one
		/// </summary>
		/// <param name="relativePath">
		/// the path from the synchronized local and remote roots to the sync
		/// pair (it should not contain any leading dir seperator)
		/// </param>
		/// <param name="localFile">the local file in the pair</param>
		/// <param name="remoteFile">the remote file in the pair</param>
		public FTPFileSyncPair(string relativePath, 
			FTPFile localFile, FTPFile remoteFile)
		{
			theRelativePath = relativePath;
			theLocalFile = localFile;
			theRemoteFile = remoteFile;
		}

		/// <summary>
		/// the local file in the file-pair. May be null if the local
		/// file has been deleted, but not reported as such yet
		/// </summary>
		public FTPFile LocalFile 
		{
			get
			{
				return theLocalFile;
			}
			set
			{
				theLocalFile = value;
			}
		}

		/// <summary>
		/// the remote file in the file-pair. May be null if the remote
		/// file has been deleted, but not reported as such yet
		/// </summary>
		public FTPFile RemoteFile
		{
			get
			{
				return theRemoteFile;
			}
			set
			{
				theRemoteFile = value;
			}
		}

		/// <summary>
		/// returns the file-name for this file-pair
		/// </summary>
		public string Name
		{
			get
			{
				// Uses the remote file's name only when the local file is null. If both files are
				// null, this throws a NullReferenceException.
				return (theLocalFile == null) ? theRemoteFile.Name 
																			: theLocalFile.Name;
			}
		}

		/// <summary>
		/// returns the path from the synchronized local and remote roots
		/// to the sync pair (it should not contain any leading dir seperator)
		/// </summary>
		public string RelativePath
		{
			get
			{
				return theRelativePath;
			}
		}

		/// <summary>
		/// compute the hashcode, by hashing the relative path only (since this
		/// is guaranteed to be unique to this pair).
		/// </summary>
		public override int GetHashCode() 
		{
			// Hashing only the relative path keeps the hash in step with Equals. Replacing
			// LocalFile or RemoteFile later does not change where the pair sits in a Hashtable.
			return theRelativePath.GetHashCode();
		}

		/// <summary>
		/// compute equality among file-pairs, by simply comparing the relative
		/// paths (as they are guaranteed to be unique)
		/// </summary>
		public override bool Equals(object obj) 
		{
			// The cast throws InvalidCastException when obj is not a pair, and a null obj throws
			// NullReferenceException.
			return theRelativePath == ((FTPFileSyncPair)obj).theRelativePath;
		}
		
		/// <summary>
		/// sorts this FTPFileSyncPair object with another.
		/// </summary>
		public int CompareTo(Object obj) 
		{
			FTPFileSyncPair pair = (FTPFileSyncPair)obj;
			
			// Shallower pairs sort first, so a directory comes before its contents. For example,
			// "z" (depth 0) sorts before "a/b" (depth 1).
			int depth = Depth;
			int pairDepth = pair.Depth;
			if (depth < pairDepth)
				return -1;
			if (depth > pairDepth)
				return 1;
			// Only pairs at equal depth are ordered by a culture-sensitive comparison of their
			// relative paths.
			return String.Compare(RelativePath, pair.RelativePath);
		}
		
		/// <summary>
		/// the directory-nesting depth of this file-pair
		/// </summary>
		private int Depth
		{
			get
			{
				// Only '/' separators are counted, so "a/b/c" has depth 2 and a backslash adds
				// nothing.
				int depth = 0;
				foreach (char ch in RelativePath)
					depth += (ch == '/' ? 1 : 0);
				return depth;
			}
		}

		/// <summary>
		/// formats the file pair as a string
		/// </summary>
		public override string ToString()
		{
			return theRelativePath;
		}
		
		// our attribs
		private string theRelativePath;
		private FTPFile theLocalFile;
		private FTPFile theRemoteFile;
	}
}
