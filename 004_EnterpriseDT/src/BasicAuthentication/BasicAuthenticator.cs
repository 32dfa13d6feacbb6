using System;
using System.Text;
using Authenticators;
using Http.Handlers;
using Requests;
using ServerCore;

namespace BasicAuthentication
{
    /// <summary>
    /// Checks the user and password of an authorization header; authData is the user's data,
    /// null when they are not accepted.
    /// </summary>
    internal delegate void AuthenticationHandler(string scheme, string loginString, ref string password, out object authData);

    /// <summary>
    /// HTTP basic authentication: "Authorization: Basic base64(user:password)".
    /// </summary>
    internal class BasicAuthenticator : IAuthenticator
    {
        private readonly AuthenticationHandler authenticationHandler;
        private readonly RequestHandler authenticationRequiredHandler;

        internal BasicAuthenticator(AuthenticationHandler authenticationHandler, RequestHandler authenticationRequiredHandler)
        {
            this.authenticationHandler = authenticationHandler;
            this.authenticationRequiredHandler = authenticationRequiredHandler;
        }

        public string Name
        {
            get { return "basic"; }
        }

        public object Authenticate(string authorizationHeader, string realm, string httpVerb, object[] options)
        {
            int space = authorizationHeader.IndexOf(' ');
            if (space < 0)
                return null;
            string decoded;
            try
            {
                decoded = Encoding.UTF8.GetString(Convert.FromBase64String(authorizationHeader.Substring(space + 1).Trim()));
            }
            catch (FormatException)
            {
                return null;
            }
            int colon = decoded.IndexOf(':');
            if (colon < 0)
                return null;
            string password = decoded.Substring(colon + 1);
            object authData;
            authenticationHandler(Name, decoded.Substring(0, colon), ref password, out authData);
            return authData;
        }

        public string GetAuthenticationHeader(string realm, object[] options)
        {
            return "Basic realm=\"" + realm + "\"";
        }

        public bool NeedsAuthentication(ConnectionState2 request, WebAppContext context)
        {
            return authenticationRequiredHandler != null && authenticationRequiredHandler(request, context);
        }
    }
}
