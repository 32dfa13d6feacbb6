/*
 * Edits the audit plug-in's settings. OpenSubView finds the plug-in row in the admin server's
 * config data, loads its XML into a TriggerDataSet (or adds a default row), binds it, and sets the
 * radio buttons and day count from the current row. Control handlers write changed values into
 * that row and call EndEdit, which raises RowChanged. AuditConfig_RowChanged then serializes the
 * whole dataset back into the plug-in row's Configuration. Config reads the binding source's
 * current row, so OpenSubView must have bound the loaded dataset before any handler touches it.
 */
namespace EnterpriseDT.Net.FtpServer.Manager.View.Trigger
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Data;
	using System.Windows.Forms;
	using EnterpriseDT.Net.FtpServer.Config;
	using EnterpriseDT.Net.FtpServer.Manager.View.Help;
	using EnterpriseDT.Net.FtpServer.Trigger;
    using System.IO;

	public class AuditTriggerView : ViewBase, ViewContracts.ISubView
	{
		public AuditTriggerView()
		{
			InitializeComponent();
		}

        public bool OpenSubView(ViewBase parent)
        {
            try
            {
                // Select returns every matching row and [0] throws when none match. Any failure
                // here, that one included, is rethrown as a single ApplicationException without
                // the original cause.
                plugIn = (ConfigDataSet.PlugInRow)ServerHost.AdminServerLink.GetInstance().GetConfigData().PlugIn.Select(
                    "PlugInID='" + SessionState.WellKnownIds.GetAuditTriggerPlugInId() + "'")[0];
            }
            catch
            {
                throw new ApplicationException("Could not load audit configuration.");
            }
            tdsConfig = new TriggerDataSet();
            if (!plugIn.IsConfigurationNull())
            {
                tdsConfig.ReadXml(new StringReader(plugIn.Configuration));
            }
            else
            {
                // With no stored configuration, one default row is added so the binding source has
                // a current row for Config to read.
                tdsConfig.AuditConfig.AddAuditConfigRow(0, false, 365, true);
            }
            auditConfigBindingSource.DataSource = tdsConfig;
            // Makes the first AuditConfig row current. Config and every handler edit only this
            // row.
            auditConfigBindingSource.Position = 0;
            on.Checked = Config.Enabled;
            off.Checked = !Config.Enabled;
            keepForever.Checked = !Config.UseRollingFiles;
            keepSomeDays.Checked = Config.UseRollingFiles;
            daysToKeep.Value = Config.MaxRollingFiles;
            // Subscribed only after the controls have been seeded from the row.
            tdsConfig.AuditConfig.RowChanged +=
                new System.Data.DataRowChangeEventHandler(AuditConfig_RowChanged);
            helpBrowser1.View = parent;
            return true;
        }

        public bool HideSubView()
        {
            return true;
        }

        public bool CloseSubView()
        {
            return true;
        }

        public HelpBrowser Help { get { return helpBrowser1; } }

        #region Private implementation
        /// <summary>
        /// Raised after a handler calls EndEdit. Writes the XML only when the dataset has pending
        /// changes and the text differs from what is stored, so an unchanged result does not
        /// reassign Configuration.
        /// </summary>
        private void AuditConfig_RowChanged(object o, DataRowChangeEventArgs e)
        {
            if (plugIn != null && tdsConfig.HasChanges())
            {
                string config = tdsConfig.GetXml();
                if (plugIn.IsConfigurationNull() || (config != plugIn.Configuration))
                {
                    plugIn.Configuration = config;
                }
            }
        }

        private TriggerDataSet.AuditConfigRow Config { get { return 
                    (TriggerDataSet.AuditConfigRow)((DataRowView)auditConfigBindingSource.Current).Row; } }
        
        #endregion

        /// <summary>
        /// Wired to keepForever's CheckedChanged. The two radios share a group box, so checking one
        /// unchecks the other, and reading keepSomeDays covers both. The equality check skips
        /// EndEdit when the row already matches.
        /// </summary>
        private void keepSomeDays_CheckedChanged(object sender, System.EventArgs e)
        {
            daysToKeep.Enabled = keepSomeDays.Checked;
            if (Config.UseRollingFiles != keepSomeDays.Checked)
            {
                Config.UseRollingFiles = keepSomeDays.Checked;
                auditConfigBindingSource.EndEdit();
            }
        }

        /// <summary>
        /// Wired to off's CheckedChanged, which fires whenever the on/off pair flips. The retention
        /// group is disabled while auditing is off.
        /// </summary>
        private void on_CheckedChanged(object sender, System.EventArgs e)
        {
            keep.Enabled = on.Checked;
            if (Config.Enabled != on.Checked)
            {
                Config.Enabled = on.Checked;
                auditConfigBindingSource.EndEdit();
            }
        }

        private void daysToKeep_ValueChanged(object sender, System.EventArgs e)
        {
            if (Config.MaxRollingFiles != daysToKeep.Value)
            {
                // The designer caps Value at 100000, so the cast from decimal to int cannot
                // overflow.
                Config.MaxRollingFiles = (int)daysToKeep.Value;
                auditConfigBindingSource.EndEdit();
            }
        }

        /// <summary>
        /// Also wired to daysToKeep's Enter event. The topic is built from the control's name, so
        /// hovering keepForever shows "Audit.keepForever". The earlier topic is saved for
        /// All_MouseLeave to restore.
        /// </summary>
        private void All_MouseEnter(object sender, System.EventArgs e)
        {
            savedInfoTopic = helpBrowser1.Topic;
            helpBrowser1.Topic = "Audit." + ((Control)sender).Name;
        }

        private void All_MouseLeave(object sender, System.EventArgs e)
        {
            helpBrowser1.Topic = savedInfoTopic;
        }

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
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
            this.auditConfigBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            this.helpBrowser1 = new EnterpriseDT.Net.FtpServer.Manager.View.Help.HelpBrowser();
            this.keep = new System.Windows.Forms.GroupBox();
            this.daysToKeep = new System.Windows.Forms.NumericUpDown();
            this.keepSomeDays = new System.Windows.Forms.RadioButton();
            this.keepForever = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.on = new System.Windows.Forms.RadioButton();
            this.off = new System.Windows.Forms.RadioButton();
            ((System.ComponentModel.ISupportInitialize)(this.auditConfigBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            this.keep.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.daysToKeep)).BeginInit();
            this.SuspendLayout();
            // 
            // auditConfigBindingSource
            // 
            this.auditConfigBindingSource.DataMember = "AuditConfig";
            this.auditConfigBindingSource.DataSource = new EnterpriseDT.Net.FtpServer.Trigger.TriggerDataSet();
            // 
            // panelControl1
            // 
            this.panelControl1.Controls.Add(this.helpBrowser1);
            this.panelControl1.Controls.Add(this.keep);
            this.panelControl1.Controls.Add(this.on);
            this.panelControl1.Controls.Add(this.off);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControl1.Location = new System.Drawing.Point(0, 0);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(375, 336);
            this.panelControl1.TabIndex = 0;
            // 
            // helpBrowser1
            // 
            this.helpBrowser1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.helpBrowser1.Location = new System.Drawing.Point(3, 187);
            this.helpBrowser1.Name = "helpBrowser1";
            this.helpBrowser1.Size = new System.Drawing.Size(369, 146);
            this.helpBrowser1.TabIndex = 4;
            this.helpBrowser1.Topic = null;
            this.helpBrowser1.View = null;
            // 
            // keep
            // 
            this.keep.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.keep.Controls.Add(this.daysToKeep);
            this.keep.Controls.Add(this.keepSomeDays);
            this.keep.Controls.Add(this.keepForever);
            this.keep.Controls.Add(this.label1);
            this.keep.Location = new System.Drawing.Point(108, 68);
            this.keep.Name = "keep";
            this.keep.Size = new System.Drawing.Size(163, 76);
            this.keep.TabIndex = 3;
            this.keep.TabStop = false;
            this.keep.Text = "Days to keep audit data";
            // 
            // daysToKeep
            // 
            this.daysToKeep.Location = new System.Drawing.Point(77, 44);
            this.daysToKeep.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.daysToKeep.Name = "daysToKeep";
            this.daysToKeep.Size = new System.Drawing.Size(44, 20);
            this.daysToKeep.TabIndex = 5;
            this.daysToKeep.ValueChanged += new System.EventHandler(this.daysToKeep_ValueChanged);
            this.daysToKeep.Leave += new System.EventHandler(this.All_MouseLeave);
            this.daysToKeep.Enter += new System.EventHandler(this.All_MouseEnter);
            // 
            // keepSomeDays
            // 
            this.keepSomeDays.AutoSize = true;
            this.keepSomeDays.Location = new System.Drawing.Point(12, 44);
            this.keepSomeDays.Name = "keepSomeDays";
            this.keepSomeDays.Size = new System.Drawing.Size(65, 17);
            this.keepSomeDays.TabIndex = 1;
            this.keepSomeDays.TabStop = true;
            this.keepSomeDays.Text = "Keep for";
            this.keepSomeDays.UseVisualStyleBackColor = true;
            this.keepSomeDays.MouseLeave += new System.EventHandler(this.All_MouseLeave);
            this.keepSomeDays.MouseEnter += new System.EventHandler(this.All_MouseEnter);
            // 
            // keepForever
            // 
            this.keepForever.AutoSize = true;
            this.keepForever.Location = new System.Drawing.Point(12, 21);
            this.keepForever.Name = "keepForever";
            this.keepForever.Size = new System.Drawing.Size(86, 17);
            this.keepForever.TabIndex = 0;
            this.keepForever.TabStop = true;
            this.keepForever.Text = "Keep forever";
            this.keepForever.UseVisualStyleBackColor = true;
            this.keepForever.MouseLeave += new System.EventHandler(this.All_MouseLeave);
            this.keepForever.MouseEnter += new System.EventHandler(this.All_MouseEnter);
            this.keepForever.CheckedChanged += new System.EventHandler(this.keepSomeDays_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(122, 46);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(29, 13);
            this.label1.TabIndex = 3;
            this.label1.Text = "days";
            // 
            // on
            // 
            this.on.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.on.AutoSize = true;
            this.on.Location = new System.Drawing.Point(90, 46);
            this.on.Name = "on";
            this.on.Size = new System.Drawing.Size(80, 17);
            this.on.TabIndex = 2;
            this.on.TabStop = true;
            this.on.Text = "Auditing On";
            this.on.UseVisualStyleBackColor = true;
            this.on.MouseLeave += new System.EventHandler(this.All_MouseLeave);
            this.on.MouseEnter += new System.EventHandler(this.All_MouseEnter);
            // 
            // off
            // 
            this.off.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.off.AutoSize = true;
            this.off.Location = new System.Drawing.Point(90, 23);
            this.off.Name = "off";
            this.off.Size = new System.Drawing.Size(80, 17);
            this.off.TabIndex = 1;
            this.off.TabStop = true;
            this.off.Text = "Auditing Off";
            this.off.UseVisualStyleBackColor = true;
            this.off.MouseLeave += new System.EventHandler(this.All_MouseLeave);
            this.off.MouseEnter += new System.EventHandler(this.All_MouseEnter);
            this.off.CheckedChanged += new System.EventHandler(this.on_CheckedChanged);
            // 
            // AuditTriggerView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelControl1);
            this.Name = "AuditTriggerView";
            this.Size = new System.Drawing.Size(375, 336);
            ((System.ComponentModel.ISupportInitialize)(this.auditConfigBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.panelControl1.PerformLayout();
            this.keep.ResumeLayout(false);
            this.keep.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.daysToKeep)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Holds the editable copy of the audit settings. Its XML is what gets stored on plugIn.
        /// </summary>
        private EnterpriseDT.Net.FtpServer.Trigger.TriggerDataSet tdsConfig;
        private EnterpriseDT.Net.FtpServer.Config.ConfigDataSet.PlugInRow plugIn;
        /// <summary>
        /// Topic shown before the pointer entered a control, restored on leave.
        /// </summary>
        private string savedInfoTopic;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.BindingSource auditConfigBindingSource;
        private DevExpress.XtraEditors.PanelControl panelControl1;
        private System.Windows.Forms.RadioButton on;
        private System.Windows.Forms.RadioButton off;
        private System.Windows.Forms.GroupBox keep;
        private System.Windows.Forms.RadioButton keepForever;
        private System.Windows.Forms.Label label1;
        private HelpBrowser helpBrowser1;
        private System.Windows.Forms.RadioButton keepSomeDays;
        private System.Windows.Forms.NumericUpDown daysToKeep;
	}
}
