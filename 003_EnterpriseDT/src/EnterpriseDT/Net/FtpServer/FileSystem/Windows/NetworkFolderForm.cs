using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace EnterpriseDT.Net.FtpServer.FileSystem.Windows
{
	/// <summary>
	/// Summary description for NetworkFolderForm.
	/// </summary>
	public class NetworkFolderForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox pathTextBox;
		private System.Windows.Forms.Button macroButton;
		private DevExpress.XtraEditors.SimpleButton cancelButton;
		private DevExpress.XtraEditors.SimpleButton okButton;
		private DevExpress.XtraEditors.PanelControl panelControl1;
		private System.Windows.Forms.ContextMenuStrip macroMenu;
		private System.Windows.Forms.Label label2;

		/// <summary>
		/// Adds the two user-name macros to the menu after the designer has created macroMenu;
		/// calling AddMacroMenuItem before InitializeComponent would fail because the menu does not
		/// exist yet.
		/// </summary>
		public NetworkFolderForm()
		{
			InitializeComponent();
			AddMacroMenuItem(MacroConstants.MacroNames.UserName, "User-name (without domain)");
			AddMacroMenuItem(MacroConstants.MacroNames.UserDomain, "Domain name");
		}

		/// <summary>
		/// Returns the raw text, macros included; macro names are left unexpanded for the adapter
		/// to resolve per session.
		/// </summary>
		public string Path
		{
			get { return pathTextBox.Text; }
			set { pathTextBox.Text = value; }
		}

		/// <summary>
		/// Adds a macro to the menu that can be invokes from the macro
		/// button to the right of the Path text-box.
		/// </summary>
		/// <param name="key">the key of the macro in standard VFS macro form</param>
		/// <param name="description">a macro description to help the user</param>
		/// <returns>the menu item that was added</returns>
		private ToolStripMenuItem AddMacroMenuItem(string key, string description)
		{
			ToolStripMenuItem menuItem = new ToolStripMenuItem(key+" - "+description);
			// The Tag holds only the macro key, so the click handler pastes the key and not the
			// descriptive caption.
			menuItem.Tag = key;
			menuItem.Click += new EventHandler(OnMacroItemClick);
			macroMenu.Items.Add(menuItem);
			return menuItem;
		}
		
		/// <summary>
		/// Event handler for a click on one of the macro-menu items
		/// which pastes the chosen macro text into the text-box at the
		/// current text position.
		/// </summary>
		/// <param name="src">the source menu-item</param>
		/// <param name="e">the event arguments</param>
		private void OnMacroItemClick(object src, EventArgs e)
		{
			ToolStripMenuItem item = (ToolStripMenuItem)src;
			string snippet = (string) item.Tag;
			// The caret position is read before pasting because Paste replaces any selection and
			// moves the caret.
			int pos = pathTextBox.SelectionStart;
			pathTextBox.Paste(snippet);
			pathTextBox.Focus();
			// Puts the caret just past the inserted key. For example, pasting a 10-character key
			// at position 5 leaves the caret at 15, so the next macro goes after it.
			pathTextBox.SelectionStart = pos + snippet.Length;
			pathTextBox.SelectionLength = 0;
		}
		
		/// <summary>
		/// The event handler for a click on the macro button that should
		/// bring up the macro menu.
		/// </summary>
		/// <param name="src">the source button</param>
		/// <param name="e">the event arguments</param>
		private void OnMacroButtonClick(object src, EventArgs e)
		{
			// The point is the centre of the macro button in panelControl1 coordinates, because
			// the button's Left and Top are relative to the panel, not the form.
			Point loc = new Point(macroButton.Left+macroButton.Width/2, macroButton.Top+macroButton.Height/2);
			// PointToScreen must be called on the panel that holds the button; using the form
			// would offset the menu by the panel's position.
			macroMenu.Show(panelControl1.PointToScreen(loc));
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components such as macroMenu are disposed only on an explicit Dispose, never
			// from the finalizer.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NetworkFolderForm));
			this.label1 = new System.Windows.Forms.Label();
			this.pathTextBox = new System.Windows.Forms.TextBox();
			this.macroButton = new System.Windows.Forms.Button();
			this.cancelButton = new DevExpress.XtraEditors.SimpleButton();
			this.okButton = new DevExpress.XtraEditors.SimpleButton();
			this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
			this.macroMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.label2 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
			this.panelControl1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(14, 14);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(204, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Windows path of folder (standard or UNC)";
			// 
			// pathTextBox
			// 
			this.pathTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.pathTextBox.Location = new System.Drawing.Point(17, 31);
			this.pathTextBox.Name = "textBox1";
			this.pathTextBox.Size = new System.Drawing.Size(304, 20);
			this.pathTextBox.TabIndex = 1;
			// 
			// macroButton
			// 
			this.macroButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.macroButton.Image = ((System.Drawing.Image)(resources.GetObject("macro.Image")));
			this.macroButton.Location = new System.Drawing.Point(321, 31);
			this.macroButton.Name = "macro";
			this.macroButton.Size = new System.Drawing.Size(20, 20);
			this.macroButton.TabIndex = 4;
			this.macroButton.UseVisualStyleBackColor = true;
			this.macroButton.Click += new System.EventHandler(this.OnMacroButtonClick);
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(266, 55);
			this.cancelButton.Name = "cancel";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 7;
			this.cancelButton.Text = "Cancel";
			// 
			// okButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Location = new System.Drawing.Point(185, 55);
			this.okButton.Name = "ok";
			this.okButton.Size = new System.Drawing.Size(75, 23);
			this.okButton.TabIndex = 6;
			this.okButton.Text = "OK";
			// 
			// panelControl1
			// 
			this.panelControl1.Controls.Add(this.label2);
			this.panelControl1.Controls.Add(this.label1);
			this.panelControl1.Controls.Add(this.pathTextBox);
			this.panelControl1.Controls.Add(this.macroButton);
			this.panelControl1.Controls.Add(this.okButton);
			this.panelControl1.Controls.Add(this.cancelButton);
			this.panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelControl1.Location = new System.Drawing.Point(0, 0);
			this.panelControl1.Name = "panelControl1";
			this.panelControl1.Size = new System.Drawing.Size(354, 91);
			this.panelControl1.TabIndex = 8;
			// 
			// macroMenu
			// 
			this.macroMenu.Name = "macroMenu";
			this.macroMenu.Size = new System.Drawing.Size(61, 4);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(13, 53);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(167, 29);
			this.label2.TabIndex = 8;
			this.label2.Text = "Path may contain macros.";
			// 
			// NetworkFolderForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(354, 91);
			this.Controls.Add(this.panelControl1);
			this.MaximumSize = new System.Drawing.Size(900, 127);
			this.MinimumSize = new System.Drawing.Size(370, 127);
			this.Name = "NetworkFolderForm";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Network/Macro Folder";
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
			this.panelControl1.ResumeLayout(false);
			this.panelControl1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
