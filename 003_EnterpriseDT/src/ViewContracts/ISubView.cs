namespace ViewContracts
{
	using EnterpriseDT.Net.FtpServer.Manager.View;

	/// <summary>
	/// A view shown inside another (such as the e-mail and audit settings inside the events
	/// view): the hosting view opens, hides and closes it.
	/// </summary>
	public interface ISubView
	{
		/// <summary>Loads the sub-view's data; parent is the view whose help it uses.</summary>
		bool OpenSubView(ViewBase parent);

		/// <summary>False keeps the hosting view from being hidden.</summary>
		bool HideSubView();

		/// <summary>False keeps the hosting view from being closed.</summary>
		bool CloseSubView();
	}
}
