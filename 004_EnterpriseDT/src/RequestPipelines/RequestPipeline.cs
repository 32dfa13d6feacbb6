using System.Collections.Generic;
using System.IO;
using System.Text;
using EnterpriseDT.Net.FtpServer.Http;
using Http.Decoders;
using Requests;
using ServerCore;

namespace RequestPipelines
{
    /// <summary>
    /// The decoders a request body may go through, in the order they were added.
    /// </summary>
    internal class RequestPipeline
    {
        private readonly List<IHttpFormDecoder> filters = new List<IHttpFormDecoder>();

        public void AddFilter(IHttpFormDecoder filter)
        {
            filters.Add(filter);
        }

        /// <summary>
        /// Decodes the body with the first decoder that takes its content type; null when none
        /// does.
        /// </summary>
        public HttpForm Decode(ConnectionState2 request, WebAppContext context, Stream body, string contentType, Encoding encoding)
        {
            foreach (IHttpFormDecoder filter in filters)
            {
                if (filter.CanParse(contentType))
                    return filter.Decode(request, context, body, contentType, encoding);
            }
            return null;
        }
    }
}
