using EnterpriseDT.Net.FtpServer.Config;
using FtpConfiguration;

namespace SftpConfiguration
{
	/// <summary>
	/// The site settings the SSH configuration reads beside the shared ones: the passphrase of
	/// the host keys kept in the site's row and whether the product version is hidden.
	/// </summary>
	internal class SftpConfigurationBase : SiteConfigBase
	{
		internal SftpConfigurationBase(ConfigDataSet.SiteRow site) : base(site)
		{
		}

		/// <summary>
		/// The passphrase the host keys are written with (by the setup wizard).
		/// </summary>
		protected string Password
		{
			get { return SecretProvider.Instance.GetPassword(); }
		}

		protected bool HideProductVersion
		{
			get { return ServerSettings.HideProductVersion; }
		}
	}
}
