/*
 * Codec contract whose single Encode method takes two byte arrays and returns nothing.
 */
using EnterpriseDT.Net.Ftp;

namespace Codecs
{
    internal interface ICodec
    {
        void Encode(byte[] defaultResponses, byte[] authTypes);
    }
}
