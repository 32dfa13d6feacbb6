namespace EnterpriseDT.Net.FtpServer.Manager.Utility
{
	/// <summary>
	/// Item of a list box: the text shown and the value it stands for.
	/// </summary>
	public class ListBoxItem
	{
		private string text;
		private object tag;

		public ListBoxItem(string text, object tag)
		{
			this.text = text;
			this.tag = tag;
		}

		/// <summary>The value the item stands for.</summary>
		public object Tag
		{
			get { return tag; }
		}

		public override string ToString()
		{
			return text;
		}
	}
}
