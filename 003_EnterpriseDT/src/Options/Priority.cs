/*
 * Byte-backed priority where Low is 1 and High is 2, so default 0 names neither.
 */
namespace Options
{
    internal enum Priority : byte
    {
        Low = 1,
        High,
    }
}
