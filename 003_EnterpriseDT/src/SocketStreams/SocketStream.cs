using System;
using System.IO;
using Sockets;

namespace SocketStreams
{
	/// <summary>
	/// A stream over a secure socket, plain or TLS as the socket is. Closing the stream closes
	/// the socket only when the stream owns it.
	/// </summary>
	public class SocketStream : Stream
	{
		private SecureSocket socket;
		private bool ownsSocket;

		public SocketStream(SecureSocket socket, bool ownsSocket)
		{
			this.socket = socket;
			this.ownsSocket = ownsSocket;
		}

		public override bool CanRead
		{
			get { return true; }
		}

		public override bool CanWrite
		{
			get { return true; }
		}

		public override bool CanSeek
		{
			get { return false; }
		}

		public override long Length
		{
			get { throw new NotSupportedException(); }
		}

		public override long Position
		{
			get { throw new NotSupportedException(); }
			set { throw new NotSupportedException(); }
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			return socket.Receive(buffer, offset, count);
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			socket.Send(buffer, offset, count);
		}

		public override void Flush()
		{
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			throw new NotSupportedException();
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && ownsSocket)
				socket.Close();
			base.Dispose(disposing);
		}
	}
}
