/*
 * Answers any request whose method is not GET, POST, HEAD or PUT with status 405 and an HTML
 * content type, and returns true. For the four allowed methods it returns false and writes
 * nothing.
 */
namespace App.Filters
{
    class CookieSessionHandler : Processing.IProcessor
    {
        public CookieSessionHandler()
        {
        }

        public virtual bool Process(Requests.ConnectionState2 request, HttpResponses.HttpResponse response, HttpSessions.HttpSession context, UserSessions.HttpUserSession fs)
        {
            // The comparisons are exact and case-sensitive, so "get" or "DELETE" both get 405.
            if (request.GetMethod() != "GET" &&
                request.GetMethod() != "POST" &&
                request.GetMethod() != "HEAD" &&
                request.GetMethod() != "PUT")
            {
                response.SetStatus(System.Net.HttpStatusCode.MethodNotAllowed);
                response.SetContentType("text/html");
                return true;
            }

            return false;
        }        
    }
}
