using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EnterpriseDT.Net.Ftp.Forms
{
	/// <summary>
	/// Property grid that edits the properties of an FTP connection that its Properties list.
	/// </summary>
	[DefaultProperty("Connection")]
	public class FTPConnectionEditor : FTPControl
	{
		private PropertyGrid grid = new PropertyGrid();
		private FTPConnectionProperties properties = new FTPConnectionProperties();

		/// <summary>
		/// Creates the editor.
		/// </summary>
		public FTPConnectionEditor()
		{
			grid.Dock = DockStyle.Fill;
			grid.PropertySort = PropertySort.Categorized;
			grid.ToolbarVisible = false;
			Controls.Add(grid);
		}

		/// <summary>
		/// The connection edited.
		/// </summary>
		[Editor(typeof(ConnectionEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public override ExFTPConnection Connection
		{
			get { return base.Connection; }
			set
			{
				base.Connection = value;
				Bind();
			}
		}

		/// <summary>
		/// The properties shown.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public FTPConnectionProperties Properties
		{
			get { return properties; }
			set
			{
				properties = value ?? new FTPConnectionProperties(false);
				Bind();
			}
		}

		/// <summary>Background color of the help area.</summary>
		public Color HelpBackColor { get { return grid.HelpBackColor; } set { grid.HelpBackColor = value; } }

		/// <summary>Text color of the help area.</summary>
		public Color HelpForeColor { get { return grid.HelpForeColor; } set { grid.HelpForeColor = value; } }

		/// <summary>Color of the grid lines.</summary>
		public Color LineColor { get { return grid.LineColor; } set { grid.LineColor = value; } }

		/// <summary>Background color of the values.</summary>
		public Color ViewBackColor { get { return grid.ViewBackColor; } set { grid.ViewBackColor = value; } }

		/// <summary>Text color of the values.</summary>
		public Color ViewForeColor { get { return grid.ViewForeColor; } set { grid.ViewForeColor = value; } }

		/// <summary>
		/// Shows the connection's current values again.
		/// </summary>
		public void RefreshProperties()
		{
			grid.Refresh();
		}

		private void Bind()
		{
			grid.SelectedObject = Connection == null ? null : new ConnectionView(Connection, properties);
		}

		/// <summary>
		/// The connection as the grid sees it: only the listed properties.
		/// </summary>
		private class ConnectionView : CustomTypeDescriptor
		{
			private ExFTPConnection connection;
			private FTPConnectionProperties properties;

			public ConnectionView(ExFTPConnection connection, FTPConnectionProperties properties)
				: base(TypeDescriptor.GetProvider(connection).GetTypeDescriptor(connection))
			{
				this.connection = connection;
				this.properties = properties;
			}

			public override PropertyDescriptorCollection GetProperties()
			{
				return properties.GetProperties(connection);
			}

			public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
			{
				return properties.GetProperties(connection);
			}

			public override object GetPropertyOwner(PropertyDescriptor pd)
			{
				return connection;
			}
		}
	}
}
