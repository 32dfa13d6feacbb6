/*
 * Adapts caller-supplied callbacks into a Stream: each override forwards to its delegate when one
 * is set and otherwise falls back to local fields, a no-op or NotImplementedException. The
 * capability flags come from the constructors unless a BoolProvider is assigned later, and a
 * provider always takes precedence over the stored flag. Read and Write keep a local position and
 * length up to date, and Seek computes a target from those two fields. Handlers can be given to a
 * constructor or assigned later through the matching properties, so one instance can be wired up
 * in stages after construction.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
namespace CallbackStreams
{
	internal class CallbackStream : Stream
	{
		/// <summary>
		/// Callback signatures used by the stream; the providers answer queries and the handlers
		/// carry out actions, matching the Stream members they stand in for.
		/// </summary>
		public delegate bool BoolProvider();

		public delegate long LongProvider();

		public delegate int ReadHandler(byte[] buffer, int offset, int count);

		public delegate void PositionSetter(long value);

		public delegate void DisposeHandler(bool disposing);

		public delegate void WriteHandler(byte[] buffer, int offset, int count);

		public delegate void FlushHandler();

		public delegate void CloseHandler();

		public delegate long SeekHandler(long offset, SeekOrigin origin);

		public delegate void LengthSetter(long value);

		/// <summary>
		/// The fixed capability answers set by the constructors; the CanRead, CanWrite and CanSeek
		/// getters use them only while the matching provider is null.
		/// </summary>
		private bool canRead;

		private bool canWrite;

		private bool canSeek;

		/// <summary>
		/// Locally tracked offset, advanced by Read, assigned by Seek and by the Position setter,
		/// and read back only when no PositionReader is set.
		/// </summary>
		private long position;

		/// <summary>
		/// Locally tracked length, grown by Write and replaced by SetLength; the Length property
		/// never returns it, and only Seek with SeekOrigin.End reads it.
		/// </summary>
		private long length;

		private object tag;

		private BoolProvider canReadSource;

		private BoolProvider canWriteSource;

		private BoolProvider canSeekSource;

		private LongProvider positionReader;

		private PositionSetter positionWriter;

		private LongProvider lengthSource;

		private ReadHandler onRead;

		private WriteHandler onWrite;

		private FlushHandler onFlush;

		private DisposeHandler onDispose;

		private SeekHandler onSeek;

		private CloseHandler onClose;

		private LengthSetter onSetLength;

		public override bool CanRead
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (canReadSource != null)
				{
					return canReadSource();
				}
				return canRead;
			}
		}

		public override bool CanWrite
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (canWriteSource != null)
				{
					return canWriteSource();
				}
				return canWrite;
			}
		}

		public override bool CanSeek
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (canSeekSource != null)
				{
					return canSeekSource();
				}
				return canSeek;
			}
		}

		/// <summary>
		/// Length comes only from LengthSource; without one the getter throws, even though the
		/// local length field may hold a value.
		/// </summary>
		public override long Length
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (lengthSource == null)
				{
					throw new NotImplementedException();
				}
				return lengthSource();
			}
		}

		public override long Position
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// A PositionReader hides the tracked field completely, yet Seek with
				// SeekOrigin.Current still starts from the field and not from the reader.
				if (positionReader != null)
				{
					return positionReader();
				}
				return position;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// The local copy is stored before the callback runs, so it is updated even if the
				// PositionWriter throws.
				position = value;
				if (positionWriter != null)
				{
					positionWriter(value);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CallbackStream(ReadHandler read)
			: this(read, null)
		{
		}

		/// <summary>
		/// CanRead is true only when a read handler is given; writing and seeking are reported as
		/// unsupported.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CallbackStream(ReadHandler read, CloseHandler close)
			: this(read != null, false, false)
		{
			onRead = read;
			onClose = close;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CallbackStream(WriteHandler write)
			: this(write, null)
		{
		}

		/// <summary>
		/// CanWrite is true only when a write handler is given; reading and seeking are reported as
		/// unsupported.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CallbackStream(WriteHandler write, CloseHandler close)
			: this(false, write != null, false)
		{
			onWrite = write;
			onClose = close;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CallbackStream(bool canRead, bool canWrite, bool canSeek)
		{
			this.canRead = canRead;
			this.canWrite = canWrite;
			this.canSeek = canSeek;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CallbackStream()
			: this(false, false, false)
		{
		}

		public object Tag
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return tag;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				tag = value;
			}
		}

		public BoolProvider CanReadSource
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return canReadSource;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				canReadSource = value;
			}
		}

		public BoolProvider CanWriteSource
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return canWriteSource;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				canWriteSource = value;
			}
		}

		public BoolProvider CanSeekSource
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return canSeekSource;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				canSeekSource = value;
			}
		}

		public LongProvider PositionReader
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return positionReader;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				positionReader = value;
			}
		}

		public PositionSetter PositionWriter
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return positionWriter;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				positionWriter = value;
			}
		}

		public LongProvider LengthSource
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return lengthSource;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				lengthSource = value;
			}
		}

		public ReadHandler OnRead
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return onRead;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				onRead = value;
			}
		}

		public WriteHandler OnWrite
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return onWrite;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				onWrite = value;
			}
		}

		public FlushHandler OnFlush
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return onFlush;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				onFlush = value;
			}
		}

		public DisposeHandler OnDispose
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return onDispose;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				onDispose = value;
			}
		}

		public CloseHandler OnClose
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return onClose;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				onClose = value;
			}
		}

		public SeekHandler OnSeek
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return onSeek;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				onSeek = value;
			}
		}

		public LengthSetter OnSetLength
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return onSetLength;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				onSetLength = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int Read(byte[] buffer, int offset, int count)
		{
			if (onRead == null)
			{
				throw new NotImplementedException();
			}
			// The handler's return value, not count, is what moves the position: a read from
			// position 10 that returns 5 leaves it at 15, and a return of 0 leaves it unchanged.
			int num = onRead(buffer, offset, count);
			position += num;
			return num;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Write(byte[] buffer, int offset, int count)
		{
			if (onWrite == null)
			{
				throw new NotImplementedException();
			}
			onWrite(buffer, offset, count);
			// Length grows by the requested count whatever the handler did with the bytes;
			// position is not moved by writes, so a SeekOrigin.Current seek after writing starts
			// from the last read or seek.
			length += count;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Flush()
		{
			if (onFlush != null)
			{
				onFlush();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override long Seek(long offset, SeekOrigin origin)
		{
			// An origin outside the three named cases leaves the target at 0.
			long num = 0L;
			SeekOrigin seekOrigin = origin;
			switch (seekOrigin)
			{
			case SeekOrigin.Begin:
				num = offset;
				break;
			case SeekOrigin.Current:
				num = position + offset;
				break;
			case SeekOrigin.End:
				// The target is computed as length minus offset: with length 100 and offset 10 it
				// is 90.
				num = length - offset;
				break;
			}
			if (onSeek != null)
			{
				// A seek handler replaces the locally computed target entirely; its return value
				// becomes both the new tracked position and the result.
				num = onSeek(offset, origin);
			}
			position = num;
			return num;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void SetLength(long value)
		{
			// The local length is set before the callback runs, so a later SeekOrigin.End seek
			// uses it even when no OnSetLength handler is assigned.
			length = value;
			if (onSetLength != null)
			{
				onSetLength(value);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Close()
		{
			// Close invokes the callback, then the base Close, which runs Dispose(true).
			if (onClose != null)
			{
				onClose();
			}
			base.Close();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			// Only the dispose callback runs here, receiving the disposing flag as passed (true
			// when reached through Close); without a callback the call has no effect.
			if (onDispose != null)
			{
				onDispose(disposing);
			}
		}
	}
}
