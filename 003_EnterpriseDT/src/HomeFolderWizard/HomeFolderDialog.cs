/*
 * Dialog for choosing either a user's default home folder under the site's default home directory
 * or a folder picked in a node tree. SetUserName must be called before the form loads, because
 * Load builds the default path and the existence checks from nodeName. Lookups run as DataTable
 * filters over the configuration data set, and closing with OK on an existing default folder asks
 * for confirmation.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.IO;

using EnterpriseDT.Util.Debug;
using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.FileSystem;
using DevExpress.XtraEditors;
using ServerHost;
using MessageBoxes;
using NodeTrees;

namespace HomeFolderWizard {
	internal class HomeFolderDialog : Form {	
		#region class variables

		private string nodeName;
		private ConfigDataSet.NodeRow defaultParent;

		private ConfigDataSet.SiteRow site;
		
		
		private Logger logger = Logger.GetLogger("NodeForm");
		
		#endregion
		
		#region Controls

		private System.ComponentModel.IContainer components;
		private PanelControl panelControl1;
		private SimpleButton cancel;
		private SimpleButton ok;
		private Label label1;
		private TextBox defaultHomeDirPath;
		private RadioButton nonDefaultHomeDir;
		private RadioButton defaultHomeDir;
		private NodeTreeView nodeTree1;
		
		#endregion	

		#region Constructors

		public HomeFolderDialog() {
			InitializeComponent();
		}

		#endregion
	
		#region Public Methods

		public FileSystemNode GetSelectedNode() {
			return nodeTree1.GetFocusedNode();
		}

		public void SetUserName(string value) {
			nodeName = value;
		}

		public bool IsDefaultHomeDirChosen() {
			return defaultHomeDir.Checked;
		}

		/// <summary>
		/// The value stored here is replaced in Load whenever the site's default home directory
		/// resolves.
		/// </summary>
		public void SetSelectedNode(ConfigDataSet.NodeRow value) {
			defaultParent = value;
		}
		
		#endregion

		#region private methods
		
		private void NodeForm_Load(object sender, System.EventArgs e) {
			try {
				// Only non-system sites count; more than one is rejected, and none makes sites[0]
				// throw, so both cases end in the catch below.
				ConfigDataSet.SiteRow[] sites = (ConfigDataSet.SiteRow[])AdminServerLink.GetInstance().GetConfigData().Site.Select("NOT System");
				if (sites.Length > 1) {
					throw new NotSupportedException("This user-wizard will only work for configurations with one non-system site.");							
				}					
				site = sites[0];
				
				FileSystemNode parent = AdminServerLink.GetInstance().GetFileSystem().GetNode(AdminServerLink.GetInstance().GetSession(), site.DefaultHomeDirID);
                defaultParent = parent.GetNodeRow();
                defaultHomeDirPath.Text = parent.GetPath(AdminServerLink.GetInstance().GetSession()) + " (" + Path.Combine(defaultParent.Configuration, nodeName)+ ")"; 
				
				// Default is preselected when no folder of that name exists, or when one exists
				// with no site user on this site attached; otherwise the tree option is chosen.
				if(GetUsingDefaultHomeDirAccount() == null) {
					defaultHomeDir.Checked = true;
				} else {
					nonDefaultHomeDir.Checked = true;
				}
			} catch(Exception ex) {
				// Any failure, such as a missing site or node, is logged and the dialog falls back
				// to the tree option.
				logger.Error(ex);
				nonDefaultHomeDir.Checked = true;
			}
		}

		/// <summary>
		/// Doubles single quotes so a name stays one literal inside a filter: o'neil becomes
		/// o''neil.
		/// </summary>
		private static string EscapeFilterValue(string value) {
			return value == null ? null : value.Replace("'", "''");
		}

		private bool HomeDirectoryExists {
			get {
				// Needs defaultParent set; it matches child nodes of the default parent whose Name
				// equals nodeName.
				string selector = string.Format("ParentNodeID='{0}' AND Name='{1}'",  defaultParent.NodeID, EscapeFilterValue(nodeName));
				ConfigDataSet.NodeRow[] all = (ConfigDataSet.NodeRow[])AdminServerLink.GetInstance().GetConfigData().Node.Select(selector);
				return all.Length > 0;				
			}
		}

		/// <summary>
		/// Returns null both when the folder is absent and when it exists without a linked site
		/// user; only the first matching node is checked.
		/// </summary>
		private string GetUsingDefaultHomeDirAccount() {
			if (!HomeDirectoryExists) {
				return null;
			}
			
			string selector = string.Format("ParentNodeID='{0}' AND Name='{1}'",  defaultParent.NodeID, EscapeFilterValue(nodeName));
			ConfigDataSet.NodeRow[] all = (ConfigDataSet.NodeRow[])AdminServerLink.GetInstance().GetConfigData().Node.Select(selector);
			return GetAssociatedAccount(all[0]);			

		}

		private string GetAssociatedAccount(ConfigDataSet.NodeRow homeDirNode) {
			string selector = string.Format("NodeID='{0}' AND SiteID='{1}'",  homeDirNode.NodeID, site.SiteID);
			ConfigDataSet.SiteUserRow[] all = (ConfigDataSet.SiteUserRow[])AdminServerLink.GetInstance().GetConfigData().SiteUser.Select(selector);

			if (all.Length <= 0) {
				return null;
			}
			
			// When several site users match, only the first one's user name is reported.
			return all[0].UserRow.UserName;
		}
		
		private void defaultHomeDir_CheckedChanged(object sender, System.EventArgs e) {
			// The tree is usable only while the non-default option is checked.
			nodeTree1.Enabled = nonDefaultHomeDir.Checked;
			if (defaultHomeDir.Checked) {
				if (this.defaultParent == null || this.nodeName == null) {
                    // Checking the other radio button unchecks this one, which raises this handler
                    // again.
                    nonDefaultHomeDir.Checked = true;
                    MessageDialog.ShowMessage(this, "Default home folders are not available due to a configuration error.\n\nPlease contact EnterpriseDT support.",
							"Configuration Error", MessageBoxIcon.Hand);
				}
			}			
		}

		private void NodeForm_Closing(object sender, System.Windows.Forms.FormClosingEventArgs e) {			
			// Only an OK close with the default option on an existing folder prompts; answering no
			// cancels the close and keeps the dialog open.
			if(DialogResult == DialogResult.OK && defaultHomeDir.Checked && HomeDirectoryExists) {
                e.Cancel = !MessageDialog.AskYesNo(this, "This folder already exists.  Are you sure you want to set this as the home-folder for " + nodeName + "?", "Reusing Home-Folder");
			}
		}		
		
		#endregion

		#region Component Designer generated code
	
		protected override void Dispose( bool disposing ) {
			if(disposing && components != null) {
				components.Dispose();
			}

			base.Dispose( disposing );
		}
		/// <summary>
		/// Only defaultHomeDir gets a CheckedChanged handler, so changes to nonDefaultHomeDir are
		/// seen when its partner unchecks.
		/// </summary>
		private void InitializeComponent() {
			this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
			this.defaultHomeDirPath = new System.Windows.Forms.TextBox();
			this.nonDefaultHomeDir = new System.Windows.Forms.RadioButton();
			this.defaultHomeDir = new System.Windows.Forms.RadioButton();
			this.nodeTree1 = new NodeTreeView();
			this.cancel = new DevExpress.XtraEditors.SimpleButton();
			this.ok = new DevExpress.XtraEditors.SimpleButton();
			this.label1 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
			this.panelControl1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelControl1
			// 
			this.panelControl1.Controls.Add(this.defaultHomeDirPath);
			this.panelControl1.Controls.Add(this.nonDefaultHomeDir);
			this.panelControl1.Controls.Add(this.defaultHomeDir);
			this.panelControl1.Controls.Add(this.nodeTree1);
			this.panelControl1.Controls.Add(this.cancel);
			this.panelControl1.Controls.Add(this.ok);
			this.panelControl1.Controls.Add(this.label1);
			this.panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelControl1.Location = new System.Drawing.Point(0, 0);
			this.panelControl1.Name = "panelControl1";
			this.panelControl1.Size = new System.Drawing.Size(358, 350);
			this.panelControl1.TabIndex = 0;
			// 
			// defaultHomeDirPath
			// 
			this.defaultHomeDirPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.defaultHomeDirPath.Location = new System.Drawing.Point(36, 51);
			this.defaultHomeDirPath.Name = "defaultHomeDirPath";
			this.defaultHomeDirPath.ReadOnly = true;
			this.defaultHomeDirPath.Size = new System.Drawing.Size(310, 20);
			this.defaultHomeDirPath.TabIndex = 9;
			// 
			// nonDefaultHomeDir
			// 
			this.nonDefaultHomeDir.AutoSize = true;
			this.nonDefaultHomeDir.Location = new System.Drawing.Point(16, 78);
			this.nonDefaultHomeDir.Name = "nonDefaultHomeDir";
			this.nonDefaultHomeDir.Size = new System.Drawing.Size(183, 17);
			this.nonDefaultHomeDir.TabIndex = 8;
			this.nonDefaultHomeDir.Text = "Select non-default home folder";
			this.nonDefaultHomeDir.UseVisualStyleBackColor = true;
			// 
			// defaultHomeDir
			// 
			this.defaultHomeDir.AutoSize = true;
			this.defaultHomeDir.Checked = true;
			this.defaultHomeDir.Location = new System.Drawing.Point(16, 33);
			this.defaultHomeDir.Name = "defaultHomeDir";
			this.defaultHomeDir.Size = new System.Drawing.Size(163, 17);
			this.defaultHomeDir.TabIndex = 7;
			this.defaultHomeDir.TabStop = true;
			this.defaultHomeDir.Text = "Create default home folder";
			this.defaultHomeDir.UseVisualStyleBackColor = true;
			this.defaultHomeDir.CheckedChanged += new System.EventHandler(this.defaultHomeDir_CheckedChanged);
			// 
			// nodeTree1
			// 
			this.nodeTree1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.nodeTree1.Enabled = false;
			this.nodeTree1.Location = new System.Drawing.Point(36, 96);
			this.nodeTree1.Name = "nodeTree1";
			this.nodeTree1.ShowHiddenNodes = false;
			this.nodeTree1.Size = new System.Drawing.Size(310, 213);
			this.nodeTree1.TabIndex = 6;
			// 
			// cancel
			// 
			this.cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel.Location = new System.Drawing.Point(271, 315);
			this.cancel.Name = "cancel";
			this.cancel.Size = new System.Drawing.Size(75, 23);
			this.cancel.TabIndex = 2;
			this.cancel.Text = "Cancel";
			// 
			// ok
			// 
			this.ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.ok.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.ok.Location = new System.Drawing.Point(190, 315);
			this.ok.Name = "ok";
			this.ok.Size = new System.Drawing.Size(75, 23);
			this.ok.TabIndex = 1;
			this.ok.Text = "OK";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(13, 13);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(118, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Select a home folder";
			// 
			// NodeForm
			// 
			this.AcceptButton = this.ok;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancel;
			this.ClientSize = new System.Drawing.Size(358, 350);
			this.Controls.Add(this.panelControl1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NodeForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Home Folder";
			this.Load += new System.EventHandler(this.NodeForm_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NodeForm_Closing);
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
			this.panelControl1.ResumeLayout(false);
			this.panelControl1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
		
	}
}
