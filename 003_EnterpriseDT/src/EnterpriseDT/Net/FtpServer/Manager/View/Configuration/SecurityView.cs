/*
 * Shows the global password settings as three check boxes bound to the Global table of a
 * ConfigDataSet. A change to any check box, including one inside a nested container, starts
 * timerInput. On its tick, the pending edit is committed to the bound row and the timer stops.
 * Turning password storage on or off also shows an information dialog, unless IsInitializing is
 * true.
 */
#region Using directives

using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Resources;

using EnterpriseDT.Net.FtpServer;
using EnterpriseDT.Net.FtpServer.Manager.View.Help;
using EnterpriseDT.Net.FtpServer.Config;

#endregion

namespace EnterpriseDT.Net.FtpServer.Manager.View.Configuration
{
	/// <summary>
	/// Displays the password security settings.
	/// </summary>
	public class SecurityView : ViewBase
	{
		private System.Windows.Forms.CheckBox storePasswords;
		private System.Windows.Forms.BindingSource globalBindingSource;
		private System.Windows.Forms.CheckBox strongPasswords;
		private System.Windows.Forms.Timer timerInput;
		private EnterpriseDT.Net.FtpServer.Manager.View.Help.HelpBrowser helpBrowser1;
		private DevExpress.XtraEditors.PanelControl panelControl1;
		private System.Windows.Forms.CheckBox permitPasswordChanges;
		private System.ComponentModel.IContainer components;

		public SecurityView()
		{
			InitializeComponent();
			AddHelpRequestHandlers( this.Controls );
		}
		
		/// <summary>
		/// Walks the control tree recursively. Check boxes get the change handler, and only
		/// controls that are not check boxes are searched for children.
		/// </summary>
		private void AddHelpRequestHandlers(Control.ControlCollection controls) 
		{
			foreach(Control control in controls)
			{
				if (control is CheckBox)
				{
					((CheckBox) control).CheckedChanged += new EventHandler( OnControlChanged );
				}
				else if (control.Controls != null && control.Controls.Count > 0)
				{
					AddHelpRequestHandlers( control.Controls );
				}
			}
		}

		/// <summary>
		/// Moves the binding source to the first row, so the check boxes show the first Global row
		/// when the view opens.
		/// </summary>
		private void OnViewOpening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Make sure we see the first record
			globalBindingSource.Position = 0;
		}

		/// <summary>
		/// The commit waits for the timer rather than happening in this handler. Restarting the
		/// timer on each change lets a quick series of clicks end in one commit.
		/// </summary>
		private void OnControlChanged(object sender, System.EventArgs e)
		{
			timerInput.Start();
		}

		/// <summary>
		/// EndEdit writes the check box values into the Global row. Stopping the timer makes each
		/// burst of changes commit only once.
		/// </summary>
		private void timerInput_Tick(object sender, System.EventArgs e)
		{
			globalBindingSource.EndEdit();
			timerInput.Stop();
		}

