namespace EnterpriseDT.Net.FtpServer.FileSystem.Windows
{
    /// <summary>
    /// Editor of a folder type whose folders are Windows folders.
    /// </summary>
    public interface IWindowsAdaptorEditor
    {
        /// <summary>
        /// Whether the folder's Windows folder depends on the user logged in (so its Windows
        /// permissions cannot be shown for it as such).
        /// </summary>
        bool IsUserDependent(FileSystemNode node);
    }
}
