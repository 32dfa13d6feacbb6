using System.Collections.Generic;

namespace EnterpriseDT.Net.FtpServer.Http
{
    /// <summary>
    /// The decoded body of a POST: its plain arguments and, for a multipart form, the files it
    /// carried, by field name.
    /// </summary>
    public class HttpForm : HttpInput
    {
        private readonly Dictionary<string, List<HttpFile>> files = new Dictionary<string, List<HttpFile>>();

        public HttpForm() : base("form")
        {
        }

        public HttpForm(HttpInput input) : base(input)
        {
        }

        public Dictionary<string, List<HttpFile>> Files
        {
            get { return files; }
        }

        public HttpFile AddFile(string name, string fileName, string contentType)
        {
            HttpFile file = new HttpFile(name, fileName, contentType);
            List<HttpFile> list;
            if (!files.TryGetValue(name, out list))
                files[name] = list = new List<HttpFile>();
            list.Add(file);
            return file;
        }
    }

    /// <summary>
    /// A file of a multipart form: the field, the name the client gave and its content type.
    /// </summary>
    public class HttpFile
    {
        private readonly string name;
        private readonly string fileName;
        private readonly string contentType;

        public HttpFile(string name, string fileName, string contentType)
        {
            this.name = name;
            this.fileName = fileName;
            this.contentType = contentType;
        }

        public string Name
        {
            get { return name; }
        }

        public string Filename
        {
            get { return fileName; }
        }

        public string ContentType
        {
            get { return contentType; }
        }
    }
}
