using System;
using System.Collections.Generic;
using System.IO;

namespace EnterpriseDT.Net.FtpServer.FileSystem
{
	/// <summary>
	/// Provides the essential file information for an object in the
	/// file system to the FTP server.
	/// This class is similar to System.IO.FileInfo class, but
	/// provides additional support for aspects relating to Unix such
	/// as the lastWrite time and file ownership / groups and permissions.
	/// </summary>
	[Serializable]
	public class VirtualFileInfo
	{
		/// <summary>
		/// Permission string that callers may assign to files for which IsFileExecutable returns
		/// true.
		/// </summary>
		internal static string EXE_DEFAULT_PERMS     = "rwxr-xr-x";
		/// <summary>
		/// Permission string that callers may assign to files for which IsFileExecutable returns
		/// false.
		/// </summary>
		internal static string NON_EXE_DEFAULT_PERMS = "rw-r--r--";

		/// <summary>
		/// Static, so it is shared by all instances and is not part of the serialized state.
		/// </summary>
		private static Dictionary<string,string> executableExtensions;

		static VirtualFileInfo()
		{
			executableExtensions = new Dictionary<string,string>();
			executableExtensions["EXE"] = "EXE";
			executableExtensions["MSI"] = "MSI";
			executableExtensions["BAT"] = "BAT";
			executableExtensions["CMD"] = "CMD";
		}

		/// <summary>
		/// Creates an empty <see cref="VirtualFileInfo"/> object.
		/// </summary>
		public VirtualFileInfo()
		{
		}

		/// <summary>
		/// Creates a <see cref="VirtualFileInfo"/> object for a folder of the given name, created
		/// and modified now.
		/// </summary>
		public VirtualFileInfo(string name) : this(name, true, 0, DateTime.Now, DateTime.Now, null)
		{
		}
		
		/// <summary>
		/// Creates a <see cref="VirtualFileInfo"/> object from the
		/// specified values.
		/// </summary>
		/// <param name="name">
		/// The name of the file.
		/// </param>
		/// <param name="isDirectory">
		/// Specifies if the file represents a directory.
		/// </param>
		/// <param name="length">
		/// The size (bytes) of the file.
		/// </param>
		/// <param name="isHidden">
		/// Specifies if the file is hidden.
		/// </param>
		/// <param name="creationTime">
		/// The file creation time.
		/// </param>
		/// <param name="lastWriteTime">
		/// The file last modification time.
		/// </param>
		/// <param name="tag">
		/// An optional associated object.
		/// </param>
		public VirtualFileInfo(
			string name,
			bool isDirectory,
			long length,
			bool isHidden,
			DateTime creationTime,
			DateTime lastWriteTime,
			object tag
			)
		{
			// Name, length and flags are stored directly, but the two times go through the
			// property setters so their DateTimeKind is normalised. The setters are virtual, so a
			// subclass override runs before the subclass constructor body.
			this.name = name;
			this.isDirectory = isDirectory;
			this.length = length;
			this.isHidden = isHidden;
			CreationTime = creationTime;
			LastWriteTime = lastWriteTime;
			this.tag = tag;
		}


		/// <summary>
		/// Creates a <see cref="VirtualFileInfo"/> object from the
		/// specified values.
		/// </summary>
		/// <param name="name">
		/// The name of the file.
		/// </param>
		/// <param name="isDirectory">
		/// Specifies if the file represents a directory.
		/// </param>
		/// <param name="length">
		/// The size (bytes) of the file.
		/// </param>
		/// <param name="creationTime">
		/// The file creation time.
		/// </param>
		/// <param name="lastWriteTime">
		/// The file last modification time.
		/// </param>
		/// <param name="tag">
		/// An optional associated object.
		/// </param>
		public VirtualFileInfo(
			string name,
			bool isDirectory,
			long length,
			DateTime creationTime,
			DateTime lastWriteTime,
			object tag
			) : this(name, isDirectory, length, false, creationTime, lastWriteTime, tag)
		{
		}

		/// <summary>
		/// Creates a <see cref="VirtualFileInfo"/> object from the
		/// specified values.  Same as calling the constructor with
		/// isDirectory = false.
		/// </summary>
		/// <param name="name">
		/// The name of the file.
		/// </param>
		/// <param name="length">
		/// The size (bytes) of the file.
		/// </param>
		/// <param name="isHidden">
		/// Specifies if the file is hidden.
		/// </param>
		/// <param name="creationTime">
		/// The file creation time.
		/// </param>
		/// <param name="lastWriteTime">
		/// The file last modification time.
		/// </param>
		/// <param name="tag">
		/// An optional associated object.
		/// </param>
		public VirtualFileInfo(
			string name,
			long length,
			bool isHidden,
			DateTime creationTime,
			DateTime lastWriteTime,
			object tag
			) : this(name, false, length, isHidden, creationTime, lastWriteTime, tag)
		{
		}
		
