/*
 * Named sizes of 0, 32 and 4096, where Empty is the enum's default value.
 */
namespace Buffers
{
    internal enum BufferSize
    {
        Empty = 0,
        Small = 32, // 0x00000020
        Large = 4096, // 0x00001000
    }
}
