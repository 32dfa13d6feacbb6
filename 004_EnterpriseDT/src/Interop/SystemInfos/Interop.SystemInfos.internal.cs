/*
 * Sequential record of two version bytes and a 16-bit Build packing into four bytes. Revision
 * therefore starts at offset 4, followed by four more ints.
 */
namespace Interop.SystemInfos
{
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
    internal struct SystemInfoRecord
    {
        public byte Major;
        public byte Minor;
        public short Build;
        public int Revision;
        public int Flags;
        public int Width;
        public int Height;
    }
}
