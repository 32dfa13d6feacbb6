/*
 * Turns a request body in query-string form into an HttpForm, using the same approach as the JSON
 * decoder: reject a null or empty stream or a non-matching content type with null, default to
 * UTF-8, copy the body into memory, read it as text and pass it to HttpHelper.ParseQueryString. An
 * ArgumentException from that work is rethrown as InvalidDataException.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using EnterpriseDT.Net.FtpServer.Http;
using Http.Decoders;

namespace UrlEncodedForms
{
    /// <summary>
    /// Decodes the contents of form posts sent in the query-string format. This
    /// is typically used by posts without 'enctype=multipart/form-data'.
    /// </summary>
    internal class FormDataDecoder
		: IHttpFormDecoder
	{
        /// <summary>
        /// See <see cref="IHttpFormDecoder.Decode"/>
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public HttpForm Decode(Requests.ConnectionState2 req, ServerCore.WebAppContext site, 
			Stream stream, string contentType, Encoding encoding)
		{
			// A missing body and an unsupported content type both produce null rather than an
			// empty form.
			if (stream == null || stream.Length == 0)
			{
                return null;
			}

            if (!CanParse(contentType))
			{
				return null;
			}
            if (encoding == null)
            {
			    encoding = Encoding.UTF8;
            }

            try
            {
                long streamLength = stream.Length;
                using (var stringStream = new MemoryStream())
                {
                    var buffer = new byte[8192];
                    int bytesRead = 0;
                    // Copying stops at the length read up front or when Read returns 0.
                    while (stringStream.Length < streamLength &&
						(bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        stringStream.Write(buffer, 0, bytesRead);
                    }
                    stringStream.Seek(0, SeekOrigin.Begin);
                    var reader = new StreamReader(stringStream, encoding);
                    string content = reader.ReadToEnd();
                    reader.Close();
                    return new HttpForm(HttpHelper.ParseQueryString(content));
                }
            }
            catch (ArgumentException e)
            {
                // The original exception is kept as the inner exception.
                throw new InvalidDataException(e.Message, e);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CanParse(string contentType)
		{
		    // The match ignores case and only checks the prefix, so parameters such as ";
		    // charset=utf-8" after the type are accepted.
		    return (! string.IsNullOrEmpty(contentType)) 
				&& contentType.StartsWith("application/x-www-form-urlencoded", true, CultureInfo.InvariantCulture);
		}
	}
}
