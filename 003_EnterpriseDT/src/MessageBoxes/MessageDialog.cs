using System;
using System.Drawing;
using System.Windows.Forms;

namespace MessageBoxes
{
    /// <summary>
    /// Message box of the setup wizard and the manager: an icon, a message and an OK button, with
    /// a Details button that shows further text (such as an error's stack trace) when there is
    /// any.
    /// </summary>
    internal class MessageDialog : Form
    {
        private readonly PictureBox picture = new PictureBox();
        private readonly Label message = new Label();
        private readonly TextBox details = new TextBox();
        private readonly Button ok = new Button();
        private readonly Button showDetails = new Button();
        private readonly FlowLayoutPanel buttons = new FlowLayoutPanel();

        public MessageDialog()
        {
            Text = Application.ProductName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 150);

            picture.Location = new Point(12, 12);
            picture.Size = new Size(32, 32);
            message.Location = new Point(56, 12);
            message.Size = new Size(352, 90);

            details.Multiline = true;
            details.ReadOnly = true;
            details.ScrollBars = ScrollBars.Both;
            details.WordWrap = false;
            details.Location = new Point(12, 150);
            details.Size = new Size(396, 160);
            details.Visible = false;

            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            showDetails.Text = "Details";
            showDetails.Visible = false;
            showDetails.Click += OnDetailsClick;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.Location = new Point(12, 110);
            buttons.Size = new Size(396, 32);
            buttons.Controls.Add(ok);
            buttons.Controls.Add(showDetails);

            Controls.AddRange(new Control[] { picture, message, details, buttons });
            AcceptButton = ok;
        }

        /// <summary>
        /// Shows a message with an OK button
        /// </summary>
        public static DialogResult ShowMessage(IWin32Window owner, string message,
            string title, MessageBoxIcon icon)
        {
            using (var dialog = new MessageDialog())
            {
                dialog.SetTitle(title);
                dialog.SetMessage(message);
                dialog.SetIcon(icon);
                return dialog.Display(owner);
            }
        }

        public void SetTitle(string title)
        {
            Text = title;
        }

        public void SetMessage(string text)
        {
            message.Text = text;
        }

        /// <summary>
        /// Text shown under the message when Details is pressed
        /// </summary>
        public void SetDetails(string text)
        {
            details.Text = text;
            showDetails.Visible = !String.IsNullOrEmpty(text);
        }

        public void SetIcon(MessageBoxIcon icon)
        {
            switch (icon)
            {
                case MessageBoxIcon.Error: picture.Image = SystemIcons.Error.ToBitmap(); break;
                case MessageBoxIcon.Warning: picture.Image = SystemIcons.Warning.ToBitmap(); break;
                case MessageBoxIcon.Question: picture.Image = SystemIcons.Question.ToBitmap(); break;
                case MessageBoxIcon.Information: picture.Image = SystemIcons.Information.ToBitmap(); break;
                default: picture.Image = null; break;
            }
        }

        /// <summary>
        /// Shows the dialog, modal to the owner
        /// </summary>
        public DialogResult Display(IWin32Window owner)
        {
            return ShowDialog(owner);
        }

        private void OnDetailsClick(object sender, EventArgs e)
        {
            details.Visible = !details.Visible;
            ClientSize = new Size(ClientSize.Width, details.Visible ? 322 : 150);
        }
    }
}
