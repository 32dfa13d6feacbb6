/*
 * Abstract base for byte streams that write, flush, close and report whether data is available,
 * holding a StreamContext sink that subclasses share and that can be replaced later.
 */
using StreamTransforms;

namespace SshChannelStreams
{
	internal abstract class StreamBase
	{
		protected StreamBase(StreamContext h)
		{
			this.dataSink = h;
		}

		static StreamBase()
		{
		}

		internal abstract void Write(byte[] b, int off, int len);

		internal abstract void WriteByte(byte b);

		internal abstract void Flush();

		internal abstract void Close();

		public void SetDataSink(StreamContext sink)
		{
			this.dataSink = sink;
		}

		internal abstract bool DataAvailable { get; }

		protected StreamContext dataSink;
	}
}
