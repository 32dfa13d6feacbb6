/*
 * Init takes a compression type and level. Compress and Decompress each map a byte array to a byte
 * array.
 */
namespace Ssh.Compression
{
    using EnterpriseDT.Net.Ftp.Ssh;

    internal interface ICompressor
    {
        void Init(CompressionType type, int level);
        byte[] Compress(byte[] data);
        byte[] Decompress(byte[] data);
    }
}
