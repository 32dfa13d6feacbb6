namespace EnterpriseDT.Net.Ssh.Tallelio.SSHC
{
	/// <summary>
	/// A signature did not verify against the key.
	/// </summary>
	public class VerifyException : SSHException
	{
		public VerifyException(string message) : base(message)
		{
		}
	}
}
