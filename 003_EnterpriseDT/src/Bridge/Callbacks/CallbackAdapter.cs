/*
 * Forwards callbacks to the Connection it was built with: faults go straight to the connection,
 * while errors and closing go to the object returned by its bml().
 */
using System;
using Callbacks;
using Handlers;

namespace Bridge.Callbacks {
	
	internal class CallbackAdapter:IConnectionCallbacks, IChannelListener {
		
		internal Connection Connection;
		
		// -------------------------------- Constructor, destructors ----------------------------------------
		
		internal CallbackAdapter(Connection con) {
			Connection = con;
		}
		
		#region Public Functions
		
		public void HandleFault(Packet packet) {
			this.Connection.HEVGMXOiQ(packet);
		}
		
		public void OnError(Exception ex, string message) {
			this.Connection.bml().OnError(ex, message);
		}
		
		public void OnClosed() {
			this.Connection.bml().Kgq1EIhhuJ(0, "");
		}
		#endregion
	}
}
