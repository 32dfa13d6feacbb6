using System.ComponentModel;
using System.Windows.Forms;

namespace EnterpriseDT.Net.FtpServer.Manager.View.Debug
{
	/// <summary>
	/// Debug screen that edits the help texts (the main window's help data: topic name, title
	/// and text); the main window writes them back to help.xml when it closes.
	/// </summary>
	public class HelpEditView : ViewBase
	{
		private IContainer components = new Container();
		private BindingSource topicBindingSource;
		private SplitContainer splitContainer1 = new SplitContainer();
		private DevExpress.XtraGrid.GridControl topicGrid = new DevExpress.XtraGrid.GridControl();
		private DevExpress.XtraGrid.Views.Grid.GridView topicView = new DevExpress.XtraGrid.Views.Grid.GridView();
		private TextBox text = new TextBox();

		public HelpEditView()
		{
			topicBindingSource = new BindingSource(components);
			topicView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] { Column("Name", "Topic", 0), Column("Title", "Title", 1) });
			topicView.GridControl = topicGrid;
			topicView.NewItemRowText = "Click here to add a new topic";
			topicView.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Top;
			topicView.OptionsView.ShowGroupPanel = false;
			topicGrid.MainView = topicView;
			topicGrid.Dock = DockStyle.Fill;
			topicGrid.Name = "topicGrid";
			text.Multiline = true;
			text.ScrollBars = ScrollBars.Vertical;
			text.Dock = DockStyle.Fill;
			text.Name = "text";
			splitContainer1.Dock = DockStyle.Fill;
			splitContainer1.Panel1.Controls.Add(topicGrid);
			splitContainer1.Panel2.Controls.Add(text);
			Controls.Add(splitContainer1);
			Name = "HelpEditView";
		}

		private static DevExpress.XtraGrid.Columns.GridColumn Column(string field, string caption, int index)
		{
			DevExpress.XtraGrid.Columns.GridColumn column = new DevExpress.XtraGrid.Columns.GridColumn();
			column.FieldName = field;
			column.Caption = caption;
			column.Name = "col" + field;
			column.VisibleIndex = index;
			column.Visible = true;
			column.Width = 160;
			return column;
		}

		/// <summary>
		/// Binds the grid and the text to the main window's help topics.
		/// </summary>
		public override void SetDataSources()
		{
			topicBindingSource.DataSource = OwnerForm.HelpData;
			topicBindingSource.DataMember = "Topic";
			topicBindingSource.Sort = "Name";
			topicGrid.DataSource = topicBindingSource;
			text.DataBindings.Add("Text", topicBindingSource, "Text", true, DataSourceUpdateMode.OnValidation, "");
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}
	}
}
