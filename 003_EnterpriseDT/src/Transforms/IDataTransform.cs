/*
 * Byte-array transform with a bool Validate check and a Transform returning a byte array.
 */
using System.Security.Cryptography;

namespace Transforms
{
    internal interface IDataTransform
    {
        bool Validate(byte[] p0);
        byte[] Transform(byte[] p0);
    }
}
