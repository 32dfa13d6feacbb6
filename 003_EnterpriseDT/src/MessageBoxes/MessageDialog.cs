using System;
using System.Windows.Forms;
using EnterpriseDT.Util.Debug;

namespace MessageBoxes
{
    /// <summary>
    /// Message box of the setup wizard and the manager: a title, an icon, a message, buttons with
    /// optional texts of their own, and a Details button that shows further text (such as an
    /// error's stack trace) when there is any. It is shown by ErrorDialogs.MessageBoxForm.
    /// </summary>
    internal class MessageDialog
    {
        private string title = Application.ProductName;
        private string message = "";
        private string details;
        private Exception exception;
        private MessageBoxIcon icon = MessageBoxIcon.None;
        private MessageBoxButtons buttons = MessageBoxButtons.OK;
        private MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1;
        private string yesText, noText, cancelText, okText;
        private string showAgainTag;

        /// <summary>
        /// Shows a message with an OK button
        /// </summary>
        public static DialogResult ShowMessage(IWin32Window owner, string message,
            string title, MessageBoxIcon icon)
        {
            return ShowMessage(owner, message, title, MessageBoxButtons.OK, icon);
        }

        /// <summary>
        /// Shows a message with the given buttons; returns the one pressed
        /// </summary>
        public static DialogResult ShowMessage(IWin32Window owner, string message,
            string title, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            MessageDialog dialog = new MessageDialog();
            dialog.SetTitle(title);
            dialog.SetMessage(message);
            dialog.SetButtons(buttons);
            dialog.SetIcon(icon);
            return dialog.Display(owner);
        }

        public static DialogResult ShowMessageBox(IWin32Window owner, string message,
            string title, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return ShowMessage(owner, message, title, buttons, icon);
        }

        public static DialogResult Show(IWin32Window owner, string message, string title,
            MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return ShowMessage(owner, message, title, buttons, icon);
        }

        public static DialogResult Show(IWin32Window owner, string message, string title,
            MessageBoxButtons buttons)
        {
            return ShowMessage(owner, message, title, buttons, MessageBoxIcon.None);
        }

        public static DialogResult Show(IWin32Window owner, string message, string title,
            MessageBoxIcon icon)
        {
            return ShowMessage(owner, message, title, MessageBoxButtons.OK, icon);
        }

        /// <summary>
        /// Shows a message that the user may choose not to see again; the choice is kept
        /// under showAgainTag.
        /// </summary>
        public static DialogResult Show(IWin32Window owner, string message, string title,
            MessageBoxIcon icon, string showAgainTag)
        {
            MessageDialog dialog = new MessageDialog();
            dialog.SetTitle(title);
            dialog.SetMessage(message);
            dialog.SetIcon(icon);
            dialog.FetchState(showAgainTag);
            return dialog.Display(owner);
        }

        /// <summary>
        /// Logs an error and shows it with its details
        /// </summary>
        public static DialogResult Show(IWin32Window owner, string message, Exception ex, Logger log)
        {
            if (log != null)
            {
                log.Error(message, ex);
            }
            MessageDialog dialog = new MessageDialog();
            dialog.SetTitle("Error");
            dialog.SetMessage(message);
            dialog.SetException(ex);
            dialog.SetIcon(MessageBoxIcon.Error);
            return dialog.Display(owner);
        }

        /// <summary>
        /// Logs an error and shows its message with its details
        /// </summary>
        public static DialogResult Show(IWin32Window owner, Exception ex, Logger log)
        {
            return Show(owner, ex.Message, ex, log);
        }

        public static DialogResult ShowError(IWin32Window owner, string message, Exception ex, Logger log)
        {
            return Show(owner, message, ex, log);
        }

        public static DialogResult ShowError(IWin32Window owner, Exception ex, Logger log)
        {
            return Show(owner, ex, log);
        }

        public static DialogResult ShowException(IWin32Window owner, Exception ex, Logger log)
        {
            return Show(owner, ex, log);
        }

        public static DialogResult ErrorMessageBox(IWin32Window owner, string message, Exception ex, Logger log)
        {
            return Show(owner, message, ex, log);
        }

