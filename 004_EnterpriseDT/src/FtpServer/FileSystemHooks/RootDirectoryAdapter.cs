/*
 * Adapter that reports only the exact empty path as an existing directory. Any other path string,
 * including "/", is reported as not existing.
 */
using System.Runtime.CompilerServices;

namespace FtpServer.FileSystemHooks
{
    class RootDirectoryAdapter : EnterpriseDT.Net.FtpServer.FileSystem.FileSystemAdapter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RootDirectoryAdapter()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool DirectoryExists(EnterpriseDT.Net.FtpServer.Core.ISession session, EnterpriseDT.Net.FtpServer.FileSystem.IFileSystemNode node, string path)
        {
            return path == "";
        }
    }
}
