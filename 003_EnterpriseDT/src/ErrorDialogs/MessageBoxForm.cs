/*
 * Implements a message box dialog that can also show exception or extra detail text in a
 * collapsible lower panel, and that the user can suppress with a "don't show again" checkbox tied
 * to a tag. Callers set the public properties, which mostly just fill fields, and then call
 * ShowMessage. The Load handler reads those fields in a fixed order to set the icon, text, size,
 * buttons and details. Suppression is shared through the comma-separated
 * Settings.Default.ShowAgainTags string, which ShowAgain reads and SetShowAgain rewrites after the
 * dialog closes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EnterpriseDT.Net.FtpServer.Properties;

namespace ErrorDialogs
{
    internal class MessageBoxForm : Form
    {
        private IContainer components;
        /// <summary>
        /// Height of splitContainer1, recorded by AdjustSize while the details panel is collapsed.
        /// ToggleDetails resets the splitter to it, so the message area keeps its size.
        /// </summary>
        private int messageAreaHeight;

        /// <summary>
        /// The designer layout includes the details panel, so the form is shrunk by that panel's
        /// height and the panel is collapsed, and the dialog starts with only the message area.
        /// </summary>
        public MessageBoxForm()
        {
            this.InitializeComponent();

            this.SuspendLayout();
            this.Height -= this.splitContainer1.Panel2.Height;
            this.splitContainer1.Panel2Collapsed = true;
            this.ResumeLayout();
        }

        public string Message
        {
            get { return this.message; }
            set { this.message = value; }
        }

        public string ExtraInfo
        {
            get { return this.extraInfo; }
            set { this.extraInfo = value; }
        }

        public bool StartWithDetails
        {
            get { return this.startWithDetails; }
            set { this.startWithDetails = value; }
        }

        /// <summary>
        /// Writes straight to the control, but InitDetails sets details.Visible again on Load from
        /// whether any detail text exists, so a value set before showing is replaced.
        /// </summary>
        public bool DetailsButtonVisible
        {
            get { return this.details.Visible; }
            set { this.details.Visible = value; }
        }

        public Exception Exception
        {
            get { return this.exception; }
            set { this.exception = value; }
        }

        public string Caption
        {
            get { return this.caption; }
            set { this.caption = value; }
        }

        public MessageBoxButtons Buttons
        {
            get { return this.buttons; }
            set { this.buttons = value; }
        }

        public string FirstButtonText
        {
            get { return this.firstButtonText; }
            set { this.firstButtonText = value; }
        }

        public string SecondButtonText
        {
            get { return this.secondButtonText; }
            set { this.secondButtonText = value; }
        }

        public string ThirdButtonText
        {
            get { return this.thirdButtonText; }
            set { this.thirdButtonText = value; }
        }

        public MessageBoxIcon MessageIcon
        {
            get { return this.messageIcon; }
            set { this.messageIcon = value; }
        }

        public MessageBoxDefaultButton DefaultButton
        {
            get { return this.defaultButton; }
            set { this.defaultButton = value; }
        }

        /// <summary>
        /// Tags are stored joined by commas in one setting, so a comma inside a tag would split
        /// into two entries on read. Null is allowed and means the dialog is never suppressed.
        /// </summary>
        public string ShowAgainTag
        {
            get { return this.showAgainTag; }
            set
            {
                if (value != null && value.Contains(","))
                {
                    throw new ArgumentException("ShowAgainTag must not contain commas");
                }
                this.showAgainTag = value;
            }
        }

        /// <summary>
        /// Matches whole entries only. With stored "a,b", the tag "b" gives false, while the tag
        /// "ab" gives true.
        /// </summary>
        private bool ShowAgain
        {
            get
            {
                if (this.showAgainTag == null)
                {
                    return true;
                }
                string showAgainTags = Settings.Default.ShowAgainTags;
                foreach (string strA in showAgainTags.Split(new char[] { ',' }))
                {
                    if (strA == this.showAgainTag)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Only touches the setting when the requested state differs from the current one, so a tag
        /// is not added twice. The stored string is split, the tag is added or removed, and the
        /// list is passed with a comma to Common.ListJoiner.Join.
        /// </summary>
        private void SetShowAgain(bool show)
        {
            if (this.ShowAgain != show)
            {
                string showAgainTags = Settings.Default.ShowAgainTags;
                System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>(showAgainTags.Split(new char[] { ',' }));
                if (!show)
                {
                    list.Add(this.showAgainTag);
                }
                else
                {
                    list.Remove(this.showAgainTag);
                }
                Settings.Default.ShowAgainTags = Common.ListJoiner.Join<string>(list, ",");
            }
        }

        /// <summary>
        /// With an exception set, the text is the extra info plus a blank line, then "TypeName:
        /// message", then the stack trace. With only extra info, it is that text alone; with
        /// neither, the Details button stays hidden. Stripping \r before turning \n into \r\n makes
        /// both Unix and Windows line ends show as single breaks.
        /// </summary>
        private void InitDetails()
        {
            string txt = null;
            if (this.exception != null)
            {
                txt = string.Format(
                    "{3}{0}: {1}\n{2}",
                    this.exception.GetType().FullName,
                    this.exception.Message,
                    this.exception.StackTrace,
                    this.extraInfo == null ? "" : this.extraInfo + "\n\n");
            }
            else if (this.extraInfo != null)
            {
                txt = this.extraInfo;
            }

            this.details.Visible = (txt != null);
            if (txt != null)
            {
                this.stackTrace.Text = txt.Replace("\r", "").Replace("\n", "\r\n");
            }
        }

        /// <summary>
        /// Message must be set before the form loads, because Replace is called on it directly. The
        /// caret is put at the start with nothing selected.
        /// </summary>
        private void InitMessage()
        {
            this.Text = this.caption;
            this.textBox1.Text = this.message.Replace("\r", "").Replace("\n", "\r\n");
            this.textBox1.SelectionStart = 0;
            this.textBox1.SelectionLength = 0;
        }

        /// <summary>
        /// Borrows the icon of the owner's form, or of the active form when there is no owner. With
        /// neither, the title bar shows no icon.
        /// </summary>
        private void InitFormIcon()
        {
            Form ownerForm = null;
            if (this.Owner != null && this.Owner != null)
            {
                ownerForm = this.Owner.FindForm();
            }
            else
            {
                ownerForm = ActiveForm;
            }

            if (ownerForm != null)
            {
                this.Icon = ownerForm.Icon;
            }
            else
            {
                this.ShowIcon = false;
            }
        }

        /// <summary>
        /// Indices follow the key names set on imageList1: 0 question, 1 cross, 2 exclaim, 3 info.
        /// Information, Warning, Error and Stop share values with these cases. None leaves the
        /// picture box empty.
        /// </summary>
        private void InitMessageIcon()
        {
            switch (this.MessageIcon)
            {
                case MessageBoxIcon.Asterisk:
                    this.iconPictureBox.Image = this.imageList1.Images[3];
                    return;

                case MessageBoxIcon.Question:
                    this.iconPictureBox.Image = this.imageList1.Images[0];
                    return;

                case MessageBoxIcon.Exclamation:
                    this.iconPictureBox.Image = this.imageList1.Images[2];
                    return;

                case MessageBoxIcon.Hand:
                    this.iconPictureBox.Image = this.imageList1.Images[1];
                    return;
            }
        }

        /// <summary>
        /// The first result goes to button1, which the right-to-left flow panel places leftmost of
        /// the three buttons, with button3 next to Details.
        /// </summary>
        private void InitButtons()
        {
            switch (this.Buttons)
            {
                case MessageBoxButtons.AbortRetryIgnore:
                    this.SetupButtons(
                        DialogResult.Abort,
                        DialogResult.Retry,
                        DialogResult.Ignore);
                    return;

                case MessageBoxButtons.OK:
                    this.SetupButtons(DialogResult.OK);
                    return;

                case MessageBoxButtons.OKCancel:
                    this.SetupButtons(DialogResult.OK, DialogResult.Cancel);
                    return;

                case MessageBoxButtons.YesNoCancel:
                    this.SetupButtons(DialogResult.Yes, DialogResult.No, DialogResult.Cancel);
                    return;

                case MessageBoxButtons.RetryCancel:
                    this.SetupButtons(DialogResult.Retry, DialogResult.Cancel);
                    return;

                case MessageBoxButtons.YesNo:
                    this.SetupButtons(DialogResult.Yes, DialogResult.No);
                    return;
            }
        }

        /// <summary>
        /// Grows the form so more of the wrapped message fits, by at most 500 pixels. For example,
        /// text measuring 80 high in a box 44 high gives 80 - 44 + 5 = 41. The text is then
        /// measured again against the box's new height, and the remaining difference is added to
        /// the splitter distance. The final size becomes MinimumSize, which ToggleDetails uses as
        /// the collapsed size.
        /// </summary>
        private void AdjustSize()
        {
            Graphics graphics = base.CreateGraphics();
            SizeF ef = graphics.MeasureString(
                this.textBox1.Text,
                this.Font,
                this.textBox1.Width);

            int num = ((int)ef.Height) - this.textBox1.Height + 5;
            num = Math.Min(num, 500);
            if (num > 0)
            {
                base.Height += num;
                ef = graphics.MeasureString(
                    this.textBox1.Text,
                    this.Font,
                    this.textBox1.Width);

                num = ((int)ef.Height) - this.textBox1.Height + 5;
                num = Math.Min(num, 500);
                this.splitContainer1.SplitterDistance += num;
            }
            this.messageAreaHeight = this.splitContainer1.Height;
            base.MinimumSize = base.Size;
        }

        /// <summary>
        /// Texts default to the DialogResult names unless custom text is given, and each Tag holds
        /// the result its click handler returns. A button beyond the number of results is hidden
        /// unless custom text was set for it. AcceptButton follows DefaultButton.
        /// </summary>
        private void SetupButtons(params DialogResult[] results)
        {
            this.button1.Text = (this.firstButtonText == null) ? results[0].ToString() : this.firstButtonText;
            this.button1.Tag = results[0];
            if (this.defaultButton == MessageBoxDefaultButton.Button1)
            {
                base.AcceptButton = this.button1;
            }
            if (results.Length >= 2 || this.secondButtonText != null)
            {
                this.button2.Text = (this.secondButtonText == null) ? results[1].ToString() : this.secondButtonText;
                this.button2.Tag = results[1];
                if (this.defaultButton == MessageBoxDefaultButton.Button2)
                {
                    base.AcceptButton = this.button2;
                }
            }
            else
            {
                this.button2.Visible = false;
            }
            if (results.Length >= 3 || this.thirdButtonText != null)
            {
                this.button3.Text = (this.thirdButtonText == null) ? results[2].ToString() : this.thirdButtonText;
                this.button3.Tag = results[2];
                if (this.defaultButton == MessageBoxDefaultButton.Button3)
                {
                    base.AcceptButton = this.button3;
                }
                return;
            }
            this.button3.Visible = false;
        }

        /// <summary>
        /// When suppressed, the form is not shown and a fixed answer comes back: Retry for
        /// RetryCancel, Yes for YesNo, Abort for AbortRetryIgnore, and OK otherwise, including for
        /// OKCancel and YesNoCancel. Otherwise the checkbox state is stored after closing,
        /// whichever button was pressed.
        /// </summary>
        public DialogResult ShowMessage(IWin32Window owner)
        {
            if (!this.ShowAgain)
            {
                if (this.buttons == MessageBoxButtons.RetryCancel)
                {
                    return DialogResult.Retry;
                }
                if (this.buttons == MessageBoxButtons.YesNo)
                {
                    return DialogResult.Yes;
                }
                if (this.buttons == MessageBoxButtons.AbortRetryIgnore)
                {
                    return DialogResult.Abort;
                }
                return DialogResult.OK;
            }

            DialogResult result = this.ShowDialog(owner);
            if (this.showAgainTag != null)
            {
                this.SetShowAgain(!this.dontShowAgain.Checked);
            }
            return result;
        }

        /// <summary>
        /// Order matters. AdjustSize measures the text that InitMessage placed, and ToggleDetails
        /// relies on the MinimumSize and messageAreaHeight that AdjustSize records.
        /// </summary>
        private void MessageBoxForm_Load(object sender, EventArgs e)
        {
            this.InitFormIcon();
            this.InitMessageIcon();
            this.InitMessage();
            this.AdjustSize();
            this.InitButtons();
            this.InitDetails();
            this.dontShowAgain.Visible = (this.showAgainTag != null);
            if (this.startWithDetails)
            {
                this.ToggleDetails();
            }
        }

        /// <summary>
        /// Setting DialogResult ends the modal ShowDialog call with the result stored in Tag.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            this.DialogResult = (DialogResult)this.button1.Tag;
            Close();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            this.DialogResult = (DialogResult)this.button2.Tag;
            Close();
        }

        private void button3_Click(object sender, EventArgs e)
        {
            this.DialogResult = (DialogResult)this.button3.Tag;
            Close();
        }

        private void details_Click(object sender, EventArgs e)
        {
            this.ToggleDetails();
        }

        /// <summary>
        /// Expanding makes the form 200 pixels taller than the collapsed minimum, and collapsing
        /// returns it to the minimum. In both cases the splitter goes back to messageAreaHeight.
        /// </summary>
        private void ToggleDetails()
        {
            if (this.splitContainer1.Panel2Collapsed)
            {
                base.Size = new Size(this.MinimumSize.Width, this.MinimumSize.Height + 200);
                this.splitContainer1.Panel2Collapsed = false;
                this.splitContainer1.SplitterDistance = this.messageAreaHeight;
            }
            else
            {
                base.Size = this.MinimumSize;
                this.splitContainer1.Panel2Collapsed = true;
                this.splitContainer1.SplitterDistance = this.messageAreaHeight;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Image key order here must match the indices used in InitMessageIcon. The splitter is
        /// fixed, so only ToggleDetails moves it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MessageBoxForm));
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.details = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.dontShowAgain = new System.Windows.Forms.CheckBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.stackTrace = new System.Windows.Forms.TextBox();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.iconPictureBox = new System.Windows.Forms.PictureBox();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.flowLayoutPanel1.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).BeginInit();
            base.SuspendLayout();
            this.flowLayoutPanel1.Controls.Add(this.details);
            this.flowLayoutPanel1.Controls.Add(this.button3);
            this.flowLayoutPanel1.Controls.Add(this.button2);
            this.flowLayoutPanel1.Controls.Add(this.button1);
            this.flowLayoutPanel1.Controls.Add(this.dontShowAgain);
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0x2c);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(0x1d0, 30);
            this.flowLayoutPanel1.TabIndex = 1;
            this.details.Location = new System.Drawing.Point(0x182, 3);
            this.details.Name = "details";
            this.details.Size = new System.Drawing.Size(0x4b, 0x17);
            this.details.TabIndex = 3;
            this.details.Text = "Details";
            this.details.UseVisualStyleBackColor = true;
            this.details.Visible = false;
            this.details.Click += new System.EventHandler(this.details_Click);
            this.button3.Location = new System.Drawing.Point(0x131, 3);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(0x4b, 0x17);
            this.button3.TabIndex = 0;
            this.button3.Text = "button3";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            this.button2.Location = new System.Drawing.Point(0xe0, 3);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(0x4b, 0x17);
            this.button2.TabIndex = 1;
            this.button2.Text = "button2";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            this.button1.Location = new System.Drawing.Point(0x8f, 3);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(0x4b, 0x17);
            this.button1.TabIndex = 2;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            this.dontShowAgain.Location = new System.Drawing.Point(9, 3);
            this.dontShowAgain.Name = "dontShowAgain";
            this.dontShowAgain.Size = new System.Drawing.Size(0x80, 0x17);
            this.dontShowAgain.TabIndex = 6;
            this.dontShowAgain.Text = "Don't show this again";
            this.dontShowAgain.UseVisualStyleBackColor = true;
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox1.Location = new System.Drawing.Point(0x35, 0);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new System.Drawing.Size(0x19b, 0x2c);
            this.textBox1.TabIndex = 0;
            this.textBox1.TabStop = false;
            this.stackTrace.BackColor = System.Drawing.SystemColors.ControlLight;
            this.stackTrace.Dock = System.Windows.Forms.DockStyle.Fill;
            this.stackTrace.Font = new System.Drawing.Font("Lucida Console", 8f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.stackTrace.Location = new System.Drawing.Point(0, 0);
            this.stackTrace.Multiline = true;
            this.stackTrace.Name = "stackTrace";
            this.stackTrace.ReadOnly = true;
            this.stackTrace.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.stackTrace.Size = new System.Drawing.Size(0x1d0, 0x3e);
            this.stackTrace.TabIndex = 2;
            this.stackTrace.WordWrap = false;
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new System.Drawing.Point(8, 8);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.panel1);
            this.splitContainer1.Panel1.Controls.Add(this.flowLayoutPanel1);
            this.splitContainer1.Panel2.Controls.Add(this.stackTrace);
            this.splitContainer1.Size = new System.Drawing.Size(0x1d0, 0x90);
            this.splitContainer1.SplitterDistance = 0x4a;
            this.splitContainer1.SplitterWidth = 8;
            this.splitContainer1.TabIndex = 3;
            this.panel1.Controls.Add(this.textBox1);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Controls.Add(this.iconPictureBox);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(0x1d0, 0x2c);
            this.panel1.TabIndex = 2;
            this.panel2.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel2.Location = new System.Drawing.Point(40, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(13, 0x2c);
            this.panel2.TabIndex = 2;
            this.iconPictureBox.Dock = System.Windows.Forms.DockStyle.Left;
            this.iconPictureBox.Location = new System.Drawing.Point(0, 0);
            this.iconPictureBox.Name = "iconPictureBox";
            this.iconPictureBox.Size = new System.Drawing.Size(40, 0x2c);
            this.iconPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.iconPictureBox.TabIndex = 1;
            this.iconPictureBox.TabStop = false;
            this.imageList1.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("imageList1.ImageStream");
            this.imageList1.TransparentColor = System.Drawing.Color.White;
            this.imageList1.Images.SetKeyName(0, "question.gif");
            this.imageList1.Images.SetKeyName(1, "cross.gif");
            this.imageList1.Images.SetKeyName(2, "exclaim.gif");
            this.imageList1.Images.SetKeyName(3, "info.gif");
            base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            base.ClientSize = new System.Drawing.Size(480, 160);
            base.Controls.Add(this.splitContainer1);
            base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            base.Name = "MsgBoxForm";
            base.Padding = new System.Windows.Forms.Padding(8);
            base.ShowInTaskbar = false;
            base.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            base.Load += new System.EventHandler(this.MessageBoxForm_Load);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).EndInit();
            base.ResumeLayout(false);
        }

        private System.Windows.Forms.PictureBox iconPictureBox;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Button details;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TextBox stackTrace;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.CheckBox dontShowAgain;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        /// <summary>
        /// Most of these are read only by the Load handler, so they must be set before ShowMessage.
        /// </summary>
        private string message;
        private string caption;
        private string extraInfo;
        private Exception exception;
        private string firstButtonText;
        private string secondButtonText;
        private string thirdButtonText;
        private bool startWithDetails;
        private string showAgainTag;
        private MessageBoxButtons buttons;
        private MessageBoxIcon messageIcon;
        private MessageBoxDefaultButton defaultButton;
    }
}
