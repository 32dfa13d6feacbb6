namespace Ui.Dialogs
{
	using System.Drawing;
	using System.Windows.Forms;
	using PasswordDialogs;

	/// <summary>
	/// Dialog that asks for a password twice (PasswordEditControl); its OK button closes the
	/// dialog with OK once the password is valid.
	/// </summary>
	internal class PasswordForm : Form
	{
		private PasswordEditControl passwordEdit = new PasswordEditControl();

		public PasswordForm()
		{
			Text = "Password";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			passwordEdit.Dock = DockStyle.Fill;
			ClientSize = new Size(240, 130);
			Controls.Add(passwordEdit);
		}

		public void SetPassword(string password)
		{
			passwordEdit.SetPassword(password);
		}

		public string GetPassword()
		{
			return passwordEdit.GetPassword();
		}
	}
}
