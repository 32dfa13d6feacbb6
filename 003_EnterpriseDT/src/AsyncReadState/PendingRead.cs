/*
 * Records one outstanding read: the target buffer window, progress counters, the read kind, and
 * either a caller state object or an AsyncResult.
 */
using System;
using App.Async;
using Modes;

namespace AsyncReadState {
	internal class PendingRead {
		public byte[] Buffer;
		public int Offset;
		public int Size;
		public int Processed;
		public int Remaining;
		public ConnectionMode ReadKind;
		public object State;
		public AsyncResult AsyncResult;
		/// <summary>
		/// Both constructors start Processed at 0 and Remaining equal to Size; this one leaves
		/// AsyncResult null.
		/// </summary>
		public PendingRead(byte[] buffer, int offset, int size, ConnectionMode type, object stateObject) {
			this.Buffer = buffer;
			this.Offset = offset;
			this.Size = size;
			this.Processed = 0;
			this.ReadKind = type;
			this.Remaining = size;
			this.State = stateObject;
		}
		/// <summary>
		/// Same setup, but it stores the AsyncResult and leaves State null.
		/// </summary>
		public PendingRead(byte[] buffer, int offset, int size, ConnectionMode type, AsyncResult asyncResult) {
			this.Buffer = buffer;
			this.Offset = offset;
			this.Size = size;
			this.Processed = 0;
			this.ReadKind = type;
			this.Remaining = size;
			this.AsyncResult = asyncResult;
		}
	}
}
