/*
 * Plain struct holding four integer fields and a native handle.
 */
using System;

namespace NativeLayout
{
	internal struct StateBlock
	{
		static StateBlock()
		{
		}

		public int Major;

		public int Minor;

		public int Build;

		public int Revision;

		public IntPtr Handle;
	}
}
