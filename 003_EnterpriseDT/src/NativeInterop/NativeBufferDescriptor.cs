/*
 * Buffer record, fields in declared order: length, pointer, kind code, two pointers.
 */
using System;

namespace NativeInterop
{
	internal struct NativeBufferDescriptor
	{
		public int byteCount;
		public IntPtr bufferPointer;
		public int bufferKind;
		public IntPtr reservedPointer;
		public IntPtr extraPointer;
	}
}
