/*
 * Carries the listing details of one virtual file or folder: name, kind, size, times, an opaque
 * tag, and optional permissions with owner and group. The constructor overloads differ only in
 * defaults. Those taking a length make a file, those without make a directory of length 0, and
 * those without times stamp both with DateTime.Now. Executable status comes from the name's
 * extension.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace EnterpriseDT.Net.FtpServer.FileSystem
{
	public class VirtualFileInfo
	{
		/// <summary>
		/// Keys are upper-case extensions with the dot, matched against the upper-cased name.
		/// </summary>
		private static Dictionary<string, string> executableExtensions;
		/// <summary>
		/// rwx-style listing strings: owner rwx and others r-x for folders, owner rw- and others
		/// r-- for files.
		/// </summary>
		internal static string DefaultDirectoryPermissionCode = "rwxr-xr-x";
		internal static string DefaultFilePermissionCode = "rw-r--r--";

		static VirtualFileInfo()
		{
			executableExtensions = new Dictionary<string, string>();
			executableExtensions[".EXE"] = ".EXE";
			executableExtensions[".MSI"] = ".MSI";
			executableExtensions[".BAT"] = ".BAT";
			executableExtensions[".CMD"] = ".CMD";
		}

		string name;
		bool isDirectory;
		long length;
		DateTime creationTime;
		DateTime lastWriteTime;
		object tag;
		/// <summary>
		/// No constructor sets these three, so they stay null and Guid.Empty until assigned.
		/// </summary>
		Permissions permissions;
		Guid ownerID;
		Guid groupID;

		public VirtualFileInfo()
		{
		}

		/// <summary>
		/// The full constructor; every other overload chains here.
		/// </summary>
		public VirtualFileInfo(string name, bool isDirectory, long length, DateTime createdTime, DateTime modifiedTime, object tag)
		{
			this.name = name;
			this.isDirectory = isDirectory;
			this.length = length;
			this.creationTime = createdTime;
			this.lastWriteTime = modifiedTime;
			this.tag = tag;
		}

		public VirtualFileInfo(string name, long length, DateTime createdTime, DateTime modifiedTime, object tag)	: this(name, false, length, createdTime, modifiedTime, tag)
		{
		}

		public VirtualFileInfo(string name, long length, DateTime createdTime, DateTime modifiedTime)	: this(name, false, length, createdTime, modifiedTime, null)
		{
		}

		public VirtualFileInfo(string name, DateTime createdTime, DateTime modifiedTime, object tag) : this(name, true, 0, createdTime, modifiedTime, tag)
		{
		}

		public VirtualFileInfo(string name, DateTime createdTime, DateTime modifiedTime) : this(name, true, 0, createdTime, modifiedTime, null)
		{
		}

		public VirtualFileInfo(string name, long length, object tag) : this(name, false, length, DateTime.Now, DateTime.Now, tag)
		{
		}

		public VirtualFileInfo(string name, long length) : this(name, false, length, DateTime.Now, DateTime.Now, null)
		{
		}

		public VirtualFileInfo(string name, object tag) : this(name, true, 0, DateTime.Now, DateTime.Now, tag)
		{
		}

		public VirtualFileInfo(string name) : this(name, true, 0, DateTime.Now, DateTime.Now, null)
		{
		}



		public virtual string Name
		{
			get { return name; }
			set { name = value; }
		}

		public virtual bool IsExecutable
		{
			get { return HasExecutableExtension(name); }
		}

		/// <summary>
		/// Example: "setup.exe" becomes "SETUP.EXE" and its extension ".EXE" is found, so this
		/// returns true. A name without a dot gives an empty extension and false. A null name
		/// throws at ToUpper.
		/// </summary>
		internal static bool HasExecutableExtension(string p)
		{
			p = p.ToUpper();
			string ext = Path.GetExtension(p);
			return executableExtensions.ContainsKey(ext);
		}

		public virtual bool IsDirectory
		{
			get { return isDirectory; }
			set { isDirectory = value; }
		}

		public virtual long Length
		{
			get { return length; }
			set { length = value; }
		}

		public virtual DateTime CreationTime
		{
			get { return creationTime; }
			set { creationTime = value; }
		}

		public virtual DateTime LastWriteTime
		{
			get { return lastWriteTime; }
			set { lastWriteTime = value; }
		}

		public virtual object Tag
		{
			get { return tag; }
			set { tag = value; }
		}

		public virtual Permissions Permissions
		{
			get { return permissions; }
			set { permissions = value; }
		}

		public virtual Guid OwnerID
		{
			get { return ownerID; }
			set { ownerID = value; }
		}

		public virtual Guid GroupID
		{
			get { return groupID; }
			set { groupID = value; }
		}

		public override string ToString()
		{
			return name;
		}
	}
}
