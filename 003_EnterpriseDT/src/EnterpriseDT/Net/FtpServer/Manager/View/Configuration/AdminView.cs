/*
 * Edits the administrator's user row (name, email and full name) and the connection settings of
 * the current site, and changes the administrator's password. When the view opens, Refresh loads
 * the site settings control, then filters the user binding to the first user linked to the current
 * site. Each editor's value reaches its row only when the editor is left and EndEdit is called. A
 * password change updates the user row, the live connection and the config data, then re-encrypts
 * every stored user password from the old key to the new one. The help browser's topic follows
 * whichever control is focused or hovered.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using EnterpriseDT.Net.FtpServer.Config;
using EnterpriseDT.Net.FtpServer.Manager.View.Help;
using EnterpriseDT.Util.Debug;
using Ui.Dialogs;
using FtpServerConnect;


namespace EnterpriseDT.Net.FtpServer.Manager.View.Configuration
{
	public class AdminView : ViewBase
	{
		#region Members
		private System.ComponentModel.IContainer components;
		private DevExpress.XtraEditors.PanelControl panelControl1;
		private SiteConfigControl siteConfigControl1;
		/// <summary>
		/// Refresh reads the current site row from this source to find the site's ID.
		/// </summary>
		private System.Windows.Forms.BindingSource siteBindingSource;
		private System.Windows.Forms.LinkLabel changeAdminPassword;
		/// <summary>
		/// Refresh filters this source down to the administrator's user row.
		/// </summary>
		private System.Windows.Forms.BindingSource adminBindingSource;
		private System.Windows.Forms.Label label1;
		private DevExpress.XtraEditors.TextEdit administratorEdit;
		private DevExpress.XtraEditors.PanelControl advancedPanel;
		private System.Windows.Forms.LinkLabel showAdvanced;
		private DevExpress.XtraEditors.SpinEdit ftpPortEdit;
		private DevExpress.XtraEditors.LabelControl labelControl2;
		private DevExpress.XtraEditors.LabelControl labelControl1;
		private HelpBrowser helpBrowser1;
		private DevExpress.XtraEditors.LabelControl labelControl4;
		private DevExpress.XtraEditors.TextEdit textEdit3;
		private DevExpress.XtraEditors.LabelControl labelControl3;
		private DevExpress.XtraEditors.TextEdit textEdit2;

		/// <summary>Logger</summary>
		Logger logger = Logger.GetLogger("AdminView");
		#endregion

		#region Constructors

		/// <summary>
		/// Creates a new <see cref="AdminView" />
		/// </summary>
		public AdminView()
		{
			InitializeComponent();
		}

		#endregion

		/// <summary>
		/// Binds the view; the administrator's name is written when its box is left, not at each
		/// keystroke (a name typed letter by letter can pass through another user's name)
		/// </summary>
		public override void SetDataSources()
		{
			base.SetDataSources();
			// Index 0 is the UserName binding, which is the only binding InitializeComponent adds
			// to this editor.
			administratorEdit.DataBindings[0].DataSourceUpdateMode = DataSourceUpdateMode.Never;
		}

		#region EventHandlers

		/// <summary>
		/// Refresh the view
		/// </summary>
		private void Refresh(object sender, CancelEventArgs e)
		{
			//commit any edits in progress so that Filter works
			siteConfigControl1.LoadView(siteBindingSource, null, true);
			
			//filter the sites and step through rows
			DataRowView drs = (DataRowView) siteBindingSource.Current;
			ConfigDataSet.SiteRow sr = (ConfigDataSet.SiteRow) drs.Row;
			// SiteID is joined into the select expression as a quoted string, so a site with ID 5
			// gives "SiteID='5'".
			ConfigDataSet.SiteUserRow[] sudrs = (ConfigDataSet.SiteUserRow[]) ServerHost.AdminServerLink.GetInstance().GetConfigData().SiteUser.Select("SiteID='" + sr.SiteID + "'");			
			// Only the first matching SiteUser row is used. If no row matches, the index throws
			// before the filter is set.
			adminBindingSource.Filter = "UserID='" + sudrs[0].UserID + "'";
		}

		#region Methods

		/// <summary>
		/// Show or hide the advanced connection settings
		/// </summary>
		private void DisplayAdvanced(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			advancedPanel.Visible = !advancedPanel.Visible;
			// Swaps the first word of the link text, so "Show advanced administrator connection
			// settings" becomes "Hide advanced administrator connection settings" and back again.
			showAdvanced.Text = advancedPanel.Visible ? showAdvanced.Text.Replace("Show", "Hide") : showAdvanced.Text.Replace("Hide", "Show");
			
			// The notice is shown only when the panel opens, not when it closes.
			if (advancedPanel.Visible)
			{
				MessageBoxes.MessageDialog info = new MessageBoxes.MessageDialog();
				info.SetCaption("Administrator Connection Settings");
				info.SetInfo("These setting apply only to administrator log-ins.\nThey do not apply to other FTP logins.");
				info.SetIcon(MessageBoxIcon.Information);
				info.Display(this);
			}
		}

		/// <summary>
		/// Show the help topic requested by the site config control
		/// </summary>
		private void OnHelpRequired(object sender, HelpRequiredEventArgs e)
		{
			helpBrowser1.Topic = e.Topic;
		}

		/// <summary>
		/// These handlers only switch the help topic shown beside the editors.
		/// </summary>
		private void OnAdministratorEnter(object sender, EventArgs e)
		{
			helpBrowser1.Topic = "Admin.UserName";
		}

		private void OnFtpPortEnter(object sender, EventArgs e)
		{
			helpBrowser1.Topic = "Admin.FTPPort";
		}

		private void OnShowAdvancedHover(object sender, EventArgs e)
		{
			helpBrowser1.Topic = "Admin.AdvancedSettings";
		}

		private void OnChangePasswordHover(object sender, EventArgs e)
		{
			helpBrowser1.Topic = "Admin.Password";
		}

		private void OnAdministratorLeave(object sender, EventArgs e)
		{
			// the typed name goes to the row, and the edit the row may be held in ends
			administratorEdit.DataBindings[0].WriteValue();
			adminBindingSource.EndEdit();
		}

		private void OnAdminDetailsChanged(object sender, EventArgs e)
		{
			// the bound box holds the row in an edit; the change counts once it ends
			adminBindingSource.EndEdit();
		}

		/// <summary>
		/// Change admin's password
		/// </summary>
		private void ChangePassword(object sender, LinkLabelLinkClickedEventArgs e)
		{
			//collect old password
			PasswordForm cpf = new PasswordForm();

			cpf.SetPassword(ServerHost.AdminServerLink.GetInstance().GetConnection().Password);

			//collect new password from user
			if (cpf.ShowDialog(this) == DialogResult.OK)
			{					
				//change admin user password
				DataRowView drsUser = (DataRowView) adminBindingSource.Current;
				ConfigDataSet.UserRow ur = (ConfigDataSet.UserRow) drsUser.Row;
				// The old password is read before the connection's password is overwritten,
				// because the re-encryption below needs it to decrypt.
				string oldPassword = ServerHost.AdminServerLink.GetInstance().GetConnection().Password;
				ur.Password = cpf.GetPassword();
				// the bound editors hold the row in an edit; the change counts once it ends
				adminBindingSource.EndEdit();

				//change global admin password
				ServerHost.AdminServerLink.GetInstance().GetConnection().Password = cpf.GetPassword();
				
				//change encrypted password
				ServerHost.AdminServerLink.GetInstance().GetConfigData().SetAdminPassword(cpf.GetPassword());
            
				string decryptedPassword;
				foreach (ConfigDataSet.UserRow dr in ServerHost.AdminServerLink.GetInstance().GetConfigData().User)
				{
					// Users with no encrypted password have nothing to re-encrypt.
					if (dr.IsPasswordEncryptedNull()) continue;
           
					try
					{
						// If decrypting or encrypting fails for one user, the error is logged,
						// that user keeps the old-key value, and the loop moves on.
						decryptedPassword = PasswordCipher.Decrypt(dr.PasswordEncrypted, oldPassword);
						dr.PasswordEncrypted = ServerHost.AdminServerLink.GetInstance().GetConfigData().Encrypt(decryptedPassword);
					}
					catch(Exception err) { logger.Error("Could not update encrypted password: " + err.Message); }
				}
           
				//Prompt to save password
				string msg = "Do you want to save the password on this computer?\n\n" + ConnectForm.SavePasswordWarning;
                // Answering Yes turns the saved-password setting on, and any other answer turns it
                // off.
                if (MessageBox.Show(this, msg, "Password", MessageBoxButtons.YesNo, MessageBoxIcon.Question)  == DialogResult.Yes)
				{  
					EnterpriseDT.Net.FtpServer.Properties.Settings.Default.SaveAdminPassword = true;
				}
				else
				{ 
					EnterpriseDT.Net.FtpServer.Properties.Settings.Default.SaveAdminPassword = false;
				}
			}
		}
		#endregion
		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Disposes the container, which holds both binding sources, and then the base control.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Each binding source starts on its own new ConfigDataSet, and the site source's filter is
		/// set to "System". The port editor and its label are created hidden. Ports are limited to
		/// 1 through 65535.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
			this.helpBrowser1 = new HelpBrowser();
			this.showAdvanced = new System.Windows.Forms.LinkLabel();
			this.ftpPortEdit = new DevExpress.XtraEditors.SpinEdit();
			this.siteBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
			this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
			this.administratorEdit = new DevExpress.XtraEditors.TextEdit();
			this.adminBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.advancedPanel = new DevExpress.XtraEditors.PanelControl();
			this.label1 = new System.Windows.Forms.Label();
			this.siteConfigControl1 = new SiteConfigControl();
			this.changeAdminPassword = new System.Windows.Forms.LinkLabel();
			this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
			this.textEdit2 = new DevExpress.XtraEditors.TextEdit();
			this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
			this.textEdit3 = new DevExpress.XtraEditors.TextEdit();
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
			this.panelControl1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.ftpPortEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.siteBindingSource)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.administratorEdit.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.adminBindingSource)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.advancedPanel)).BeginInit();
			this.advancedPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.textEdit2.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.textEdit3.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// panelControl1
			// 
			this.panelControl1.Controls.Add(this.labelControl4);
			this.panelControl1.Controls.Add(this.textEdit3);
			this.panelControl1.Controls.Add(this.labelControl3);
			this.panelControl1.Controls.Add(this.textEdit2);
			this.panelControl1.Controls.Add(this.helpBrowser1);
			this.panelControl1.Controls.Add(this.showAdvanced);
			this.panelControl1.Controls.Add(this.ftpPortEdit);
			this.panelControl1.Controls.Add(this.labelControl2);
			this.panelControl1.Controls.Add(this.labelControl1);
			this.panelControl1.Controls.Add(this.administratorEdit);
			this.panelControl1.Controls.Add(this.advancedPanel);
			this.panelControl1.Controls.Add(this.changeAdminPassword);
			this.panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelControl1.Location = new System.Drawing.Point(0, 0);
			this.panelControl1.Name = "panelControl1";
			this.panelControl1.Size = new System.Drawing.Size(754, 550);
			this.panelControl1.TabIndex = 0;
			// 
			// helpBrowser1
			// 
			this.helpBrowser1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.helpBrowser1.Location = new System.Drawing.Point(342, 6);
			this.helpBrowser1.Name = "helpBrowser1";
			this.helpBrowser1.Size = new System.Drawing.Size(406, 538);
			this.helpBrowser1.TabIndex = 9;
			this.helpBrowser1.Topic = null;
			this.helpBrowser1.View = this;
			// 
			// showAdvanced
			// 
			this.showAdvanced.AutoSize = true;
			this.showAdvanced.Location = new System.Drawing.Point(3, 137);
			this.showAdvanced.Name = "showAdvanced";
			this.showAdvanced.Size = new System.Drawing.Size(242, 13);
			this.showAdvanced.TabIndex = 6;
			this.showAdvanced.TabStop = true;
			this.showAdvanced.Text = "Show advanced administrator connection settings";
			this.showAdvanced.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.DisplayAdvanced);
			this.showAdvanced.MouseHover += new System.EventHandler(this.OnShowAdvancedHover);
			// 
			// ftpPortEdit
			// 
			this.ftpPortEdit.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.siteBindingSource, "PortFTP", true));
			this.ftpPortEdit.EditValue = new decimal(new int[] { 1, 0, 0, 0 });
			this.ftpPortEdit.Location = new System.Drawing.Point(6, 104);
			this.ftpPortEdit.Name = "spinEdit1";
			this.ftpPortEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
				new DevExpress.XtraEditors.Controls.EditorButton()});
			this.ftpPortEdit.Properties.IsFloatValue = false;
			this.ftpPortEdit.Properties.Mask.EditMask = "N00";
			this.ftpPortEdit.Properties.MaxValue = new decimal(new int[] { 65535, 0, 0, 0 });
			this.ftpPortEdit.Properties.MinValue = new decimal(new int[] { 1, 0, 0, 0 });
			this.ftpPortEdit.Size = new System.Drawing.Size(62, 20);
			this.ftpPortEdit.TabIndex = 5;
			this.ftpPortEdit.Visible = false;
			this.ftpPortEdit.Enter += new System.EventHandler(this.OnFtpPortEnter);
			// 
			// siteBindingSource
			// 
			this.siteBindingSource.DataMember = "Site";
			this.siteBindingSource.DataSource = new ConfigDataSet();
			this.siteBindingSource.Filter = "System";
			// 
			// labelControl2
			// 
			this.labelControl2.Location = new System.Drawing.Point(6, 88);
			this.labelControl2.Name = "labelControl2";
			this.labelControl2.Size = new System.Drawing.Size(138, 13);
			this.labelControl2.TabIndex = 6;
			this.labelControl2.Text = "Port for administrator access";
			this.labelControl2.Visible = false;
			// 
			// labelControl1
			// 
			this.labelControl1.Location = new System.Drawing.Point(6, 6);
			this.labelControl1.Name = "labelControl1";
			this.labelControl1.Size = new System.Drawing.Size(114, 13);
			this.labelControl1.TabIndex = 5;
			this.labelControl1.Text = "Administrator username";
			// 
			// administratorEdit
			// 
			this.administratorEdit.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.adminBindingSource, "UserName", true));
			this.administratorEdit.Location = new System.Drawing.Point(6, 21);
			this.administratorEdit.Name = "textEdit1";
			this.administratorEdit.Size = new System.Drawing.Size(100, 20);
			this.administratorEdit.TabIndex = 1;
			this.administratorEdit.Enter += new System.EventHandler(this.OnAdministratorEnter);
			this.administratorEdit.Leave += new System.EventHandler(this.OnAdministratorLeave);
			// 
			// adminBindingSource
			// 
			this.adminBindingSource.DataMember = "User";
			this.adminBindingSource.DataSource = new ConfigDataSet();
			// 
			// advancedPanel
			// 
			this.advancedPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left)));
			this.advancedPanel.Controls.Add(this.label1);
			this.advancedPanel.Controls.Add(this.siteConfigControl1);
			this.advancedPanel.Location = new System.Drawing.Point(7, 156);
			this.advancedPanel.Name = "advancedPanel";
			this.advancedPanel.Size = new System.Drawing.Size(329, 388);
			this.advancedPanel.TabIndex = 7;
			this.advancedPanel.Visible = false;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(6, 3);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(220, 13);
			this.label1.TabIndex = 2;
			this.label1.Text = "Advanced Administrator Connection Settings:";
			// 
			// siteConfigControl1
			// 
			this.siteConfigControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.siteConfigControl1.Location = new System.Drawing.Point(6, 19);
			this.siteConfigControl1.Name = "siteConfigControl1";
			this.siteConfigControl1.Size = new System.Drawing.Size(317, 363);
			this.siteConfigControl1.TabIndex = 0;
			this.siteConfigControl1.HelpRequired += new HelpRequiredEventDelegate(this.OnHelpRequired);
			// 
			// changeAdminPassword
			// 
			this.changeAdminPassword.AutoSize = true;
			this.changeAdminPassword.Location = new System.Drawing.Point(128, 24);
			this.changeAdminPassword.Name = "changeAdminPassword";
			this.changeAdminPassword.Size = new System.Drawing.Size(154, 13);
			this.changeAdminPassword.TabIndex = 2;
			this.changeAdminPassword.TabStop = true;
			this.changeAdminPassword.Text = "Change administrator password";
			this.changeAdminPassword.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.ChangePassword);
			this.changeAdminPassword.MouseHover += new System.EventHandler(this.OnChangePasswordHover);
			// 
			// labelControl3
			// 
			this.labelControl3.Location = new System.Drawing.Point(187, 47);
			this.labelControl3.Name = "labelControl3";
			this.labelControl3.Size = new System.Drawing.Size(110, 13);
			this.labelControl3.TabIndex = 11;
			this.labelControl3.Text = "Administrator full name";
			// 
			// textEdit2
			// 
			this.textEdit2.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.adminBindingSource, "FullName", true));
			this.textEdit2.Location = new System.Drawing.Point(187, 62);
			this.textEdit2.Name = "textEdit2";
			this.textEdit2.Size = new System.Drawing.Size(110, 20);
			this.textEdit2.TabIndex = 4;
			this.textEdit2.Leave += new System.EventHandler(this.OnAdminDetailsChanged);
			// 
			// labelControl4
			// 
			this.labelControl4.Location = new System.Drawing.Point(6, 47);
			this.labelControl4.Name = "labelControl4";
			this.labelControl4.Size = new System.Drawing.Size(132, 13);
			this.labelControl4.TabIndex = 13;
			this.labelControl4.Text = "Administrator email address";
			// 
			// textEdit3
			// 
			this.textEdit3.DataBindings.Add(new System.Windows.Forms.Binding("EditValue", this.adminBindingSource, "Email", true));
			this.textEdit3.Location = new System.Drawing.Point(6, 62);
			this.textEdit3.Name = "textEdit3";
			this.textEdit3.Size = new System.Drawing.Size(175, 20);
			this.textEdit3.TabIndex = 3;
			this.textEdit3.Leave += new System.EventHandler(this.OnAdminDetailsChanged);
			// 
			// AdminView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panelControl1);
			this.HelpBrowser = this.helpBrowser1;
			this.Name = "AdminView";
			this.Size = new System.Drawing.Size(754, 550);
			this.ViewOpening += new System.ComponentModel.CancelEventHandler(this.Refresh);
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
			this.panelControl1.ResumeLayout(false);
			this.panelControl1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.ftpPortEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.siteBindingSource)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.administratorEdit.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.adminBindingSource)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.advancedPanel)).EndInit();
			this.advancedPanel.ResumeLayout(false);
			this.advancedPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.textEdit2.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.textEdit3.Properties)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
