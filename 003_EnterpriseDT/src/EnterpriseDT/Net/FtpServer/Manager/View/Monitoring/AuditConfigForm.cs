using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace EnterpriseDT.Net.FtpServer.Manager.View.Monitoring
{
	/// <summary>
	/// Display audit configuration dialog to the user
	/// </summary>
	public class AuditConfigForm : Form
	{
		private System.ComponentModel.IContainer components;

		private EnterpriseDT.Net.FtpServer.Manager.View.Trigger.AuditTriggerView auditTriggerView1;
	
		/// <summary>
		/// Default constructor.  Do not use, required by windows forms designer
		/// </summary>
		public AuditConfigForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Display the AuditConfigForm
		/// </summary>
		/// <param name="parent"></param>
		public AuditConfigForm(ViewBase parent)
		{
			// The view must exist before it can be opened against the parent, so initialization
			// comes first.
			InitializeComponent();
			this.auditTriggerView1.OpenSubView(parent);
			// The help topic is the view's runtime type name, so renaming that class changes which
			// help topic is shown.
			this.auditTriggerView1.Help.Topic = this.auditTriggerView1.GetType().Name;
		}
	
		/// <summary>
		/// Destroy window and underlying resources
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Components is only assigned by designer code that needs it, so it can be null
				// here.
				if(components != null)
				{
					components.Dispose();
				}
			}
			// Always called, whether or not disposing, so the base form releases its own handle.
			base.Dispose( disposing );
		}
		

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.auditTriggerView1 = new EnterpriseDT.Net.FtpServer.Manager.View.Trigger.AuditTriggerView();
			this.SuspendLayout();
			// 
			// auditTriggerView1
			// 
			this.auditTriggerView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.auditTriggerView1.Location = new System.Drawing.Point(0, 0);
			this.auditTriggerView1.Name = "auditTriggerView1";
			this.auditTriggerView1.Size = new System.Drawing.Size(340, 313);
			this.auditTriggerView1.TabIndex = 0;
			// 
			// AuditConfigForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(340, 313);
			this.Controls.Add(this.auditTriggerView1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AuditConfigForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Configure Auditing";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
