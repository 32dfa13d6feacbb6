/*
 * Pairs a content-type check with decoding a request body stream, read in a given encoding, into
 * an HttpForm, using the request and web-app context.
 */
namespace Http.Decoders
{
    using EnterpriseDT.Net.FtpServer.Http;
    using Requests;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Text;
    using ServerCore;

    internal interface IHttpFormDecoder
    {
        bool CanParse(string contentType);
        HttpForm Decode(ConnectionState2 request, WebAppContext context, Stream stream, string contentType, Encoding encoding);
    }
}
