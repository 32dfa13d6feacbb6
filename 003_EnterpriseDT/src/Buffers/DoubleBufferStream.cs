namespace Buffers{using System;using System.IO;using System.Net;using EnterpriseDT.Util;using EnterpriseDT.Util.Debug;
/// <summary>
/// A first-in first-out byte buffer.
/// </summary>
class DoubleBufferStream{
/// <summary>
    /// Temporary reference used to swap the buffers.
    /// </summary>
private MemoryStream swap;
/// <summary>
    /// The buffer used to store data.
    /// </summary>
private MemoryStream current=new MemoryStream();
/// <summary>
    /// The spare buffer that receives the remaining data after a read.
    /// </summary>
private MemoryStream spare=new MemoryStream();
/// <summary>
/// Append always writes to the end of current. ReadBlock copies the bytes it did not read into
/// spare and then swaps the two streams, so unread data always starts at offset 0 of current. This
/// lets GetBuffer be read from index 0. Both methods lock on this, so reads and writes from
/// different threads never interleave.
/// </summary>
public DoubleBufferStream(){}
/// <summary>
/// Writes the specified data to the buffer.
/// </summary>
/// <param name="bufToWrite">The data to write to the buffer.</param>
 public void Append(byte[]bufToWrite){Append(bufToWrite,0,bufToWrite.Length);}
/// <summary>
/// Reads the data from the beginning of the buffer.
/// </summary>
/// <param name="bufToFill">The buffer to store the read data in.</param>
/// <returns>The number of bytes that were read.</returns>
 public int Read(byte[]bufToFill){return ReadBlock(bufToFill,0,bufToFill.Length);}
/// <summary>
/// Writes the specified data to the queue.
/// </summary>
/// <param name="data">The buffer to write the data from.</param>
/// <param name="offset">The offset in the buffer to start writing bytes from.</param>
/// <param name="count">The number of bytes to write.</param>
 public void Append(byte[]data,int offset,int count){if(count>0){lock(this){current.Write(data,offset,count);}}}
/// <summary>
/// Reads data from the beginning of the buffer.
/// </summary>
/// <param name="data">The buffer to store the data in.</param>
/// <param name="offset">The offset in the buffer to store the data at.</param>
/// <param name="count">The maximum number of bytes to read.</param>
/// <returns>The actual number of bytes read.</returns>
public int ReadBlock(byte[]data,int offset,int count){byte[]bytes;int length;lock(this){bytes=current.GetBuffer();length=(int)current.Length;count=System.Math.Min(count,length);System.Buffer.BlockCopy(bytes,0,data,offset,count);spare.SetLength(0);if(length-count>0){spare.Write(bytes,count,length-count);}swap=current;current=spare;spare=swap;}return count;}
/// <summary>
/// Get the actual size of the buffer.
/// </summary>
[System.Runtime.CompilerServices.SpecialName]
public long Length(){lock(this){return current.Length;}}}}
