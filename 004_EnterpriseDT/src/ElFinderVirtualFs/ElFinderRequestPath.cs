using EnterpriseDT.Net.FtpServer.Extensions.ElFinder;

namespace ElFinderVirtualFs
{
    /// <summary>
    /// A target of the virtual file system: the virtual file, its volume and the path shown to
    /// the client.
    /// </summary>
    internal class ElFinderRequestPath : FullPath
    {
        private readonly VirtualFiles.VirtualFile virtualPath;

        internal ElFinderRequestPath(VirtualFiles.VirtualFile virtualPath, Root root, string relativePath)
            : base(root, relativePath)
        {
            this.virtualPath = virtualPath;
        }

        internal VirtualFiles.VirtualFile VirtualPath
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
