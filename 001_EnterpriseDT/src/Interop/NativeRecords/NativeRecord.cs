/*
 * Struct for marshalling two wide strings, three integers, a handle and an index.
 */
using System;
using System.Runtime.InteropServices;

namespace Interop.NativeRecords {
	
	/// <summary>
	/// Sequential layout keeps the declared field order in the native copy.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	internal struct NativeRecord {
				
		[MarshalAs(UnmanagedType.LPWStr)]
		public string Title;

		[MarshalAs(UnmanagedType.LPWStr)]
		public string Location;

		public Int32 Flags;

		public Int32 Size;

		public Int32 Kind;

		public IntPtr Handle;
		
		public Int32 Index;

	}
}
