/*
 * Sequential interop record holding attributes, three timestamp fields, a size split across two
 * ints, and two fixed-length inline strings.
 */
namespace Interop.FileSearch
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    internal struct FindFileData
    {
        public int Attributes;
        public int CreatedTicks;
        public int ModifiedTicks;
        public int AccessedTicks;
        public int FileSizeLow;
        public int FileSizeHigh;
        /// <summary>
        /// ByValTStr embeds a 20-character buffer inline in the default ANSI character set. Longer
        /// values are truncated when marshaled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=20)]
        public string Alias;
        public int Reserved;
        /// <summary>
        /// A 40-character inline buffer, so FileName takes a fixed span after Reserved.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=40)]
        public string FileName;
    }
}
