/*
 * Sequential interop record with a handle and a data pointer around two integer fields.
 */
namespace Interop.TimeRecords
{
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    internal struct TimeRecord
    {
        public IntPtr Handle;
        public int Start;
        public int End;
        public IntPtr Data;
    }
}
