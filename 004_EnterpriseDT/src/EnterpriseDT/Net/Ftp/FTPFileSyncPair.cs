#region Using directives

using System;
using System.Runtime.CompilerServices;

#endregion

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// Pairs a local and remote file.
	/// Instances are ordered by directory depth, then by relative path.
	/// </summary>
	public class FTPFileSyncPair: IComparable
    {
        /// <summary>
        /// Relative path of the file from the root sync directory
        /// </summary>
        private string relativePath;

        /// <summary>
        /// The local file
        /// </summary>
        private FTPFile localFile;

        /// <summary>
        /// The remote file
        /// </summary>
        private FTPFile remoteFile;

        /// <summary>
        /// Constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FTPFileSyncPair(string relativePath, FTPFile localFile, FTPFile remoteFile)
        { 
            // relativePath is the key for equality, hashing and ordering, so it must not be null:
            // GetHashCode and Depth both dereference it.
            this.relativePath = relativePath;
            this.localFile = localFile; 
            this.remoteFile = remoteFile; 
        }

        /// <summary>
        /// Get/Set the local file. May be null, if the remote file does not exist locally
        /// </summary>
        public FTPFile LocalFile
        { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return localFile; } 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { localFile = value; } 
        }

        /// <summary>
        /// Get/Set the remote file.
        /// </summary>
        public FTPFile RemoteFile
        { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return remoteFile; } 
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { remoteFile = value; } 
        }

        /// <summary>
        /// Returns the file name - local file if set, else remote
        /// </summary>
        public string Name
        { 
            [MethodImpl(MethodImplOptions.NoInlining)]
            get 
            { 
                // At least one of the two files must be set, otherwise reading Name throws. The
                // local name wins when both exist.
                if (this.localFile == null) {
                    return this.remoteFile.Name; 
                } else {
                    return this.localFile.Name; 
                }
            }
        }

        /// <summary>
        /// Returns the relative path of the file from the root sync directory
        /// </summary>
        public string RelativePath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return relativePath; }
        }

        /// <summary>
        /// Hash code based on the relative path
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode() { return this.relativePath.GetHashCode(); }

        /// <summary>
        /// Pairs are equal if their relative paths are equal
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(Object obj) { return this.relativePath == ((FTPFileSyncPair)obj).relativePath; }

        /// <summary>
        /// Compares by depth, then by relative path
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int CompareTo(Object obj) 
        {
            // Comparing against a non-pair throws InvalidCastException, and a null argument throws
            // when its depth is read.
            FTPFileSyncPair o = (FTPFileSyncPair)obj;
            int thisDepth = this.Depth();
            int oDepth = o.Depth();
            // Depth decides first, so "z.txt" (depth 0) sorts before "a/b.txt" (depth 1) even
            // though "a" is alphabetically earlier.
            if (thisDepth < oDepth) { return -1;} 
            else if (thisDepth > oDepth) { return 1; } 
            else { return String.Compare(this.RelativePath, o.RelativePath); }
        }

        /// <summary>
        /// Depth is a count of sub-directory separator characters
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int Depth()
        {
            int result = 0;
            // Only '/' counts as a separator, so a backslash-separated path has depth 0. For
            // example, "a/b/c.txt" has depth 2 and "x.txt" has depth 0.
            foreach (char c in this.RelativePath) { result += (c == '/') ? 1 : 0; }
            return result;
        }

        /// <summary>
        /// Overridden to print pair details
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString() { return this.RelativePath; }
    }
}
