/*
 * Struct laid out in sequence for unmanaged interop: six ints, a fixed 20-character ANSI string,
 * an int code, and a fixed 40-character ANSI string.
 */
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;

[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi), SuppressMessage("Microsoft.Portability", "CA1903:UseOnlyApiFromTargetedFramework", MessageId = "System.Runtime.InteropServices.MarshalAsAttribute.#ctor(System.Runtime.InteropServices.UnmanagedType)")]
internal struct NativeRecord {
    public int FirstValue;
    public int SecondValue;
    public int ThirdValue;
    public int FourthValue;
    public int FifthValue;
    public int SixthValue;
    /// <summary>
    /// ByValTStr stores the text inline in a fixed buffer that includes the terminating null, so at
    /// most 19 characters are marshaled.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst=20)] public string ShortLabel;
    public int Code;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst=40)] public string Description;
}
