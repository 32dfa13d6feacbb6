using System.ComponentModel;
using System.Windows.Forms;

namespace EnterpriseDT.Net.Ftp.Forms
{
	/// <summary>
	/// Base of the FTP controls: a user control bound to one FTP connection, which it can also be
	/// given by linking it with the connection.
	/// </summary>
	[ToolboxItem(false)]
	public class FTPControl : UserControl, IFTPComponent
	{
		private ExFTPConnection connection;

		/// <summary>
		/// The FTP connection the control works with.
		/// </summary>
		[Category("Behavior")]
		[Description("FTP connection to use.")]
		[DefaultValue(null)]
		public virtual ExFTPConnection Connection
		{
			get { return connection; }
			set { connection = value; }
		}

		/// <summary>
		/// Links a component with this control: a connection becomes the control's connection.
		/// </summary>
		public virtual void LinkComponent(IFTPComponent component)
		{
			if (component is ExFTPConnection)
				Connection = (ExFTPConnection)component;
		}
	}
}
