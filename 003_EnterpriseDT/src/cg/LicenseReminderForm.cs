/*
 * Shows a fixed, non-closable dialog saying a license has expired, with text a caller can replace
 * through SetReason. Pressing OK does not close it at once: the button is disabled and a
 * one-second timer counts down from OK_COUNT, closing the form on the last tick. Two links either
 * open a purchase page or explain restricted mode in a message box.
 */
#region Using directives

using System;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraEditors;
#endregion

namespace cg {
  /// <summary>
  /// A reminder about license expiry
  /// </summary>
  internal class LicenseReminderForm : System.Windows.Forms.Form {
    private System.ComponentModel.IContainer components;
    private DevExpress.XtraEditors.SimpleButton ok;
    private System.Windows.Forms.Panel panel1;
    private DevExpress.XtraEditors.LabelControl labelControl2;
    private System.Windows.Forms.LinkLabel purchaseInfo;
    private System.Windows.Forms.Timer expiryTimer;
    /// <summary>
    /// Used both as the first number shown on the button and as the tick count at which the form
    /// closes.
    /// </summary>
    private const int OK_COUNT = 4;
    private System.Windows.Forms.TextBox reason;
    /// <summary>
    /// Never reset, so the countdown can run only once per form instance.
    /// </summary>
    private int counter = 0;
    private System.Windows.Forms.LinkLabel restricted;

    /// <summary>
    /// Returns the reason shown
    /// </summary>
    public string GetReason()
    {
      return reason.Text;
    }

    /// <summary>
    /// Sets the reason shown
    /// </summary>
    public void SetReason(string value)
    {
      reason.Text = value;
    }

    /// <summary>
    /// Constructor 
    /// </summary>
    public LicenseReminderForm() {
      InitializeComponent();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      this.ok = new DevExpress.XtraEditors.SimpleButton();
      this.panel1 = new System.Windows.Forms.Panel();
      this.restricted = new System.Windows.Forms.LinkLabel();
      this.reason = new System.Windows.Forms.TextBox();
      this.purchaseInfo = new System.Windows.Forms.LinkLabel();
      this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
      this.expiryTimer = new System.Windows.Forms.Timer(this.components);
      this.panel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // ok
      // 
      this.ok.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top));
      this.ok.Location = new System.Drawing.Point(113, 126);
      this.ok.Name = "ok";
      this.ok.Size = new System.Drawing.Size(75, 23);
      this.ok.TabIndex = 0;
      this.ok.Text = "OK";
      this.ok.Click += new System.EventHandler(this.ok_Click);
      // 
      // panel1
      // 
      this.panel1.BackColor = System.Drawing.Color.MistyRose;
      this.panel1.Controls.Add(this.restricted);
      this.panel1.Controls.Add(this.reason);
      this.panel1.Controls.Add(this.purchaseInfo);
      this.panel1.Controls.Add(this.labelControl2);
      this.panel1.Controls.Add(this.ok);
      this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel1.Location = new System.Drawing.Point(0, 0);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(303, 170);
      this.panel1.TabIndex = 3;
      // 
      // restricted
      // 
      this.restricted.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top));
      this.restricted.LinkArea = new System.Windows.Forms.LinkArea(27, 15);
      this.restricted.Location = new System.Drawing.Point(27, 84);
      this.restricted.Name = "restricted";
      this.restricted.Size = new System.Drawing.Size(250, 18);
      this.restricted.TabIndex = 5;
      this.restricted.TabStop = true;
      this.restricted.Text = "Complete FTP is running in restricted mode.";
      this.restricted.TextAlign = System.Drawing.ContentAlignment.TopCenter;
      this.restricted.UseCompatibleTextRendering = true;
      this.restricted.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.restricted_LinkClicked);
      // 
      // reason
      // 
      this.reason.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top));
      this.reason.BackColor = System.Drawing.Color.MistyRose;
      this.reason.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.reason.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.reason.Location = new System.Drawing.Point(3, 43);
      this.reason.Multiline = true;
      this.reason.Name = "reason";
      this.reason.Size = new System.Drawing.Size(297, 37);
      this.reason.TabIndex = 4;
      this.reason.Text = "License\r\nexpired";
      this.reason.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      // 
      // purchaseInfo
      // 
      this.purchaseInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top));
      this.purchaseInfo.AutoSize = true;
      this.purchaseInfo.Location = new System.Drawing.Point(81, 103);
      this.purchaseInfo.Name = "purchaseInfo";
      this.purchaseInfo.Size = new System.Drawing.Size(139, 13);
      this.purchaseInfo.TabIndex = 3;
      this.purchaseInfo.TabStop = true;
      this.purchaseInfo.Text = "View purchasing information";
      this.purchaseInfo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.purchaseInfo_LinkClicked);
      // 
      // labelControl2
      // 
      this.labelControl2.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top));
      this.labelControl2.Appearance.BackColor = System.Drawing.Color.MistyRose;
      this.labelControl2.Appearance.Font = new System.Drawing.Font("Tahoma", 12F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Bold | System.Drawing.FontStyle.Underline))));
      this.labelControl2.Appearance.Options.UseBackColor = true;
      this.labelControl2.Appearance.Options.UseFont = true;
      this.labelControl2.Location = new System.Drawing.Point(93, 21);
      this.labelControl2.Name = "labelControl2";
      this.labelControl2.Size = new System.Drawing.Size(114, 19);
      this.labelControl2.TabIndex = 2;
      this.labelControl2.Text = "Complete FTP";
      // 
      // expiryTimer
      // 
      this.expiryTimer.Interval = 1000;
      this.expiryTimer.Tick += new System.EventHandler(this.expiryTimer_Tick);
      // 
      // LicenseReminderForm
      // 
      this.AcceptButton = this.ok;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(303, 170);
      this.ControlBox = false;
      this.Controls.Add(this.panel1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.Name = "LicenseReminderForm";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Complete FTP License Expired";
      this.panel1.ResumeLayout(false);
      this.panel1.PerformLayout();
      this.ResumeLayout(false);

    }
    #endregion

    private void ok_Click(object sender, System.EventArgs e) {
      // Disabling the button keeps a second click from restarting the timer while the countdown
      // runs.
      ok.Enabled = false;
      expiryTimer.Start();
      ok.Text = OK_COUNT.ToString();
    }

    /// <summary>
    /// With OK_COUNT 4 and a 1000 ms interval, ticks one to three show 3, 2, 1 and the fourth
    /// closes the form, about four seconds after OK.
    /// </summary>
    private void expiryTimer_Tick(object sender, System.EventArgs e) {
      counter++;
      if (counter == OK_COUNT) {
        this.Close();
      } else {
        ok.Text = (OK_COUNT - counter).ToString();
      }
    }

    private void purchaseInfo_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
      System.Diagnostics.Process.Start("http://www.ftpvendor.example/products/completeftp/purchase.html");
    }

    private void restricted_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
      string msg = "In restricted mode Complete FTP accepts connections only " +
        "from the local machine and allows only one user to log on at a time.";
      MessageBoxes.MessageDialog.Show(this, msg, 
        "Restricted Mode", 
        MessageBoxButtons.OK, MessageBoxIcon.Information);
    }
  }

}