		/// <summary>
		/// Creates a <see cref="VirtualFileInfo"/> object from the
		/// specified values.  Same as calling the constructor with
		/// isDirectory = false and isHidden = false.
		/// </summary>
		/// <param name="name">
		/// The name of the file.
		/// </param>
		/// <param name="length">
		/// The size (bytes) of the file.
		/// </param>
		/// <param name="creationTime">
		/// The file creation time.
		/// </param>
		/// <param name="lastWriteTime">
		/// The file last modification time.
		/// </param>
		/// <param name="tag">
		/// An optional associated object.
		/// </param>
		public VirtualFileInfo(
			string name,
			long length,
			DateTime creationTime,
			DateTime lastWriteTime,
			object tag
			) : this(name, false, length, false, creationTime, lastWriteTime, tag)
		{
		}

		/// <summary>
		/// The file name.
		/// </summary>
		public virtual string Name
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
		}


		/// <summary>
		/// Identifies if a file is an executable.
		/// </summary>
		public virtual bool IsExecutable
		{
			get
			{
				// Name is null after the parameterless constructor, so this throws until Name is
				// set.
				return IsFileExecutable(name);
			}
		}

		/// <summary>
		/// Identifies if the specified filename is an executable file.
		/// </summary>
		/// <param name="filename">The name of the file to check.</param>
		/// <returns>True if the file is an executable file; false otherwise.</returns>
		internal static bool IsFileExecutable(string filename)
		{
			// Upper-casing first makes the lookup ignore case, so "setup.msi" and "SETUP.MSI" are
			// treated alike.
			filename = filename.ToUpper();
			string extension = Path.GetExtension(filename).TrimStart('.');

			// Any extension not in the table, or no extension at all, returns false.
			if ( executableExtensions.ContainsKey(extension) )
			{
				return true;
			}
			else
			{
				return false;
			}
				
		}


		/// <summary>
		/// Identifies if the file represents a directory.
		/// </summary>
		public virtual bool IsDirectory
		{
			get
			{
				return isDirectory;
			}
			set
			{
				isDirectory = value;
			}
		}

		
		/// <summary>
		/// The file length.
		/// </summary>
		public virtual long Length
		{
			get
			{
				return length;
			}
			set
			{
				length = value;
			}
		}

		/// <summary>
		/// Identifies if the file is hidden.
		/// </summary>
		public bool IsHidden
		{
			get
			{
				return isHidden;
			}
			set
			{
				isHidden = value;
			}
		}

		
		/// <summary>
		/// The file creation time.
		/// </summary>
		public virtual DateTime CreationTime
		{
			get
			{
				return createdTime;
			}
			set
			{
				// The stored value always has Kind Local. Unspecified is taken to be local
				// already, so the clock value is kept. Utc is converted: on a UTC+2 machine, 10:00
				// Utc is stored as 12:00 Local, while 10:00 Unspecified is stored as 10:00 Local.
				// Before any set, the field is default(DateTime) with Kind Unspecified.
				if (value.Kind == DateTimeKind.Unspecified)
				{
					createdTime = DateTime.SpecifyKind(value, DateTimeKind.Local);
				}
				else if (value.Kind == DateTimeKind.Utc)
				{
					createdTime = value.ToLocalTime();
				}
				else
				{
					createdTime = value;
				}
			}
		}


		/// <summary>
		/// The last modification time.
		/// </summary>
		public virtual DateTime LastWriteTime
		{
			get
			{
				return lastWriteTime;
			}
			set
			{
				// Same normalisation as CreationTime: Unspecified is relabelled as Local, Utc is
				// converted to local time, and Local is kept unchanged.
				if (value.Kind == DateTimeKind.Unspecified)
				{
					lastWriteTime = DateTime.SpecifyKind(value, DateTimeKind.Local);
				}
				else if (value.Kind == DateTimeKind.Utc)
				{
					lastWriteTime = value.ToLocalTime();
				}
				else
				{
					lastWriteTime = value;
				}
			}
		}

		/// <summary>
		/// An associated object that is used when this object is
		/// used as an output file in a file transfer.
		/// </summary>
		public virtual object Tag
		{
			get
			{
				return tag;
			}
			set
			{
				tag = value;
			}
		}

		/// <summary>
		/// The file permissions
		/// </summary>
		public virtual Permissions Permissions
		{
			get
			{
				// Null unless assigned; nothing here supplies a default permission set.
				return permissions;
			}
			set
			{
				permissions = value;
			}
		}

		/// <summary>
		/// The owner of the file.
		/// </summary>
		public virtual Guid OwnerID
		{
			get
			{
				return ownerID;
			}
			set
			{
				ownerID = value;
			}
		}

		/// <summary>
		/// The primary group owner.
		/// </summary>
		public virtual Guid GroupID
		{
			get
			{
				return groupID;
			}
			set
			{
				groupID = value;
			}
		}

		/// <summary>
		/// Returns the name of this file
		/// </summary>
		public override string ToString()
		{
			// Null when no name has been set.
			return name;
		}


		string name;
		bool isDirectory;
		long length;
		bool isHidden;
		DateTime createdTime;
		DateTime lastWriteTime;
		object tag;
		Permissions permissions;
		Guid ownerID;
		Guid groupID;
	}
}
