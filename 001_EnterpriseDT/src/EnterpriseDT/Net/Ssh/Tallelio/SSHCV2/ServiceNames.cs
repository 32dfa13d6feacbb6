/*
 * Names of the SSH user-authentication and connection services.
 */
namespace EnterpriseDT.Net.Ssh.Tallelio.SSHCV2
{
	public class ServiceNames
	{
		public const string USER_AUTH_SERVICE = "ssh-userauth";
		public const string CONNECTION_SERVICE = "ssh-connection";
	}
}
