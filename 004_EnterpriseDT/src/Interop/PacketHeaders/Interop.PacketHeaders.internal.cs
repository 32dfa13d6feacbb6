/*
 * Two bytes and a 16-bit Id pack into four bytes. On 64-bit, Payload then starts at offset 8.
 */
namespace Interop.PacketHeaders
{
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    internal struct PacketHeader
    {
        public byte Version;
        public byte Flags;
        public short Id;
        public IntPtr Payload;
    }
}
