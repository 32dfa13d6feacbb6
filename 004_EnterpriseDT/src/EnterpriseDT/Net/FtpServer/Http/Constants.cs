using System.Collections.Generic;

namespace EnterpriseDT.Net.FtpServer.Http
{
    internal static class Constants
    {
        /// <summary>
        /// The MIME types of common file extensions (lower case, without the dot), used when the
        /// site configures none for an extension.
        /// </summary>
        internal static readonly Dictionary<string, string> MIME_TYPES = new Dictionary<string, string>
        {
            { "html", "text/html" }, { "htm", "text/html" }, { "txt", "text/plain" }, { "css", "text/css" },
            { "csv", "text/csv" }, { "xml", "text/xml" }, { "js", "application/javascript" },
            { "json", "application/json" }, { "pdf", "application/pdf" }, { "zip", "application/zip" },
            { "gz", "application/gzip" }, { "png", "image/png" }, { "jpg", "image/jpeg" },
            { "jpeg", "image/jpeg" }, { "gif", "image/gif" }, { "svg", "image/svg+xml" },
            { "ico", "image/x-icon" }, { "mp3", "audio/mpeg" }, { "mp4", "video/mp4" },
        };
    }
}
