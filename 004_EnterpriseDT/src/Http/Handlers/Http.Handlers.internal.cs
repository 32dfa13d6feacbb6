/*
 * Signature for handlers that take a request and web-app context and return a bool.
 */
namespace Http.Handlers
{
    using Requests;
    using ServerCore;

    internal delegate bool RequestHandler(ConnectionState2 request, WebAppContext context);
}
