namespace EnterpriseDT.Net.FtpServer.Trigger
{
	/// <summary>
	/// Defines a trigger interface.  A trigger can be notified when Ftp Server
	/// events are generated.
	/// </summary>
	public interface ITrigger : EnterpriseDT.Net.FtpServer.Core.IPlugIn 
	{
		/// <summary>
		/// Configure the trigger
		/// </summary>
		void Configure(string configuration);

		/// <summary>
		/// Handle a trigger event.
		/// </summary>
		void OnTriggerEvent(TriggerEvent eventInfo);

	}
}
