/*
 * Plain value struct holding a code, a count and three native pointers.
 */
using System;

namespace Interop.NativeLayouts {
	internal struct NativeInfo {
				
		public Int32 Code;
		
		public IntPtr Pointer;
		
		public Int32 Count;
		
		public IntPtr Offset;
		
		public IntPtr Limit;
		
	}
}
