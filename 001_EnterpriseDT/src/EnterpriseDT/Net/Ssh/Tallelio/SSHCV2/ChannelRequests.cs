/*
 * Holds the request-type strings sent in SSH channel requests, such as opening a shell, running a
 * command or reporting exit status.
 */
namespace EnterpriseDT.Net.Ssh.Tallelio.SSHCV2
{
	public class ChannelRequests
	{
		public const string SUBSYSTEM = "subsystem";
		public const string SHELL = "shell";
		public const string EXEC = "exec";
		/// <summary>
		/// The pseudo-terminal request name keeps its "-req" suffix, unlike the others.
		/// </summary>
		public const string PTY = "pty-req";
		public const string SIGNAL = "signal";
		public const string EXIT_STATUS = "exit-status";
		public const string EXIT_SIGNAL = "exit-signal";
		public const string WINDOW_CHANGE = "window-change";
	}
}
