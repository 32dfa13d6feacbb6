using System.IO;
using System.Security.AccessControl;

namespace EnterpriseDT.Net.FtpServer.FileSystem.Windows
{
    /// <summary>
    /// Grants Windows accounts rights on folders (through the folder's access-control list).
    /// </summary>
    internal static class AccessRuleHelper
    {
        /// <summary>
        /// Adds a rule for the account to the folder's access-control list; with inherit set, the
        /// rule also applies to the folder's files and subfolders.
        /// </summary>
        internal static void AddDirectorySecurity(string path, string account, FileSystemRights rights, AccessControlType controlType, bool inherit)
        {
            DirectoryInfo directory = new DirectoryInfo(path);
            DirectorySecurity security = directory.GetAccessControl();
            InheritanceFlags inheritance = inherit ? InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit : InheritanceFlags.None;
            security.AddAccessRule(new FileSystemAccessRule(account, rights, inheritance, PropagationFlags.None, controlType));
            directory.SetAccessControl(security);
        }
    }
}
