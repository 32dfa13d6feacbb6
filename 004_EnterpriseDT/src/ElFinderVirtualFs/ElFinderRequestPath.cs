using EnterpriseDT.Net.FtpServer.Extensions.ElFinder;

namespace ElFinderVirtualFs
{
    /// <summary>
    /// A target of the virtual file system: the virtual file, its volume and the path shown to
    /// the client.
    /// </summary>
    internal class ElFinderRequestPath : FullPath
    {
        private readonly Directories2.VirtualFile virtualPath;

        internal ElFinderRequestPath(Directories2.VirtualFile virtualPath, Root root, string relativePath)
            : base(root, relativePath)
        {
            this.virtualPath = virtualPath;
        }

        internal Directories2.VirtualFile VirtualPath
        {
            get { return virtualPath; }
        }

        internal string Name
        {
            get { return virtualPath.Name; }
        }

        internal string GetFullPath()
        {
            return virtualPath.GetFullPath();
        }
    }
}
