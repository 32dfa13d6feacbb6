using System;
using System.Threading;
using System.IO;
using EnterpriseDT.Util.Debug;
using System.Collections.Generic;

namespace TransferBuffers
{
	/// <summary>
	/// Temporary storage for file transfer 
	/// </summary>
	internal class TransferBuffer
	{
		/// <summary>
		/// Logger
		/// </summary>
		private Logger log = Logger.GetLogger("FileTransferBuffer");

		/// <summary>
		/// Maximum number of bytes held before writers must wait
		/// </summary>
		private const int BUFFER_SIZE = 1048576;

		/// <summary>
		/// Direction of data flow
		/// </summary>
		public enum Direction : int
		{
			/// <summary>
			/// Reading data from buffer
			/// </summary>
			Read = 0,
			/// <summary>
			/// Writing data to buffer
			/// </summary>
			Write = 1
		}
	
		/// <summary>
		/// Direction of buffer transfer
		/// </summary>
		private Direction direction;

		/// <summary>
		/// Signal to indicate we can read
		/// </summary>
		private ManualResetEvent readEvent;

		/// <summary>
		/// Signal to indicate we can write
		/// </summary>
		private ManualResetEvent writeEvent;

		/// <summary>
		/// Signal to indicate we have completed our read cycle
		/// </summary>
		private ManualResetEvent completeEvent;

		/// <summary>
		/// Data held in buffer
		/// </summary>
		private List<byte []> data;

		/// <summary>
		/// Length of all bytes in the buffer
		/// </summary>
		private int bufferLength;

		/// <summary>
		/// Is the buffer still open for transfer?
		/// </summary>
		private bool isOpen;

		/// <summary>
		/// Cumulative exception 
		/// </summary>
		private Exception cumulativeException;

		/// <summary>
		/// Timeout for write requests in milliseconds
		/// </summary>
		private int timeout;

		/// <summary>
		/// Transfer length
		/// </summary>
		private long totalLength;

		/// <summary>
		/// Bytes transferred
		/// </summary>
		private long bytesTransferred;

		/// <summary>
		/// Number of references to this buffer
		/// </summary>
		int openCount = 0;

		/// <summary>
		/// Initialise with the given transfer mode and timeout
		/// </summary>
		/// <param name="length">total number of bytes to transfer</param>
		/// <param name="dir">transfer direction</param>
		/// <param name="timeout">time to wait for data</param>
		public TransferBuffer(long length, Direction dir, int timeout)
		{
			this.data = new List<byte []>();
			this.isOpen = true;
			// InitState also sets isOpen, so the assignment above is repeated there. Events and
			// counters are created fresh for each buffer.
			InitState();
			this.totalLength = length;
			this.direction = dir;
			this.timeout = timeout;
		}

		/// <summary>
		/// Initialise with the given transfer mode and timeout
		/// </summary>
		/// <param name="dir">transfer direction</param>
		/// <param name="timeout">time to wait for data</param>
		public TransferBuffer(Direction dir, int timeout) : this(0, dir, timeout) {}

		/// <summary>
		/// Reset inner state
		/// </summary>
		private void InitState() 
		{
			this.readEvent = new ManualResetEvent(false);
			this.writeEvent = new ManualResetEvent(false);
			this.completeEvent = new ManualResetEvent(false);
			this.isOpen = true;
			this.cumulativeException = null;
			this.bytesTransferred = 0;
		}

		/// <summary>
		/// Add a reference to the buffer
		/// </summary>
		public void AddRef()
		{
			lock (this)
			{
				openCount++;
			}
		}

		/// <summary>
		/// Reset the buffer and set the maximum number of bytes transferred by it
		/// </summary>
		/// <param name="length">length in bytes</param>
		public void Restart(long length) 
		{
			// Creates new event objects instead of resetting the old ones. Any thread still
			// waiting on the old events is not woken. Queued data and bufferLength are kept.
			InitState();
			this.totalLength = length;
		}

		/// <summary>
		/// Write entire byte array to buffer
		/// </summary>
		/// <param name="data">data to write to buffer</param>
		public void Write3(byte [] data) 
		{
			Write2(data, 0, data.Length);
		}

