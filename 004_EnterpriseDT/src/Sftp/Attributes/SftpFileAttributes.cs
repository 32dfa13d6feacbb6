using System;
using System.Text;
using EnterpriseDT.Net.Ssh.Tallelio.SSHC;

namespace Sftp.Attributes
{
    /// <summary>
    /// The attributes of a file in SFTP version 3 (ATTRS): flags, then the size, owner ids,
    /// permissions (the file type bits and rwx bits of a Unix mode) and access and modify times
    /// that the flags announce. The user and group names serve the long name of a listing.
    /// </summary>
    internal class SftpFileAttributes
    {
        internal const int SizeFlag = 0x1;
        internal const int UidGidFlag = 0x2;
        internal const int PermissionsFlag = 0x4;
        internal const int TimesFlag = 0x8;
        internal const int ExtendedFlag = unchecked((int)0x80000000);

        private const int DirectoryType = 0x4000;
        private const int FileType = 0x8000;
        private const int LinkType = 0xA000;
        private const int TypeMask = 0xF000;

        internal static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private int flags;
        private long size;
        private int uid, gid;
        private int permissions;
        private int accessTime, modifyTime;

        internal string User = "";
        internal string Group = "";

        internal SftpFileAttributes()
        {
        }

        /// <summary>
        /// Reads the attributes of a request; extended pairs are read and dropped.
        /// </summary>
        internal SftpFileAttributes(SSHDataReader reader)
        {
            flags = reader.ReadInt32();
            if ((flags & SizeFlag) != 0)
                size = reader.ReadInt64();
            if ((flags & UidGidFlag) != 0)
            {
                uid = reader.ReadInt32();
                gid = reader.ReadInt32();
                User = uid.ToString();
                Group = gid.ToString();
            }
            if ((flags & PermissionsFlag) != 0)
                permissions = reader.ReadInt32();
            if ((flags & TimesFlag) != 0)
            {
                accessTime = reader.ReadInt32();
                modifyTime = reader.ReadInt32();
            }
            if ((flags & ExtendedFlag) != 0)
            {
                int count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    reader.ReadString();
                    reader.ReadString();
                }
            }
        }

        internal long Size
        {
            get { return size; }
            set
            {
                size = value;
                flags |= SizeFlag;
            }
        }

        /// <summary>
        /// The mode: the file type and permission bits.
        /// </summary>
        internal int Permissions
        {
            get { return permissions; }
            set
            {
                permissions = value;
                flags |= PermissionsFlag;
            }
        }

        internal int GetUid()
        {
            return uid;
        }

        internal int GetGid()
        {
            return gid;
        }

        /// <summary>
        /// Sets the owner's user and group ids (SFTP 3 sets both together).
        /// </summary>
        internal void SetOwnerIds(int userId, int groupId)
        {
            uid = userId;
            gid = groupId;
            flags |= UidGidFlag;
        }

        /// <summary>
        /// The modify time in seconds since 1970.
        /// </summary>
        internal int GetModifyTime()
        {
            return modifyTime;
        }

        internal int GetAccessTime()
        {
            return accessTime;
        }

        internal void SetAccessTime(int seconds)
        {
            accessTime = seconds;
            flags |= TimesFlag;
        }

        internal bool IsSymbolicLink()
        {
            return (permissions & TypeMask) == LinkType;
        }

        /// <summary>
        /// The owner's read, write and execute bits.
        /// </summary>
        internal bool IsReadable()
        {
            return (permissions & 0x100) != 0;
        }

        internal bool IsWritable()
        {
            return (permissions & 0x80) != 0;
        }

        internal bool IsExecutable()
        {
            return (permissions & 0x40) != 0;
        }

        internal bool HasTimes()
        {
            return (flags & TimesFlag) != 0;
        }

        internal bool HasPermissions()
        {
            return (flags & PermissionsFlag) != 0;
        }

        internal int GetPermissions()
        {
            return permissions;
        }

        /// <summary>
        /// The modify time in UTC.
        /// </summary>
        internal DateTime GetModifyDate()
        {
            return UnixEpoch.AddSeconds((uint)modifyTime);
        }

        /// <summary>
        /// Sets the access and modify times (seconds since 1970).
        /// </summary>
        internal void SetModifyTime(int seconds)
        {
            accessTime = modifyTime = seconds;
            flags |= TimesFlag;
        }

        internal void SetDirectory(bool directory)
        {
            if (directory)
                SetType(DirectoryType);
        }

        internal void SetFile(bool file)
        {
            if (file)
                SetType(FileType);
        }

        private void SetType(int type)
        {
            permissions = (permissions & ~TypeMask) | type;
            flags |= PermissionsFlag;
        }

        internal bool IsDirectory()
        {
            return (permissions & TypeMask) == DirectoryType;
        }

        /// <summary>
        /// Sets the rwx bits from their text form, such as "rwxr-xr-x".
        /// </summary>
        internal void SetPermissionString(string text)
        {
            int bits = 0;
            for (int i = 0; i < 9 && i < text.Length; i++)
            {
                if (text[i] != '-')
                    bits |= 1 << (8 - i);
            }
            permissions = (permissions & TypeMask) | bits;
            flags |= PermissionsFlag;
        }

        /// <summary>
        /// The type letter and rwx bits as "ls -l" shows them, such as "drwxr-xr-x".
        /// </summary>
        internal string GetPermissionString()
        {
            StringBuilder text = new StringBuilder(IsDirectory() ? "d" : IsSymbolicLink() ? "l" : "-");
            string letters = "rwxrwxrwx";
            for (int i = 0; i < 9; i++)
                text.Append((permissions & (1 << (8 - i))) != 0 ? letters[i] : '-');
            return text.ToString();
        }

        internal byte[] ToBytes()
        {
            SshDataWriter writer = new SshDataWriter();
            writer.WriteInt32(flags & ~ExtendedFlag);
            if ((flags & SizeFlag) != 0)
                writer.WriteInt64(size);
            if ((flags & UidGidFlag) != 0)
            {
                writer.WriteInt32(uid);
                writer.WriteInt32(gid);
            }
            if ((flags & PermissionsFlag) != 0)
                writer.WriteInt32(permissions);
            if ((flags & TimesFlag) != 0)
            {
                writer.WriteInt32(accessTime);
                writer.WriteInt32(modifyTime);
            }
            return writer.ToByteArray();
        }

        public override string ToString()
        {
            StringBuilder text = new StringBuilder("flags=").Append(flags);
            if ((flags & SizeFlag) != 0)
                text.Append(",size=").Append(size);
            if ((flags & PermissionsFlag) != 0)
                text.Append(",permissions=").Append(GetPermissionString());
            if ((flags & TimesFlag) != 0)
                text.Append(",mtime=").Append(GetModifyDate().ToString("u"));
            return text.ToString();
        }
    }
}
