/*
 * Connection flags: each member is a distinct power of two, so flags combine, e.g. Secure |
 * Persistent = 5.
 */
using System;
namespace Attributes
{
    [Flags]
    internal enum ConnectionAttributes
    {
        None = 0,
        Secure = 1,
        Compressed = 2,
        Persistent = 4,
    }
}