		/// <summary>
		/// Read from the buffer into the given array
		/// </summary>
		/// <param name="data">array to contain read data</param>
		/// <returns>Number of bytes read or zero if EOF</returns>
		public int Read3(byte [] data) 
		{
			return Read2(data, 0, data.Length);
		}

		/// <summary>
		/// Write to buffer
		/// </summary>
		/// <param name="b">the byte array to write from</param>
		/// <param name="off">offset in the byte array to write from</param>
		/// <param name="len">the number of bytes to write</param>
		/// <exception cref="IOException">thrown if the buffer has been closed or the write times out</exception>
		public void Write2(byte [] b, int off, int len) 
		{
			// A zero or negative length returns before the closed check, so it never throws, even
			// on a closed buffer.
			if (len <= 0)
			{
				// Ignore empty write request
				return;
			}

			int localLength;
			lock (this) 
			{
				localLength = bufferLength;
			}
			
			// If we are about to go over the buffer size, wait for a space to free up
			while (localLength > BUFFER_SIZE) 
			{
				lock (this) 
				{
					if (!isOpen) 
					{
						log.Error("Writing data to closed buffer");
						throw new IOException("Writing data to closed buffer");
					}
				}

				// Block until space
				if (this.timeout > 0) 
				{
					// writeEvent is a manual-reset event that is never reset here. Once any read
					// has set it, later waits return at once and the loop just re-reads the
					// length.
					if (! this.writeEvent.WaitOne(this.timeout, false))
					{
						log.Error("TransferBuffer write timeout (" + this.timeout + " ms)!");
						throw new IOException("Timed out while writing data");
					}
				} 
				else 
				{
					this.writeEvent.WaitOne();
				}

				// Check size again
				lock (this) 
				{
					localLength = bufferLength;
				}
			}

			lock (this) 
			{
				if (this.direction == Direction.Write && this.cumulativeException != null) 
				{
					// In Write mode, an error registered by the other side is rethrown to the
					// writer before the data is queued.
					throw this.cumulativeException;
				}

				// Copy the data to write
				byte[] startOfBuffer = new byte[len];
				// The caller's array is copied, so the caller may reuse it as soon as Write2
				// returns.
				Buffer.BlockCopy(b, off, startOfBuffer, 0, len);

				// Add data to buffer and fire ready to read event
				this.data.Add(startOfBuffer);
				this.bufferLength += startOfBuffer.Length;
				// Set under the lock so a reader cannot see the event without the matching
				// bufferLength.
				this.readEvent.Set();
			}
		}

		/// <summary>
		/// Read from the buffer into the given array
		/// </summary>
		/// <param name="b">array to contain read data</param>
		/// <param name="off">offset into array</param>
		/// <param name="len">maximum number of bytes to read</param>
		/// <returns>Number of bytes read or zero if EOF</returns>
		public int Read2(byte [] b, int off, int len) {
			int localLength;
			lock (this) 
			{
				localLength = bufferLength;
			}

			long bytesRemaining;
			if (totalLength > 0) 
			{
				// totalLength and bytesTransferred are read without the lock. Only the reading
				// thread is expected to update bytesTransferred.
				bytesRemaining = totalLength - this.bytesTransferred;
			} 
			else 
			{
				// Unlimited
				bytesRemaining = 1;
			}
			// Near the end of a known-length transfer the reader waits only for what remains. For
			// example, a total of 10,000 with 9,000 done and len 4096 waits for 1,000 bytes.
			int bufferRequired = (int)Math.Min(len, bytesRemaining);

			while (localLength < bufferRequired) 
			{
				lock (this) 
				{
					if (!this.isOpen)
					{
						// A closed buffer makes this return 0 (end of data) even if some bytes,
						// fewer than required, are still queued.
						return 0;
					}
				}

				// if no data is available to be read, then wait for
				// writer to give us something to read
				if (timeout > 0) 
				{
					if (! readEvent.WaitOne(timeout, false)) 
					{
						log.Error("TransferBuffer read timeout (" + this.timeout + " ms)!");
						throw new IOException("Timed out while reading data");
					}
				} 
				else 
				{
					readEvent.WaitOne();
				}

				// Check size again
				lock (this) 
				{
					localLength = bufferLength;
				}
			}

			lock (this) 
			{
				// Don't attempt to read more than we have
				len = Math.Min(len, this.bufferLength);

				// Take data from buffer
				int total = 0;
				while (total < len) 
				{
					// Chunks are taken front first, so bytes come out in the order they were
					// written.
					byte [] array = this.data[0];
					data.RemoveAt(0);
					int space = len - total;
					if (array.Length <= space) 
					{
						// Buffer entire array
						Buffer.BlockCopy(array, 0, b, off, array.Length);
						off += array.Length;
						total += array.Length;
					} 
					else 
					{
						// Only buffer part of the array
						Buffer.BlockCopy(array, 0, b, off, space);
						off += space;
						total += space;

						// return the rest to the buffer for next read op
						byte[] leftOver = new byte[array.Length - space];
						Buffer.BlockCopy(array, space, leftOver, 0, leftOver.Length);
						// The unread tail of a split chunk goes back at the front, keeping the
						// order for the next read.
						this.data.Insert(0, leftOver);
					}
				}

				// Take the length read out of the buffer length
				this.bufferLength -= len;

				// If no more left, reset so the buffer waits for more data
				if (this.bufferLength == 0)
				{
					// Only cleared when empty, so a reader that finds partial data still passes
					// its next wait immediately.
					readEvent.Reset();
				}

				writeEvent.Set();
			}

			if (this.direction == Direction.Read) 
			{
				// Only Read mode counts toward totalLength. In Write mode the remaining count
				// never falls.
				this.bytesTransferred += len;
			}

			return len;
		}

