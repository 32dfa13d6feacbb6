/*
 * Computes the total byte size of a directory tree on a background thread by walking it with the
 * Win32 FindFirstFile/FindNextFile calls, and reports the result through a TransferProgressHandler
 * callback. Calculate starts one worker at a time, guarded by the running flag. RunCalculation
 * sums GetDirectorySize recursively and hands the callback either the total or the exception. Stop
 * clears running and joins the worker; the recursive walk checks running after every entry and
 * unwinds with -1 once it is cleared. Stop joins the worker field, so Calculate must have been
 * called first.
 */
using EnterpriseDT.Util.Debug;
using TransferEvents;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
namespace DirectorySizing
{
    class DirectorySizeCalculator
    {
        /// <summary>
        /// Sequential layout mirrors the native find-data record field by field, so the field order
        /// and the fixed string sizes (260 and 14 characters) must not change. CharSet.Auto matches
        /// the Auto entry points declared below.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct FindData
        {
            public uint Attributes; 
            private FileTime CreationTime; 
            private FileTime LastAccessTime; 
            private FileTime LastWriteTime; 
            public uint FileSizeHigh; 
            public uint FileSizeLow; 
            public uint Reserved0; 
            public uint Reserved1; 
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst=260)]
            public string FileName; 
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst=14)]
            public string AlternateFileName; 
        }
        Logger log; 
        ILogTag logTag; 
        object syncLock; 
        string directoryPath; 
        Thread worker; 
        /// <summary>
        /// Set by Calculate and cleared by Stop or when RunCalculation ends; GetDirectorySize polls
        /// it to abort the walk.
        /// </summary>
        bool running; 
        /// <summary>
        /// Holds the result of the last completed walk; the callback also receives it alongside an
        /// error.
        /// </summary>
        long totalSize; 
        public DirectorySizeCalculator(ILogTag tag, string directory)
        {
            log = Logger.GetLogger("DirectorySizeCalculator");
            syncLock = new object();
            logTag = tag;
            directoryPath = directory;
        }
        [DllImport("Kernel32.dll", CharSet=CharSet.Auto, EntryPoint="FindFirstFile")]
        private static extern System.IntPtr FindFirstFile([MarshalAs(UnmanagedType.LPTStr)] string fileName, ref FindData findData);
        [DllImport("Kernel32.dll", CharSet=CharSet.Auto, EntryPoint="FindNextFile")]
        private static extern int FindNextFile(System.IntPtr findHandle, ref FindData findData);
        [DllImport("Kernel32.dll", CharSet=CharSet.Auto, EntryPoint="FindClose")]
        private static extern int FindClose(System.IntPtr findHandle);
        public bool IsRunning()
        {
            return running;
        }
        public void SetIsRunning(bool value)
        {
            running = value;
        }
        public void Calculate(TransferProgressHandler callback)
        {
            // If a walk is already in progress this call does nothing, and the callback passed
            // here is never invoked.
            if (running)
            {
                return;
            }
            log.Debug("Starting calculation of {0}", directoryPath);
            running = true;
            worker = new Thread(new ParameterizedThreadStart(RunCalculation));
            worker.Priority = ThreadPriority.BelowNormal;
            CalculationState state = new CalculationState();
            state.callback = callback;
            worker.Start(state);
        }
        public void Stop()
        {
            // The walk checks this flag after each entry and unwinds with -1, so Join returns
            // without waiting for the whole tree.
            running = false;
            worker.Join();
        }
        public void RunCalculation(object stateObject)
        {
            Logger.SetTag(logTag);
            CalculationState state = (CalculationState)stateObject;
            try
            {
                totalSize = GetDirectorySize(directoryPath);
                log.Debug("Calculation of {0} complete - {1} bytes", directoryPath, totalSize);
                // A stopped walk yields -1 (see GetDirectorySize), so the callback is skipped when
                // the run was cancelled.
                if (totalSize >= 0 && state.callback != null)
                {
                    state.callback(directoryPath, totalSize, null);
                }
            }
            catch (Exception error)
            {
                if (state.callback != null)
                {
                    // totalSize was not reassigned when GetDirectorySize threw, so this passes the
                    // previous run's total, or 0 on the first run.
                    state.callback(directoryPath, totalSize, error);
                }
            }
            finally
            {
                // Cleared in finally so that a failed walk still lets Calculate start a new one.
                running = false;
                Logger.ClearTag();
            }
        }
        long GetDirectorySize(string directory)
        {
            log.All("Checking {0}", directory);
            string pattern = "*.*";
            long size = 0;
            FindData findData = new FindData();
            findData.FileName = new string(' ', 260);
            findData.AlternateFileName = new string(' ', 14);
            string searchPath = Path.Combine(directory, pattern);
            System.IntPtr findHandle = System.IntPtr.Zero;
            try
            {
                findHandle = FindFirstFile(searchPath, ref findData);
                // -1 is the invalid-handle result. The handle is reset to zero so the finally
                // block does not pass it to FindClose, and the failure reaches RunCalculation's
                // catch as an IOException.
                if (findHandle == new System.IntPtr(-1))
                {
                    findHandle = System.IntPtr.Zero;
                    throw new IOException("Unable to read directory " + directory);
                }
                do
                {
                    // Entries with attribute bit 16 are summed recursively as subdirectories. The
                    // "." and ".." entries are skipped because recursing into them would revisit
                    // the same or parent directory without end.
                    if ((findData.Attributes & 16) != 0)
                    {
                        if (findData.FileName != "." && findData.FileName != "..")
                        {
                            string subdirectory = Path.Combine(directory, findData.FileName);
                            size += GetDirectorySize(subdirectory);
                        }
                    }
                    else
                    {
                        // Joins the two 32-bit halves into a 64-bit size. For example, high 1 and
                        // low 5 give 4294967296 + 5 = 4294967301 bytes.
                        size += ((long)findData.FileSizeHigh << 32) | findData.FileSizeLow;
                    }
                    // Checked after every entry, including subdirectories. A nested -1 is added to
                    // the parent's size, but the parent then sees the same cleared flag and also
                    // returns -1.
                    if (!running)
                    {
                        return -1;
                    }
                } while (FindNextFile(findHandle, ref findData) != 0);
            }
            finally
            {
                // The handle is non-zero here only after a successful FindFirstFile, so every
                // opened search is closed, even on an exception or an early return.
                if (findHandle != System.IntPtr.Zero)
                {
                    FindClose(findHandle);
                }
            }
            log.All("Size of {0} = {1} bytes", directory, size);
            return size;
        }
        private class CalculationState
        {
            public TransferProgressHandler callback; 
        }
        private struct FileTime
        {
            public int LowDateTime; 
            public int HighDateTime; 
        }
    }
}
