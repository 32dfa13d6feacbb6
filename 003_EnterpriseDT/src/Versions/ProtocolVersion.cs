/*
 * Protocol versions numbered 1 and 24, so the default value 0 names neither.
 */
namespace Versions
{
    internal enum ProtocolVersion
    {
        Basic = 1,
        Extended = 24, // 0x18
    }
}
