using System;

namespace EnterpriseDT.Util
{
	/// <summary>
	/// One fixed-size segment of a <see cref="FastTransferBuffer"/>: the unread bytes start at
	/// Position and run for Length bytes; writes append after them.
	/// </summary>
	internal class BufferSegment
	{
		private readonly byte[] buffer;

		public BufferSegment(int size)
		{
			buffer = new byte[size];
		}

		public byte[] Buffer
		{
			get { return buffer; }
		}

		public int Position { get; set; }

		public int Length { get; set; }

		/// <summary>
		/// The bytes that can still be written after the unread ones.
		/// </summary>
		public int Spare
		{
			get { return buffer.Length - Position - Length; }
		}

		public void Write(byte[] data, int offset, int count)
		{
			Array.Copy(data, offset, buffer, Position + Length, count);
			Length += count;
		}

		public void Init()
		{
			Position = 0;
			Length = 0;
		}
	}
}
