/*
 * Output contract that writes byte chunks at an offset and count, int-typed records and byte-typed
 * frames, with Begin, Flush and Finish calls and exception reporting.
 */
using System;

namespace Streams
{
    internal interface IStreamWriter
    {
        void WriteChunk(byte[] buffer, int offset, int count);
        void WriteRecord(int type, byte[] data);
        void Flush();
        void Begin();
        void ReportError(Exception e, string description);
        void Finish();
        void WriteFrame(byte type, byte[] buffer, int offset, int count);
    }
}
