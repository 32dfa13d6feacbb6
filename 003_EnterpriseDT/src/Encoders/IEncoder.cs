/*
 * Single-method encoder that takes one byte array and returns another.
 */
namespace Encoders
{
    internal interface IEncoder
    {
        byte[] EncodeBytes(byte[] data);
    }
}
