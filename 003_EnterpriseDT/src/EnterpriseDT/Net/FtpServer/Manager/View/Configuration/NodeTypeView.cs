using System.ComponentModel;
using System.Windows.Forms;
using EnterpriseDT.Net.FtpServer.Config;

namespace EnterpriseDT.Net.FtpServer.Manager.View.Configuration
{
	/// <summary>
	/// Debug screen of the folder types: each type's name, description, whether its folders may
	/// have sub-folders, and the plug-in (file-system adapter) that serves its folders.
	/// </summary>
	public class NodeTypeView : ViewBase
	{
		private IContainer components = new Container();
		private BindingSource nodeTypeBindingSource;
		private BindingSource plugInBindingSource;
		private DevExpress.XtraGrid.GridControl gridControl1 = new DevExpress.XtraGrid.GridControl();
		private DevExpress.XtraGrid.Views.Grid.GridView nodeTypeView = new DevExpress.XtraGrid.Views.Grid.GridView();
		private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit plugInLookUpEdit = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();

		public NodeTypeView()
		{
			nodeTypeBindingSource = new BindingSource(components);
			nodeTypeBindingSource.DataMember = "NodeType";
			nodeTypeBindingSource.DataSource = new ConfigDataSet();
			nodeTypeBindingSource.Sort = "Name";
			plugInBindingSource = new BindingSource(components);
			plugInBindingSource.DataMember = "PlugIn";
			plugInBindingSource.DataSource = new ConfigDataSet();
			plugInBindingSource.Sort = "Name";

			plugInLookUpEdit.DataSource = plugInBindingSource;
			plugInLookUpEdit.DisplayMember = "Name";
			plugInLookUpEdit.ValueMember = "PlugInID";
			plugInLookUpEdit.Name = "plugInLookUpEdit";
			gridControl1.RepositoryItems.Add(plugInLookUpEdit);

			nodeTypeView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
				Column("Name", "Name", 0, null), Column("Description", "Description", 1, null),
				Column("PlugInID", "Plug-in", 2, plugInLookUpEdit), Column("CanHaveChildren", "Can have sub-folders", 3, null) });
			nodeTypeView.GridControl = gridControl1;
			nodeTypeView.NewItemRowText = "Click here to add a new folder type";
			nodeTypeView.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Top;
			nodeTypeView.OptionsView.ShowGroupPanel = false;
			gridControl1.MainView = nodeTypeView;
			gridControl1.DataSource = nodeTypeBindingSource;
			gridControl1.Dock = DockStyle.Fill;
			gridControl1.Name = "gridControl1";
			Controls.Add(gridControl1);
			Name = "NodeTypeView";
		}

		private static DevExpress.XtraGrid.Columns.GridColumn Column(string field, string caption, int index,
			DevExpress.XtraEditors.Repository.RepositoryItem edit)
		{
			DevExpress.XtraGrid.Columns.GridColumn column = new DevExpress.XtraGrid.Columns.GridColumn();
			column.FieldName = field;
			column.Caption = caption;
			column.Name = "col" + field;
			column.ColumnEdit = edit;
			column.VisibleIndex = index;
			column.Visible = true;
			column.Width = 140;
			return column;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}
	}
}
