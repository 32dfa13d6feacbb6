/*
 * Describes a record for native marshalling: fields lie in declared order, with seven ints and two
 * strings embedded inline as fixed buffers of 20 and 40 characters.
 */
using System.Runtime.InteropServices;

namespace NativeInterop
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeRecord
    {
        public int IntField1;
        public int IntField2;
        public int IntField3;
        public int IntField4;
        public int IntField5;
        public int IntField6;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
        public string Name20;
        public int IntField7;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
        public string Name40;
    }   
}
