/*
 * Matches one exact request path and sends the request to another path. If the rule is not
 * permanent, it rewrites the request's path in place and returns false, leaving the request
 * unanswered. If it is permanent, it logs the match, sends a redirect to the target and returns
 * true. Any other path returns false with no change.
 */
using EnterpriseDT.Util.Debug;

namespace App.Redirect
{
    class RedirectRule : Processing.IProcessor
    {
        /// <summary>
        /// Logger.
        /// </summary>
        Logger logger;

        readonly string fromPath;

        readonly string toPath;

        /// <summary>
        /// Stays false when the two-argument constructor is used, so those rules always rewrite the
        /// path.
        /// </summary>
        readonly bool permanent;

        public RedirectRule(string strURLMatch, string strRedirect)
        {
            this.logger = Logger.GetLogger("RedirectRule");

            this.fromPath = strURLMatch;
            this.toPath = strRedirect;
        }

        /// <summary>
        /// The third argument is stored as permanent, which decides between a redirect and a path
        /// rewrite in Process.
        /// </summary>
        public RedirectRule(string strURLMatch, string strRedirect, bool blnRelative)
        {
            this.logger = Logger.GetLogger("RedirectRule");

            this.fromPath = strURLMatch;
            this.toPath = strRedirect;
            this.permanent = blnRelative;
        }

        public string GetFromPath()
        {
            return fromPath;
        }

        public string GetToPath()
        {
            return toPath;
        }

        public bool IsPermanent()
        {
            return permanent;
        }

        public virtual bool Process(Requests.ConnectionState2 request, HttpResponses.HttpResponse response, HttpSessions.HttpSession context, UserSessions.HttpUserSession fs)
        {
            // The equality is ordinal and case-sensitive, and a query string is not part of
            // AbsolutePath. For example, a rule for "/old" matches "/old?x=1" but not "/Old".
            if (request.GetUri().AbsolutePath == this.GetFromPath())
            {
                if (!this.IsPermanent())
                {
                    // For example, rule ("/old", "/new") turns a request for "/old" into "/new"
                    // with no round trip to the client.
                    request.SetPath(this.GetToPath());
                    return false;
                }

                logger.Debug("Redirect rule");
                response.SendRedirect(this.GetToPath());
                return true;
            }

            return false;
        }
    }
}