		/// <summary>
		/// Notify the buffer that the last reader is about to call WaitForCompletion
		/// and there is no more data to write
		/// </summary>
		/// <param name="asyncResult">the async result from which the complete event
		/// has been raised</param>
		public void NotifyComplete(IAsyncResult asyncResult)
		{
			log.Debug("NotifyComplete");
			completeEvent.Set();
		}

		/// <summary>
		///  Wait until the buffer has been completely emptied by the reader
		/// </summary>
		/// <exception cref="IOException">thrown if completed transfer not detected before timeout</exception>
		public void WaitForCompletion()
		{
			// Closing first wakes any blocked reader, and it throws here if an error was
			// registered.
			Close2();
			// Like the reads and writes, a timeout of zero or less waits with no limit.
			if (timeout > 0 ? ! completeEvent.WaitOne(timeout, false) : ! completeEvent.WaitOne()) 
			{
				log.Error("TransferBuffer read timeout (" + this.timeout + " ms)!");
				throw new IOException("Timed out while waiting for buffer to be read");
			}
		}

		/// <summary>
		///  Close the buffer
		/// </summary>
		/// <exception cref="Exception">thrown if exception already registered and stored in buffer</exception>
		public void Close2()
		{
			lock (this)
			{
				// The count is lowered even if the buffer is already closed, so every AddRef needs
				// exactly one Close2.
				openCount--;
				if (isOpen)
				{
					log.Debug("Close() called when open");
					if (cumulativeException != null) 
					{
						// Throwing here leaves isOpen true, so a later Close2 throws the same
						// error again. openCount has already been lowered.
						throw cumulativeException;
					}
					isOpen = false;
					// Wakes readers so they can see isOpen is false and return 0.
					readEvent.Set();
				}

				// Queued data is dropped only when the last reference is closed, so other holders
				// can still drain it until then.
				if (openCount == 0)
				{
					// Free memory
					data.Clear();
				}
			}
		}

		/// <summary>
		/// Get / set the exception registered with the buffer
		/// </summary>
		public System.Exception Exception
		{
			get
			{
				System.Exception e;
				lock (this)
				{
					e = cumulativeException;
				}
				return e;
			}
			set
			{
				lock (this)
				{
					cumulativeException = value;
				}
			}
		}

		/// <summary>
		/// Get the current length
		/// </summary>
		public long Length 
		{ 
			get
			{
				long l;
				lock (this) 
				{
					l = bufferLength;
				}
				return l;
			}
		}

		/// <summary>
		/// Get / set the timeout
		/// </summary>
		public int Timeout 
		{
			get 
			{
				return timeout;
			}
			set 
			{
				// Timeouts of zero or less make reads and writes wait with no limit.
				timeout = value;
				log.Log(Level.ALL, "TransferBuffer timeout={0}", value);
			}
		}
	}
}
