/*
 * Sequential interop record of process and thread identifiers followed by a native handle.
 */
namespace Interop.ProcessInfos
{
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    internal struct ProcessRecord
    {
        public int ProcessId;
        public int ThreadId;
        public IntPtr Handle;
    }
}
