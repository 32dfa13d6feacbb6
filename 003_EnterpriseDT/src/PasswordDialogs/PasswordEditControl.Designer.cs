namespace PasswordDialogs
{
	partial class PasswordEditControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            this.password2 = new System.Windows.Forms.TextBox();
            this.password1 = new System.Windows.Forms.TextBox();
            this.showCharacters = new DevExpress.XtraEditors.CheckEdit();
            this.password2Label = new DevExpress.XtraEditors.LabelControl();
            this.password1Label = new DevExpress.XtraEditors.LabelControl();
            this.ok = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.showCharacters.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // panelControl1
            // 
            this.panelControl1.Controls.Add(this.ok);
            this.panelControl1.Controls.Add(this.password2);
            this.panelControl1.Controls.Add(this.password1);
            this.panelControl1.Controls.Add(this.showCharacters);
            this.panelControl1.Controls.Add(this.password2Label);
            this.panelControl1.Controls.Add(this.password1Label);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControl1.Location = new System.Drawing.Point(0, 0);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(115, 120);
            this.panelControl1.TabIndex = 0;
            // 
            // password2
            // 
            this.password2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.password2.Location = new System.Drawing.Point(7, 91);
            this.password2.Name = "password2";
            this.password2.PasswordChar = '*';
            this.password2.Size = new System.Drawing.Size(58, 20);
            this.password2.TabIndex = 6;
            // 
            // password1
            // 
            this.password1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.password1.Location = new System.Drawing.Point(7, 47);
            this.password1.Name = "password1";
            this.password1.PasswordChar = '*';
            this.password1.Size = new System.Drawing.Size(61, 20);
            this.password1.TabIndex = 5;
            // 
            // showCharacters
            // 
            this.showCharacters.Location = new System.Drawing.Point(5, 5);
            this.showCharacters.Name = "showCharacters";
            this.showCharacters.Properties.Caption = "Show characters";
            this.showCharacters.Size = new System.Drawing.Size(110, 19);
            this.showCharacters.TabIndex = 4;
            this.showCharacters.CheckedChanged += new System.EventHandler(this.showCharacters_CheckedChanged);
            // 
            // password2Label
            // 
            this.password2Label.Location = new System.Drawing.Point(7, 75);
            this.password2Label.Name = "password2Label";
            this.password2Label.Size = new System.Drawing.Size(75, 13);
            this.password2Label.TabIndex = 2;
            this.password2Label.Text = "Password again";
            // 
            // password1Label
            // 
            this.password1Label.Location = new System.Drawing.Point(7, 30);
            this.password1Label.Name = "password1Label";
            this.password1Label.Size = new System.Drawing.Size(46, 13);
            this.password1Label.TabIndex = 0;
            this.password1Label.Text = "Password";
            // 
            // ok
            // 
            this.ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.ok.Location = new System.Drawing.Point(74, 46);
            this.ok.Name = "ok";
            this.ok.Size = new System.Drawing.Size(36, 23);
            this.ok.TabIndex = 7;
            this.ok.Text = "OK";
            this.ok.Click += new System.EventHandler(this.ok_Click);
            // 
            // PasswordEditControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelControl1);
            this.MinimumSize = new System.Drawing.Size(115, 120);
            this.Name = "PasswordEditControl";
            this.Size = new System.Drawing.Size(115, 120);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.panelControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.showCharacters.Properties)).EndInit();
            this.ResumeLayout(false);

		}

		#endregion

		private DevExpress.XtraEditors.PanelControl panelControl1;
		private DevExpress.XtraEditors.LabelControl password1Label;
		private System.Windows.Forms.TextBox password2;
		private System.Windows.Forms.TextBox password1;
		private DevExpress.XtraEditors.CheckEdit showCharacters;
		private DevExpress.XtraEditors.LabelControl password2Label;
		private DevExpress.XtraEditors.SimpleButton ok;

	}
}
