using System;
using System.IO;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

using EnterpriseDT.Util.Debug;

namespace EnterpriseDT.Util
{
	/// <summary>
	/// A buffer containing a queue of fixed length segments
	/// to allow memory-to-memory streaming from producer
	/// to consumer threads.
	/// </summary>
	public class FastTransferBuffer
	{
		/// <summary>
		/// The logger for this instance
		/// </summary>
		private Logger log = Logger.GetLogger("TransferBuffer");

		/// <summary>
		/// The total size of the buffer pool
		/// </summary>
		private const long POOL_SIZE = 10485760L;

		/// <summary>
		/// The minimum size of a newly created segment
		/// </summary>
		private const int MIN_SEGMENT_SIZE = 131072;

		/// <summary>
		/// The maximum size of a newly created segment
		/// </summary>
		private const int MAX_SEGMENT_SIZE = 131072;
		
		/// <summary>
		/// Indicates that data can be read from the buffer
		/// </summary>
		private ManualResetEvent dataAvailable = new ManualResetEvent(false);
		
		/// <summary>
		/// Indicates that data can be written to the buffer
		/// </summary>
		private ManualResetEvent spaceAvailable = new ManualResetEvent(true);

		/// <summary>
		/// Whether the buffer is open for writing
		/// </summary>
		private bool isOpen = true;

		/// <summary>
		/// The exception that occurred, if any
		/// </summary>
		private Exception exception = null;
		
		/// <summary>
		/// The timeout value in milliseconds
		/// </summary>
		private int timeout;
		
		/// <summary>
		/// The queue of ready segments to be consumed
		/// </summary>
		private List<BufferSegment> readyQueue = 
			new List<BufferSegment>();
		
		/// <summary>
		/// The queue of free segments to be reused for writing
		/// </summary>
		private List<BufferSegment> freeQueue = new List<BufferSegment>();
		
		/// <summary>
		/// The total length of the buffer
		/// </summary>
		private long length = 0;
		
		/// <summary>
		/// Creates a new (fast) transfer buffer
		/// </summary>
		/// <param name="timeout">the timeout value in milliseconds</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public FastTransferBuffer(int timeout)
		{
			this.timeout = timeout;
		}
		
