namespace EnterpriseDT.Net.Ftp.Ssh
{
    /// <summary>
    /// Password prompt for SSH clients that perform authentication via keyboard-interactive.
    /// See <see cref="SSHAuthPrompt"/> for information on prompting.
    /// This class assumes that the prompt from the server is Password:.
    /// </summary>
    public class SSHPasswordPrompt : SSHAuthPrompt
    {
        /// <summary>
        /// Shared by all instances; the class assumes the server's prompt is exactly this text.
        /// </summary>
        private static string promptString = "Password:";
    }
}
