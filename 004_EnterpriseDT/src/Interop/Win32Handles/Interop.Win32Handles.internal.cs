/*
 * Sequential interop block of a native handle, two integer fields and a context pointer.
 */
namespace Interop.Win32Handles
{
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeHandleBlock
    {
        public IntPtr Handle;
        public int Flags;
        public int Count;
        public IntPtr Context;
    }
}
