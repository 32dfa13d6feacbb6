/*
 * Lays out a port number followed by a native address pointer for interop, in declared order.
 */
namespace Interop.AddressPairs
{
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    internal struct AddressPair
    {
        public int Port;
        public IntPtr Address;
    }
}
