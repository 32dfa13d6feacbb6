/*
 * Holds two shared one-character arrays, a space and a comma, which the static constructor fills
 * once before either field is first read.
 */
using System.Runtime.CompilerServices;
namespace Delimiters
{
    internal static class DelimiterSet
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        static DelimiterSet()
        {
            SpaceSeparator = new char[] {
                ' '
            };
            CommaSeparator = new char[] {
                ','
            };
        }

        public static readonly char[] SpaceSeparator;
        public static readonly char[] CommaSeparator;
    }
}
