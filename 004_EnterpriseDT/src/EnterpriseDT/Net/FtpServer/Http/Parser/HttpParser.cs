/*
 * Two event-argument types carry pieces of a parsed HTTP message to handlers. One holds a body
 * chunk as a slice of a byte buffer, and the other holds a single header name and value. Each has
 * a parameterless constructor and settable properties, so it can be filled in after it is created.
 */
using System;

namespace EnterpriseDT.Net.FtpServer.Http.Parser
{
	/// <summary>
	/// Raised on reception of a body chunk
	/// </summary>
	public class BodyEventArgs : EventArgs
	{
		byte[] buffer;
		int offset;
		int count;

		/// <summary>
		/// Offset and Count mark where the chunk sits in the buffer. The array reference is stored
		/// as given, and no bounds are checked.
		/// </summary>
		public BodyEventArgs(byte[] buffer, int offset, int count)
		{
			this.Buffer = buffer;
			this.Offset = offset;
			this.Count = count;
		}

		public BodyEventArgs()
		{
		}

		public byte[] Buffer
		{
			get { return buffer; }
			set { buffer = value; }
		}

		public int Count
		{
			get { return count; }
			set { count = value; }
		}

		public int Offset
		{
			get { return offset; }
			set { offset = value; }
		}
	}

	/// <summary>
	/// Event arguments for a header being received
	/// </summary>
	public class HeaderEventArgs : EventArgs
	{
		private string name;
		private string value;

		public HeaderEventArgs(string name, string value)
		{
			this.Name = name;
			this.Value = value;
		}

		public HeaderEventArgs()
		{
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string Value
		{
			get { return value; }
			// The this qualifier is needed because the field shares its name with the setter's
			// implicit value parameter.
			set { this.value = value; }
		}
	}
}
