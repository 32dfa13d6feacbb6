/*
 * Wraps one zlib ZStream as either a compressor or a decompressor for byte blocks. SetCompression
 * must run first to choose the direction and initialise the stream. After that, Compress or
 * Decompress is called once per block: each feeds the whole input and drains the output through
 * one shared 16384-byte buffer into a reusable MemoryStream. The same ZStream persists across
 * calls, so zlib state carries from one block to the next. Because the buffer and output streams
 * are shared, one instance serves one caller at a time.
 */
namespace Compression {
    internal class ZlibCompressor : ICompressor {
        /// <summary>
        /// Set in the static constructor, which runs before any instance is built, so every buffer
        /// and initial stream capacity gets this size.
        /// </summary>
        private static int bufferSize;
        private EnterpriseDT.Net.Zlib.ZStream stream;
        private EnterpriseDT.Net.Ftp.Ssh.CompressionType compressionType;
        private System.IO.MemoryStream compressOut;
        private System.IO.MemoryStream decompressOut;
        private byte[] buffer;
        public ZlibCompressor() {
            stream = new EnterpriseDT.Net.Zlib.ZStream();
            buffer = new byte[bufferSize];
            decompressOut = new System.IO.MemoryStream(bufferSize);
            compressOut = new System.IO.MemoryStream(bufferSize);
        }
        static ZlibCompressor() {
            bufferSize = 16384;
        }
        public void SetCompression(EnterpriseDT.Net.Ftp.Ssh.CompressionType type, int level) {
            compressionType = type;
            if (type == EnterpriseDT.Net.Ftp.Ssh.CompressionType.DEFLATER) {
                // Only DEFLATER and INFLATER initialise the stream; any other type leaves it
                // uninitialised.
                stream.deflateInit(level);
                return;
            }
            if (type == EnterpriseDT.Net.Ftp.Ssh.CompressionType.INFLATER) {
                stream.inflateInit();
            }
        }
        public byte[] Compress(byte[] data) {
            // The output stream is emptied rather than recreated, so each call returns only this
            // block's bytes; ToArray copies, so later calls leave earlier results unchanged.
            compressOut.Position = 0L;
            compressOut.SetLength(0L);
            stream.next_in = data;
            stream.next_in_index = 0;
            stream.avail_in = data.Length;
            do {
                stream.next_out = buffer;
                stream.next_out_index = 0;
                stream.avail_out = bufferSize;
                // Flush argument 1 makes deflate emit this block's output now, and any status
                // other than 0 (Z_OK) is an error. A completely filled buffer (avail_out 0) means
                // more output may be waiting, so the loop runs again.
                int status = stream.deflate(1);
                if (status != 0) {
                    throw new System.IO.IOException("compress: deflate returned error status: " + status);
                }
                int count = bufferSize - stream.avail_out;
                compressOut.Write(buffer, 0, count);
            } while (stream.avail_out == 0);
            return compressOut.ToArray();
        }
        public byte[] Decompress(byte[] data) {
            decompressOut.Position = 0L;
            decompressOut.SetLength(0L);
            stream.next_in = data;
            stream.next_in_index = 0;
            stream.avail_in = data.Length;
            while (true) {
                stream.next_out = buffer;
                stream.next_out_index = 0;
                stream.avail_out = bufferSize;
                // Status -5 (Z_BUF_ERROR) means no further progress is possible with this input,
                // so the collected output is returned. Status 1 (Z_STREAM_END) returns after
                // writing its final bytes.
                int status = stream.inflate(1);
                if (status == -5) {
                    return decompressOut.ToArray();
                }
                if (status != 0 && status != 1) {
                    throw new System.IO.IOException("uncompress: inflate returned error status: " + status);
                }
                decompressOut.Write(buffer, 0, bufferSize - stream.avail_out);
                if (status == 1) {
                    return decompressOut.ToArray();
                }
            }
        }
    }
}
