/*
 * Plain value type grouping a kind, flags, length and native handle.
 */
namespace App.Models
{
    using System;

    internal struct Header
    {
        public byte Kind;
        public byte Flags;
        public short Length;
        public IntPtr Handle;
    }
}
