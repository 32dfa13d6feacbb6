/*
 * Sequential interop layout of two single-byte fields, a 16-bit count and a pointer-sized handle.
 */
using System;
using System.Runtime.InteropServices;


namespace StructLayouts {

	[StructLayout(LayoutKind.Sequential)] internal struct PackedHeader {
		public byte Flags;
		public byte Version;
		public short Count;
		public IntPtr Handle;
	}
}
