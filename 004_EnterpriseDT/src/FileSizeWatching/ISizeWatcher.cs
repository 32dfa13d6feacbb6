using System;
using TransferEvents;

namespace FileSizeWatching
{
    /// <summary>
    /// Keeps the size of a folder's files up to date while sessions are attached to it.
    /// </summary>
    public interface ISizeWatcher : IDisposable
    {
        /// <summary>
        /// Whether Size holds a completed count.
        /// </summary>
        bool IsAvailable { get; }

        long Size { get; }

        event SizeEventHandler SizeUpdated;

        void AddDisposed(EventHandler handler);

        void RemoveDisposed(EventHandler handler);

        /// <summary>
        /// Starts watching for a session; the first attachment counts the size.
        /// </summary>
        void Attach();

        /// <summary>
        /// Stops watching for a session; the watcher is disposed when the last one releases it.
        /// </summary>
        void Release();
    }
}
