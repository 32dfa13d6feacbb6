using System;
using System.IO;
using System.Text;

namespace MultipartReading
{
    /// <summary>
    /// Reads the part headers of a multipart/form-data body. The data of each part is read by
    /// the caller (through MimeBoundary.MimeBoundaryParser with the bytes of
    /// GetBoundaryBytes), which leaves the stream at the headers of the next part; the first call
    /// skips the preamble up to the first boundary line.
    /// </summary>
    internal class MultipartReader
    {
        private readonly Stream stream;
        private readonly string boundary;
        private readonly Encoding encoding;
        private bool started;

        internal MultipartReader(Stream stream, string boundary, Encoding encoding)
        {
            this.stream = stream;
            this.boundary = boundary.Trim('"');
            this.encoding = encoding;
        }

        /// <summary>
        /// The boundary as the part parser matches it: after the line break and the dashes that
        /// lead a boundary line, so without the boundary's own leading dashes.
        /// </summary>
        internal byte[] GetBoundaryBytes()
        {
            return Encoding.ASCII.GetBytes(boundary.TrimStart('-'));
        }

        /// <summary>
        /// Reads the headers of the next part; null at the end of the body.
        /// </summary>
        internal MultipartPart ReadNextPart()
        {
            if (!stream.CanRead)
                return null;
            string line;
            if (!started)
            {
                started = true;
                do
                {
                    line = ReadLine();
                    if (line == null || line == "--" + boundary + "--")
                        return null;
                }
                while (line != "--" + boundary);
            }
            MultipartPart part = new MultipartPart();
            bool any = false;
            while ((line = ReadLine()) != null && line.Length > 0)
            {
                any = true;
                int colon = line.IndexOf(':');
                if (colon < 0)
                    continue;
                string name = line.Substring(0, colon).Trim().ToLowerInvariant();
                string value = line.Substring(colon + 1).Trim();
                if (name == "content-disposition")
                {
                    part.Name = GetParameter(value, "name");
                    part.FileName = GetParameter(value, "filename");
                }
                else if (name == "content-type")
                    part.ContentType = value;
            }
            return any ? part : null;
        }

        /// <summary>
        /// A parameter of a header value such as 'form-data; name="a"; filename="b.txt"'; null
        /// when it is absent.
        /// </summary>
        private static string GetParameter(string value, string name)
        {
            foreach (string segment in value.Split(';'))
            {
                string s = segment.Trim();
                int equals = s.IndexOf('=');
                if (equals > 0 && string.Equals(s.Substring(0, equals).Trim(), name, StringComparison.OrdinalIgnoreCase))
                {
                    string v = s.Substring(equals + 1).Trim();
                    if (v.Length >= 2 && v[0] == '"' && v[v.Length - 1] == '"')
                        v = v.Substring(1, v.Length - 2);
                    return v;
                }
            }
            return null;
        }

        /// <summary>
        /// Reads one line byte by byte, so that nothing past it is taken from the stream.
        /// </summary>
        private string ReadLine()
        {
            MemoryStream line = new MemoryStream();
            int b;
            while ((b = stream.ReadByte()) != -1)
            {
                if (b == '\n')
                    break;
                line.WriteByte((byte)b);
            }
            if (b == -1 && line.Length == 0)
                return null;
            return encoding.GetString(line.ToArray()).TrimEnd('\r');
        }

        /// <summary>
        /// The headers of one part: the field name, the file name of a file and its content
        /// type.
        /// </summary>
        internal class MultipartPart
        {
            internal string Name;
            internal string FileName;
            internal string ContentType;

            public override string ToString()
            {
                return string.Format("name={0}, filename={1}, content-type={2}", Name, FileName, ContentType);
            }
        }
    }
}