		/// <summary>
		/// Returns whether this buffer is open for writing
		/// </summary>
		public bool IsOpen
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return isOpen; }
		}
		
		/// <summary>
		/// Writes a buffer to this instance.
		/// </summary>
		/// <param name="data">the buffer to write</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Write(byte[] data)
		{
			Write(data, 0, data.Length);
		}
		
		/// <summary>
		/// Writes a buffer to this instance from an offset position to a 
		/// specified position within the data array.
		/// </summary>
		/// <param name="data">the buffer to write from</param>
		/// <param name="offset">the offset position to write from</param>
		/// <param name="count">the number of bytes to write</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Write(byte[] data, int offset, int count)
		{
			// The wait happens outside the lock, so that Read can take the lock and set
			// spaceAvailable while this writer is blocked.
			WaitFor(spaceAvailable, "space");
					
			lock (this)
			{
				int pos = offset;
				
				// Fill up spare bytes
				if (readyQueue.Count > 0)
				{
					// Topping up the tail first keeps bytes in write order and fills partly used
					// segments before taking another.
					BufferSegment tail = readyQueue[readyQueue.Count-1];
					if (tail.Spare > 0)
					{
						int thisWrite = Math.Min(tail.Spare, count);
						tail.Write(data, pos, thisWrite);
						pos += thisWrite;
						count -= thisWrite;
						length += thisWrite;
					}
				}
				
				// Reuse a segment from the free queue
				while (count > 0 && freeQueue.Count > 0)
				{
					BufferSegment segment = freeQueue[0];
					freeQueue.RemoveAt(0);

					int thisWrite = Math.Min(segment.Spare, count);
					segment.Write(data, pos, thisWrite);
					pos += thisWrite;
					count -= thisWrite;
					length += thisWrite;
					
					readyQueue.Add(segment);
				}
				
				// Create new segments on demand
				while (count > 0)
				{
					// MIN_SEGMENT_SIZE and MAX_SEGMENT_SIZE are equal, so every new segment holds
					// exactly 131072 bytes. For example, a 300000-byte write with no free segments
					// creates three segments, and the third holds only 37856 bytes.
					int segmentSize = Math.Max(
									MIN_SEGMENT_SIZE,
									Math.Min(count, MAX_SEGMENT_SIZE));
					BufferSegment newSegment = 
						new BufferSegment(segmentSize);

					int thisWrite = Math.Min(newSegment.Spare, count);
					newSegment.Write(data, pos, thisWrite);
					pos += thisWrite;
					count -= thisWrite;
					length += thisWrite;

					readyQueue.Add(newSegment);
				}
				
				// This logs only when dataAvailable was unsignalled before this write.
				if (IsSet(dataAvailable)) {
					log.Log(Level.ALL, "Data added: " + length);
				}
				dataAvailable.Set();
				// The limit is checked only after the data is queued, so length can pass POOL_SIZE
				// by up to one full write before later writers block.
				if (length > POOL_SIZE)
				{
					log.Log(Level.ALL, "Buffer full: " + (length+POOL_SIZE));
					spaceAvailable.Reset();
				}
			}
		}
		
		/// <summary>
		/// Restores a previously read buffer to the front of the buffer
		/// </summary>
		/// <param name="data">the buffer to add to the start of this one</param>
		/// <param name="offset">the position to copy from</param>
		/// <param name="count">the length to copy</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int Unread(byte[] data, int offset, int count)
		{
			lock (this)
			{
				// The segment is at least count bytes, so the whole pushed-back block fits in it.
				// Inserting it at index 0 means it is read before any queued data.
				int segmentSize = Math.Max(
									MAX_SEGMENT_SIZE, // Attempt to create large segment
									count);
				BufferSegment segment = 
					new BufferSegment(segmentSize);

				segment.Write(data, offset, count);
				// Unread never waits for space or resets spaceAvailable, even when this pushes
				// length past POOL_SIZE.
				length += count;
				readyQueue.Insert(0, segment);
				
				if (IsSet(dataAvailable)) {
					log.Log(Level.ALL, "Data readded: " + length);
				}
				dataAvailable.Set();

				return count;
			}			
		}
		
		/// <summary>
		/// Reads from the buffer into a buffer.
		/// </summary>
		/// <param name="data">the buffer to read to</param>
		/// <param name="offset">the position to write at</param>
		/// <param name="count">the number of bytes to read</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int Read(byte[] data, int offset, int count)
		{			
			// Once the buffer is closed and drained, or holds an exception, this returns 0 at once
			// instead of waiting.
			if (!HaveData()) 
			{
				return 0;
			}

			// Close and setting Exception also signal dataAvailable, so the wait can end with
			// nothing queued. The second HaveData check then returns 0 before readyQueue[0] is
			// indexed.
			WaitFor(dataAvailable, "data");
			if (!HaveData()) 
			{
				return 0;
			}

			lock (this)
			{
				// Get head segment
				BufferSegment head = readyQueue[0];
				int thisRead = Math.Min(count, head.Length);
				
				System.Array.Copy(head.Buffer, head.Position, data, offset, thisRead);
						
				// A fully consumed segment is reset and kept for reuse by Write instead of being
				// discarded.
				if (thisRead == head.Length)
				{
					// Move to free list
					readyQueue.RemoveAt(0);
					head.Init();
					freeQueue.Add(head);
				}
				else
				{
					// Move pointer
					head.Position = head.Position + thisRead;
					head.Length = head.Length - thisRead;
				}
				
				length -= thisRead;
				// Data-available is cleared only when nothing at all is queued. A partial read
				// leaves it signalled.
				if (length == 0)
				{
					log.Log(Level.ALL, "No more data");
					dataAvailable.Reset();
				}
				// This is the counterpart of the check in Write: writers are released as soon as
				// length drops below POOL_SIZE.
				if (length < POOL_SIZE) 
				{
					if (IsSet(spaceAvailable)) 
					{
						log.Log(Level.ALL, "Space freed: " + (POOL_SIZE-length));
					}
					spaceAvailable.Set();
				}
				
				return thisRead;
			}
		}
		
		/// <summary>
		/// Closes this instance
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Close()
		{
			lock (this) 
			{
				if (IsOpen) 
				{
					log.Log(Level.ALL, "Buffer closed");
					// A stored exception is thrown here before isOpen is cleared, so the buffer
					// then stays open.
					if (exception != null) 
					{
						throw exception;
					}
					isOpen = false;
					// Signalling wakes a blocked reader so it can drain what is left and then get
					// 0.
					dataAvailable.Set();
				}
			}
		}
	
		/// <summary>
		/// Gets/sets the timeout
		/// </summary>
		public int Timeout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { lock (this) return timeout; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { lock (this) timeout = value; }
		}
		

		/// <summary>
		/// Gets/sets the exception that occurred
		/// </summary>
		public Exception Exception 
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {
				lock (this) {
					return this.exception;
				}
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set {
				lock (this) {
					this.exception = value;
					// Waking the reader lets HaveData see the exception and make Read return 0.
					dataAvailable.Set();
				}
			}			
		}
		
		/// <summary>
		/// Gets the length of data available for writing/reading
		/// </summary>
		public long Length
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				lock(this)
				{
					return length;
				}
			}
		}
		
		/// <summary>
		/// Returns true if more data can be served
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool HaveData() 
		{
			lock(this) 
			{
				return (isOpen || length > 0) && exception == null;
			}
		}
		
		/// <summary>
		/// Returns true if the handle specified is not signalled right now
		/// </summary>
		/// <param name="waitHandle">the object to check for</param>
		/// <returns>true if the handle is not set now</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsSet(ManualResetEvent waitHandle) 
		{
			return !waitHandle.WaitOne(0, false);
		}
		
		/// <summary>
		/// Waits until the buffer specified is signalled to its set state, or the timeout occurs
		/// </summary>
		/// <param name="waitHandle">the object to wait for</param>
		/// <param name="type">the name of the resource being waited for</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void WaitFor(ManualResetEvent waitHandle, string type) 
		{
			// The state is captured before waiting so that "made available" is logged only when
			// the handle was unsignalled on entry.
			bool isSet = IsSet(waitHandle);
			// A timeout of zero or less waits with no limit. Otherwise expiry throws IOException.
			if (timeout > 0) 
			{
				if (isSet) 
				{
					log.Log(Level.ALL, "Waiting for {0} (timeout={1})", type, timeout);
				}
				
				if (!waitHandle.WaitOne(timeout, false)) 
				{
					log.Error("TransferBuffer timeout while waiting for {0} ({1} ms)!", null, type, timeout);
					throw new IOException("Timed out while waiting for " + type);
				}
			}
			else 
			{
				log.Log(Level.ALL, "Waiting for {0} (no timeout)", type);
				waitHandle.WaitOne();
			}

			if (isSet) 
			{
				log.Log(Level.ALL, "{0} made available", type);
			}
		}
	}
}
