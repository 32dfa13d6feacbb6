/*
 * Shows the plug-in records in an editable grid and lets the user add new ones. The grid reads the
 * PlugIn table of a ConfigDataSet through plugInBindingSource, sorted by Name. The Type column
 * stores PlugInTypeID but shows the matching PlugInType name, which plugInTypeLookUpEdit looks up
 * through plugInTypeBindingSource. Only Name, Type, class name and System are visible, and System
 * is read-only.
 */
#region Using directives

using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Columns;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EnterpriseDT.Net.FtpServer.Config;

#endregion

namespace EnterpriseDT.Net.FtpServer.Manager.View.Configuration
{
	/// <summary>
	/// Displays the combined list of system plugins and custom plugins. 
	/// </summary>
	public class PlugInManView : ViewBase
	{
		/// <summary>
		/// Initialises the view
		/// </summary>
		public PlugInManView()
		{
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Disposing the container also releases both binding sources, since they were created
			// with it.
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.plugInBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.gridControl1 = new DevExpress.XtraGrid.GridControl();
			this.plugInGridView = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.gridView2 = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.colPlugInID = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colName = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colClassName = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colPlugInTypeID = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colIsSystem = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colConfiguration = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colCreatedTime = new DevExpress.XtraGrid.Columns.GridColumn();
			this.colModifiedTime = new DevExpress.XtraGrid.Columns.GridColumn();
			this.plugInTypeBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.plugInTypeLookUpEdit = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
			((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.plugInGridView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.plugInTypeLookUpEdit)).BeginInit();
			this.SuspendLayout();
			// 
			// plugInBindingSource
			// 
			this.plugInBindingSource.DataMember = "PlugIn";
			this.plugInBindingSource.DataSource = new EnterpriseDT.Net.FtpServer.Config.ConfigDataSet();
			this.plugInBindingSource.Sort = "Name";
			// 
			// gridControl1
			// 
			this.gridControl1.DataSource = this.plugInBindingSource;
			this.gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridControl1.EmbeddedNavigator.Name = "";
			this.gridControl1.Location = new System.Drawing.Point(0, 0);
			this.gridControl1.MainView = this.plugInGridView;
			this.gridControl1.Name = "gridControl1";
			this.gridControl1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.plugInTypeLookUpEdit});
			this.gridControl1.Size = new System.Drawing.Size(501, 408);
			this.gridControl1.TabIndex = 0;
			this.gridControl1.UseEmbeddedNavigator = true;
			this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.plugInGridView,
            this.gridView2});
			// 
			// plugInGridView
			// 
			this.plugInGridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colPlugInID,
            this.colName,
            this.colPlugInTypeID,
            this.colClassName,
            this.colIsSystem,
            this.colConfiguration,
            this.colCreatedTime,
            this.colModifiedTime});
			this.plugInGridView.GridControl = this.gridControl1;
			this.plugInGridView.Name = "plugInGridView";
			this.plugInGridView.NewItemRowText = "Click here to add a new plug-in";
			this.plugInGridView.OptionsView.NewItemRowPosition = DevExpress.XtraGrid.Views.Grid.NewItemRowPosition.Top;
			this.plugInGridView.OptionsView.ShowDetailButtons = false;
			this.plugInGridView.OptionsView.ShowGroupPanel = false;
			// 
			// gridView2
			// 
			this.gridView2.GridControl = this.gridControl1;
			this.gridView2.Name = "gridView2";
			// 
			// colPlugInID
			// 
			this.colPlugInID.Caption = "PlugInID";
			this.colPlugInID.FieldName = "PlugInID";
			this.colPlugInID.Name = "colPlugInID";
			// 
			// colName
			// 
			this.colName.Caption = "Name";
			this.colName.FieldName = "Name";
			this.colName.Name = "colName";
			this.colName.Visible = true;
			this.colName.VisibleIndex = 0;
			this.colName.Width = 89;
			// 
			// colClassName
			// 
			this.colClassName.Caption = ".NET Class Name";
			this.colClassName.FieldName = "ClassName";
			this.colClassName.Name = "colClassName";
			this.colClassName.Visible = true;
			this.colClassName.VisibleIndex = 2;
			this.colClassName.Width = 276;
			// 
			// colPlugInTypeID
			// 
			this.colPlugInTypeID.Caption = "Type";
			this.colPlugInTypeID.ColumnEdit = this.plugInTypeLookUpEdit;
			this.colPlugInTypeID.FieldName = "PlugInTypeID";
			this.colPlugInTypeID.Name = "colPlugInTypeID";
			this.colPlugInTypeID.Visible = true;
			this.colPlugInTypeID.VisibleIndex = 1;
			this.colPlugInTypeID.Width = 57;
			// 
			// colIsSystem
			// 
			this.colIsSystem.Caption = "System";
			this.colIsSystem.FieldName = "System";
			this.colIsSystem.Name = "colIsSystem";
			this.colIsSystem.OptionsColumn.ReadOnly = true;
			this.colIsSystem.Visible = true;
			this.colIsSystem.VisibleIndex = 3;
			this.colIsSystem.Width = 58;
			// 
			// colConfiguration
			// 
			this.colConfiguration.Caption = "Configuration";
			this.colConfiguration.FieldName = "Configuration";
			this.colConfiguration.Name = "colConfiguration";
			// 
			// colCreatedTime
			// 
			this.colCreatedTime.Caption = "CreatedTime";
			this.colCreatedTime.FieldName = "CreatedTime";
			this.colCreatedTime.Name = "colCreatedTime";
			// 
			// colModifiedTime
			// 
			this.colModifiedTime.Caption = "ModifiedTime";
			this.colModifiedTime.FieldName = "ModifiedTime";
			this.colModifiedTime.Name = "colModifiedTime";
			// 
			// plugInTypeBindingSource
			// 
			this.plugInTypeBindingSource.DataMember = "PlugInType";
			this.plugInTypeBindingSource.DataSource = new EnterpriseDT.Net.FtpServer.Config.ConfigDataSet();
			this.plugInTypeBindingSource.Sort = "Name";
			// 
			// plugInTypeLookUpEdit
			// 
			this.plugInTypeLookUpEdit.AutoHeight = false;
			this.plugInTypeLookUpEdit.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.plugInTypeLookUpEdit.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name", "Name", 33, DevExpress.Utils.FormatType.None, "", true, DevExpress.Utils.HorzAlignment.Near)});
			this.plugInTypeLookUpEdit.DataSource = this.plugInTypeBindingSource;
			this.plugInTypeLookUpEdit.DisplayMember = "Name";
			this.plugInTypeLookUpEdit.Name = "plugInTypeLookUpEdit";
			this.plugInTypeLookUpEdit.ValueMember = "PlugInTypeID";
			// 
			// PlugInManView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.gridControl1);
			this.Name = "PlugInManView";
			this.Size = new System.Drawing.Size(501, 408);
			((System.ComponentModel.ISupportInitialize)(this.plugInBindingSource)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.plugInGridView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.plugInTypeBindingSource)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.plugInTypeLookUpEdit)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region Private variables
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.BindingSource plugInBindingSource;
		private DevExpress.XtraGrid.GridControl gridControl1;
		private DevExpress.XtraGrid.Views.Grid.GridView plugInGridView;
		private GridColumn colPlugInID;
		private GridColumn colName;
		private GridColumn colClassName;
		/// <summary>
		/// Holds a PlugInTypeID value, which the lookup editor shows as a type name in a drop-down.
		/// </summary>
		private GridColumn colPlugInTypeID;
		private DevExpress.XtraGrid.Views.Grid.GridView gridView2;
		private GridColumn colIsSystem;
		private GridColumn colConfiguration;
		private GridColumn colCreatedTime;
		private GridColumn colModifiedTime;
		private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit plugInTypeLookUpEdit;
		private BindingSource plugInTypeBindingSource;
		#endregion
	}
}