        /// <summary>
        /// Asks a question with Yes and No; true for Yes
        /// </summary>
        public static bool AskYesNo(IWin32Window owner, string message, string title)
        {
            return ShowMessage(owner, message, title, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        public string Title { get { return title; } set { title = value; } }
        public string TitleText { get { return title; } set { title = value; } }
        public string Caption { get { return title; } set { title = value; } }
        public string Message { get { return message; } set { message = value; } }
        public string MessageText { get { return message; } set { message = value; } }
        public string Description { get { return message; } set { message = value; } }
        public string Text { get { return message; } set { message = value; } }
        public string Detail { get { return details; } set { details = value; } }
        public MessageBoxIcon MessageIcon { get { return icon; } set { icon = value; } }
        public MessageBoxIcon Icon { get { return icon; } set { icon = value; } }
        public MessageBoxButtons Button { get { return buttons; } set { buttons = value; } }
        public MessageBoxButtons Buttons { get { return buttons; } set { buttons = value; } }
        public MessageBoxButtons MessageButtons { get { return buttons; } set { buttons = value; } }
        public MessageBoxDefaultButton DefaultButton { get { return defaultButton; } set { defaultButton = value; } }

        /// <summary>
        /// Text of the Yes button (the first of Yes/No/Cancel)
        /// </summary>
        public string YesText { get { return yesText; } set { yesText = value; } }
        public string NoText { get { return noText; } set { noText = value; } }
        public string CancelText { get { return cancelText; } set { cancelText = value; } }
        public string OKButtonText { get { return okText; } set { okText = value; } }

        public void SetTitle(string title)
        {
            this.title = title;
        }

        public void SetCaption(string caption)
        {
            title = caption;
        }

        public void SetMessage(string text)
        {
            message = text ?? "";
        }

        public void SetText(string text)
        {
            SetMessage(text);
        }

        public void SetInfo(string text)
        {
            SetMessage(text);
        }

        public string GetMessage()
        {
            return message;
        }

        /// <summary>
        /// Sets the message from a format and its arguments
        /// </summary>
        public void FormatMessage(string format, params object[] args)
        {
            SetMessage(string.Format(format, args));
        }

        /// <summary>
        /// Text shown under the message when Details is pressed
        /// </summary>
        public void SetDetails(string text)
        {
            details = text;
        }

        /// <summary>
        /// Error whose type, message and stack trace the details show
        /// </summary>
        public void SetException(Exception ex)
        {
            exception = ex;
        }

        /// <summary>
        /// Shows the help text of a topic as the details: the topic's Text in the Topic table of
        /// the manager's help data (help.xml beside the program).
        /// </summary>
        public void SetHelpTopic(string topic)
        {
            string file = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "help.xml");
            if (!System.IO.File.Exists(file))
            {
                return;
            }
            System.Data.DataSet help = new System.Data.DataSet();
            help.ReadXml(file);
            if (help.Tables["Topic"] == null)
            {
                return;
            }
            foreach (System.Data.DataRow row in help.Tables["Topic"].Rows)
            {
                if (Equals(row["Name"], topic))
                {
                    details = row["Text"] as string;
                }
            }
        }

        public void SetIcon(MessageBoxIcon icon)
        {
            this.icon = icon;
        }

        public void SetButtons(MessageBoxButtons buttons)
        {
            this.buttons = buttons;
        }

        public void SetMessageButtons(MessageBoxButtons buttons)
        {
            this.buttons = buttons;
        }

        /// <summary>
        /// Lets the user choose not to see this message again; the choice is kept under the tag
        /// (in the ShowAgainTags setting), and a suppressed message answers without showing.
        /// </summary>
        public void FetchState(string showAgainTag)
        {
            this.showAgainTag = showAgainTag;
        }

        public void SetRememberKey(string showAgainTag)
        {
            FetchState(showAgainTag);
        }

        /// <summary>
        /// Shows the dialog, modal to the owner; returns the button pressed
        /// </summary>
        public DialogResult Display(IWin32Window owner)
        {
            using (ErrorDialogs.MessageBoxForm form = new ErrorDialogs.MessageBoxForm())
            {
                form.Caption = title;
                form.Message = message;
                form.ExtraInfo = details;
                form.Exception = exception;
                form.MessageIcon = icon;
                form.Buttons = buttons;
                form.DefaultButton = defaultButton;
                form.ShowAgainTag = showAgainTag;
                SetButtonTexts(form);
                return form.ShowMessage(owner);
            }
        }

        public DialogResult Show(IWin32Window owner)
        {
            return Display(owner);
        }

        public DialogResult Show()
        {
            return Display(null);
        }

        public DialogResult ShowMessage(IWin32Window owner)
        {
            return Display(owner);
        }

        public DialogResult Prompt(IWin32Window owner)
        {
            return Display(owner);
        }

        public DialogResult ShowDialog(IWin32Window owner)
        {
            return Display(owner);
        }

        public DialogResult ShowDialogAbove(IWin32Window owner)
        {
            return Display(owner);
        }

        /// <summary>
        /// The form's buttons go in the order of MessageBoxButtons (Yes, No, Cancel / OK, Cancel),
        /// so each text goes to the position of its button.
        /// </summary>
        private void SetButtonTexts(ErrorDialogs.MessageBoxForm form)
        {
            switch (buttons)
            {
                case MessageBoxButtons.YesNoCancel:
                    form.FirstButtonText = yesText;
                    form.SecondButtonText = noText;
                    form.ThirdButtonText = cancelText;
                    break;
                case MessageBoxButtons.YesNo:
                    form.FirstButtonText = yesText;
                    form.SecondButtonText = noText;
                    break;
                case MessageBoxButtons.OKCancel:
                    form.FirstButtonText = okText;
                    form.SecondButtonText = cancelText;
                    break;
                case MessageBoxButtons.OK:
                    form.FirstButtonText = okText;
                    break;
                case MessageBoxButtons.RetryCancel:
                    form.SecondButtonText = cancelText;
                    break;
            }
        }
    }
}
