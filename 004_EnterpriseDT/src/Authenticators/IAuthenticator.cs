namespace Authenticators
{
    /// <summary>
    /// An HTTP authentication scheme (the Authorization header).
    /// </summary>
    internal interface IAuthenticator
    {
        /// <summary>
        /// The scheme's name in lower case, e.g. "basic".
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The authenticated user's data, or null when the header does not authenticate.
        /// </summary>
        object Authenticate(string authorizationHeader, string realm, string httpVerb, object[] options);

        /// <summary>
        /// The WWW-Authenticate header that asks for this scheme.
        /// </summary>
        string GetAuthenticationHeader(string realm, object[] options);

        /// <summary>
        /// Whether the request needs a user before it may be served.
        /// </summary>
        bool NeedsAuthentication(Requests.ConnectionState2 request, ServerCore.WebAppContext context);
    }
}
