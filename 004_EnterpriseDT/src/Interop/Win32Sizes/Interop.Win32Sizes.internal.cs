/*
 * Three ints fill 12 bytes. On 64-bit, 4 padding bytes align Pointer to offset 16.
 */
namespace Interop.Win32Sizes
{
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeSizeBlock
    {
        public int Width;
        public int Height;
        public int Depth;
        public IntPtr Pointer;
    }
}
