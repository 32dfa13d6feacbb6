/*
 * Windows folder adapter whose node configuration can come from an optional callback. It falls
 * back to the base adapter's configuration when no callback is set or the callback returns null.
 * ResolvePath gives the base result directly and bypasses the callback.
 */
using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Net.FtpServer.FileSystem;
using System.Runtime.CompilerServices;

namespace FtpServer.WindowsFolders
{
    class FolderConfigAdapter : EnterpriseDT.Net.FtpServer.FileSystem.Windows.FolderAdapter
    {

        public delegate string NodeConfigurationHandler(ISession session, IFileSystemNode node, string path);

        /// <summary>
        /// This is a public field, so it is read again on every GetNodeConfiguration call.
        /// Replacing it takes effect at the next lookup.
        /// </summary>
        public NodeConfigurationHandler ConfigurationCallback;

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetNodeConfiguration(ISession session, IFileSystemNode node, string path)
        {
            if (ConfigurationCallback != null)
            {
                string text = ConfigurationCallback(session, node, path);
                // Only null falls through to the base lookup. Any other string the callback
                // returns, including an empty one, is used as is.
                if (text != null)
                {
                    return text;
                }
            }
            return base.GetNodeConfiguration(session, node, path);
        }

        /// <summary>
        /// The node's own configuration (its folder), as it is without the callback.
        /// </summary>
        internal string ResolvePath(ISession session, IFileSystemNode node, string path)
        {
            return base.GetNodeConfiguration(session, node, path);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FolderConfigAdapter()
        {
        }
    }
}