		private void OnStorePasswordsCheckedChanged(object sender, System.EventArgs e)
		{
			// The dialog appears whether the box was checked or cleared, but not while
			// IsInitializing is true.
			if ( !IsInitializing )
			{
				MessageBoxes.MessageDialog dialog = new MessageBoxes.MessageDialog();
				dialog.SetButtons(MessageBoxButtons.OK);
				dialog.SetIcon(MessageBoxIcon.Information);
				dialog.SetCaption("Storing Passwords");
				dialog.SetMessage(
					"Only those passwords that were created or modified while this " + 
					"option is enabled will be stored.");
				dialog.SetHelpTopic("storingPasswords");
				dialog.Show(this);
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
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
			this.storePasswords = new System.Windows.Forms.CheckBox();
			this.globalBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.strongPasswords = new System.Windows.Forms.CheckBox();
			this.timerInput = new System.Windows.Forms.Timer(this.components);
			this.helpBrowser1 = new EnterpriseDT.Net.FtpServer.Manager.View.Help.HelpBrowser();
			this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
			this.permitPasswordChanges = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.globalBindingSource)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
			this.panelControl1.SuspendLayout();
			this.SuspendLayout();
			// 
			// storePasswords
			// 
			this.storePasswords.AutoSize = true;
			this.storePasswords.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.globalBindingSource, "StorePasswords", true));
			this.storePasswords.Location = new System.Drawing.Point(6, 6);
			this.storePasswords.Name = "storePasswords";
			this.storePasswords.Size = new System.Drawing.Size(154, 17);
			this.storePasswords.TabIndex = 0;
			this.storePasswords.Text = "Store encrypted passwords";
			this.storePasswords.UseVisualStyleBackColor = true;
			this.storePasswords.CheckedChanged += new System.EventHandler(this.OnStorePasswordsCheckedChanged);
			// 
			// globalBindingSource
			// 
			this.globalBindingSource.DataMember = "Global";
			this.globalBindingSource.DataSource = new EnterpriseDT.Net.FtpServer.Config.ConfigDataSet();
			// 
			// strongPasswords
			// 
			this.strongPasswords.AutoSize = true;
			this.strongPasswords.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.globalBindingSource, "ApplyPasswordPolicy", true));
			this.strongPasswords.Location = new System.Drawing.Point(6, 29);
			this.strongPasswords.Name = "strongPasswords";
			this.strongPasswords.Size = new System.Drawing.Size(138, 17);
			this.strongPasswords.TabIndex = 1;
			this.strongPasswords.Text = "Force strong passwords";
			this.strongPasswords.UseVisualStyleBackColor = true;
			// 
			// timerInput
			// 
			this.timerInput.Tick += new System.EventHandler(this.timerInput_Tick);
			// 
			// helpBrowser1
			// 
			this.helpBrowser1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.helpBrowser1.Location = new System.Drawing.Point(222, 6);
			this.helpBrowser1.Name = "helpBrowser1";
			this.helpBrowser1.Size = new System.Drawing.Size(225, 300);
			this.helpBrowser1.TabIndex = 2;
			this.helpBrowser1.Topic = null;
			this.helpBrowser1.View = this;
			// 
			// panelControl1
			// 
			this.panelControl1.Controls.Add(this.permitPasswordChanges);
			this.panelControl1.Controls.Add(this.storePasswords);
			this.panelControl1.Controls.Add(this.helpBrowser1);
			this.panelControl1.Controls.Add(this.strongPasswords);
			this.panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelControl1.Location = new System.Drawing.Point(0, 0);
			this.panelControl1.Name = "panelControl1";
			this.panelControl1.Size = new System.Drawing.Size(453, 312);
			this.panelControl1.TabIndex = 3;
			// 
			// permitPasswordChanges
			// 
			this.permitPasswordChanges.AutoSize = true;
			this.permitPasswordChanges.DataBindings.Add(new System.Windows.Forms.Binding("Checked", this.globalBindingSource, "AllowChangePassword", true));
			this.permitPasswordChanges.Location = new System.Drawing.Point(6, 52);
			this.permitPasswordChanges.Name = "permitPasswordChanges";
			this.permitPasswordChanges.Size = new System.Drawing.Size(147, 17);
			this.permitPasswordChanges.TabIndex = 3;
			this.permitPasswordChanges.Text = "Permit password changes";
			this.permitPasswordChanges.UseVisualStyleBackColor = true;
			// 
			// SecurityView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panelControl1);
			this.HelpBrowser = this.helpBrowser1;
			this.Name = "SecurityView";
			this.Size = new System.Drawing.Size(453, 312);
			this.ViewOpening += new System.ComponentModel.CancelEventHandler(this.OnViewOpening);
			((System.ComponentModel.ISupportInitialize)(this.globalBindingSource)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
			this.panelControl1.ResumeLayout(false);
			this.panelControl1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
