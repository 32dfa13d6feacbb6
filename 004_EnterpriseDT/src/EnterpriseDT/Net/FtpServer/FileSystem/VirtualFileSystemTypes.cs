using System;

namespace EnterpriseDT.Net.FtpServer.FileSystem
{
    /// <summary>
    /// The operations a permission grants on files and folders. The "rwx" digits of a folder's
    /// permission code map onto AllRead, AllWrite and AllExecute.
    /// </summary>
    [Flags]
    public enum PermissionBits
    {
        None = 0,
        FileRead = 0x1,
        FileWrite = 0x2,
        FileAppend = 0x4,
        FileDelete = 0x8,
        FileRename = 0x10,
        FileExecute = 0x20,
        DirList = 0x40,
        DirCreate = 0x80,
        DirDelete = 0x100,
        DirRename = 0x200,
        DirChange = 0x400,
        AllRead = FileRead | DirList,
        AllWrite = FileWrite | FileAppend | FileDelete | FileRename | DirCreate | DirDelete | DirRename,
        AllExecute = FileExecute | DirChange,
        All = AllRead | AllWrite | AllExecute
    }

    /// <summary>
    /// How a file is opened for writing.
    /// </summary>
    public enum VirtualFileMode
    {
        Open,
        Create,
        OpenOrCreate,
        Append
    }

    /// <summary>
    /// Base of the errors of the virtual file-system.
    /// </summary>
    public class VirtualFileSystemException : Exception
    {
        /// <summary>
        /// The file the error concerns, where the thrower knows it.
        /// </summary>
        public VirtualFiles.VirtualFile VirtualPath { get; set; }

        public VirtualFileSystemException(string messageFormat, params object[] messageArgs)
            : base(messageArgs != null && messageArgs.Length > 0 ? String.Format(messageFormat, messageArgs) : messageFormat)
        {
        }

        public VirtualFileSystemException(Exception innerException, string messageFormat, params object[] messageArgs)
            : base(messageArgs != null && messageArgs.Length > 0 ? String.Format(messageFormat, messageArgs) : messageFormat, innerException)
        {
        }
    }

    /// <summary>
    /// A file or folder that does not exist.
    /// </summary>
    public class VirtualNotFoundException : VirtualFileSystemException
    {
        public VirtualNotFoundException(string path)
            : base("{0} not found", path)
        {
        }

        public VirtualNotFoundException(Exception innerException, string messageFormat, params object[] messageArgs)
            : base(innerException, messageFormat, messageArgs)
        {
        }
    }

    /// <summary>
    /// An operation that an archive (zip) folder does not allow.
    /// </summary>
    public class VirtualZipFileException : VirtualFileSystemException
    {
        public VirtualZipFileException(string messageFormat, params object[] messageArgs)
            : base(messageFormat, messageArgs)
        {
        }
    }
}
