/*
 * Keeps a cached total size for one directory and raises SizeUpdated when it changes, using a
 * background DirectorySizeCalculator together with a FileSystemWatcher. The first Attach starts a
 * calculation, and the watcher stays closed while it runs. OnSizeCalculated then stores the
 * result, marks the size available, reopens the watcher and fires the event. Created, changed or
 * deleted entries, and renames across directories, mark the size unavailable and start a one-shot
 * 3-second timer whose expiry calls UpdateSize again. Attach and Release count users, and the last
 * Release disposes the watcher, stopping the calculator and timer.
 */
using EnterpriseDT.Net.FtpServer.FileSystem;
using EnterpriseDT.Util.Debug;
using DirectorySizing;
using TransferEvents;
using System;
using System.IO;
using System.Timers;
namespace FileSizeWatching
{
    class WindowsSizeWatcher : ISizeWatcher
    {
        Logger log; 
        ILogTag logTag; 
        /// <summary>
        /// Counts Attach calls not yet matched by Release; only the first Attach starts a
        /// calculation.
        /// </summary>
        int attachCount; 
        object syncLock; 
        string watchedPath; 
        Timer recalculationTimer; 
        /// <summary>
        /// True from the moment a recalculation is scheduled until its result or error arrives;
        /// while true, TiggerUpdate does not restart the timer.
        /// </summary>
        bool calculationPending; 
        FileSystemWatcher watcher; 
        DirectorySizeCalculator calculator; 
        long previousSize; 
        long currentSize; 
        /// <summary>
        /// True only while currentSize reflects the latest completed walk and no change has been
        /// seen since.
        /// </summary>
        bool available; 
        bool disposed; 
        SizeEventHandler sizeUpdated; 
        EventHandler disposedHandler; 
        public WindowsSizeWatcher(ILogTag tag, string directory)
        {
            log = Logger.GetLogger("WindowsSizeWatcher");
            syncLock = new object();
            logTag = tag;
            watchedPath = directory;
            calculator = new DirectorySizeCalculator(tag, directory);
            log.Debug("Created watcher {0}", directory);
        }
        public string Path
        {
            get { return watchedPath; }
        }
        public bool IsAvailable
        {
            get 
            {
                lock(syncLock)
                {
                    return available;
                }
            }
        }
        /// <summary>
        /// Returns the last calculated total, even while IsAvailable is false.
        /// </summary>
        public long Size
        {
            get 
            {
                lock(syncLock)
                {
                    return currentSize;
                }
            }
        }
        public event SizeEventHandler SizeUpdated
        {
            add { sizeUpdated += value; }
            remove { sizeUpdated -= value; }
        }
        public void AddDisposed(EventHandler handler)
        {
            disposedHandler += handler;
        }
        public void RemoveDisposed(EventHandler handler)
        {
            disposedHandler -= handler;
        }
        public void Dispose()
        {
            lock(syncLock)
            {
                // The disposed flag is tested and set under the lock, so a second Dispose returns
                // at once.
                if (disposed)
                {
                    return;
                }
                disposed = true;
            }
            log.Debug("Disposing watcher {0}", watchedPath);
            // Called outside the lock blocks; Stop waits for the worker thread, whose callback
            // OnSizeCalculated also locks syncLock.
            calculator.Stop();
            lock(syncLock)
            {
                if (recalculationTimer != null)
                {
                    recalculationTimer.Stop();
                    recalculationTimer.Dispose();
                    recalculationTimer = null;
                }
            }
            if (watcher != null)
            {
                CloseWatcher();
            }
            if (disposedHandler != null)
            {
                disposedHandler(this, new System.EventArgs());
            }
        }
        void CreateWinWatcher()
        {
            log.Debug("Creating Windows watcher for {0}", watchedPath);
            watcher = new FileSystemWatcher(watchedPath);
            watcher.Created += new FileSystemEventHandler(OnCreated);
            watcher.Changed += new FileSystemEventHandler(OnChanged);
            watcher.Renamed += new RenamedEventHandler(OnRenamed);
            watcher.Deleted += new FileSystemEventHandler(OnDeleted);
            watcher.EnableRaisingEvents = true;
        }
        void CloseWatcher()
        {
            log.Debug("Disposing of Windows watcher for {0}", watchedPath);
            watcher.EnableRaisingEvents = false;
            // Removing a newly created delegate works because delegates with the same target and
            // method compare equal.
            watcher.Created -= new FileSystemEventHandler(OnCreated);
            watcher.Changed -= new FileSystemEventHandler(OnChanged);
            watcher.Renamed -= new RenamedEventHandler(OnRenamed);
            watcher.Deleted -= new FileSystemEventHandler(OnDeleted);
            watcher.Dispose();
            watcher = null;
        }
        public void Attach()
        {
            lock(syncLock)
            {
                attachCount++;
                log.Debug("Attachment to {0} - count = {1}", watchedPath, attachCount);
                // Later attachments share the existing watcher and its cached size.
                if (attachCount > 1)
                {
                    return;
                }
                UpdateSize();
            }
        }
        public void Release()
        {
            lock(syncLock)
            {
                attachCount--;
                log.Debug("Release from {0} - count = {1}", watchedPath, attachCount);
                // The last release tears the watcher down; Dispose's disposed flag turns any
                // further call into a no-op.
                if (attachCount == 0)
                {
                    Dispose();
                }
            }
        }
        void UpdateSize()
        {
            lock(syncLock)
            {
                // Skips the update if a walk is already running or the cached size is still
                // current. Once a size is available, only TiggerUpdate clears it.
                if (calculator.IsRunning())
                {
                    return;
                }
                if (available)
                {
                    return;
                }
                calculationPending = true;
                // The watcher is closed for the duration of the walk; OnSizeCalculated reopens it
                // on both success and error.
                if (watcher != null)
                {
                    CloseWatcher();
                }
                log.Debug("Starting {0}", watchedPath);
                // The calculator invokes this callback on its own worker thread.
                calculator.Calculate(delegate(string path, long size, Exception error) { this.OnSizeCalculated(path, size, 
                error); });
            }
        }
        void OnSizeCalculated(string path, long size, Exception error)
        {
            try
            {
                if (error != null)
                {
                    log.Error("Error while calculating size of {0} after finding {1} bytes", error, path, size);
                    lock(syncLock)
                    {
                        // On error the size stays unavailable and no event fires. The watcher is
                        // still reopened, so the next change schedules another attempt.
                        calculationPending = false;
                        CreateWinWatcher();
                    }
                    return;
                }
                log.Debug("Total size of {0} = {1} bytes", watchedPath, size);
                SizeEventArgs eventArgs = null;
                bool firstResult;
                lock(syncLock)
                {
                    calculationPending = false;
                    previousSize = currentSize;
                    currentSize = size;
                    // The first successful result raises the event for any subscribers, even if
                    // the size equals the previous value (0 initially).
                    firstResult = !available;
                    available = true;
                    CreateWinWatcher();
                    if (sizeUpdated != null)
                    {
                        // For example, a previous size of 1000 and a new size of 1000 raise
                        // nothing, while a new size of 1200 raises an event carrying 1000 and
                        // 1200.
                        if (firstResult || previousSize != size)
                        {
                            eventArgs = (new SizeEventArgs(watchedPath, previousSize, size));
                        }
                    }
                    log.Debug("{0} now {1} bytes (was {2} bytes)", path, size, previousSize);
                }
                // Handlers run outside the lock, so other threads are not blocked on syncLock
                // while subscribers execute.
                if (eventArgs != null)
                {
                    log.Debug("Triggering SizeUpdated for {0}", watchedPath);
                    sizeUpdated(this, eventArgs);
                }
            }
            catch (Exception ex)
            {
                // Exceptions, including those from subscribers, are logged here instead of
                // escaping on the calculator's worker thread.
                log.Error("Error in OnSizeCalculated callback ({0})", ex);
            }
        }
        void OnDeleted(object sender, FileSystemEventArgs e)
        {
            TiggerUpdate();
        }
        void OnRenamed(object sender, RenamedEventArgs e)
        {
            // A rename that keeps the entry in the same directory leaves the total unchanged, so
            // only moves between directories trigger an update.
            if (System.IO.Path.GetDirectoryName(e.OldFullPath) !=
            System.IO.Path.GetDirectoryName(e.FullPath))
            {
                TiggerUpdate();
            }
        }
        void OnChanged(object sender, FileSystemEventArgs e)
        {
            TiggerUpdate();
        }
        void OnCreated(object sender, FileSystemEventArgs e)
        {
            TiggerUpdate();
        }
        void TiggerUpdate()
        {
            lock(syncLock)
            {
                // The timer is created once and then reused; with AutoReset false, each Start
                // fires only once, after 3000 ms.
                if (recalculationTimer == null)
                {
                    recalculationTimer = new Timer();
                    recalculationTimer.AutoReset = false;
                    recalculationTimer.Interval = 3000.0;
                    recalculationTimer.Elapsed += new ElapsedEventHandler(OnTimerElapsed);
                }
                // While a recalculation is pending, further events are absorbed, so a burst of
                // changes produces a single recalculation 3 seconds after the first event.
                if (!calculationPending)
                {
                    log.Debug("Scheduling recalculation of size of {0} in {1}ms", watchedPath, 3000);
                    recalculationTimer.Start();
                    available = false;
                    calculationPending = true;
                }
            }
        }
        void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Elapsed runs on a thread-pool thread, so the log tag is set for this call and
                // cleared afterwards.
                Logger.SetTag(logTag);
                UpdateSize();
            }
            finally
            {
                Logger.ClearTag();
            }
        }
    }
}
