using System;
using System.Windows.Forms;

namespace PasswordDialogs
{
	/// <summary>
	/// Control for entering a password twice, optionally showing
	/// the characters typed
	/// </summary>
	internal partial class PasswordEditControl : UserControl
	{
		/// <summary>
		/// Character used to mask the password
		/// </summary>
		private char passwordChar;

		/// <summary>
		/// Constructor
		/// </summary>
		public PasswordEditControl()
		{
			// InitializeComponent must run first; the mask character is read back from the
			// designer so it can be restored when characters are hidden again.
			InitializeComponent();
			passwordChar = password1.PasswordChar;
		}

		private void showCharacters_CheckedChanged(object sender, EventArgs e)
		{
			// '\0' turns masking off; the saved character brings it back.
			password1.PasswordChar = showCharacters.Checked ? '\0' : passwordChar;
			// With characters shown the confirmation field is hidden, since the typed text can be
			// checked by eye.
			password2.Visible = password2Label.Visible = !showCharacters.Checked;
		}

		/// <summary>
		/// Returns the password entered
		/// </summary>
		public string GetPassword()
		{
			return password1.Text;
		}

		/// <summary>
		/// Sets both password fields
		/// </summary>
		/// <param name="password">password to show</param>
		public void SetPassword(string password)
		{
			// Both fields get the same value so that a preset password passes the match check
			// unchanged.
			password1.Text = password2.Text = password;
		}

		/// <summary>
		/// Closes the dialog the control is on with OK when the password is valid
		/// </summary>
		private void ok_Click(object sender, EventArgs e)
		{
			Form form = FindForm();
			if (ValidatePassword() && form != null)
			{
				form.DialogResult = DialogResult.OK;
			}
		}

		/// <summary>
		/// Checks that a password was entered and that both versions match
		/// </summary>
		/// <returns>true if the password is valid</returns>
		public bool ValidatePassword()
		{
			if (password1.Text == "")
			{
				MessageBoxes.MessageDialog.Show(this, "Please enter a password", "No Password",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			// The match check is skipped while characters are shown, because the second field is
			// hidden then and may hold stale text.
			if (!showCharacters.Checked && password1.Text != password2.Text)
			{
				MessageBoxes.MessageDialog.Show(this, "The two versions of the password do not match.", "Password Mismatch",
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			return true;
		}
	}
}
