using System;
using System.Text;

namespace ElFinderVirtualFs
{
    /// <summary>
    /// The path part of a hash: the UTF-8 path in base64 with '+', '/' and '=' made safe for URLs
    /// and HTML ids ('-', '_', '.'), the trailing padding left out.
    /// </summary>
    internal static class HashCodec
    {
        internal static string Encode(string path)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(path)).Replace('+', '-').Replace('/', '_').Replace('=', '.').TrimEnd('.');
        }

        internal static string Decode(string hash)
        {
            string text = hash.Replace('-', '+').Replace('_', '/').Replace('.', '=');
            text = text.PadRight(text.Length + (4 - text.Length % 4) % 4, '=');
            return Encoding.UTF8.GetString(Convert.FromBase64String(text));
        }
    }
}
