/*
 * Describes an HTTP response. Its body is written through the stream returned by OpenStream, and
 * cookies are gathered in a collection. Close is declared for finishing the response.
 */
namespace Http.Responses
{
    using System;
    using System.IO;
    using System.Net;

    internal interface IHttpResponse
    {
        void Close();
        Stream OpenStream();
        CookieCollection Cookies { get; }
        /// <summary>
        /// Last-modified time, status code, content type and length are read through methods rather
        /// than properties.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        DateTime LastModified();
        [System.Runtime.CompilerServices.SpecialName]
        HttpStatusCode StatusCode();
        [System.Runtime.CompilerServices.SpecialName]
        string ContentType();
        [System.Runtime.CompilerServices.SpecialName]
        long ContentLength();
    }
}
