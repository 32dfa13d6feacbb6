/*
 * Sequential interop layout of an integer id followed by a pointer-sized value.
 */
using System;
using System.Runtime.InteropServices;


namespace NativeStructs {
	[StructLayout(LayoutKind.Sequential)]
	internal struct NativeRecord {
		public int Id;
		public IntPtr Value;
	}
}
