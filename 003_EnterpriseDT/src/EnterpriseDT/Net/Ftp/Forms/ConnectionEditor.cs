using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace EnterpriseDT.Net.Ftp.Forms
{
	/// <summary>
	/// Design-time editor of a control's Connection property: a drop-down list of the FTP
	/// connections in the same container.
	/// </summary>
	public class ConnectionEditor : UITypeEditor
	{
		/// <summary>The editor is a drop-down.</summary>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		/// <summary>Lets the user pick one of the container's connections, or none.</summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService service = provider == null ? null :
				(IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (service == null || context == null || context.Container == null)
				return value;
			ListBox list = new ListBox();
			list.Items.Add("(none)");
			foreach (IComponent component in context.Container.Components)
			{
				if (component is ExFTPConnection)
					list.Items.Add(component);
			}
			list.SelectedItem = value ?? "(none)";
			list.Click += delegate { service.CloseDropDown(); };
			service.DropDownControl(list);
			return list.SelectedItem as ExFTPConnection;
		}
	}
}
