/*
 * Modal dialog that asks for a purchase reference. The "Generate Request" button closes it with
 * DialogResult.OK, after which the caller reads the entered text through GetPurchaseReference. The
 * FormClosing handler keeps the dialog open while OK is chosen with a blank entry.
 */
namespace App.Forms.Activation {
    using System;
    using System.Data.SqlClient;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Drawing;
    using DevExpress.XtraBars;
    using log4net;
    using log4net.Config;
    using DevExpress.XtraEditors.Repository;

    internal class PurchaseReferenceForm : Form
    {
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.PanelControl panelControl;
        private TextBox purchaseReferenceText;
        private Label purchaseReferenceLabel;
        private DevExpress.XtraEditors.SimpleButton cancelButton;
        private DevExpress.XtraEditors.SimpleButton okButton;

        public PurchaseReferenceForm()
        {
            this.InitializeComponent();
        }

        public string GetPurchaseReference()
        {
            return this.purchaseReferenceText.Text;
        }

        private void PurchaseReferenceForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Trimming makes an entry of only spaces count as empty; Cancel still closes, because
            // its result is not OK.
            if (this.DialogResult == System.Windows.Forms.DialogResult.OK && this.GetPurchaseReference().Trim().Length == 0)
            {
                MessageBox.Show(this, "Please enter the purchase reference", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                // Cancelling the close keeps the dialog and its text open for correction.
                e.Cancel = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panelControl = new DevExpress.XtraEditors.PanelControl();
            this.cancelButton = new DevExpress.XtraEditors.SimpleButton();
            this.okButton = new DevExpress.XtraEditors.SimpleButton();
            this.purchaseReferenceText = new System.Windows.Forms.TextBox();
            this.purchaseReferenceLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl)).BeginInit();
            this.panelControl.SuspendLayout();
            this.SuspendLayout();
            // panelControl1
            this.panelControl.Controls.Add(this.cancelButton);
            this.panelControl.Controls.Add(this.okButton);
            this.panelControl.Controls.Add(this.purchaseReferenceText);
            this.panelControl.Controls.Add(this.purchaseReferenceLabel);
            this.panelControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControl.Location = new System.Drawing.Point(0, 0);
            this.panelControl.Name = "panelControl1";
            this.panelControl.Size = new System.Drawing.Size(280, 125);
            this.panelControl.TabIndex = 0;
            // cancel
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(154, 79);
            this.cancelButton.Name = "cancel";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 9;
            this.cancelButton.Text = "Cancel";
            // ok
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(47, 79);
            this.okButton.Name = "ok";
            this.okButton.Size = new System.Drawing.Size(101, 23);
            this.okButton.TabIndex = 8;
            this.okButton.Text = "Generate Request";
            // licenseOwner
            this.purchaseReferenceText.Location = new System.Drawing.Point(88, 44);
            this.purchaseReferenceText.Name = "licenseOwner";
            this.purchaseReferenceText.Size = new System.Drawing.Size(102, 20);
            this.purchaseReferenceText.TabIndex = 7;
            // label2
            this.purchaseReferenceLabel.AutoSize = true;
            this.purchaseReferenceLabel.Location = new System.Drawing.Point(85, 27);
            this.purchaseReferenceLabel.Name = "label2";
            this.purchaseReferenceLabel.Size = new System.Drawing.Size(105, 13);
            this.purchaseReferenceLabel.TabIndex = 6;
            this.purchaseReferenceLabel.Text = "Purchase Reference";
            // AKRequestForm
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(280, 125);
            this.ControlBox = false;
            this.Controls.Add(this.panelControl);
            this.Name = "AKRequestForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Request Activation Key";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PurchaseReferenceForm_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl)).EndInit();
            this.panelControl.ResumeLayout(false);
            this.panelControl.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
