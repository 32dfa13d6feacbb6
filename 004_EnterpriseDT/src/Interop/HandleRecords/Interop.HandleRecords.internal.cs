/*
 * Sequential interop record of three integers followed by a native pointer. Its size follows the
 * platform pointer width.
 */
namespace Interop.HandleRecords
{
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    internal struct HandleRecord
    {
        public int Id;
        public int Kind;
        public int Index;
        public IntPtr Target;
    }
}
