/*
 * A debug view that asks for a .sql file name and has the admin server link's configuration data
 * write a create script to that file. It then reads the file back into a multiline text box.
 */
namespace EnterpriseDT.Net.FtpServer.Manager.View.Debug
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Windows.Forms;

    public class CreateScriptView : ViewBase
    {
        #region Private variables

        /// <summary>
        /// InitializeComponent never assigns this, so it stays null and Dispose only calls the
        /// base.
        /// </summary>
        private IContainer components;
        private Button button1;
        private TextBox textBox1;
        private SaveFileDialog saveFileDialog1;

        #endregion

        #region Constructor

        public CreateScriptView()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Nothing is written or shown if the save dialog is not confirmed with OK.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if (this.saveFileDialog1.ShowDialog(this) == DialogResult.OK)
            {
                // The script goes to disk first, and the text box is filled from that same file,
                // so the text shown is exactly what was saved.
                ServerHost.AdminServerLink.GetInstance().GetConfigData().GenerateCreateScript(this.saveFileDialog1.FileName, false, false);

                StreamReader sr = File.OpenText(this.saveFileDialog1.FileName);
                this.textBox1.Text = sr.ReadToEnd();
                sr.Close();
            }
        }

        #endregion


        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.button1 = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(4, 4);
            this.button1.Name = "export";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "Export";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // textBox1
            // 
            this.textBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox1.Location = new System.Drawing.Point(4, 34);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBox1.Size = new System.Drawing.Size(442, 271);
            this.textBox1.TabIndex = 1;
            this.textBox1.WordWrap = false;
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.Filter = "SQL File (*.sql)|*.sql";
            this.saveFileDialog1.Title = "Enter name of SQL file";
            // 
            // CreateScriptView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.button1);
            this.Name = "CreateScriptView";
            this.Size = new System.Drawing.Size(449, 308);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
