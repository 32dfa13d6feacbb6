/*
 * Declares a processor that handles a request, given its response and session, and returns a bool
 * result.
 */
namespace Http.Processors
{
    using EnterpriseDT.Net.FtpServer.Core;
    using Requests;
    using HttpResponses;
    using HttpSessions;
    using ServerCore;

    internal interface IRequestProcessor
    {
        bool Process(ConnectionState2 request, HttpResponse response, HttpSession session);
    }
}
