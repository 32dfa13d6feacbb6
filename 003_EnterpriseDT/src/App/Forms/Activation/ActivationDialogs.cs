namespace App.Forms.Activation
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Asks for an activation key (pasted from the licence e-mail).
    /// </summary>
    internal class EnterKeyDialog : Form
    {
        private TextBox keyText = new TextBox();

        public EnterKeyDialog()
        {
            Text = "Enter Activation Key";
            ActivationLayout.Build(this, "Paste the activation key:", keyText, null);
            FormClosing += new FormClosingEventHandler(OnFormClosing);
        }

        public string GetActivationKey()
        {
            return keyText.Text.Trim();
        }

        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = ActivationLayout.KeyMissing(this, GetActivationKey());
        }
    }

    /// <summary>
    /// Shows this machine's ID (to send to the vendor, who returns a key for it) and asks for the
    /// activation key made for it.
    /// </summary>
    internal class ManualActivationForm : Form
    {
        private TextBox machineIdText = new TextBox();
        private TextBox keyText = new TextBox();

        public ManualActivationForm()
        {
            Text = "Activate License";
            machineIdText.ReadOnly = true;
            ActivationLayout.Build(this, "Paste the activation key made for this machine ID:", keyText, machineIdText);
            FormClosing += new FormClosingEventHandler(OnFormClosing);
        }

        /// <summary>The machine ID shown.</summary>
        public string MachineID
        {
            get { return machineIdText.Text; }
            set { machineIdText.Text = value; }
        }

        /// <summary>The key entered.</summary>
        public string ActivationKey
        {
            get { return keyText.Text.Trim(); }
        }

        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = ActivationLayout.KeyMissing(this, ActivationKey);
        }
    }

    /// <summary>
    /// Shows the licence request e-mail before it is sent: Yes sends it, Cancel does not.
    /// </summary>
    internal class EmailPreviewDialog : Form
    {
        public TextBox bodyText = new TextBox();

        public EmailPreviewDialog()
        {
            Text = "License Request E-mail";
            FormBorderStyle = FormBorderStyle.Sizable;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(460, 340);
            bodyText.Multiline = true;
            bodyText.ScrollBars = ScrollBars.Vertical;
            bodyText.SetBounds(8, 8, 444, 286);
            bodyText.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            Button send = ActivationLayout.AddButton(this, "Send", DialogResult.Yes, 296);
            Button cancel = ActivationLayout.AddButton(this, "Cancel", DialogResult.Cancel, 376);
            AcceptButton = send;
            CancelButton = cancel;
            Controls.Add(bodyText);
        }
    }

    /// <summary>
    /// Layout shared by the activation dialogs.
    /// </summary>
    internal static class ActivationLayout
    {
        internal static void Build(Form form, string prompt, TextBox keyText, TextBox machineIdText)
        {
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.MinimizeBox = form.MaximizeBox = form.ShowInTaskbar = false;
            form.StartPosition = FormStartPosition.CenterParent;
            form.ClientSize = new Size(420, 200);
            int top = 8;
            if (machineIdText != null)
            {
                AddLabel(form, "Machine ID:", top);
                machineIdText.SetBounds(8, top + 18, 404, 20);
                machineIdText.Name = "machineId";
                form.Controls.Add(machineIdText);
                top += 48;
            }
            AddLabel(form, prompt, top);
            keyText.Multiline = true;
            keyText.Name = "activationKey";
            keyText.SetBounds(8, top + 18, 404, 164 - top - 18);
            form.Controls.Add(keyText);
            form.AcceptButton = AddButton(form, "OK", DialogResult.OK, 256);
            form.CancelButton = AddButton(form, "Cancel", DialogResult.Cancel, 336);
        }

        internal static Button AddButton(Form form, string text, DialogResult result, int left)
        {
            Button button = new Button();
            button.Text = text;
            button.DialogResult = result;
            button.SetBounds(left, form.ClientSize.Height - 31, 76, 23);
            button.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            form.Controls.Add(button);
            return button;
        }

        private static void AddLabel(Form form, string text, int top)
        {
            Label label = new Label();
            label.Text = text;
            label.AutoSize = true;
            label.Location = new Point(8, top);
            form.Controls.Add(label);
        }

        /// <summary>
        /// True (and a message) when OK was pressed with no key.
        /// </summary>
        internal static bool KeyMissing(Form form, string key)
        {
            if (form.DialogResult == DialogResult.OK && key.Length == 0)
            {
                MessageBox.Show(form, "Please enter the activation key", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return true;
            }
            return false;
        }
    }
}
