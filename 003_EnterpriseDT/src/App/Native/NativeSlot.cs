/*
 * Sequential-layout struct pairing an integer index with a native handle for interop.
 */
namespace App.Native {
    using System;
    using System.Windows.Forms;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeSlot
    {
        public int Index;
        public IntPtr Handle;
    }
}
