namespace EnterpriseDT.Net.FtpServer.Manager.View.Configuration.IPFilter
{
	partial class IPFilterForm
	{
		#region Windows Form Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private IPFilterControl ipFilterControl1;
		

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

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.ipFilterControl1 = new IPFilterControl();
			this.SuspendLayout();
			// 
			// ipFilterControl1
			// 
			this.ipFilterControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ipFilterControl1.Location = new System.Drawing.Point( 0, 0 );
			this.ipFilterControl1.Name = "ipFilterControl1";
			this.ipFilterControl1.ShowHelpBrowser = true;
			this.ipFilterControl1.ShowSingleFilter = false;
			this.ipFilterControl1.Size = new System.Drawing.Size( 456, 399 );
			this.ipFilterControl1.TabIndex = 0;
			// 
			// IPFilterForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size( 456, 399 );
			this.Controls.Add( this.ipFilterControl1 );
			this.MinimizeBox = false;
			this.Name = "IPFilterForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "IP Filtering";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler( this.IPFilterForm_FormClosed );
			this.ResumeLayout( false );
		}

		#endregion
	}
}
