/*
 * Serves a logout page when the request path is "/logout". It sets status 200, expires the session
 * cookie when there is a session, and writes an HTML confirmation with a link back to the login
 * web app, then returns true. Any other path returns false and the response is left untouched.
 */
namespace App.Logout
{
    class SessionTrackingHandler : Processing.IProcessor
    {

        readonly string strURLMatch;
        public SessionTrackingHandler()
        {
            strURLMatch = "/logout";
        }

        public virtual bool Process(Requests.ConnectionState2 request, HttpResponses.HttpResponse response, HttpSessions.HttpSession context, UserSessions.HttpUserSession fs)
        {
            // The match ignores case using the current culture, so "/Logout" also matches, while
            // "/logout/" does not.
            if (string.Equals(request.GetUri().AbsolutePath, strURLMatch, System.StringComparison.CurrentCultureIgnoreCase))
            {
                response.SetStatus(System.Net.HttpStatusCode.OK);
                response.SetContentType("text/html");
                // With no session there is no cookie to expire, but the page is still written.
                if (context != null)
                {
                    context.ExpireSessionCookie(response);
                }

                System.IO.StreamWriter sw = new System.IO.StreamWriter(response.GetOutputStream());
                sw.WriteLine("<html><head>");
                sw.WriteLine("<title>Logged out successfully</title>");
                sw.WriteLine("</head><body>");
                sw.WriteLine("Logged out successfully!<br>");
                // The link target comes from the site's HTTP configuration for the login web app,
                // so fs and its Site must be set.
                string strWebAppURL = fs.Site.HTTPConfiguration.GetWebAppPath(EnterpriseDT.Net.FtpServer.Core.SystemGuids.LoginWebApp);
                sw.WriteLine("<a href='" + strWebAppURL + "'>Log in again</a>");
                sw.WriteLine("</body></html>");
                // The writer buffers its output, so without this flush the HTML may never reach
                // the response stream.
                sw.Flush();

                return true;
            }

            return false;
        }
    }
}
