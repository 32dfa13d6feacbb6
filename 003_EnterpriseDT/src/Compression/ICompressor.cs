/*
 * Compression contract: SetCompression takes a type and an int level, while Compress and
 * Decompress each take and return a byte array.
 */
using EnterpriseDT.Net.Ftp.Ssh;

namespace Compression
{
    internal interface ICompressor
    {
        void SetCompression(EnterpriseDT.Net.Ftp.Ssh.CompressionType compressionType, int compresLevel);
        byte[] Compress(byte[] data);
        byte[] Decompress(byte[] data);
    }
}
