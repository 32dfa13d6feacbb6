/*
 * Reads a request body into memory, decodes it as text and turns a json-rpc object into an
 * HttpForm holding one HttpInput named "json-rpc". Decode returns null for a null or empty stream
 * or when CanParse rejects the content type, and falls back to UTF-8 when no encoding is given.
 * ParseJson copies only the method, params, id, version and jsonrpc members, converting each to a
 * string. An ArgumentException raised while reading or parsing, including the type checks in
 * ParseJson, reaches the caller as an InvalidDataException.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using EnterpriseDT.Net.FtpServer.Http;
using EnterpriseDT.Util.Json;
using Http.Decoders;

namespace JsonRpcForms
{
	/// <summary>
	/// Decodes the contents of form posts sent in json-rpc format.
	/// </summary>
	/// <remarks>
	/// Content-Type: application/json
	/// </remarks>
	internal class ResponseHeaderFilter
		: IHttpFormDecoder
	{
	    /// <summary>
        /// See <see cref="IHttpFormDecoder.Decode"/>
		/// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public HttpForm Decode(Requests.ConnectionState2 req, ServerCore.WebAppContext site,
			Stream stream, string contentType, Encoding encoding)
		{
			// A missing body and an unsupported content type both produce null, not an empty form.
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
                // The length is read once; copying stops when that many bytes are held or Read
                // returns 0, so a 10000-byte body takes one 8192-byte read and one 1808-byte read.
                long streamLength = stream.Length;
                using (var stringStream = new MemoryStream())
                {
                    var buffer = new byte[8192];
                    int bytesRead = 0;
                    while (stringStream.Length < streamLength &&
						(bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        stringStream.Write(buffer, 0, bytesRead);
                    }
                    // Rewinding is required: after the copy the position is at the end, and
                    // ReadToEnd would return an empty string.
                    stringStream.Seek(0, SeekOrigin.Begin);
                    var reader = new StreamReader(stringStream, encoding);
                    string content = reader.ReadToEnd();
                    reader.Close();
                    return new HttpForm(ParseJson(content));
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
		    // The match ignores case and only checks the prefix, so "Application/JSON;
		    // charset=utf-8" is accepted.
		    return (! string.IsNullOrEmpty(contentType))
				&& contentType.StartsWith("application/json", true, CultureInfo.InvariantCulture);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		private HttpInput ParseJson(string json)
        {
            // A top-level value that is not a JSON object fails this cast with
            // InvalidCastException, which Decode does not translate.
            var obj = (JsonObject)JsonSerializer.DeserializeObject(json, true);
            
            var input = new HttpInput("json-rpc");

            const string KEY_METHOD = "method";
            const string KEY_PARAMS = "params";
            const string KEY_ID = "id";
            const string KEY_VERSION = "version";
            const string KEY_JSONRPC = "jsonrpc";

            object v;
            // Absent members are skipped; a present "method" that is not a string aborts the whole
            // parse.
            if (obj.TryGetValue(KEY_METHOD, out v))
            {
                if (! (v is string))
                {
                    throw new ArgumentException("json-rpc '" + KEY_METHOD + "' argument must be a string");
                }
                input.Add(KEY_METHOD, v.ToString());
            }
            // The value is serialized back to JSON text, so an array such as [1,2] is stored as
            // the string "[1,2]".
            if (obj.TryGetValue(KEY_PARAMS, out v))
            {
                if (v == null) {
                    input.Add(KEY_PARAMS, JsonSerializer.SerializeObject(v));
                } else {
                    input.Add(KEY_PARAMS, JsonSerializer.SerializeObject(v));
                }
            }
            // A null or missing id is left out; any other value is stored via ToString, so the
            // number 7 becomes "7".
            if (obj.TryGetValue(KEY_ID, out v) && v != null)
            {
                input.Add(KEY_ID, v.ToString());
            }
            if (obj.TryGetValue(KEY_VERSION, out v))
            {
                // Booleans, objects, arrays and null fail this check.
                if (! (v is string || v is int || v is decimal || 
                      v is long || v is double)) {
                    throw new ArgumentException("json-rpc '" + KEY_VERSION + "' argument must be a string or a number");
                }
                input.Add(KEY_VERSION, v.ToString());
            }
            if (obj.TryGetValue(KEY_JSONRPC, out v))
            {
                if (! (v is string || v is int || v is decimal || 
                      v is long || v is double)) {
                    throw new ArgumentException("json-rpc '" + KEY_JSONRPC + "' argument must be a string or a number");
                }
                input.Add(KEY_JSONRPC, v.ToString());
            }
            return input;
        }
	}
}
