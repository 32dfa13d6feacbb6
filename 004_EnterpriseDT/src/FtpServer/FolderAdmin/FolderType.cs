namespace FtpServer.FolderAdmin
{
    /// <summary>
    /// The kinds of folder the folder administrator adds: a folder of the virtual file system
    /// only, one mapped to a local (Windows) folder, or one mapped to a network path with macros.
    /// </summary>
    internal enum FolderType
    {
        VirtualFolder,
        WindowsFolder,
        NetworkMacroFolder
    }
}
