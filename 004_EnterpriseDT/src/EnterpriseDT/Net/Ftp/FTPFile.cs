using System;
using System.Text;

namespace EnterpriseDT.Net.Ftp
{
	/// <summary>
	/// One entry of a directory listing: a file, a directory or a link, local or remote.
	/// </summary>
	public class FTPFile
	{
		/// <summary>Type of a file-system whose listing format is not known.</summary>
		public const int UNKNOWN = -1;
		/// <summary>Type of a Windows (DOS-style) listing.</summary>
		public const int WINDOWS = 0;
		/// <summary>Type of a Unix (ls -l style) listing.</summary>
		public const int UNIX = 1;

		private int type = UNKNOWN;
		private string raw;
		private string name;
		private string path;
		private long size;
		private bool dir;
		private bool link;
		private string linkedName;
		private string owner;
		private string group;
		private string permissions;
		private int linkCount = 1;
		private DateTime lastModified;
		private DateTime created = DateTime.MinValue;
		private FTPFile[] children;

		/// <summary>An entry with name, size, directory flag and modification time.</summary>
		public FTPFile(string name, long size, bool dir, DateTime lastModified)
			: this(name, size, dir, lastModified, null)
		{
		}

		/// <summary>An entry with its full path as well.</summary>
		public FTPFile(string name, long size, bool dir, DateTime lastModified, string path)
		{
			this.name = name;
			this.raw = name;
			this.size = size;
			this.dir = dir;
			this.lastModified = lastModified;
			this.path = path;
		}

		/// <summary>An entry parsed from the raw listing line of a file-system of the given type.</summary>
		public FTPFile(int type, string raw, string name, long size, bool dir, ref DateTime lastModified)
			: this(name, size, dir, lastModified, null)
		{
			this.type = type;
			this.raw = raw;
		}

		/// <summary>Listing type (UNIX, WINDOWS or UNKNOWN).</summary>
		public int Type { get { return type; } }

		/// <summary>The listing line this entry was parsed from.</summary>
		public string Raw { get { return raw; } }

		/// <summary>Name of the file without its directory.</summary>
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>Full path of the file (null if not known).</summary>
		public string Path
		{
			get { return path; }
			set { path = value; }
		}

		/// <summary>Size in bytes (for directories listed recursively, the size of their content).</summary>
		public long Size
		{
			get { return size; }
			set { size = value; }
		}

		/// <summary>True for a directory.</summary>
		public bool Dir
		{
			get { return dir; }
			set { dir = value; }
		}

		/// <summary>True for a directory.</summary>
		public bool IsDirectory { get { return dir; } }

		/// <summary>True for a symbolic link.</summary>
		public bool Link
		{
			get { return link; }
			set { link = value; }
		}

		/// <summary>Target of a symbolic link.</summary>
		public string LinkedName
		{
			get { return linkedName; }
			set { linkedName = value; }
		}

		/// <summary>Owner's name.</summary>
		public string Owner
		{
			get { return owner; }
			set { owner = value; }
		}

		/// <summary>Group's name.</summary>
		public string Group
		{
			get { return group; }
			set { group = value; }
		}

		/// <summary>Permissions as listed, e.g. "rwxr-xr-x".</summary>
		public string Permissions
		{
			get { return permissions; }
			set { permissions = value; }
		}

		/// <summary>Number of hard links.</summary>
		public int LinkCount
		{
			get { return linkCount; }
			set { linkCount = value; }
		}

		/// <summary>Time of the last modification.</summary>
		public DateTime LastModified
		{
			get { return lastModified; }
			set { lastModified = value; }
		}

		/// <summary>Time of creation (MinValue if not known).</summary>
		public DateTime Created
		{
			get { return created; }
			set { created = value; }
		}

		/// <summary>Entries of a directory listed recursively (null otherwise).</summary>
		public FTPFile[] Children
		{
			get { return children; }
			set { children = value; }
		}

		/// <summary>A readable summary of the entry.</summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(dir ? "d " : "- ").Append(name).Append(" ").Append(size).Append(" ").Append(lastModified.ToString("s"));
			if (link && linkedName != null)
				sb.Append(" -> ").Append(linkedName);
			return sb.ToString();
		}
	}
}
