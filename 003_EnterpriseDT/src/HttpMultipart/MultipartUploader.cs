/*
 * Builds a multipart/form-data POST body in memory from optional text fields and one or more
 * uploads, sends it with HttpWebRequest, and returns the server's response. PostFile and PostBytes
 * each wrap a single UploadSpec in an array, and PostMultipart passes no form fields. All three
 * end in SendMultipartRequest, which does the encoding and the sending. No state is shared between
 * calls; each call builds its own request and buffer.
 */
namespace HttpMultipart
{
    internal sealed class MultipartUploader
    {
        /// <summary>
        /// The private constructor leaves only the static methods usable.
        /// </summary>
        private MultipartUploader()
        {
        }

        public static System.Net.HttpWebResponse PostFile(string fileName, System.Uri requestUri, string fieldName, System.Net.CookieContainer cookies, System.Net.ICredentials credentials)
        {
            EnterpriseDT.Net.Ftp.Http.UploadSpec[] files = new EnterpriseDT.Net.Ftp.Http.UploadSpec[1];
            // The spec is built from the path and the field name; the bytes sent are read from its
            // Contents when the body is written.
            files[0] = new EnterpriseDT.Net.Ftp.Http.UploadSpec(fileName, fieldName);
            return PostMultipart(requestUri, cookies, credentials, files);
        }

        public static System.Net.HttpWebResponse PostBytes(byte[] contents, string fileName, System.Uri requestUri, string fieldName, System.Net.CookieContainer cookies, System.Net.ICredentials credentials)
        {
            EnterpriseDT.Net.Ftp.Http.UploadSpec[] files = new EnterpriseDT.Net.Ftp.Http.UploadSpec[1];
            files[0] = new EnterpriseDT.Net.Ftp.Http.UploadSpec(contents, fileName, fieldName);
            return PostMultipart(requestUri, cookies, credentials, files);
        }

        public static System.Net.HttpWebResponse PostMultipart(System.Uri requestUri, System.Net.CookieContainer cookies, System.Net.ICredentials credentials, params EnterpriseDT.Net.Ftp.Http.UploadSpec[] files)
        {
            return SendMultipartRequest(requestUri, null, cookies, credentials, files);
        }

        /// <summary>
        /// requestUri must produce an HTTP request, because any other WebRequest type casts to null
        /// here. The caller owns the returned response and must close it. A failure in
        /// GetRequestStream or GetResponse, including an error status, surfaces as an exception.
        /// </summary>
        public static System.Net.HttpWebResponse SendMultipartRequest(System.Uri requestUri, System.Collections.Specialized.StringDictionary formFields, System.Net.CookieContainer cookies, System.Net.ICredentials credentials, params EnterpriseDT.Net.Ftp.Http.UploadSpec[] files)
        {
            System.Net.HttpWebRequest httpWebRequest = System.Net.WebRequest.Create(requestUri) as System.Net.HttpWebRequest;
            if (cookies != null)
            {
                httpWebRequest.CookieContainer = cookies;
            }

            if (credentials != null)
            {
                httpWebRequest.Credentials = credentials;
            }

            // A GUID without hyphens gives a 32-character hex boundary that is very unlikely to
            // appear inside the uploaded bytes.
            string boundary = System.Guid.NewGuid().ToString().Replace("-", "");
            httpWebRequest.ContentType = "multipart/form-data; boundary=" + boundary;
            httpWebRequest.Method = "POST";
            // The whole body is buffered so that ContentLength is known before the request stream
            // is opened, which means large uploads are held in memory in full.
            System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
            string newLine = "\r\n";
            // The writer encodes the header text as UTF-8 without a byte order mark.
            System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(memoryStream);
            if (formFields != null)
            {
                // StringDictionary stores its keys in lowercase, so field names are sent
                // lowercased. Each part is a boundary line, a header, a blank line and then the
                // value.
                foreach (System.Collections.DictionaryEntry dictionaryEntry in formFields)
                {
                    streamWriter.Write("--" + boundary + newLine);
                    streamWriter.Write("Content-Disposition: form-data; name=\"{0}\"{1}{1}{2}{1}", dictionaryEntry.Key, newLine, dictionaryEntry.Value);
                }
            }

            foreach (EnterpriseDT.Net.Ftp.Http.UploadSpec uploadSpec in files)
            {
                streamWriter.Write("--" + boundary + newLine);
                streamWriter.Write("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"{2}", uploadSpec.FieldName, uploadSpec.FileName, newLine);
                streamWriter.Write("Content-Type: application/octet-stream" + newLine + newLine);
                // Flush moves the buffered header text into memoryStream before the raw bytes are
                // written to it directly; without it the headers would land after the file
                // content.
                streamWriter.Flush();
                memoryStream.Write(uploadSpec.Contents, 0, uploadSpec.Contents.Length);
                streamWriter.Write(newLine);
            }

            // The closing delimiter adds two trailing hyphens, so boundary abc123 ends the body
            // with --abc123--.
            streamWriter.Write("--{0}--{1}", boundary, newLine);
            streamWriter.Flush();
            httpWebRequest.ContentLength = memoryStream.Length;
            using (System.IO.Stream requestStream = httpWebRequest.GetRequestStream())
            {
                memoryStream.WriteTo(requestStream);
            }
            memoryStream.Close();
            return httpWebRequest.GetResponse() as System.Net.HttpWebResponse;
        }
    }
}
