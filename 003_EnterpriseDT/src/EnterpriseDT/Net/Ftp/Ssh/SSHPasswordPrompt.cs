namespace EnterpriseDT.Net.Ftp.Ssh {
	using System;

	/// <summary> This implements a simple prompter for passwords. It automatically responds
	/// to the password prompt with the value supplied to the constructor.
	/// 
	/// </summary>
	public class SSHPasswordPrompt:SSHAuthPrompt {
        /// <summary>
        /// Set once by the static constructor below and shared by every instance, so all prompters
        /// answer the same prompt text.
        /// </summary>
        private static System.String promptText;

        /// <summary> Creates the prompter with the specified password. When the user is required
        /// to respond to the password prompt, this class responds automatically with the specified value.
        /// </summary>
        public SSHPasswordPrompt(System.String password)
			: base(promptText, password)
        {
        }
		/// <summary>
		/// Runs before the first instance is built, so the base constructor never receives a null
		/// prompt text.
		/// </summary>
		static SSHPasswordPrompt() {
			promptText = "Password:";
		}
	}
}
