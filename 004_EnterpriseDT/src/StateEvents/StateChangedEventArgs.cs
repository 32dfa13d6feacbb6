/*
 * Event data that carries a connection state and a closed flag.
 */
using System;

namespace StateEvents
{
	class StateChangedEventArgs: EventArgs
	{
		Requests.ConnectionState2 state;
		bool isClosed;
		
		public Requests.ConnectionState2 GetState()
		{
			return this.state;
		}

		private void SetState (Requests.ConnectionState2 value)
		{
			this.state = value;
		}

		public bool GetIsClosed()
		{
			return this.isClosed;
		}
		
		/// <summary>
		/// Both values are fixed here: SetState is private and the flag has no setter.
		/// </summary>
		public StateChangedEventArgs (Requests.ConnectionState2 state, bool isClosed)
		{
			this.SetState(state);
			this.isClosed = isClosed;
		}
	}
}
