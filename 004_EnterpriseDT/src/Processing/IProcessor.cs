namespace Processing
{
    /// <summary>
    /// Looks at a request before the web apps do; true when it has answered it.
    /// </summary>
    internal interface IProcessor
    {
        bool Process(Requests.ConnectionState2 request, HttpResponses.HttpResponse response, HttpSessions.HttpSession context, UserSessions.HttpUserSession fs);
    }
}
