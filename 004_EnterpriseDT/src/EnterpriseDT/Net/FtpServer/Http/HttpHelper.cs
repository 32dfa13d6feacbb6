using System.Web;

namespace EnterpriseDT.Net.FtpServer.Http
{
    internal static class HttpHelper
    {
        /// <summary>
        /// Parses "a=1&amp;b=x%20y" into its arguments, URL-decoded; a pair without '=' is an
        /// argument with an empty value.
        /// </summary>
        public static HttpInput ParseQueryString(string query)
        {
            HttpInput input = new HttpInput("query");
            if (string.IsNullOrEmpty(query))
                return input;
            if (query[0] == '?')
                query = query.Substring(1);
            foreach (string pair in query.Split('&'))
            {
                if (pair.Length == 0)
                    continue;
                int equals = pair.IndexOf('=');
                if (equals < 0)
                    input.Add(HttpUtility.UrlDecode(pair), "");
                else
                    input.Add(HttpUtility.UrlDecode(pair.Substring(0, equals)), HttpUtility.UrlDecode(pair.Substring(equals + 1)));
            }
            return input;
        }
    }
}
