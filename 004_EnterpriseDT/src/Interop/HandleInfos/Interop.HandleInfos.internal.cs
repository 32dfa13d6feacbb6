/*
 * Sequential pair of an integer identifier and a native handle, laid out for interop.
 */
namespace Interop.HandleInfos
{
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    internal struct HandleInfo
    {
        public int Id;
        public IntPtr Handle;
    }
}
