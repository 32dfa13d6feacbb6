/*
 * Mirrors a native structure field by field in sequential order for marshaling. Each field carries
 * a WinAPIDataType tag naming the Win32 type it stands for. DWORD fields are ints, pointer types
 * are IntPtr, and FILETIME fields are 64-bit longs. On 64-bit, an int followed by a pointer leaves
 * 4 padding bytes. For example, Length sits at offset 24 and Data at 32.
 */
namespace Interop.SecurityInfos
{
    using EnterpriseDT.Mentalis.Security;
    using Interop.Marshalling;
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeSecurityInfo
    {
        /// <summary>
        /// DWORD is unsigned but held as int, so values above int.MaxValue read as negative. For
        /// example, 0xFFFFFFFF reads as -1; cast to uint to recover it.
        /// </summary>
        [NativeType(WinAPIDataType.DWORD)]
        public int Status;
        [NativeType(WinAPIDataType.DWORD)]
        public int Reserved;
        /// <summary>
        /// Only the address is stored. The bytes themselves must be copied out, for example with
        /// Marshal.Copy, while the native memory is valid.
        /// </summary>
        [NativeType(WinAPIDataType.LPBYTE)]
        public IntPtr Buffer;
        /// <summary>
        /// LPSTR held as a pointer. Read the ANSI text with Marshal.PtrToStringAnsi.
        /// </summary>
        [NativeType(WinAPIDataType.LPSTR)]
        public IntPtr Name;
        [NativeType(WinAPIDataType.DWORD)]
        public int Length;
        [NativeType(WinAPIDataType.LPBYTE)]
        public IntPtr Data;
        [NativeType(WinAPIDataType.DWORD)]
        public int Type;
        [NativeType(WinAPIDataType.LPBYTE)]
        public IntPtr Value;
        /// <summary>
        /// FILETIME held as one 64-bit count of 100-nanosecond intervals. DateTime.FromFileTime
        /// converts it.
        /// </summary>
        [NativeType(WinAPIDataType.FILETIME)]
        public long CreationTime;
        [NativeType(WinAPIDataType.FILETIME)]
        public long LastWriteTime;
        [NativeType(WinAPIDataType.DWORD)]
        public int Access;
        [NativeType(WinAPIDataType.LPBYTE)]
        public IntPtr Sid;
        [NativeType(WinAPIDataType.LPSTR)]
        public IntPtr ClassName;
        [NativeType(WinAPIDataType.DWORD)]
        public int Disposition;
        [NativeType(WinAPIDataType.LPBYTE)]
        public IntPtr Security;
        [NativeType(WinAPIDataType.DWORD)]
        public int Options;
        [NativeType(WinAPIDataType.LPBYTE)]
        public IntPtr Key;
        [NativeType(WinAPIDataType.DWORD)]
        public int Index;
        [NativeType(WinAPIDataType.DWORD)]
        public int Count;
        [NativeType(WinAPIDataType.LPBYTE)]
        public IntPtr Owner;
        [NativeType(WinAPIDataType.DWORD)]
        public int Group;
        [NativeType(WinAPIDataType.DWORD)]
        public int Flags;
        [NativeType(WinAPIDataType.LPBYTE)]
        public IntPtr Descriptor;
        [NativeType(WinAPIDataType.DWORD)]
        public int Mode;
        [NativeType(WinAPIDataType.DWORD)]
        public int Handle;
        /// <summary>
        /// LPVOID is an untyped native pointer, so the struct does not say what it addresses.
        /// </summary>
        [NativeType(WinAPIDataType.LPVOID)]
        public IntPtr Context;
    }
}
