using EnterpriseDT.Net.FtpServer.Core;
using EnterpriseDT.Util.Debug;
using SessionContracts;

namespace EnterpriseDT.Net.FtpServer.Http.WebApps
{
	/// <summary>
	/// Represents login web application. It is intended for Http login using
	/// Basic authentication scheme.
	/// </summary>
	public class LoginWebApp : WebAppExtension
	{
		private Logger logger;

		/// <summary>
		/// Create a new <see cref="LoginWebApp"/>.
		/// </summary>
		public LoginWebApp()
		{
			logger = Logger.GetLogger("LoginWebApp");
		}

		/// <inheritdoc />
		public override bool RequiresAuthentication(string path)
		{
			// Authentication is demanded only in Basic mode, so the Basic challenge can carry out
			// the login.
			return IsBasicAuthentication;
		}
		
		/// <inheritdoc />
		public override void Process(WebAppRequest request, WebAppResponse response)
		{
			if (IsBasicAuthentication)
			{
				string redirectArg = request["redirect"];
				// Only site-relative targets are accepted. "//" and "/\" are rejected because
				// browsers treat them as protocol-relative URLs to another host.
				if (redirectArg != null && redirectArg.StartsWith("/")
					&& !redirectArg.StartsWith("//") && !redirectArg.StartsWith("/\\"))
				{
					logger.Debug("LoginWebApp set redirectUrl from request argument");
					response.RedirectUrl = redirectArg;
				}
				else
				{
					logger.Debug("LoginWebApp set redirectUrl to user's home");
					response.RedirectUrl = ((ISessionContext)Session).GetWorkingDirectory();	
				}
			}
			else
			{
				base.Process(request, response);
			}
		}
	}
}
